using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Projects;
using PredictionSystems;
using PredictionSystems.Models;
using PredictionVersionManager.Interface;
using Utilities;
using PredictionDTO.Mechanics;
using PredictionDTO.AcousticsDTO;
using PredictionVersionManager.Version1_0_0_0;

namespace PredictionVersionManager.Services
{
    internal class PredecitionVersionAdapter1_0_0_0 : IPredecitionVersionAdapter
    {
        /// <summary>
        /// Speaker names matched exactly and case-sensitively against this list get "VRX" prepended
        /// in GetNewPresetAndCircuitGroupObject; other names pass through unchanged.
        /// </summary>
        private readonly List<string> oldVRXSpeakerNames = new List<string> { "928LA", "915S", "932LA-1", "918S", "918SP", "932LAP" };

        /// <summary>
        /// The settings are passed straight to the deserializer. The result is a fresh
        /// SaveProjectModel filled in three passes: plain fields, then system groups with their
        /// mechanical data, then the lists keyed by unique mechanical id.
        /// </summary>
        public SaveProjectModel GetSaveProjectModel(string data, JsonSerializerSettings settings)
        {
            var version1SPM = JsonConvert.DeserializeObject<SaveProjectModel_V1_0_0_0>(data, settings);

            var saveProjectModel = new SaveProjectModel();
            CopyUnchangedModel(version1SPM, saveProjectModel);
            GetSystemGroups(version1SPM, saveProjectModel);
            CopyChangedModel(version1SPM, saveProjectModel);

            return saveProjectModel;
        }

        private void CopyUnchangedModel(SaveProjectModel_V1_0_0_0 version1SPM, SaveProjectModel saveProjectModel)
        {
            saveProjectModel.Version = version1SPM.Version;
            saveProjectModel.ImageData = version1SPM.ImageData;
            saveProjectModel.Description = version1SPM.Description;
            saveProjectModel.ThreeJs = version1SPM.ThreeJs;
            saveProjectModel.ProjectSettings = version1SPM.ProjectSettings;
            saveProjectModel.SPLSettings = version1SPM.SPLSettings;
            saveProjectModel.ProbesData = version1SPM.ProbesData;
            saveProjectModel.SplvsDistanceSettings = version1SPM.SplvsDistanceSettings;
            saveProjectModel.FiltersData = version1SPM.FiltersData;
            // These two collections are not read from the versioned model. They are set to empty
            // collections so they are never null after migration.
            saveProjectModel.VenueTreeViewItemsRepository = [];
            saveProjectModel.AutoSplayPoints = [];
        }

        private void GetSystemGroups(SaveProjectModel_V1_0_0_0 version1SPM, SaveProjectModel saveProjectModel)
        {
            List<SystemGroupDTO> systemGroups = new List<SystemGroupDTO>();
            foreach (var systemGroup in version1SPM.SystemGroups)
            {
                // Mute and hidden flags change from bools to ButtonState On/Off, and OpeningAngle
                // becomes CoverageAngle. The new DTO leaves LoudSpeakerDTO and MechanicalData
                // unset until GetMechanicalAndAcousticsData fills them.
                var system = new SystemGroupDTO
                {
                    SystemGroupId = systemGroup.SystemGroupId,
                    LoudSpeakerSystemId = systemGroup.LoudSpeakerSystemId,
                    SystemGroupName = systemGroup.SystemGroupName,
                    Color = systemGroup.Color,
                    Configuration = systemGroup.Configuration,
                    NoOfLoudSpeakers = systemGroup.NoOfLoudSpeakers,
                    NoOfCabinets = systemGroup.NoOfCabinets,
                    IsMute = systemGroup.IsMute ? ButtonState.On : ButtonState.Off,
                    IsSolo = systemGroup.IsSolo,
                    IsHidden = systemGroup.IsHidden ? ButtonState.On : ButtonState.Off,
                    LimitIndication = systemGroup.LimitIndication,
                    AxisAlignment = systemGroup.AxisAlignment,
                    SymmetryState = systemGroup.SymmetryState,
                    LoudSpeakerSpacing = systemGroup.LoudSpeakerSpacing,
                    Method = systemGroup.Method,
                    AllowMixedProductTypes = systemGroup.AllowMixedProductTypes,
                    Orientation = systemGroup.Orientation,
                    CoverageAngle = systemGroup.OpeningAngle,
                    ViewPoints = systemGroup.ViewPoints,
                };
                GetMechanicalAndAcousticsData(system, systemGroup.LoudSpeakerDTO);
                systemGroups.Add(system);
            }
            saveProjectModel.SystemGroups = systemGroups;
        }

