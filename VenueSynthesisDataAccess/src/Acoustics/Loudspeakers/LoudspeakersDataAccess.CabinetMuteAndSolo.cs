/*
 * Handles mute, solo, hide and collapse requests for system groups, for their loudspeaker arrays
 * and for the cabinets inside those arrays. It changes the shared group and array DTOs returned by
 * GetSystemGroups, GetSystemGroup and GetLoudspeaker, and it records each change in a SoloResponse
 * or a list of CabinetOperationsResponse entries for the caller to pass on. Group operations read
 * the states of the affected groups and arrays before and after the change, then compare the two
 * readings to find what changed. Cabinet operations act on circuits: every cabinet that shares the
 * clicked cabinet's circuit id changes with it. After that, the array's mute state is rebuilt from
 * its cabinets, the group's mute state is rebuilt from its arrays, and solo flags are cleared as
 * needed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Utilities;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers;

public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
{
    #region System Group Mute Solo And Hide Operations

    /// <summary>
    /// Applies a mute or hide state to whole groups and to single arrays. It reads the states of
    /// the affected groups and arrays before and after the change and reports only the ids whose
    /// state differs. If the operation type is neither Mute nor Hide, both change sets stay empty
    /// and the response is built from them unchanged.
    /// </summary>
    public SystemGroupOperationResponse SystemGroupOperation(SystemGroupOperationRequestDTO systemGroupOperationsRequestDTO, out SoloResponse soloResponse, out List<CabinetOperationsResponse> cabinetOperationsResponses)
    {
        List<string> systemGroupIDs = systemGroupOperationsRequestDTO.SystemGroupIDs;
        List<string> systemGroupArrayIDs = systemGroupOperationsRequestDTO.SystemGroupArrayIDs;
        bool state = systemGroupOperationsRequestDTO.State;
        SystemGroupOperationType operationType = systemGroupOperationsRequestDTO.OperationType;
        SystemGroupOperationResponse systemGroupOperationResponse = null;
        // soloResponse is always a new object. Only the Mute branch fills it, by clearing solo
        // everywhere.
        soloResponse = new SoloResponse();
        Dictionary<string, ButtonState> changedMuteStateGroupIDs = [];
        List<string> changedMuteStateArrayIDs = [];

        // A request that names no groups and no arrays applies to every system group.
        if (systemGroupIDs.Count == 0 && systemGroupArrayIDs.Count == 0)
        {
            systemGroupIDs = GetAllSystemGroupIds();
        }

        foreach (string systemGroupId in systemGroupIDs)
        {
            List<string> arrayIdsInGroup = GetLoudspeakerIdsInSystemGroup(systemGroupId);
            // Drops any array id whose group was also requested, so that array changes only once,
            // through its group. The removal happens in the request's own list. For example, if
            // group G holds A1 and A2 and the request gives groups [G] and arrays [A1, A3], the
            // array list becomes [A3].
            systemGroupArrayIDs?.RemoveAll(x => arrayIdsInGroup.Contains(x));
        }

        // The affected ids are computed after the pruning. They include the parent group of each
        // remaining array, because changing one array can change the aggregated state of its
        // group.
        List<string> affectedArrayIDs = GetAffectedArrayIDs(systemGroupIDs, systemGroupArrayIDs);
        List<string> affectedGroupIDs = GetAffectedGroupIDs(systemGroupIDs, systemGroupArrayIDs);

        if (operationType == SystemGroupOperationType.Mute)
        {
            // Snapshot taken before the change, so it can be compared with the reading after the
            // handlers run.
            Dictionary<string, ButtonState> originalMuteStateGroupIDs = GetMuteStateOfSystemGroups(affectedGroupIDs);
            Dictionary<string, int> originalMuteStateArrayIDs = GetMuteStateOfSystemGroupArrays(affectedArrayIDs);

            // Groups are handled first and then the remaining arrays.
            HandleMuteUnmuteOnSystemGroup(systemGroupIDs, state);
            HandleMuteUnmuteOnSystemGroupArrays(systemGroupArrayIDs, state);

            Dictionary<string, ButtonState> latestMuteStateGroupIDs = GetMuteStateOfSystemGroups(affectedGroupIDs);
            Dictionary<string, int> latestMuteStateArrayIDs = GetMuteStateOfSystemGroupArrays(affectedArrayIDs);

            changedMuteStateGroupIDs = GetSystemGroupIDsOfChangedState(originalMuteStateGroupIDs, latestMuteStateGroupIDs);
            changedMuteStateArrayIDs = GetSystemGroupArrayIDsOfChangedState(originalMuteStateArrayIDs, latestMuteStateArrayIDs);

            // Muting or unmuting clears solo on every group and every array, not only the affected
            // ones. Each of those ids gets a false entry in soloResponse.
            ClearSoloOnSystemGroups(soloResponse);
            ClearSoloOnArrays(soloResponse);
        }

        if (operationType == SystemGroupOperationType.Hide)
        {
            // Hide follows the same before/after comparison as Mute but leaves solo untouched. Its
            // results go into the same change variables that the Mute branch uses.
            Dictionary<string, ButtonState> originalHideStateGroupIDs = GetHideStateOfSystemGroups(affectedGroupIDs);
            Dictionary<string, int> originalHideStateArrayIDs = GetHideStateOfSystemGroupArrays(affectedArrayIDs);

            HandleShowHideOnSystemGroup(systemGroupIDs, state);
            HandleShowHideOnSystemGroupArrays(systemGroupArrayIDs, state);

            Dictionary<string, ButtonState> latestHideStateGroupIDs = GetHideStateOfSystemGroups(affectedGroupIDs);
            Dictionary<string, int> latestHideStateArrayIDs = GetHideStateOfSystemGroupArrays(affectedArrayIDs);

            changedMuteStateGroupIDs = GetSystemGroupIDsOfChangedState(originalHideStateGroupIDs, latestHideStateGroupIDs);
            changedMuteStateArrayIDs = GetSystemGroupArrayIDsOfChangedState(originalHideStateArrayIDs, latestHideStateArrayIDs);
        }

        systemGroupOperationResponse = ConstructSystemGroupOperationResponseDTO(changedMuteStateGroupIDs, operationType, changedMuteStateArrayIDs, state, out cabinetOperationsResponses);

        return systemGroupOperationResponse;
    }

    #endregion

    #region Cabinet Mute Solo Hide Operations
    /// <summary>
    /// Mutes or solos a single cabinet and returns one response entry per loudspeaker whose
    /// cabinets changed. Any operation type other than Mute or Solo returns an empty list and an
    /// empty soloResponse.
    /// </summary>
    public List<CabinetOperationsResponse> CabinetsOperation(CabinetOperationsRequestDto cabinetOperationsRequestDto, out SoloResponse soloResponse)
    {
        string acousticUnitId = cabinetOperationsRequestDto.AcousticUnitId;
        string loudSpeakerId = cabinetOperationsRequestDto.LoudSpeakerId;
        bool state = cabinetOperationsRequestDto.State;
        CabinetOperationType operationType = cabinetOperationsRequestDto.OperationType; ;
        List<CabinetOperationsResponse> cabinetOperationsResponses = [];
        soloResponse = new SoloResponse();

        if (operationType == CabinetOperationType.Mute)
        {
            // This entry for the clicked loudspeaker must be first in the list, because
            // UpdateCabinetResponseDtoForMuteOperation writes into index 0.
            CabinetOperationsResponse cabinetOperationsResponse = new()
            {
                LoudSpeakerId = loudSpeakerId,
            };
            cabinetOperationsResponses.Add(cabinetOperationsResponse);

            List<string> muteAffectedAcousticUnitIds = HandleCabinetMuteOperation(acousticUnitId, loudSpeakerId, state);
            UpdateCabinetResponseDtoForMuteOperation(loudSpeakerId, muteAffectedAcousticUnitIds, cabinetOperationsResponses, state);
            // Once the cabinet flags have changed, the array and group mute and solo states are
            // rebuilt from them.
            UpdateSoloResponseOnCabinetMute(loudSpeakerId, soloResponse);
        }
        else if (operationType == CabinetOperationType.Solo)
        {
            // Here the FE doesn't expect any change in response apart from this current cabinet solo. So don't send any
            // mute/solo updation about the other cabinets on the current array in UI mode. 
            // The mute/unmute will be applied once the solo is unchecked for this cabinet.
            if (cabinetOperationsRequestDto.State)
            {
                // The mute state of the arrays is saved before SoloCabinet mutes every other
                // array, so that unsoloing can restore it. Calling these two in the other order
                // would save the muted state.
                StorePreSoloMuteStateOfArrays();
                SoloCabinet(loudSpeakerId, acousticUnitId, cabinetOperationsResponses, soloResponse);
            }
            else
            {
                // The cabinet's solo flag is cleared before the saved mute state is restored.
                UpdateCabinetsSoloState(loudSpeakerId, acousticUnitId, false);
                ApplyPreSoloMuteStateOfArrays(soloResponse, cabinetOperationsResponses);
                // Even if there is no change in the mute/solo state, like in the case there were two
                // cabinets in the array and this cabinet was soloed for the first time, 
                // the UI should get an unsolo message in response
                ResetCabinetSoloOfCurrentArrayInResponseToFe(acousticUnitId, loudSpeakerId, cabinetOperationsResponses);
            }
        }

        return cabinetOperationsResponses;
    }

    /// <summary>
    /// Reuses the entry for this loudspeaker if restoring the saved state already added one.
    /// Otherwise it appends a new entry. Either way the cabinet's solo flag goes out as false.
    /// </summary>
    private void ResetCabinetSoloOfCurrentArrayInResponseToFe(string acousticUnitId, string loudSpeakerId, List<CabinetOperationsResponse> cabinetOperationsResponses)
    {
        CabinetOperationsResponse cabinetOperationsResponse = cabinetOperationsResponses.Find(x => x.LoudSpeakerId == loudSpeakerId);
        if (cabinetOperationsResponse != null)
        {
            cabinetOperationsResponse.CabinetsSoloState[acousticUnitId] = false;
        }
        else
        {
            cabinetOperationsResponse = new CabinetOperationsResponse()
            {
                LoudSpeakerId = loudSpeakerId
            };
            cabinetOperationsResponse.CabinetsSoloState[acousticUnitId] = false;
            cabinetOperationsResponses.Add(cabinetOperationsResponse);
        }
    }

    /// <summary>
    /// Solos a cabinet in three passes. First, the clicked array: its circuit is unmuted, its other
    /// cabinets are muted, and any previous solo is cleared. Next, every other array is forced to
    /// muted and unsoloed down to its cabinets. Last, every group is unsoloed and its mute state is
    /// rebuilt from its arrays.
    /// </summary>
    private void SoloCabinet(string loudSpeakerId, string acousticUnitId, List<CabinetOperationsResponse> cabinetOperationsResponses, SoloResponse soloResponse)
    {
        List<string> muteAffectedAcousticUnitIds = HandleCabinetSoloOperation(acousticUnitId, loudSpeakerId, out string soloedCabinetId, out string previouslySoloedCabinetId);
        CabinetOperationsResponse cabinetOperationsResponse = new();
        UpdateCabinetResponseDtoForSoloOperation(muteAffectedAcousticUnitIds, soloedCabinetId, previouslySoloedCabinetId, loudSpeakerId, cabinetOperationsResponse, soloResponse);
        cabinetOperationsResponses.Add(cabinetOperationsResponse);
        // Rebuilds the clicked array's mute state from its cabinets. This also updates its group's
        // solo and mute.
        UpdateSoloResponseOnCabinetMute(loudSpeakerId, soloResponse);
        ConcurrentDictionary<string, SystemGroupDTO> systemGroupsDictionary = GetSystemGroups();

        // Update current solo state on all other arrays and send response
        foreach (SystemGroupDTO systemGroupDTO in systemGroupsDictionary.Values)
        {
            foreach (LoudSpeakerDTO loudSpeakerDTO in systemGroupDTO.LoudSpeakerDTO)
            {
                // Every array except the clicked one is fully muted, so that only the soloed
                // cabinet's array can sound.
                if (loudSpeakerDTO.GeneratedLoudSpeakerId != loudSpeakerId)
                {
                    List<string> cabinetsNotIncluded = [];
                    List<string> cabinetsSoloNotIncluded = [];

                    // An array that is Off or Mixed becomes On. Only arrays that actually change
                    // are written to soloResponse.
                    if (loudSpeakerDTO.LoudSpeakerProperties.IsMute != ButtonState.On)
                    {
                        loudSpeakerDTO.LoudSpeakerProperties.IsMute = ButtonState.On;
                        soloResponse.ArrayMuteState[loudSpeakerDTO.GeneratedLoudSpeakerId] = ButtonState.On;
                    }

                    if (loudSpeakerDTO.LoudSpeakerProperties.IsSolo == true)
                    {
                        loudSpeakerDTO.LoudSpeakerProperties.IsSolo = false;
                        soloResponse.ArraySoloState[loudSpeakerDTO.GeneratedLoudSpeakerId] = false;
                    }

                    // The loop below sets IsMute and IsSolo directly on these returned models
                    // instead of going through UpdateCabinetsMuteState or UpdateCabinetsSoloState.
                    List<AcousticUnitMuteSoloStateModel> acousticUnitMuteSoloStateModels = GetCabinetsMuteSoloState(loudSpeakerDTO.GeneratedLoudSpeakerId);

                    foreach (AcousticUnitMuteSoloStateModel acousticUnitMuteSoloStateModel in acousticUnitMuteSoloStateModels)
                    {
                        if (acousticUnitMuteSoloStateModel.IsMute == false)
                        {
                            acousticUnitMuteSoloStateModel.IsMute = true;
                            cabinetsNotIncluded.Add(acousticUnitMuteSoloStateModel.AcousticUnitId);
                        }

                        if (acousticUnitMuteSoloStateModel.IsSolo == true)
                        {
                            acousticUnitMuteSoloStateModel.IsSolo = false;
                            cabinetsSoloNotIncluded.Add(acousticUnitMuteSoloStateModel.AcousticUnitId);
                        }
                    }
                    // A response entry is added only for arrays where at least one cabinet changed
                    // its mute or solo flag.
                    if (cabinetsNotIncluded.Count > 0 || cabinetsSoloNotIncluded.Count > 0)
                    {
                        CabinetOperationsResponse cabinetOperationsResponseDtoForOtherArrays = new()
                        {
                            LoudSpeakerId = loudSpeakerDTO.GeneratedLoudSpeakerId,
                        };

                        foreach (string notIncludedCabinet in cabinetsNotIncluded)
                        {
                            cabinetOperationsResponseDtoForOtherArrays.CabinetsMuteState[notIncludedCabinet] = true;
                        }

                        foreach (string soloNotIncludedCabinet in cabinetsSoloNotIncluded)
                        {
                            cabinetOperationsResponseDtoForOtherArrays.CabinetsSoloState[soloNotIncludedCabinet] = false;
                        }

                        cabinetOperationsResponses.Add(cabinetOperationsResponseDtoForOtherArrays);
                    }
                }
            }
        }

        // Clear the solo mode where there is a cabinet that is re-soloed in the same array from the Solo pane of FE instead of the current array view 
        foreach (SystemGroupDTO systemGroupDTO in systemGroupsDictionary.Values)
        {
            if (systemGroupDTO.IsSolo == true)
            {
                systemGroupDTO.IsSolo = false;
                soloResponse.GroupSoloState[systemGroupDTO.SystemGroupId] = false;
            }

           // Update system group dto and soloResponse mute states if need be
           ButtonState groupMuteState = GetGroupMuteStateFromArrays(systemGroupDTO.SystemGroupId);
            if (systemGroupDTO.IsMute != groupMuteState)
            {
                systemGroupDTO.IsMute = groupMuteState;
                soloResponse.GroupMuteState[systemGroupDTO.SystemGroupId] = groupMuteState;
            }
        }
    }

    /// <summary>
    /// Mutes or unmutes the clicked cabinet together with every cabinet on the same circuit, and
    /// returns their ids. For example, cabinets C1 to C4 on circuits 1, 1, 2, 2: clicking C2
    /// changes C1 and C2 and returns [C1, C2]. The circuit list is looked up through the
    /// loudspeaker's unique id, not its generated id.
    /// </summary>
    private List<string> HandleCabinetMuteOperation(string acousticUnitId, string loudSpeakerId, bool state)
    {
        string loudSpeakerUniqueId = GetUniqueMechIdUsingLoudspeakerId(loudSpeakerId);
        List<AcousticUnitCircuitGroupModel> acousticUnitCircuitGroupModels = GetCircuitGroupInfo(loudSpeakerUniqueId);

        // Returns an empty list when the cabinet is not listed in the circuit info of its loudspeaker.
        AcousticUnitCircuitGroupModel cabinetDetailsFoundInCircuit = acousticUnitCircuitGroupModels.FirstOrDefault(x => x.AcousticUnitId == acousticUnitId);
        if (cabinetDetailsFoundInCircuit != null)
        {
            int circuitGroupId = cabinetDetailsFoundInCircuit.CircuitId;

            // Identify the affected cabinets and update the mute state
            List<AcousticUnitCircuitGroupModel> unitCircuitGroupModels = acousticUnitCircuitGroupModels.Where(x => x.CircuitId == circuitGroupId).ToList();
            List<string> acousticUnitIds = unitCircuitGroupModels.Select(x => x.AcousticUnitId).ToList();

            UpdateCabinetsMuteState(loudSpeakerId, acousticUnitIds, state);
            return acousticUnitIds;
        }

        return [];
    }

    /// <summary>
    /// Unmutes the clicked cabinet's circuit, mutes the array's other cabinets that are still
    /// unmuted, then marks the clicked cabinet as soloed. For example, with C1 to C4 on circuits 1,
    /// 1, 2, 2, all unmuted, clicking C3 unmutes C3 and C4, mutes C1 and C2, and returns [C3, C4,
    /// C1, C2].
    /// </summary>
    private List<string> HandleCabinetSoloOperation(string acousticUnitId, string loudSpeakerId, out string soloedCabinetId, out string previouslySoloedCabinetId)
    {
        List<string> muteAffectedAcousticUnitIds = [];
        soloedCabinetId = null;
        previouslySoloedCabinetId = null;
        string loudSpeakerUniqueId = GetUniqueMechIdUsingLoudspeakerId(loudSpeakerId);
        List<AcousticUnitCircuitGroupModel> acousticUnitCircuitGroupModels = GetCircuitGroupInfo(loudSpeakerUniqueId);

        AcousticUnitCircuitGroupModel cabinetDetailsFoundInCircuit = acousticUnitCircuitGroupModels.FirstOrDefault(x => x.AcousticUnitId == acousticUnitId);
        // If the cabinet is not found, nothing changes, both out ids stay null, and the returned
        // list is empty.
        if (cabinetDetailsFoundInCircuit == null)
        {
            return muteAffectedAcousticUnitIds;
        }
        int circuitGroupId = cabinetDetailsFoundInCircuit.CircuitId;

        // Identify the affected cabinets and update the mute state
        List<AcousticUnitCircuitGroupModel> unitCircuitGroupModels = acousticUnitCircuitGroupModels.Where(x => x.CircuitId == circuitGroupId).ToList();
        List<string> soloedCabinetIds = unitCircuitGroupModels.Select(x => x.AcousticUnitId).ToList();

        // Update model mute and return ids
        UpdateCabinetsMuteState(loudSpeakerId, soloedCabinetIds, false);
        muteAffectedAcousticUnitIds.AddRange(soloedCabinetIds);

        // Read after the circuit was unmuted. The same list is used below to find the previously
        // soloed cabinet, before the new solo flag is set.
        List<AcousticUnitMuteSoloStateModel> cabinetsMuteSoloState = GetCabinetsMuteSoloState(loudSpeakerId);

        // Mute the cabinets which aren't part of the solo operation
        foreach (AcousticUnitMuteSoloStateModel acousticUnitMuteSoloStateModel in cabinetsMuteSoloState)
        {
            // If the IsSolo state is true, it is already going to get handled by the above call to UpdateCabinetsMuteState
            if (!soloedCabinetIds.Contains(acousticUnitMuteSoloStateModel.AcousticUnitId) && acousticUnitMuteSoloStateModel.IsMute == false)
            {
                acousticUnitMuteSoloStateModel.IsMute = true;
                muteAffectedAcousticUnitIds.Add(acousticUnitMuteSoloStateModel.AcousticUnitId);
            }
        }

        // Solo the clicked cabinet and turn off solo on the previously soloed cabinet of the array
        UpdateCabinetsSoloState(loudSpeakerId, acousticUnitId, true);
        soloedCabinetId = acousticUnitId;
        // Excludes the clicked cabinet, so only a different soloed cabinet in this array is found.
        // Only the first one found is cleared.
        AcousticUnitMuteSoloStateModel prevSoloCabinet = cabinetsMuteSoloState.FirstOrDefault(c => c.IsSolo == true && c.AcousticUnitId != acousticUnitId);
        if (prevSoloCabinet != null)
        {
            UpdateCabinetsSoloState(loudSpeakerId, prevSoloCabinet.AcousticUnitId, false);
            previouslySoloedCabinetId = prevSoloCabinet.AcousticUnitId;
        }

        return muteAffectedAcousticUnitIds;
    }

    /// <summary>
    /// Walks the groups in dictionary order and returns the first array that holds a soloed
    /// cabinet, together with that cabinet's id. It returns (null, null) when no cabinet anywhere
    /// is soloed.
    /// </summary>
    public (string speakerId, string cabinetId) GetSoloedCabinetInfo()
    {
        ConcurrentDictionary<string, SystemGroupDTO> systemGroupsDictionary = GetSystemGroups();

        foreach (SystemGroupDTO systemGroupDTO in systemGroupsDictionary.Values)
        {
            foreach (LoudSpeakerDTO loudSpeakerDTO in systemGroupDTO.LoudSpeakerDTO)
            {
                AcousticUnitMuteSoloStateModel soloedCabinetInArray =
                    GetCabinetsMuteSoloState(loudSpeakerDTO.GeneratedLoudSpeakerId).FirstOrDefault(c => c.IsSolo == true);

                if (soloedCabinetInArray != null)
                {
                    return (loudSpeakerDTO.GeneratedLoudSpeakerId, soloedCabinetInArray.AcousticUnitId);
                }
            }
        }
        return (null, null);
    }

    /// <summary>
    /// Expects cabinetOperationsResponses to already hold the clicked loudspeaker's entry at index
    /// 0. It writes the requested state for each circuit cabinet, then clears at most one solo. If
    /// this array has a soloed cabinet, that one is cleared. Otherwise the first soloed cabinet
    /// found across all arrays is cleared. An empty id list writes no mute states, but the solo is
    /// still cleared.
    /// </summary>
    private void UpdateCabinetResponseDtoForMuteOperation(
        string loudSpeakerId,
        List<string> acousticUnitIds,
        List<CabinetOperationsResponse> cabinetOperationsResponses,
        bool state)
    {
        CabinetOperationsResponse cabinetOperationsResponse = cabinetOperationsResponses[0];

        // Mute Changed for Others
        foreach (string acousticUnitId in acousticUnitIds)
        {
            cabinetOperationsResponse.CabinetsMuteState[acousticUnitId] = state;
        }

        // Solo off for Current Cabinet
        string soloedCabinetAcousticUnitId = GetSoloedCabinetAcousticUnitId(loudSpeakerId);
        // Disable the solo on cabinet if exists
        if (soloedCabinetAcousticUnitId != null)
        {
            UpdateCabinetsSoloState(loudSpeakerId, soloedCabinetAcousticUnitId, false);
            cabinetOperationsResponse.CabinetsSoloState[soloedCabinetAcousticUnitId] = false;
            return;
        }
        else
        {

            // Another cabinet having a different loudSpeakerId is soloed, turn off solo on that cabinet 
            (string speakerId, string cabinetId) cabinetInfo = GetSoloedCabinetInfo();
            string speakerId = cabinetInfo.speakerId;
            string cabinetId = cabinetInfo.cabinetId;
            if (!string.IsNullOrEmpty(speakerId) && !string.IsNullOrEmpty(cabinetId))
            {
                UpdateCabinetsSoloState(speakerId, cabinetId, false);

                // Send message in a separate cabinetsoloResponse
                CabinetOperationsResponse cabinetOperationsResponseDto = new()
                {
                    LoudSpeakerId = speakerId,
                };
                cabinetOperationsResponseDto.CabinetsSoloState[cabinetId] = false;
                cabinetOperationsResponses.Add(cabinetOperationsResponseDto);
            }
        }
    }

    /// <summary>
    /// Fills the clicked array's response entry. It reads each affected cabinet's current IsMute
    /// back from the models instead of assuming a value, and skips ids it cannot find. The new solo
    /// is set to true and the previous solo, if any, to false.
    /// </summary>
    private void UpdateCabinetResponseDtoForSoloOperation(
        List<string> muteAffectedAcousticUnitIds,
        string soloedCabinetId,
        string previouslySoloedCabinetId,
        string loudSpeakerId,
        CabinetOperationsResponse cabinetOperationsResponse,
        SoloResponse soloResponse)
    {
        // Update mute/solo states for clicked cabinet
        cabinetOperationsResponse.LoudSpeakerId = loudSpeakerId;
        List<AcousticUnitMuteSoloStateModel> cabinetsMuteSoloState = GetCabinetsMuteSoloState(loudSpeakerId);

        // Add states to the Cabinet response dto
        foreach (var acousticUnitId in muteAffectedAcousticUnitIds) 
        { 
            AcousticUnitMuteSoloStateModel acousticUnitMuteSoloStateModel = cabinetsMuteSoloState.FirstOrDefault( c => c.AcousticUnitId == acousticUnitId);
            if (acousticUnitMuteSoloStateModel != null) 
            {
                cabinetOperationsResponse.CabinetsMuteState[acousticUnitId] = acousticUnitMuteSoloStateModel.IsMute; 
            }
        }

        if (!string.IsNullOrEmpty(soloedCabinetId))
        {
            cabinetOperationsResponse.CabinetsSoloState[soloedCabinetId] = true;
        }
        if (!string.IsNullOrEmpty(previouslySoloedCabinetId))
        {
            cabinetOperationsResponse.CabinetsSoloState[previouslySoloedCabinetId] = false;
        }
    }

    /// <summary>
    /// Rebuilds the array's mute state from its cabinets. The result is written to the DTO and to
    /// soloResponse even when it has not changed. The three cases then differ: Mixed and On clear
    /// solo on this array and its group, while Off keeps this array's solo and clears solo on its
    /// sibling arrays instead.
    /// </summary>
    private void UpdateSoloResponseOnCabinetMute(string loudSpeakerId, SoloResponse soloResponse)
    {
        ButtonState arrayMuteState = GetArrayMuteStateFromCabinets(loudSpeakerId);
        LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(loudSpeakerId);
        loudSpeakerDTO.LoudSpeakerProperties.IsMute = arrayMuteState;
        soloResponse.ArrayMuteState[loudSpeakerId] = arrayMuteState;

        // Identify the group corresponding to this array
        string systemGroupId = loudSpeakerDTO.SystemGroupId;
        SystemGroupDTO systemGroupDTO = GetSystemGroup(systemGroupId);
        // When one array is Mixed, the group cannot be entirely On or Off, so the group is set to
        // Mixed without recomputing it.
        if (arrayMuteState == ButtonState.Mixed)
        {
            // Clear solo and update group mute accordingly
            if (loudSpeakerDTO.LoudSpeakerProperties.IsSolo == true)
            {
                loudSpeakerDTO.LoudSpeakerProperties.IsSolo = false;
                soloResponse.ArraySoloState[loudSpeakerId] = false;
            }

            if (systemGroupDTO.IsSolo == true)
            {
                systemGroupDTO.IsSolo = false;
                soloResponse.GroupSoloState[systemGroupId] = false;
            }

            if (systemGroupDTO.IsMute != ButtonState.Mixed)
            {
                systemGroupDTO.IsMute = ButtonState.Mixed;
                soloResponse.GroupMuteState[systemGroupId] = ButtonState.Mixed;
            }
            return;
        }
        else if (arrayMuteState == ButtonState.On)
        {
            // Clear solo and update group mute accordingly
            if (loudSpeakerDTO.LoudSpeakerProperties.IsSolo == true)
            {
                loudSpeakerDTO.LoudSpeakerProperties.IsSolo = false;
                soloResponse.ArraySoloState[loudSpeakerId] = false;
            }

            if (systemGroupDTO.IsSolo == true)
            {
                systemGroupDTO.IsSolo = false;
                soloResponse.GroupSoloState[systemGroupId] = false;
            }
            // An array that is fully muted can leave the group On or Mixed, depending on its
            // sibling arrays, so the group state is recomputed here.
            ButtonState groupMuteState = GetGroupMuteStateFromArrays(systemGroupId);
            if (systemGroupDTO.IsMute != groupMuteState)
            {
                systemGroupDTO.IsMute = groupMuteState;
                soloResponse.GroupMuteState[systemGroupId] = groupMuteState;
            }
            return;
        }
        else if (arrayMuteState == ButtonState.Off)
        {
            // An array that is now unmuted keeps its own solo. Any other soloed array in the same
            // group loses its solo.
            List<LoudSpeakerDTO> loudSpeakerDTOs = GetArraysInGroup(systemGroupId);
            // If there is a soloed array  in the system group, clear solo on that array
            foreach (LoudSpeakerDTO loudspeaker in loudSpeakerDTOs)
            {
                if (loudspeaker.GeneratedLoudSpeakerId != loudSpeakerId && loudspeaker.LoudSpeakerProperties.IsSolo == true) 
                {
                    loudspeaker.LoudSpeakerProperties.IsSolo = false;
                    soloResponse.ArraySoloState[loudspeaker.GeneratedLoudSpeakerId] = false;
                }
            }

            // Update the system mute state if needed
            ButtonState groupMuteState = GetGroupMuteStateFromArrays(systemGroupId);
            if (systemGroupDTO.IsMute != groupMuteState)
            {
                systemGroupDTO.IsMute = groupMuteState;
                soloResponse.GroupMuteState[systemGroupId] = groupMuteState;
            }
        }
    }

    /// <summary>
    /// Computes the aggregated MUTE state of the lodspeaker from the cabinets it contains
    /// </summary>
    /// <param name="loudSpeakerId">Loudspeaker identifier to be used</param>
    public ButtonState GetArrayMuteStateFromCabinets(string loudSpeakerId)
    {
        List<AcousticUnitMuteSoloStateModel> cabinetsMuteSoloState = GetCabinetsMuteSoloState(loudSpeakerId);

        int mutedCount = cabinetsMuteSoloState.Count(c => c.IsMute == true);
        int cabinetCount = cabinetsMuteSoloState.Count;
        ButtonState arrayMuteState;

        // An array with no cabinets counts as Off. Examples: 4 of 4 cabinets muted gives On, 0 of
        // 4 gives Off, and 2 of 4 gives Mixed.
        if (cabinetCount == 0)
        {
            arrayMuteState = ButtonState.Off;
        }
        else if (mutedCount == cabinetCount)
        {
            arrayMuteState = ButtonState.On;
        }
        else if (mutedCount == 0)
        {
            arrayMuteState = ButtonState.Off;
        }
        else
        {
            arrayMuteState = ButtonState.Mixed;
        }

        return arrayMuteState;
    }

    /// <summary>
    /// Computes the aggregated MUTE state of the system group from the arrays it contains. 
    /// </summary>
    public ButtonState GetGroupMuteStateFromArrays(string systemGroupId)
    {
        // The group is On only if every array is On and Off only if every array is Off. Any Mixed
        // array, or a mix of On and Off, gives Mixed. A group with no arrays returns On, because
        // All is true for an empty list.
        List<LoudSpeakerDTO> arraysInGroup = GetArraysInGroup(systemGroupId);
        if (arraysInGroup.All(a => a.LoudSpeakerProperties.IsMute == ButtonState.On))
        {
            return ButtonState.On;
        }
        else if (arraysInGroup.All(a => a.LoudSpeakerProperties.IsMute == ButtonState.Off))
        {
            return ButtonState.Off;
        }
        return ButtonState.Mixed;
    }
    #endregion

    /// <summary>
    /// Used to mark an array as collapsed on their pane of the UI
    /// </summary>
    public void ArrayCollapseExpand(ArrayCollapseExpandRequestDto arrayCollapseExpandRequestDto, out string arrayName)
    {
        // arrayName stays empty when the group or the array is not found, and in that case nothing
        // is changed.
        arrayName = string.Empty;
        var systemGroupDto = GetSystemGroup(arrayCollapseExpandRequestDto.SystemGroupId);
        if (systemGroupDto != null)
        {
            var loudSpeaker = systemGroupDto.LoudSpeakerDTO.FirstOrDefault(x => x.GeneratedLoudSpeakerId.Equals(arrayCollapseExpandRequestDto.LoudSpeakerId));
            if (loudSpeaker != null)
            {
                loudSpeaker.IsCollapsed = arrayCollapseExpandRequestDto.IsCollapsed;
                arrayName = loudSpeaker.SystemGroupLoudSpeakerName;
            }
        }
       
    }

    /// <summary>
    /// Updates the corresponding system group dto to be marked as collapsed or expanded accordingly
    /// </summary>
    public bool SystemGroupCollapseExpand(SystemGroupCollapseExpandRequestDTO systemGroupCollapseExpandRequestDTO)
    {
        bool returnValue = false;
        // Returns true if at least one requested id matched a group. A null or empty id list
        // changes nothing and returns false.
        if (systemGroupCollapseExpandRequestDTO.SystemGroupIDs?.Any() == true)
        {
            foreach (string systemGroupID in systemGroupCollapseExpandRequestDTO.SystemGroupIDs)
            {
                SystemGroupDTO systemGroupDTO = GetSystemGroup(systemGroupID);
                if (systemGroupDTO != null)
                {
                    returnValue = true;
                    systemGroupDTO.IsCollapsed = systemGroupCollapseExpandRequestDTO.Value;
                }
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Sets solo to false on every array. Entries are added with Add rather than the indexer, so
    /// the response is expected not to already hold these ids, as with the new SoloResponse that
    /// SystemGroupOperation passes in.
    /// </summary>
    private void ClearSoloOnArrays(SoloResponse soloResponse)
    {
        ConcurrentDictionary<string, SystemGroupDTO> systemGroupsDictionary = GetSystemGroups();
        foreach (SystemGroupDTO systemGroup in systemGroupsDictionary.Values)
        {
            foreach (LoudSpeakerDTO loudSpeakerDTO in systemGroup.LoudSpeakerDTO)
            {
                loudSpeakerDTO.LoudSpeakerProperties.IsSolo = false;
                soloResponse.ArraySoloState.Add(loudSpeakerDTO.GeneratedLoudSpeakerId, false);
            }
        }
    }

    /// <summary>
    /// Sets solo to false on every group and adds a false entry per group with Add, under the same
    /// expectation of a new response as the array version.
    /// </summary>
    private void ClearSoloOnSystemGroups(SoloResponse soloResponse)
    {
        foreach (var systemGroup in GetSystemGroups())
        {
            systemGroup.Value.IsSolo = false;
            soloResponse.GroupSoloState.Add(systemGroup.Value.SystemGroupId, false);
        }
    }

    /// <summary>
    /// Collects the requested groups plus the parent group of each requested array, then removes
    /// duplicates. A null or empty array list adds nothing. For example, array A3 in group H with
    /// groups [G, H] gives [H, G, H], which becomes [H, G].
    /// </summary>
    private List<string> GetAffectedGroupIDs(List<string> systemGroupIds, List<string> systemGroupArrayIds)
    {
        List<string> affectedSystemGroupIDs = [];

        if (systemGroupArrayIds != null && systemGroupArrayIds.Count > 0)
        {
            foreach (string systemGroupArrayID in systemGroupArrayIds)
            {
                LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(systemGroupArrayID);
                affectedSystemGroupIDs.Add(loudSpeakerDTO.SystemGroupId);
            }
        }

        affectedSystemGroupIDs.AddRange(systemGroupIds);

        List<string> distinctAffectedSystemGroupIDs = affectedSystemGroupIDs.Distinct().ToList();
        return distinctAffectedSystemGroupIDs;
    }
}
