/*
 * Handles front-end requests about loudspeaker system groups, arrays and cabinets. Most public
 * methods deserialize a JSON body and pass the work to _arraySystemsService or a related service.
 * They then send the result to the front end through _solrozoManager under a
 * "prediction.geometry.*" key. Last, they fire a prediction event, usually SPL-changed or
 * acoustic-changed, which carries an undo/redo label and the array ids to recompute. Several
 * handlers run their body on the thread pool with Task.Run and log any exception. The only shared
 * mutable state is _addArrays, which the add/duplicate path fills and Notify empties.
 */
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionDTO.Property;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Ucf;
using PredictionMechanicalConfiguration;
using PredictionSystems;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Utilities;
using static Utilities.StatusCheck;
using VenueSynthesisService.Interfaces;
using Common;
using Common.MELDAVEL;

namespace PredictionAPIHandler.Handlers
{
    /// <summary>
    /// Receives geometry requests for system groups and arrays, and reacts to two prediction events
    /// wired up in the constructor.
    /// </summary>
    public class ArraySystemsHandler : IArraySystemsHandler
    {
        private readonly IArraySystemsService _arraySystemsService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly INewArrayLoaderHandler _newArrayLoaderHandler;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IProbesService _probesService;
        private readonly IAcoustic2DService _acoustic2DService;
        private readonly IAutoSplayService _autoSplayService;
        private readonly IAcousticOperationsHandler _acousticOperationsHandler;
        private readonly IAssetIdService _assetIdService;
        private readonly IMechanical _mechanical;
        private readonly IMechanicsService _mechanicsService;
        private readonly IMeldavelMappingService _meldavelMappingService;
        private readonly ILoudSpeakerGroupPropertiesService _loudSpeakerGroupPropertiesService;

        /// <summary>
        /// Pending add/duplicate requests, keyed by a new GUID string for each call.
        /// CallSplOnArrayAddOrDuplicate stores an entry and calls Notify with the same key right
        /// away, which removes it again. A lookup with an unknown or already used id therefore does
        /// nothing.
        /// </summary>
        private readonly ConcurrentDictionary<string, AddArrayRequest> _addArrays = new();

        /// <summary>
        /// All collaborators are injected. Subscribing the two private handlers here means
        /// UpdateSpl or ray highlighting runs whenever _predictionEvents raises those events, for
        /// as long as the subscriptions exist.
        /// </summary>
        public ArraySystemsHandler(IArraySystemsService arraySystemsService, ISolrozoManager solrozoManager,
            INewArrayLoaderHandler newArrayLoaderHandler, IProbesService probesService, IPredictionEvents predictionEvents, IAcoustic2DService acoustic2DService, IAutoSplayService autoSplayService, IAcousticOperationsHandler acousticOperationsHandler, IAssetIdService assetIdService, IMechanical mechanical, IMechanicsService mechanicsService, IMeldavelMappingService meldavelMappingService, ILoudSpeakerGroupPropertiesService loudSpeakerGroupPropertiesService)
        {
            _arraySystemsService = arraySystemsService;
            _solrozoManager = solrozoManager;
            _newArrayLoaderHandler = newArrayLoaderHandler;
            _probesService = probesService;
            _predictionEvents = predictionEvents;
            _acoustic2DService = acoustic2DService;
            _autoSplayService = autoSplayService;
            _acousticOperationsHandler = acousticOperationsHandler;
            _assetIdService = assetIdService;
            _mechanical = mechanical;
            _mechanicsService = mechanicsService;
            _meldavelMappingService = meldavelMappingService;
            _loudSpeakerGroupPropertiesService = loudSpeakerGroupPropertiesService;
            _predictionEvents.AcousticActiveModeChanged += OnAcousticActiveModeChange;
            _predictionEvents.HighlightRaysForCircuit += HighlightRaysOnCircuitChange;
        }
        /// <summary>
        /// A change of the active acoustic mode recomputes SPL for every array, with an empty undo
        /// label and IsClearSpl false, so existing results are redrawn rather than cleared.
        /// </summary>
        private void OnAcousticActiveModeChange(object sender, EventArgs e)
        {
            UpdateSpl(string.Empty, false);
        }

        /// <summary>
        /// The event args must be HighlightRaysEventArgs to supply the circuit name. The currently
        /// selected asset id may be either a system group or an array;
        /// HighlightRaysForSelectedCircuit resolves both.
        /// </summary>
        private void HighlightRaysOnCircuitChange(object sender, EventArgs e)
        {
            var args = e as HighlightRaysEventArgs;
            HighlightRaysForSelectedCircuit(_assetIdService.SelectedAssetId, args.CircuitName);
        }
        
        /// <summary>
        /// Adds a system group described by JSON. Each loudspeaker's RequestId is saved and then
        /// blanked before the transaction. This way the stored group carries empty request ids,
        /// while the clone sent to the front end gets the originals back by index. For example,
        /// loudspeakers with RequestIds "a" and "b" are stored with "" and "", and the clone's
        /// entries 0 and 1 receive "a" and "b".
        /// </summary>
        public void AddSystemGroupRequest(string systemGroupDetails, string action)
        {
            var systemGroupDTO = JsonConvert.DeserializeObject<SystemGroupDTO>(systemGroupDetails);
            var loudSpeakerGeneratedIds = new List<string>();
            foreach (var loudSpeakerDTO in systemGroupDTO.LoudSpeakerDTO)
            {
                // The zero-group-rotation position is seeded from the absolute top and bottom
                // coordinates before the group is stored.
                CopyAbsolutePositionsToZeroGroupRotationPositions(loudSpeakerDTO);
                loudSpeakerGeneratedIds.Add(loudSpeakerDTO.RequestId);
                loudSpeakerDTO.RequestId = string.Empty;
            }
            _arraySystemsService.AddSystemGroupTransaction(systemGroupDTO);

            // The restore loop pairs clone entry i with saved id i, so it relies on the clone
            // keeping the loudspeakers in the same order and count as the list that was walked
            // above.
            var clonedDto = (SystemGroupDTO)systemGroupDTO.Clone();
            for (int i = 0; i < clonedDto.LoudSpeakerDTO.Count; i++)
            {
                clonedDto.LoudSpeakerDTO[i].RequestId = loudSpeakerGeneratedIds[i];
            }

            // The add message goes out first; post-processing then resets solo state and requests
            // SPL for the new arrays.
            SendToFEAddSystGrp(clonedDto);
            PostProcessingAddSystGrp(action, clonedDto);
        }

        /// <summary>
        /// Copies the six top/bottom coordinates from the absolute position into the
        /// zero-group-rotation position, one to one; no other layout field changes. A null layout
        /// or position object makes this throw NullReferenceException.
        /// </summary>
        private static void CopyAbsolutePositionsToZeroGroupRotationPositions(LoudSpeakerDTO loudSpeakerDTO)
        {
            loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX = loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
            loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY = loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
            loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosZ = loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
            loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosX = loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
            loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY = loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
            loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosZ = loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
        }

        /// <summary>
        /// Duplicates the given groups in one transaction. All returned groups are sent in a single
        /// duplicatesystemgroup message. Post-processing then runs in duplicate mode, so the undo
        /// label is the action text alone, with no configuration suffix.
        /// </summary>
        public void DuplicateSystemGroupRequest(List<string> systemGroupIds,string action)
        {
            var systemGroups = _arraySystemsService.DuplicateSystemGroupTransaction(systemGroupIds);
            var systemGroupResponseDTO = new SystemGroupResponseDTO(systemGroups, "prediction.geometry.duplicatesystemgroup", "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
            PostProcessingDuplicateSystemGroup(action, systemGroups);
        }


        /// <summary>
        /// The undo label is built before the delete transaction, so the names come from the groups
        /// as they are before deletion.
        /// </summary>
        public void DeleteSystemGroupRequest(List<string> systemGroupIds)
        {
            var userAction = GetUserActionForDeleteSystemGroup(systemGroupIds);
            _arraySystemsService.DeleteSystemGroupTransaction(systemGroupIds);
            // After deletion, the PDF export button follows group visibility and SPL is redrawn
            // for every remaining array, with clearing.
            PostProcessingDeleteSystGrp(userAction);
        }

        /// <summary>
        /// MoveSystemGroup returns whether the new index was accepted. When it was, the undo label
        /// shows the position 1-based: NewPosition 0 gives "Move Main to position 1" for a group
        /// named Main. When it was not, the current order is resent so the front end gets the order
        /// the service still holds.
        /// </summary>
        public void MoveSystemGroupRequest(string moveSystemGroupDetail)
        {
            var moveSystemGroupDTO = JsonConvert.DeserializeObject<MoveSystemGroupDTO>(moveSystemGroupDetail);
            var validIndex = _arraySystemsService.MoveSystemGroup(moveSystemGroupDTO.SystemGroupId, moveSystemGroupDTO.NewPosition);
            if (validIndex)
            {
                var systemGroupName = _arraySystemsService.GetSystemGroupNameFromId(moveSystemGroupDTO.SystemGroupId);
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs($"Move {systemGroupName} to position {moveSystemGroupDTO.NewPosition+1}"));
            }
            else
                SendSystemGroupsOrder();
        }