        /// <summary>
        /// Builds the group's loudspeaker list and its MechanicalData dictionary in one pass.
        /// Arrays that map to the same unique mechanical id share a single dictionary entry, while
        /// each array keeps its own LoudSpeakerDTO pointing at that id.
        /// </summary>
        private void GetMechanicalAndAcousticsData(SystemGroupDTO system, List<LoudSpeakerDTO_V1_0_0_0> loudSpeakerDTO)
        {
            // Sorting by Position makes firstArray the lowest-positioned array and settles which
            // array's data wins for a shared id. OrderBy/ToList builds a new list, so the caller's
            // list keeps its order.
            loudSpeakerDTO = loudSpeakerDTO.OrderBy(x => x.Position).ToList();
            var uniqueLoudSpeakers = new Dictionary<string, MechanicalData>();
            var loudSpeakers = new List<LoudSpeakerDTO>();

            // The group must hold at least one loudspeaker entry, since firstArray is dereferenced
            // at once. Its vertical angle becomes the group-level angle; GetLoudSpeakerAiming does
            // not carry a vertical angle into the per-array aiming.
            var firstArray = loudSpeakerDTO.FirstOrDefault();
            system.SystemGroupVAngle = firstArray.LoudSpeakerAiming.LoudSpeakerVAngle;

            var systemGroupId = system.SystemGroupId;
            // Configuration is stored as a string, so the flag compares it with the enum's
            // description text rather than with the enum value.
            bool isMeldavel = system.Configuration.Equals(EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray));

            foreach (var t in loudSpeakerDTO)
            {
                // The id depends on the group id, the array's roll angle, its generated id and the
                // layout flag. Arrays that yield the same string share one MechanicalData entry.
                var uniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(systemGroupId, t.LoudSpeakerAiming.LoudSpeakerRollAngle, t.GeneratedLoudSpeakerId, isMeldavel);

                // Only the first array seen for an id fills the entry. Because the list is sorted,
                // that is the lowest-positioned one. Later arrays with the same id add only their
                // LoudSpeakerDTO.
                if (!uniqueLoudSpeakers.ContainsKey(uniqueMechanicalId))
                {
                    // The relative position goes into the shared mechanical data here.
                    // GetLoudSpeakerLayout keeps only the absolute position on the per-array DTO.
                    var mechanicalData = new MechanicalData
                    {
                        LoudSpeakerFrames = t.LoudSpeakerFrames,
                        LoudSpeakerRelativePosition = t.LoudSpeakerLayout.LoudSpeakerRelativePosition,
                        OtherDetails = t.OtherDetails,
                    };

                    // In the DistributedSubwooferArray layout each id gets the unit list of the
                    // array that created it. Every other layout reuses the lowest-positioned
                    // array's units for every id.
                    if (isMeldavel)
                    {
                        mechanicalData.UnitsRelativeDTO = GetUnitsRelative(t.UnitsRelative, uniqueMechanicalId);
                    }
                    else
                    {
                        mechanicalData.UnitsRelativeDTO = GetUnitsRelative(firstArray.UnitsRelative, uniqueMechanicalId);
                    }

                    uniqueLoudSpeakers.Add(uniqueMechanicalId, mechanicalData);
                }

                // ViewPoints comes from OtherDetails through a null-conditional, so a missing
                // OtherDetails leaves ViewPoints null instead of throwing.
                var loudSpeaker = new LoudSpeakerDTO
                {
                    UniqueMechanicalId = uniqueMechanicalId,
                    GeneratedLoudSpeakerId = t.GeneratedLoudSpeakerId,
                    SystemGroupLoudSpeakerName = t.SystemGroupLoudSpeakerName,
                    LoudSpeakerLayout = GetLoudSpeakerLayout(t.LoudSpeakerLayout),
                    LoudSpeakerAiming = GetLoudSpeakerAiming(t.LoudSpeakerAiming),
                    LoudSpeakerProperties = t.LoudSpeakerProperties,
                    ShowRays = t.ShowRays,
                    NoOfCabinets = t.NoOfCabinets,
                    Delay = t.Delay,
                    LockDelay = t.LockDelay,
                    Amplifier = t.Amplifier,
                    InputGain = t.InputGain,
                    Boundary = t.Boundary,
                    Offset = t.Offset,
                    Position = t.Position,
                    Orientation = t.Orientation,
                    IsMixProductsAllowed = t.IsMixProductsAllowed,
                    ViewPoints = t.OtherDetails?.ViewPoints
                };
                loudSpeakers.Add(loudSpeaker);
            }

