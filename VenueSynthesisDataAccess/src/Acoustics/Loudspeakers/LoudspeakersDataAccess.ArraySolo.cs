/*
 * Keeps the hide, mute and solo flags of system groups, their arrays and the arrays' cabinets
 * consistent with each other. For a batch of array changes, the array flags are written first, and
 * then each affected parent group is reclassified once as On, Off or Mixed from its arrays'
 * current flags. Solo stores a snapshot of every array, cabinet and group mute state in
 * _preSoloMuteState, unmutes the chosen array and mutes all the others. Unsolo writes that
 * snapshot back, so it depends on an earlier solo having filled it. Changes are reported through
 * SoloResponse, SystemGroupOperationResponse and CabinetOperationsResponse lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisData;
using System.Collections.Concurrent;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess :  ILoudspeakersDataAccess
    {
        /// <summary>
        /// Expands each group id into its loudspeaker ids, appends the explicitly given array ids
        /// and removes duplicates. For example, group G1 holding [A, B] plus arrays [B, C] gives A,
        /// B and C once each. systemGroupIds may be null or empty, but systemGroupArrayIds goes
        /// straight into AddRange, so it must be a list.
        /// </summary>
        List<string> GetAffectedArrayIDs(List<string> systemGroupIds, List<string> systemGroupArrayIds)
        {
            List<string> allArrays = new List<string>();
            if (systemGroupIds != null && systemGroupIds.Count > 0)
            {
                foreach (var systemGroupId in systemGroupIds)
                {
                    var arrayIds = GetLoudspeakerIdsInSystemGroup(systemGroupId);
                    allArrays.AddRange(arrayIds);
                }
            }
            allArrays.AddRange(systemGroupArrayIds);
            var result = allArrays.Distinct().ToList();
            return result;
        }
        /// <summary>
        /// Returns the keys whose value differs between the two snapshots. Keys found in only one
        /// of the dictionaries are ignored. For example, current {A:1, B:0} against updated {A:1,
        /// B:1, C:0} gives [B].
        /// </summary>
        List<string> GetSystemGroupArrayIDsOfChangedState(Dictionary<string, int> currentStateOfSystemGroupArrays, Dictionary<string, int> updatedStateOfSystemGroupArrays)
        {
           var result = new List<string>();
            foreach (var currentState in currentStateOfSystemGroupArrays)
            {
                if (updatedStateOfSystemGroupArrays.ContainsKey(currentState.Key))
                {
                    if (updatedStateOfSystemGroupArrays[currentState.Key] != currentState.Value)
                    {
                        result.Add(currentState.Key);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Same comparison as for arrays, but it also keeps the new state of each changed group.
        /// For example, current {G1:Off} against updated {G1:Mixed} gives {G1:Mixed}.
        /// </summary>
        Dictionary<string, ButtonState> GetSystemGroupIDsOfChangedState(
            Dictionary<string, ButtonState> currentStateOfSystemGroups, Dictionary<string, ButtonState> updatedStateOfSystemGroups)
        {
            var result = new Dictionary<string, ButtonState>();
            foreach (var currentState in currentStateOfSystemGroups)
            {
                if (updatedStateOfSystemGroups.ContainsKey(currentState.Key))
                {
                    var updatedState = updatedStateOfSystemGroups[currentState.Key];
                    if (updatedState != currentState.Value)
                    {
                        result.Add(currentState.Key, updatedState);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Records IsHidden as 1 for true and 0 for false. Null or empty input gives an empty
        /// dictionary, and a repeated id makes Dictionary.Add throw.
        /// </summary>
        Dictionary<string, int> GetHideStateOfSystemGroupArrays(List<string> systemGroupArrayIds)
        {
            var result = new Dictionary<string, int>();

            if (systemGroupArrayIds != null && systemGroupArrayIds.Count > 0)
            {
                foreach (var id in systemGroupArrayIds)
                {
                    var loudSpeaker = GetLoudspeaker(id);
                    // Convert.ToInt16 on the bool gives 1 or 0, which is widened to int for
                    // storage.
                    result.Add(id, Convert.ToInt16(loudSpeaker.LoudSpeakerProperties.IsHidden));
                }
            }
            return result;
        }
        Dictionary<string, ButtonState> GetHideStateOfSystemGroups(List<string> systemGroupIds)
        {
            var result = new Dictionary<string, ButtonState>();

            if (systemGroupIds != null && systemGroupIds.Count > 0)
            {
                foreach (var id in systemGroupIds)
                {
                    var systemGroup = GetSystemGroup(id);
                    result.Add(id, systemGroup.IsHidden);
                }
            }
            return result;
        }
        /// <summary>
        /// Records each array's ButtonState mute flag as the enum's underlying number.
        /// StorePreSoloMuteStateOfArrays casts it back to ButtonState. A repeated id makes
        /// Dictionary.Add throw.
        /// </summary>
        Dictionary<string, int> GetMuteStateOfSystemGroupArrays(List<string> systemGroupArrayIds)
        {
            var result = new Dictionary<string, int>();

            if (systemGroupArrayIds != null && systemGroupArrayIds.Count > 0)
            {
                foreach (var id in systemGroupArrayIds)
                {
                    var loudSpeaker = GetLoudspeaker(id);
                    result.Add(id, Convert.ToInt16(loudSpeaker.LoudSpeakerProperties.IsMute));
                }
            }
            return result;
        }
        /// <summary>
        /// Reads each group's own mute ButtonState as stored, which may be Mixed. It does not
        /// recompute that state from the group's arrays.
        /// </summary>
        Dictionary<string, ButtonState> GetMuteStateOfSystemGroups(List<string> systemGroupIds)
        {
            var result = new Dictionary<string, ButtonState>();

            if (systemGroupIds != null && systemGroupIds.Count > 0)
            {
                foreach (var id in systemGroupIds)
                {
                    var systemGroup = GetSystemGroup(id);
                    result.Add(id, systemGroup.IsMute);
                }
            }
            return result;
        }
        /// <summary>
        /// Hiding a whole group writes the same value to the group and to every array in it, so the
        /// group can only become On or Off here, never Mixed. Cabinets are not touched for hide.
        /// </summary>
        void HandleShowHideOnSystemGroup(List<string> systemGroupIds, bool state)
        {
            if (systemGroupIds != null && systemGroupIds.Count > 0)
            {
                foreach (var id in systemGroupIds)
                {
                    var systemGroup = GetSystemGroup(id);
                    systemGroup.IsHidden = state == true ? ButtonState.On : ButtonState.Off;
                    foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                    {
                        loudSpeaker.LoudSpeakerProperties.IsHidden = state;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the change to the arrays first and then classifies each parent group, because
        /// the classification reads the freshly updated IsHidden flags.
        /// </summary>
        void HandleShowHideOnSystemGroupArrays(List<string> systemGroupArrayIds, bool state)
        {
            if (systemGroupArrayIds != null && systemGroupArrayIds.Count > 0)
            {

                ShowHideSystemGroupArrays(systemGroupArrayIds, state);

                var systemGroupsWithAllHide = new List<string>();
                var systemGroupsWithAllUnHide = new List<string>();
                var systemGroupsWithMixHide = new List<string>();
                var processedSystemGroupIds = new HashSet<string>();

                foreach (var id in systemGroupArrayIds)
                {
                    var loudSpeaker = GetLoudspeaker(id);
                    string systemGroupId = loudSpeaker.SystemGroupId;

                    // Several changed arrays can share a group, and the set makes sure each group
                    // is examined and reported only once.
                    if (!processedSystemGroupIds.Contains(systemGroupId))
                    {
                        var loudSpeakerIds = GetLoudspeakerIdsInSystemGroup(systemGroupId);

                        // The mixed test must run before the all-hidden test. If the arrays are
                        // not mixed, they are either all hidden (On) or all shown (Off). Example:
                        // arrays A hidden and B shown, then B is hidden, so the group is not
                        // mixed, is all hidden and goes to On.
                        bool hasMixHide = IsArraysHaveMixedHideState(loudSpeakerIds);
                        if (hasMixHide)
                        {
                            systemGroupsWithMixHide.Add(systemGroupId);
                        }
                        else if (IsAllArraysInGroupHidden(loudSpeakerIds))
                        {
                            systemGroupsWithAllHide.Add(systemGroupId);
                        }
                        else
                        {
                            systemGroupsWithAllUnHide.Add(systemGroupId);
                        }

                        processedSystemGroupIds.Add(systemGroupId);
                    }
                }

                // Each bucket is applied as a batch with its own ButtonState, so every touched
                // group ends in exactly one of On, Off or Mixed.
                ShowHideSystemGroups(systemGroupsWithAllHide, ButtonState.On);
                ShowHideSystemGroups(systemGroupsWithAllUnHide, ButtonState.Off);
                ShowHideSystemGroups(systemGroupsWithMixHide, ButtonState.Mixed);
            }
        }

        void HandleMuteUnmuteOnSystemGroupArrays(List<string> systemGroupArrayIds, bool state)
        {
            if (systemGroupArrayIds != null && systemGroupArrayIds.Count > 0)
            {
                // As for hide, the array mute flags are written before the groups are classified,
                // so the mixed and all-muted checks see the new values.
                MuteUnmuteSystemGroupArrays(systemGroupArrayIds, state);

                var systemGroupsWithAllMute = new List<string>();
                var systemGroupsWithAllUnMute = new List<string>();
                var systemGroupsWithMixMute = new List<string>();
                var processedSystemGroupIds = new HashSet<string>();

                foreach (var id in systemGroupArrayIds)
                {
                    var loudSpeaker = GetLoudspeaker(id);
                    string systemGroupId = loudSpeaker.SystemGroupId;

                    if (!processedSystemGroupIds.Contains(systemGroupId))
                    {
                        var loudSpeakerIds = GetLoudspeakerIdsInSystemGroup(systemGroupId);

                        // If the arrays are not mixed, they all share one ButtonState. The group
                        // goes to On only if that state is On. Otherwise it goes to Off, even if
                        // the shared state is Mixed.
                        bool hasMixMute = IsArraysHaveMixedMuteState(loudSpeakerIds);
                        if (hasMixMute)
                        {
                            systemGroupsWithMixMute.Add(systemGroupId);
                        }
                        else if (IsAllArraysInGroupMuted(loudSpeakerIds))
                        {
                            systemGroupsWithAllMute.Add(systemGroupId);
                        }
                        else
                        {
                            systemGroupsWithAllUnMute.Add(systemGroupId);
                        }

                        processedSystemGroupIds.Add(systemGroupId);
                    }
                }

                MuteUnmuteSystemGroups(systemGroupsWithAllMute, ButtonState.On);
                MuteUnmuteSystemGroups(systemGroupsWithAllUnMute, ButtonState.Off);
                MuteUnmuteSystemGroups(systemGroupsWithMixMute, ButtonState.Mixed);
            }
        }

        void HandleMuteUnmuteOnSystemGroup(List<string> systemGroupIds, bool state)
        {

            if (systemGroupIds != null && systemGroupIds.Count > 0)
            {
                // The bool is converted once into On or Off and then written to the group, to each
                // of its arrays and, through UpdateCabinetsMuteState, to each array's cabinets.
                ButtonState buttonState = state ? ButtonState.On : ButtonState.Off;
                foreach (var id in systemGroupIds)
                {
                    var systemGroup = GetSystemGroup(id);
                    systemGroup.IsMute = buttonState;
                    foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                    {
                        loudSpeaker.LoudSpeakerProperties.IsMute = buttonState;
                        //To mute cabinet geometry
                        UpdateCabinetsMuteState(loudSpeaker.GeneratedLoudSpeakerId, state);
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only if every array's mute flag is exactly On, so a Mixed array counts as
        /// not muted. An empty list returns true.
        /// </summary>
        bool IsAllArraysInGroupMuted(List<string> systemGroupArrayIds)
        {
            bool allArraysMuted = true;
            foreach (string loudSpeakerId in systemGroupArrayIds)
            {
                var arrayInfo = GetLoudspeaker(loudSpeakerId);

                if (arrayInfo.LoudSpeakerProperties.IsMute != ButtonState.On)
                {
                    allArraysMuted = false;
                    break;
                }
            }

            return allArraysMuted;
        }
        /// <summary>
        /// Compares every array's mute flag with the first array's flag, so it needs a non-empty
        /// list because it reads element 0. The first element is compared with itself, which never
        /// changes the result.
        /// </summary>
        bool IsArraysHaveMixedMuteState(List<string> systemGroupArrayIds)
        {
            bool hasMixedMuteState = false;
            var array = GetLoudspeaker(systemGroupArrayIds[0]);
            var previousMuteState = array.LoudSpeakerProperties.IsMute;
            foreach (string loudSpeakerId in systemGroupArrayIds)
            {
                var loudpeaker = GetLoudspeaker(loudSpeakerId);
                if (loudpeaker.LoudSpeakerProperties.IsMute != previousMuteState)
                {
                    hasMixedMuteState = true;
                    break;
                }
            }
            return hasMixedMuteState;
        }
        /// <summary>
        /// Returns true only if every array is hidden, and stops at the first visible one. An empty
        /// list returns true.
        /// </summary>
        bool IsAllArraysInGroupHidden(List<string> systemGroupArrayIds)
        {
            bool allArraysHidden = true;
            foreach (string loudSpeakerId in systemGroupArrayIds)
            {
                var arrayInfo = GetLoudspeaker(loudSpeakerId);

                if (arrayInfo.LoudSpeakerProperties.IsHidden != true)
                {
                    allArraysHidden = false;
                    break;
                }
            }

            return allArraysHidden;
        }
        /// <summary>
        /// Same first-element comparison as the mute check, here applied to the bool IsHidden flag.
        /// The list must not be empty.
        /// </summary>
        bool IsArraysHaveMixedHideState(List<string> systemGroupArrayIds)
        {
            bool hasMixedHideState = false;
            var array = GetLoudspeaker(systemGroupArrayIds[0]);
            var previousHideState = array.LoudSpeakerProperties.IsHidden;
            foreach (string loudSpeakerId in systemGroupArrayIds)
            {
                var loudpeaker = GetLoudspeaker(loudSpeakerId);
                if (loudpeaker.LoudSpeakerProperties.IsHidden != previousHideState)
                {
                    hasMixedHideState = true;
                    break;
                }
            }
            return hasMixedHideState;
        }
        /// <summary>
        /// Builds the reply to a group-level or array-level operation. Every listed array is
        /// reported with the one bool state that was applied. For mute operations, it also reports
        /// the current mute flag of every cabinet of those arrays and clears any soloed cabinet.
        /// </summary>
        SystemGroupOperationResponse ConstructSystemGroupOperationResponseDTO(Dictionary<string, ButtonState> groupState, SystemGroupOperationType operationType, List<string> arrayIdsForDTO,
                                                                                bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            SystemGroupOperationResponse result = new SystemGroupOperationResponse();
            cabinetOperationsResponses = new List<CabinetOperationsResponse>();
            // Removing duplicates first keeps ArraysState.Add from receiving the same array id
            // twice.
            var systemGroupArrayIdsForDTO = arrayIdsForDTO.Distinct().ToList();
            foreach (var item in groupState)
            {
                result.GroupsState.Add(item.Key, item.Value);
            }

            foreach (var systemGroupArrayId in systemGroupArrayIdsForDTO)
            {
                result.ArraysState.Add(systemGroupArrayId, state);
            }

            // Cabinet details are produced only for Mute. For every other operation type,
            // cabinetOperationsResponses stays empty.
            if (operationType == SystemGroupOperationType.Mute)
            {
                foreach (var id in systemGroupArrayIdsForDTO)
                {
                    var cabinetStates = GetCabinetsMuteSoloState(id);
                    var cabinetOperationsResponse = new CabinetOperationsResponse() { LoudSpeakerId = id };
                    foreach (var cabinetState in cabinetStates)
                    {
                        cabinetOperationsResponse.CabinetsMuteState[cabinetState.AcousticUnitId] = cabinetState.IsMute;
                    }
                    cabinetOperationsResponses.Add(cabinetOperationsResponse);
                }

                //Unsoloing if there is any other systemGroupArray soloed, as on muting a systemGroup/systemGroupArray it should not play.
                var (soloLoudSpeakerId, soloAcousticUnitId) = GetSoloedCabinetInfo();
                // Both the loudspeaker id and the acoustic unit id must be non-empty before a
                // soloed cabinet is treated as present.
                if (!string.IsNullOrEmpty(soloLoudSpeakerId) && !string.IsNullOrEmpty(soloAcousticUnitId))
                {
                    UpdateCabinetsSoloState(soloLoudSpeakerId, soloAcousticUnitId, false);
                    // If the soloed cabinet belongs to an array already reported above, its solo
                    // change is merged into that entry, so each loudspeaker gets one response.
                    var response = cabinetOperationsResponses.FirstOrDefault(r => r.LoudSpeakerId == soloLoudSpeakerId);
                    if (response == null)
                    {
                        response = new CabinetOperationsResponse() { LoudSpeakerId = soloLoudSpeakerId };
                        cabinetOperationsResponses.Add(response);
                    }
                    response.CabinetsSoloState[soloAcousticUnitId] = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Handles the solo/unsolo state of systemGroupArray and returns responseDTO
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="state"></param>
        /// <param name="cabinetOperationsResponses"></param>
        /// <returns></returns>
        public SoloResponse SoloArray(string systemGroupArrayId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            var soloResponse = new SoloResponse();
            cabinetOperationsResponses = new List<CabinetOperationsResponse>();

            // A null or empty id returns an empty SoloResponse and an empty cabinet list, and no
            // state changes.
            if (!string.IsNullOrEmpty(systemGroupArrayId))
            {
                if (state == true)
                {
                    //storing previous mute state of system group arrays and loudSpeaker geometry cabinets state,
                    //which will be updated on unsolo operation.
                    StorePreSoloMuteStateOfArrays();
                    // The snapshot is taken before this call on purpose, because SoloArray
                    // overwrites the mute flags of every array, cabinet and group.
                    SoloArray(systemGroupArrayId, soloResponse, cabinetOperationsResponses);
                }
                else
                {
                    //unsolo operation - unsolo the element and update mute state of systemGroups, loudSpeakers, LoudSpeakerGeometry.
                    UnsoloArray(systemGroupArrayId, soloResponse);
                    // This restores whatever the last solo stored. Nothing here clears
                    // _preSoloMuteState, so a repeated unsolo writes back the same snapshot.
                    ApplyPreSoloMuteStateOfArrays(soloResponse, cabinetOperationsResponses);
                }
            }

            return soloResponse;
        }

        /// <summary>
        /// Updates the mute state of systemGroups, systemGroupArrays and cabinets. This is a step performed on unsolo call
        /// for updating the previous mute state of systemGroups, arrays and cabinets that we stored on solo operation.
        /// </summary>
        /// <param name="soloResponse"></param>
        /// <param name="cabinetOperationsResponses"></param>
        void ApplyPreSoloMuteStateOfArrays(SoloResponse soloResponse, List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            //update the mute state of cabinets that is stored on solo operation.
            foreach (var cabinetStateItem in _preSoloMuteState.CabinetState)
            {
                // The snapshot is keyed by loudspeaker id, and each value maps acoustic unit ids
                // to the cabinet mute flag recorded at solo time.
                var loudSpeakerId = cabinetStateItem.Key;
                var muteStatesRecordedAgainstAcousticUnitId = cabinetStateItem.Value;

                //for each loudspeaker, fetch the stored cabinet state
                var cabinetMuteStates = GetCabinetsMuteSoloState(loudSpeakerId);
                CabinetOperationsResponse loudSpeakerCabinetMuteUnMuteResponse = new CabinetOperationsResponse() { LoudSpeakerId = loudSpeakerId };
                bool cabinetMuteStateUpdated = false;
                //update the mute state
                foreach (var cabinetMuteState in cabinetMuteStates)
                {
                    // Only cabinets that appear in the snapshot and whose flag now differs are
                    // changed. Example: recorded {u1:true, u2:false} against current {u1:false,
                    // u2:false} sets only u1 back to true and reports only u1.
                    if (muteStatesRecordedAgainstAcousticUnitId.TryGetValue(cabinetMuteState.AcousticUnitId,
                                                                                    out bool recordedMuteState))
                    {
                        if (cabinetMuteState.IsMute != recordedMuteState)
                        {
                            cabinetMuteState.IsMute = recordedMuteState;
                            loudSpeakerCabinetMuteUnMuteResponse.CabinetsMuteState[cabinetMuteState.AcousticUnitId] =
                                                                                        recordedMuteState;
                            cabinetMuteStateUpdated = true;
                        }
                    }
                }
                // A loudspeaker is added to the cabinet responses only if at least one of its
                // cabinets actually changed.
                if (cabinetMuteStateUpdated)
                {
                    cabinetOperationsResponses.Add(loudSpeakerCabinetMuteUnMuteResponse);
                }
            }
            //Update the arrayState as per the prestored mute state
            foreach (var systemGroupArrayState in _preSoloMuteState.ArraysState)
            {
                // Unlike cabinets, every stored array and group state is written back and
                // reported, whether or not it changed.
                MuteUnmuteSystemGroupArray(systemGroupArrayState.Key, systemGroupArrayState.Value);
                soloResponse.ArrayMuteState.Add(systemGroupArrayState.Key, systemGroupArrayState.Value);
            }
            //Update the groupState as per the prestored mute state
            foreach (var systemGroupState in _preSoloMuteState.GroupsState)
            {
                MuteUnmuteSystemGroup(systemGroupState.Key, systemGroupState.Value);
                soloResponse.GroupMuteState.Add(systemGroupState.Key, systemGroupState.Value);
            }
        }
        /// <summary>
        /// On solo operation, we store the mute state of cabinets, systemGroupArrays and systemGroups
        /// </summary>
        void StorePreSoloMuteStateOfArrays()
        {
            // Collects every array across all groups, because solo mutes all of them and unsolo
            // must be able to restore each one.
            var loudSpeakers = new List<LoudSpeakerDTO>();
            var systemGroups = GetSystemGroups().Values;
            foreach (var systemGroup in systemGroups)
            {
                loudSpeakers.AddRange(systemGroup.LoudSpeakerDTO);
            }

            var currentStateOfSystemGroupArrays = GetMuteStateOfSystemGroupArrays(loudSpeakers.Select(x => x.GeneratedLoudSpeakerId).ToList());
            foreach (var currentState in currentStateOfSystemGroupArrays)
            {
                // Turns the numeric value from GetMuteStateOfSystemGroupArrays back into the
                // ButtonState it came from.
                var state = (ButtonState)currentState.Value;

                //storing the pre solo mute state of systemGroup arrays
                if (_preSoloMuteState.ArraysState.ContainsKey(currentState.Key))
                {
                    _preSoloMuteState.ArraysState[currentState.Key] = state;
                }
                else
                {
                    _preSoloMuteState.ArraysState.Add(currentState.Key, state);
                }
                //storing the pre solo mute state of all loudspeaker cabinets
                var cabinetStates = GetCabinetsMuteSoloState(currentState.Key);
                // A fresh dictionary is built for each array. Writing through the indexer means a
                // repeated acoustic unit id keeps its last value instead of throwing.
                var muteStatesRecordedAgainstAcousticUnitId = new Dictionary<string, bool>();
                foreach (var cabinetState in cabinetStates)
                {
                    muteStatesRecordedAgainstAcousticUnitId[cabinetState.AcousticUnitId] = cabinetState.IsMute;
                }
                if (_preSoloMuteState.CabinetState.ContainsKey(currentState.Key))
                {
                    _preSoloMuteState.CabinetState[currentState.Key] = muteStatesRecordedAgainstAcousticUnitId;
                }
                else
                {
                    _preSoloMuteState.CabinetState.Add(currentState.Key, muteStatesRecordedAgainstAcousticUnitId);
                }
            }


            //storing the pre solo mute state of systemGroups
            var currentStateOfSystemGroups = GetMuteStateOfSystemGroups(GetSystemGroups().Keys.ToList());
            // Group states are stored as they are, including Mixed, so unsolo can bring back a
            // group that was partly muted.
            foreach (var currentState in currentStateOfSystemGroups)
            {
                var state = currentState.Value;
                if (_preSoloMuteState.GroupsState.ContainsKey(currentState.Key))
                {
                    _preSoloMuteState.GroupsState[currentState.Key] = state;
                }
                else
                {
                    _preSoloMuteState.GroupsState.Add(currentState.Key, state);
                }
            }
        }
        /// <summary>
        /// Clears the solo flag only if it was set, so ArraySoloState lists only arrays that
        /// actually changed.
        /// </summary>
        public void UnsoloArray(LoudSpeakerDTO loudspeaker, SoloResponse soloResponse)
        {

            if (Convert.ToBoolean(loudspeaker.LoudSpeakerProperties.IsSolo))
            {
                loudspeaker.LoudSpeakerProperties.IsSolo = false;
                soloResponse.ArraySoloState.Add(loudspeaker.GeneratedLoudSpeakerId, false);
            }
        }

        /// <summary>
        /// Same as the overload above, but it looks the array up by id first.
        /// </summary>
        public void UnsoloArray(string systemGroupArrayId, SoloResponse soloResponse)
        {
            var loudspeaker = GetLoudspeaker(systemGroupArrayId);
            if (Convert.ToBoolean(loudspeaker.LoudSpeakerProperties.IsSolo))
            {
                loudspeaker.LoudSpeakerProperties.IsSolo = false;
                soloResponse.ArraySoloState.Add(loudspeaker.GeneratedLoudSpeakerId, false);
            }
        }

        /// <summary>
        /// Unlike the array overloads, this always reports the group as unsoloed, even if it was
        /// not soloed. It then unsolos each of the group's arrays.
        /// </summary>
        public void UnsoloGroup(string systemGroupId, SoloResponse soloResponse)
        {
            var systemGroup = GetSystemGroup(systemGroupId);
            systemGroup.IsSolo = false;
            soloResponse.GroupSoloState.Add(systemGroupId, false);
            foreach (var systemGroupArray in systemGroup.LoudSpeakerDTO)
            {
                UnsoloArray(systemGroupArray, soloResponse);
            }
        }

        /// <summary>
        /// Makes the systemGroupArray solo, unsolos other systemGroupArrays/systemGroups, mutes other systemGroupArrays/systemGroups
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="soloResponse"></param>
        /// <param name="cabinetOperationsResponses"></param>
        void SoloArray(string systemGroupArrayId, SoloResponse soloResponse, List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            // Order of steps: solo and unmute the chosen array, set its own group's state, then
            // mute and unsolo every other array and every other group. Example: groups G1 [A, B]
            // and G2 [C], solo A. A becomes solo and unmuted, G1 becomes Mixed, B and C are muted,
            // and G2 is muted On.
            List<LoudSpeakerDTO> systemGroupArrays = new List<LoudSpeakerDTO>();

            SoloAndUnmuteArray(systemGroupArrayId, soloResponse, cabinetOperationsResponses, out var systemGroupArray, out var systemGroupId);

            //unsolo and update mute state of systemGroup
            UnsoloGroupAndSetMuteState(soloResponse, systemGroupId);
           
            var systemGroups = GetSystemGroups().Values;
            foreach (var systemGroup in systemGroups)
            {
                systemGroupArrays.AddRange(systemGroup.LoudSpeakerDTO);
            }
            // Removing the chosen array keeps the loop below from unsoloing and muting it again.
            systemGroupArrays.Remove(systemGroupArray);
        
            // The other groups are taken from the remaining arrays' parents, so a group with no
            // arrays is left untouched.
            var systemGroupIds = systemGroupArrays.Select(x => x.SystemGroupId).Distinct().ToList();
            // The soloed array's own group is dropped so that it keeps the Off or Mixed state set
            // above instead of being muted On.
            systemGroupIds.Remove(systemGroupId);

            UnSoloAndMuteArrays(soloResponse, systemGroupArrays, cabinetOperationsResponses);

            UnsoloAndMuteGroups(soloResponse, systemGroupIds);
        }

        /// <summary>
        /// Every listed group is muted and reported as On unconditionally. A group's solo change is
        /// reported only if the group was soloed.
        /// </summary>
        private void UnsoloAndMuteGroups(SoloResponse soloResponse, List<string> groupIds)
        {
            //unsolo and mute all other systemGroups
            foreach (var groupId in groupIds)
            {
                var systemGroup = GetSystemGroup(groupId);
                systemGroup.IsMute = ButtonState.On;  //muting other systemGroups
                soloResponse.GroupMuteState.Add(groupId, ButtonState.On);
                if (systemGroup.IsSolo)
                {
                    systemGroup.IsSolo = false;
                    soloResponse.GroupSoloState.Add(groupId, false);
                }
            }
        }

        /// <summary>
        /// Every array is unsoloed, but only arrays that are not already On (Off or Mixed) are
        /// muted. Those arrays then have all their cabinets muted and any cabinet solo cleared.
        /// Arrays already On keep their cabinets as they are.
        /// </summary>
        private void UnSoloAndMuteArrays(SoloResponse soloResponse, List<LoudSpeakerDTO> systemGroupArrays, List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            //unsolo and mute all other systemgroup arrays
            foreach (var systemGroupArray in systemGroupArrays)
            {
                UnsoloArray(systemGroupArray, soloResponse);
                //Muting all other arrays
                if (systemGroupArray.LoudSpeakerProperties.IsMute != ButtonState.On)
                {
                    systemGroupArray.LoudSpeakerProperties.IsMute = ButtonState.On;
                    soloResponse.ArrayMuteState.Add(systemGroupArray.GeneratedLoudSpeakerId, ButtonState.On);

                    var cabinetMuteSoloStates = GetCabinetsMuteSoloState(systemGroupArray.GeneratedLoudSpeakerId);
                    var cabinetOperationsResponse = new CabinetOperationsResponse() { LoudSpeakerId = systemGroupArray.GeneratedLoudSpeakerId };
                    bool cabinetStateChanged = false;
                    foreach (var cabinetState in cabinetMuteSoloStates)
                    {
                        if (cabinetState.IsMute == false)
                        {
                            cabinetState.IsMute = true;
                            //Updating the mute flag of all other cabinets
                            cabinetOperationsResponse.CabinetsMuteState[cabinetState.AcousticUnitId] = true;
                            cabinetStateChanged = true;
                        }
                        if (cabinetState.IsSolo == true)
                        {
                            cabinetState.IsSolo = false;
                            cabinetOperationsResponse.CabinetsSoloState[cabinetState.AcousticUnitId] = false;
                            cabinetStateChanged = true;
                        }
                    }
                    // A cabinet response is sent only when at least one cabinet flag of this array
                    // changed.
                    if (cabinetStateChanged)
                    {
                        cabinetOperationsResponses.Add(cabinetOperationsResponse);
                    }
                }

            }
        }

        /// <summary>
        /// Solos the chosen array, sets its mute to Off and reports both changes unconditionally.
        /// It then unmutes all of its cabinets and clears their solo flags. The DTO and its group
        /// id are handed back so the caller can exclude them from the muting that follows.
        /// </summary>
        void SoloAndUnmuteArray(string systemGroupArrayId, SoloResponse soloResponse, 
                                List<CabinetOperationsResponse> cabinetOperationsResponses,
                                out LoudSpeakerDTO systemGroupArray, out string systemGroupId)
        {
            //solo the systemgroupArray
            var systemGroupArrayTemp = GetLoudspeaker(systemGroupArrayId);
            systemGroupArray = systemGroupArrayTemp;
            systemGroupId = systemGroupArrayTemp.SystemGroupId;
            systemGroupArrayTemp.LoudSpeakerProperties.IsSolo = true;

            soloResponse.ArraySoloState.Add(systemGroupArrayId, true);
            soloResponse.ArrayMuteState.Add(systemGroupArrayId, ButtonState.Off);
            systemGroupArrayTemp.LoudSpeakerProperties.IsMute = ButtonState.Off;

            var cabinetMuteSoloStates = GetCabinetsMuteSoloState(systemGroupArrayId);
            var cabinetOperationsResponse = new CabinetOperationsResponse() { LoudSpeakerId = systemGroupArrayId };
            bool cabinetStateChanged = false;
            foreach (var cabinetState in cabinetMuteSoloStates)
            {
                // Every cabinet of the soloed array is unmuted so that the whole array can sound.
                if (cabinetState.IsMute == true)
                {
                    cabinetState.IsMute = false;
                    cabinetOperationsResponse.CabinetsMuteState[cabinetState.AcousticUnitId] = false;
                    cabinetStateChanged = true;
                }
                if (cabinetState.IsSolo == true)
                {
                    //making false atleast for other cabinets, for this cabinet it will be made true while performing cabinet solo
                    cabinetState.IsSolo = false;
                    cabinetOperationsResponse.CabinetsSoloState[cabinetState.AcousticUnitId] = false;
                    cabinetStateChanged = true;
                }
            }
            if (cabinetStateChanged)
            {
                cabinetOperationsResponses.Add(cabinetOperationsResponse);
            }
        }


        /// <summary>
        /// Clears the group's solo flag, reporting it only if it was set, and then gives the group
        /// its mute state. A group holding only the soloed array becomes Off. Any larger group
        /// becomes Mixed because its other arrays are about to be muted. Example: with 3 arrays,
        /// the group is Mixed.
        /// </summary>
        void UnsoloGroupAndSetMuteState(SoloResponse soloResponse, string systemGroupId)
        {
            var systemGroup = GetSystemGroup(systemGroupId);
            if (Convert.ToBoolean(systemGroup.IsSolo))
            {
                systemGroup.IsSolo = false;
                soloResponse.GroupSoloState.Add(systemGroupId, false);
            }

            var muteState = systemGroup.LoudSpeakerDTO.Count == 1 ? ButtonState.Off : ButtonState.Mixed;
            systemGroup.IsMute = muteState;
            soloResponse.GroupMuteState.Add(systemGroupId, muteState);
        }
    }
}
