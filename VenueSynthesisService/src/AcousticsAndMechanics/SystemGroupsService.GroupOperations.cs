/*
 * Group, array and cabinet operations for loudspeaker system groups. Most of the work is handed to
 * _loudspeakersDataAccess, with side data kept in the mechanics service, the probe and
 * SPL-vs-distance services, and the local array cache in _newArrayLoaderService. The Transaction
 * methods wrap one data-access call in a try/catch that logs any exception and returns a default
 * instead of throwing. Duplication clones a group and gives it new group, array, Guid and
 * mechanical ids. It then re-keys the cloned mechanical data and persists the arrays before the
 * group. Reads attach frame details from _mechanical to every mechanical-data entry. For
 * distributed subwoofer systems they also adjust array positions, add viewpoints and reorder the
 * arrays.
 */
using CommonSgfEnums;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Ucf;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionMechanicalConfiguration;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisDataAccess;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public partial class SystemGroupsService : IArraySystemsService
    {
        /// <summary>
        /// Scans a clone of every group and returns true at the first array, in any group other
        /// than excludeGroupId, whose mute state is not On. Null arrays are skipped. It returns
        /// false when no groups exist or only the excluded group has arrays. An id that matches no
        /// group means every group is checked.
        /// </summary>
        public bool HasOtherGroupsWithUnmutedArrays(string excludeGroupId)
        {
            var allGroups = _loudspeakersDataAccess.GetAllSystemGroupsClone();

            foreach (var group in allGroups)
            {
                // Skip the group we want to exclude
                if (group.SystemGroupId == excludeGroupId)
                    continue;

                // Get all arrays in this group
                var groupArrays = _loudspeakersDataAccess.GetArraysInGroup(group.SystemGroupId);

                // Check if any array is unmuted (mute state != enabled)
                foreach (var array in groupArrays)
                {
                    // Any ButtonState other than On counts as unmuted here, not only Off.
                    // LoudSpeakerProperties itself is not null-checked.
                    if (array != null && array.LoudSpeakerProperties.IsMute != ButtonState.On)
                    {
                        return true; // Found an unmuted array in another group
                    }
                }
            }

            return false; // No other groups have unmuted arrays
        }
        /// <summary>
        /// Same idea at cabinet level. It walks every array id from GetAllSystemGroupArrayIds
        /// except excludeArrayId and returns true at the first array holding at least one cabinet
        /// whose IsMute is false.
        /// </summary>
        public bool HasOtherArraysWithUnmutedCabinets(string excludeArrayId)
        {
            var allArrayIds = GetAllSystemGroupArrayIds();

            foreach (var arrayId in allArrayIds)
            {
                // Skip the array we want to exclude
                if (arrayId == excludeArrayId)
                    continue;

                // Get all cabinets for this array
                var cabinets = _loudspeakersDataAccess.GetCabinetsMuteSoloState(arrayId);

                // A null list, meaning no stored cabinet states, counts as having no unmuted
                // cabinet. An empty list also contributes nothing, because Any is false on it.
                if (cabinets != null)
                {
                    // Check if any cabinet is unmuted (not muted)
                    if (cabinets.Any(cs => !cs.IsMute))
                    {
                        return true; // Found an unmuted cabinet in another array
                    }
                }
            }

            return false; // No other arrays have unmuted cabinets
        }
        /// <summary>
        /// Returns the array and cabinet ids of the soloed cabinet as stored by the data layer;
        /// this method adds no logic.
        /// </summary>
        public (string arrayId, string cabinetId) GetSoloedCabinetInfo()
        {
            return _loudspeakersDataAccess.GetSoloedCabinetInfo();
        }
        public void UpdateCabinetsSoloState(string loudSpeakerId, string acousticUnitId, bool soloState)
        {
            _loudspeakersDataAccess.UpdateCabinetsSoloState(loudSpeakerId, acousticUnitId, soloState);
        }
        /// <summary>
        /// Clears the solo flag of the one cabinet reported by GetSoloedCabinetInfo and builds a
        /// response describing only that change. Callers must handle a null return, which means
        /// nothing was soloed.
        /// </summary>
        public CabinetOperationsResponse ResetCabinetSolo()
        {
            // Get the single soloed cabinet info
            var (arrayId, cabinetId) = _loudspeakersDataAccess.GetSoloedCabinetInfo();

            // Only the cabinet id decides whether a solo exists; arrayId is passed on unchecked.
            if (string.IsNullOrEmpty(cabinetId))
            {
                return null; // No cabinet is soloed
            }

            // Clear solo state for this cabinet
            _loudspeakersDataAccess.UpdateCabinetsSoloState(arrayId, cabinetId, false);

            // Return the response
            var response = new CabinetOperationsResponse { LoudSpeakerId = arrayId };
            // The response carries a single entry set to false, keyed by the cabinet id, so a
            // receiver can update just that cabinet under LoudSpeakerId.
            response.CabinetsSoloState[cabinetId] = false;

            return response;
        }
        /// <summary>
        /// The array's mute state is derived by the data layer from its cabinets' states.
        /// </summary>
        public ButtonState GetArrayMuteStateFromCabinets(string loudSpeakerId)
        {
            return _loudspeakersDataAccess.GetArrayMuteStateFromCabinets(loudSpeakerId);
        }
        /// <summary>
        /// The group's mute state is derived by the data layer from its arrays' states.
        /// </summary>
        public ButtonState GetGroupMuteStateFromArrays(string systemGroupId)
        {
            return _loudspeakersDataAccess.GetGroupMuteStateFromArrays(systemGroupId);
        }
        /// <summary>
        /// Returns the stored per-cabinet mute and solo states for one array, or whatever the data
        /// layer gives for an unknown id.
        /// </summary>
        public List<AcousticUnitMuteSoloStateModel> GetCabinetsMuteSoloState(string loudSpeakerId)
        {
            return _loudspeakersDataAccess.GetCabinetsMuteSoloState(loudSpeakerId);
        }
        /// <summary>
        /// Stores the given cabinet states under the array id through the data layer.
        /// </summary>
        public void AddCabinetsMuteSoloState(string loudSpeakerId, List<AcousticUnitMuteSoloStateModel> cabinetStates)
        {
            _loudspeakersDataAccess.AddCabinetsMuteSoloState(loudSpeakerId, cabinetStates);
        }
        /// <summary>
        /// Rebuilds every cabinet display name as "&lt;speaker name&gt; &lt;cabinet number&gt;" in
        /// both the store and the loaded DTO. The number is the second '_'-separated part of
        /// AcousticUnitId, so "x_3" gives "3", and an id without '_' throws here. The speaker name
        /// comes from the ProductId of the matching unit-relative acoustics record. For example,
        /// product name "S" and number "3" give "S 3".
        /// </summary>
        public void UpdateCabinetDisplayNamesOnSpeakerTypeChange(List<string> systemGroupArrayIds)
        {
            // Dictionary to cache speaker names by ProductId to avoid repeated lookups
            var speakerNameCache = new Dictionary<string, string>();

            // One name cache is shared across all listed arrays, so each ProductId is looked up
            // once per call even when several arrays use it.
            foreach (var loudSpeakerId in systemGroupArrayIds)
            {
                // Get the array data
                var loudspeakerDto = _loudspeakersDataAccess.GetLoudspeaker(loudSpeakerId);

                // Unknown arrays and arrays without cabinet states are skipped without logging.
                if (loudspeakerDto?.CabinetsMuteSoloStates == null)
                    continue;

                // Unit-relative acoustics are keyed by the array's unique mechanical id, not by
                // the array id, so this lookup must come first.
                var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(loudSpeakerId);

                // Get the current unit relative acoustics for this speaker
                var unitRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechanicalId);

                // Update display names for all cabinets
                foreach (var cabinet in loudspeakerDto.CabinetsMuteSoloStates)
                {
                    // Extract cabinet number from AcousticUnitId (second '_'-separated part)
                    var cabinetNumber = cabinet.AcousticUnitId.Split('_')[1];

                    // Find the unit relative acoustics for this cabinet to get the ProductId using LINQ
                    var unitInfo = unitRelativeAcoustics?.FirstOrDefault(u => u.Id == cabinet.UnitRelativeId);

                    // Without a matching unit record or ProductId the cabinet keeps its old
                    // display name in both the store and the DTO.
                    if (unitInfo == null || string.IsNullOrEmpty(unitInfo.ProductId))
                    {
                        PredictionLogger.Error($"UpdateCabinetDisplayNamesOnSpeakerTypeChange: No ProductId found for cabinet {cabinet.UnitRelativeId} in array {loudSpeakerId}");
                        continue; // Skip this cabinet if no ProductId is found
                    }

                    // Get the new speaker name using the ProductId
                    if (!speakerNameCache.TryGetValue(unitInfo.ProductId, out var speakerName))
                    {
                        // The returned name is cached as it is, even if empty or null. A null name
                        // interpolates as empty, which would give a name like " 3".
                        speakerName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(unitInfo.ProductId);
                        speakerNameCache[unitInfo.ProductId] = speakerName;
                    }

                    // Create the new display name
                    var newDisplayName = $"{speakerName}{' '}{cabinetNumber}";

                    // Update only the display name in the database
                    _loudspeakersDataAccess.UpdateCabinetDisplayName(loudSpeakerId, cabinet.AcousticUnitId, newDisplayName);

                    // Also update the in-memory collection
                    cabinet.DisplayName = newDisplayName;
                }
            }
        }
        /// <summary>
        /// For each array in the group, stores a default average probe and default SPL-vs-distance
        /// settings, each stamped with that array's GeneratedLoudSpeakerId. The defaults are
        /// fetched once per array. The first-element read requires LoudSpeakerDTO to be non-empty,
        /// and its value is replaced on the first pass.
        /// </summary>
        private void AddArrayLevelData(SystemGroupDTO systemGroupDto)
        {
            var loudSpeakerId = systemGroupDto.LoudSpeakerDTO[0].GeneratedLoudSpeakerId;
            foreach (var loudSpeaker in systemGroupDto.LoudSpeakerDTO)
            {
                var splvsData = _splvsDistanceService.GetDefaultFrequenciesData();

                var averageProbe = _probesService.GetDefaultAverageProbe();

                loudSpeakerId = loudSpeaker.GeneratedLoudSpeakerId;
                // The array id is set before AddAverageProbe, so the probe is stored against this
                // array.
                averageProbe.SystemGroupArrayID = loudSpeakerId;
                _probesService.AddAverageProbe(averageProbe);

                splvsData.SystemGroupArrayId = loudSpeakerId;
                _splvsDistanceService.SetSplvsDistanceSettings(splvsData);
            }
        }
        /// <summary>
        /// Pushes each group entry's frame details into _mechanical under its unique mechanical id.
        /// GetSystemGroups and GetSystemGroupsClone read them back from there with
        /// GetFrameDetailsME.
        /// </summary>
        private void SetFrameDetailsME(SystemGroupDTO systemGroupDto)
        {
            foreach (var kvp in systemGroupDto.MechanicalData)
            {
                _mechanical.SetFrameDetailsME(kvp.Key, kvp.Value.LoudSpeakerFrames.FrameDetailsME);
            }
        }
        /// <summary>
        /// Deletes whole groups in a fixed order. First it collects their array ids, then removes
        /// those arrays from the local cache, deletes the groups from the store, clears frame
        /// details for the mechanical ids the store reports as deleted, and finally deletes
        /// viewpoints for the arrays. Any exception is logged and swallowed, so steps already done
        /// stay applied.
        /// </summary>
        public void DeleteSystemGroupTransaction(List<string> systemGroupIds)
        {
            try
            {
                // The array ids are read from the groups before DeleteSystem runs, because the
                // later cache and viewpoint steps need them.
                var loudSpeakerIds = new List<string>();
                foreach (var systemGroupId in systemGroupIds)
                {
                    loudSpeakerIds.AddRange(_loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId));
                }
                _newArrayLoaderService.DeleteArrayIdsInLocalArrayDTOCollection(loudSpeakerIds);
                // DeleteSystem returns the unique mechanical ids it removed. These are the keys
                // _mechanical uses for frame details.
                var deletedUniqueMechIds = _loudspeakersDataAccess.DeleteSystem(systemGroupIds);
                ClearFrameDetailsME(deletedUniqueMechIds);
                DeleteViewPoints(loudSpeakerIds);


            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }
        /// <summary>
        /// Creates one copy per source group id and returns the copies made. Each copy gets a new
        /// group id and name, a colour, reset mute and solo, new Guids, new array ids and new
        /// mechanical ids. Its mechanical data is re-keyed, and it is announced to
        /// _loadArraysNotifier, stored and given the source's position data. The try covers the
        /// whole loop, so an exception stops all later ids. Copies finished before the exception
        /// are still returned. A null from GetSystemGroupClone ends the loop the same way.
        /// </summary>
        public List<SystemGroupDTO> DuplicateSystemGroupTransaction(List<string> srcSystemGroupIds)
        {
            List<SystemGroupDTO> duplicates = new List<SystemGroupDTO>();

            try
            {
                foreach (var id in srcSystemGroupIds)
                {
                    var systemGroupDTO = GetSystemGroupClone(id);
                    systemGroupDTO.IsDuplicate = true;
                    // Snapshot of the old entries, taken before HandleMechanicalDataRefresh clears
                    // the dictionary and refills it under new keys.
                    var oldMechData = systemGroupDTO.MechanicalData.ToList();

                    // The new name is the source name plus " Copy", so "Main" becomes "Main Copy".
                    // The array loop below reads SystemGroupId, so this call must come before it.
                    AssignNextAvailableGroupId(systemGroupDTO, systemGroupDTO.SystemGroupName + " Copy");
                    AddColor(systemGroupDTO);

                    systemGroupDTO.IsMute = ButtonState.Off;
                    systemGroupDTO.IsSolo = false;
                    systemGroupDTO.Guid = Guid.NewGuid().ToString();
                    bool isMeldavelSystem = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroupDTO.Configuration);
                    
                    // The last used array index is read once and then advanced locally with prefix
                    // increment. With a last index of 7 and three arrays, the copies become a_8,
                    // a_9 and a_10.
                    int newLastSystemGroupArrayIndex = _loudspeakersDataAccess.GetLastSystemGroupArrayIndex();

                    var mapOfOldToNewMechanicalIds = new Dictionary<string, string>();
                    foreach (var loudSpeaker in systemGroupDTO.LoudSpeakerDTO)
                    {
                        loudSpeaker.GeneratedLoudSpeakerId = "a_" + (++newLastSystemGroupArrayIndex);
                        loudSpeaker.Guid = Guid.NewGuid().ToString();
                        // Each array takes the group's reset state, Off and not soloed, and every
                        // cabinet is unmuted and unsoloed below.
                        loudSpeaker.LoudSpeakerProperties.IsMute = systemGroupDTO.IsMute;
                        loudSpeaker.LoudSpeakerProperties.IsSolo = systemGroupDTO.IsSolo;
                        
                        foreach (var cabinet in loudSpeaker.CabinetsMuteSoloStates)
                        {
                            cabinet.IsMute = false;
                            cabinet.IsSolo = false;
                        }
                        // The new mechanical id is built from the new group id, the array's roll
                        // angle, the new array id and the distributed-subwoofer flag.
                        var uniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(
                            systemGroupDTO.SystemGroupId,
                            loudSpeaker.LoudSpeakerAiming.LoudSpeakerRollAngle,
                            loudSpeaker.GeneratedLoudSpeakerId, isMeldavelSystem);


                        // When several arrays share one old mechanical id, only the first array's
                        // new id is recorded. The old mechanical data moves to that first new id.
                        if (!mapOfOldToNewMechanicalIds.ContainsKey(loudSpeaker.UniqueMechanicalId))
                        {
                            mapOfOldToNewMechanicalIds.Add(loudSpeaker.UniqueMechanicalId, uniqueMechanicalId);
                        }
                        loudSpeaker.UniqueMechanicalId = uniqueMechanicalId;
                        loudSpeaker.SystemGroupId = systemGroupDTO.SystemGroupId;

                        // Stores the source array's master-bypass flag under the new array id.
                        UpdateMasterBypassInLocal(loudSpeaker.GeneratedLoudSpeakerId, loudSpeaker.IsMasterBypassEnabled);
                    }


                    // Runs only after every array is processed, so the old-to-new map is complete.
                    HandleMechanicalDataRefresh(systemGroupDTO, oldMechData, mapOfOldToNewMechanicalIds);

                    var loudSpeakerIds = systemGroupDTO.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId);

                    // The new array ids are passed to _loadArraysNotifier before the arrays and
                    // group are written to the store.
                    _loadArraysNotifier.Add(loudSpeakerIds.ToList());

                    // The arrays are stored before the group record itself.
                    _loudspeakersDataAccess.AddSystemGroupArrays(systemGroupDTO.LoudSpeakerDTO, systemGroupDTO.SystemGroupId, systemGroupDTO.NoOfCabinets, systemGroupDTO.Configuration);
                    _loudspeakersDataAccess.AddSystem(systemGroupDTO, systemGroupDTO.Configuration, false);
                    // The source group is read back from the store so its position data can be
                    // copied onto the new group id.
                    var srcSystemGroupDTO = _loudspeakersDataAccess.GetSystemGroup(id);
                    _loudSpeakerPositionPropertyService.CopyDataToDuplicatedArray(srcSystemGroupDTO, systemGroupDTO.SystemGroupId, false);
                    duplicates.Add(systemGroupDTO);
                }
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return duplicates;
        }
        /// <summary>
        /// Replaces the duplicate's mechanical data with clones of the old entries, keyed by their
        /// new mechanical ids. Cloning keeps the copy from sharing MechanicalData objects with the
        /// source. For example, old {"m1": d} with map {"m1": "m9"} becomes {"m9": clone of d}. An
        /// old entry with no mapping is logged and dropped.
        /// </summary>
        private static void HandleMechanicalDataRefresh(SystemGroupDTO duplicatedSystemGroupDTO, List<KeyValuePair<string, MechanicalData>> oldMechanicalData, Dictionary<string, string> mapOfOldToNewMechanicalIds)
        {
            duplicatedSystemGroupDTO.MechanicalData.Clear();

            foreach (var mechData in oldMechanicalData)
            {
                if (mapOfOldToNewMechanicalIds.TryGetValue(mechData.Key, out var newUniqueMechanicalId))
                {
                    var cloneMechData = (MechanicalData)mechData.Value.Clone();
                    if (cloneMechData.OtherDetails != null)
                    {
                        // The clone's OtherDetails also carries the mechanical id, so it is
                        // updated to match the new key.
                        cloneMechData.OtherDetails.UniqueMechanicalId = newUniqueMechanicalId;
                    }
                    duplicatedSystemGroupDTO.MechanicalData.Add(newUniqueMechanicalId, cloneMechData);
                }
                else
                {
                    PredictionLogger.Error("Mechanical data check failure for key: {Key}", mechData.Key);
                }
            }
        }
        /// <summary>
        /// Clears the stored frame details for the given unique mechanical ids.
        /// </summary>
        public void ClearFrameDetailsME(List<string> deletedUniqueMechIds)
        {
            _mechanical.ClearFrameDetailsME(deletedUniqueMechIds);
        }
        /// <summary>
        /// Removes the array's stored data and its local master-bypass value. This method does not
        /// itself touch mechanical data or frame details.
        /// </summary>
        public void DeleteArrayData(LoudSpeakerDTO systemGroupArrayToDelete)
        {
            _loudspeakersDataAccess.DeleteArrayData(systemGroupArrayToDelete.GeneratedLoudSpeakerId);
            // Remove masterbypass value from local based on array unique key
            _newArrayLoaderService.RemoveMasterBypassValueFromLocal(systemGroupArrayToDelete.GeneratedLoudSpeakerId);
        }
        /// <summary>
        /// Deletes stored mechanical data for the given unique mechanical ids.
        /// </summary>
        public void DeleteMechanicalData(List<string> deletedUniqueMechId)
        {
            _loudspeakersDataAccess.DeleteMechanicalData(deletedUniqueMechId);
        }
        /// <summary>
        /// Removes the given array ids from the local array DTO collection.
        /// </summary>
        public void DeleteArrayIdsInLocalArrayDTOCollection(List<string> deletedArrayIds)
        {
            _newArrayLoaderService.DeleteArrayIdsInLocalArrayDTOCollection(deletedArrayIds);
        }
        /// <summary>
        /// Renames a group; a failure is only logged and the caller gets no signal.
        /// </summary>
        public void RenameSystemGroupTransaction(string systemId, string name)
        {
            try
            {
                _loudspeakersDataAccess.RenameSystem(systemId, name);
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }
        /// <summary>
        /// Returns default 3D info for an array with the given cabinet count and configuration.
        /// </summary>
        public ArrayDataInfo GetArray3DInfoTransaction(string arrayId, int noOfCabinets, string configuration)
        {
            return _mechanical.GetDefault3DInfo(arrayId, noOfCabinets, configuration);
        }
        /// <summary>
        /// Meldavel variant of the default 3D info, built from a position count and a cabinet
        /// count. The mix flag is written to the first LoudSpeakerDTO, so the result must hold at
        /// least one.
        /// </summary>
        public ArrayDataInfo GetMeldavelArray3DInfoTransaction(string arrayId, int noOfPositions, int noOfCabinets)
        {
            var arrayDat = _mechanical.GetDefault3DInfoForMeldavel(arrayId, noOfPositions, noOfCabinets);
            // The flag is set to what IsMixAllowedForMeldavel returns.
            arrayDat.LoudSpeakerDTO[0].IsMixProductsAllowed = _predictionAcousticsAPIs.IsMixAllowedForMeldavel(arrayId);
            return arrayDat;
        }
        /// <summary>
        /// Reads ProductLibrary.json from the product-library folder, deserializes it with
        /// Newtonsoft.Json and wraps it in a response marked "SUCCESS". Unlike the other
        /// Transaction methods it has no try/catch, so file and JSON errors reach the caller.
        /// </summary>
        public ArraySeriesResponseDTO GetSeriesTransaction()
        {
            var uppFullPath = PredictionSystemsFilePathHelper.GetProductLibraryFilePath();

            string productLibraryFilePath = Path.Combine(uppFullPath, "ProductLibrary.json");
            string productLibraryFileContent = FilePathHelper.GetFileContent(productLibraryFilePath, false);

            ArraySeriesDTO productLibraryFile = JsonConvert.DeserializeObject<ArraySeriesDTO>(productLibraryFileContent);

            ArraySeriesResponseDTO arraySeriesResponseDto = new ArraySeriesResponseDTO(productLibraryFile, "prediction.geometry.getseries", "SUCCESS", "");
            return arraySeriesResponseDto;
        }
        /// <summary>
        /// Loads group clones and attaches frame details from _mechanical to each mechanical entry
        /// by its key. For distributed subwoofer systems it also updates each array's XYZ position
        /// from the group orientation and adds mechanical-view viewpoints. It then replaces the
        /// array list with one ordered by HelperMethods.PadNumbers applied to each
        /// GeneratedLoudSpeakerId.
        /// </summary>
        public List<SystemGroupDTO> GetSystemGroupsClone(List<string> systemGroupIds)
        {
            var systemGroups = _loudspeakersDataAccess.GetSystemGroupsClone(systemGroupIds);
            foreach (var sysGroup in systemGroups)
            {
                foreach (var keyValuePair in sysGroup.MechanicalData)
                {
                    keyValuePair.Value.LoudSpeakerFrames.FrameDetailsME = _mechanical.GetFrameDetailsME(keyValuePair.Key);
                }

                if (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(sysGroup.Configuration))
                {
                    foreach (var array in sysGroup.LoudSpeakerDTO)
                    {
                        _loudSpeakerPositionPropertyService.UpdateXYZPositionOnZeroGroupRotation(sysGroup.OrientationAngle, array);
                    }
                    AddViewPointsForMechView(sysGroup, false);
                   
                    sysGroup.LoudSpeakerDTO = sysGroup.LoudSpeakerDTO
                                                      .OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId))
                                                      .ToList();
                }
            }
            return systemGroups;
        }
        /// <summary>
        /// Same steps as GetSystemGroupsClone, applied to the groups returned by GetSystemGroups
        /// rather than GetSystemGroupsClone.
        /// </summary>
        public List<SystemGroupDTO> GetSystemGroups(List<string> systemGroupIds)
        {
            var systemGroups = _loudspeakersDataAccess.GetSystemGroups(systemGroupIds);
            foreach (var sysGroup in systemGroups)
            {
                foreach (var keyValuePair in sysGroup.MechanicalData)
                {
                    keyValuePair.Value.LoudSpeakerFrames.FrameDetailsME = _mechanical.GetFrameDetailsME(keyValuePair.Key);
                }

                if (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(sysGroup.Configuration))
                {
                    foreach (var array in sysGroup.LoudSpeakerDTO)
                    {
                        _loudSpeakerPositionPropertyService.UpdateXYZPositionOnZeroGroupRotation(sysGroup.OrientationAngle, array);
                    }
                    AddViewPointsForMechView(sysGroup, false);
                   
                    sysGroup.LoudSpeakerDTO = sysGroup.LoudSpeakerDTO
                                                      .OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId))
                                                      .ToList();
                }
            }
            return systemGroups;
        }
        /// <summary>
        /// Returns null when the id matches no group.
        /// </summary>
        public SystemGroupDTO GetSystemGroup(string systemGroupId)
        {
            return GetSystemGroups(new List<string> { systemGroupId }).FirstOrDefault();
        }
        /// <summary>
        /// Returns null when the id matches no group. DuplicateSystemGroupTransaction relies on
        /// this method for its source copy.
        /// </summary>
        public SystemGroupDTO GetSystemGroupClone(string systemGroupId)
        {
            return GetSystemGroupsClone(new List<string> { systemGroupId }).FirstOrDefault();
        }
        /// <summary>
        /// The body must be a JSON array of group id strings, such as ["g1","g2"]. The groups are
        /// returned as clones.
        /// </summary>
        public List<SystemGroupDTO> GetSystemGroupsRequest(string body)
        {
            var x = JsonConvert.DeserializeObject<List<string>>(body);
            return GetSystemGroupsClone(x);
        }
        /// <summary>
        /// Returns the group id list kept by the data layer.
        /// </summary>
        public LinkedList<string> GetSystemGroupsIdLinkedList()
        {
            return _loudspeakersDataAccess.GetSystemGroupsIdLinkedList();
        }
        /// <summary>
        /// Clone variant of the group id list from the data layer.
        /// </summary>
        public LinkedList<string> GetSystemGroupsIdLinkedListClone()
        {
            return _loudspeakersDataAccess.GetSystemGroupsIdLinkedListClone();
        }
        /// <summary>
        /// The out values are set to null before the call, so they are defined even when the data
        /// layer throws. On failure the method returns null.
        /// </summary>
        public SystemGroupOperationResponse SystemGroupOperationTransaction(SystemGroupOperationRequestDTO systemGroupOperationsRequestDTO, out SoloResponse soloResponse, out List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            SystemGroupOperationResponse systemGroupOperationResponse = null;
            soloResponse = null;
            cabinetOperationsResponses = null;
            try
            {
                systemGroupOperationResponse = _loudspeakersDataAccess.SystemGroupOperation(systemGroupOperationsRequestDTO, out soloResponse, out cabinetOperationsResponses);

            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return systemGroupOperationResponse;
        }
        /// <summary>
        /// On failure the caller gets the empty list created here, not null.
        /// </summary>
        public List<CabinetOperationsResponse> CabinetsOperationTransaction(CabinetOperationsRequestDto cabinetOperationsRequestDto, out SoloResponse soloResponse)
        {
            var cabinetOperationsResponses = new List<CabinetOperationsResponse>();
            soloResponse = null;
            try
            {
                cabinetOperationsResponses = _loudspeakersDataAccess.CabinetsOperation(cabinetOperationsRequestDto, out soloResponse);

            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return cabinetOperationsResponses;
        }
        /// <summary>
        /// arrayName stays empty when the data layer throws.
        /// </summary>
        public void ArrayCollapseExpandTransaction(ArrayCollapseExpandRequestDto arrayCollapseExpandRequestDto, out string arrayName)
        {
            arrayName = string.Empty;
            try
            {
                _loudspeakersDataAccess.ArrayCollapseExpand(arrayCollapseExpandRequestDto, out arrayName);

            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Returns false both when the data layer reports false and when it throws.
        /// </summary>
        public bool SystemGroupCollapseExpandTransaction(SystemGroupCollapseExpandRequestDTO systemGroupCollapseExpandRequestDTO)
        {
            var groupsCollapsedInDB = false;
            try
            {
                groupsCollapsedInDB = _loudspeakersDataAccess.SystemGroupCollapseExpand(systemGroupCollapseExpandRequestDTO);

            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return groupsCollapsedInDB;
        }

        /// <summary>
        /// On failure this returns an empty SoloResponse rather than null, unlike
        /// SystemGroupOperationTransaction.
        /// </summary>
        public SoloResponse SoloArrayTransaction(string systemGroupArrayId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            var soloResponse = new SoloResponse();
            cabinetOperationsResponses = new List<CabinetOperationsResponse>();
            try
            {
                soloResponse = _loudspeakersDataAccess.SoloArray(systemGroupArrayId, state, out cabinetOperationsResponses);

            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return soloResponse;
        }
        /// <summary>
        /// Group-level counterpart of SoloArrayTransaction with the same defaults on failure.
        /// </summary>
        public SoloResponse SoloGroupTransaction(string systemGroupId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            var soloResponse = new SoloResponse();
            cabinetOperationsResponses = new List<CabinetOperationsResponse>();
            try
            {
                soloResponse = _loudspeakersDataAccess.SoloGroup(systemGroupId, state, out cabinetOperationsResponses);

            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return soloResponse;
        }
        /// <summary>
        /// Does nothing when no default filters exist for ampType. Otherwise it adds default array
        /// filters for every id. Circuit-group filters come from the first circuit group only, and
        /// are skipped when there is none.
        /// </summary>
        public void AddGALNELIXFiltersDataForNewArray(IEnumerable<string> loudspeakerIds, AmplificationType ampType)
        {
            if (!GetDefaultFilters(ampType, out var defaultFilters))
                return;

            AddDefaultArraysFilterData(loudspeakerIds, defaultFilters);
            if (defaultFilters.CircuitGroup.Count > 0)
            {
                AddDefaultCGFilterData(loudspeakerIds, defaultFilters.CircuitGroup[0]);
            }
        }
        /// <summary>
        /// Returns null when the data layer throws.
        /// </summary>
        public AcousticHideShowResponse SetRaysTransaction(AcousticHideShowRequestDTO showRaysRequestDTO)
        {
            AcousticHideShowResponse acousticHideShowResponse = null;
            try
            {
                acousticHideShowResponse = _loudspeakersDataAccess.SetRays(showRaysRequestDTO.SystemGroupIDs, showRaysRequestDTO.SystemGroupArrayIDs, showRaysRequestDTO.State);
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return acousticHideShowResponse;
        }
        /// <summary>
        /// A null list means every array id; an empty list is returned as is.
        /// </summary>
        public List<string> Get3dSplArrayIds(List<string> systemGroupArrayIds = null)
        {
            if (systemGroupArrayIds == null)
            {
                systemGroupArrayIds = GetAllSystemGroupArrayIds();
            }

            return systemGroupArrayIds;
        }
        /// <summary>
        /// The panel name, matched case-sensitively, picks the array filter. "quickspl" keeps
        /// unhidden arrays, muted ones included. "coverage" uses its own coverage filter.
        /// "directspl", "delayspread" and "dswmapping" keep only unmuted, unhidden arrays. Any
        /// other value leaves the id list null, and that null is what GetArraysDataFromLocal
        /// receives.
        /// </summary>
        public NewAceArraysDto Get3dSplArrays(List<string> systemGroupArrayIds, string activePanel)
        {
            NewAceArraysDto newAceArraysDto;

            IEnumerable<string> listOfArrayIds = null;

            switch (activePanel)
            {
                case "quickspl":
                    listOfArrayIds = _loudspeakersDataAccess.GetUnhiddenArrayIds(systemGroupArrayIds);
                    break;
                case "coverage":
                    listOfArrayIds = _loudspeakersDataAccess.GetArrayIdsForCoverage(systemGroupArrayIds);
                    break;
                case "directspl":
                    listOfArrayIds = _loudspeakersDataAccess.GetUnmutedAndUnhiddenArrayIds(systemGroupArrayIds);
                    break;
                case "delayspread":
                    listOfArrayIds = _loudspeakersDataAccess.GetUnmutedAndUnhiddenArrayIds(systemGroupArrayIds);
                    break;
                case "dswmapping":
                    listOfArrayIds = _loudspeakersDataAccess.GetUnmutedAndUnhiddenArrayIds(systemGroupArrayIds);
                    break;
            }
            newAceArraysDto = _newArrayLoaderService.GetArraysDataFromLocal(listOfArrayIds);
            return newAceArraysDto;
        }
        /// <summary>
        /// Returns the given ids that are muted or hidden.
        /// </summary>
        public List<string> GetMutedOrHiddenArrayIds(IEnumerable<string> systemGroupArrayIds)
        {
            return _loudspeakersDataAccess.GetMutedOrHiddenArrayIds(systemGroupArrayIds);
        }

        /// <summary>
        /// Returns the given ids that are neither muted nor hidden.
        /// </summary>
        public List<string> GetUnmutedAndUnhiddenArrayIds(IEnumerable<string> systemGroupArrayIds)
        {
            return _loudspeakersDataAccess.GetUnmutedAndUnhiddenArrayIds(systemGroupArrayIds);
        }
        /// <summary>
        /// Returns the given ids that are hidden.
        /// </summary>
        public List<string> GetHiddenArrayIds(IEnumerable<string> systemGroupArrayIds)
        {
            return _loudspeakersDataAccess.GetHiddenArrayIds(systemGroupArrayIds);
        }
    }
}
