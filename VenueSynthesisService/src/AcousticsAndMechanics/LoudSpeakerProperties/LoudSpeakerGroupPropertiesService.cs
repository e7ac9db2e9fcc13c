/*
 * Coordinates edits to loudspeaker system groups and their arrays. GetSystemGroupArrayDetails
 * reads group details, with optional meters-to-feet conversion. PropertyChangedTransaction applies
 * one property change through a service the factory chooses by key. It then refreshes ME data,
 * re-syncs cabinet mute/solo states after cabinet-count changes, renames cabinets after
 * subwoofer-type changes, and recalculates Edge to Edge spacing.
 * UpdateCabinetStatesOnCircuitChange is a second path: it reconciles each array's cabinet mute,
 * colour and solo with its circuit groups, derives array and group mute from the cabinets, and
 * then clears any solo that now conflicts. All persistent state lives in the injected services;
 * several steps change objects those services return in place.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Property;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Factory;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    /// <summary>
    /// Holds no state of its own beyond the injected collaborators, so every read and write goes
    /// through them.
    /// </summary>
    public class LoudSpeakerGroupPropertiesService : ILoudSpeakerGroupPropertiesService
    {
        /// <summary>
        /// Reads group details and reads and writes cabinet mute/solo states for
        /// SynchronizeCabinetStates.
        /// </summary>
        private readonly ILoudspeakerGroupPropertyDataAccess _loudSpeakerGroupPropertyDataAccess;
        /// <summary>
        /// Maps a property key to the service that applies that property;
        /// PropertyChangedTransaction fails when it returns null.
        /// </summary>
        private readonly ILoudSpeakerGroupPropertyFactory _loudSpeakerGroupPropertyFactory;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMechanicsService _mechanicsService;
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly IProbesService _probesService;
        private readonly ILoudSpeakerPropertiesService _loudSpeakerPropertiesService;
        /// <summary>
        /// Used with the position service, which brackets the spacing recalculation in
        /// UpdateArrayPositionsIfEdgeToEdgeSpacingSelected.
        /// </summary>
        private readonly ILoudSpeakerSpacingPropertyService _loudSpeakerSpacingPropertyService;
        private readonly ILoudSpeakerPositionPropertyService _loudSpeakerPositionPropertyService;
        /// <summary>
        /// Supplies the speaker name that prefixes each cabinet display name in
        /// SynchronizeCabinetStates.
        /// </summary>
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;


        public LoudSpeakerGroupPropertiesService(ILoudspeakerGroupPropertyDataAccess loudSpeakerGroupPropertyDataAccess, ILoudSpeakerGroupPropertyFactory loudSpeakerGroupPropertyFactory, IArraySystemsService arraySystemsService, IMechanicsService mechanicsService, ILoudSpeakerRule loudSpeakerRule, IProbesService probesService, ILoudSpeakerPropertiesService loudSpeakerPropertiesService, ILoudSpeakerSpacingPropertyService loudSpeakerSpacingPropertyService, ILoudSpeakerPositionPropertyService loudSpeakerPositionPropertyService, IPredictionAccousticsAPIs predictionAcousticsAPIs)
        {
            _loudSpeakerGroupPropertyDataAccess = loudSpeakerGroupPropertyDataAccess;
            _loudSpeakerGroupPropertyFactory = loudSpeakerGroupPropertyFactory;
            _arraySystemsService = arraySystemsService;
            _mechanicsService = mechanicsService;
            _loudSpeakerRule = loudSpeakerRule;
            _probesService = probesService;
            _loudSpeakerPropertiesService = loudSpeakerPropertiesService;
            _loudSpeakerSpacingPropertyService = loudSpeakerSpacingPropertyService;
            _loudSpeakerPositionPropertyService = loudSpeakerPositionPropertyService;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
        }

        /// <summary>
        /// Returns the group details, or null, and always fills loudSpeakersData with the group's
        /// arrays in sorted order. When unitConversionRequired is set, group spacing, centre
        /// positions, each array's top and bottom absolute coordinates and each offset are
        /// converted from meters to feet on the returned objects.
        /// </summary>
        public SystemGroupPropertiesModel? GetSystemGroupArrayDetails(string systemGroupId, bool unitConversionRequired, out List<LoudSpeakerDTO>? loudSpeakersData)
        {
            SystemGroupPropertiesModel? systemGroupPropertiesModel = null;
            systemGroupPropertiesModel = _loudSpeakerGroupPropertyDataAccess.GetSystemGroupDetails(systemGroupId);

            if (unitConversionRequired && systemGroupPropertiesModel != null)
            {
                // Conversion runs only when details were found; the array list below is converted
                // separately, so a null model does not stop the arrays from being converted.
                systemGroupPropertiesModel.SystemGroupPosition.ArraySpacing = systemGroupPropertiesModel.SystemGroupPosition.ArraySpacing.ConvertMetersToFeet();
                systemGroupPropertiesModel.SystemGroupPosition.ArrayCenterPositions.ConvertMetersToFeet();
            }

            // Fetched whether or not group details exist, so callers receive the array list even
            // when the model is null.
            loudSpeakersData = GetArraysDataInSystemGroup(systemGroupId);

            if (systemGroupPropertiesModel != null)
            {
                // A single shared orientation is reported only when exactly one distinct value
                // exists. Arrays [A, A] give 1 distinct value, so the result is A; [A, B] gives 2,
                // so Unknown; an empty or null list gives Unknown. Comparison is on the underlying
                // int value.
                systemGroupPropertiesModel.Orientation = loudSpeakersData == null || loudSpeakersData.Select(x => (int)x.Orientation).Distinct().Count() != 1
                    ? CommonSgfEnums.SubWooferOrientation.Unknown
                    : loudSpeakersData[0].Orientation;
            }

            if (unitConversionRequired && loudSpeakersData != null)
            {
                // Each array's top and bottom X/Y/Z and its Offset are converted one by one; any
                // other length field on the DTO stays in meters.
                foreach (var loudspeaker in loudSpeakersData)
                {
                    loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.ConvertMetersToFeet();
                    loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.ConvertMetersToFeet();
                    loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.ConvertMetersToFeet();
                    loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.ConvertMetersToFeet();
                    loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.ConvertMetersToFeet();
                    loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.ConvertMetersToFeet();
                    loudspeaker.Offset = loudspeaker.Offset.ConvertMetersToFeet();
                }
            }

            return systemGroupPropertiesModel;
        }

        /// <summary>
        /// Returns the group's arrays ordered by the key that HelperMethods.PadNumbers derives from
        /// each GeneratedLoudSpeakerId, giving a stable order for the caller and for the
        /// orientation check that reads element 0.
        /// </summary>
        private List<LoudSpeakerDTO>? GetArraysDataInSystemGroup(string systemGroupId)
        {
            var arraysData = _arraySystemsService.GetClonedArraysInGroup(systemGroupId);

            // The collection expression materialises the ordering into a new list before it is
            // returned.
            arraysData = [.. arraysData.OrderBy(x => Utilities.HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId))];

            return arraysData;
        }

        /// <summary>
        /// Main write path for a single property. The status starts as Failure and stays so when no
        /// service handles the key or an exception is thrown. When the service reports that no ME
        /// data is needed, the result is Success. Otherwise the result is whatever
        /// FetchAndUpdateMEData returns, followed by the cabinet, naming and spacing follow-ups.
        /// </summary>
        public StatusCheck.Status PropertyChangedTransaction(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam? loudSpeakerPropertyUpdateOutParam)
        {
            loudSpeakerPropertyUpdateOutParam = null;
            StatusCheck.Status propertyUpdateStatus = StatusCheck.Status.Failure;

            try
            {
                // The property key selects the update service; a null result means the key is not
                // handled here, and Failure is returned.
                var propertyService = _loudSpeakerGroupPropertyFactory.GetPropertyServiceFactory(property.Key);

                if (propertyService != null)
                {
                    // The outcome of the update reaches this method only through the out
                    // parameter, which is also handed back to the caller.
                    propertyService.UpdateProperty(assetId, property, out loudSpeakerPropertyUpdateOutParam);

                    if (loudSpeakerPropertyUpdateOutParam != null && loudSpeakerPropertyUpdateOutParam.IsMEDataRequired)
                    {
                        // The current Failure value is passed in as the default, and
                        // FetchAndUpdateMEData replaces it only on success.
                        propertyUpdateStatus = FetchAndUpdateMEData(property, loudSpeakerPropertyUpdateOutParam, propertyUpdateStatus);

                        // Contains matches both "totalCabinets" and "totalCabinetsGroupLevel", so
                        // group-level count changes also re-sync every impacted array's cabinet
                        // states.
                        if (propertyUpdateStatus == StatusCheck.Status.Success && property.Key.Contains("totalCabinets"))
                        {
                            // The new count is parsed as a 16-bit integer; for example "8" gives
                            // 8. A non-numeric value, or one outside the short range, throws, and
                            // the catch below logs it.
                            int newUnitCount = Convert.ToInt16(property.Value);

                            foreach (var arrayId in loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds)
                            {
                                var loudspeaker = _arraySystemsService.GetLoudspeaker(arrayId);
                                // The units listed after the count change give the relative ids
                                // whose mute/solo states must exist.
                                var unitRelativeAcoustics = _arraySystemsService.GetUnitsRelativeAcoustics(loudspeaker.UniqueMechanicalId);
                                var newUnitRelativeIds = unitRelativeAcoustics.Select(u => u.Id).ToList();

                                // States are synced before NoOfCabinets is set on the same
                                // loudspeaker object.
                                SynchronizeCabinetStates(loudspeaker, newUnitRelativeIds);
                                loudspeaker.NoOfCabinets = newUnitCount;
                            }
                        }
                        if (propertyUpdateStatus == StatusCheck.Status.Success)
                        {
                            // A subwoofer type change, or a change to whether mixed subwoofers are
                            // allowed, alters the cabinet product, so cabinet display names are
                            // refreshed for every impacted array.
                            if (property.Key.Contains("SubwooferType") || property.Key.Contains("AllowMixedSubwoofers"))
                            {
                                _arraySystemsService.UpdateCabinetDisplayNamesOnSpeakerTypeChange(loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds);
                            }
                        }

                        // Runs after the ME refresh whatever status it returned, and recalculates
                        // spacing only for the keys and settings checked inside.
                        UpdateArrayPositionsIfEdgeToEdgeSpacingSelected(assetId, property.Key);
                    }
                    else
                    {
                        // The update service completed the change itself, so no ME refresh or
                        // follow-up is needed.
                        propertyUpdateStatus = StatusCheck.Status.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and not rethrown; the caller gets the
                // status as it stood when the exception occurred.
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
            }

            return propertyUpdateStatus;
        }

        /// <summary>
        /// Recalculates array positions when a change alters array sizes in an Auto group that uses
        /// Edge to Edge spacing. The three calls must run in order: pre-processing caches the
        /// orientation values, the spacing service moves the arrays, and post-processing restores
        /// orientation from the cached values.
        /// </summary>
        public void UpdateArrayPositionsIfEdgeToEdgeSpacingSelected(string assetId, string propertyKey)
        {
            var systemGroup = _arraySystemsService.GetSystemGroup(assetId);
            // Spacing is recalculated only for groups using the Auto method with "Edge to Edge"
            // spacing, because a change to cabinet count, type or orientation changes array sizes
            // and so the gaps between their edges.
            if (systemGroup.Method == EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto))
            {
                bool isSpacingRecalculationRequired = false;

                // Keys whose change can alter an array's size or the set of arrays and so its
                // edges; the check below matches any property key that contains one of them.
                List<string> keysToCheck = new()
                {
                    "MeldavelOrientation",
                    "AllowMixedSubwoofers",
                    "totalCabinetsGroupLevel",
                    "totalCabinets",
                    "PositionOrientation",
                    "SubwooferType",
                    "totalArrays",
                    "copyFirstPosition"
                };

                // Substring matching means, for example, "totalCabinetsGroupLevel" matches the
                // "totalCabinets" entry too; the loop stops at the first hit.
                foreach (var key in keysToCheck)
                {
                    if (propertyKey.Contains(key))
                    {
                        isSpacingRecalculationRequired = true;
                        break;
                    }
                }

                // SpacingMethod must equal "Edge to Edge" exactly; any other spacing method leaves
                // positions unchanged.
                if (isSpacingRecalculationRequired && systemGroup.SpacingMethod.Equals("Edge to Edge"))
                {
                    // The cached orientation and its state are returned through out parameters and
                    // handed to post-processing after the positions are updated.
                    _loudSpeakerPositionPropertyService.HandleOrientationPreProcessing(systemGroup, out int cachedOrientation, out bool cachedOrientationState);
                    _loudSpeakerSpacingPropertyService.UpdateLoudspeakerPositions(systemGroup);
                    _loudSpeakerPositionPropertyService.HandleOrientationPostProcessing(systemGroup, cachedOrientation, cachedOrientationState);
                }
            }
        }

        /// <summary>
        /// Refreshes ME data for the arrays a property change touched and returns Success, or the
        /// propertyUpdateStatus passed in. Cabinet-count keys are matched exactly here, unlike the
        /// Contains check in the caller, and go to the cabinet count handler. All other keys are
        /// refreshed once per unique mechanical id.
        /// </summary>
        private StatusCheck.Status FetchAndUpdateMEData(KeyValuePair<string, string> property, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, StatusCheck.Status propertyUpdateStatus)
        {
            if (loudSpeakerPropertyUpdateOutParam.PropertyKey.Equals("totalCabinets") || loudSpeakerPropertyUpdateOutParam.PropertyKey.Equals("totalCabinetsGroupLevel"))
            {
                // The first impacted array id is passed as the primary array alongside the full
                // impacted list and the raw new count string.
                propertyUpdateStatus = _loudSpeakerPropertiesService.HandleCabinetCountUpdate(loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds.FirstOrDefault()!, property.Value, loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds);
            }
            else
            {
                // For other properties, we need to fetch and update ME data for each array
                StatusCheck.Status status = StatusCheck.Status.Failure;
                bool isAnyFetchFailed = false;
                // Groups the impacted arrays by unique mechanical id, so arrays that share
                // mechanics trigger a single fetch instead of one fetch per array.
                var uniqueMechIdArrayIdsPairs = _mechanicsService.GetUniqueMechIdArrayIdsPairs(loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds);
                foreach (var item in uniqueMechIdArrayIdsPairs)
                {
                    // The first array id of each pair is passed as the representative of that
                    // mechanical id, together with the full list of array ids.
                    status = _mechanicsService.FetchAndUpdateMEData(item.Value, item.Value.FirstOrDefault(), item.Key, property,false, false);
                    // The OR accumulates failures. Statuses Success, Failure, Success give
                    // isAnyFetchFailed true, so the incoming status is returned even though the
                    // last call succeeded.
                    isAnyFetchFailed |= !StatusCheck.IsSuccess(status);
                }
                // The result is a success only when every pair succeeded. If there are no pairs,
                // status stays Failure.
                if (StatusCheck.IsSuccess(status) && !isAnyFetchFailed)
                {
                    propertyUpdateStatus = StatusCheck.Status.Success;
                }
            }

            return propertyUpdateStatus;
        }

        /// <summary>
        /// Asset ids starting with "sg_" are used as group ids directly; any other id is resolved
        /// as an array id to its group. The result holds the clones for that single id.
        /// </summary>
        public List<SystemGroupDTO> GetSystemGroups(string assetId)
        {
            var systemGroupId = assetId.StartsWith("sg_") ? assetId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
            return _arraySystemsService.GetSystemGroupsClone([systemGroupId]);
        }

        public ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds)
        {
            // Delegates unchanged to the array systems service.
            return _arraySystemsService.GetArraysData(systemGroupArrayIds);
        }

        public bool IsArrayUpdateAllowed(string subSection, string systemGroupArrayId)
        {
            // The rule service decides whether the given subsection of the array may be edited.
            return _loudSpeakerRule.IsArrayUpdateAllowed(subSection, systemGroupArrayId);
        }

        public List<string> GetLinkedArrayIdsBasedOnSymmetry(string systemGroupArrayId)
        {
            // Returns the arrays linked to this one by symmetry, as the rule service determines.
            return _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
        }

        public List<string> GetAllArrayIdsInSystemGroup(string systemGroupArrayId)
        {
            // Returns the ids of all arrays in the same group as the given array.
            return _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
        }

        public void RemoveProbesTransaction(List<string> systemGroupArrayIds)
        {
            // Removes every probe on the listed arrays, passing false as the service's second
            // argument.
            _probesService.RemoveAllProbesOnArrayTransaction(systemGroupArrayIds, false);
        }

        /// <summary>
        /// Updates assetId to the first available array in the system group after array count changes.
        /// This prevents UI crashes when attempting to navigate to arrays that were deleted.
        /// </summary>
        /// <param name="assetId">Current asset ID</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">Property update result</param>
        /// <param name="systemGroupId">System group ID to find available arrays</param>
        /// <returns>Updated asset ID pointing to a valid array</returns>
        public string GetAssetIdOnArrayCountChange(string assetId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, string systemGroupId)
        {
            // Starts from the incoming id, so any case other than an array id combined with a
            // totalArrays change returns it unchanged.
            string updatedAssetId = assetId;

            // Special case: If we have an asset id for an array in a system group and total arrays has been updated, 
            // the UI is going to crash when it tries to update an array that was removed when the array count changed. 
            // To address this, update the asset id to the first available loudspeaker id after the count has changed.
            if (assetId.StartsWith("a_") && loudSpeakerPropertyUpdateOutParam.PropertyKey == "totalArrays")
            {
                // A null lookup is taken to mean the array was removed by the count change. For
                // example, if a_3 is gone after the count drops from 4 to 2, the first array id of
                // the group is returned.
                var loudspeaker = _arraySystemsService.GetLoudspeaker(assetId);
                if (loudspeaker != null)
                {
                    // Keep the same asset id if it still exists
                    updatedAssetId = assetId;
                }
                else
                {
                    // Get the first available loudspeaker in the SG
                    updatedAssetId = _arraySystemsService.GetFirstArrayIdInSystemGroup(systemGroupId);
                }
            }

            return updatedAssetId;
        }

        /// <summary>
        /// Synchronizes cabinet mute solo states after a total cabinet count change operation.
        /// Only creates states for new cabinets that don't already exist.
        /// </summary>
        private void SynchronizeCabinetStates(LoudSpeakerDTO loudspeaker, List<string> newUnitRelativeIds)
        {
            // Builds the mute/solo state list for exactly the units in newUnitRelativeIds, saves
            // it for the array and sets it on the DTO. A relative id such as "u_5" yields unit
            // number "5", acoustic unit id "acousticunit_5" and display name "<speaker name> 5".
            // An id without '_' makes Split(...)[1] throw. Units with no ProductId are logged and
            // left out of the saved list.
            var existingStates = _loudSpeakerGroupPropertyDataAccess.GetCabinetsMuteSoloState(loudspeaker.GeneratedLoudSpeakerId);
            var newCabinetStates = new List<AcousticUnitMuteSoloStateModel>();
            var unitsRelativeAcoustics = _arraySystemsService.GetUnitsRelativeAcoustics(loudspeaker.UniqueMechanicalId);
            var circuitGroups = _arraySystemsService.GetCircuitGroupInfo(loudspeaker.UniqueMechanicalId);
            // Caches speaker names by ProductId, so eight cabinets of one product need one API
            // call instead of eight.
            var speakerNameCache = new Dictionary<string, string>();

            foreach (var unitRelativeId in newUnitRelativeIds)
            {
                var unitNumber = unitRelativeId.Split('_')[1];
                var acousticUnitId = "acousticunit_" + unitNumber;

                var unitRelativeAcoustics = unitsRelativeAcoustics?.FirstOrDefault(u => u.Id == unitRelativeId);
                // A missing unit entry or an empty ProductId means no display name can be built,
                // so that cabinet gets no state in the new list.
                if (unitRelativeAcoustics == null || string.IsNullOrEmpty(unitRelativeAcoustics.ProductId))
                {
                    PredictionLogger.Error($"SynchronizeCabinetStates: ProductId not found in UnitsRelativeAcoustics for {unitRelativeId} in array {loudspeaker.GeneratedLoudSpeakerId}. Skipping cabinet.");
                    continue;
                }

                if (!speakerNameCache.TryGetValue(unitRelativeAcoustics.ProductId, out var speakerName))
                {
                    speakerName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(unitRelativeAcoustics.ProductId);
                    speakerNameCache[unitRelativeAcoustics.ProductId] = speakerName;
                }
                // The display name is rebuilt for every listed unit, so renumbered or retyped
                // cabinets pick up the current speaker name.
                var displayName = speakerName + " " + unitNumber;

                // Check if state already exists
                var existingState = existingStates.FirstOrDefault(x => x.UnitRelativeId == unitRelativeId);
                // An existing state keeps its mute, solo and colour values and only takes the new
                // display name; only the first state matching the relative id is used.
                if (existingState != null)
                {
                    // Update existing state with new display name
                    existingState.DisplayName = displayName;
                    newCabinetStates.Add(existingState);
                }
                else
                {
                    // Create new state
                    var circuitColor = circuitGroups?.FirstOrDefault(cg => cg.AcousticUnitId == acousticUnitId)?.Color ?? string.Empty;
                    // New cabinets start unmuted and unsoloed, with the colour of the circuit
                    // group whose AcousticUnitId matches, or an empty string when none does.
                    newCabinetStates.Add(new AcousticUnitMuteSoloStateModel
                    {
                        AcousticUnitId = acousticUnitId,
                        UnitRelativeId = unitRelativeId,
                        DisplayName = displayName,
                        LoudSpeakerId = loudspeaker.GeneratedLoudSpeakerId,
                        IsMute = false,
                        IsSolo = false,
                        Color = circuitColor
                    });
                }
            }

            // Save all states
            _loudSpeakerGroupPropertyDataAccess.AddCabinetsMuteSoloState(loudspeaker.GeneratedLoudSpeakerId, newCabinetStates);

            // Update the loudspeaker DTO
            loudspeaker.CabinetsMuteSoloStates = newCabinetStates;
        }

        /// <summary>
        /// Synchronizes cabinet mute solo states and colors based on circuit group changes.
        /// This method updates UI-specific mute/solo states and color states based on
        /// changes to circuit groups (combine/uncombine operations).
        /// </summary>
        /// <param name="systemGroupArrayIds">List of array IDs to synchronize</param>
        /// <returns>Tuple containing the mute/solo responses, the color responses and the array/group mute state changes</returns>
        public (List<CabinetOperationsResponse> muteAndSoloResponses, List<CabinetColorResponse> colorResponses, SoloResponse arrayGroupMuteStateChanges)
            UpdateCabinetStatesOnCircuitChange(List<string> systemGroupArrayIds)
        {
            // Order matters: cabinet states are reconciled and saved first because the array and
            // group mute states are then derived from them. The group or array solo check comes
            // next, and the single-cabinet solo check runs only when the group or array solo was
            // not reset.
            var muteAndSoloResponses = new List<CabinetOperationsResponse>();
            var colorResponses = new List<CabinetColorResponse>();

            ProcessCabinetStatesForArrays(systemGroupArrayIds, muteAndSoloResponses, colorResponses);

            // Reads the cabinet states saved in the previous step, so it must stay after
            // ProcessCabinetStatesForArrays.
            var arrayGroupMuteStateChanges = CalculateArrayGroupMuteStates(systemGroupArrayIds);

            // Validate and reset array/group solo when cabinet mute state changes conflict
            bool soloResetOccurred = ValidateAndResetArrayGroupSolo(arrayGroupMuteStateChanges);

            // Only validate global cabinet solo if array/group solo was not reset
            // If array/group solo was reset, no other cabinets should be soloed
            if (!soloResetOccurred)
            {
                ValidateAndResetGlobalCabinetSolo(muteAndSoloResponses);
            }

            return (muteAndSoloResponses, colorResponses, arrayGroupMuteStateChanges);
        }

        /// <summary>
        /// Processes cabinet states for all arrays and generates responses for state changes
        /// </summary>
        private void ProcessCabinetStatesForArrays(List<string> systemGroupArrayIds, List<CabinetOperationsResponse> muteAndSoloResponses, List<CabinetColorResponse> colorResponses)
        {
            // For each array, the mute and colour pass runs before the solo pass, because the solo
            // rule reads the mute values that pass just wrote. States are saved for every array
            // even when nothing changed, but responses are added only for arrays that did change.
            foreach (var arrayId in systemGroupArrayIds)
            {
                // Get current circuit groups and existing cabinet mute/solo states
                var loudspeaker = _arraySystemsService.GetLoudspeaker(arrayId);
                var circuitGroups = _arraySystemsService.GetCircuitGroupInfo(loudspeaker.UniqueMechanicalId);
                // This list is changed in place by both handlers and then written back in full.
                var existingMuteSoloStates = _arraySystemsService.GetCabinetsMuteSoloState(arrayId);

                var muteAndSoloResponse = new CabinetOperationsResponse { LoudSpeakerId = arrayId };
                var colorResponse = new CabinetColorResponse { LoudSpeakerId = arrayId };

                // Handle mute and color synchronization
                var (muteStateChanged, colorChanged) = HandleMuteAndColorChanges(circuitGroups, existingMuteSoloStates, muteAndSoloResponse, colorResponse);

                // Handle solo synchronization
                bool soloStateChanged = HandleSoloChanges(circuitGroups, existingMuteSoloStates, muteAndSoloResponse);

                // Save all changes and collect responses
                _arraySystemsService.AddCabinetsMuteSoloState(arrayId, existingMuteSoloStates);

                if (muteStateChanged || soloStateChanged)
                {
                    muteAndSoloResponses.Add(muteAndSoloResponse);
                }

                if (colorChanged)
                {
                    colorResponses.Add(colorResponse);
                }
            }
        }

        /// <summary>
        /// Validates and resets array and group solo states when cabinet mute state changes conflict with solo states
        /// </summary>
        /// <param name="arrayGroupMuteStateChanges">Response containing array and group mute state changes</param>
        /// <returns>True if solo was reset, false otherwise</returns>
        public bool ValidateAndResetArrayGroupSolo(SoloResponse arrayGroupMuteStateChanges)
        {
            // Returns true only when a conflicting group or array solo was actually cleared; the
            // caller uses this to skip the cabinet-level solo check.
            bool isSoloReset = false;
            bool needToResetGroupOrArraySolo = ShouldResetArrayOrGroupSolo();

            // If the soloed group or array conflicts with other unmuted groups or arrays, reset the solo state
            if (needToResetGroupOrArraySolo)
            {
                _arraySystemsService.ResetSoloOnSystemGroupOrArray(arrayGroupMuteStateChanges);
                isSoloReset = true;
            }

            return isSoloReset;
        }

        /// <summary>
        /// Determines if the group SoloState should be reset by checking if another group
        /// or array has unmuted cabinets that would conflict with the group SoloState
        /// </summary>
        /// <returns>True if the group SoloState should be reset, false otherwise</returns>
        private bool ShouldResetArrayOrGroupSolo()
        {
            // Scans every group, not only the ones that changed. The first soloed group is checked
            // against the other groups. If no group is soloed, the first soloed array found in
            // group order is checked against the other arrays. With nothing soloed, the result is
            // false.
            var systemGroupIds = _arraySystemsService.GetAllSystemGroupIds();
            var systemGroups = _arraySystemsService.GetSystemGroupsClone(systemGroupIds);

            var soloedGroup = systemGroups.FirstOrDefault(g => g.IsSolo);

            // If no group is soloed, check if any array is soloed
            if (soloedGroup == null)
            {
                string? soloedArrayId = null;
                foreach (var group in systemGroups)
                {
                    var soloedArray = group.LoudSpeakerDTO.FirstOrDefault(a => a.LoudSpeakerProperties.IsSolo);
                    if (soloedArray != null)
                    {
                        soloedArrayId = soloedArray.GeneratedLoudSpeakerId;
                        break;
                    }
                }

                // No soloed group and no soloed array means there is nothing to conflict with.
                if (string.IsNullOrEmpty(soloedArrayId)) return false;

                bool otherArraysHaveUnMutedCabinets = _arraySystemsService.HasOtherArraysWithUnmutedCabinets(soloedArrayId);

                return otherArraysHaveUnMutedCabinets;
            }

            bool otherGroupsHaveUnMutedArrays = _arraySystemsService.HasOtherGroupsWithUnmutedArrays(soloedGroup.SystemGroupId);
            return otherGroupsHaveUnMutedArrays;
        }

        public void ValidateAndResetGlobalCabinetSolo(List<CabinetOperationsResponse> muteAndSoloResponses)
        {
            // Handles the one soloed cabinet the service reports. If any other array still has
            // unmuted cabinets, that cabinet's solo is cleared in the service and recorded as
            // false in the response list, either in the existing response for its array or in a
            // new one.
            var (soloLoudSpeakerId, soloCabinetId) = _arraySystemsService.GetSoloedCabinetInfo();

            // Both ids must be non-empty; otherwise no cabinet is treated as soloed and nothing
            // changes.
            if (!string.IsNullOrEmpty(soloLoudSpeakerId) && !string.IsNullOrEmpty(soloCabinetId))
            {
                bool otherArraysHaveUnmutedCabinets = _arraySystemsService.HasOtherArraysWithUnmutedCabinets(soloLoudSpeakerId);

                if (otherArraysHaveUnmutedCabinets)
                {
                    _arraySystemsService.UpdateCabinetsSoloState(soloLoudSpeakerId, soloCabinetId, false);

                    var soloResponse = muteAndSoloResponses.FirstOrDefault(r => r.LoudSpeakerId == soloLoudSpeakerId);
                    if (soloResponse != null)
                    {
                        soloResponse.CabinetsSoloState[soloCabinetId] = false;
                    }
                    else
                    {
                        var newResponse = new CabinetOperationsResponse { LoudSpeakerId = soloLoudSpeakerId };
                        newResponse.CabinetsSoloState[soloCabinetId] = false;
                        muteAndSoloResponses.Add(newResponse);
                    }

                    return;
                }
            }
        }

        public SoloResponse CalculateArrayGroupMuteStates(List<string> systemGroupArrayIds)
        {
            // Derives each listed array's mute state from its cabinets and the group's mute state
            // from its arrays. Only values that differ are written to the loudspeaker or group
            // object and reported. For example, an array flagged unmuted whose cabinets are all
            // muted is reported as true. An empty list gives an empty response.
            var arrayGroupMuteStateChanges = new SoloResponse();

            // Update individual array mute states and collect responses
            foreach (var arrayId in systemGroupArrayIds)
            {
                var loudspeaker = _arraySystemsService.GetLoudspeaker(arrayId);
                var originalMuteState = loudspeaker.LoudSpeakerProperties.IsMute;

                var arrayMuteState = _arraySystemsService.GetArrayMuteStateFromCabinets(arrayId);

                if (originalMuteState != arrayMuteState)
                {
                    arrayGroupMuteStateChanges.ArrayMuteState.Add(arrayId, arrayMuteState);

                    loudspeaker.LoudSpeakerProperties.IsMute = arrayMuteState;
                }
            }

            // Update group mute state and collect response
            if (systemGroupArrayIds.Count > 0)
            {
                // The group is taken from the first array id only, so the listed arrays are
                // treated as one group; the other ids are not checked against it.
                var systemGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(systemGroupArrayIds[0]);
                var systemGroup = _arraySystemsService.GetSystemGroup(systemGroupId);
                var originalGroupMuteState = systemGroup.IsMute;
                var groupMuteState = _arraySystemsService.GetGroupMuteStateFromArrays(systemGroupId);

                if (originalGroupMuteState != groupMuteState)
                {
                    arrayGroupMuteStateChanges.GroupMuteState.Add(systemGroupId, groupMuteState);

                    systemGroup.IsMute = groupMuteState;
                }
            }

            return arrayGroupMuteStateChanges;
        }

        /// <summary>
        /// For each circuit, the mute states of its cabinets are merged. All muted stays muted; all
        /// unmuted stays unmuted; a mix unmutes every cabinet in the circuit. Each cabinet's colour
        /// is also set from its circuit group entry. For example, circuit C1 with acousticunit_1
        /// muted and acousticunit_2 unmuted unmutes unit 1 and reports it. Cabinets that have no
        /// state entry are ignored.
        /// </summary>
        private (bool muteStateChanged, bool colorChanged) HandleMuteAndColorChanges(List<AcousticUnitCircuitGroupModel> circuitGroups, List<AcousticUnitMuteSoloStateModel> cabinetStates, CabinetOperationsResponse muteAndSoloResponse, CabinetColorResponse colorResponse)
        {
            bool muteStateChanged = false;
            bool colorChanged = false;

            // Get unique circuit IDs
            var circuitIds = circuitGroups.Select(cg => cg.CircuitId).Distinct().ToList();

            foreach (var circuitId in circuitIds)
            {
                // Get circuit cabinets for this circuit
                var circuitCabinets = circuitGroups.Where(cg => cg.CircuitId == circuitId).ToList();

                // Get cabinet mute/solo states for these cabinets
                var circuitCabinetStates = circuitCabinets
                    .Select(cg => cabinetStates.FirstOrDefault(cs => cs.AcousticUnitId == cg.AcousticUnitId))
                    .Where(cs => cs != null)
                    .ToList();

                // A circuit stays muted only if all of its cabinets are muted;
                // otherwise every cabinet in that circuit is unmuted

                // Collect the mute states of the circuit cabinets
                var allMuted = circuitCabinetStates.Select(cs => cs!.IsMute).ToList();

                bool newMuteState;
                // All() on an empty list is true, so a circuit with no matching states gets true
                // here, but it has no cabinets to update below.
                bool allMutedCheck = allMuted.All(m => m == true);
                bool allUnmutedCheck = allMuted.All(m => m == false);

                if (allMutedCheck)
                {
                    // All cabinets are muted - keep the circuit muted
                    newMuteState = true;
                }
                else if (allUnmutedCheck)
                {
                    // All cabinets are unmuted - keep the circuit unmuted
                    newMuteState = false;
                }
                else
                {
                    // Mixed states: any unmuted cabinet unmutes the whole circuit.
                    newMuteState = false;
                }

                foreach (var circuitCabinet in circuitCabinets)
                {
                    // Only the first state with a matching AcousticUnitId is updated; any
                    // duplicate entries keep their old values.
                    var cabinetToUpdate = cabinetStates.FirstOrDefault(cs => cs.AcousticUnitId == circuitCabinet.AcousticUnitId);
                    if (cabinetToUpdate != null)
                    {
                        // Update mute state if changed
                        if (cabinetToUpdate.IsMute != newMuteState)
                        {
                            cabinetToUpdate.IsMute = newMuteState;
                            // Only cabinets whose value actually changed are written into the
                            // response, so the response holds a diff and not the full state.
                            muteAndSoloResponse.CabinetsMuteState[cabinetToUpdate.AcousticUnitId] = newMuteState;
                            muteStateChanged = true;
                        }

                        // Update color state if changed
                        if (cabinetToUpdate.Color != circuitCabinet.Color)
                        {
                            cabinetToUpdate.Color = circuitCabinet.Color;
                            // The colour is copied from the circuit group entry, so a combine or
                            // uncombine that changes a circuit's colour reaches every cabinet in
                            // it.
                            colorResponse.CabinetsColor[cabinetToUpdate.AcousticUnitId] = circuitCabinet.Color;
                            colorChanged = true;
                        }
                    }
                }
            }

            return (muteStateChanged, colorChanged);
        }

        /// <summary>
        /// Clears the solo of a fully unmuted circuit when any other circuit of the same array
        /// still has an unmuted cabinet. For example, circuit C1 has units 1 and 2 unmuted with
        /// unit 1 soloed, and C2 has unit 3 unmuted: unit 1's solo is cleared. If C2 were fully
        /// muted, the solo would stay.
        /// </summary>
        private bool HandleSoloChanges(List<AcousticUnitCircuitGroupModel> circuitGroups, List<AcousticUnitMuteSoloStateModel> cabinetStates, CabinetOperationsResponse muteAndSoloResponse)
        {
            bool soloStateChanged = false;

            // Get unique circuit IDs
            var circuitIds = circuitGroups.Select(cg => cg.CircuitId).Distinct().ToList();

            foreach (var circuitId in circuitIds)
            {
                // Get circuit cabinets for this circuit
                var circuitCabinets = circuitGroups.Where(cg => cg.CircuitId == circuitId).ToList();

                // Get cabinet mute/solo states for these cabinets
                var circuitCabinetStates = circuitCabinets
                    .Select(cg => cabinetStates.FirstOrDefault(cs => cs.AcousticUnitId == cg.AcousticUnitId))
                    .Where(cs => cs != null)
                    .ToList();

                // An unmuted circuit holding a soloed cabinet loses its solo when another circuit also has unmuted cabinets
                bool allUnmuted = circuitCabinetStates.All(cs => !cs!.IsMute);
                // A circuit with no matching states gets allUnmuted true but anySoloed false, so
                // it is skipped.
                bool anySoloed = circuitCabinetStates.Any(cs => cs!.IsSolo);

                if (allUnmuted && anySoloed)
                {
                    var otherCircuitIds = circuitIds.Where(id => id != circuitId).ToList();
                    bool relatedCircuitHasUnmuted = false;

                    // Stops at the first other circuit that has at least one unmuted cabinet; a
                    // partly muted circuit counts as well.
                    foreach (var otherCircuitId in otherCircuitIds)
                    {
                        var otherCircuitCabinets = circuitGroups.Where(cg => cg.CircuitId == otherCircuitId).ToList();
                        var otherCircuitCabinetStates = otherCircuitCabinets
                            .Select(cg => cabinetStates.FirstOrDefault(cs => cs.AcousticUnitId == cg.AcousticUnitId))
                            .Where(cs => cs != null)
                            .ToList();

                        if (otherCircuitCabinetStates.Any(cs => !cs!.IsMute))
                        {
                            relatedCircuitHasUnmuted = true;
                            break;
                        }
                    }

                    if (relatedCircuitHasUnmuted)
                    {
                        // Reset solo for this circuit
                        var soloedCabinet = circuitCabinetStates.First(cs => cs!.IsSolo);
                        soloedCabinet!.IsSolo = false;
                        muteAndSoloResponse.CabinetsSoloState[soloedCabinet.AcousticUnitId] = false;
                        soloStateChanged = true;
                    }
                }
            }

            return soloStateChanged;
        }
    }
}
