using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionArrays.Param;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Property;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PredictionSystems;
using PropertiesEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Utilities.Logging;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    public partial class LoudSpeakerPropertiesHandler : ILoudSpeakerPropertiesHandler, IPropertyHandler
    {
        /// <summary>
        /// Handles property edits for loudspeaker arrays and system groups. It applies one change
        /// through the properties service, then pushes the refreshed state to the client and starts
        /// the follow-up recalculation. It subscribes to circuit grouping changes for its own
        /// lifetime.
        /// </summary>
        public LoudSpeakerPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, ILoudSpeakerPropertiesService loudSpeakerPropertiesService
            , IAppSettingsService appSettingsService, IArraySystemsService arraySystemsService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents, ILoudSpeakerRule loudSpeakerRule,
            IPartialPropertyService partialPropertyService)
        {
            _loudSpeakerPropertiesService = loudSpeakerPropertiesService;
            _appSettingsService = appSettingsService;
            _arraySystemsService = arraySystemsService;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
            // This subscription is removed only in the finalizer. The event source keeps a
            // reference to this handler through it.
            _predictionEvents.CircuitGroupingChanged += OnCircuitGroupingChange;
            _loudSpeakerRule = loudSpeakerRule;
            _partialPropertyService = partialPropertyService;
        }
        /// <summary>
        /// Only the first entry of the properties dictionary is applied, and any further entries
        /// are ignored. An empty dictionary yields a default pair whose Key is null, so the Equals
        /// call below throws.
        /// </summary>
        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            // An "openGALNELIX" request changes nothing here and sends nothing to the client.
            if (properties.FirstOrDefault().Key.Equals("openGALNELIX"))
            {
                return;
            }
            string systemGroupArrayId = assetId;

            // System group ids carry the "sg_" prefix. The change is applied through the first
            // array of the group. The original assetId is still used for the property refresh sent
            // to the client.
            if (assetId.StartsWith("sg_"))
            {
                systemGroupArrayId = _loudSpeakerRule.GetFirstArrayIdInSystemGroup(assetId);
            }
            // outParam describes what the change affected. Post-processing uses it to decide which
            // refreshes and events to fire.
            var ret = _loudSpeakerPropertiesService.PropertyChangedTransaction(systemGroupArrayId, properties.FirstOrDefault(), out var outParam);

            if (StatusCheck.IsSuccess(ret))
            {
                PostProcessingUpdatePropertyModel(assetId, systemGroupArrayId, requestId, outParam);
            }
            else
            {
                PredictionLogger.Error($"Array level property {properties.FirstOrDefault().Key} update is failed");
                // On failure the current properties are resent, so the client drops the value it
                // had optimistically shown.
                SendUpdatedPropertiesToFE(assetId, requestId);
                // A failed "totalCabinets" change gets its own notification. Every other failure
                // reports a generic operation failure.
                if (properties.FirstOrDefault().Key.Equals("totalCabinets"))
                {
                    SendErrorSignalRToFE("Mixed Array should have atleast one speaker");
                }
                else
                {
                    string message = $"Last operation failed. ";
                    _solrozoManager.SendMessageAsync(new FEResponseDTO("prediction.geometry.predictionoperationfailed", "FAILURE", message));
                }
            }
        }
        private void SendErrorSignalRToFE(string message)
        {
            var response = new FEResponseDTO("prediction.geometry.notificationmsg", "FAILURE", message);
            _solrozoManager.SendMessageAsync(response);
        }
        /// <summary>
        /// Rebuilds the default circuit group filter data for the arrays named in the event. The
        /// cast assumes the args are CircuitChangedEventArgs. Any other type gives null here and
        /// throws on the next line.
        /// </summary>
        private void OnCircuitGroupingChange(object sender, EventArgs args)
        {
            var circuitChangedEventArgs = args as CircuitChangedEventArgs;
            _arraySystemsService.RemoveAndAddDefaultCGFilterDataOnCGChange(circuitChangedEventArgs.SystemGroupArrayIds);
        }
        /// <summary>
        /// The order matters. Properties go out first, then stale SPL results are cleared before
        /// the group or array data is sent. Probes are removed before the recalculation or reload
        /// is fired. A null outParam skips all of it.
        /// </summary>
        private void PostProcessingUpdatePropertyModel(string assetId, string systemGroupArrayId, string requestId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            if (loudSpeakerPropertyUpdateOutParam != null)
            {
                SendPropertiesToFE(assetId, requestId, loudSpeakerPropertyUpdateOutParam);
                ClearQuickSplAndBoundaryPlanes(loudSpeakerPropertyUpdateOutParam);
                SendSystemGroupArrayResponseToFE(systemGroupArrayId, loudSpeakerPropertyUpdateOutParam);
                RemoveProbes(loudSpeakerPropertyUpdateOutParam);
                CallLoadArrays(loudSpeakerPropertyUpdateOutParam, requestId);
            }
        }
        private void ClearQuickSplAndBoundaryPlanes(LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Quick SPL and boundary planes are cleared only when an SPL recalculation will
            // follow. Results that need no recomputing stay in place.
            if (loudSpeakerPropertyUpdateOutParam.IsSplRequired)
            {
                var args = new ArrayChangedEventArgs { SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds };
                _predictionEvents.FireClearQuickSpl(this, args);
                _predictionEvents.FireClearBoundaryPlanes(this, args);
            }
        }
        private void RemoveProbes(LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Probes are removed only when the change leaves high-frequency 2D data.
            if (loudSpeakerPropertyUpdateOutParam.Acoustic2DData == Acoustic2DData.HighFrequency)
            {
                _loudSpeakerPropertiesService.RemoveProbesTransaction(loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds);
            }
        }
        /// <summary>
        /// Exactly one follow-up event fires, in priority order. An SPL change wins over an array
        /// reload, and an acoustic change is the fallback. The reload keeps the current properties
        /// because ReloadProperties is false.
        /// </summary>
        private void CallLoadArrays(LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, string requestId)
        {
            if (loudSpeakerPropertyUpdateOutParam.IsSplRequired)
            {
                var args = new SPLEventArgs
                {
                    Acoustic2DData = loudSpeakerPropertyUpdateOutParam.Acoustic2DData,
                    PropertyRequestId = requestId,
                    SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds,
                    UndoRedoActionName = loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo,
                    UpdateLocalDto = true,
                };
                _predictionEvents.FireSPLChangedEvent(this, args);
            }
            else if (loudSpeakerPropertyUpdateOutParam.IsLoadArrayRequired)
            {
                _predictionEvents.FireInitiateLoadArrayEvent(this, new LoadArraysRequestEventArgs { ReloadProperties = false, SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds, UndoRedoActionName = loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo });
            }
            else
            {
                _predictionEvents.FireAcousticChangedEvent(this,new UserActionEventArgs(loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo));
            }
        }
        private void SendSystemGroupArrayResponseToFE(string systemGroupArrayId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // A system group change resends the whole group list. Otherwise array data is sent
            // only when the service returned an event type for the client.
            if (loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged)
            {
                SystemGroupResponseDTO(systemGroupArrayId, loudSpeakerPropertyUpdateOutParam);
            }
            else
            {
                if (!string.IsNullOrEmpty(loudSpeakerPropertyUpdateOutParam.EventType))
                {
                    SystemGroupArrayResponseDTO(loudSpeakerPropertyUpdateOutParam);
                }
            }
        }
        private void SystemGroupArrayResponseDTO(LoudSpeakerPropertyUpdateOutParam outParam)
        {
            var array = _loudSpeakerPropertiesService.GetArraysData(outParam.ImpactedSystemGroupArrayIds);
            var response = new SystemGroupArrayResponseDTO(array, outParam.EventType, "SUCCESS", $"", outParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(response);
        }
        private void SystemGroupResponseDTO(string systemGroupArrayId, LoudSpeakerPropertyUpdateOutParam outParam)
        {
            var systemGroups = _loudSpeakerPropertiesService.GetSystemGroups(systemGroupArrayId);
            var response = new SystemGroupResponseDTO(systemGroups, outParam.EventType, "SUCCESS", $"", outParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(response);
        }
        /// <summary>
        /// The first parameter receives the original assetId, which may be a system group id.
        /// </summary>
        private void SendPropertiesToFE(string systemGroupArrayId, string requestId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // A full refresh takes precedence. Without one, only a "SpeakerAngle" change gets a
            // partial update, of the group Z position.
            if (loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired)
            {
                SendUpdatedPropertiesToFE(systemGroupArrayId, requestId);
            }
            else
            {
                if (loudSpeakerPropertyUpdateOutParam.PropertyKey == "SpeakerAngle")
                {
                    RefreshZBottomInPropertiesIfRequired(systemGroupArrayId, requestId);
                }
            }
        }

        /// <summary>
        /// Sends only "groupPositionZ" as a partial property. This happens only when the app
        /// settings enable Z-bottom for arrays and the array configuration uses the top position.
        /// </summary>
        private void RefreshZBottomInPropertiesIfRequired(string assetId, string requestId)
        {
            bool showZBottomForArrays = _appSettingsService.GetShowZBottomForArrays();
            var configuration = _arraySystemsService.GetConfiguration(assetId);
            var systemsConfiguration = EnumHelper.GetValueFromDescription<Configuration>(configuration);
            var isTopPosition = _loudSpeakerRule.UseTopPosition(systemsConfiguration);
            if (isTopPosition && showZBottomForArrays)
            {
                var serializerSettings = GetSerializerSettingsForProperties();
                Dictionary<string, object> propertyValues = new Dictionary<string, object>();
                bool isConversionRequired = _appSettingsService.UnitConversionRequired();
                string systemGroupId = GetSystemGroupIdIfRequired(assetId);
                var zBottom = _partialPropertyService.GetZBottomForGroup(systemGroupId);
                // The service value is in meters. It is converted to feet and truncated only when
                // unit conversion is on. For example, 3 m becomes about 9.84 ft before truncation.
                zBottom = (isConversionRequired ? (zBottom.ConvertMetersToFeet()).TruncateValue() : zBottom);
                propertyValues.Add("groupPositionZ", zBottom);
                var partialPropertyDTO = new PartialPropertyDTO { AssetId = assetId, Properties = propertyValues };
                var response = new PropertiesDTO(new PropertiesWithRequest { Properties = Newtonsoft.Json.JsonConvert.SerializeObject(partialPropertyDTO, serializerSettings), RequestId = requestId }, "prediction.geometry.partialpropertyrecallwithoutrequestid", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(response);
            }
        }

        /// <summary>
        /// Passes system group ids through unchanged and resolves array ids to their owning group.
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
        /// Uses camelCase so the keys in the serialized partial property DTO follow the naming the
        /// client reads.
        /// </summary>
        private static JsonSerializerSettings GetSerializerSettingsForProperties()
        {
            var defaultContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };

            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = defaultContractResolver,
                Formatting = Formatting.Indented
            };
            return serializerSettings;
        }
        /// <summary>
        /// Each asset is handled independently. One asset's failure sends its own failure messages
        /// and does not stop the rest.
        /// </summary>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            foreach (var assetId in assetIds)
            {
                UpdatePropertyModel(assetId, properties, requestId);
            }
        }
        private void SendUpdatedPropertiesToFE(string systemGroupArrayId, string requestId)
        {
            _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs { AssetIds = new List<string> { systemGroupArrayId }, RequestId = requestId });
        }

        /// <summary>
        /// Detaching here depends on the finalizer running. While the event source is alive and
        /// still holds the subscription, that will not happen.
        /// </summary>
        ~LoudSpeakerPropertiesHandler()
        {
            _predictionEvents.CircuitGroupingChanged -= OnCircuitGroupingChange;
        }
    }
}
