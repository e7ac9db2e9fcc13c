/*
 * Builds mechanical array inputs for loudspeaker system groups, sends them to the MechEngine as
 * JSON, and turns the engine's JSON rendering back into MechanicalData with unit positions,
 * frames, weight and capacity details. Inputs come either from product defaults, when a group is
 * added or a default 3D preview is requested, or from stored ArrayInputs. GetArrayInputs reloads
 * those stored inputs and adjusts them with pull-back frames, angle compensation, suspension mode
 * and pick point. Every engine round trip sets up an array first and only then reads rendering
 * data for the same array id. Distributed subwoofer groups go through the separate MELDAVEL calls
 * instead. The same flow serves cabinet count changes, auto splay, DXF and EaseGll exports, while
 * the PMDT product data loaded once at construction supplies default angles and ground-stack angle
 * ranges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DORVOLIO;
using CommonSgfEnums;
using MechEngLib;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Settings;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.AppData;
using VenueSynthesisDataAccess.Interfaces.Venue;
using EnumHelper = Utilities.EnumHelper;
using static Utilities.StatusCheck;

namespace PredictionMechanicalConfiguration {
    /// <summary>
    /// One instance owns a single MechEngine, the PMDT product list and a frame details cache keyed
    /// by unique mechanical id. Every setup call and every rendering call that reads back by array
    /// id goes through that same engine instance, so a setup and the reads that follow it must stay
    /// on one Mechanical object.
    /// </summary>
    public class Mechanical : IMechanical {
        /// <summary>
        /// Written as both the front and the rear label of the default suspension points that noAF
        /// and air frames receive in GetSuspensionPointsForArrayFrame.
        /// </summary>
        private const int DefaultSuspensionPoint = -1;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IMechanicalConfigurationDataAccess _mechanicalDataAccess;
        private readonly IMechanicsDataAccess _mechanicsDataAccess;
        private readonly IProjectSettingsDataAccess _projectSettingsDataAccess;
        private readonly IVSVenueDataAccess _venueDataAccess;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        /// <summary>
        /// Built from the web app path joined with assets/3d/. As a field initializer it runs
        /// before the constructor body, so InitializeProducts can already call it.
        /// </summary>
        private readonly MechEngine mechEngine = new MechEngine(Path.Combine(FilePathHelper.GetWebAppPath(), "assets/3d/"));
        /// <summary>
        /// Cache of frame details keyed by unique mechanical id. Only the four accessors below read
        /// or change it; GetMechanicalData and UpdateMechanicalData build their frame details
        /// separately and do not store them here.
        /// </summary>
        private Dictionary<string, FrameDetailsME> FrameDetailsME { get; set; } = new Dictionary<string, FrameDetailsME>();
        /// <summary>
        /// Product entries parsed from the PMDT file at construction. Every lookup below matches on
        /// Id and falls back when nothing matches: angle 0, a single angle list of 0, or a null
        /// range. The same fallbacks apply when no PMDT path was found and the list stayed empty.
        /// </summary>
        public List<PMDTData> pmdForUI { get; set; }

        public Mechanical(IPredictionAccousticsAPIs predictionAcousticsAPIs, IMechanicalConfigurationDataAccess mechanicalDataAccess,
                          IMechanicsDataAccess mechanicsDataAccess, IVSVenueDataAccess venueDataAccess,
                          ILoudspeakersDataAccess loudspeakersDataAccess, IProjectSettingsDataAccess projectSettingsDataAccess) {
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _mechanicalDataAccess = mechanicalDataAccess;
            _mechanicsDataAccess = mechanicsDataAccess;
            _venueDataAccess = venueDataAccess;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _projectSettingsDataAccess = projectSettingsDataAccess;
            pmdForUI = new List<PMDTData>();

            // Runs last, after pmdForUI has been created, because the parsed products are appended
            // to that list.
            InitializeProducts();
        }

        /// <summary>
        /// Get FrameDetailsME from Mechanical
        /// </summary>
        public FrameDetailsME GetFrameDetailsME(string uniqueMechanicalId) {
            // A missing id leaves the out variable at the default of FrameDetailsME and returns
            // it, so callers get that default instead of an exception.
            FrameDetailsME.TryGetValue(uniqueMechanicalId, out var frameDetailsME);
            return frameDetailsME;
        }

        /// <summary>
        /// Inserts or replaces, so a second call with the same id overwrites the first entry
        /// instead of throwing as a plain Dictionary.Add would.
        /// </summary>
        public void SetFrameDetailsME(string uniqueMechanicalId, FrameDetailsME frameDetailsME) {
            if (FrameDetailsME.ContainsKey(uniqueMechanicalId)) {
                FrameDetailsME[uniqueMechanicalId] = frameDetailsME;
            } else {
                FrameDetailsME.Add(uniqueMechanicalId, frameDetailsME);
            }
        }

        public void CopyAndUpdateFrameDetailsME(string mechIdToCopyRiggingData, string mechIdToPasteRiggingData) {
            // When the source id has no cached entry nothing is written, and the target id keeps
            // whatever entry it already had, or stays absent.
            if (FrameDetailsME.TryGetValue(mechIdToCopyRiggingData, out var data)) {
                SetFrameDetailsME(mechIdToPasteRiggingData, data);
            }
        }

        public void ClearFrameDetailsME(List<string> uniqueMechanicalId = null) {
            // Null clears every entry. A list removes only the ids it names, ids that are not
            // cached are ignored, and an empty list changes nothing.
            if (uniqueMechanicalId == null) {
                FrameDetailsME.Clear();
            } else {
                foreach (var id in uniqueMechanicalId) {
                    FrameDetailsME.Remove(id);
                }
            }
        }

        /// <summary>
        /// Loads the products data for UI from the PMDT file through the Mechanical Engine.
        /// </summary>
        private void InitializeProducts() {
            // SetUpProducts yields JSON strings, each holding a list of PMDTData, and all of them
            // are appended in order. Lookups use FirstOrDefault, so if an Id appears in more than
            // one string the earliest entry wins. An empty path skips loading and leaves the list
            // empty.
            string PMDTFile = GetPMDTFile();
            if (!string.IsNullOrEmpty(PMDTFile)) {
                var data = mechEngine.SetUpProducts(PMDTFile);
                foreach (var d in data) {
                    pmdForUI.AddRange(JsonConvert.DeserializeObject<List<PMDTData>>(d));
                }
            }
        }

        #region Arrays Construction

        /// <summary>
        /// Builds default inputs for the group's first array, runs one engine setup and adds the
        /// resulting MechanicalData to the group under uniqueMechanicalId. hasPullbackOriginal
        /// captures HasPullBack before the mode 2 override below, so the caller can save the
        /// product default even though the engine ran with pull-back switched off.
        /// </summary>
        private void GetDefaultArray(SystemGroupDTO systemGrpDTO, uint mechanicalArrayId, string uniqueMechanicalId, out ArrayInputs arrayInputs, out int hasPullbackOriginal) {
            arrayInputs = CreateDefaultArrayInputs(systemGrpDTO.LoudSpeakerSystemId, systemGrpDTO.NoOfCabinets, mechanicalArrayId, systemGrpDTO.Configuration);
            hasPullbackOriginal = arrayInputs.HasPullBack;
            bool isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(systemGrpDTO.Configuration);
            // Point source inputs never get IndexOfFirstNonSubWoofer set here; every other
            // configuration computes it from the product's acoustic units before any pull-back
            // frame is appended.
            if (!_predictionAcousticsAPIs.IsPointSourceSystem(systemGrpDTO.Configuration)) {
                var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGrpDTO.LoudSpeakerSystemId, systemGrpDTO.Configuration);
                UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputs);
            }
            if (isSuspendedSystem) {
                // HandlePullBack compares HasPullBack with 1 and so needs the product default,
                // which is why it runs before the mode 2 override on the next line changes that
                // value.
                HandlePullBack(arrayInputs, systemGrpDTO.LoudSpeakerSystemId, uniqueMechanicalId, GetDefaultPullBackFrame(systemGrpDTO.LoudSpeakerSystemId, systemGrpDTO.Configuration), systemGrpDTO.Configuration);
                // ModeType 2 sends HasPullBack 0 to the engine. For example, a default of 1 with
                // mode 2 becomes 0, while with any other mode it stays 1.
                arrayInputs.HasPullBack = arrayInputs.ModeType.Equals(2) ? 0 : arrayInputs.HasPullBack;
            }
            var errorMessageIfAny = string.Empty;
            arrayInputs.IsAddArray = true;
            if (SetUpArray(arrayInputs, ref errorMessageIfAny)) {
                // The first speaker's generated id is the key under which
                // ValidateArrayAndGetRenderingData fills the global error tray.
                // UpdateGlobalErrorTrayForAllArrays then copies that entry to every other speaker
                // of the group.
                var finalArrayData = ValidateArrayAndGetRenderingData(mechanicalArrayId, systemGrpDTO.LoudSpeakerSystemId,
                                                                      systemGrpDTO.Configuration, systemGrpDTO.LoudSpeakerDTO[0].GeneratedLoudSpeakerId);
                var jsonArrayFrameRendering = mechEngine.GetRenderingDataForArrayFrame(mechanicalArrayId);
                UpdateGlobalErrorTrayForAllArrays(systemGrpDTO);
                // Only the first speaker's unique mechanical id receives MechanicalData here.
                // isAddSystem true makes acoustic units take default presets from product data
                // instead of looking up stored presets.
                UpdateMechanicalData(finalArrayData, jsonArrayFrameRendering, systemGrpDTO, arrayInputs.UnitsInArray, uniqueMechanicalId, isSuspendedSystem, arrayInputs.ModeType, true);
            } else {
                // The failure is only logged. GetDefaultArrays still saves the inputs afterwards,
                // so stored inputs can exist without a matching MechanicalData entry.
                PredictionLogger.Error(" mechEngine GetDefaultArray:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
            }
        }

        private void UpdateGlobalErrorTrayForAllArrays(SystemGroupDTO systemGroupDTO) {
            // The first generated id is the source and each later id receives a copy of its
            // mechanical error tray. A group with a single speaker copies nothing.
            var speakerIds = systemGroupDTO.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId);
            var parentSpeakerId = speakerIds.FirstOrDefault();
            foreach (var speakerId in speakerIds.Skip(1)) {
                GlobalErrorTray.CopyAndUpdateMechanicalErrorTray(parentSpeakerId, speakerId);
            }
        }

        /// <summary>
        /// Builds a single-position distributed subwoofer layout and sets it up through the
        /// MELDAVEL calls. There is no frame rendering, so the frame JSON stays empty and the
        /// system is passed on as not suspended.
        /// </summary>
        private void GetDefaultArrayForMeldavel(string uniqueMechanicalId,
                                            SystemGroupDTO systemGroupDTO,
                                            uint mechanicalArrayId,
                                            string arrayId,
                                            int noOfCabinets,
                                            out ArrayInputs arrayInputs) {
            var arrayInputsForMELDAVEL = CreateDefaultArrayInputsForMeldavel(mechanicalArrayId, arrayId, 1, noOfCabinets);
            // Only one position is created, so First() is that position. These are the inputs the
            // caller later saves and copies to the other speakers.
            arrayInputs = arrayInputsForMELDAVEL.First();
            arrayInputs.IsAddArray = true;
            // Here the single ArrayInputs object is serialized, not the whole list of positions.
            var jsonInput = JsonConvert.SerializeObject(arrayInputs);
            string jsonArrayRendering;
            string jsonArrayFrameRendering = string.Empty;
            var errorMessageIfAny = string.Empty;

            // Distributed subwoofers go through the separate MELDAVEL setup and rendering calls, not
            // SetUpArray.
            if (mechEngine.SetUpMELDAVELArray(jsonInput, ref errorMessageIfAny)) {
                jsonArrayRendering = mechEngine.GetMELDAVELArrayRenderingData();
            } else {
                PredictionLogger.Error(" mechEngine GetDefaultArray:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
                jsonArrayRendering = string.Empty;
            }

            // Passes isSuspendedSystem false and leaves isAddSystem at its default false. Presets
            // are therefore read from stored data, and they fall back to product defaults only
            // when a stored list exists but has no entry for the product.
            UpdateMechanicalData(jsonArrayRendering, jsonArrayFrameRendering,
                                 systemGroupDTO,
                                 arrayInputs.UnitsInArray,
                                 uniqueMechanicalId,
                                 false,
                                 arrayInputs.ModeType);
        }

        private string GetDefaultPullBackFrame(string arrayId, string configuration) {
            // Without a default suspended array for the product the pull-back frame name is empty,
            // and HandlePullBack passes that empty name on to GetPullbackFrameId.
            if (_predictionAcousticsAPIs.GetDefaultSuspendedArray(arrayId, configuration) is { } suspendedArray) {
                var defaultFrame = suspendedArray.GetDefaultArrayFrame();
                return suspendedArray.GetArrayFramePropertyDefault(defaultFrame, ArrayFrameOptionType.PullBack);
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts one engine rendering of an existing array into MechanicalData. Positions, frame
        /// points and unit relatives come from the rendering JSON, frame details from the stored
        /// frame options, and the frame compatibility flag and weight limit from product data.
        /// Unlike UpdateMechanicalData it returns the result instead of adding it to a group.
        /// </summary>
        private MechanicalData GetMechanicalData(string jsonArrayRendering, string jsonArrayFrameRendering, string configuration,
                                                    List<UnitInArray> unitsInArray, string loudSpeakerSystemId, string uniqueMechanicalId) {
            ArrayOutputModel arrayOutput;
            List<ArrayOutputModel> distributedSubwooferArrayOutput;
            MechanicalData mechanicalData = new MechanicalData();
            // For distributed subwoofers the engine returns a list of arrays; First() needs at
            // least one entry, and only that first array is used.
            if (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration)) {
                distributedSubwooferArrayOutput = JsonConvert.DeserializeObject<List<ArrayOutputModel>>(jsonArrayRendering);
                arrayOutput = distributedSubwooferArrayOutput.First();
            } else {
                arrayOutput = JsonConvert.DeserializeObject<ArrayOutputModel>(jsonArrayRendering);
            }

            if (arrayOutput != null) {
                mechanicalData.LoudSpeakerFrames.RearPoint = arrayOutput.RearPoint;
                mechanicalData.LoudSpeakerFrames.FrontPoint = arrayOutput.FrontPoint;
                mechanicalData.OtherDetails = arrayOutput.OtherDetails;
                mechanicalData.LoudSpeakerFrames.FrameUnits = arrayOutput.FrameUnits;
                // GetUnitsRelative walks the engine units in order against unitsInArray, so both
                // lists must line up index for index.
                mechanicalData.UnitsRelativeDTO = GetUnitsRelative(loudSpeakerSystemId, unitsInArray, uniqueMechanicalId, arrayOutput, configuration);
                mechanicalData.LoudSpeakerRelativePosition = GetLoudSpeakerRelativePosition(arrayOutput);
            }

            // Frame details are set outside the null check, so they are filled in even when the
            // array rendering deserialized to null.
            mechanicalData.LoudSpeakerFrames.FrameDetailsME = GetFrameDetails(jsonArrayFrameRendering, configuration, uniqueMechanicalId);

            var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
            ArrayFrameSuspensionType defaultFrameType = default;
            var defaultFrameRC500Compatible = false;

            // Suspended systems read the defaults from the suspended array product and point
            // sources from the point source cabinet. Any other configuration keeps both defaults,
            // so the compatibility flag ends up false.
            if (isSuspendedSystem) {
                var suspendedArray = _predictionAcousticsAPIs.GetDefaultSuspendedArray(loudSpeakerSystemId, configuration);
                defaultFrameRC500Compatible = suspendedArray?.GetDefaultArrayFrame()?.RC500Compatible ?? false;
                defaultFrameType = suspendedArray?.DefaultSuspensionType ?? default(ArrayFrameSuspensionType);
            } else if (_predictionAcousticsAPIs.IsPointSourceSystem(configuration)) {
                var pointSourceCabinet = _predictionAcousticsAPIs.GetPointSourceSystem(loudSpeakerSystemId);
                defaultFrameRC500Compatible = pointSourceCabinet?.GetDefaultArrayFrame()?.RC500Compatible ?? false;
                defaultFrameType = pointSourceCabinet?.DefaultSuspensionType ?? default(ArrayFrameSuspensionType);
            }

            // This flag always comes from product data and overwrites whatever the engine reported
            // in OtherDetails.
            mechanicalData.OtherDetails.IsRC500Compatible = defaultFrameRC500Compatible;
            var conventionalFrameWithCompressionMode = defaultFrameType == ArrayFrameSuspensionType.compression;
            // WithinWeightLimit is recomputed only for a compatible default frame in compression
            // mode. For example, TotalWeight 480 gives true and 500 gives false. All other cases
            // keep the engine's value.
            if (conventionalFrameWithCompressionMode && defaultFrameRC500Compatible) {
                mechanicalData.OtherDetails.WithinWeightLimit = mechanicalData.OtherDetails.TotalWeight < 500f;
            }

            return mechanicalData;
        }

        private LoudSpeakerRelativePosition GetLoudSpeakerRelativePosition(ArrayOutputModel arrayOutput) {
            // The engine's array top point becomes the loudspeaker's relative position. Without
            // output or without a top point the result is null.
            if (arrayOutput != null && arrayOutput.ArrayTop != null) {
                return new LoudSpeakerRelativePosition {
                    LoudSpeakerPosXRelative = arrayOutput.ArrayTop.X,
                    LoudSpeakerPosYRelative = arrayOutput.ArrayTop.Y,
                    LoudSpeakerPosZRelative = arrayOutput.ArrayTop.Z
                };
            } else {
                return null;
            }
        }

        /// <summary>
        /// Performs the same conversion as GetMechanicalData for a newly added group. Frame details
        /// come from product defaults instead of stored frame options, and MinPullBackLoad is
        /// cleared outside mode 2. The result is added to the group's MechanicalData, which also
        /// sets the group's vertical angle.
        /// </summary>
        private void UpdateMechanicalData(string jsonArrayRendering, string jsonArrayFrameRendering, SystemGroupDTO systemGrpDTO,
                                            List<UnitInArray> unitsInArray, string uniqueMechanicalId, bool isSuspendedSystem, int modeType, bool isAddSystem = false) {
            ArrayOutputModel arrayOutput;
            List<ArrayOutputModel> distributedSubwooferArrayOutput;
            MechanicalData mechanicalData = new MechanicalData();
            // Distributed subwoofer output is recognised by comparing the configuration with the
            // enum description. A null or empty list yields no output and leads to the early
            // return below.
            if (systemGrpDTO.Configuration.Equals(EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray))) {
                distributedSubwooferArrayOutput = JsonConvert.DeserializeObject<List<ArrayOutputModel>>(jsonArrayRendering);
                arrayOutput = distributedSubwooferArrayOutput?.FirstOrDefault();
            } else {
                arrayOutput = JsonConvert.DeserializeObject<ArrayOutputModel>(jsonArrayRendering);
            }

            if (arrayOutput != null) {
                mechanicalData.LoudSpeakerFrames.RearPoint = arrayOutput.RearPoint;
                mechanicalData.LoudSpeakerFrames.FrontPoint = arrayOutput.FrontPoint;
                mechanicalData.OtherDetails = arrayOutput.OtherDetails;
                mechanicalData.LoudSpeakerFrames.FrameUnits = arrayOutput.FrameUnits;
                mechanicalData.LoudSpeakerRelativePosition = GetLoudSpeakerRelativePosition(arrayOutput);
                mechanicalData.UnitsRelativeDTO = GetUnitsRelative(systemGrpDTO.LoudSpeakerSystemId, unitsInArray, uniqueMechanicalId, arrayOutput, systemGrpDTO.Configuration, isAddSystem);
            } else {
                // Without engine output nothing is added for this id, as when GetDefaultArray's
                // setup fails.
                return;
            }

            mechanicalData.LoudSpeakerFrames.FrameDetailsME = GetFrameDetailsForDefaultArray(jsonArrayFrameRendering, systemGrpDTO.Configuration,
                                                                                                systemGrpDTO.LoudSpeakerSystemId, isSuspendedSystem);
            // MinPullBackLoad keeps the engine value only for ModeType 2; any other mode stores
            // -1. For example, mode 1 with an engine value of 120 becomes -1.
            mechanicalData.OtherDetails.MinPullBackLoad = modeType == 2 ? mechanicalData.OtherDetails.MinPullBackLoad : -1;

            ArrayFrameSuspensionType defaultFrameType = default;
            var defaultFrameRC500Compatible = false;

            if (isSuspendedSystem) {
                var suspendedArray = _predictionAcousticsAPIs.GetDefaultSuspendedArray(systemGrpDTO.LoudSpeakerSystemId, systemGrpDTO.Configuration);
                defaultFrameRC500Compatible = suspendedArray?.GetDefaultArrayFrame()?.RC500Compatible ?? false;
                defaultFrameType = suspendedArray?.DefaultSuspensionType ?? default(ArrayFrameSuspensionType); 
            } else if (_predictionAcousticsAPIs.IsPointSourceSystem(systemGrpDTO.Configuration)) {
                var pointSourceCabinet = _predictionAcousticsAPIs.GetPointSourceSystem(systemGrpDTO.LoudSpeakerSystemId);
                defaultFrameRC500Compatible = pointSourceCabinet?.GetDefaultArrayFrame()?.RC500Compatible ?? false;
                defaultFrameType = pointSourceCabinet?.DefaultSuspensionType ?? default(ArrayFrameSuspensionType);
            }

            mechanicalData.OtherDetails.IsRC500Compatible = defaultFrameRC500Compatible;
            var conventionalFrameWithCompressionMode = defaultFrameType == ArrayFrameSuspensionType.compression;
            if (conventionalFrameWithCompressionMode && defaultFrameRC500Compatible) {
                mechanicalData.OtherDetails.WithinWeightLimit = mechanicalData.OtherDetails.TotalWeight < 500f;
            }

            // Dictionary.Add throws when the id already has data, so this step must run only once
            // per id for a fresh group.
            systemGrpDTO.MechanicalData.Add(uniqueMechanicalId, mechanicalData);
            // The group's vertical angle follows the engine's preferred suspension angle for this
            // array.
            systemGrpDTO.SystemGroupVAngle = Convert.ToDouble(mechanicalData.OtherDetails.PreferredSuspensionAngle);
        }

        /// <summary>
        /// Used for default previews. It walks the inputs and reads the engine unit at the same
        /// index, so the engine list must be at least as long as the inputs. Units that are neither
        /// acoustic nor mechanical are skipped, but Position still counts every input: [frame,
        /// cabinet, other, cabinet] gives Positions 1, 2 and 4. No preset or mechanical id is set.
        /// </summary>
        private List<UnitRelativeResponseDTO> GetUnitsRelative(List<UnitOutputModel> units, List<UnitInArray> unitsInArray, string loudSpeakerSystemId) {
            List<UnitRelativeResponseDTO> unitsRelative = new List<UnitRelativeResponseDTO>();
            for (int i = 0; i < unitsInArray.Count; i++) {
                if (unitsInArray[i].unitType == UnitType.Acoustic || unitsInArray[i].unitType == UnitType.Mechanical) {
                    unitsRelative.Add(new UnitRelativeResponseDTO {
                        UnitRelativePosX = units[i].Position.X,
                        UnitRelativePosY = units[i].Position.Y,
                        UnitRelativePosZ = units[i].Position.Z,
                        AcousticalCenterX = units[i].AcousticalCenter?.X,
                        AcousticalCenterY = units[i].AcousticalCenter?.Y,
                        AcousticalCenterZ = units[i].AcousticalCenter?.Z,
                        UnitRelativeVAngle = units[i].AbsAngleInDeg,
                        UnitRelativeHAngle = 0,
                        UnitRelativeRollAngle = 0,
                        UnitType = (int)unitsInArray[i].unitType,
                        LoudSpeakerSystemId = loudSpeakerSystemId,
                        ProductId = unitsInArray[i].ProductId,
                        PinPosition = units[i].PinPosition,
                        Orientation = units[i].Orientation,
                        Position = i + 1,
                        FrontTop = units[i].TT_Point_FT,
                        FrontBottom = units[i].TT_Point_FB,
                        RearTop = units[i].TT_Point_RT,
                        RearBottom = units[i].TT_Point_RB,
                    });
                }
            }

            return unitsRelative;
        }

        /// <summary>
        /// Walks the engine units and pairs each one with the input at the same index, so
        /// unitInArray must hold at least as many entries as the engine returned. Presets are
        /// looked up once per product id and then reused; for example, ten cabinets of one product
        /// cause a single lookup.
        /// </summary>
        private List<UnitRelativeResponseDTO> GetUnitsRelative(string arrayId, List<UnitInArray> unitInArray, string uniqueMechanicalId,
                                                                ArrayOutputModel arrayOutput, string configuration, bool isAddsystemGroup = false) {
            List<UnitRelativeResponseDTO> unitsRelative = new List<UnitRelativeResponseDTO>();
            int i = 0;
            string preset;
            Dictionary<string, string> productIdWithPreset = new Dictionary<string, string>();
            foreach (var unitDetails in arrayOutput.Units) {
                // The cache is filled for every unit, including those skipped below, because the
                // lookup runs before the unit type check. Non-acoustic products are cached with an
                // empty preset.
                if (!productIdWithPreset.TryGetValue(unitInArray[i].ProductId, out var presetValue)) {
                    GetPresetForUnit(unitInArray, uniqueMechanicalId, configuration, i, out preset, isAddsystemGroup);
                    productIdWithPreset.Add(unitInArray[i].ProductId, preset);
                } else {
                    preset = presetValue;
                }

                if (unitInArray[i].unitType == UnitType.Acoustic || unitInArray[i].unitType == UnitType.Mechanical) {
                    unitsRelative.Add(new UnitRelativeResponseDTO {
                        UnitRelativePosX = unitDetails.Position.X,
                        UnitRelativePosY = unitDetails.Position.Y,
                        UnitRelativePosZ = unitDetails.Position.Z,
                        AcousticalCenterX = unitDetails.AcousticalCenter?.X,
                        AcousticalCenterY = unitDetails.AcousticalCenter?.Y,
                        AcousticalCenterZ = unitDetails.AcousticalCenter?.Z,
                        UnitRelativeVAngle = unitDetails.AbsAngleInDeg,
                        UnitRelativeHAngle = 0,
                        UnitRelativeRollAngle = 0,
                        UnitType = (int)unitInArray[i].unitType,
                        LoudSpeakerSystemId = arrayId,
                        UniqueMechanicalId = uniqueMechanicalId,
                        ProductId = unitInArray[i].ProductId,
                        PinPosition = unitDetails.PinPosition,
                        Orientation = unitDetails.Orientation,
                        Preset = preset,
                        Position = i + 1,
                        ParentProductId = unitInArray[i].ParentProductId,
                        FrontTop = unitDetails.TT_Point_FT,
                        FrontBottom = unitDetails.TT_Point_FB,
                        RearTop = unitDetails.TT_Point_RT,
                        RearBottom = unitDetails.TT_Point_RB
                    });
                }
                // i moves forward for every engine unit. It is both the input index and the
                // 1-based Position.
                ++i;
            }

            return unitsRelative;
        }

        /// <summary>
        /// Only acoustic units get a preset; all others keep the empty string. New groups take
        /// product defaults, while existing arrays take the stored preset for the product under
        /// uniqueMechanicalId. A stored list without that product falls back to defaults only for
        /// distributed subwoofers, and a null stored list leaves the preset empty.
        /// </summary>
        private void GetPresetForUnit(
            List<UnitInArray> unitsInArray,
            string uniqueMechanicalId,
            string configuration,
            int index,
            out string preset,
            bool isAddSystemGroup = false) {
            preset = string.Empty;

            if (unitsInArray[index].unitType == UnitType.Acoustic) {
                if (isAddSystemGroup) {
                    GetDefaultPreset(unitsInArray, configuration, index, out preset);
                } else {
                    // The stored presets are fetched again for each distinct product, because the
                    // caller caches presets per product but does not cache the list itself.
                    var unitPresets = _mechanicalDataAccess.GetPresetAndCircuitGroup(uniqueMechanicalId);
                    if (unitPresets != null) {
                        var unit = unitPresets.FirstOrDefault(x => x.ProductId.Equals(unitsInArray[index].ProductId));

                        if (unit != null) {
                            preset = unit.Preset;
                        } else {
                            //For Distributed Subs, if presets or circuit groups are not already present, then get default preset from mechanical engine
                            if (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration)) {
                                GetDefaultPreset(unitsInArray, configuration, index, out preset);
                            }
                        }
                    }
                }
            }
        }

        private void GetDefaultPreset(List<UnitInArray> unitsInArray, string configuration, int index, out string preset) {
            preset = string.Empty;
            // Defaults are requested per product and the first entry with a matching product id is
            // used. If there is none, the preset stays empty.
            var presets = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(unitsInArray[index].ProductId, configuration, false);
            var unitPreset = presets.FirstOrDefault(x => x.ProductId.Equals(unitsInArray[index].ProductId));

            if (unitPreset != null) {
                preset = unitPreset.Preset;
            }
        }

        /// <summary>
        /// Chooses the builder by comparing the configuration with each enum description. Any
        /// configuration that matches none of the four falls back to the suspended array builder.
        /// </summary>
        private ArrayInputs CreateDefaultArrayInputs(string arrayId, int noOfCabinets, uint mechanicalArrayId, string configuration) {
            var defaultArrayMechanicalProperties = _predictionAcousticsAPIs.GetDefaultArrayMechanicalProperties(arrayId, configuration);
            // The default pull-back value is converted to an int, the form HandlePullBack later
            // compares with 1.
            int hasPullback = Convert.ToInt32(defaultArrayMechanicalProperties.HasPullBack);
            string hardWareName = defaultArrayMechanicalProperties.DefaultHardwareID;
            ArrayType type = defaultArrayMechanicalProperties.DefaultArrayType;
            var suspendedSystemConfiguration = EnumHelper.GetEnumDescription(Configuration.SuspendedArray);
            var groundStackedSystemConfiguration = EnumHelper.GetEnumDescription(Configuration.GroundStackArray);
            var suspendedSubwooferSystemConfiguration = EnumHelper.GetEnumDescription(Configuration.SuspendedSubwooferArray);
            var pointSourceSystemConfiguration = EnumHelper.GetEnumDescription(Configuration.PointSource);

            return configuration switch {
                var config when config == suspendedSystemConfiguration
                    => GetSuspendedArrayInputs(arrayId, hardWareName, type, noOfCabinets, mechanicalArrayId, hasPullback, defaultArrayMechanicalProperties),
                var config when config == groundStackedSystemConfiguration
                    => GetGroudStackedArrayInputs(arrayId, hardWareName, type, noOfCabinets, mechanicalArrayId, hasPullback, defaultArrayMechanicalProperties),
                var config when config == suspendedSubwooferSystemConfiguration
                    => GetSuspendedSubwooferArrayInputs(arrayId, hardWareName, type, noOfCabinets, mechanicalArrayId, hasPullback, defaultArrayMechanicalProperties),
                var config when config == pointSourceSystemConfiguration
                    => GetPointSourceInputs(arrayId, type, noOfCabinets, mechanicalArrayId, defaultArrayMechanicalProperties),
                _ => GetSuspendedArrayInputs(arrayId, hardWareName, type, noOfCabinets, mechanicalArrayId, hasPullback, defaultArrayMechanicalProperties)
            };
        }

        private ArrayInputs GetPointSourceInputs(string arrayId,
                                                    ArrayType type,
                                                    int noOfCabinets,
                                                    uint mechanicalArrayId,
                                                    DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            return GetArrayInputsForPointSource(arrayId, type, noOfCabinets, mechanicalArrayId, defaultArrayMechanicalProperties);
        }

        private ArrayInputs GetGroudStackedArrayInputs(string arrayId, string hardwareName, ArrayType type, int noOfCabinets,
                                                        uint mechanicalArrayId, int hasPullback,
                                                         DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            return GetArrayInputForGSArray(arrayId, hardwareName, type, noOfCabinets,
                                            mechanicalArrayId, hasPullback, defaultArrayMechanicalProperties);
        }

        private ArrayInputs GetSuspendedSubwooferArrayInputs(string arrayId, string hardwareName, ArrayType type, int noOfCabinets,
                                                 uint mechanicalArrayId, int hasPullback,
                                                  DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            return GetArrayInputForSuspendedSubwooferArray(arrayId, hardwareName, type, noOfCabinets,
                                                           mechanicalArrayId, hasPullback, defaultArrayMechanicalProperties);
        }

        private ArrayInputs GetSuspendedArrayInputs(string arrayId, string hardwareName, ArrayType type,
                                                     int noOfCabinets, uint mechanicalArrayId,
                                                      int hasPullback, DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            return GetArrayInputForSuspendedArray(arrayId, hardwareName, type, noOfCabinets,
                                                    mechanicalArrayId, hasPullback,
                                                    defaultArrayMechanicalProperties);
        }

        /// <summary>
        /// The frame comes first, followed by noOfCabinets identical cabinets at the product's
        /// first PMDT angle. Without a default hardware id the frame entry uses the NO_FRAME
        /// product id, so index 0 still holds a mechanical unit. HasPullBack and ModeType are not
        /// set by this builder.
        /// </summary>
        private ArrayInputs GetArrayInputsForPointSource(string arrayId, ArrayType type, int noOfCabinets, uint mechanicalArrayId, DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            List<UnitInArray> unitsInArray = new List<UnitInArray>();
            var angle = GetDefaultAngleForSystem(arrayId);
            // always add default frame first and then the cabinets
            unitsInArray.Add(new UnitInArray() {
                ProductId = string.IsNullOrEmpty(defaultArrayMechanicalProperties.DefaultHardwareID) ? "NO_FRAME" : defaultArrayMechanicalProperties.DefaultHardwareID,
                AngleLabel = SystemGroupConstants.DEFAULT_POINT_SOURCE_FRAME_ANGLE,
                unitType = UnitType.Mechanical,
                Config = GetConfigForArrayFrame(defaultArrayMechanicalProperties),
                SuspensionPoints = GetSuspensionPointsForArrayFrame(defaultArrayMechanicalProperties.ArrayFrameSuspensionType),
                FrameBarCount = defaultArrayMechanicalProperties.FrameBarCount,
                SuspensionPointsMode = defaultArrayMechanicalProperties.ArrayFrameSuspensionType,
            });

            for (int i = 0; i < noOfCabinets; i++) {
                unitsInArray.Add(new UnitInArray() {
                    ProductId = arrayId,
                    AngleLabel = angle,
                    unitType = UnitType.Acoustic
                });
            }

            ArrayInputs arrayInputs = new ArrayInputs() {
                ArrayId = mechanicalArrayId,
                ArrayType = (int)type,
                UnitsInArray = unitsInArray
            };
            return arrayInputs;
        }

        /// <summary>
        /// Uses the same frame-then-cabinets layout as the suspended array but sets no ModeType or
        /// cable weight. The frame's angle label comes from SbAngleSuggestionLogic for the default
        /// hardware and suspension type.
        /// </summary>
        private ArrayInputs GetArrayInputForSuspendedSubwooferArray(string arrayId, string hardwareName, ArrayType type,
                                                    int noOfCabinets, uint mechanicalArrayId, int hasPullback,
                                                    DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            List<UnitInArray> unitsInArray = new List<UnitInArray>();
            var angle = GetDefaultAngleForSystem(arrayId);
            var frameAngleLabel = SbAngleSuggestionLogic.GetAngleLabelForAddSystemGroup(defaultArrayMechanicalProperties.DefaultHardwareID,
                                                                                        defaultArrayMechanicalProperties.ArrayFrameSuspensionType);

            // always add default frame first and then the cabinets
            unitsInArray.Add(new UnitInArray() {
                ProductId = hardwareName,
                AngleLabel = frameAngleLabel,
                unitType = UnitType.Mechanical,
                Config = GetConfigForArrayFrame(defaultArrayMechanicalProperties),
                SuspensionPoints = GetSuspensionPointsForArrayFrame(defaultArrayMechanicalProperties.ArrayFrameSuspensionType),
                FrameBarCount = defaultArrayMechanicalProperties.FrameBarCount,
                SuspensionPointsMode = defaultArrayMechanicalProperties.ArrayFrameSuspensionType,
            });

            for (int i = 0; i < noOfCabinets; i++) {
                unitsInArray.Add(new UnitInArray() {
                    ProductId = arrayId,
                    AngleLabel = angle,
                    unitType = UnitType.Acoustic
                });
            }

            ArrayInputs arrayInputs = new ArrayInputs() {
                ArrayId = mechanicalArrayId,
                ArrayType = (int)type,
                HasPullBack = hasPullback,
                UnitsInArray = unitsInArray
            };
            return arrayInputs;
        }

        /// <summary>
        /// Reverses the order: cabinets come first and the frame last. The frame records the
        /// cabinet product as its parent and has no suspension points. For 3 cabinets the list is
        /// [cab, cab, cab, frame], which is why ground-stack count changes insert and remove at
        /// index 0 so the frame stays last.
        /// </summary>
        private ArrayInputs GetArrayInputForGSArray(string arrayId, string hardwareName, ArrayType type, int noOfCabinets,
                                                     uint mechanicalArrayId, int hasPullback,
                                                     DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            List<UnitInArray> unitsInArray = new List<UnitInArray>();
            var angle = GetDefaultAngleForSystem(arrayId);
            // always add cabinets first and then add the lower frame
            for (int i = 0; i < noOfCabinets; i++) {
                unitsInArray.Add(new UnitInArray() {
                    ProductId = arrayId,
                    AngleLabel = angle,
                    unitType = UnitType.Acoustic
                });
            }

            unitsInArray.Add(new UnitInArray() {
                ProductId = hardwareName,
                AngleLabel = GetDefaultAngleZeroForGS(hardwareName),
                unitType = UnitType.Mechanical,
                ParentProductId = arrayId,
                Config = GetConfigForArrayFrame(defaultArrayMechanicalProperties),
                FrameBarCount = defaultArrayMechanicalProperties.FrameBarCount,
                SuspensionPointsMode = defaultArrayMechanicalProperties.ArrayFrameSuspensionType,
            });

            ArrayInputs arrayInputs = new ArrayInputs() {
                ArrayId = mechanicalArrayId,
                ArrayType = (int)type,
                HasPullBack = hasPullback,
                UnitsInArray = unitsInArray
            };
            return arrayInputs;
        }

        /// <summary>
        /// Puts the frame at index 0 followed by the cabinets; 4 cabinets give [frame, cab, cab,
        /// cab, cab]. GetArrayInputs relies on this when it writes suspension mode and pick point
        /// to UnitsInArray[0], and cabinet count changes rely on it when they work at the end of
        /// the list. ModeType comes from the product default and cable weight starts at 0.
        /// </summary>
        private ArrayInputs GetArrayInputForSuspendedArray(string arrayId, string hardwareName, ArrayType type,
                                                    int noOfCabinets, uint mechanicalArrayId, int hasPullback,
                                                    DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            List<UnitInArray> unitsInArray = new List<UnitInArray>();
            var angle = GetDefaultAngleForSystem(arrayId);
            var frameAngleLabel = SbAngleSuggestionLogic.GetAngleLabelForAddSystemGroup(defaultArrayMechanicalProperties.DefaultHardwareID,
                                                                                        defaultArrayMechanicalProperties.ArrayFrameSuspensionType);

            // always add default frame first and then the cabinets
            unitsInArray.Add(new UnitInArray() {
                ProductId = hardwareName,
                AngleLabel = frameAngleLabel,
                unitType = UnitType.Mechanical,
                Config = GetConfigForArrayFrame(defaultArrayMechanicalProperties),
                SuspensionPoints = GetSuspensionPointsForArrayFrame(defaultArrayMechanicalProperties.ArrayFrameSuspensionType),
                FrameBarCount = defaultArrayMechanicalProperties.FrameBarCount,
                SuspensionPointsMode = defaultArrayMechanicalProperties.ArrayFrameSuspensionType,
            });

            for (int i = 0; i < noOfCabinets; i++) {
                unitsInArray.Add(new UnitInArray() {
                    ProductId = arrayId,
                    AngleLabel = angle,
                    unitType = UnitType.Acoustic
                });
            }

            ArrayInputs arrayInputs = new ArrayInputs() {
                ArrayId = mechanicalArrayId,
                ArrayType = (int)type,
                ModeType = (int)defaultArrayMechanicalProperties.DefaultModeType,
                HasPullBack = hasPullback,
                UnitsInArray = unitsInArray,
                CableWeight = 0,
            };
            return arrayInputs;
        }

        /// <summary>
        /// Maps the product's default extension bar settings and frame orientation into a Config.
        /// Orientation strings are parsed as Orientation enum names. An empty frame orientation
        /// gives null, while an unknown name makes Enum.Parse throw. The raw string is also kept as
        /// the display value.
        /// </summary>
        private Config GetConfigForArrayFrame(DefaultArrayMechanicalProperties defaultArrayMechanicalProperties) {
            var extBarCount = defaultArrayMechanicalProperties.DefaultExtBarCount;
            var extBarPosition = defaultArrayMechanicalProperties.DefaultExtensionBarPosition;
            var extBarOrientation = Utilities.EnumHelper.GetEnumStringEnumType<Orientation>(defaultArrayMechanicalProperties.DefaultExtensionBarOrientation);
            var arrayFrameOrientation = defaultArrayMechanicalProperties.DefaultFrameOrientation;
            return new Config {
                ExtBarCount = extBarCount,
                ExtBarOrientation = Convert.ToInt32(extBarOrientation),
                ExtBarPosition = extBarPosition,
                FrameOrientation = !string.IsNullOrEmpty(arrayFrameOrientation) ? (int)Enum.Parse(typeof(Orientation), arrayFrameOrientation) : null,
                FrameOrientationDisplayValue = arrayFrameOrientation
            };
        }

        /// <summary>
        /// noAF and air frames get front and rear labels both set to -1. Every other suspension
        /// type gets null rather than an empty list.
        /// </summary>
        public List<SuspensionPoints> GetSuspensionPointsForArrayFrame(ArrayFrameSuspensionType arrayFrameSuspensionType) {
            List<SuspensionPoints> defaultSuspensionPoints = null;

            if (arrayFrameSuspensionType == ArrayFrameSuspensionType.noAF || arrayFrameSuspensionType == ArrayFrameSuspensionType.air) {
                defaultSuspensionPoints = new List<SuspensionPoints>() {
                    new FrontPointLabel(){ Front =  DefaultSuspensionPoint},
                    new RearPointLabel(){ Rear = DefaultSuspensionPoint}
                };
            }
            return defaultSuspensionPoints;
        }

        /// <summary>
        /// Zero extension bars select the first range. Any other count selects the second range
        /// when there is one and otherwise the first; for example, 2 bars with a single range
        /// return that range. An unknown product or missing ranges give null.
        /// </summary>
        public Tuple<float, float> GetAnglesRangeForGroundStack(string speakerType, int extbarCount) {
            var systemGroupBoxMeta = pmdForUI.FirstOrDefault(x => x.Id.Equals(speakerType));
            if (systemGroupBoxMeta != null && systemGroupBoxMeta.RangeInGroundStack != null) {
                if (extbarCount == 0) {
                    return systemGroupBoxMeta.RangeInGroundStack.FirstOrDefault();
                } else {
                    return systemGroupBoxMeta.RangeInGroundStack.Count > 1
                                ? systemGroupBoxMeta.RangeInGroundStack[1]
                                : systemGroupBoxMeta.RangeInGroundStack.FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the product's first PMDT angle as its default. An unknown id, including null, and
        /// an empty angle list both give 0.
        /// </summary>
        public double GetDefaultAngleForSystem(string arrayId) {
            var pmdt = pmdForUI.FirstOrDefault(x => x.Id.Equals(arrayId));
            return pmdt != null
                ? pmdt.Pmdt.T.FirstOrDefault()
                : 0;
        }

        /// <summary>
        /// Returns 0 when the product's angle list contains 0 or the product is unknown; otherwise
        /// it returns the first listed angle. For example, angles [-3, -1.5] give -3.
        /// </summary>
        private double GetDefaultAngleZeroForGS(string productId) {
            double angle = 0;
            var pmdt = pmdForUI.FirstOrDefault(x => x.Id.Equals(productId));
            if (pmdt != null && !pmdt.Pmdt.T.Contains(0)) {
                angle = pmdt.Pmdt.T.FirstOrDefault(); ;
            }

            return angle;
        }

        /// <summary>
        /// Duplicate angles are removed while list order is kept. An unknown product gets the
        /// single angle 0.
        /// </summary>
        public IList<double> GetAnglesForSpeakerType(string speakerType) {
            var pmdt = pmdForUI.FirstOrDefault(x => x.Id.Equals(speakerType));
            return pmdt != null
                ? pmdt.Pmdt.T.Distinct().ToList()
                : new List<double> { 0 };
        }

        /// <summary>
        /// Get PMDT File
        /// </summary>
        /// <returns></returns>
        private string GetPMDTFile() {
            return FilePathHelper.GetPMDTFilePath();
        }

        #endregion

        /// <summary>
        /// Get default array for a systemGroup
        /// </summary>
        public void GetDefaultArrays(SystemGroupDTO systemGrpDTO) {
            // The numeric engine array id is the text after the first underscore of the generated
            // id, so a_12 gives 12. An id without an underscore makes the index throw.
            var firstSpeaker = systemGrpDTO.LoudSpeakerDTO[0];
            var mechanicalArrayId = Convert.ToUInt32(firstSpeaker.GeneratedLoudSpeakerId.Split('_')[1]);
            var uniqueMechanicalId = systemGrpDTO.LoudSpeakerDTO.First().UniqueMechanicalId;
            GetDefaultArray(systemGrpDTO, mechanicalArrayId, uniqueMechanicalId,
                            out var arrayInputs,
                            out var hasPullbackOriginal);
            // Restores the product default pull-back before saving, because GetDefaultArray may
            // have set it to 0 for ModeType 2 while calling the engine.
            arrayInputs.HasPullBack = hasPullbackOriginal;
            // The inputs are saved even when the engine setup failed; in that case only the
            // MechanicalData entry is missing.
            _mechanicalDataAccess.SaveArrayInputs(arrayInputs, uniqueMechanicalId);
        }

        /// <summary>
        /// Get Default Array for Distributed System Group
        /// </summary>
        public void GetDefaultArraysForMeldavel(SystemGroupDTO systemGrpDTO) {
            var firstSpeaker = systemGrpDTO.LoudSpeakerDTO[0];
            var mechanicalArrayId = Convert.ToUInt32(firstSpeaker.GeneratedLoudSpeakerId.Split('_')[1]);
            // Only the first speaker is sent to the engine. CopyMechanicalData then clones its
            // result and saves inputs for every other speaker.
            GetDefaultArrayForMeldavel(firstSpeaker.UniqueMechanicalId, systemGrpDTO, mechanicalArrayId,
                                    systemGrpDTO.LoudSpeakerSystemId,
                                    systemGrpDTO.NoOfCabinets,
                                    out var arrayInputs);
            _mechanicalDataAccess.SaveArrayInputs(arrayInputs, firstSpeaker.UniqueMechanicalId);
            CopyMechanicalData(systemGrpDTO, arrayInputs);
        }

        /// <summary>
        /// Does nothing when the first speaker got no MechanicalData. Otherwise each later speaker
        /// gets a clone under its own unique mechanical id, and its LoudSpeakerDTO is replaced by a
        /// clone of the first speaker's. Identity fields and layout positions are then restored
        /// from the speaker's own values.
        /// </summary>
        private void CopyMechanicalData(SystemGroupDTO systemGrpDTO, ArrayInputs arrayInputs) {
            var currentLoudspeaker = systemGrpDTO.LoudSpeakerDTO[0];
            if (systemGrpDTO.MechanicalData.TryGetValue(currentLoudspeaker.UniqueMechanicalId, out var mechData)) {
                foreach (var currentSpeaker in systemGrpDTO.LoudSpeakerDTO.Skip(1)) {
                    // Unit relatives are cloned entry by entry, but LoudSpeakerFrames,
                    // LoudSpeakerRelativePosition and OtherDetails remain the same objects as the
                    // first speaker's.
                    var clonedMechanicalData = GetCloneOfMechanicalData(mechData);
                    // Add throws if a later speaker already has data under its id.
                    systemGrpDTO.MechanicalData.Add(currentSpeaker.UniqueMechanicalId, clonedMechanicalData);
                }

                // This loop runs after every clone exists, because it reads each clone back by id
                // to fix its unit ids.
                for (int i = 1; i < systemGrpDTO.LoudSpeakerDTO.Count; i++) {
                    GlobalErrorTray.CopyAndUpdateMechanicalErrorTray(currentLoudspeaker.GeneratedLoudSpeakerId, systemGrpDTO.LoudSpeakerDTO[i].GeneratedLoudSpeakerId);
                    // These values are captured before the entry is replaced by the first
                    // speaker's clone and are written back afterwards. Without this step every
                    // speaker would take on the first speaker's ids, name and positions.
                    var requestId = systemGrpDTO.LoudSpeakerDTO[i].RequestId;
                    var generatedLoudSpeakerId = systemGrpDTO.LoudSpeakerDTO[i].GeneratedLoudSpeakerId;
                    var systemGroupLoudSpeakerName = systemGrpDTO.LoudSpeakerDTO[i].SystemGroupLoudSpeakerName;
                    var uniqueMechanicalId = systemGrpDTO.LoudSpeakerDTO[i].UniqueMechanicalId;
                    var guid = systemGrpDTO.LoudSpeakerDTO[i].Guid;
                    var loudspeakerAbsPosition = systemGrpDTO.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition;
                    var loudspeakerZeroRotationPosition = systemGrpDTO.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition;
                    var position = systemGrpDTO.LoudSpeakerDTO[i].Position;

                    systemGrpDTO.LoudSpeakerDTO[i] = (LoudSpeakerDTO)currentLoudspeaker.Clone();
                    systemGrpDTO.LoudSpeakerDTO[i].UniqueMechanicalId = uniqueMechanicalId;
                    systemGrpDTO.LoudSpeakerDTO[i].Guid = guid;
                    systemGrpDTO.LoudSpeakerDTO[i].Position = position;
                    systemGrpDTO.LoudSpeakerDTO[i].RequestId = requestId;
                    systemGrpDTO.LoudSpeakerDTO[i].GeneratedLoudSpeakerId = generatedLoudSpeakerId;
                    systemGrpDTO.LoudSpeakerDTO[i].SystemGroupLoudSpeakerName = systemGroupLoudSpeakerName;
                    // The speaker's own captured positions are cloned and put back in place of the
                    // first speaker's layout positions that came with the DTO clone.
                    systemGrpDTO.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition = (LoudSpeakerAbsolutePosition)loudspeakerAbsPosition.Clone();
                    systemGrpDTO.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition = (LoudSpeakerZeroGroupRotationPosition)loudspeakerZeroRotationPosition.Clone();
                    // One arrayInputs object is reused for every speaker. Its ArrayId is switched
                    // to this speaker's numeric id before saving, so after the loop it holds the
                    // last speaker's id.
                    arrayInputs.ArrayId = Convert.ToUInt32(generatedLoudSpeakerId.Split('_')[1]);
                    systemGrpDTO.MechanicalData.TryGetValue(systemGrpDTO.LoudSpeakerDTO[i].UniqueMechanicalId, out var clonedMechData);
                    // A clone still carries the first speaker's mechanical id on every unit, so
                    // each unit is rewritten with this speaker's id.
                    clonedMechData.UnitsRelativeDTO.ForEach((x) => x.UniqueMechanicalId = systemGrpDTO.LoudSpeakerDTO[i].UniqueMechanicalId);
                    _mechanicalDataAccess.SaveArrayInputs(arrayInputs, systemGrpDTO.LoudSpeakerDTO[i].UniqueMechanicalId);
                }
            }
        }

        private MechanicalData GetCloneOfMechanicalData(MechanicalData mechanicalData) {
            return new MechanicalData {
                UnitsRelativeDTO = GetCloneOfUnitsRelative(mechanicalData.UnitsRelativeDTO),
                LoudSpeakerFrames = mechanicalData.LoudSpeakerFrames,
                LoudSpeakerRelativePosition = mechanicalData.LoudSpeakerRelativePosition,
                OtherDetails = mechanicalData.OtherDetails
            };
        }

        /// <summary>
        /// Builds a new list holding a Clone of each entry, so the result is a separate list
        /// object. An empty input gives an empty list.
        /// </summary>
        public List<UnitRelativeResponseDTO> GetCloneOfUnitsRelative(List<UnitRelativeResponseDTO> unitsRelatives) {
            var unitRelativeResponse = new List<UnitRelativeResponseDTO>();
            foreach (var unitsRelative in unitsRelatives) {
                unitRelativeResponse.Add((UnitRelativeResponseDTO)unitsRelative.Clone());
            }
            return unitRelativeResponse;
        }

        /// <summary>
        /// Get default 3D Info from Mechanical Engine
        /// </summary>
        public ArrayDataInfo GetDefault3DInfo(string arrayId, int noOfCabinets, string configuration) {
            // Array id 0 is used for previews, which makes ValidateArrayAndGetRenderingData skip
            // the capacity and error tray updates. No group is touched, and the result is keyed by
            // the fixed id temp_umid.
            uint mechanicalArrayId = 0;
            var arrayInputs = CreateDefaultArrayInputs(arrayId, noOfCabinets, mechanicalArrayId, configuration);
            var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
            if (!_predictionAcousticsAPIs.IsPointSourceSystem(configuration)) {
                var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
                UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputs);
            }
            if (isSuspendedSystem) {
                HandlePullBack(arrayInputs, arrayId, string.Empty, GetDefaultPullBackFrame(arrayId, configuration), configuration);
            }
            var jsonArrayRendering = string.Empty;
            var errorMessageIfAny = string.Empty;

            if (SetUpArray(arrayInputs, ref errorMessageIfAny)) {
                jsonArrayRendering = ValidateArrayAndGetRenderingData(arrayInputs.ArrayId, arrayId, configuration);
            } else {
                PredictionLogger.Error(" mechEngine GetDefault3DInfo:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
            }

            var arrayOutput = JsonConvert.DeserializeObject<ArrayOutputModel>(jsonArrayRendering);
            ArrayDataInfo defaultArrayObj = new ArrayDataInfo {
                LoudSpeakerDTO = new List<LoudSpeakerDTO>() { new LoudSpeakerDTO() { UniqueMechanicalId = "temp_umid" } }
            };
            // Positions come from the order of the inputs through the first GetUnitsRelative
            // overload, which sets no presets and no mechanical id.
            var unitsRelative = GetUnitsRelative(arrayOutput.Units, arrayInputs.UnitsInArray, arrayId);
            defaultArrayObj.MechanicalData.Add("temp_umid", new MechanicalData() { UnitsRelativeDTO = unitsRelative, LoudSpeakerRelativePosition = GetLoudSpeakerRelativePosition(arrayOutput) });
            return defaultArrayObj;
        }

        /// <summary>
        /// Get Default 3DInfo for Distributed System Group
        /// </summary>
        public ArrayDataInfo GetDefault3DInfoForMeldavel(string arrayId, int noOfPositions, int noOfCabinets) {
            // Builds one distributed subwoofer position with array id 0 and serializes the whole
            // list, so here the engine receives a JSON array. Only the first rendered array is
            // read back.
            uint mechanicalArrayId = 0;
            var arrayInputsForMELDAVEL = CreateDefaultArrayInputsForMeldavel(mechanicalArrayId, arrayId, 1, noOfCabinets);
            var jsonInput = JsonConvert.SerializeObject(arrayInputsForMELDAVEL);
            var jsonArrayRendering = string.Empty;
            var jsonArrayFrameRendering = string.Empty;
            var errorMessageIfAny = string.Empty;

            if (mechEngine.SetUpMELDAVELArray(jsonInput, ref errorMessageIfAny)) {
                jsonArrayRendering = mechEngine.GetMELDAVELArrayRenderingData();
            } else {
                PredictionLogger.Error(" mechEngine GetDefault3DInfoForMeldavel:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
            }

            var arrayOutput = JsonConvert.DeserializeObject<List<ArrayOutputModel>>(jsonArrayRendering).First();
            ArrayDataInfo defaultArrayObj = new ArrayDataInfo {
                LoudSpeakerDTO = new List<LoudSpeakerDTO>() { new LoudSpeakerDTO() { UniqueMechanicalId = "temp_umid" } }
            };
            // The inputs list holds a single position, so FirstOrDefault gives that position's
            // units.
            var unitsRelative = GetUnitsRelative(arrayOutput.Units, arrayInputsForMELDAVEL.FirstOrDefault()?.UnitsInArray, arrayId);
            defaultArrayObj.MechanicalData.Add("temp_umid", new MechanicalData() { UnitsRelativeDTO = unitsRelative, LoudSpeakerRelativePosition = GetLoudSpeakerRelativePosition(arrayOutput) });

            return defaultArrayObj;
        }

        /// <summary>
        /// Each position gets its own ArrayInputs, but all of them share one unitsInArray list, so
        /// a change to one position's units shows up in all. ArrayType 4 and column orientation are
        /// fixed, and cabinets start at angle 0. Both callers pass noOfPositions 1.
        /// </summary>
        private List<ArrayInputs> CreateDefaultArrayInputsForMeldavel(uint mechanicalArrayId, string systemId, int noOfPositions, int noOfCabinets) {
            List<ArrayInputs> arrayInputs;
            List<UnitInArray> unitsInArray = new List<UnitInArray>();
            for (int i = 0; i < noOfCabinets; i++) {
                unitsInArray.Add(new UnitInArray() {
                    ProductId = systemId,
                    AngleLabel = 0,
                    unitType = UnitType.Acoustic
                });
            }

            arrayInputs = new List<ArrayInputs>();
            for (int i = 0; i < noOfPositions; i++) {
                arrayInputs.Add(new ArrayInputs() {
                    ArrayId = mechanicalArrayId,
                    ArrayType = 4,
                    HAngle = 0,
                    SubWooferOrientation = SubWooferOrientation.Column,
                    UnitsInArray = unitsInArray,
                });
            }

            return arrayInputs;
        }

        private string ValidateArrayAndGetRenderingData(uint arrayId, string loudSpeakerSystemId, string configuration, string systemGroupArrayId = "") {
            // Distributed subwoofer rendering is read without an array id, so it reflects the last
            // MELDAVEL setup.
            var finalArrayData = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration) ? mechEngine.GetMELDAVELArrayRenderingData() : mechEngine.GetArrayRenderingData(arrayId);
            // Capacity and the global error tray are updated only for arrays with an id above 0
            // that are not distributed subwoofers. The error tray receives the capacity-updated
            // JSON, while previews with id 0 get the raw rendering.
            if (arrayId > 0 && !_predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration)) {
                finalArrayData = UpdateCapacity(finalArrayData, loudSpeakerSystemId, configuration);
                GlobalErrorTray.UpdateGlobalErrorTray(systemGroupArrayId, in finalArrayData);
            }

            return finalArrayData;
        }

        private void LogSampleFilesToFacilitateUnitTesting(in ArrayInputs arrayInputs, string jsonInput) {
            try {
                if (AppSettingsHelper.CanCaptureTestData) {
                    string getUniqueProductsOnly = string.Empty;
                    arrayInputs.UnitsInArray.ForEach(x => {
                        if (!getUniqueProductsOnly.Contains(x.ProductId + "-")) {
                            getUniqueProductsOnly += $"{x.ProductId}-";
                        }
                    });
                }
            } catch (Exception) {
                PredictionLogger.Error("Could not 'name' test jsons");
            }
        }

        /// <summary>
        /// Updates capacity only if it is returned as 0.
        /// </summary>
        /// <param name="jsonArrayRendering"></param>
        /// <param name="loudspeakerSystemId"></param>
        private string UpdateCapacity(string jsonArrayRendering, string loudspeakerSystemId, string configuration) {
            // A null or zero load limit is replaced by the system capacity from product data; a
            // nonzero value such as 750 is kept. The returned JSON is the re-serialized model, not
            // the engine's original text.
            var arrayOutput = JsonConvert.DeserializeObject<ArrayOutputModel>(jsonArrayRendering);
            if (arrayOutput.OtherDetails.LoadLimit == null || arrayOutput.OtherDetails.LoadLimit == 0f) {
                arrayOutput.OtherDetails.LoadLimit = _predictionAcousticsAPIs.GetSystemCapacity(loudspeakerSystemId, configuration);
            }

            return JsonConvert.SerializeObject(arrayOutput);
        }

        /// <summary>
        /// Reloads the stored inputs for the array, runs one engine setup and rendering pass and
        /// converts the result. It returns null when setup fails, when the rendering is empty, or
        /// when anything throws, and each of these failures is only logged.
        /// </summary>
        public MechanicalData GetDataFromME(string systemGroupArrayId, bool needsAngleSuggestionFromME, string configuration,
                                            string loudSpeakerSystemId, string uniqueMechanicalId,
                                            bool switchedToSingle = false, bool anglesUpdated = false, bool isAddArray = false) {
            var errorMessageIfAny = string.Empty;
            MechanicalData mechanicalData = null;
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(loudSpeakerSystemId, configuration);
            var arrayFrameOptionsDTO = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            // Passing false for the cabinet count workflow means pull-back, angle compensation and
            // the HasPullBack override are all applied during this reload.
            var arrayInputs = GetArrayInputs(systemGroupArrayId, configuration, loudSpeakerSystemId, uniqueMechanicalId,
                                             needsAngleSuggestionFromME, false, arrayFrameOptionsDTO, switchedToSingle, anglesUpdated);
            var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
            arrayInputs.IsAddArray = isAddArray;
            // The index is computed after GetArrayInputs has appended any pull-back frame, so it
            // reflects the final unit list sent to the engine.
            UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputs);

            try {
                if (SetUpArray(arrayInputs, ref errorMessageIfAny, configuration)) {
                    var jsonArrayRendering = ValidateArrayAndGetRenderingData(arrayInputs.ArrayId, loudSpeakerSystemId, configuration, systemGroupArrayId);
                    if (!String.IsNullOrEmpty(jsonArrayRendering)) {
                        var jsonArrayFrameRendering = mechEngine.GetRenderingDataForArrayFrame(arrayInputs.ArrayId);
                        return GetMechanicalData(jsonArrayRendering, jsonArrayFrameRendering, configuration,
                                                    arrayInputs.UnitsInArray, loudSpeakerSystemId, uniqueMechanicalId);
                    }
                } else {
                    PredictionLogger.Error(" mechEngine GetDataFromME:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
                }
            } catch (Exception e) {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return mechanicalData;
        }

        /// <summary>
        /// Meant for callers that already hold prepared inputs and acoustic units. It neither
        /// reloads them nor applies pull-back, compensation or frame options, and it leaves
        /// IsAddArray as the caller set it.
        /// </summary>
        public MechanicalData GetDataFromME(string systemGroupArrayId, bool needsAngleSuggestionFromME, string configuration,
                                            string loudSpeakerSystemId, string uniqueMechanicalId, ArrayInputs arrayInputs, List<ArrayAcousticUnit> arrayAcousticUnits) {
            var errorMessageIfAny = string.Empty;
            MechanicalData mechanicalData = null;
            var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
            UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputs);
            try {
                if (SetUpArray(arrayInputs, ref errorMessageIfAny, configuration)) {
                    var jsonArrayRendering = ValidateArrayAndGetRenderingData(arrayInputs.ArrayId, loudSpeakerSystemId, configuration, systemGroupArrayId);
                    if (!String.IsNullOrEmpty(jsonArrayRendering)) {
                        var jsonArrayFrameRendering = mechEngine.GetRenderingDataForArrayFrame(arrayInputs.ArrayId);
                        return GetMechanicalData(jsonArrayRendering, jsonArrayFrameRendering, configuration,
                                                    arrayInputs.UnitsInArray, loudSpeakerSystemId, uniqueMechanicalId);
                    }
                } else {
                    PredictionLogger.Error(" mechEngine GetDataFromME:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
                }
            } catch (Exception e) {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return mechanicalData;
        }

        /// <summary>
        /// Reloads inputs like GetDataFromME but requests rendering with the extra true argument
        /// and skips ValidateArrayAndGetRenderingData. As a result the load limit is not filled in
        /// and the global error tray is not updated.
        /// </summary>
        public MechanicalData GetRiggingManualDataFromME(string systemGroupArrayId, bool needsAngleSuggestionFromME, string configuration,
                                                         string loudSpeakerSystemId, string uniqueMechanicalId) {
            var errorMessageIfAny = string.Empty;
            MechanicalData mechanicalData = null;
            var arrayFrameOptionsDTO = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            var arrayInputs = GetArrayInputs(systemGroupArrayId, configuration, loudSpeakerSystemId, uniqueMechanicalId,
                                             needsAngleSuggestionFromME, false, arrayFrameOptionsDTO);
            var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(loudSpeakerSystemId, configuration);
            UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputs);
            try {
                if (SetUpArray(arrayInputs, ref errorMessageIfAny, configuration)) {
                    var jsonArrayRendering = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration)
                                                ? mechEngine.GetMELDAVELArrayRenderingData(true)
                                                : mechEngine.GetArrayRenderingData(arrayInputs.ArrayId, true);
                    if (!String.IsNullOrEmpty(jsonArrayRendering)) {
                        var jsonArrayFrameRendering = mechEngine.GetRenderingDataForArrayFrame(arrayInputs.ArrayId);
                        return GetMechanicalData(jsonArrayRendering, jsonArrayFrameRendering, configuration,
                                                 arrayInputs.UnitsInArray, loudSpeakerSystemId, uniqueMechanicalId);
                    }
                } else {
                    PredictionLogger.Error(" mechEngine GetRiggingManualDataFromME:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
                }
            } catch (Exception e) {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return mechanicalData;
        }

        /// <summary>
        /// Only a non-null configuration that is a distributed subwoofer goes to the MELDAVEL
        /// setup; callers that omit configuration always use the standard setup. errorMessageIfAny
        /// carries the engine's message back to the caller for logging.
        /// </summary>
        private bool SetUpArray(ArrayInputs arrayInputs, ref string errorMessageIfAny, string configuration = null) {
            var jsonInput = JsonConvert.SerializeObject(arrayInputs);
            if (configuration != null && _predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration)) {
                PredictionLogger.Debug("SetUpArray : {0}", jsonInput);
                return mechEngine.SetUpMELDAVELArray(jsonInput, ref errorMessageIfAny);
            } else {
                PredictionLogger.Debug("SetUpArray : {0}", jsonInput);
                return mechEngine.SetUpArray(jsonInput, ref errorMessageIfAny);
            }
        }

        /// <summary>
        /// All DXF arrays are serialized into one JSON list and set up in a single engine call.
        /// </summary>
        private bool SetUpDxfArrays(List<ArrayInputsForDxf> arrayInputs, ref string errorMessageIfAny) {
            var jsonInput = JsonConvert.SerializeObject(arrayInputs);
            return mechEngine.SetUpArrays(jsonInput, ref errorMessageIfAny);
        }

        /// <summary>
        /// The whole export request, with the project name and every array, goes to the engine in
        /// one call.
        /// </summary>
        private bool SetUpEaseGllArrays(ArraysInputsEaseGll arraysInputs, ref string errorMessageIfAny) {
            var jsonInput = JsonConvert.SerializeObject(arraysInputs);
            return mechEngine.SetUpArraysForEaseGll(jsonInput, ref errorMessageIfAny);
        }

        /// <summary>
        /// This method calculates the splay angles for arrays and speakers for the AutoSplay functionality
        /// It makes use of the acoustic plane intersections to calculate the splay angles. 
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="autoSplayMarker"></param>
        /// <param name="configuration"></param>
        /// <param name="arrayId"></param>
        /// <param name="planes2d"></param>
        /// <returns></returns>
        public Status AutoSplay(string uniqueMechanicalId, string systemGroupArrayId, AutoSplayMarkerModel autoSplayMarker,
                                 string configuration, string arrayId, IEnumerable<Acoustic2DPlaneFromAce> planes2d, ArrayInputs arrayInputs,
                                 List<ArrayAcousticUnit> arrayAcousticUnits, float overshootAngle) {
            // The returned status tells whether the splay inputs were accepted. Angles are written
            // back and the pick point is updated only when a splay list was actually calculated.
            bool isSuspended = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
            UpdateIndexOfFirstNonSubwoofer(isSuspended, arrayAcousticUnits, arrayInputs);
            IList<UnitsRelativeAcoustics> unitsRelativeAcoustic = _mechanicsDataAccess.GetSystemGroupArraysUnitRelative(uniqueMechanicalId);
            IList<UnitsRelativeAcoustics> unitsRelativeMechanical = _mechanicsDataAccess.GetUnitsRelativeMechanical(uniqueMechanicalId);

            //accounted only for subs post processing of takeoffnodes which is not done for the others, hence removing speakers for clarity
            arrayInputs.UnitsInArray.RemoveAll(x => x.unitType != UnitType.Acoustic && x.unitType != UnitType.Mechanical);
            var anglesForSplay = CalculateSplay(out Status status, autoSplayMarker, isSuspended, arrayInputs, planes2d,
                                                unitsRelativeAcoustic, unitsRelativeMechanical, arrayAcousticUnits, overshootAngle,
                                                out var angleLabelForRigging, out var extBarPosition);

            if (anglesForSplay != null) {
                // The filtered unit list, which now holds only acoustic and mechanical units, is
                // the one that receives the new angles and is saved.
                UpdateArrayInputs(uniqueMechanicalId, isSuspended, systemGroupArrayId, anglesForSplay, arrayInputs.UnitsInArray);
                UpdateAutoSplayPickPointData(uniqueMechanicalId, angleLabelForRigging, extBarPosition);
            }

            return status;
        }

        private List<float> CalculateSplay(out Status status,
                                            AutoSplayMarkerModel autoSplayMarker,
                                            bool isSuspended, ArrayInputs arrayInputs, IEnumerable<Acoustic2DPlaneFromAce> planes2d,
                                            IList<UnitsRelativeAcoustics> unitsRelativeAcoustic,
                                            IList<UnitsRelativeAcoustics> unitsRelativeMechanical,
                                            List<ArrayAcousticUnit> arrayAcousticUnits,
                                            float overshootAngle,
                                            out int angleLabelForRigging,
                                            out string extBarPosition) {
            angleLabelForRigging = 0;
            extBarPosition = string.Empty;
            // An EndPointR of exactly 0 is replaced by positive infinity on the caller's marker
            // object; any other value is kept.
            autoSplayMarker.EndPointR = autoSplayMarker.EndPointR != 0.0f ? autoSplayMarker.EndPointR : float.PositiveInfinity;
            var autoSplay = new AutoSplay(this, _venueDataAccess, _loudspeakersDataAccess);
            var heights = _projectSettingsDataAccess.GetAudienceHeights().AudienceHeights;
            // The speaker is looked up by a_ followed by the numeric array id, the same form
            // GetDefaultArrays splits, so id 12 gives a_12.
            var speakerProp = _mechanicsDataAccess.GetLoudspeaker($"a_{arrayInputs.ArrayId}");
            autoSplay.SetUserInput(out status, speakerProp, autoSplayMarker, arrayInputs, planes2d.ToList(), isSuspended,
                                            arrayAcousticUnits, unitsRelativeAcoustic, unitsRelativeMechanical, heights);
            // When the inputs are rejected, status carries the reason, no calculation runs, and
            // the rigging angle and extension bar outputs stay at 0 and empty.
            if (!status.Equals(Status.Success))
                return null;
            return autoSplay.CalculateSplay(overshootAngle, out angleLabelForRigging, out extBarPosition);
        }

        /// <summary>
        /// Only compression and free-hanging frames get a pick point; all others return at once.
        /// The mechanical unit config with extension bars is preferred, and otherwise the first
        /// config is used.
        /// </summary>
        private void UpdateAutoSplayPickPointData(string uniqueMechanicalId, int angleLabelForRigging, string extBarPosition) {
            var arrayFrameOptionsDTO = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            var isConventional = arrayFrameOptionsDTO?.SuspensionPoints == ArrayFrameSuspensionType.compression ||
                    arrayFrameOptionsDTO?.SuspensionPoints == ArrayFrameSuspensionType.freeHanging;

            if (!isConventional) {
                return;
            }
            var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId);
            var mechanicalUnitConfig = mechanicalUnits?.FirstOrDefault(config => config.ExtBarCount > 0) ?? mechanicalUnits?.FirstOrDefault();

            if (mechanicalUnitConfig == null) {
                return;
            }

            if (!string.IsNullOrEmpty(extBarPosition)) {
                // A non-numeric extension bar position is saved to the chosen unit config; a
                // purely numeric one is not stored.
                var isOnlyNumber = extBarPosition.All(char.IsDigit);
                if (!isOnlyNumber) {
                    _mechanicsDataAccess.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId,
                        new Dictionary<string, string> { { Constants.ExtensionBarPosition, extBarPosition } });
                }
            }

            // The pick point is the rigging angle, followed by the extension bar position when
            // that position is not numeric: angle 7 with B gives 7B, while 7 with 3 or with no
            // position gives 7. A suggested position wins over the stored one, and an angle of 0
            // or below leaves the pick point unchanged.
            if (angleLabelForRigging > 0) {
                var extPositionToBeUsed = string.IsNullOrEmpty(extBarPosition) ? (mechanicalUnitConfig.ExtBarPosition ?? string.Empty) : extBarPosition;
                var newPickPoint = string.IsNullOrEmpty(extPositionToBeUsed) || extPositionToBeUsed.All(char.IsDigit)
                    ? $"{angleLabelForRigging}" : $"{angleLabelForRigging}{extPositionToBeUsed}";

                _mechanicsDataAccess.UpdateArrayFrameOptionsTable(uniqueMechanicalId, Constants.PickPoint, newPickPoint);
            }
        }

        private void UpdateArrayInputs(string uniqueMechanicalId, bool isSuspended, string systemGroupArrayId, List<float> adjustedAngles, List<UnitInArray> unitsInArray) {
            // Angles are applied only when there is exactly one per unit, in order. Otherwise the
            // units are still saved, with their old angles.
            if (adjustedAngles.Count == unitsInArray.Count) {
                for (int i = 0; i < unitsInArray.Count; i++) {
                    unitsInArray[i].AngleLabel = Convert.ToDouble(adjustedAngles[i]).TruncateValue();
                }
            }
            _mechanicsDataAccess.UpdateInputDataForAutoSplay(uniqueMechanicalId, isSuspended, systemGroupArrayId, unitsInArray);
        }

        /// <summary>
        /// Appends the product's pull-back frame unit when HasPullBack is 1, the product has such a
        /// frame, and the stored mechanical units for this id do not already include it, so
        /// reloaded inputs do not gain a second copy. The appended unit carries only its product
        /// id.
        /// </summary>
        private void HandlePullBack(ArrayInputs arrayInputs, string arrayId, string uniqueMechanicalId, string pullBackFrame, string configuration) {
            if (arrayInputs.HasPullBack == 1) {
                var pullBackFrameId = _predictionAcousticsAPIs.GetPullbackFrameId(arrayId, pullBackFrame, configuration);
                if (!string.IsNullOrEmpty(pullBackFrameId)) {
                    var units = _mechanicalDataAccess.GetUpdatableMechanicalUnits(uniqueMechanicalId, configuration);
                    if (!units.Any(x => x.ProductId.Equals(pullBackFrameId))) {
                        arrayInputs.UnitsInArray.Add(new UnitInArray() { ProductId = pullBackFrameId });
                    }
                }
            }
        }
        /// <summary>
        /// Applies the same pull-back rule to the EaseGll input type.
        /// </summary>
        private void HandlePullBackForEaseGll(ArrayInputsForEaseGll arrayInputs, string arrayId, string uniqueMechanicalId, string pullBackFrame, string configuration) {
            if (arrayInputs.HasPullBack == 1) {
                var pullBackFrameId = _predictionAcousticsAPIs.GetPullbackFrameId(arrayId, pullBackFrame, configuration);
                if (!string.IsNullOrEmpty(pullBackFrameId)) {
                    var units = _mechanicalDataAccess.GetUpdatableMechanicalUnits(uniqueMechanicalId, configuration);
                    if (!units.Any(x => x.ProductId.Equals(pullBackFrameId))) {
                        arrayInputs.UnitsInArray.Add(new UnitInArrayForEaseGll() { ProductId = pullBackFrameId });
                    }
                }
            }
        }

        /// <summary>
        /// Performs the same search as the ArrayInputs overload below, for EaseGll inputs, but
        /// treats only the Subwoofer type as a subwoofer.
        /// </summary>
        private void UpdateIndexOfFirstNonSubwoofer(bool isSuspendedSystem, List<ArrayAcousticUnit> arrayAcousticUnits, ArrayInputsForEaseGll arrayInputs) {
            var subwooferProductIds = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).Select(x => x.ProductId);
            if (isSuspendedSystem) {
                var indexOfSuspensionPoint = arrayInputs.UnitsInArray.FirstOrDefault(x =>
                                                                        x.unitType != UnitType.Mechanical && !subwooferProductIds.Contains(x.ProductId));
                arrayInputs.IndexOfFirstNonSubWoofer = arrayInputs.UnitsInArray.IndexOf(indexOfSuspensionPoint);
            } else {
                var firstNonSubwoofer = arrayInputs.UnitsInArray.LastOrDefault(x => x.unitType != UnitType.Mechanical && !subwooferProductIds.Contains(x.ProductId));
                arrayInputs.IndexOfFirstNonSubWoofer = arrayInputs.UnitsInArray.IndexOf(firstNonSubwoofer);
            }
        }

        /// <summary>
        /// For suspended arrays the index is that of the first unit that is neither mechanical nor
        /// a subwoofer product: [frame, sub, sub, top, top] gives 3, and when no unit qualifies it
        /// gives 1. Otherwise the last such unit is used, so [top, top, sub, frame] gives 1.
        /// </summary>
        private void UpdateIndexOfFirstNonSubwoofer(bool isSuspendedSystem, List<ArrayAcousticUnit> arrayAcousticUnits, ArrayInputs arrayInputs) {
            var subwooferProductIds = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)
                                                                    || x.AcousticUnitType.Equals(AcousticUnitType.IdenticalSubwoofer))
                                                        .Select(x => x.ProductId);
            if (isSuspendedSystem) {
                var indexOfSuspensionPoint = arrayInputs.UnitsInArray.FirstOrDefault(x =>
                                                                                     x.unitType != UnitType.Mechanical && !subwooferProductIds.Contains(x.ProductId));
                arrayInputs.IndexOfFirstNonSubWoofer = indexOfSuspensionPoint == null ? 1 : arrayInputs.UnitsInArray.IndexOf(indexOfSuspensionPoint);
            } else {
                var firstNonSubwoofer = arrayInputs.UnitsInArray.LastOrDefault(x => x.unitType != UnitType.Mechanical &&
                                                                                !subwooferProductIds.Contains(x.ProductId));
                arrayInputs.IndexOfFirstNonSubWoofer = arrayInputs.UnitsInArray.IndexOf(firstNonSubwoofer);
            }
        }

        /// <summary>
        /// Reloads the stored inputs and prepares them for the engine. The cabinet count workflow
        /// skips pull-back, compensation and the HasPullBack override here, because
        /// HandleCabinetsCountUpdate applies them itself after resizing the cabinets.
        /// </summary>
        public ArrayInputs GetArrayInputs(string systemGroupArrayId, string configuration, string loudSpeakerSystemId,
                                        string uniqueMechanicalId, bool needsAngleSuggestionFromME,
                                        bool isCabineCountUpdateWorkflow, ArrayFrameOptionsDTO arrayFrameOptionsDTO,
                                        bool switchedToSingle = false, bool anglesUpdated = false) {
            ArrayInputs arrayInputs;
            arrayInputs = _mechanicalDataAccess.GetArrayInputs(systemGroupArrayId, uniqueMechanicalId, configuration);
            arrayInputs.SwitchedToSingle = switchedToSingle;
            arrayInputs.AnglesUpdated = anglesUpdated;
            if (!isCabineCountUpdateWorkflow) {
                HandlePullBack(arrayInputs, loudSpeakerSystemId, uniqueMechanicalId, _mechanicsDataAccess.GetPullBackFrame(uniqueMechanicalId),
                                configuration);
            }
            if (!isCabineCountUpdateWorkflow) {
                // Compensation reads HasPullBack as it was stored, before the frame options may
                // override it further down.
                HandleAngleCompensation(loudSpeakerSystemId, configuration, arrayFrameOptionsDTO, arrayInputs);
            }
            if (needsAngleSuggestionFromME) {
                // When a suggestion is requested, the first unit's angle label is replaced with
                // LoudSpeakerConstants.SB_AngleLabelForMESuggestion; in suspended layouts that
                // first unit is the frame.
                arrayInputs.UnitsInArray[0].AngleLabel = LoudSpeakerConstants.SB_AngleLabelForMESuggestion;
            }
            var isPointSourceWithAF = this.IsPointSourceWithAF(systemGroupArrayId, arrayFrameOptionsDTO.ArrayFrameType);
            // Suspended arrays, and point sources with a frame whose type is not the bus anchor,
            // have their frame at index 0. That unit receives the suspension mode and, for
            // compression suspension with a stored pick point, the pick point.
            if ((_predictionAcousticsAPIs.IsSuspendedSystem(configuration)) | isPointSourceWithAF) {
                //add suspension points here, from the incoming json
                arrayInputs.UnitsInArray[0].SuspensionPointsMode = arrayFrameOptionsDTO.SuspensionPoints;
                if (!isCabineCountUpdateWorkflow) {
                    // In compression mode (SuspensionMode 2) HasPullBack follows the pull-back
                    // flag from the frame options; otherwise the stored value stays.
                    arrayInputs.HasPullBack = IsCompressionMode(arrayFrameOptionsDTO) ? Convert.ToInt32(arrayFrameOptionsDTO.Pullback) : arrayInputs.HasPullBack;
                }
                if (arrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.compression) {
                    if (!string.IsNullOrEmpty(arrayFrameOptionsDTO.PickPoint)) {
                        arrayInputs.UnitsInArray[0].PickPoint = arrayFrameOptionsDTO.PickPoint;
                    }
                }
            }

            return arrayInputs;
        }

        /// <summary>
        /// Reads the system group by array id. A point source with a frame counts only when its
        /// frame type is not the bus anchor description.
        /// </summary>
        private bool IsPointSourceWithAF(string systemGroupArrayId, string arrayFrameType) {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(systemGroupArrayId);
            return systemGroup.IsPointSourceWithAF && arrayFrameType != EnumHelper.GetEnumDescription(ArrayFrameType.BusAnchor);
        }

        /// <summary>
        /// SuspensionMode 2 is the only value treated as compression mode;
        /// HandleCabinetsCountUpdate repeats the same test inline.
        /// </summary>
        private bool IsCompressionMode(ArrayFrameOptionsDTO arrayFrameOptionsDTO) {
            return arrayFrameOptionsDTO.SuspensionMode == 2;
        }

        /// <summary>
        /// Method to get array inputs for dxf
        /// </summary>
        /// <param name="sgName"></param>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="loudSpeakerSystemId"></param>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="pullBackRequired"></param>
        /// <param name="needsAngleSuggestionFromME"></param>
        /// <returns></returns>
        public ArrayInputsForDxf GetArrayInputsForDxf(bool isSuspendedSystem, string sgName, string systemGroupArrayId, string configuration, string loudSpeakerSystemId,
                                                      string uniqueMechanicalId, bool pullBackRequired = true, bool needsAngleSuggestionFromME = false) {
            ArrayInputsForDxf arrayInputsForDxf;
            // DXF inputs are prepared like GetArrayInputs, except that the caller's
            // isSuspendedSystem decides the suspension branch, pull-back can be switched off, and
            // the HasPullBack override applies whenever that branch runs.
            arrayInputsForDxf = _mechanicalDataAccess.GetArrayInputsForDxf(sgName, systemGroupArrayId, uniqueMechanicalId, configuration);
            var arrayFrameOptionsDTO = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);

            if (pullBackRequired) {
                HandlePullBack(arrayInputsForDxf, loudSpeakerSystemId, uniqueMechanicalId, _mechanicsDataAccess.GetPullBackFrame(uniqueMechanicalId), configuration);
            }
            if (needsAngleSuggestionFromME) {
                arrayInputsForDxf.UnitsInArray[0].AngleLabel = LoudSpeakerConstants.SB_AngleLabelForMESuggestion;
            }
            HandleAngleCompensation(loudSpeakerSystemId, configuration, arrayFrameOptionsDTO, arrayInputsForDxf);
            var isPointSourceWithAF = this.IsPointSourceWithAF(systemGroupArrayId, arrayFrameOptionsDTO.ArrayFrameType);
            if (isSuspendedSystem | isPointSourceWithAF) {
                //add suspension points here, from the incoming json
                arrayInputsForDxf.UnitsInArray[0].SuspensionPointsMode = arrayFrameOptionsDTO.SuspensionPoints;
                arrayInputsForDxf.HasPullBack = IsCompressionMode(arrayFrameOptionsDTO) ? Convert.ToInt32(arrayFrameOptionsDTO.Pullback) : arrayInputsForDxf.HasPullBack;
            }

            return arrayInputsForDxf;
        }

        public ArrayInputsForEaseGll GetArrayInputsForEaseGll(string systemGroupArrayId, string configuration, string loudSpeakerSystemId,
                                                     string uniqueMechanicalId, bool pullBackRequired = true, bool needsAngleSuggestionFromME = false) {
            ArrayInputsForEaseGll arrayInputsForEaseGll;
            // EaseGll inputs get the EaseGll pull-back handling and the optional suggestion label,
            // and the configuration decides the suspension branch.
            arrayInputsForEaseGll = _mechanicalDataAccess.GetArrayInputsForEaseGll(systemGroupArrayId, uniqueMechanicalId, configuration);
            var arrayFrameOptionsDTO = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);

            if (pullBackRequired) {
                HandlePullBackForEaseGll(arrayInputsForEaseGll, loudSpeakerSystemId, uniqueMechanicalId, _mechanicsDataAccess.GetPullBackFrame(uniqueMechanicalId), configuration);
            }
            if (needsAngleSuggestionFromME) {
                arrayInputsForEaseGll.UnitsInArray[0].AngleLabel = LoudSpeakerConstants.SB_AngleLabelForMESuggestion;
            }

            var isPointSourceWithAF = this.IsPointSourceWithAF(systemGroupArrayId, arrayFrameOptionsDTO.ArrayFrameType);
            if ((_predictionAcousticsAPIs.IsSuspendedSystem(configuration)) | isPointSourceWithAF) {
                //add suspension points here, from the incoming json
                arrayInputsForEaseGll.UnitsInArray[0].SuspensionPointsMode = arrayFrameOptionsDTO.SuspensionPoints;
                arrayInputsForEaseGll.HasPullBack = IsCompressionMode(arrayFrameOptionsDTO) ? Convert.ToInt32(arrayFrameOptionsDTO.Pullback) : arrayInputsForEaseGll.HasPullBack;
            }

            return arrayInputsForEaseGll;
        }

        /// <summary>
        /// Get data about changed cabinet positions in the chain from ME. Update backendProd DB, apply changes
        /// </summary>
        /// <param name="arrayDataDtos"></param>
        /// <param name="newNoOfCabinets"></param>
        public bool HandleCabinetsCountUpdate(List<LoudSpeakerDTO> arrayDataDtos, int newNoOfCabinets,
                                              bool needAngleSuggestionFromME, out Dictionary<string, MechanicalData> mechanicalData) {
            // Processes each array of the group in turn, taking the group and configuration from
            // the first speaker. A failed preset check stops the loop with false, while a failed
            // engine setup marks false but continues with the next array. Arrays handled before a
            // stop keep their saved changes, and mechanicalData gets one entry for each array that
            // rendered.
            mechanicalData = new Dictionary<string, MechanicalData>();
            bool isValid = true;
            try {
                var systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(arrayDataDtos?.FirstOrDefault().GeneratedLoudSpeakerId);
                var configuration = systemGroup.Configuration;
                var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
                var suspendedSubwooferConfiguration = EnumHelper.GetEnumDescription(Configuration.SuspendedSubwooferArray);
                var isDistributedSubwooferSystem = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration);
                foreach (var arrayDataDto in arrayDataDtos) {
                    if (isDistributedSubwooferSystem) {
                        // For distributed subwoofers, stored orientation and gain are reset before
                        // the inputs are loaded, as described at ResetPropertiesForMeldavel.
                        ResetPropertiesForMeldavel(arrayDataDto.GeneratedLoudSpeakerId, arrayDataDto.UniqueMechanicalId);
                    }
                    var arrayFrameOptionsDTO = _mechanicsDataAccess.GetArrayFrameOptions(arrayDataDto.UniqueMechanicalId);
                    var arrayInputs = GetArrayInputs(arrayDataDto.GeneratedLoudSpeakerId, configuration,
                                                            systemGroup.LoudSpeakerSystemId,
                                                            arrayDataDto.UniqueMechanicalId, needAngleSuggestionFromME,
                                                            true, arrayFrameOptionsDTO);
                    // Only acoustic units are counted, so frames and other mechanical units do not
                    // affect the difference between old and new counts.
                    var existingCabinets = arrayInputs.UnitsInArray.Count(x => x.unitType.Equals(UnitType.Acoustic));
                    var suspensionPointsToBeRemoved = HandleCabinetsBasedOnConfiguration(arrayDataDto.UniqueMechanicalId, isSuspendedSystem, newNoOfCabinets,
                                                                arrayInputs, existingCabinets);
                    //Validate all presets of cabinets before updating cabinets data as this deletes presets
                    if (!isDistributedSubwooferSystem && !configuration.Equals(suspendedSubwooferConfiguration)
                            && !IsValidArray(systemGroup.LoudSpeakerSystemId, configuration, arrayInputs)) {
                        isValid = false;
                        break;
                    } else {
                        // Supporting units whose parent cabinet product is gone are deleted from
                        // storage before the cabinet changes are saved.
                        foreach (var pointToRemove in suspensionPointsToBeRemoved) {
                            _mechanicalDataAccess.RemoveMechanicalUnit(arrayDataDto.UniqueMechanicalId, pointToRemove);
                        }
                        UpdateAcousticUnitsInputToME(arrayDataDto, arrayInputs, existingCabinets, newNoOfCabinets, isSuspendedSystem, arrayDataDto.UniqueMechanicalId);
                        var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, configuration);
                        // The index, pull-back, compensation and HasPullBack override are applied
                        // to the resized list in this order, because GetArrayInputs skipped them
                        // in this workflow.
                        UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputs);
                        HandlePullBack(arrayInputs, systemGroup.LoudSpeakerSystemId, arrayDataDto.UniqueMechanicalId, _mechanicsDataAccess.GetPullBackFrame(arrayDataDto.UniqueMechanicalId), configuration);
                        var jsonArrayRendering = string.Empty;
                        var errorMessageIfAny = string.Empty;
                        HandleAngleCompensation(systemGroup.LoudSpeakerSystemId, configuration, arrayFrameOptionsDTO, arrayInputs);
                        arrayInputs.HasPullBack = arrayFrameOptionsDTO.SuspensionMode == 2 ? Convert.ToInt32(arrayFrameOptionsDTO.Pullback) : arrayInputs.HasPullBack;
                        if (SetUpArray(arrayInputs, ref errorMessageIfAny, configuration)) {
                            jsonArrayRendering = ValidateArrayAndGetRenderingData(arrayInputs.ArrayId, systemGroup.LoudSpeakerSystemId, configuration, arrayDataDto.GeneratedLoudSpeakerId);
                            if (!string.IsNullOrEmpty(jsonArrayRendering)) {
                                var jsonArrayFrameRendering = mechEngine.GetRenderingDataForArrayFrame(arrayInputs.ArrayId);
                                // If an id repeats, only its first rendering is kept.
                                if (!mechanicalData.ContainsKey(arrayDataDto.UniqueMechanicalId)) {
                                    mechanicalData.Add(arrayDataDto.UniqueMechanicalId,
                                                            GetMechanicalData(jsonArrayRendering, jsonArrayFrameRendering, configuration,
                                                                                            arrayInputs.UnitsInArray, systemGroup.LoudSpeakerSystemId,
                                                                                            arrayDataDto.UniqueMechanicalId));
                                }
                            }
                        } else {
                            isValid = false;
                            PredictionLogger.Error(" mechEngine HandleCabinetsCountUpdate:SetUpArray O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
                        }
                    }
                }
            } catch (Exception e) {
                isValid = false;
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return isValid;
        }

        /// <summary>
        /// Handle angle compensation
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="configuration"></param>
        /// <param name="arrayFrameOptionsDTO"></param>
        /// <param name="arrayInputs"></param>

        private void HandleAngleCompensation(string systemId, string configuration, ArrayFrameOptionsDTO arrayFrameOptionsDTO, ArrayInputs arrayInputs) {
            // Applies only when pull-back is on, compression mode is set and the product requires
            // compensation. Every acoustic unit of the system's own product except the first
            // acoustic unit gets 0.5 added, so [0, 2, 3] becomes [0, 2.5, 3.5]. The units are the
            // same objects as in arrayInputs, so a second call would add another 0.5.
            if (arrayInputs.HasPullBack == 1 && IsCompressionMode(arrayFrameOptionsDTO) && _predictionAcousticsAPIs.IsAngleCompensationRequired(systemId, configuration)) {
                List<UnitInArray> unitsInArray = arrayInputs.UnitsInArray.Where(x => x.unitType.Equals(UnitType.Acoustic)).ToList();
                for (int i = 1; i < unitsInArray.Count; i++) {
                    UnitInArray unit = unitsInArray[i];
                    if (unit.ProductId.Equals(systemId)) {
                        unit.AngleLabel += 0.5;
                    }
                }
            }
        }

        private void ResetPropertiesForMeldavel(string loudspeakerId, string uniqueMechanicalId) {
            // When the check for this loudspeaker returns true, every acoustic unit input for the
            // id gets Orientation 1 and every acoustic unit relative gets Gain 0. The returned
            // objects are changed in place, and nothing here saves them explicitly.
            var propertiesToReset = _mechanicalDataAccess.IsSymmetryOnAndRowOrientation(loudspeakerId);
            if (propertiesToReset) {
                var acoUnitInput = _mechanicsDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
                foreach (var acoUnitInputItem in acoUnitInput) {
                    acoUnitInputItem.Orientation = 1;
                }

                var unitsRelativeAcoustics = _mechanicsDataAccess.GetUnitRelativesAcoustics(uniqueMechanicalId);
                foreach (var item in unitsRelativeAcoustics) {
                    item.Gain = 0;
                }
            }
        }

        /// <summary>
        /// The array is valid when it holds the primary speaker product, or, without it, the
        /// identical primary product. If the primary is absent and no identical primary is defined,
        /// the array is invalid. With no primary defined at all the first test matches nothing and
        /// the identical check decides.
        /// </summary>
        private bool IsValidArray(string arrayId, string configuration, ArrayInputs arrayInputs) {
            bool isValid = true;
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
            var primarySpeakerProductId = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker))?.ProductId;
            var arrayContainsPrimarySpeaker = arrayInputs.UnitsInArray.Any(x => x.ProductId.Equals(primarySpeakerProductId));
            if (!arrayContainsPrimarySpeaker) {
                var identicalPrimaryUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
                if (identicalPrimaryUnit != null) {
                    var arrayContainsIdenticalPrimarySpeaker = arrayInputs.UnitsInArray.Any(x => x.ProductId.Equals(identicalPrimaryUnit.ProductId));
                    if (!arrayContainsIdenticalPrimarySpeaker) {
                        isValid = false;
                    }
                } else {
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Suspended additions pass the already extended inputs, while ground stacks pass the
        /// number of new cabinets, so 4 to 6 gives 2. Any count that does not increase takes the
        /// remove branch, so equal counts call it with 0.
        /// </summary>
        private void UpdateAcousticUnitsInputToME(LoudSpeakerDTO arrayDataDto, ArrayInputs arrayInputs, int existingCabinets, int newNoOfCabinets,
                                                    bool isSuspendedSystem, string uniqueMechanicalId) {
            if (newNoOfCabinets > existingCabinets) {
                if (isSuspendedSystem) {
                    _mechanicalDataAccess.AddUnitsToSuspendedArray(uniqueMechanicalId, arrayDataDto.GeneratedLoudSpeakerId, arrayInputs);
                } else {
                    int noOfNewCabinets = newNoOfCabinets - existingCabinets;
                    _mechanicalDataAccess.AddUnitsToGSArray(uniqueMechanicalId, arrayDataDto.GeneratedLoudSpeakerId, arrayInputs, noOfNewCabinets);
                }
            } else {
                int noOfCabinetsToRemove = existingCabinets - newNoOfCabinets;
                if (isSuspendedSystem) {
                    _mechanicalDataAccess.RemoveUnitsFromSuspendedArray(uniqueMechanicalId, arrayDataDto.GeneratedLoudSpeakerId, noOfCabinetsToRemove);
                } else {
                    _mechanicalDataAccess.RemoveUnitsFromGSArray(uniqueMechanicalId, arrayDataDto.GeneratedLoudSpeakerId, arrayInputs, noOfCabinetsToRemove);
                }
            }
        }

        /// <summary>
        /// Resizes only the in-memory unit list and returns the product ids of supporting units
        /// that lost their parent, for the caller to delete. Suspended arrays grow and shrink at
        /// the end and ground stacks at the front, matching the builders' layouts. Equal counts
        /// change nothing.
        /// </summary>
        private List<string> HandleCabinetsBasedOnConfiguration(string uniqueMechanicalId, bool isSuspendedSystem, int newNoOfCabinets, ArrayInputs arrayInputs, int existingCabinets) {
            var suspensionPointsToBeRemoved = new List<string>();
            if (newNoOfCabinets > existingCabinets) {
                if (isSuspendedSystem) {
                    for (int i = 0; i < newNoOfCabinets - existingCabinets; i++) {
                        // when added, the angle for cabinets will be updated from ME (according to index) in GetArrayRenderingData()
                        var cabinet = arrayInputs.UnitsInArray.LastOrDefault();

                        // A new cabinet copies the product and type of the current last unit at
                        // that product's default angle, so growing from 4 to 6 appends two copies
                        // of the last cabinet.
                        var angle = GetDefaultAngleForSystem(cabinet?.ProductId);
                        arrayInputs.UnitsInArray.Add(new UnitInArray() {
                            ProductId = cabinet.ProductId,
                            AngleLabel = angle,
                            unitType = cabinet.unitType,                            
                            Orientation = 1
                        });
                    }
                } else {
                    for (int i = 0; i < newNoOfCabinets - existingCabinets; i++) {
                        // Ground stacks copy the first unit, which is a cabinet because the frame
                        // is last, and insert the copy before it.
                        var cabinet = arrayInputs.UnitsInArray.FirstOrDefault();
                        var angle = GetDefaultAngleForSystem(cabinet.ProductId);
                        arrayInputs.UnitsInArray.Insert(0, new UnitInArray() {
                            ProductId = cabinet.ProductId,
                            AngleLabel = angle,
                            unitType = cabinet.unitType,
                            Orientation = 1
                        });
                    }
                }
            } else if (existingCabinets > newNoOfCabinets) {
                if (isSuspendedSystem) {
                    for (int i = 0; i < existingCabinets - newNoOfCabinets; i++) {
                        // Each removal takes the last unit and then drops a child unit of that
                        // product if no unit of the product remains.
                        var unitToRemove = arrayInputs.UnitsInArray.LastOrDefault();
                        arrayInputs.UnitsInArray.Remove(unitToRemove);
                        _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
                        RemoveSupportingMechanicalUnits(arrayInputs.UnitsInArray, unitToRemove.ProductId, out bool removed);
                        if (removed) {
                            suspensionPointsToBeRemoved.Add(unitToRemove.ProductId);
                        }
                    }
                } else {
                    for (int i = 0; i < existingCabinets - newNoOfCabinets; i++) {
                        arrayInputs.UnitsInArray.Remove(arrayInputs.UnitsInArray.FirstOrDefault());
                    }
                }
            }

            return suspensionPointsToBeRemoved;
        }

        /// <summary>
        /// Removes the first unit whose ParentProductId is productId, but only when no unit of
        /// productId is left. Removing the last X cabinet drops its X child and reports removed,
        /// while removing one of several X cabinets keeps the child.
        /// </summary>
        private void RemoveSupportingMechanicalUnits(List<UnitInArray> unitsInArray, string productId, out bool removed) {
            removed = false;

            var maxUnit = unitsInArray.FirstOrDefault(x => x.ProductId.Equals(productId));
            var currentUnit = unitsInArray.FirstOrDefault(x => x.ParentProductId != null && x.ParentProductId.Equals(productId));

            if (maxUnit == null && currentUnit != null) {
                unitsInArray.Remove(currentUnit);
                removed = true;
            }
        }

        /// <summary>
        /// Method to fetch DXF data from mechanical engine
        /// </summary>
        /// <param name="dxfExportRequestModel"></param>
        /// <param name="uniqueMechanicalIds"></param>
        /// <param name="systemGroupArrayIds"></param>
        /// <returns></returns>
        public bool GetDXFDataFromME(DxfExportRequestModel dxfExportRequestModel, List<string> uniqueMechanicalIds, List<string> systemGroupArrayIds) {
            // uniqueMechanicalIds and systemGroupArrayIds are paired by index, so the first list
            // must be at least as long as the second. All inputs are built before one combined
            // setup, and each array's horizontal angle is increased by its group's orientation
            // angle. The request model is passed as the scale argument in JSON, together with the
            // stored imperial setting.
            bool isValid = true;
            List<ArrayInputsForDxf> arrayDetails = new List<ArrayInputsForDxf>();
            var errorMessageIfAny = string.Empty;
            for (int i = 0; i < systemGroupArrayIds.Count; i++) {
                var systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayIds[i]);
                var configuration = systemGroup.Configuration;
                var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
                var arrayInputsForDxf = GetArrayInputsForDxf(isSuspendedSystem, systemGroup.SystemGroupName, systemGroupArrayIds[i],
                                            configuration, systemGroup.LoudSpeakerSystemId, uniqueMechanicalIds[i]);
                var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, configuration);
                UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputsForDxf);
                arrayInputsForDxf.HAngle += systemGroup.OrientationAngle;
                arrayDetails.Add(arrayInputsForDxf);
            }
            try {
                if (SetUpDxfArrays(arrayDetails, ref errorMessageIfAny)) {
                    var isImperial = _mechanicalDataAccess.IsImperialUnitSelected();
                    var scale = JsonConvert.SerializeObject(dxfExportRequestModel);
                    isValid = mechEngine.GetDXFDataForArray(arrayDetails.Select(x => x.ArrayId).ToList(), isImperial, scale);
                } else {
                    isValid = false;
                    PredictionLogger.Error(" mechEngine GetDXFDataFromME:GetDXFData O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
                }
            } catch (Exception e) {
                isValid = false;
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return isValid;
        }

        /// <summary>
        /// Method to fetch Ease Gll data from mechanical engine
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="projectName"></param>
        /// <param name="uniqueMechanicalIds"></param>
        /// <param name="systemGroupArrayIds"></param>
        /// <param name="failedSystemIdAndConfiguration"></param>
        /// <returns></returns>
        public bool ExportEaseGllDataFromME(string folderPath, string projectName, List<string> uniqueMechanicalIds, List<string> systemGroupArrayIds, out Dictionary<string, List<string>> failedSystemIdAndConfiguration) {
            // Uses the same index pairing and single combined setup as the DXF export. Each entry
            // also carries its group, array name, delay and gain. True means the setup ran; the
            // engine's per-array failure map comes back in failedSystemIdAndConfiguration.
            failedSystemIdAndConfiguration = new Dictionary<string, List<string>>();
            bool isValid = true;
            ArraysInputsEaseGll arraysInputsEaseGll = new ArraysInputsEaseGll();
            arraysInputsEaseGll.ProjectName = projectName;
            var errorMessageIfAny = string.Empty;
            for (int i = 0; i < systemGroupArrayIds.Count; i++) {
                ArrayInputsEaseGll arrayInputsEaseGll = new ArrayInputsEaseGll();
                var systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayIds[i]);
                var configuration = systemGroup.Configuration;
                var arrayInputsForEaseGll = GetArrayInputsForEaseGll(systemGroupArrayIds[i], configuration,
                                            systemGroup.LoudSpeakerSystemId, uniqueMechanicalIds[i]);
                var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
                var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, configuration);
                UpdateIndexOfFirstNonSubwoofer(isSuspendedSystem, arrayAcousticUnits, arrayInputsForEaseGll);
                var loudspeakerInfo = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayIds[i]);
                ArrayInfo arrayInfo = new ArrayInfo()
                {
                    LoudSpeakerSystemId = systemGroup.LoudSpeakerSystemId,
                    Configuration = systemGroup.Configuration,
                    GroupName = systemGroup.SystemGroupName,
                    ArrayName = loudspeakerInfo.SystemGroupLoudSpeakerName,
                    Delay = loudspeakerInfo.Delay,
                    Gain = loudspeakerInfo.InputGain,
                };
                arrayInputsEaseGll.ArrayInfo = arrayInfo;
                arrayInputsEaseGll.ArrayInputs = arrayInputsForEaseGll;
                
                arraysInputsEaseGll.ArraysInputs.Add(arrayInputsEaseGll);
            }
            try {
                if (SetUpEaseGllArrays(arraysInputsEaseGll, ref errorMessageIfAny)) {
                    var isImperial = _mechanicalDataAccess.IsImperialUnitSelected();
                    failedSystemIdAndConfiguration = mechEngine.ExportEaseGllDataForArray(projectName, folderPath, arraysInputsEaseGll.ArraysInputs.Select(x => x.ArrayInputs.ArrayId).ToList(), isImperial);
                } else {
                    isValid = false;
                    PredictionLogger.Error(" mechEngine GetDXFDataFromME:GetDXFData O/p from ME {@errorMessageIfAny} ", errorMessageIfAny);
                }
            } catch (Exception e) {
                isValid = false;
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return isValid;
        }
        
        /// <summary>
        /// For new arrays the frame name and suspension type come from the product default.
        /// Non-suspended systems keep an empty name and the default suspension type, which never
        /// meets the hidden rigging point condition.
        /// </summary>
        private FrameDetailsME GetFrameDetailsForDefaultArray(string jsonArrayFrameRendering, string configuration,
                                            string loudSpeakerSystemId, bool isSuspendedSystem) {
            string arrayFrameType = string.Empty;
            ArrayFrameSuspensionType suspensionPoints = default;
            if (isSuspendedSystem) {
                var suspendedArray = _predictionAcousticsAPIs.GetDefaultSuspendedArray(loudSpeakerSystemId, configuration);
                suspensionPoints = suspendedArray.DefaultSuspensionType;
                arrayFrameType = suspendedArray.GetDefaultArrayFrameName(suspensionPoints);
            }
            var frameDetailsME = JsonConvert.DeserializeObject<FrameDetailsME>(jsonArrayFrameRendering);
            HandleA6A8MfFrameSpecialCase(configuration, arrayFrameType, suspensionPoints, frameDetailsME);
            return frameDetailsME;
        }

        /// <summary>
        /// Existing arrays take the frame type and suspension type from the frame options stored
        /// for the id.
        /// </summary>
        private FrameDetailsME GetFrameDetails(string jsonArrayFrameRendering, string configuration, string uniqueMechanicalId) {
            var frameDetailsME = JsonConvert.DeserializeObject<FrameDetailsME>(jsonArrayFrameRendering);
            var arrayFrameOptionsDTO = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            HandleA6A8MfFrameSpecialCase(configuration, arrayFrameOptionsDTO.ArrayFrameType, arrayFrameOptionsDTO.SuspensionPoints, frameDetailsME);
            return frameDetailsME;
        }
        /// <summary>
        /// When the special case holds, the front and rear rigging points are flagged as not shown
        /// on the frame; points that are missing are left alone.
        /// </summary>
        private void HandleA6A8MfFrameSpecialCase(string configuration, string arrayFrameType, ArrayFrameSuspensionType suspensionPoints, FrameDetailsME frameDetailsME) {
            var isSuspendedSystem = _predictionAcousticsAPIs.IsSuspendedSystem(configuration);
            if (HasA6A8MfFrameSpecialCase(arrayFrameType, suspensionPoints, isSuspendedSystem)) {
                if (frameDetailsME.FrontPoint != null) {
                    frameDetailsME.FrontPoint.DoNotShowFrontRiggingPointOnFrame = true;
                }
                if (frameDetailsME.RearPoint != null) {
                    frameDetailsME.RearPoint.DoNotShowRearRiggingPointOnFrame = true;
                }
            }
        }

        /// <summary>
        /// Returns true only for suspended systems with noAF or air suspension whose frame type
        /// equals one of the two names listed.
        /// </summary>
        public bool HasA6A8MfFrameSpecialCase(string arrayFrameType, ArrayFrameSuspensionType suspensionPoints, bool isSuspendedSystem) {
            if (isSuspendedSystem) {
                if (suspensionPoints == ArrayFrameSuspensionType.noAF || suspensionPoints == ArrayFrameSuspensionType.air) {
                    return arrayFrameType.Equals("A6 MF") || arrayFrameType.Equals("A8 MF");
                }
            }
            return false;
        }
    }
}
