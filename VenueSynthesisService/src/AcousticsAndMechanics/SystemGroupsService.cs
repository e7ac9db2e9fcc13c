/*
 * Coordinates edits and queries on loudspeaker arrays inside system groups by forwarding most
 * calls to the loudspeaker data layer and to mechanical, position and circuit-group services. The
 * main flow is TransformArraysTransaction. It first decides whether the acoustic 2D data stays
 * valid, then moves the arrays, refreshes the group positions and, after a vertical rotation,
 * pushes the new angle into each mechanical unit and refreshes its ME data. GetArraysData reads
 * stored arrays back, adjusts each position by its group's orientation and attaches frame details.
 * Transaction-named methods that wrap their call in try/catch log the exception with the method
 * name and return a default value instead of throwing.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using PredictionDTO.ArrayTemplate;
using Utilities;
using System.Reflection;
using VenueSynthesisService.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Mechanics;
using VenueSynthesisDataAccess.Interfaces.Venue;
using PredictionDTO.FEResponse;
using PredictionDTO.Property;
using Infrastructure;
using PredictionSystems.Models;
using  VenueSynthesisDataAccess.Interfaces.Acoustics;
using Infrastructure.Interfaces;
using PredictionDTO.Ucf;
using GCFSPL.Interfaces;
using PredictionSystems;
using SystemGroupConstants = Utilities.SystemGroupConstants;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public partial class SystemGroupsService : IArraySystemsService
    {
        private readonly IMechanicsDataAccess _mechanicsDataAccess;
        /// <summary>
        /// Supplies speaker angle lists, ground-stack angle ranges, frame details and the
        /// auto-splay calculation.
        /// </summary>
        private readonly PredictionMechanicalConfiguration.IMechanical _mechanical;
        private readonly PredictionSystems.Interfaces.IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        /// <summary>
        /// Holds the locally loaded array collection, master-bypass values and amplification types,
        /// kept apart from the persisted data.
        /// </summary>
        private readonly INewArrayLoaderService _newArrayLoaderService;
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        private readonly IMechanicsService _mechanicsService;
        private readonly IProbesService _probesService;
        private readonly ISPLvsDistanceService _splvsDistanceService;
        private readonly IGCFSnapshots _gcfSnapshots;
        private readonly ICabinetSectionCommonService _cabinetSectionCommonService;
        private readonly ICircuitGroupService _circuitGroupService;
        private readonly IComponentAsService _cas;
        private readonly ILoudSpeakerPositionPropertyService _loudSpeakerPositionPropertyService;
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        /// <summary>
        /// Persistence entry point used by most methods here; the constructor fills it from its
        /// acousticsDataAccess argument.
        /// </summary>
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private const int _defaultCoverageAngle = 60;
        private readonly ISubWooferPropertyService _subWooferPropertyService;
        private readonly IAppSettingsService _appSettingsService;
        /// <summary>
        /// Tracks array ids still loading; NotifyLoadArrayComplete removes ids from it.
        /// </summary>
        private readonly ILoadArraysNotifier _loadArraysNotifier;
        private readonly IVSVenueDataAccess _venueData;

        public SystemGroupsService(IMechanicsDataAccess mechanicsDataAccess,
            PredictionMechanicalConfiguration.IMechanical mechanical,
            PredictionSystems.Interfaces.IPredictionAccousticsAPIs predictionAcousticsAPIs,
            IMechanicalConfigurationService mechanicalConfigurationService,
            IMechanicsService mechanicsService,
            IProbesService probesService,
            ISPLvsDistanceService splvsDistanceService,
            ICabinetSectionCommonService cabinetSectionCommonService,
            INewArrayLoaderService newArrayLoaderService,
            IGCFSnapshots gcfSnapshots,
            ICircuitGroupService circuitGroupService,
            IComponentAsService cas,
            ILoudSpeakerPositionPropertyService loudSpeakerPositionPropertyService,
            ILoudSpeakerRule loudSpeakerRule,
            ILoudspeakersDataAccess acousticsDataAccess,
            ISubWooferPropertyService subWooferPropertyService,
            IAppSettingsService appSettingsService,
            ILoadArraysNotifier loadArraysNotifier,
            IVSVenueDataAccess venueData)
        {
            // Stores each injected dependency without further checks; the ILoudspeakersDataAccess
            // argument is named acousticsDataAccess but lands in _loudspeakersDataAccess.
            _mechanicsDataAccess = mechanicsDataAccess;
            _mechanical = mechanical;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _mechanicsService = mechanicsService;
            _probesService = probesService;
            _splvsDistanceService = splvsDistanceService;
            _cabinetSectionCommonService = cabinetSectionCommonService;
            _newArrayLoaderService = newArrayLoaderService;
            _gcfSnapshots = gcfSnapshots;
            _circuitGroupService = circuitGroupService;
            _cas = cas;
            _loudSpeakerPositionPropertyService = loudSpeakerPositionPropertyService;
            _loudSpeakerRule = loudSpeakerRule;
            _loudspeakersDataAccess = acousticsDataAccess;
            _subWooferPropertyService = subWooferPropertyService;
            _appSettingsService = appSettingsService;
            _loadArraysNotifier = loadArraysNotifier;
            _venueData = venueData;
        }

        public void RenameSystemGroupArrayTransaction(string systemGroupArrayId, string name)
        {
            // Any failure in the rename is logged and swallowed, so callers get no signal that the
            // name was not stored.
            try
            {
                _loudspeakersDataAccess.RenameSystemGroupArray(systemGroupArrayId, name);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Works in two data-layer steps: the array id is first resolved to its unique mechanical
        /// id, then both ids are passed to read the properties.
        /// </summary>
        public SystemGroupArraysPropertyModel GetSystemGroupArrayProperties(string systemGroupArrayId, bool unitConversionRequired)
        {
            var mechUniqueId =
                _loudspeakersDataAccess.GetUniqueMechIdUsingLoudspeakerId(systemGroupArrayId);

            return _loudspeakersDataAccess.GetSystemGroupArrayProperties(mechUniqueId, systemGroupArrayId,
                unitConversionRequired);
        }

        /// <summary>
        /// Recomputes the stored centre positions of the given system group in the data layer.
        /// </summary>
        public void UpdateCenterPositions(string systemGroupId)
        {
            _loudspeakersDataAccess.UpdateCenterPositions(systemGroupId);
        }

        public string GetSGIdUsingSystemGroupArrayId(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
        }

        /// <summary>
        /// Returns clones of the affected system groups, or null if any step throws; acoustic2DData
        /// reports whether the 2D acoustic result must be recalculated.
        /// </summary>
        public List<SystemGroupDTO> TransformArraysTransaction(List<TransformArraysDto> arrayDataDtos, string actionName,
          bool isVAngle, out Acoustic2DData acoustic2DData)
        {
                List<SystemGroupDTO> systemGroup = null;
                // The out value is set before the try block so that it stays Null when an
                // exception occurs before FillAcoustic2dData runs.
                acoustic2DData = Acoustic2DData.Null;
            try
            {
                var systemGroupIds = new List<string>();

                // Precondition: the list has at least one entry, otherwise indexing throws and the
                // method returns null. Only this first entry decides the acoustic flag, the 2D
                // path and the vertical angle used below.
                var firstArrayData = arrayDataDtos[0];
                var systemgroupArray = _loudspeakersDataAccess.GetLoudspeaker(firstArrayData.GeneratedLoudSpeakerId);

                // Runs before any position is written, so its comparison is made against the
                // position stored before this move.
                FillAcoustic2dData(firstArrayData, systemgroupArray, actionName, isVAngle, out acoustic2DData);


                // 3D mode, or a steered subwoofer array (IsMeldavel) in 2D mode, moves every array in
                // the list through the data layer. Other 2D moves only apply the first array's
                // position, property by property.
                if (AcousticStateSettings.ActiveMode.Equals("3D") ||
                    (AcousticStateSettings.ActiveMode.Equals("2D") &&
                     _mechanicsService.IsMeldavel(firstArrayData.GeneratedLoudSpeakerId)))
                {
                    systemGroupIds = _loudspeakersDataAccess.TransformArrays(arrayDataDtos);
                }
                else
                {
                    // In this branch only the first array is moved, and systemGroupIds ends up
                    // holding its single system group id.
                    HandleTransformationIn2D(firstArrayData, systemGroupIds);
                }

                // Each affected group's position is refreshed after its arrays have moved, so the
                // group reflects the new array positions.
                foreach (var systemGroupId in systemGroupIds)
                    _loudSpeakerPositionPropertyService.UpdateGroupPosition(systemGroupId);

                // Only vertical-angle rotations reach this block; a horizontal rotation just flags
                // the 2D data for recalculation in FillAcoustic2dData.
                if (actionName.Contains("Rotate") & isVAngle)
                {
                    // The ids of all moved arrays; only the first one is passed on as the selected
                    // array.
                    var sameGroupArrayIds = arrayDataDtos.Select(x => x.GeneratedLoudSpeakerId).ToList();
                    //Incase of ground stacked arrays updating vertical angles in Mechanical Data and fetching ME
                    var mechanicalIds = GetUniqueMechanicalIdsOfSystemGroup(systemGroupIds.FirstOrDefault());
                    foreach (var mechanicalId in mechanicalIds)
                    {
                        // Every mechanical unit receives the first entry's Vangle, then its ME
                        // data is refreshed for all arrays sharing that mechanical id.
                        _mechanicsService.UpdateVAngleInMechanicalUnit(mechanicalId, arrayDataDtos[0].Vangle);
                        var arrayIds = GetAllArrayIdsWithSameUniqueMechId(mechanicalId);
                        _mechanicsService.FetchAndUpdateMEData(arrayIds, sameGroupArrayIds.FirstOrDefault(), mechanicalId, new KeyValuePair<string, string>(), true, false);
                    }
                }

                // Runs last so that the clones carry the positions and angles written above.
                systemGroup = GetSystemGroupsClone(systemGroupIds);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return systemGroup;

        }

        /// <summary>
        /// Lists every array id that shares the given unique mechanical id.
        /// </summary>
        public List<string> GetAllArrayIdsWithSameUniqueMechId(string uniqueMechanicaId)
        {
            return _loudspeakersDataAccess.GetAllArrayIdsWithSameUniqueMechId(uniqueMechanicaId);
        }

        /// <summary>
        /// Returns the array id and name pair reported by the data layer, or a default pair with
        /// null key and value if the update throws.
        /// </summary>
        public KeyValuePair<string, string> UpdateArrayPositionsTransaction(List<TransformArraysDto> arrayDataDtos, double spacing)
        {
            KeyValuePair<string, string> systemGroupArrayIdAndName = new KeyValuePair<string, string>() ;

            try
            {
                systemGroupArrayIdAndName = _loudspeakersDataAccess.UpdateArrayPositions(arrayDataDtos, spacing);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return systemGroupArrayIdAndName;
        }

        /// <summary>
        /// Moves only the given array in 2D mode and adds its system group id to the caller's list,
        /// which TransformArraysTransaction then uses to refresh group positions.
        /// </summary>
        private void HandleTransformationIn2D(TransformArraysDto firstArray, List<string> systemGroupIds)
        {
            var selectedArrayId = firstArray.GeneratedLoudSpeakerId;
            systemGroupIds.Add(_loudspeakersDataAccess.GetSGIdUsingSystemGroupArrayId(firstArray.GeneratedLoudSpeakerId));

           // The stored configuration text is turned into the Configuration enum by its
           // description before the rule is asked whether the top position is used.
           var configuration = GetConfiguration(selectedArrayId);
            if(_loudSpeakerRule.UseTopPosition(Utilities.EnumHelper.GetValueFromDescription<Configuration>(configuration)))
            {
                // With the top position, X and Y go through UpdateProperty while Z goes through
                // HandleZPosition. The bottom branch sends all three axes through UpdateProperty.
                _loudSpeakerPositionPropertyService.UpdateProperty(selectedArrayId, new KeyValuePair<string, string>("posX", Convert.ToString(firstArray.LoudSpeakerTopPosX)), out LoudSpeakerPropertyUpdateOutParam _);
                _loudSpeakerPositionPropertyService.UpdateProperty(selectedArrayId, new KeyValuePair<string, string>("posY", Convert.ToString(firstArray.LoudSpeakerTopPosY)), out LoudSpeakerPropertyUpdateOutParam _);
                _loudSpeakerPositionPropertyService.HandleZPosition(selectedArrayId, new KeyValuePair<string, string>("posZ", Convert.ToString(firstArray.LoudSpeakerTopPosZ)));
            }
            else
            {
                _loudSpeakerPositionPropertyService.UpdateProperty(selectedArrayId, new KeyValuePair<string, string>("posX", Convert.ToString(firstArray.LoudSpeakerBottomPosX)), out LoudSpeakerPropertyUpdateOutParam _);
                _loudSpeakerPositionPropertyService.UpdateProperty(selectedArrayId, new KeyValuePair<string, string>("posY", Convert.ToString(firstArray.LoudSpeakerBottomPosY)), out LoudSpeakerPropertyUpdateOutParam _);
                _loudSpeakerPositionPropertyService.UpdateProperty(selectedArrayId, new KeyValuePair<string, string>("posZ", Convert.ToString(firstArray.LoudSpeakerBottomPosZ)), out LoudSpeakerPropertyUpdateOutParam _);
            }
        }

        /// <summary>
        /// Starts from Available and only ever downgrades to NeedReCalculation. A rotation returns
        /// at once: NeedReCalculation for a horizontal rotation, Available for a vertical one.
        /// </summary>
        private void FillAcoustic2dData(TransformArraysDto arrayDataDTO, LoudSpeakerDTO systemGroupArray, string actionName, bool isVAngle, out Acoustic2DData acoustic2DData)
        {
            acoustic2DData = Acoustic2DData.Available;
            if (actionName.Contains("Rotate"))
            {
                if (!isVAngle)
                {
                    acoustic2DData = Acoustic2DData.NeedReCalculation;
                }
                return;
            }

            // Only the top X and Y positions are compared; a change in Z alone leaves the data
            // Available.
            var posX = arrayDataDTO.LoudSpeakerTopPosX;
            var posY = arrayDataDTO.LoudSpeakerTopPosY;

            //As while loading loudspeaker positions will get stored in meters.
            if (AcousticStateSettings.ActiveMode.Equals("2D") && _appSettingsService.UnitConversionRequired())
            {
                posX = posX.ConvertFeetToMeters();
                posY = posY.ConvertFeetToMeters();
            }

            var speakerAbsolutePosition = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition;


            // Values are compared after truncation, so differences removed by TruncateValue do not
            // force a recalculation; any remaining difference in X or in Y does.
            if (speakerAbsolutePosition.LoudSpeakerTopPosX.TruncateValue() != posX.TruncateValue() ||
                speakerAbsolutePosition.LoudSpeakerTopPosY.TruncateValue() != posY.TruncateValue())
            {
                acoustic2DData = Acoustic2DData.NeedReCalculation;
            }

        }

        /// <summary>
        /// Returns the angle list for the speaker type without the sign change applied by the
        /// configuration-aware overload.
        /// </summary>
        public IList<double> GetPossibleAnglesForSpeaker(string speakerType)
        {
            return _mechanical.GetAnglesForSpeakerType(speakerType);
        }

        /// <summary>
        /// Get the maximum and minimum possible vertical angle for a speaker
        /// </summary>
        public Tuple<float, float> GetAnglesRangeForGroundStack(string productId, string systemGroupArrayId, string mechUnitId)
        {
            // The extension bar count, if any, is looked up for the mechanical unit and array,
            // then passed along with the product id to the mechanical range calculation.
            var extBarCount = GetExtBarCountIfAvailable(mechUnitId, systemGroupArrayId);

            return _mechanical.GetAnglesRangeForGroundStack(productId, extBarCount);
        }

        /// <summary>
        /// For a suspended configuration a new list with negated values is returned, for example
        /// angles 0, 2 and 5 become 0, -2 and -5. Otherwise the list from the mechanical service is
        /// returned as is.
        /// </summary>
        public IList<double> GetPossibleAnglesForSpeakerByconfiguration(string speakerType, string configuration)
        {
            var anglesForSpeakerType = _mechanical.GetAnglesForSpeakerType(speakerType);

            //Note sign of angles is flipped in mechanical only for suspended case
            return _predictionAcousticsAPIs.IsSuspendedSystem(configuration)
                ? anglesForSpeakerType.Select(angle => angle * -1).ToList()
                : anglesForSpeakerType;
        }

        /// <summary>
        /// Reads the acoustic cabinet entries of one mechanical unit; GetAllCabinetsData below
        /// reads through a separate data-layer call.
        /// </summary>
        public List<UnitRelativeResponseDTO> GetAcousticCabinetsData(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetAcousticCabinetsData(uniqueMechanicalId);
        }

        public List<UnitRelativeResponseDTO> GetAllCabinetsData(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetAllCabinetsData(uniqueMechanicalId);
        }

        public List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetPresetAndCircuitGroup(uniqueMechanicalId);
        }

        public string GetArrayIdUsingSystemGroupArrayId(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
        }

        public string GetArrayIdUsingSystemGroupId(string systemGroupId)
        {
            return _loudspeakersDataAccess.GetArrayIdUsingSystemGroupId(systemGroupId);
        }

        /// <summary>
        /// Returns the configuration as stored text; callers such as HandleTransformationIn2D map
        /// it to the Configuration enum through its description.
        /// </summary>
        public string GetConfiguration(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetConfigurationString(systemGroupArrayId);
        }

        /// <summary>
        /// The id defaults to null and is passed to the data layer unchanged.
        /// </summary>
        public string GetArrayNameFromId(string systemGroupArrayId = null)
        {
            return _loudspeakersDataAccess.GetArrayNameFromId(systemGroupArrayId);
        }

        /// <summary>
        /// Returns the per-position gain entries of a mechanical unit, keyed by int, as given by
        /// the cabinet section service.
        /// </summary>
        public IDictionary<int, UnitRelativeModel> GetGainForUnits(string uniqueMechanicalId)
        {
            return _cabinetSectionCommonService.GetGainForUnits(uniqueMechanicalId);
        }

        /// <summary>
        /// Builds the result in three passes over the loaded data, and the order matters: positions
        /// are adjusted first, frame details are attached next, and Meldavel end positions are
        /// computed last from the adjusted DTOs.
        /// </summary>
        public ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds)
        {
            var arrayDataInfo = _loudspeakersDataAccess.GetArraysData(systemGroupArrayIds);

            foreach (var loudSpeakerDTO in arrayDataInfo.LoudSpeakerDTO)
            {
                // One system-group lookup per DTO, even when several DTOs belong to the same
                // group.
                var lsOrientation = _loudspeakersDataAccess.GetSystemGroup(loudSpeakerDTO.SystemGroupId);
                _loudSpeakerPositionPropertyService.UpdateXYZPositionOnZeroGroupRotation(lsOrientation.OrientationAngle, loudSpeakerDTO);
            }

            foreach (var dataInfoMechanical in arrayDataInfo.MechanicalData)
            {
                // Each mechanical entry's FrameDetailsME is overwritten with fresh details, looked
                // up by that entry's key.
                dataInfoMechanical.Value.LoudSpeakerFrames.FrameDetailsME = _mechanical.GetFrameDetailsME(dataInfoMechanical.Key);
            }

            CalculateEndPositionsForMeldavel(systemGroupArrayIds, arrayDataInfo);

            return arrayDataInfo;
        }

        private void CalculateEndPositionsForMeldavel(List<string> systemGroupArrayIds,
            ArrayDataInfo arrayDataInfos)
        {
            // Only the first id decides whether all given arrays are treated as steered subwoofer
            // arrays; an empty list gives a null id to IsMeldavel.
            if (IsMeldavel(systemGroupArrayIds.FirstOrDefault()))
            {
                UpdateEndPositionsForMeldavel(systemGroupArrayIds, arrayDataInfos.LoudSpeakerDTO);
            }
        }

        /// <summary>
        /// End positions are computed only when UpdateViewPointsIfAvailable reports success. The
        /// symmetry axis is read from the first array id and applies to all DTOs.
        /// </summary>
        private void UpdateEndPositionsForMeldavel(List<string> systemGroupArrayIds, List<LoudSpeakerDTO> loudSpeakerDTOs)
        {
            if (UpdateViewPointsIfAvailable(loudSpeakerDTOs))
            {
                var symmetryAxis = _loudspeakersDataAccess.GetAxisAlignment(systemGroupArrayIds.FirstOrDefault());
                // The stored axis text is compared with the description of
                // SymmetryAxis.XAxis, so both must use the same spelling.
                var isHorizontalSymmetricAxis = symmetryAxis.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.SymmetryAxis.XAxis));

                UpdateEndPositions(loudSpeakerDTOs, isHorizontalSymmetricAxis);
            }
        }

        /// <summary>
        /// Deletes all given arrays in one data-layer call; a failure is logged and swallowed.
        /// </summary>
        public void DeleteSystemGroupArraysTransaction(List<string> systemGroupArrayIds)
        {
            try
            {
                _loudspeakersDataAccess.DeleteSystemGroupArrays(systemGroupArrayIds);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Forwards the circuit groupings for the listed mechanical units to the data layer in one
        /// call.
        /// </summary>
        private void UpdateCircuitGroupInfoForArrays(List<CircuitGrouping> circuitGroupings,
            List<string> uniqueMechanicalIds)
        {
            _loudspeakersDataAccess.UpdateCircuitGroupInfo(circuitGroupings, uniqueMechanicalIds);
        }

        /// <summary>
        /// Returns the ids of arrays in the same group as the given array, as resolved by the data
        /// layer.
        /// </summary>
        public List<string> GetAllSameGroupArrayIds(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetAllSameGroupArrayIds(systemGroupArrayId);
        }

        /// <summary>
        /// This overload works by mechanical unit through the cabinet section service; the next one
        /// works by array ids and a unit id through the data layer.
        /// </summary>
        public void UpdateCabinetGain(string uniqueMechanicalId, IDictionary<int, UnitRelativeModel> positionAndGain)
        {
            _cabinetSectionCommonService.UpdateCabinetGain(uniqueMechanicalId, positionAndGain);
        }

        public void UpdateCabinetGain(List<string> systemGroupArrayIds, string unitRelativeId, double value)
        {
            _loudspeakersDataAccess.UpdateCabinetGain(systemGroupArrayIds, unitRelativeId, value);
        }

        /// <summary>
        /// Single-array gain update that goes through the data layer's Meldavel-specific call.
        /// </summary>
        public void UpdateCabinetGainForMeldavel(string systemGroupArrayId, string unitRelativeId, double value)
        {
            _loudspeakersDataAccess.UpdateCabinetGainForMeldavel(systemGroupArrayId, unitRelativeId, value);
        }

        public void UpdateCabinetGainForAllUnits(string systemGroupArrayId, double value)
        {
            _loudspeakersDataAccess.UpdateCabinetGainForAllUnits(systemGroupArrayId, value);
        }

        /// <summary>
        /// Persists the gain array by array, then mirrors it into the local array collection. There
        /// is no try/catch, so a data-layer exception stops the loop and the local copy is not
        /// updated.
        /// </summary>
        public void UpdateCabinetGainForAllUnitsTransaction(List<string> systemGroupArrayIds, double value)
        {
                foreach (var systemGroupArrayId in systemGroupArrayIds)
                    UpdateCabinetGainForAllUnits(systemGroupArrayId, value);
            
                _newArrayLoaderService.UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(systemGroupArrayIds, value);
        }

        /// <summary>
        /// Get current CG and currently set amp type based on selected array
        /// </summary>
        public bool GetCurrentArrayInfoForGalnelix(string systemGroupArrayId, out CurrentArrayInfoDTO currentArrayInfo)
        {
            // The unique mechanical id and the ground-stack flag are both needed to query the
            // circuit info. When that query fails, the out value is null and the method returns
            // false.
            var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            if (_circuitGroupService.GetCircuitInfoForGalnelix(systemGroupArrayId, uniqueMechanicalId, IsGroundStackArray(systemGroupArrayId),
                out var circuitGroups))
            {
                currentArrayInfo = new CurrentArrayInfoDTO();
                currentArrayInfo.CircuitInfo = new CircuitInfoDTO(systemGroupArrayId);
                currentArrayInfo.CircuitInfo.CircuitGroups.AddRange(circuitGroups);
                // The amplification type comes from the locally loaded arrays, not from the data
                // layer.
                currentArrayInfo.AmpType = _newArrayLoaderService.GetAmplificationType(systemGroupArrayId).ToString();

                //arrays in the same SG loaded on other sessions are ignored for Galnelix, hence GetSystemGroupId function is called
                //instead of GetCircuitsRelatedToSameSystemGroup function in MechanicalService
                currentArrayInfo.SystemGroupId = _mechanicsDataAccess.GetSystemGroupId(systemGroupArrayId);
                // LinkedArrayIds must not be empty, because Min throws on an empty sequence. The
                // smallest id is picked by default string comparison.
                currentArrayInfo.LinkedArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
                currentArrayInfo.IndependentOrMinLinkedArrayId =
                    currentArrayInfo.LinkedArrayIds.Min(x => x);
                currentArrayInfo.IsDspSupported = IsDspSupported(systemGroupArrayId);
                currentArrayInfo.IsMasterBypassEnabled = IsMasterBypassEnabled(systemGroupArrayId);

                // The component service is called only for DSP-supported arrays, and only after
                // every other field is filled, so it receives the complete DTO.
                if (currentArrayInfo.IsDspSupported)
                {
                    _cas.OnboardSelectedArray(currentArrayInfo);
                }

                return true;
            }
            currentArrayInfo = null;
            return false;
       
        }

        private bool IsMasterBypassEnabled(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.IsMasterBypassEnabled(systemGroupArrayId);
        }

        /// <summary>
        /// Returns the amplifier name stored for the array.
        /// </summary>
        public string GetAmplifierName(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetAmplifierName(systemGroupArrayId);
        }

        /// <summary>
        /// Produces one boundary plane per input array, in input order, combining the boundary and
        /// offset from AceInput with the 3D boundary coordinates from AceOutput; an empty Arrays
        /// collection gives an empty list.
        /// </summary>
        public List<BoundaryPlaneDTO> GetBoundaryPlanes(NewAceArraysDto arraysDTO)
        {
            var boundaryPlanes = new List<BoundaryPlaneDTO>();

            foreach (var aceArrayDTO in arraysDTO.Arrays)
            {
                boundaryPlanes.Add(new BoundaryPlaneDTO
                {
                    SystemGroupArrayId = aceArrayDTO.Id,
                    Boundary = aceArrayDTO.AceInput.Boundary,
                    Offset = aceArrayDTO.AceInput.BoundaryOffset,
                    Boundary3Dxx = aceArrayDTO.AceOutput.Boundary3Dxx,
                    Boundary3Dyy = aceArrayDTO.AceOutput.Boundary3Dyy,
                    Boundary3Dzz = aceArrayDTO.AceOutput.Boundary3Dzz
                });
            }

            return boundaryPlanes;
        }

        public StatusCheck.Status AutoSplay(IEnumerable<Acoustic2DPlaneFromAce> planes2d, string systemGroupArrayId,
            AutoSplayMarkerModel autoSplayMarkerModel, ArrayInputs arrayInputs, string arrayId,
            string configuration, string uniqueMechanicalId, List<string> sameGroupArrayIds, float overshootAngle)
        {
            // Any exception turns the result into Failure, so callers always receive a status.
            StatusCheck.Status status;
            try
            {
                // Fetched once and shared by the auto-splay and the ME refresh, so both work on
                // the same unit list.
                var acousticUnitsOfArray = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);

                status = _mechanical.AutoSplay(uniqueMechanicalId, systemGroupArrayId, autoSplayMarkerModel, configuration, arrayId,
                    planes2d, arrayInputs, acousticUnitsOfArray, overshootAngle);

                // ME data for the whole group is refreshed only after a successful splay; the
                // refresh's own status then becomes the result.
                if (status.Equals(StatusCheck.Status.Success))
                {
                    status = _mechanicsService.FetchAndUpdateMEData(sameGroupArrayIds, systemGroupArrayId, uniqueMechanicalId,
                        new KeyValuePair<string, string>(), arrayId, configuration, acousticUnitsOfArray);
                }
            }
            catch (Exception ex)
            {
                status = StatusCheck.Status.Failure;
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return status;
        }

        /// <summary>
        /// Passes the preset and circuit-grouping list for one array and mechanical unit to the
        /// data layer in one call.
        /// </summary>
        public void UpdatePresetsData(string uniqueMechanicalId, string arrayId, string configuration,
            string systemGroupArrayId, List<PresetAndCircuitGroupingModel> speakerPresetsAndCG)
        {
            _loudspeakersDataAccess.UpdatePresetsData(uniqueMechanicalId, arrayId, configuration,
                systemGroupArrayId, speakerPresetsAndCG);            
        }

        /// <summary>
        /// The data-layer call takes the loudspeaker id first, so the two ids are passed in the
        /// reverse of this method's parameter order.
        /// </summary>
        public void UpdateCabinetDelay(string unitRelativeId, string loudspeakerId, double cabinetDelay)
        {
            _loudspeakersDataAccess.UpdateCabinetDelay(loudspeakerId, unitRelativeId, cabinetDelay);
        }

        /// <summary>
        /// Sets the same delay on every unit of the loudspeaker.
        /// </summary>
        public void UpdateCabinetDelayforAllUnits(string loudspeakerId, double cabinetDelay)
        {
            _loudspeakersDataAccess.UpdateCabinetDelayForAllUnits(loudspeakerId, cabinetDelay);
        }

        /// <summary>
        /// The result starts as Failure and becomes Success either when no ME refresh is needed or
        /// when the refresh succeeds.
        /// </summary>
        public StatusCheck.Status CopyFirstPosition(string assetId, out LoudSpeakerPropertyUpdateOutParam outParam)
        {
            var status = StatusCheck.Status.Failure;
            // An empty value is enough here; the key names the action, and the same pair is also
            // handed to the ME refresh.
            var keyValuePair = new KeyValuePair<string, string>("copyFirstPosition", string.Empty);
            _subWooferPropertyService.UpdateProperty(assetId, keyValuePair,
                out outParam);

            // A null outParam counts as no ME data required, because the null-conditional
            // comparison is false, so the method reports Success.
            if (outParam?.IsMEDataRequired == true)
            {
                var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);
                // The refresh covers every array id that the property update reported as impacted,
                // not just assetId.
                var isMEUpdateSuccess = _mechanicsService.FetchAndUpdateMEData(outParam.ImpactedSystemGroupArrayIds, assetId, uniqueMechanicalId, keyValuePair, false, false);
                if (StatusCheck.IsSuccess(isMEUpdateSuccess))
                {
                    status = StatusCheck.Status.Success;
                }
            }
            else
            {
                status = StatusCheck.Status.Success;
            }
            return status;
        }

        /// <summary>
        /// Resolves the array's unique mechanical id first, because ray ids are stored per
        /// mechanical unit and circuit name.
        /// </summary>
        public List<string> GetRayIdsForCurrentCircuit(string arrayId, string circuitName)
        {
            var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(arrayId);
            return _loudspeakersDataAccess.GetRayIdsForCurrentCircuit(uniqueMechanicalId, circuitName);
        }

        /// <summary>
        /// This method and the two below work only on the local master-bypass store of the array
        /// loader; IsMasterBypassEnabled above reads the persisted value instead.
        /// </summary>
        public bool GetMasterBypassValueFromLocal(string arrayId)
        {
            return _newArrayLoaderService.GetMasterBypassValueFromLocal(arrayId);
        }

        public bool UpdateMasterBypassInLocal(string arrayId, bool value)
        {
            return _newArrayLoaderService.UpdateMasterBypassInLocal(arrayId, value);
        }

        public bool RemoveMasterBypassValueFromLocal(string arrayId)
        {
            return _newArrayLoaderService.RemoveMasterBypassValueFromLocal(arrayId);
        }

        /// <summary>
        /// This setter and the two below go straight to the data layer without try/catch, so unlike
        /// RenameSystemGroupArrayTransaction their exceptions reach the caller.
        /// </summary>
        public void SetIsOffAxisEnabledTransaction(string systemGroupArrayId, bool isOffAxisEnabled)
        {
            _loudspeakersDataAccess.SetIsOffAxisEnabled(systemGroupArrayId, isOffAxisEnabled);
        }

        public void SetIsOffAxisPositiveTransaction(string systemGroupArrayId, bool isOffAxisPositive)
        {
            _loudspeakersDataAccess.SetIsOffAxisPositive(systemGroupArrayId, isOffAxisPositive);
        }

        public void SetOffAxisAngleTransaction(string systemGroupArrayId, double offAxisAngle)
        {
            _loudspeakersDataAccess.SetOffAxisAngle(systemGroupArrayId, offAxisAngle);
        }

        /// <summary>
        /// Returns copies of the arrays in the group, as produced by the data layer.
        /// </summary>
        public List<LoudSpeakerDTO> GetClonedArraysInGroup(string groupId)
        {
            return _loudspeakersDataAccess.GetClonedArraysInGroup(groupId);
        }

        /// <summary>
        /// Lists the loudspeaker ids that belong to the given system group.
        /// </summary>
        public List<string> GetLoudspeakerIdsInSystemGroup(string systemGroupId)
        {
            return _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId);
        }

        /// <summary>
        /// Reads the circuit-group assignment of the acoustic units of one mechanical unit.
        /// </summary>
        public List<AcousticUnitCircuitGroupModel> GetCircuitGroupInfo(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);
        }

        /// <summary>
        /// Marks the given arrays as finished loading by removing their ids from the notifier.
        /// </summary>
        public void NotifyLoadArrayComplete(List<string> systemGroupArrayIds)
        {
            _loadArraysNotifier.Remove(systemGroupArrayIds);
        }
    }
}