        /// <summary>
        /// Sends the ordered list of system group ids, as returned by the service, under the
        /// systemgrouporder key.
        /// </summary>
        private void SendSystemGroupsOrder()
        {
            var systemGroupsIdLinked = _arraySystemsService.GetSystemGroupsIdLinkedList();
            var systemGroupOrderDTO = new SystemGroupOrderDTO(systemGroupsIdLinked, "prediction.geometry.systemgrouporder", "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(systemGroupOrderDTO);
        }

        /// <summary>
        /// Answers a dropped-array info query with a droppedarrayinfo message. The branch is chosen
        /// by comparing the request's Configuration string with the description text of
        /// Configuration.DistributedSubwooferArray.
        /// </summary>
        public void GetArray3DInfoRequest(Array3DInfoRequestModel array3DInfoRequestModel)
        {
            // MELDAVEL arrays need the number of positions as well as cabinets, so they use a separate
            // lookup and return early.
            if (array3DInfoRequestModel.Configuration.Equals(EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray)))
            {
                var dataMeldavel = _arraySystemsService.GetMeldavelArray3DInfoTransaction(array3DInfoRequestModel.LoudSpeakerSystemId,
                    array3DInfoRequestModel.NoOfPositions, array3DInfoRequestModel.NoOfCabinets);
                SendToFEGetArray3DInfo(dataMeldavel);
                return;

            }
            // Every other configuration is looked up by cabinet count and configuration string;
            // NoOfPositions is not used on this path.
            var data = _arraySystemsService.GetArray3DInfoTransaction(array3DInfoRequestModel.LoudSpeakerSystemId,
                array3DInfoRequestModel.NoOfCabinets, array3DInfoRequestModel.Configuration);
            SendToFEGetArray3DInfo(data);
        }

        /// <summary>
        /// Renames one system group, then records the acoustic change under the label "Updated
        /// System Group Name: " followed by the new name.
        /// </summary>
        public void RenameSystemGroupRequest(string systemId, string name)
        {
            _arraySystemsService.RenameSystemGroupTransaction(systemId, name);
            PostProcessingRenameSystGrp(name);
        }

