/*
 * Applies one loudspeaker property change sent by the front end, then pushes the resulting state
 * back out as messages and prediction events. UpdatePropertyModel maps a system-group id to its
 * first array, runs the change as a transaction and, on success, hands the transaction's out
 * parameter to PostProcessingUpdatePropertyModel. That step refreshes properties, clears quick SPL
 * and boundary planes, sends system group or array data, removes probes and finally triggers an
 * SPL recalculation, an array reload or an acoustic-changed event. On failure the asset's current
 * properties are re-sent and a failure message goes out. The constructor subscribes to
 * circuit-grouping changes, which reset filter data and cabinet states and notify the front end.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Property;
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionSystems;
using PropertiesEngine;
using Utilities;
using VenueSynthesisService.Interfaces;
using PredictionDTO.AcousticsDTO;

namespace PredictionAPI.PropertiesProvider
{
    public partial class LoudSpeakerPropertiesHandler : ILoudSpeakerPropertiesHandler
    {
        private readonly ILoudSpeakerPropertiesService _loudSpeakerPropertiesService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly ILoudSpeakerGroupPropertiesService _loudspeakerGroupPropertiesService;
        private readonly IPartialPropertyService _partialPropertyService;
        private readonly IMechanicsService _mechanicsService;

        /// <summary>
        /// Stores the collaborating services and attaches the circuit-grouping handler, so circuit
        /// changes raised anywhere on the shared events object reach this instance.
        /// </summary>
        public LoudSpeakerPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor,
            ILoudSpeakerPropertiesService loudSpeakerPropertiesService, IAppSettingsService appSettingsService,
            IArraySystemsService arraySystemsService, ISolrozoManager solrozoManager,
            IPredictionEvents predictionEvents, 
            ILoudSpeakerRule loudSpeakerRule, ILoudSpeakerGroupPropertiesService loudspeakerGroupPropertiesService,
            IPartialPropertyService partialPropertyService, IMechanicsService mechanicsService)
        {
            _loudSpeakerPropertiesService = loudSpeakerPropertiesService;
            _appSettingsService = appSettingsService;
            _arraySystemsService = arraySystemsService;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
            // The finalizer at the end of the class removes this same handler.
            _predictionEvents.CircuitGroupingChanged += OnCircuitGroupingChange;
            _loudSpeakerRule = loudSpeakerRule;
            _loudspeakerGroupPropertiesService = loudspeakerGroupPropertiesService;
            _partialPropertyService = partialPropertyService;
            _mechanicsService = mechanicsService;
        }

        /// <summary>
        /// Expects properties to hold at least one entry. Only the first key/value pair is read;
        /// any further entries are ignored, both here and in the transaction below.
        /// </summary>
        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            //Do not do anything if property is partial updated(openGALNELIX)
            if(properties.FirstOrDefault().Key.Equals("openGALNELIX"))
            {
                return;
            }
            string systemGroupArrayId = assetId; //Multi source arrays treats the assetId as systemgroup. Update the assetId
            // An id such as "sg_X" is replaced by the id GetFirstArrayIdInSystemGroup returns for
            // that group, while a plain array id passes through unchanged. The original assetId is
            // still kept for the responses.
            if (assetId.StartsWith("sg_"))
            {
                systemGroupArrayId = _loudSpeakerRule.GetFirstArrayIdInSystemGroup(assetId);
            }

            // The out parameter carries the flags and impacted ids that drive every
            // post-processing step; it is only used when the status is a success.
            var status = _loudSpeakerPropertiesService.PropertyChangedTransaction(systemGroupArrayId, properties.FirstOrDefault(), out var loudSpeakerPropertyUpdateOutParam);

            if (StatusCheck.IsSuccess(status))
            {
                // Both ids are passed on: assetId keys the property refresh the front end asked
                // about, and the resolved array id is used for the system group lookup.
                PostProcessingUpdatePropertyModel(assetId, systemGroupArrayId, requestId, loudSpeakerPropertyUpdateOutParam);
            }
            else
            {
                PredictionLogger.Error("Array level property " + properties.FirstOrDefault().Key + " update is failed");
                // Re-sends the asset's current properties after the failed change, so the front
                // end receives the values the model actually holds.
                SendUpdatedPropertiesToFE(assetId, requestId);

                // A failed cabinet-count change gets its own notification, and the return skips
                // the generic failure message below.
                if (properties.FirstOrDefault().Key.Equals("totalCabinets"))
                {
                      SendErrorSignalRToFE("Mixed Array should have atleast one speaker");
                    return;
                }
                
                var responseMessage = "Last operation failed. ";
                var predictionOperationFailedResponseDto = new FEResponseDTO("prediction.geometry.predictionoperationfailed", "FAILURE",
                    responseMessage);
                _solrozoManager.SendMessageAsync(predictionOperationFailedResponseDto);

            }

        }


        /// <summary>
        /// Sends a notification-topic message with FAILURE status carrying the given text.
        /// </summary>
        private void SendErrorSignalRToFE(string message)
        {
            var resultErrorResponseDto = new FEResponseDTO("prediction.geometry.notificationmsg", "FAILURE",
                message);
            _solrozoManager.SendMessageAsync(resultErrorResponseDto);
        }



        /// <summary>
        /// Resets the default circuit-group filter data for the affected arrays before cabinet
        /// mute, solo and color states are recomputed for the same ids, and then sends those
        /// results. The handler relies on args being CircuitChangedEventArgs.
        /// </summary>
        private void OnCircuitGroupingChange(object? sender, EventArgs args)
        {
            var circuitChangedEventArgs = args as CircuitChangedEventArgs;
            _arraySystemsService.RemoveAndAddDefaultCGFilterDataOnCGChange(circuitChangedEventArgs.SystemGroupArrayIds);
            var (cabinetResponses, cabinetColorResponses, arrayGroupMuteStateChanges) =
                _loudspeakerGroupPropertiesService.UpdateCabinetStatesOnCircuitChange(circuitChangedEventArgs.SystemGroupArrayIds);

            SendCircuitChangeResponsesToFE(cabinetResponses,cabinetColorResponses , arrayGroupMuteStateChanges);
        }

        /// <summary>
        /// A null out parameter means nothing is sent or fired. Otherwise the order is properties
        /// first, then clearing stale quick SPL and boundary planes, system group data, probe
        /// removal, and last the recalculation or reload trigger.
        /// </summary>
        private void PostProcessingUpdatePropertyModel(string assetId, string systemGroupArrayId, string requestId,
            LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            if(loudSpeakerPropertyUpdateOutParam != null)
            {
                SendPropertiesToFE(assetId, requestId, loudSpeakerPropertyUpdateOutParam);

                ClearQuickSplAndBoundaryPlanes(loudSpeakerPropertyUpdateOutParam);

                SendSystemGroupArrayResponseToFE(systemGroupArrayId, loudSpeakerPropertyUpdateOutParam);
                
                RemoveProbes(loudSpeakerPropertyUpdateOutParam);

                CallLoadArrays(loudSpeakerPropertyUpdateOutParam, requestId);
            }
        }


        /// <summary>
        /// Runs only when SPL must be recomputed; both clear events receive the same impacted ids,
        /// so stale results are dropped for exactly the arrays that will be recalculated.
        /// </summary>
        private void ClearQuickSplAndBoundaryPlanes(LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            if (loudSpeakerPropertyUpdateOutParam.IsSplRequired)
            {
                var arrayChangedEventArgs = new ArrayChangedEventArgs()
                {
                    SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds
                };

                _predictionEvents.FireClearQuickSpl(this, arrayChangedEventArgs);
                _predictionEvents.FireClearBoundaryPlanes(this, arrayChangedEventArgs);
            }
        }

        /// <summary>
        /// Probes are removed only when the change affects cabinet coordinates in the 2D acoustic
        /// data; other kinds of change leave them in place.
        /// </summary>
        private void RemoveProbes(LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            if(loudSpeakerPropertyUpdateOutParam.Acoustic2DData == Acoustic2DData.CabinetCoordinates)
            {
                _loudSpeakerPropertiesService.RemoveProbesTransaction(loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds);
            }
        }
 
        /// <summary>
        /// Exactly one event fires. SPL recalculation takes precedence over an array reload, and
        /// when neither flag is set an acoustic-changed event still carries the undo/redo action
        /// name.
        /// </summary>
        private void CallLoadArrays(LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, string requestId)
        {
            if (loudSpeakerPropertyUpdateOutParam.IsSplRequired)
            {
                var splEventArgs = new SPLEventArgs()
                {
                    PropertyRequestId = requestId,
                    SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds,
                    Acoustic2DData = loudSpeakerPropertyUpdateOutParam.Acoustic2DData,
                    UndoRedoActionName = loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo,
                    UpdateLocalDto = true
                };

                _predictionEvents.FireSPLChangedEvent(this, splEventArgs);
            }
            else if (loudSpeakerPropertyUpdateOutParam.IsLoadArrayRequired)
            {
                _predictionEvents.FireInitiateLoadArrayEvent(this, new LoadArraysRequestEventArgs
                {
                    ReloadProperties = false,
                    SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds,
                    UndoRedoActionName = loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo
                });
            }
            else
            {
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo));
            }
        }

        /// <summary>
        /// A system group change takes precedence over array data. Array data is sent only when the
        /// out parameter names an event type; if neither applies, nothing is sent.
        /// </summary>
        private void SendSystemGroupArrayResponseToFE(string systemGroupArrayId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam) 
        {
            if (loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged)
            {
                SystemGroupResponseDTO(systemGroupArrayId, loudSpeakerPropertyUpdateOutParam);
            }
            else if (!String.IsNullOrEmpty(loudSpeakerPropertyUpdateOutParam.EventType))
            {
                SystemGroupArrayResponseDTO(loudSpeakerPropertyUpdateOutParam);
            }
        }
        
        /// <summary>
        /// Collects data for every impacted array id and sends it under the out parameter's event
        /// type, with the partial view update attached.
        /// </summary>
        private void SystemGroupArrayResponseDTO(LoudSpeakerPropertyUpdateOutParam outParam)
        {
            ArrayDataInfo arrayDataInfo = _loudSpeakerPropertiesService.GetArraysData(outParam.ImpactedSystemGroupArrayIds);
            var systemGroupArrayResponseDTO = new SystemGroupArrayResponseDTO(arrayDataInfo, outParam.EventType, "SUCCESS", "",outParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(systemGroupArrayResponseDTO);
        }
        
        /// <summary>
        /// Uses the resolved array id, so for an "sg_" asset the groups are looked up through that
        /// group's first array.
        /// </summary>
        private void SystemGroupResponseDTO(string systemGroupArrayId, LoudSpeakerPropertyUpdateOutParam outParam)
        {
            List<SystemGroupDTO> systemGroups = _loudSpeakerPropertiesService.GetSystemGroups(systemGroupArrayId);
            var systemGroupResponseDTO = new SystemGroupResponseDTO(systemGroups, outParam.EventType, "SUCCESS", "", outParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
        }

        /// <summary>
        /// Receives the caller's original assetId despite the parameter name. A full refresh wins;
        /// otherwise only a SpeakerAngle change triggers a partial refresh of pick point and Z
        /// bottom, and other keys send nothing.
        /// </summary>
        private void SendPropertiesToFE(string systemGroupArrayId, string requestId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            if (loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired)
            {
                SendUpdatedPropertiesToFE(systemGroupArrayId, requestId);
            }
            else if (loudSpeakerPropertyUpdateOutParam.PropertyKey == "SpeakerAngle")
            {
                RefreshZBottomAndPickpointInPropertiesIfRequired(systemGroupArrayId, requestId, loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds);
            }
        }

        /// <summary>
        /// Builds a partial property set of pick points and the group Z bottom and sends it only if
        /// at least one entry was added.
        /// </summary>
        private void RefreshZBottomAndPickpointInPropertiesIfRequired(string assetId, string requestId,
            List<string> impactedSystemGroupArrayIds)
        {
            bool isZBottomPropertyRequired = _appSettingsService.GetShowZBottomForArrays();
            string arrayConfig = _arraySystemsService.GetConfiguration(assetId);
            // The configuration string is matched to the enum by its description, and that value
            // decides whether the array is positioned from its top.
            Configuration arrayConfiguration = EnumHelper.GetValueFromDescription<Configuration>(arrayConfig);
            
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(arrayConfiguration);

            Dictionary<string, object?> properties = new();
            
            // The mechanical id comes from the first impacted array only, so one set of frame
            // options supplies the pick point for every impacted array.
            string uniqueId =
                _mechanicsService.GetUniqueMechanicalId(impactedSystemGroupArrayIds.FirstOrDefault());

            ArrayFrameOptionsDTO arrayFrameOptionsDto = _mechanicsService.GetArrayFrameOptions(uniqueId);

            if (arrayFrameOptionsDto != null && !string.IsNullOrEmpty(arrayFrameOptionsDto.PickPoint))
            {
                foreach (var id in impactedSystemGroupArrayIds)
                {
                    // For an impacted id "A1" the key is "A1 PickPoint".
                    string pickPointKey = $"{id} PickPoint";
                    properties.Add(pickPointKey, arrayFrameOptionsDto.PickPoint);
                }
            }
           
            // The group Z bottom is added only when the array uses its top position and the app
            // setting asks for Z bottom to be shown.
            if (useTopPosition && isZBottomPropertyRequired)
            {
                bool unitConversionRequired = _appSettingsService.UnitConversionRequired();
                // Resolves the group id itself, because the Z bottom is read per system group and
                // not per array.
                var systemGroupId = GetSystemGroupIdIfRequired(assetId);
                double groupPositionZ = _partialPropertyService.GetZBottomForGroup(systemGroupId);
                // The stored value is in meters; when conversion is on, 2 m becomes about 6.56 ft
                // before TruncateValue is applied.
                groupPositionZ = unitConversionRequired
                    ? (groupPositionZ.ConvertMetersToFeet()).TruncateValue()
                    : groupPositionZ;
                properties.Add("groupPositionZ", groupPositionZ);
            }

            if (properties.Count > 0)
            {
                // Property names are written in camelCase and the JSON is indented.
                JsonSerializerSettings serializationSettings = GetSerializerSettingsForProperties();
                var partialPropertyDto = new PartialPropertyDTO() { AssetId = assetId, Properties = properties };
                // The serialized partial properties travel as a string inside the DTO together
                // with the request id.
                PropertiesDTO propertiesDto = new PropertiesDTO(new PropertiesWithRequest()
                {
                    Properties = JsonConvert.SerializeObject(partialPropertyDto, serializationSettings),
                    RequestId = requestId
                }, "prediction.geometry.partialpropertyrecallwithoutrequestid", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(propertiesDto);
            }
            
        }

        /// <summary>
        /// An "sg_" id is already a system group id and is returned as is; any other id is treated
        /// as an array id and looked up.
        /// </summary>
        private string GetSystemGroupIdIfRequired(string assetId)
        {
            string systemGroupId = string.Empty;
            if (assetId.StartsWith("sg_"))
            {
                systemGroupId = assetId;
            }
            else
            {
                systemGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
            }

            return systemGroupId;
        }

        /// <summary>
        /// A new settings object is built on each call; nothing is cached between calls.
        /// </summary>
        private static JsonSerializerSettings GetSerializerSettingsForProperties()
        {
            var contractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };

            var serializationSettings = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };

            return serializationSettings;
        }

        /// <summary>
        /// Each asset is processed on its own with the same properties and request id. A failed
        /// status for one asset is reported for that asset and the loop moves on to the next.
        /// </summary>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            foreach(var assetId in assetIds)
            {
                UpdatePropertyModel(assetId, properties, requestId);
            }

        }

        /// <summary>
        /// Raises the properties-changed event for a single asset by wrapping the id in a one-item
        /// list, with the request id passed along.
        /// </summary>
        private void SendUpdatedPropertiesToFE(string systemGroupArrayId, string requestId)
        {
            _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs()
            {
                AssetIds = new List<string> { systemGroupArrayId},
                RequestId = requestId
            });
        }
        
        /// <summary>
        /// Each of the three messages is sent only when it has content; the solo-group message goes
        /// out if either the array or the group mute states changed.
        /// </summary>
        private void SendCircuitChangeResponsesToFE(List<CabinetOperationsResponse> muteAndSoloResponses,
            List<CabinetColorResponse> colorResponses, SoloResponse arrayGroupMuteStateChanges)
        {
            if (muteAndSoloResponses.Count > 0)
            {
                var cabinetOperationsResponseDto = new CabinetOperationResponseDto(muteAndSoloResponses,
                    "prediction.geometry.cabinetsmutesolostatechange", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(cabinetOperationsResponseDto);
            }

            if (colorResponses.Count > 0)
            {
                var cabinetColorResponseDto = new CabinetColorResponseDto(colorResponses,
                    "prediction.geometry.cabinetcolorchanged", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(cabinetColorResponseDto);
            }
            
            if(arrayGroupMuteStateChanges.ArrayMuteState.Count > 0 || arrayGroupMuteStateChanges.GroupMuteState.Count > 0)
            {
                var arrayGroupMuteStatesMessage = new SoloResponseDTO(arrayGroupMuteStateChanges,
                    "prediction.geometry.sologroup", "SUCCESS","");
                _solrozoManager.SendMessageAsync(arrayGroupMuteStatesMessage);
            }
        }
        /// <summary>
        /// Detaches the circuit-grouping handler that the constructor attached.
        /// </summary>
        ~LoudSpeakerPropertiesHandler()
        {
            _predictionEvents.CircuitGroupingChanged -= OnCircuitGroupingChange;
        }
    }
}