            system.LoudSpeakerDTO = loudSpeakers;
            system.MechanicalData = uniqueLoudSpeakers;
        }

        /// <summary>
        /// Only horizontal and roll angles are copied; the vertical angle now lives on
        /// SystemGroupDTO.SystemGroupVAngle.
        /// </summary>
        private static LoudSpeakerAiming GetLoudSpeakerAiming(LoudSpeakerAiming_V1_0_0_0 loudSpeakerAiming)
        {
            return new LoudSpeakerAiming
            {
                LoudSpeakerHAngle = loudSpeakerAiming.LoudSpeakerHAngle,
                LoudSpeakerRollAngle = loudSpeakerAiming.LoudSpeakerRollAngle,
            };
        }

        /// <summary>
        /// Only the absolute position is copied; the relative position is stored in MechanicalData.
        /// </summary>
        private LoudSpeakerLayout GetLoudSpeakerLayout(LoudSpeakerLayout_V1_0_0_0 loudSpeakerLayout)
        {
            return new LoudSpeakerLayout
            {
                LoudSpeakerAbsolutePosition = loudSpeakerLayout.LoudSpeakerAbsolutePosition,
            };
        }

        /// <summary>
        /// Each unit is stamped with the given unique mechanical id, and Delay is set to 0 whatever
        /// the stored value. An empty input list yields an empty result.
        /// </summary>
        private List<UnitRelativeResponseDTO> GetUnitsRelative(List<UnitRelativeResponseDTO_V1_0_0_0> unitRelatives, string uniqueMechanicalId)
        {
            var result = new List<UnitRelativeResponseDTO>();
            foreach (var unitRelative in unitRelatives)
            {
                var unitRelativeDTO = new UnitRelativeResponseDTO
                {
                    LoudSpeakerSystemId = unitRelative.LoudSpeakerSystemId,
                    UnitRelativeId = unitRelative.UnitRelativeId,
                    UniqueMechanicalId = uniqueMechanicalId,
                    ProductId = unitRelative.ProductId,
                    UnitType = unitRelative.UnitType,
                    UnitRelativePosX = unitRelative.UnitRelativePosX,
                    UnitRelativePosY = unitRelative.UnitRelativePosY,
                    UnitRelativePosZ = unitRelative.UnitRelativePosZ,
                    AcousticalCenterX = unitRelative.AcousticalCenterX,
                    AcousticalCenterY = unitRelative.AcousticalCenterY,
                    AcousticalCenterZ = unitRelative.AcousticalCenterZ,
                    UnitRelativeHAngle = unitRelative.UnitRelativeHAngle,
                    UnitRelativeVAngle = unitRelative.UnitRelativeVAngle,
                    UnitRelativeRollAngle = unitRelative.UnitRelativeRollAngle,
                    Preset = unitRelative.Preset,
                    CircuitGrouping = unitRelative.CircuitGrouping,
                    MechanicalUnitId = unitRelative.MechanicalUnitId,
                    Gain = unitRelative.Gain,
                    Delay = 0,
                    Position = unitRelative.Position,
                    PinPosition = unitRelative.PinPosition,
                    Orientation = unitRelative.Orientation,
                    AmplificationMode = unitRelative.AmplificationMode,
                };
                result.Add(unitRelativeDTO);
            }
            return result;
        }

