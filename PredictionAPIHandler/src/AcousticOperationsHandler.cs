/*
 * Turns front-end requests about cabinet angles, array and group positions, and system group
 * deletion into service calls, then pushes the results back out. Each public method deserializes
 * the request body and hands the id or delete model to the acoustic operations service. It then
 * passes what comes back to a private post-processing step. Those steps send response DTOs through
 * the Solrozo manager and raise properties-changed and SPL-changed events on the shared prediction
 * events object, so an SPL recalculation and an undo/redo label follow each edit. Ids beginning
 * with "sg_" are treated as system group ids, and any other id as an array id.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionAPIHandler.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Property;
using PredictionDTO.RequestsDTO;
using PredictionSystems.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    public class AcousticOperationsHandler : IAcousticOperationsHandler
    {
        private readonly IAcousticOperationsService _acousticOperationsService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IProbesService _probesService;
        private readonly ILoudSpeakerGroupPropertiesService _loudSpeakerGroupPropertiesService;
        /// <summary>
        /// The two action-name prefixes become undo/redo labels once the array name is appended,
        /// e.g. "Reset cabinet angles for " + "Left" gives "Reset cabinet angles for Left".
        /// </summary>
        private const string Paste_Angles_Action_Name = "Pasted cabinet angles to ";
        private const string Reset_Angles_Action_Name = "Reset cabinet angles for ";
        private const string Paste_Angles_ErrorMessage = "Cabinet angles incompatible with selected array.";

        public AcousticOperationsHandler(IAcousticOperationsService acousticOperationsService, ISolrozoManager solrozoManager, IPredictionAccousticsAPIs predictionAcousticsAPIs, IArraySystemsService arraySystemsService, IPredictionEvents predictionEvents, IProbesService probesService, ILoudSpeakerGroupPropertiesService loudSpeakerGroupPropertiesService)
        {
            _acousticOperationsService = acousticOperationsService;
            _solrozoManager = solrozoManager;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _arraySystemsService = arraySystemsService;
            _predictionEvents = predictionEvents;
            _probesService = probesService;
            _loudSpeakerGroupPropertiesService = loudSpeakerGroupPropertiesService;
        }

        /// <summary>
        /// The body is a JSON string holding the array id. The copy result is sent straight to the
        /// front end and no event is raised, so a copy triggers no SPL recalculation.
        /// </summary>
        public void CopyCabinetAngles(string body, string action)
        {
            var systemGroupArrayId = JsonConvert.DeserializeObject<string>(body);
            var unitAngleCopiedStateDTO = _acousticOperationsService.CopyCabinetAngles(systemGroupArrayId);
            _solrozoManager.SendMessageAsync(unitAngleCopiedStateDTO);
        }

        public void PasteCabinetAngles(string body, string action)
        {
            var systemGroupArrayId = JsonConvert.DeserializeObject<string>(body);
            // Any status other than Success reports the fixed incompatible-angles message. The
            // linked array ids are used only on success.
            var status = _acousticOperationsService.PasteCabinetAngles(systemGroupArrayId, out var linkedArrayIds, out var isArrayExVerticalValidationSuccess);
            if (status == Utilities.StatusCheck.Status.Success)
            {
                var arrayName = _arraySystemsService.GetArrayNameFromId(systemGroupArrayId);
                PostProcessingUpdateCabinetAngles(systemGroupArrayId, linkedArrayIds, Paste_Angles_Action_Name + arrayName);
            }
            else
            {
                var operationFailedDTO = new FEResponseDTO("prediction.geometry.predictionoperationfailed", "FAILURE", Paste_Angles_ErrorMessage);
                _solrozoManager.SendMessageAsync(operationFailedDTO);
            }
        }

        /// <summary>
        /// Shared by paste and reset. It first sends fresh data for every linked array, then raises
        /// properties-changed for the source array only, then raises one SPL-changed event over all
        /// linked arrays carrying the undo/redo name. The out-param object is new and never filled
        /// here, so the response carries its default partial view update.
        /// </summary>
        private void PostProcessingUpdateCabinetAngles(string loudspeakerId, List<string> linkedLoudspeakerIds, string actionName)
        {
            var loudSpeakerPropertyUpdateOutParam = new LoudSpeakerPropertyUpdateOutParam();
            var arrayDataInfo = _arraySystemsService.GetArraysData(linkedLoudspeakerIds);
            var systemGroupArrayResponse = new SystemGroupArrayResponseDTO(arrayDataInfo, "prediction.geometry.systemgrouparraychanged", "SUCCESS", "", loudSpeakerPropertyUpdateOutParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(systemGroupArrayResponse);

            SendUpdatedPropertiesToFE(loudspeakerId);
            _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs
            {
                Acoustic2DData = Acoustic2DData.Magnitude,
                SystemGroupArrayIds = linkedLoudspeakerIds,
                UndoRedoActionName = actionName,
                UpdateLocalDto = true
            });
        }

        public void ResetCabinetAngles(string body, string action)
        {
            var systemGroupArrayId = JsonConvert.DeserializeObject<string>(body);
            // A failed reset sends nothing back, unlike a failed paste, which reports an error
            // message.
            var status = _acousticOperationsService.ResetCabinetAngles(systemGroupArrayId, out var activeAngleArrayIds);
            if (status == Utilities.StatusCheck.Status.Success)
            {
                var arrayName = _arraySystemsService.GetArrayNameFromId(systemGroupArrayId);
                PostProcessingUpdateCabinetAngles(systemGroupArrayId, activeAngleArrayIds, Reset_Angles_Action_Name + arrayName);
            }
        }

        /// <summary>
        /// As with cabinet angles, copying only sends the service's DTO to the front end and raises
        /// no events.
        /// </summary>
        public void CopyArrayPositions(string body, string action)
        {
            var arrayId = JsonConvert.DeserializeObject<string>(body);
            var pastePositionsDto = _acousticOperationsService.CopyArrayPositions(arrayId);
            _solrozoManager.SendMessageAsync(pastePositionsDto);
        }

        public void CopyGroupPositions(string body, string action)
        {
            var arrayId = JsonConvert.DeserializeObject<string>(body);
            var pasteGroupPositionsDto = _acousticOperationsService.CopyGroupPositions(arrayId);
            _solrozoManager.SendMessageAsync(pasteGroupPositionsDto);
        }

        public void PasteArrayPositions(string body, string action)
        {
            var arrayId = JsonConvert.DeserializeObject<string>(body);
            // The service returns the ids of every array the paste affected. These ids, not just
            // the source id, drive the response and the SPL recalculation.
            var impactedArrayIds = _acousticOperationsService.PasteArrayPositions(arrayId, out var outParam);
            PostProcessingPasteArrayPositions(arrayId, outParam, impactedArrayIds);
        }

        public void PasteGroupPositions(string body, string action)
        {
            var groupId = JsonConvert.DeserializeObject<string>(body);
            // Group paste returns no id list, so the affected loudspeakers are read back from the
            // group afterwards.
            _acousticOperationsService.PasteGroupPositions(groupId, out var outParam);
            PostProcessingPasteGroupPositions(groupId, outParam);
        }

        /// <summary>
        /// Reads the group back and sends it with the partial view update from the service, then
        /// runs the common position post-processing on its loudspeakers. It uses the first group
        /// returned, so at least one is required; indexing an empty list throws.
        /// </summary>
        private void PostProcessingPasteGroupPositions(string systemGroupId, LoudSpeakerPropertyUpdateOutParam outParam)
        {
            var systemGroupDTOs = _loudSpeakerGroupPropertiesService.GetSystemGroups(systemGroupId);
            var systemGroupResponse = new SystemGroupResponseDTO(systemGroupDTOs, "prediction.geometry.pastegroupposition", "SUCCESS", "", outParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(systemGroupResponse);
            PostProcessingPastePositions(systemGroupDTOs[0].LoudSpeakerDTO, systemGroupId);
            SendSignalRForMELDAVELViewPoints(systemGroupDTOs[0].SystemGroupId, outParam);
        }

        /// <summary>
        /// Same sequence as the group variant, but over the arrays the paste reported as impacted.
        /// Here loudspeakerGroupId is the array id from the request.
        /// </summary>
        private void PostProcessingPasteArrayPositions(string loudspeakerGroupId, LoudSpeakerPropertyUpdateOutParam outParam, List<string> impactedArrayIds)
        {
            var arrayDataInfo = _arraySystemsService.GetArraysData(impactedArrayIds);
            var systemGroupArrayResponse = new SystemGroupArrayResponseDTO(arrayDataInfo, "prediction.geometry.systemgrouparraychanged", "SUCCESS", "", outParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(systemGroupArrayResponse);
            PostProcessingPastePositions(arrayDataInfo.LoudSpeakerDTO, loudspeakerGroupId);
            SendSignalRForMELDAVELViewPoints(loudspeakerGroupId, outParam);
        }

        /// <summary>
        /// Raises properties-changed for the asset itself. Only when there is at least one
        /// loudspeaker does it also remove probes on them and fire an SPL recalculation labelled
        /// "Pasted Positions to &lt;name&gt;". With no loudspeakers, only the properties event is
        /// raised.
        /// </summary>
        private void PostProcessingPastePositions(List<LoudSpeakerDTO> arrayDataDTOs, string assetId)
        {
            SendUpdatedPropertiesToFE(assetId);

            var systemGroupArrayIds = arrayDataDTOs.Select(x => x.GeneratedLoudSpeakerId).ToList();
            if (systemGroupArrayIds.Count > 0)
            {
                // An id starting with "sg_" gets its system group name and any other id its array
                // name; for example, "sg_7" looks up a group name.
                var assetName = assetId.StartsWith("sg_") ?
                    _arraySystemsService.GetSystemGroupNameFromId(assetId) :
                    _arraySystemsService.GetArrayNameFromId(assetId);
                // Probes on the moved loudspeakers are removed before the SPL event is raised.
                _probesService.RemoveAllProbesOnArrayTransaction(systemGroupArrayIds, false);
                _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs
                {
                    Acoustic2DData = Acoustic2DData.Magnitude,
                    SystemGroupArrayIds = systemGroupArrayIds,
                    UndoRedoActionName = "Pasted Positions to " + assetName,
                    UpdateLocalDto = true
                });
            }
        }

        private void SendUpdatedPropertiesToFE(string assetId)
        {
            _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs { AssetIds = new List<string> { assetId } });
        }

        /// <summary>
        /// Sends the system group's view points only when the configuration is a distributed
        /// subwoofer system and the out-param reports ViewPointsChanged; otherwise it does nothing.
        /// The incoming id may be either an array id or a group id.
        /// </summary>
        private void SendSignalRForMELDAVELViewPoints(string loudspeakerGroupId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            var configuration = _arraySystemsService.GetConfiguration(loudspeakerGroupId);
            if (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration) && loudSpeakerPropertyUpdateOutParam.ViewPointsChanged)
            {
                // View points are read from a system group clone, so an array id is first mapped
                // to its group id. An "sg_" id is kept as is.
                loudspeakerGroupId = loudspeakerGroupId.StartsWith("sg_")
                    ? loudspeakerGroupId
                    : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(loudspeakerGroupId);
                var systemGroupDTO = _arraySystemsService.GetSystemGroupClone(loudspeakerGroupId);
                var viewPointInfo = new ViewPointInfo
                {
                    LoudspeakerGroupId = loudspeakerGroupId,
                    ViewPoints = systemGroupDTO.ViewPoints
                };

                var viewPointsResponseDTO = new ViewPointsResponseDTO(viewPointInfo, "prediction.geometry.updatedswviewpoints", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(viewPointsResponseDTO);
            }
        }

        /// <summary>
        /// Public entry that forces ViewPointsChanged to true, leaving the distributed-subwoofer
        /// configuration check as the only gate.
        /// </summary>
        public void SendSignalRForMELDAVELViewPoints(string loudspeakerGroupId)
        {
            SendSignalRForMELDAVELViewPoints(loudspeakerGroupId, new LoudSpeakerPropertyUpdateOutParam { ViewPointsChanged = true });
        }

        /// <summary>
        /// The body is a delete model with a list of group ids and a list of array ids. Both lists
        /// are dereferenced below, so neither may be null.
        /// </summary>
        public void DeleteSystemGroupAndArraysRequest(string body)
        {
            var systemGroupsDeleteModel = JsonConvert.DeserializeObject<SystemGroupsDeleteModel>(body);
            // The undo/redo label is built before the delete transaction runs, while the ids can
            // still be resolved to names.
            var userAction = GetUserActionForUndoRedo(systemGroupsDeleteModel);
            // The transaction returns the loudspeaker ids it affected. These ids drive the group
            // refresh, the SPL event and probe removal.
            var loudspeakerIds = _acousticOperationsService.DeleteSystemGroupAndArraysTransaction(systemGroupsDeleteModel.GroupIds, systemGroupsDeleteModel.ArrayIds);
            PostProcessingDeleteSystGrp(systemGroupsDeleteModel.GroupIds, systemGroupsDeleteModel.ArrayIds, loudspeakerIds, userAction);
        }

        /// <summary>
        /// Names a single deletion and otherwise falls back to "Deleted Multiple Arrays". One array
        /// and no group gives "Deleted &lt;array name&gt;", and no array with one group gives
        /// "Deleted &lt;group name&gt;". One array plus one group, two of either, or both lists
        /// empty all keep the fallback text.
        /// </summary>
        private string GetUserActionForUndoRedo(SystemGroupsDeleteModel systemGroupsDeleteModel)
        {
            var userAction = "Deleted Multiple Arrays";
            var arrayIdsExist = (systemGroupsDeleteModel.ArrayIds.Count <= 1);
            var groupIdsExist = (systemGroupsDeleteModel.GroupIds.Count <= 1);

            if (arrayIdsExist && groupIdsExist)
            {
                if (!systemGroupsDeleteModel.ArrayIds.Any() || !systemGroupsDeleteModel.GroupIds.Any())
                {
                    if (systemGroupsDeleteModel.ArrayIds.Count == 1)
                    {
                        userAction = ("Deleted " + (_arraySystemsService.GetArrayNameFromId(systemGroupsDeleteModel.ArrayIds[0])));
                    }
                    else if (systemGroupsDeleteModel.GroupIds.Count == 1)
                    {
                        userAction = ("Deleted " + (_arraySystemsService.GetSystemGroupNameFromId(systemGroupsDeleteModel.GroupIds[0])));
                    }
                }
            }
            return userAction;
        }

        /// <summary>
        /// Array deletions refresh the parent groups of the returned loudspeakers and remove their
        /// probes. Group deletions refresh the export PDF button state and recalculate SPL for all
        /// remaining arrays. The loader is hidden in every case, even when both lists are empty.
        /// </summary>
        private void PostProcessingDeleteSystGrp(List<string> deletedSystemGroupIds, List<string> deletedSystemGroupArrayIds, List<string> loudspeakerIds, string userAction)
        {
            if (deletedSystemGroupArrayIds.Any())
            {
                // A HashSet, so several deleted arrays from one group send that group only once.
                var systemGroupIds = new HashSet<string>();
                foreach (var id in loudspeakerIds)
                {
                    systemGroupIds.Add(_arraySystemsService.GetSGIdUsingSystemGroupArrayId(id));
                }
                SendSystemGroupDTOToFE(systemGroupIds.ToList(), new LoudSpeakerPropertyUpdateOutParam { IsRefreshOffAxis = true });
                // SPL for just these loudspeakers is fired only when no groups were deleted,
                // because the group branch below already recalculates across all arrays; otherwise
                // one action would raise two SPL events.
                if (!deletedSystemGroupIds.Any())
                {
                    var splEventArgs = new SPLEventArgs
                    {
                        Acoustic2DData = Acoustic2DData.Magnitude,
                        PropertyRequestId = string.Empty,
                        SystemGroupArrayIds = loudspeakerIds,
                        UndoRedoActionName = userAction,
                        UpdateLocalDto = true
                    };
                    _predictionEvents.FireSPLChangedEvent(this, splEventArgs);
                }
                _loudSpeakerGroupPropertiesService.RemoveProbesTransaction(loudspeakerIds);
            }

            if (deletedSystemGroupIds.Any())
            {
                SendExportPdfButtonState();
                // Recalculates over every array still present, using the same undo/redo label.
                UpdateSpl(userAction);
            }

            var hideLoaderStateDTO = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(hideLoaderStateDTO);
        }

        /// <summary>
        /// Sends clones of the given groups together with the off-axis refresh flag from the
        /// out-param.
        /// </summary>
        private void SendSystemGroupDTOToFE(List<string> systemGroupIds, LoudSpeakerPropertyUpdateOutParam outParam)
        {
            var systemGroupDTOs = _arraySystemsService.GetSystemGroupsClone(systemGroupIds);
            var systemGroupResponse = new SystemGroupResponseDTO(systemGroupDTOs, "prediction.geometry.systemgroupchanged", "SUCCESS", "", outParam.partialViewUpdateDTO, outParam.IsRefreshOffAxis);
            _solrozoManager.SendMessageAsync(systemGroupResponse);
        }

        /// <summary>
        /// Passes to the front end whether any system group is visible, which sets the export PDF
        /// button state.
        /// </summary>
        private void SendExportPdfButtonState()
        {
            _solrozoManager.SendExportPdfButtonStateToFE(_arraySystemsService.IsAnySystemGroupVisible());
        }

        /// <summary>
        /// Fires one SPL-changed event over all current system group array ids, carrying the given
        /// undo/redo name.
        /// </summary>
        private void UpdateSpl(string actionName)
        {
            var systemGroupArrayIds = _arraySystemsService.GetAllSystemGroupArrayIds();
            var splEventArgs = new SPLEventArgs
            {
                SystemGroupArrayIds = systemGroupArrayIds,
                Acoustic2DData = Acoustic2DData.Magnitude,
                UndoRedoActionName = actionName,
                UpdateLocalDto = true
            };
            _predictionEvents.FireSPLChangedEvent(this, splEventArgs);
        }
    }
}