        /// <summary>
        /// Renames groups and arrays in bulk on the thread pool. A null or empty deserialized list
        /// does nothing at all: no message and no event. On success, the caller's action text
        /// becomes the undo label. On failure, the current names of every requested id are sent
        /// back.
        /// </summary>
        public async void RenameSystemGroupsAndArraysRequest(string body, string action)
        {
            await Task.Run(() =>
            {
                try
                {
                    var renameSystemGroupsRequest = JsonConvert.DeserializeObject<IEnumerable<RenameRequestModel>>(body);
                    if (renameSystemGroupsRequest != null && renameSystemGroupsRequest.Any())
                    {
                        var renameResult = _arraySystemsService.RenameSystemGroupsAndArraysTransaction(renameSystemGroupsRequest);
                        if (renameResult)
                        {
                            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(action));
                        }
                        else
                        {
                            SendRenameFailToFE(renameSystemGroupsRequest.Select(t => t.Id));
                        }
                    }
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Looks up the names the service now holds for the given ids and sends them with FAILURE
        /// status under the failedrenamesystemgroupsandarrays key.
        /// </summary>
        private void SendRenameFailToFE(IEnumerable<string> ids)
        {
            var response = _arraySystemsService.GetNameForSystemGroupsAndArrays(ids);
            var renameResponseDTO = new RenameResponseDTO(response, "prediction.geometry.failedrenamesystemgroupsandarrays", "FAILURE",
                string.Empty);
            _solrozoManager.SendMessageAsync(renameResponseDTO);
        }

        /// <summary>
        /// Fetches the series list from the service and passes it straight to the front end.
        /// </summary>
        public void GetSeriesRequest()
        {
            var arraySeriesResponseDTO = _arraySystemsService.GetSeriesTransaction();
            SendToFESeries(arraySeriesResponseDTO);
        }

        /// <summary>
        /// Mute or hide operation on groups or arrays, run on the thread pool. The transaction also
        /// returns a solo response and cabinet responses through out parameters; these are sent
        /// before the SPL request is fired.
        /// </summary>
        public async void SystemGroupOperationRequest(string content, string action)
        {
            await Task.Run(() =>
            {
                try
                {
                    var systemGroupOperationsRequestDTO = JsonConvert.DeserializeObject<SystemGroupOperationRequestDTO>(content);
                    // The undo label is computed before the transaction, so the name lookups see
                    // the groups and arrays before the operation.
                    var updateUserActionName = GetUpdatedUserAction(systemGroupOperationsRequestDTO);
                    var systemGroupOperationsResponse = _arraySystemsService.SystemGroupOperationTransaction(systemGroupOperationsRequestDTO, out var soloResponse, out var cabinetOperationsResponses);
                    SendToFESysGrpOpResponse(systemGroupOperationsRequestDTO.OperationType, soloResponse, systemGroupOperationsResponse, cabinetOperationsResponses);
                    PostProcessingSysGrpOp(systemGroupOperationsRequestDTO, updateUserActionName, systemGroupOperationsResponse);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Cabinet-level mute or solo, run on the thread pool. The front-end messages are sent
        /// first, then SPL is requested for the affected loudspeakers.
        /// </summary>
        public async void CabinetsOperationRequest(string content, string action)
        {
            await Task.Run(() =>
            {
                try
                {
                    var cabinetOperationRequestDto = JsonConvert.DeserializeObject<CabinetOperationsRequestDto>(content);
                    var cabinetOperationsResponse =
                        _arraySystemsService.CabinetsOperationTransaction(cabinetOperationRequestDto, out var soloResponse);
                    SendToFECabinetOperationResponse(cabinetOperationRequestDto.OperationType,
                        cabinetOperationsResponse, soloResponse);
                    PostProcessingCabinetOperation(cabinetOperationRequestDto, cabinetOperationsResponse, soloResponse);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// A null response list marks both outgoing messages as FAILURE. Mute and Solo pick their
        /// own key; any other operation type leaves the key empty. The solo-state message is sent
        /// for every operation type, with the same status.
        /// </summary>
        private void SendToFECabinetOperationResponse(CabinetOperationType cabinetOperationType, List<CabinetOperationsResponse> cabinetOperationsResponse, SoloResponse soloResponse)
        {
            var feKey = string.Empty;
            var response = "SUCCESS";

            if (cabinetOperationsResponse == null)
            {
                response = "FAILURE";
            }

            if (cabinetOperationType == CabinetOperationType.Mute)
            {
                feKey = "prediction.geometry.cabinetmute";
            }

            else if (cabinetOperationType == CabinetOperationType.Solo)
            {
                feKey = "prediction.geometry.cabinetsolo";
            }

            var cabinetOperationResponse = new CabinetOperationResponseDto(cabinetOperationsResponse, feKey, response, string.Empty);
            _solrozoManager.SendMessageAsync(cabinetOperationResponse);

            var soloResponseDto = new SoloResponseDTO(soloResponse,
                "prediction.geometry.soloanarray", response, string.Empty);
            _solrozoManager.SendMessageAsync(soloResponseDto);
        }

        /// <summary>
        /// The transaction returns the display text through its out parameter. The label joins it
        /// with the direction: IsCollapsed true and out text "Array 1" gives "Collapse Array 1".
        /// </summary>
        public async void ArrayCollapseExpandRequest(string content, string action)
        {
            await Task.Run(() =>
            {
                try
                {
                    var arrayCollapseExpandRequest = JsonConvert.DeserializeObject<ArrayCollapseExpandRequestDto>(content);
                    _arraySystemsService.ArrayCollapseExpandTransaction(arrayCollapseExpandRequest,out var arrayCollapseExpandOutParam);
                    string message = arrayCollapseExpandRequest.IsCollapsed ? "Collapse" : "Expand";
                    _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(message+" "+ arrayCollapseExpandOutParam));
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Fires the acoustic-changed event only when the transaction returns true. Exactly one id
        /// uses that group's name; any other count, including zero, uses "Multiple Groups". Value
        /// true means Collapse.
        /// </summary>
        public async void SystemGroupCollapseExpandRequest(string content, string action)
        {
            await Task.Run(() =>
            {
                try
                {
                    var systemGroupCollapseExpandRequest = JsonConvert.DeserializeObject<SystemGroupCollapseExpandRequestDTO>(content);
                    var result = _arraySystemsService.SystemGroupCollapseExpandTransaction(systemGroupCollapseExpandRequest);
                    if (result)
                    {
                        var actionString = string.Empty;
                        if (systemGroupCollapseExpandRequest.SystemGroupIDs.Count() == 1)
                        {
                            actionString =  _arraySystemsService.GetSystemGroupNameFromId(systemGroupCollapseExpandRequest.SystemGroupIDs.First());
                        }
                        else
                        {
                            actionString = "Multiple Groups";
                        }
                        string message = systemGroupCollapseExpandRequest.Value ? "Collapse" : "Expand";
                        _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(message + " " + actionString));
                    }
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Solos one array. The label is "Solo " plus the array name whatever the requested state.
        /// When the transaction returns a null solo response, FAILURE is sent and
        /// PostProcessingSolo fires no SPL request.
        /// </summary>
        public async void SoloArrayRequest(string systemGroupArrayId, bool state, string action)
        {
            await Task.Run(() =>
            {
                try
                {
                    var soloResponse = _arraySystemsService.SoloArrayTransaction(systemGroupArrayId, state, out var soloCabinetOperationResponses);
                    SendToFESolo(soloResponse, soloCabinetOperationResponses);
                    var updatedUserActionName = "Solo " + _arraySystemsService.GetArrayNameFromId(systemGroupArrayId);
                    PostProcessingSolo(updatedUserActionName, soloResponse);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Same flow as SoloArrayRequest at group level. It uses the sologroup key, and the cabinet
        /// message is sent only when the cabinet list is not null.
        /// </summary>
        public async void SoloGroupRequest(string systemGroupId, bool state, string action)
        {
            await Task.Run(() =>
            {
                try
                {
                    var soloResponse = _arraySystemsService.SoloGroupTransaction(systemGroupId, state, out var soloCabinetOperationResponses);
                    SendToFESoloGrp(soloResponse, soloCabinetOperationResponses);
                    var updatedUserActionName = "Solo " + _arraySystemsService.GetSystemGroupNameFromId(systemGroupId);
                    PostProcessingSolo(updatedUserActionName, soloResponse);
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }
        /// <summary>
        /// Like the other async handlers, exceptions are caught inside because they could not
        /// reach the caller otherwise.
        /// </summary>
        public async void SetRaysRequest(string body)
        {
            // The acoustic-changed event is fired even when the transaction returns null and
            // FAILURE has been sent.
            await Task.Run(() =>
            {
                try
                {
                    var showRaysRequestDTO = JsonConvert.DeserializeObject<AcousticHideShowRequestDTO>(body);
                    var showRaysResponse = _arraySystemsService.SetRaysTransaction(showRaysRequestDTO);
                    SendToFEHideShowResponse(showRaysResponse);
                    _predictionEvents.FireAcousticChangedEvent(this,
                        new UserActionEventArgs(GetUserActionForSetRays(showRaysRequestDTO)));
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Rules are checked in order. Both id lists empty gives "All Rays". Exactly one array id
        /// names that array, even if group ids are present. Otherwise, exactly one group id names
        /// that group. Anything else gives "Multiple". For example, one group plus one array gives
        /// "&lt;array&gt; Show Rays", and two arrays with no group give "Show Rays Multiple".
        /// </summary>
        private string GetUserActionForSetRays(AcousticHideShowRequestDTO showRaysRequestDTO)
        {
            var userActionForShowRays = string.Empty;
            var showRaysString = showRaysRequestDTO.State ? "Show" : "Hide";
            if (showRaysRequestDTO.SystemGroupIDs.Count == 0 && showRaysRequestDTO.SystemGroupArrayIDs.Count == 0)
            {
                userActionForShowRays = showRaysString + " All Rays";
            }
            else if (showRaysRequestDTO.SystemGroupArrayIDs.Count == 1)
            {
                userActionForShowRays = _arraySystemsService.GetArrayNameFromId(showRaysRequestDTO.SystemGroupArrayIDs[0]) + " " + showRaysString + " Rays";
            }
            else if (showRaysRequestDTO.SystemGroupIDs.Count == 1)
            {
                userActionForShowRays = _arraySystemsService.GetSystemGroupNameFromId(showRaysRequestDTO.SystemGroupIDs[0]) + " " + showRaysString + " Rays";
            }
            else
            {
                userActionForShowRays = showRaysString + " Rays Multiple";
            }
            return userActionForShowRays;
        }

        /// <summary>
        /// Renames one array and records "Updated Array Name: " plus the new name as the acoustic
        /// change.
        /// </summary>
        public void RenameSystemGroupArrayRequest(string systemGroupArrayId, string name)
        {
            _arraySystemsService.RenameSystemGroupArrayTransaction(systemGroupArrayId, name);
            PostProcessingRenameSysGrp(name);
        }

        /// <summary>
        /// Applies moves or rotations to arrays. The transaction returns the changed groups and,
        /// through its out parameter, the redraw level that PostProcessingTransform uses. The
        /// transformed groups are sent before any MELDAVEL reset and before the SPL request.
        /// </summary>
        public void TransformArraysRequest(string arraysData, string actionName, bool isVAngle)
        {
            var arrays = JsonConvert.DeserializeObject<List<TransformArraysDto>>(arraysData);
            var systemsGroups = _arraySystemsService.TransformArraysTransaction(arrays, actionName, isVAngle, out var acoustic2DData);
            SendToFETransform(systemsGroups);
            var loudSpeakerGeneratedIds = new List<string>();

            // Ids from all returned groups are gathered before the MELDAVEL reset loop so the later SPL
            // request covers every transformed array.
            foreach (var systemGroupDTO in systemsGroups)
            {
                loudSpeakerGeneratedIds.AddRange(systemGroupDTO.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId));
            }
            foreach (var systemGroupDTO in systemsGroups)
            {
                // && binds tighter than ||, so any action starting with "Rotate" resets gain and
                // delay. An action starting with "Move" resets them only when the group's method
                // is not auto. For example, "Move A" on an auto group skips the reset, while
                // "Rotate A" on the same group does not.
                if (_arraySystemsService.IsMeldavel(systemGroupDTO.SystemGroupId))
                {
                    if (actionName.StartsWith("Rotate") || actionName.StartsWith("Move") && !_arraySystemsService.IsMethodAuto(systemGroupDTO.SystemGroupId))
                    {
                        // Resets delay through the mapping service and sets cabinet gain to 0.0
                        // for every unit of every array that the mapping service returns for the
                        // group.
                        ResetGainAndDelayUsingGroupId(systemGroupDTO.SystemGroupId);
                    }
                }
            }

            PostProcessingTransform(loudSpeakerGeneratedIds, acoustic2DData, actionName);
        }
        /// <summary>
        /// Re-spaces arrays. assetId may list several ids separated by commas; the properties
        /// refresh is sent only when exactly one id is given. The returned pair carries the group
        /// id as Key and the text used in the undo label as Value, for example "Spacing updated
        /// &lt;Value&gt;".
        /// </summary>
        public void UpdateArrayPositions(string arraysData, double spacing, string assetId)
        {
            var arrays = JsonConvert.DeserializeObject<List<TransformArraysDto>>(arraysData);
            var systemGroup = _arraySystemsService.UpdateArrayPositionsTransaction(arrays, spacing);
            var assetIds = assetId.Split(",").ToList();
            // Only the first array is checked for MELDAVEL, so the request is expected to hold at least
            // one array; an empty list throws here.
            var lspId = arrays[0].GeneratedLoudSpeakerId;
            if (_arraySystemsService.IsMeldavel(lspId))
            {
                ResetGainAndDelayUsingLoudspeakerId(lspId);
            }

            if (assetIds.Count == 1)
            {
                SendUpdatedPropertiesToFE(assetIds);
            }
            // Viewpoints for the group are pushed for every group here; only MELDAVEL groups
            // additionally get a full systemgroupchanged message.
            _acousticOperationsHandler.SendSignalRForMELDAVELViewPoints(systemGroup.Key);
            if (_arraySystemsService.IsMeldavel(systemGroup.Key))
            {
                var sgClone = _arraySystemsService.GetSystemGroupClone(systemGroup.Key);
                var systemGroupResponseDTO = new SystemGroupResponseDTO(new List<SystemGroupDTO> { sgClone },
                    "prediction.geometry.systemgroupchanged", "SUCCESS",
                    string.Empty);
                _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
            }
            var userAction = $"Spacing updated {systemGroup.Value}";
            // DrawAll is passed, so PostProcessingTransform removes the probes on these arrays
            // before requesting SPL.
            PostProcessingTransform(arrays.Select(x => x.GeneratedLoudSpeakerId).ToList(), 
            Acoustic2DData.DrawAll, userAction);
        }

        /// <summary>
        /// Deletes arrays. The label is built before the transaction so the names come from the
        /// arrays before deletion. Post-processing records only an acoustic change and requests no
        /// SPL.
        /// </summary>
        public void DeleteSystemGroupArrayRequest(List<string> systemGroupArrayIds)
        {
            var userAction = GetUserActionForDeleteSystemGroupArray(systemGroupArrayIds);
            _arraySystemsService.DeleteSystemGroupArraysTransaction(systemGroupArrayIds);
            PostProcessingDeleteSysGrpArray(userAction);   
        }

        /// <summary>
        /// Does nothing when there are no arrays. Otherwise, it loads the arrays' data through the
        /// loader, sends their boundary planes, and then sends the system-group limit indication
        /// for the same ids.
        /// </summary>
        public void GetAcousticData()
        {
           var arrayIds = _arraySystemsService.GetAllSystemGroupArrayIds();
           if (arrayIds.Count > 0)
           {
               var arraysDTO = _newArrayLoaderHandler.GetArraysDataFromLocal(arrayIds);
               SendBoundaryPlanes(arraysDTO);
               _newArrayLoaderHandler.SendSystemGroupLimitIndication(arrayIds, "SUCCESS",
                   string.Empty);
           }
        }

        /// <summary>
        /// Takes an array id, resolves its system group, and then resets delay and zeroes gain
        /// across all arrays the mapping service returns for that group.
        /// </summary>
        private void ResetGainAndDelayUsingLoudspeakerId(string firstArrayId)
        {
            var sgId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(firstArrayId);
            var arrayIds = _meldavelMappingService.ResetDelayAndGetAllArrayIds(sgId);
            _arraySystemsService.UpdateCabinetGainForAllUnitsTransaction(arrayIds, 0.0);
        }

        /// <summary>
        /// Same reset as ResetGainAndDelayUsingLoudspeakerId, but starting from a group id that is
        /// already known.
        /// </summary>
        private void ResetGainAndDelayUsingGroupId(string systemGroupId)
        {
            var arrayIds = _meldavelMappingService.ResetDelayAndGetAllArrayIds(systemGroupId);
            _arraySystemsService.UpdateCabinetGainForAllUnitsTransaction(arrayIds, 0.0);
        }

        /// <summary>
        /// Wraps one group in a list and sends it under the addsystemgroup key; both the add and
        /// mirror paths use it.
        /// </summary>
        private void SendToFEAddSystGrp(SystemGroupDTO systemGroup)
        {
            var systemGroupResponseDTO = new SystemGroupResponseDTO(new List<SystemGroupDTO>() { systemGroup},
                "prediction.geometry.addsystemgroup", "SUCCESS",
                string.Empty);
            _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
        }

        /// <summary>
        /// Enables the PDF export button, clears group/array solo into a fresh SoloResponse and
        /// clears any cabinet solo. It then runs the service's add post-processing, sends the solo
        /// state and requests SPL. A null cabinet reset result becomes a null list, which
        /// SendToFESoloGrp skips.
        /// </summary>
        private void PostProcessingAddSystGrp(string action, SystemGroupDTO systemGroupDto,
            bool isDuplicate=false)
        {
            _solrozoManager.SendExportPdfButtonStateToFE(true);
            var soloResponse = new SoloResponse();
            _arraySystemsService.ResetSoloOnSystemGroupOrArray(soloResponse);
            var resetCabinetSoloResponse = _arraySystemsService.ResetCabinetSolo();
            var cabinetOperationResponse = resetCabinetSoloResponse == null ? null : new List<CabinetOperationsResponse>() { resetCabinetSoloResponse };
            _arraySystemsService.PostProcessingAddSystemsGrpTransaction(systemGroupDto);
            SendToFESoloGrp(soloResponse, cabinetOperationResponse);
            CallSplOnArrayAddOrDuplicate(action, new List<SystemGroupDTO>() {systemGroupDto}, isDuplicate);
        }

        /// <summary>
        /// List form of PostProcessingAddSystGrp for duplicated groups; isDuplicate is always true
        /// here.
        /// </summary>
        private void PostProcessingDuplicateSystemGroup(string action, List<SystemGroupDTO> systemGroupDtos)
        {
            _solrozoManager.SendExportPdfButtonStateToFE(true);
            var soloResponse = new SoloResponse();
            _arraySystemsService.ResetSoloOnSystemGroupOrArray(soloResponse);
            var resetCabinetSoloResponse = _arraySystemsService.ResetCabinetSolo();
            var cabinetOperationResponse =  resetCabinetSoloResponse == null ? null : new List<CabinetOperationsResponse>() { resetCabinetSoloResponse };
            _arraySystemsService.PostProcessingAddSystemsGrpTransaction(systemGroupDtos);
            SendToFESoloGrp(soloResponse, cabinetOperationResponse);
            CallSplOnArrayAddOrDuplicate(action, systemGroupDtos, true);

        }

        /// <summary>
        /// Requests SPL with Aiming redraw for the given loudspeakers, labelled "Auto Splay : "
        /// plus the loudspeaker name.
        /// </summary>
        private void CallSpl( List<string> loudspeakerIds, string loudspeakerName)
        {

            _predictionEvents.FireSPLChangedEvent(
                this, new SPLEventArgs()
                {
                    Acoustic2DData = Acoustic2DData.Aiming,
                    SystemGroupArrayIds = loudspeakerIds,
                    UndoRedoActionName = $"Auto Splay : {loudspeakerName}",
                    UpdateLocalDto = true
                });
        }

        /// <summary>
        /// Collects the loudspeaker ids of every group and registers them under a new request id.
        /// Notify is called at once, so NotifyLoadArrayComplete runs before the SPL request is
        /// fired. The label uses the first group's configuration, so an empty group list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void CallSplOnArrayAddOrDuplicate(string action, List<SystemGroupDTO> systemGroupDtos, bool isDuplicate)
        {
            var loudSpeakerIds = new List<string>();
            foreach (var systemGroupDto in systemGroupDtos) // don't remove, duplicate calls multiple SystemGroups.
            {
                loudSpeakerIds.AddRange(systemGroupDto.LoudSpeakerDTO.Select(x =>
                    x.GeneratedLoudSpeakerId).ToList());
            }
            
            // A new GUID for each call keeps concurrent add or duplicate calls from sharing a
            // dictionary key.
            var requestId = Guid.NewGuid().ToString();
            _addArrays[requestId] = new AddArrayRequest
            {
                SystemGroupArrayIds = loudSpeakerIds
            };
            Notify(requestId);
            _predictionEvents.FireSPLChangedEvent(
                this, new SPLEventArgs()
                {
                    SystemGroupArrayIds = loudSpeakerIds,
                    UpdateLocalDto = true,
                    UndoRedoActionName = GetUserActionForAddSystemGroup(action, systemGroupDtos[0].Configuration, isDuplicate),
                    IsArrayAddOrDuplicate=true
                });
        }

        /// <summary>
        /// A plain add joins action and configuration, such as "Add" plus the configuration text.
        /// Duplicates and mirrors return the action unchanged.
        /// </summary>
        private string GetUserActionForAddSystemGroup(string action, string configuration, bool isDuplicate)
        {
            if (!isDuplicate)
            {
                return $"{action} {configuration}";
            }
            return action;
            
        }

        /// <summary>
        /// Post-processing after group deletion; IsClearSpl true clears SPL results before all
        /// remaining arrays are redrawn.
        /// </summary>
        private void PostProcessingDeleteSystGrp(string userAction)
        {
            SendExportPdfButtonState();
            UpdateSpl(userAction, true);
        }

        /// <summary>
        /// The PDF export button is enabled exactly when at least one system group is visible.
        /// </summary>
        private void SendExportPdfButtonState()
        {
            _solrozoManager.SendExportPdfButtonStateToFE(_arraySystemsService.IsAnySystemGroupVisible());
        }

        /// <summary>
        /// Builds "Delete" followed by each group name, separated by spaces: "Delete A B" for two
        /// groups, and just "Delete" for an empty list.
        /// </summary>
        private string GetUserActionForDeleteSystemGroup(List<string> systemGroupIds)
        {
            var stringBuilder = new StringBuilder("Delete");
            foreach (var systemGroupId in systemGroupIds)
            {
                stringBuilder.Append(' ');
                stringBuilder.Append(_arraySystemsService.GetSystemGroupNameFromId(systemGroupId));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Sends array info under the droppedarrayinfo key, always with SUCCESS status.
        /// </summary>
        private void SendToFEGetArray3DInfo(ArrayDataInfo arrayData)
        {
            var array3DInfoResponseDTO = new Array3DInfoResponseDTO(arrayData, "prediction.geometry.droppedarrayinfo", "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(array3DInfoResponseDTO);
        }

        private void PostProcessingRenameSystGrp(string name)
        {
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Updated System Group Name: "+name));
        }

        private void SendToFESeries(ArraySeriesResponseDTO arraySeriesResponseDTO)
        {
            _solrozoManager.SendMessageAsync(arraySeriesResponseDTO);
        }

        /// <summary>
        /// Auto-splays one array against its audience planes. The result stays Failure unless 2D
        /// planes exist for the array and Planes2D is not null. Planes with IsAudience equal to 0
        /// are excluded; if none remain, the service is not called. The ids of every array in the
        /// same group are passed so the service and the SPL request cover the whole group.
        /// </summary>
        public void AutoSplay(string systemGroupArrayId, float overshootAngle)
        {
            var sameGroupLoudSpeakerIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
            var result = Status.Failure;
            
            if (_acoustic2DService.ArrayIdPlanes2dCollection.TryGetValue(systemGroupArrayId, out var acoustic2D2PlanesOfArray) && acoustic2D2PlanesOfArray.Planes2D != null)
            {
                var autoSplayMarker = _autoSplayService.GetAutoSplayMarker(systemGroupArrayId);
                // Where is deferred, so the filter runs when Any() checks it and again when the
                // service enumerates it.
                IEnumerable<Acoustic2DPlaneFromAce> surfacePlanes = acoustic2D2PlanesOfArray.Planes2D.Where(x => x.IsAudience != 0);

                var arrayGuid = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
                var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
                var mechanicalGuId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
                ArrayFrameOptionsDTO arrayFrameOptionsData = _mechanicsService.GetArrayFrameOptions(mechanicalGuId);
                // Mechanical inputs are built from the array, configuration, array guid,
                // mechanical id and frame options; every boolean option is passed as false.
                var calculationParameters = _mechanical.GetArrayInputs(systemGroupArrayId,
                    configuration, arrayGuid, mechanicalGuId, false, false, arrayFrameOptionsData, false,
                    false);
                
                result = surfacePlanes.Any()
                    ? _arraySystemsService.AutoSplay(
                        surfacePlanes,
                        systemGroupArrayId,
                        autoSplayMarker,
                        calculationParameters,
                        arrayGuid,
                        configuration,
                        mechanicalGuId, sameGroupLoudSpeakerIds,
                        overshootAngle
)
                    : Status.Failure;
            }

            PostProcessingAutoSplay(sameGroupLoudSpeakerIds, result, systemGroupArrayId);
        }

        /// <summary>
        /// On success, it reloads data for all loudspeakers of the group and sends the new angles
        /// under cabinetanglechanged. It then requests an Aiming SPL recalculation and raises the
        /// angles-changed event for the array. The target array must be among the returned
        /// loudspeakers, because its name is read from the Find result without a null check. On
        /// failure, a single autosplay FAILURE message is sent.
        /// </summary>
        private void PostProcessingAutoSplay(List<string> loudspeakerIds, Status status,
            string systemGroupArrayId)
        {
            if (status == Status.Success)
            {
                var loudSpeakersDTO = _arraySystemsService.GetArraysData(loudspeakerIds);
                var lspDTO = loudSpeakersDTO.LoudSpeakerDTO.Find(x => x.GeneratedLoudSpeakerId.Equals(systemGroupArrayId));

                var systemGroupResponseDTO = new SystemGroupArrayResponseDTO(loudSpeakersDTO,
                    "prediction.geometry.cabinetanglechanged", "SUCCESS",
                    string.Empty);
                _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
                CallSpl(loudspeakerIds, lspDTO.SystemGroupLoudSpeakerName);
                SendUpdatedAnglesForPropertiesRefresh(systemGroupArrayId);
            }
            else
            {
                var responseDto = new FEResponseDTO("prediction.geometry.autosplay", "FAILURE", string.Empty);
                _solrozoManager.SendMessageAsync(responseDto);
            }
        }

        /// <summary>
        /// Raises the auto-splay angles event for this single array id so its properties can be
        /// refreshed.
        /// </summary>
        private void SendUpdatedAnglesForPropertiesRefresh(string systemGroupArrayId)
        {
            _predictionEvents.FireAutoSplayAnglesChangedEvent(this, new PropertiesEventArgs() { AssetIds = new List<string>() { systemGroupArrayId } });
        }
        
        /// <summary>
        /// Raises the properties-changed event for the given asset ids.
        /// </summary>
        private void SendUpdatedPropertiesToFE(List<string> assetIds)
        {
            _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs() { AssetIds = assetIds });
        }

        /// <summary>
        /// Requests SPL for every array currently known, with DrawAll redraw; isClearSpl chooses
        /// whether existing results are cleared first.
        /// </summary>
        private void UpdateSpl(string actionName, bool isClearSpl)
        {
            var arrayIds =_arraySystemsService.GetAllSystemGroupArrayIds();
            var splArgs = new SPLEventArgs()
            {
                SystemGroupArrayIds = arrayIds,
                Acoustic2DData = Acoustic2DData.DrawAll,
                UndoRedoActionName = actionName,
                IsClearSpl = isClearSpl,
            };
            _predictionEvents.FireSPLChangedEvent(this, splArgs);
        }

        /// <summary>
        /// Computes boundary planes from the loaded arrays' data and sends them under the
        /// boundaryplane key.
        /// </summary>
        private void SendBoundaryPlanes(NewAceArraysDto arraysDTO)
        {
            var boundaryPlanes = _arraySystemsService.GetBoundaryPlanes(arraysDTO);
            var boundaryPlaneResponseDTO = new BoundaryPlanesResponseDTO(boundaryPlanes,
                "prediction.geometry.boundaryplane", "SUCCESS",
                string.Empty);
            _solrozoManager.SendMessageAsync(boundaryPlaneResponseDTO);
        }

        /// <summary>
        /// Does nothing when the operation failed (null response). Only showing groups again,
        /// meaning Hide with State false, triggers a full redraw; all other cases use NoRedraw.
        /// Only Hide operations update the PDF export button. UpdateLocalDto is set only for Mute.
        /// The SPL request covers the arrays whose state the response reports.
        /// </summary>
        private void PostProcessingSysGrpOp(SystemGroupOperationRequestDTO systemGroupOperationsRequestDTO,
            string updateUserActionName, SystemGroupOperationResponse systemGroupOperationsResponse)
        {
            if (systemGroupOperationsResponse != null)
            {
                var acoustic2DData = Acoustic2DData.NoRedraw;
                if (systemGroupOperationsRequestDTO.OperationType == SystemGroupOperationType.Hide)
                {
                    if (!systemGroupOperationsRequestDTO.State)
                    {
                        acoustic2DData = Acoustic2DData.DrawAll;
                    }
                    _solrozoManager.SendExportPdfButtonStateToFE(_arraySystemsService.IsAnySystemGroupVisible());
                }

                var updateLocalDto = systemGroupOperationsRequestDTO.OperationType ==
                                     SystemGroupOperationType.Mute;
                var splArgs = new SPLEventArgs()
                {
                    Acoustic2DData = acoustic2DData,
                    UndoRedoActionName = updateUserActionName,
                    SystemGroupArrayIds = systemGroupOperationsResponse.ArraysState.Keys.ToList(),
                    UpdateLocalDto = updateLocalDto
                };
                _predictionEvents.FireSPLChangedEvent(this, splArgs);
            }
        }

        /// <summary>
        /// A null operation response marks all messages FAILURE. Mute also sends cabinet state
        /// changes when there are any. Hide uses its own key; other types get an empty key. The
        /// solo-state message is sent for every operation type.
        /// </summary>
        private void SendToFESysGrpOpResponse(SystemGroupOperationType operationType, SoloResponse soloResponse,
            SystemGroupOperationResponse systemGroupOperationsResponse, List<CabinetOperationsResponse> cabinetOperationsResponses)
        {
            string feKey = string.Empty;
            var response = "SUCCESS";
            if (systemGroupOperationsResponse == null)
            {
                response = "FAILURE";
            }
            if (operationType == SystemGroupOperationType.Mute)
            {
                feKey = "prediction.geometry.systemgroupmute";

                if (cabinetOperationsResponses != null && cabinetOperationsResponses.Count > 0)
                {
                    var cabinetOperationResponse = new CabinetOperationResponseDto(cabinetOperationsResponses, "prediction.geometry.cabinetsmutesolostatechange", response, string.Empty);
                    _solrozoManager.SendMessageAsync(cabinetOperationResponse);
                }
            }

            else if (operationType == SystemGroupOperationType.Hide)
            {
                feKey = "prediction.geometry.systemgrouphide";
            }

            var systemGroupOperationsResponseDto = new SystemGroupOperationsResponseDTO(systemGroupOperationsResponse,
                feKey, response, string.Empty);
            _solrozoManager.SendMessageAsync(systemGroupOperationsResponseDto);

            var soloResponseDto = new SoloResponseDTO(soloResponse,
                "prediction.geometry.soloanarray", response, string.Empty);
            _solrozoManager.SendMessageAsync(soloResponseDto);
        }

        /// <summary>
        /// Mute gives "Mute" or "Unmute"; every other operation type gives "Hide" or "Show". Only
        /// the first id is named: the first group if any, else the first array, else "All Arrays".
        /// For example, Mute with State false, no groups and one array named Left gives "Unmute
        /// Left".
        /// </summary>
        private string GetUpdatedUserAction(SystemGroupOperationRequestDTO systemGroupOperationsRequestDTO)
        {
            var text = string.Empty;
            if (systemGroupOperationsRequestDTO.OperationType == SystemGroupOperationType.Mute) 
            {
                text = systemGroupOperationsRequestDTO.State ? "Mute" : "Unmute";
            }
            else
            {
                text = systemGroupOperationsRequestDTO.State ? "Hide" : "Show";
            }

            var id = systemGroupOperationsRequestDTO.SystemGroupIDs.Count > 0 ? _arraySystemsService.GetSystemGroupNameFromId(systemGroupOperationsRequestDTO.SystemGroupIDs[0]) : GetId(systemGroupOperationsRequestDTO);
            return text + " " + id;
        }

        /// <summary>
        /// Falls back to the first array's name, or to "All Arrays" when the array id list is empty
        /// as well.
        /// </summary>
        private string GetId(SystemGroupOperationRequestDTO systemGroupOperationsRequestDTO)
        {
            return systemGroupOperationsRequestDTO.SystemGroupArrayIDs.Count > 0 ? _arraySystemsService.GetArrayNameFromId(systemGroupOperationsRequestDTO.SystemGroupArrayIDs[0]) : "All Arrays";
        }

        /// <summary>
        /// A null solo response fires nothing. Otherwise, SPL is requested without redraw for every
        /// array in ArrayMuteState, and the local data is updated.
        /// </summary>
        private void PostProcessingSolo(string userActionName, SoloResponse soloResponse)
        {
            if (soloResponse != null)
            {
                var splArgs = new SPLEventArgs()
                {
                    Acoustic2DData = Acoustic2DData.NoRedraw,
                    UndoRedoActionName = userActionName,
                    SystemGroupArrayIds = soloResponse.ArrayMuteState.Keys.ToList(),
                    UpdateLocalDto = true
                };
                _predictionEvents.FireSPLChangedEvent(this, splArgs);
            }
        }

        /// <summary>
        /// Fires nothing for a null or empty response list. Mute recomputes only the first
        /// response's loudspeaker. Solo recomputes every array in the solo response's mute map, so
        /// that solo response must not be null. Other operation types still fire an event, with an
        /// empty id list.
        /// </summary>
        private void PostProcessingCabinetOperation(CabinetOperationsRequestDto cabinetOperationsRequestDto,
            List<CabinetOperationsResponse> cabinetOperationsResponse, SoloResponse soloResponse)
        {
            if (cabinetOperationsResponse != null && cabinetOperationsResponse.Count > 0)
            {
                var loudSpeakerIds = new List<string>();
                if (cabinetOperationsRequestDto.OperationType == CabinetOperationType.Mute)
                {
                    loudSpeakerIds.Add(cabinetOperationsResponse[0].LoudSpeakerId);
                }

                else if (cabinetOperationsRequestDto.OperationType == CabinetOperationType.Solo)
                {
                    loudSpeakerIds = soloResponse.ArrayMuteState.Keys.ToList();
                }

                var updateUserActionName = GetActionNameForCabinetOperation(cabinetOperationsRequestDto);

                _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs()
                {
                    Acoustic2DData = Acoustic2DData.DrawAll,
                    SystemGroupArrayIds = loudSpeakerIds,
                    UndoRedoActionName = updateUserActionName,
                    UpdateLocalDto = true
                });
            }  
        }

        /// <summary>
        /// Builds the label from the array name and its circuit number. For example, Mute with
        /// State true on circuit 3 gives "Mute &lt;array&gt; Circuit 3". Operation types other than
        /// Mute and Solo produce an empty label.
        /// </summary>
        private string GetActionNameForCabinetOperation(CabinetOperationsRequestDto cabinetOperationsRequestDto)
        {
            var arrayName = _arraySystemsService.GetArrayNameFromId(cabinetOperationsRequestDto.LoudSpeakerId);
            var circuitId = GetCircuitIdForCabinet(cabinetOperationsRequestDto.LoudSpeakerId, cabinetOperationsRequestDto.AcousticUnitId);

            var actionName = string.Empty;
            if (cabinetOperationsRequestDto.OperationType == CabinetOperationType.Mute)
            {
                var muteOrUnmute = cabinetOperationsRequestDto.State ? "Mute" : "Unmute";
                actionName = $"{muteOrUnmute} {arrayName} Circuit {circuitId}";
            }

            else if (cabinetOperationsRequestDto.OperationType == CabinetOperationType.Solo)
            {
                actionName = $"Solo {arrayName} Circuit {circuitId}";
            }
            return actionName;
        }

        /// <summary>
        /// Returns 0 when the loudspeaker is not found or no circuit group has the given acoustic
        /// unit id. Otherwise, it returns the first matching circuit group's CircuitId.
        /// </summary>
        private int GetCircuitIdForCabinet(string loudSpeakerId, string acousticUnitId)
        {
            var loudSpeaker = _arraySystemsService.GetLoudspeaker(loudSpeakerId);

            if (loudSpeaker == null)
            {
                return 0;
            }
            var circuitGroupInfo = _arraySystemsService.GetCircuitGroupInfo(loudSpeaker.UniqueMechanicalId);
            var circuitGroup =
                circuitGroupInfo.FirstOrDefault(c => c.AcousticUnitId == acousticUnitId);

            return circuitGroup?.CircuitId ?? 0;
        }

        /// <summary>
        /// Unlike SendToFESoloGrp, this sends the cabinet state message every time, even when the
        /// cabinet list is null. Both messages share the status derived from the solo response.
        /// </summary>
        private void SendToFESolo(SoloResponse soloResponse, List<CabinetOperationsResponse> cabinetOperationsResponse)
        {
            var response = "SUCCESS";
            if (soloResponse == null)
            {
                response = "FAILURE";
            }
            var soloResponseDto = new SoloResponseDTO(soloResponse,
                "prediction.geometry.soloanarray", response, string.Empty);
            _solrozoManager.SendMessageAsync(soloResponseDto);
            var cabinetResponseDto = new CabinetOperationResponseDto(cabinetOperationsResponse, "prediction.geometry.cabinetsmutesolostatechange",
                response, string.Empty);
            _solrozoManager.SendMessageAsync(cabinetResponseDto);
        }

        /// <summary>
        /// The status depends only on whether the solo response is null. The cabinet message is
        /// skipped when its list is null.
        /// </summary>
        private void SendToFESoloGrp(SoloResponse soloResponse, List<CabinetOperationsResponse> cabinetOperationsResponse)
        {
            var response = "SUCCESS";
            if (soloResponse == null)
            {
                response = "FAILURE";
            }
            var soloResponseDto = new SoloResponseDTO(soloResponse,
                "prediction.geometry.sologroup", response, string.Empty);
            _solrozoManager.SendMessageAsync(soloResponseDto);
            if (cabinetOperationsResponse != null)
            {
                var cabinetOperationResponse = new CabinetOperationResponseDto(cabinetOperationsResponse, "prediction.geometry.cabinetsmutesolostatechange",
                    response, string.Empty);
                _solrozoManager.SendMessageAsync(cabinetOperationResponse);
            }
        }

        /// <summary>
        /// Sends the ray visibility result under the showrays key; a null result is reported as
        /// FAILURE.
        /// </summary>
        private void SendToFEHideShowResponse(AcousticHideShowResponse showRaysResponse)
        {
            var response = "SUCCESS";
            if (showRaysResponse == null)
            {
                response = "FAILURE";
            }
            var showRaysResponseDto = new ShowRaysResponseDTO(showRaysResponse,
                "prediction.geometry.showrays", response, string.Empty);
            _solrozoManager.SendMessageAsync(showRaysResponseDto);
        }

        private void PostProcessingRenameSysGrp(string name)
        {
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Updated Array Name: " + name));
        }

        /// <summary>
        /// An empty id list skips both probe removal and the SPL request. A full redraw first
        /// removes all probes on the affected arrays, passing false to the probe service, and then
        /// fires SPL with UpdateLocalDto set.
        /// </summary>
        private void PostProcessingTransform(List<string> arrayIds, Acoustic2DData acoustic2DData,
            string actionName)
        {
            if (arrayIds.Count > 0)
            {
                if (acoustic2DData == Acoustic2DData.DrawAll)
                {
                    _probesService.RemoveAllProbesOnArrayTransaction(arrayIds, false);
                }

                _predictionEvents.FireSPLChangedEvent(this,
                    new SPLEventArgs()
                    {
                        Acoustic2DData = acoustic2DData, SystemGroupArrayIds = arrayIds,
                        UndoRedoActionName = actionName,
                        UpdateLocalDto = true
                    });
            }
        }

        /// <summary>
        /// Sends all transformed groups together in one arraystransformed message.
        /// </summary>
        private void SendToFETransform(List<SystemGroupDTO> systemGroups)
        {
            var systemGroupResponseDTO = new SystemGroupResponseDTO(systemGroups, "prediction.geometry.arraystransformed", "SUCCESS",
                string.Empty) ;
            _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
        }


        /// <summary>
        /// Updates the PDF export button and records the deletion label as an acoustic change; no
        /// SPL request is made here.
        /// </summary>
        private void PostProcessingDeleteSysGrpArray(string userAction)
        {
            SendExportPdfButtonState();
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(userAction));
        }

        /// <summary>
        /// Builds "Delete" followed by each array name, separated by spaces; an empty list gives
        /// just "Delete".
        /// </summary>
        private string GetUserActionForDeleteSystemGroupArray(List<string> systemGroupArrayIds)
        {
            var stringBuilder = new StringBuilder("Delete");
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                stringBuilder.Append(' ');
                stringBuilder.Append(_arraySystemsService.GetArrayNameFromId(systemGroupArrayId));
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Unlike the other handlers, this returns its response to the caller through the out
        /// parameter instead of sending it. It returns true with the DTO when the array is found,
        /// and false with null otherwise.
        /// </summary>
        public bool GetCurrentArrayInfoRequest(string body, out CurrentArrayInfoResponseDTO currentArrayInfoResponseDTO)
        {
            var currentArrayInfoRequest = JsonConvert.DeserializeObject<CurrentArrayInfoRequest>(body);
            bool isFound = _arraySystemsService.GetCurrentArrayInfoForGalnelix(currentArrayInfoRequest.ArrayId,
                out var currentArrayInfoDTO);
            if (isFound)
            {
                currentArrayInfoResponseDTO = new CurrentArrayInfoResponseDTO(currentArrayInfoDTO, "prediction.geomery.currentarrayinfo",
                    "SUCCESS", string.Empty);
                return true;
            }

            currentArrayInfoResponseDTO = null;
            return false;
        }


        /// <summary>
        /// Ids starting with "sg_" are treated as system groups and replaced by their first array
        /// before the ray lookup. The ray ids found are always sent with SUCCESS status.
        /// </summary>
        private void HighlightRaysForSelectedCircuit(string arrayId, string circuitName)
        {
            if (arrayId.StartsWith("sg_"))
            {
                // if system group selected get first array id to find rays for circuit
                arrayId = _arraySystemsService.GetFirstArrayIdInSystemGroup(arrayId);
            }

            var rayIds = _arraySystemsService.GetRayIdsForCurrentCircuit(arrayId, circuitName);

            var raysHighlightResponseDTO = new RaysHighlightResponseDTO(rayIds, "prediction.geometry.highlightrays",
                    "SUCCESS", string.Empty);
            _solrozoManager.SendMessageAsync(raysHighlightResponseDTO);
        }

        /// <summary>
        /// Applies the copy only when the service reports success and supplies an out parameter.
        /// Viewpoints are cloned first, then positions are re-spaced if edge-to-edge spacing is
        /// selected, and only then is post-processing sent.
        /// </summary>
        public void CopyFirstPosition(string assetId)
        {
            var result = _arraySystemsService.CopyFirstPosition(assetId, out var propertyUpdateOutParam);
            if (result.IsSuccess() && propertyUpdateOutParam != null)
            {
                UpdateViewPoints(assetId, propertyUpdateOutParam, out var systemGroupId);
                _loudSpeakerGroupPropertiesService.UpdateArrayPositionsIfEdgeToEdgeSpacingSelected(systemGroupId,
                    "copyFirstPosition");
                PostProcessingCopyFirstPosition(assetId, propertyUpdateOutParam, systemGroupId);
            }
        }

        /// <summary>
        /// The group id is the asset itself when it starts with "sg_"; otherwise it is looked up
        /// from the array. Every impacted array, which may include the first array itself, receives
        /// a copy of the first array's viewpoints.
        /// </summary>
        private void UpdateViewPoints(string assetId, LoudSpeakerPropertyUpdateOutParam outParam, out string systemGroupId)
        {
            systemGroupId = assetId.StartsWith("sg_") ? assetId : 
                _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
            var firstArrayIdInSystemGroup = _arraySystemsService.GetFirstArrayIdInSystemGroup(systemGroupId);
            foreach (var impactedArrayId in outParam.ImpactedSystemGroupArrayIds)
            {
                ViewPoints.CloneViewPointsFromArrayId(firstArrayIdInSystemGroup, impactedArrayId);
            }
        }

        /// <summary>
        /// Raises properties-changed for the asset and sends the whole group's loudspeaker data
        /// under the event key the service chose. It then settles mute/solo state and pushes
        /// viewpoints. Exactly one of the two events is fired at the end: SPL when the out
        /// parameter requires it, otherwise an acoustic change.
        /// </summary>
        private void PostProcessingCopyFirstPosition(string assetId,
            LoudSpeakerPropertyUpdateOutParam outParam, string systemGroupId)
        {
            _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs { AssetIds = new() { assetId } });
            var arrayIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(systemGroupId);
            var loudSpeakersDTO = _arraySystemsService.GetArraysData(arrayIds);

            var systemGroupResponseDTO = new SystemGroupArrayResponseDTO(loudSpeakersDTO,
                outParam.EventType,
                "SUCCESS",
                string.Empty);
            _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
            UpdateMuteSoloStatesAfterCopyFirstPosition(arrayIds);
            SendSignalRForMELDAVELViewPoints(systemGroupId);
            if (outParam.IsSplRequired)
            {
                _predictionEvents.FireSPLChangedEvent(
                    this, new SPLEventArgs()
                    {
                        Acoustic2DData = outParam.Acoustic2DData,
                        SystemGroupArrayIds = arrayIds,
                        UndoRedoActionName = outParam.UserActionNameForUndoRedo,
                        UpdateLocalDto = true
                    });
                return;
            }
            _predictionEvents.FireAcousticChangedEvent(this,
                new UserActionEventArgs(outParam.UserActionNameForUndoRedo));
        }

        /// <summary>
        /// Recomputes group mute states for the arrays. The global cabinet solo check runs only
        /// when no group solo reset was needed, and it fills the cabinet response list that is then
        /// sent.
        /// </summary>
        private void UpdateMuteSoloStatesAfterCopyFirstPosition(List<string> systemGroupArrayIds)
        {
            var cabinetOperationsResponse = new List<CabinetOperationsResponse>();
            var arrayGroupMuteStateChanges =
                _loudSpeakerGroupPropertiesService.CalculateArrayGroupMuteStates(systemGroupArrayIds);
            var isSoloResetNecessary =
                _loudSpeakerGroupPropertiesService.ValidateAndResetArrayGroupSolo(arrayGroupMuteStateChanges);
            if (!isSoloResetNecessary)
            {
                _loudSpeakerGroupPropertiesService.ValidateAndResetGlobalCabinetSolo(cabinetOperationsResponse);
            }
            SendMuteSoloUpdatesToFE(arrayGroupMuteStateChanges, cabinetOperationsResponse);
        }

        /// <summary>
        /// The solo-state message is sent only when at least one of the four mute/solo maps has
        /// entries. The cabinet message is sent only for a non-empty list. Both always carry
        /// SUCCESS.
        /// </summary>
        private void SendMuteSoloUpdatesToFE(SoloResponse arrayGroupMuteStateChanges,
            List<CabinetOperationsResponse> cabinetSoloResetResponses)
        {
            var response = "SUCCESS";
            if (arrayGroupMuteStateChanges != null)
            {
                if ((arrayGroupMuteStateChanges.ArrayMuteState.Count >0 || arrayGroupMuteStateChanges.GroupMuteState.Count >0 || arrayGroupMuteStateChanges.ArraySoloState.Count >0 || arrayGroupMuteStateChanges.GroupSoloState.Count >0))
                {
                    var arraySoloStateResponseDto = new SoloResponseDTO(arrayGroupMuteStateChanges,
                        "prediction.geometry.sologroup", response, string.Empty);
                    _solrozoManager.SendMessageAsync(arraySoloStateResponseDto);
                }
            }
            if (cabinetSoloResetResponses != null && cabinetSoloResetResponses.Count>0)
            {
                var cabinetResponseDto = new CabinetOperationResponseDto(cabinetSoloResetResponses, "prediction.geometry.cabinetsmutesolostatechange",
                    response, string.Empty);
                _solrozoManager.SendMessageAsync(cabinetResponseDto);
            }
        }

        /// <summary>
        /// Reads the viewpoints from the service's clone of the group and sends them, tagged with
        /// the group id, under the updatedswviewpoints key.
        /// </summary>
        private void SendSignalRForMELDAVELViewPoints(string loudspeakerGroupId)
        {
            var systemGroupDTO = _arraySystemsService.GetSystemGroupClone(loudspeakerGroupId);
            var viewPointInfo = new ViewPointInfo()
            {
                LoudspeakerGroupId = loudspeakerGroupId,
                ViewPoints = systemGroupDTO.ViewPoints,
            };
            var viewPointResponseDTO = new ViewPointsResponseDTO(viewPointInfo, "prediction.geometry.updatedswviewpoints",
                "SUCCESS",
                string.Empty);
            _solrozoManager.SendMessageAsync(viewPointResponseDTO);
        }

        /// <summary>
        /// Public and one-shot: TryRemove means a given request id triggers NotifyLoadArrayComplete
        /// at most once, and an unknown id does nothing.
        /// </summary>
        public void Notify(string requestId)
        {
            if (_addArrays.TryRemove(requestId, out var addArrayRequest))
            {
                _arraySystemsService.NotifyLoadArrayComplete(addArrayRequest.SystemGroupArrayIds);
            }
        }

        /// <summary>
        /// The mirrored group goes through the add flow in duplicate mode, so the undo label is
        /// exactly "Mirrored " plus the name from the service, with no configuration appended.
        /// </summary>
        public void MirrorSystemGroupRequest(string systemGroupId, string axis)
        {
            var systemGroup = _arraySystemsService.MirrorSystemGroupTransaction(systemGroupId,axis,out var acousticNameForUndoRedo);
            SendToFEAddSystGrp(systemGroup);
            PostProcessingAddSystGrp($"Mirrored {acousticNameForUndoRedo}", systemGroup,isDuplicate:true);
        }

        /// <summary>
        /// The service returns the group name used in the label, for example "&lt;name&gt; System
        /// Group color changed: &lt;color&gt;".
        /// </summary>
        public void UpdateSystemGroupColor(string systemGroupId, string color)
        {
            var acousticNameForUndoRedo = _arraySystemsService.UpdateSystemGroupColor(systemGroupId, color);
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs($"{acousticNameForUndoRedo} System Group color changed: {color}"));
        }

        /// <summary>
        /// Runs on the thread pool. This path sends no front-end response; it only records the
        /// acoustic change under its label.
        /// </summary>
        public async void HideShowImpactPoints(string body)
        {
            await Task.Run(() =>
            {
                try
                {
                    var showRaysRequestDTO = JsonConvert.DeserializeObject<AcousticHideShowRequestDTO>(body);
                    var showImpactRaysResponse = _arraySystemsService.HideShowImpactPointsTransaction(showRaysRequestDTO);
                    _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(GetUserActionForHideShowImpactPoints(showRaysRequestDTO)));
                }
                catch (Exception ex)
                {
                    PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        /// <summary>
        /// Same order as the ray labels. No ids gives "All Impact Points". One array id takes
        /// priority, then one group id. Anything else ends in "Impact Points Multiple".
        /// </summary>
        private string GetUserActionForHideShowImpactPoints(AcousticHideShowRequestDTO showRaysRequestDTO)
        {
            var arrayOrGroupName = "Impact Points";
            var actionName = string.Empty;
            var showRaysString = showRaysRequestDTO.State ? "Show" : "Hide";
            if (showRaysRequestDTO.SystemGroupIDs.Count == 0 && showRaysRequestDTO.SystemGroupArrayIDs.Count == 0)
            {
                actionName = showRaysString + " All " + arrayOrGroupName;
            }
            else if (showRaysRequestDTO.SystemGroupArrayIDs.Count == 1)
            {
                actionName = _arraySystemsService.GetArrayNameFromId(showRaysRequestDTO.SystemGroupArrayIDs[0]) + " " + showRaysString + " " + arrayOrGroupName;
            }
            else if (showRaysRequestDTO.SystemGroupIDs.Count == 1)
            {
                actionName = _arraySystemsService.GetSystemGroupNameFromId(showRaysRequestDTO.SystemGroupIDs[0]) + " " + showRaysString + " " + arrayOrGroupName;
            }
            else
            {
                actionName = showRaysString + " " + arrayOrGroupName + " Multiple";
            }
            return actionName;
        }


        /// <summary>
        /// Runs on the garbage collector's finalizer thread and detaches the active-mode handler
        /// from _predictionEvents.
        /// </summary>
        ~ArraySystemsHandler()
        {
            _predictionEvents.AcousticActiveModeChanged -= OnAcousticActiveModeChange;
        }
    }
}