        /// <summary>
        /// Walks every versioned system group and rebuilds the four cross-group lists, keying each
        /// entry by unique mechanical id. Each list is assigned to the new model only after all
        /// groups are processed.
        /// </summary>
        private void CopyChangedModel(SaveProjectModel_V1_0_0_0 version1SPM, SaveProjectModel saveProjectModel)
        {
            var presetAndCircuitGroups = new List<PresetAndCircuitGroupingModel>();
            var arrayFrameOptions = new List<ArrayFrameOptionsDTO>();
            var arrayInputsToME = new List<ArrayInputs>();
            var acousticUnitCGModel = new List<AcousticUnitCircuitGroupModel>();

            version1SPM.SystemGroups.ForEach(sg =>
            {
                // Like GetMechanicalAndAcousticsData, the layout is chosen by comparing the stored
                // Configuration string with the enum descriptions.
                var isMeldavel = sg.Configuration.Equals(EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray));
                var isDisco = sg.Configuration.Equals(EnumHelper.GetEnumDescription(Configuration.DistributedPointLoudSpeakers));
                if (isMeldavel)
                {
                    var arrayIds = new List<string>();
                    sg.LoudSpeakerDTO.ForEach(loadSpeakerDTO =>
                    {
                        // An array input is matched by the numeric suffix after the last "_" of
                        // the generated id: an id ending in "_3" matches ArrayId 3.
                        // Convert.ToUInt32 throws if that suffix is not a number.
                        var loudSpeakerInput = version1SPM.ArrayInputsToME.FirstOrDefault(t => t.ArrayId == Convert.ToUInt32(loadSpeakerDTO.GeneratedLoudSpeakerId.Split("_").LastOrDefault()));
                        arrayInputsToME.Add(loudSpeakerInput);
                        arrayIds.Add(loadSpeakerDTO.GeneratedLoudSpeakerId);
                    });

                    // Each preset row belonging to one of this group's arrays is re-keyed by an id
                    // built from that array with roll angle 0.
                    version1SPM.PresetAndCircuitGroup.Where(t => arrayIds.Contains(t.SystemGroupArrayId))
                        .ToList().ForEach(presetAndCG =>
                    {
                        var uniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(sg.SystemGroupId, 0, presetAndCG.SystemGroupArrayId, isMeldavel);
                        presetAndCircuitGroups.Add(GetNewPresetAndCircuitGroupObject(presetAndCG, uniqueMechanicalId));
                    });

                    // Frames are filtered and re-keyed the same way as the preset rows, one per
                    // matching array.
                    version1SPM.ArrayFrames.Where(t => arrayIds.Contains(t.SystemGroupArrayId)).ToList().ForEach(arrayFrame =>
                    {
                        var uniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(sg.SystemGroupId, 0, arrayFrame.SystemGroupArrayId, isMeldavel);
                        arrayFrameOptions.Add(GetArrayFramOptionsDTOObject(arrayFrame, uniqueMechanicalId));
                    });

                    foreach (var arrayId in arrayIds)
                    {
                        var uniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(sg.SystemGroupId, 0, arrayId, isMeldavel);
                        // Circuit-group rows and acoustic units are paired by index. The i-th row,
                        // ordered by the PadNumbers key of AcousticUnitId, takes the Position and
                        // ProductId of the i-th acoustic unit ordered by Position. There must be
                        // at least as many acoustic units as rows, or the indexer throws.
                        var versionAcousticUnitCG = version1SPM.AcousticUnitCircuitGroupModel.Where(t => t.SystemGroupArrayId.Equals(arrayId)).AsEnumerable().OrderBy(t => HelperMethods.PadNumbers(t.AcousticUnitId)).ToList();
                        // This looks in the list being built, not the versioned one, so the loop
                        // above must have run first. First throws if no input was added for the
                        // array.
                        var arrayInput = arrayInputsToME.First(t => t.ArrayId == Convert.ToUInt32(arrayId.Split("_").LastOrDefault())).UnitsInArray;
                        var sortedUnitsInArraybyPosition = arrayInput.Where(x => x.unitType.Equals(UnitType.Acoustic)).OrderBy(x => x.Position).ToList();
                        for (int i = 0; i < versionAcousticUnitCG.Count; i++)
                        {
                            var cg = versionAcousticUnitCG[i];
                            var unitInArray = sortedUnitsInArraybyPosition[i];
                            acousticUnitCGModel.Add(GetNewCgModel(cg, unitInArray, uniqueMechanicalId));
                        }
                    }
                }
                else if (isDisco)
                {
                    // Each distinct roll angle forms one group and yields one id, one preset row,
                    // one frame, one array input and one circuit-group row.
                    var discoArraysGroups = sg.LoudSpeakerDTO.GroupBy(x => x.LoudSpeakerAiming.LoudSpeakerRollAngle);
                    foreach (var discoArraysGroup in discoArraysGroups)
                    {
                        // The id, frame and array input come from the lowest-positioned array of
                        // the roll-angle group. The preset row and circuit-group row are looked up
                        // by the lowest-positioned array of the whole system group.
                        var firstArrayInGroup = discoArraysGroup.OrderBy(x => x.Position).First();
                        var firstArrayInSystemGroup = sg.LoudSpeakerDTO.OrderBy(x => x.Position).FirstOrDefault();
                        var uniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(sg.SystemGroupId, firstArrayInGroup.LoudSpeakerAiming.LoudSpeakerRollAngle, firstArrayInGroup.GeneratedLoudSpeakerId, isMeldavel: false);
                        var presetAndCG = version1SPM.PresetAndCircuitGroup.FirstOrDefault(t => t.SystemGroupArrayId == firstArrayInSystemGroup.GeneratedLoudSpeakerId);
                        presetAndCircuitGroups.Add(GetNewPresetAndCircuitGroupObject(presetAndCG, uniqueMechanicalId));
                        var arrayFrame = version1SPM.ArrayFrames.FirstOrDefault(t => t.SystemGroupArrayId == firstArrayInGroup.GeneratedLoudSpeakerId);
                        arrayFrameOptions.Add(GetArrayFramOptionsDTOObject(arrayFrame, uniqueMechanicalId));
                        var arrayInput = version1SPM.ArrayInputsToME.First(t => t.ArrayId == Convert.ToUInt32(firstArrayInGroup.GeneratedLoudSpeakerId.Split("_").LastOrDefault()));
                        arrayInputsToME.Add(arrayInput);
                        var versionAcousticUnitCG = version1SPM.AcousticUnitCircuitGroupModel.First(t => t.SystemGroupArrayId == firstArrayInSystemGroup.GeneratedLoudSpeakerId);
                        // Only the first acoustic unit in the array input is paired with the
                        // single circuit-group row.
                        var unitInArray = arrayInput.UnitsInArray.FirstOrDefault(x => x.unitType.Equals(UnitType.Acoustic));
                        acousticUnitCGModel.Add(GetNewCgModel(versionAcousticUnitCG, unitInArray, uniqueMechanicalId));
                    }
                }
                else
                {
                    // Any other layout collapses to one id per group from the lowest-positioned
                    // array. Only that array's presets, frame, input and circuit-group rows are
                    // carried over.
                    var firstArray = sg.LoudSpeakerDTO.OrderBy(x => x.Position).First();
                    var uniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(sg.SystemGroupId, firstArray.LoudSpeakerAiming.LoudSpeakerRollAngle, firstArray.GeneratedLoudSpeakerId, isMeldavel);

                    foreach (var presetAndCG in version1SPM.PresetAndCircuitGroup.Where(t => t.SystemGroupArrayId == firstArray.GeneratedLoudSpeakerId))
                    {
                        presetAndCircuitGroups.Add(GetNewPresetAndCircuitGroupObject(presetAndCG, uniqueMechanicalId));
                    }

                    var arrayFrame = version1SPM.ArrayFrames.FirstOrDefault(t => t.SystemGroupArrayId == firstArray.GeneratedLoudSpeakerId);
                    arrayFrameOptions.Add(GetArrayFramOptionsDTOObject(arrayFrame, uniqueMechanicalId));

                    var arrayInputToME = version1SPM.ArrayInputsToME.First(t => t.ArrayId == Convert.ToUInt32(firstArray.GeneratedLoudSpeakerId.Split("_").LastOrDefault()));
                    arrayInputsToME.Add(arrayInputToME);

                    // Pairing follows the same index rule as the DistributedSubwooferArray branch,
                    // so the acoustic unit count must reach the row count.
                    var versionAcousticUnitCG = version1SPM.AcousticUnitCircuitGroupModel.Where(t => t.SystemGroupArrayId.Equals(firstArray.GeneratedLoudSpeakerId)).AsEnumerable().OrderBy(t => HelperMethods.PadNumbers(t.AcousticUnitId)).ToList();
                    var sortedUnitsInArraybyPosition = arrayInputToME.UnitsInArray.Where(x => x.unitType.Equals(UnitType.Acoustic)).OrderBy(x => x.Position).ToList();
                    for (int i = 0; i < versionAcousticUnitCG.Count; i++)
                    {
                        acousticUnitCGModel.Add(GetNewCgModel(versionAcousticUnitCG[i], sortedUnitsInArraybyPosition[i], uniqueMechanicalId));
                    }
                }
            });

            // The lists replace the versioned ones wholesale; a group whose branch added nothing
            // contributes no entries.
            saveProjectModel.PresetAndCircuitGroup = presetAndCircuitGroups;
            saveProjectModel.ArrayFrames = arrayFrameOptions;
            saveProjectModel.ArrayInputsToME = arrayInputsToME;
            saveProjectModel.AcousticUnitCircuitGroupModel = acousticUnitCGModel;
        }

        /// <summary>
        /// Circuit id, name and color come from the stored row, while Position and ProductId come
        /// from the acoustic unit it was paired with by index.
        /// </summary>
        private AcousticUnitCircuitGroupModel GetNewCgModel(AcousticUnitCircuitGroupModel_V1_0_0_0 cgModel, UnitInArray unitInArray, string uniqueMechanicalId)
        {
            return new AcousticUnitCircuitGroupModel
            {
                AcousticUnitId = cgModel.AcousticUnitId,
                UniqueMechanicalId = uniqueMechanicalId,
                CircuitId = cgModel.CircuitId,
                CircuitName = cgModel.CircuitName,
                Color = cgModel.Color,
                Position = unitInArray.Position,
                ProductId = unitInArray.ProductId
            };
        }

        /// <summary>
        /// Copies a preset row and tags it with the unique mechanical id. Example: SpeakerName
        /// "918S" is in oldVRXSpeakerNames and becomes "VRX918S", while a name not in the list is
        /// kept as is.
        /// </summary>
        private PresetAndCircuitGroupingModel GetNewPresetAndCircuitGroupObject(PresetAndCircuitGroupingModel_V1_0_0_0 presetAndCG, string uniqueMechanicalId)
        {
            return new PresetAndCircuitGroupingModel
            {
                AcousticUnitType = presetAndCG.AcousticUnitType,
                AmplificationMode = presetAndCG.AmplificationMode,
                CircuitGroup = presetAndCG.CircuitGroup,
                PossibleAmplificationModes = presetAndCG.PossibleAmplificationModes,
                PossiblePresets = presetAndCG.PossiblePresets,
                PossiblePresetsIds = presetAndCG.PossiblePresetsIds,
                Preset = presetAndCG.Preset,
                ProductId = presetAndCG.ProductId,
                SpeakerName = oldVRXSpeakerNames.Contains(presetAndCG.SpeakerName) ? $"VRX{presetAndCG.SpeakerName}" : presetAndCG.SpeakerName,
                UniqueMechanicalId = uniqueMechanicalId
            };
        }

        /// <summary>
        /// Copies the frame fields and tags the result with the unique mechanical id; the caller's
        /// array id is not carried over.
        /// </summary>
        private ArrayFrameOptionsDTO GetArrayFramOptionsDTOObject(ArrayFrameOptionsDTO_V1_0_0_0 arrayFrame, string uniqueMechanicalId)
        {
            return new ArrayFrameOptionsDTO
            {
                ArrayFrameType = arrayFrame.ArrayFrameType,
                CableWeight = arrayFrame.CableWeight,
                MakeType = arrayFrame.MakeType,
                PullbackFrame = arrayFrame.PullbackFrame,
                SuspensionMode = arrayFrame.SuspensionMode,
                SuspensionPoints = arrayFrame.SuspensionPoints,
                UniqueMechanicalId = uniqueMechanicalId
            };
        }

        /// <summary>
        /// Skips the conversion above entirely and returns whatever ThreeJsWithTagsUpdater builds
        /// from the raw data.
        /// </summary>
        public SaveProjectModel GetSaveProjectModelWithTags(string data, JsonSerializerSettings settings)
        {
            return ThreeJsWithTagsUpdater.GetSaveProjectModelWithTags(data, settings);
        }
    }
}
