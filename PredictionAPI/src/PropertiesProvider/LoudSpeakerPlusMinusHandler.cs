/*
 * Batches loudspeaker plus/minus property edits and applies them once the edits stop arriving.
 * Each UpdateParameters call restarts a 500 ms timer and, under a lock, merges the JSON body into
 * UniqueParameters, keyed by loudspeaker id. When the timer fires, OnTimeElapsed takes the batch
 * and clears it under the same lock. It then applies every entry through
 * PropertyChangedTransaction and collects the impacted system group array ids.
 * PostProcessingArraysUpdate then sends the partial properties, array data and MELDAVEL viewpoints
 * as messages before firing the SPL changed event. UniqueParameters and the timer are the state
 * shared between request threads and the timer's thread-pool thread.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Property;
using PredictionSystems;
using PropertiesEngine;
using System.Collections.Concurrent;
using System.Timers;
using VenueSynthesisService.Interfaces;
using Solrozo;

namespace PredictionAPI.PropertiesProvider
{
    public class LoudSpeakerPlusMinusHandler : ILoudSpeakerPlusMinusHandler
    {
        private readonly ILoudSpeakerPropertiesService _loudSpeakerPropertiesService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly PropertySystemQueryHandler _queryHandler;
        private readonly IAssetIdService _assetIdService;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMeldavelMappingService _meldavelMappingService;
        private readonly IMeldavelPropertiesService _meldavelPropertiesService;

        /// <summary>
        /// Pending edits: loudspeaker id to its list of property name/value entries, at most one
        /// entry per property name, each with the request id of the call that last set it.
        /// </summary>
        ConcurrentDictionary<string, List<ParametersData>> UniqueParameters { get; set; }
        /// <summary>
        /// With a 500 ms interval, a burst of calls spaced under 500 ms apart yields one Elapsed,
        /// 500 ms after the last call; the handler stops the timer so it does not keep repeating.
        /// </summary>
        private readonly System.Timers.Timer UpdateParametersTimer = new System.Timers.Timer(500);
        /// <summary>
        /// Guards both the merge in UpdateParameters and the copy-and-clear in OnTimeElapsed, so no
        /// edit arrives between the copy and the Clear and gets dropped.
        /// </summary>
        private object _lockUpdateParameters = new object();

        public LoudSpeakerPlusMinusHandler(ILoudSpeakerPropertiesService loudSpeakerPropertiesService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents, PropertySystemQueryHandler queryHandler, IAssetIdService assetIdService, IArraySystemsService arraySystemsService, IMeldavelMappingService meldavelMappingService, IMeldavelPropertiesService meldavelPropertiesService)
        {
            _loudSpeakerPropertiesService = loudSpeakerPropertiesService;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
            _queryHandler = queryHandler;
            _assetIdService = assetIdService;
            _arraySystemsService = arraySystemsService;
            _meldavelMappingService = meldavelMappingService;
            _meldavelPropertiesService = meldavelPropertiesService;

            UniqueParameters = new ConcurrentDictionary<string, List<ParametersData>>();
            // Elapsed is raised on a thread-pool thread, so OnTimeElapsed runs concurrently with
            // incoming UpdateParameters calls.
            UpdateParametersTimer.Elapsed += OnTimeElapsed;
        }

        /// <summary>
        /// The body is JSON with propertyName and data, where data maps loudspeaker ids to new
        /// values; for example, two calls within 500 ms setting the same property on the same
        /// loudspeaker leave one entry carrying the second value and request id.
        /// </summary>
        public void UpdateParameters(string body, string requestId)
        {
            // The timer is restarted before the merge, so the flush is pushed back by every call,
            // even one still waiting for the lock.
            ReinitializeDebounce();
            lock (_lockUpdateParameters)
            {
                LoudspeakerParametersModel parametersModel = JsonConvert.DeserializeObject<LoudspeakerParametersModel>(body);
                foreach (var item in parametersModel.data)
                {
                    if (UniqueParameters.TryGetValue(item.Key, out var parameters))
                    {
                        // Matching is by property name only, so a later value for the same
                        // property on the same loudspeaker overwrites the earlier one instead of
                        // queuing both.
                        var existingParameter = parameters.FirstOrDefault(x => x.Key.Equals(parametersModel.propertyName));
                        if (existingParameter != null)
                        {
                            existingParameter.Value = item.Value;
                            existingParameter.RequestId = requestId;
                        }
                        else
                        {
                            // Another property for a loudspeaker already pending is appended to
                            // its list.
                            UniqueParameters[item.Key].Add(new ParametersData { Key = parametersModel.propertyName, Value = item.Value, RequestId = requestId });
                        }
                    }
                    else
                    {
                        // The first edit for a loudspeaker in this batch starts a new list.
                        UniqueParameters[item.Key] = new List<ParametersData>
                        {
                            new ParametersData { Key = parametersModel.propertyName, Value = item.Value, RequestId = requestId }
                        };
                    }
                }
            }
        }

        private void OnTimeElapsed(object source, ElapsedEventArgs e)
        {
            // The timer is stopped first, so only a later UpdateParameters call can start the next
            // flush.
            UpdateParametersTimer.Stop();
            ConcurrentDictionary<string, List<ParametersData>> copiedParameters = new ConcurrentDictionary<string, List<ParametersData>>();
            lock (_lockUpdateParameters)
            {
                foreach (var item in UniqueParameters)
                {
                    // The lists are moved over by reference; after Clear, new calls create fresh
                    // lists instead of touching these.
                    copiedParameters[item.Key] = item.Value;
                }
                UniqueParameters.Clear();
            }

            List<string> allArrayIds = new List<string>();
            // propertyKey, requestId and outParam end up holding the values from the last pair
            // processed, and these go on to the messages and the undo/redo name.
            string propertyKey = string.Empty;
            string requestId = string.Empty;
            LoudSpeakerPropertyUpdateOutParam? outParam = null;
            HashSet<string> loudSpeakers = new HashSet<string>();

            foreach (var item in copiedParameters)
            {
                foreach (var pair in item.Value)
                {
                    propertyKey = pair.Key;
                    // Each property of each loudspeaker runs in its own transaction, and outParam
                    // is replaced each time.
                    _loudSpeakerPropertiesService.PropertyChangedTransaction(item.Key, new KeyValuePair<string, string>(pair.Key, pair.Value), out outParam);
                    requestId = pair.RequestId;
                    allArrayIds.AddRange(outParam.ImpactedSystemGroupArrayIds);
                    loudSpeakers.Add(item.Key);
                }
            }

            List<string> uniqueImpactedArrayIds = allArrayIds.Distinct().ToList();
            // These are the impacted arrays that were not themselves edited, that is, arrays
            // changed only as a side effect of the edited loudspeakers.
            IEnumerable<string> symmetricalArrayIds = uniqueImpactedArrayIds.Except(loudSpeakers);

            // With an empty batch, allArrayIds is empty and outParam stays null;
            // PostProcessingArraysUpdate then does nothing, because it checks the count first.
            PostProcessingArraysUpdate(propertyKey, requestId, uniqueImpactedArrayIds, outParam, symmetricalArrayIds);
        }

        private void ReinitializeDebounce()
        {
            UpdateParametersTimer.Stop();
            UpdateParametersTimer.Start();
        }

        /// <summary>
        /// Order matters. For MELDAVEL setups the delays and gains are reset before the properties are
        /// read, so the messages carry the reset values. The SPL event fires last, after the front
        /// end has the new geometry.
        /// </summary>
        private void PostProcessingArraysUpdate(string propertyKey, string requestId, List<string> impactedArrayIds, LoudSpeakerPropertyUpdateOutParam outParam, IEnumerable<string> symmetricalArrayIds)
        {
            // No impacted arrays means no messages and no SPL event.
            if (impactedArrayIds.Count > 0)
            {
                string assetId = _assetIdService.SelectedAssetId;
                bool isMeldavel = _arraySystemsService.IsMeldavel(assetId);
                List<string> meldavelSystemGroupArrayIds = null;
                if (isMeldavel)
                {
                    // A selected asset id starting with "sg_" is already a system group id;
                    // otherwise it is treated as an array id and mapped to its group.
                    string systemGroupId = assetId.StartsWith("sg_") ? assetId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
                    // Resets the group's delays and returns all its array ids; the gain reset and
                    // the delay/gain properties both use this list.
                    meldavelSystemGroupArrayIds = _meldavelMappingService.ResetDelayAndGetAllArrayIds(systemGroupId);
                    ResetGainForMeldavel(meldavelSystemGroupArrayIds);
                }
                SendPartialPropertiesToFE(requestId, meldavelSystemGroupArrayIds, assetId, isMeldavel, symmetricalArrayIds);
                SendSystemGroupArrayResponseToFE(impactedArrayIds, outParam);
                // Only the first impacted array is used to find the MELDAVEL group for viewpoints.
                SendSignalRForMELDAVELViewPoints(impactedArrayIds[0], isMeldavel);
                CallLoadArrays(impactedArrayIds, propertyKey);
            }
        }

        /// <summary>
        /// Sets the cabinet gain of every unit in the MELDAVEL arrays to 0.
        /// </summary>
        private void ResetGainForMeldavel(List<string> meldavelSystemGroupArrayIds)
        {
            _arraySystemsService.UpdateCabinetGainForAllUnitsTransaction(meldavelSystemGroupArrayIds, 0d);
        }

        private void SendPartialPropertiesToFE(string requestId, List<string> meldavelSystemGroupArrayIds, string assetId, bool isMeldavel, IEnumerable<string> symmetricalArrayIds)
        {
            // The properties travel as camelCase, indented JSON inside a string field of the
            // message.
            DefaultContractResolver contractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };

            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };

            // Properties are queried only for the selected asset; GetPartialProperties then keeps
            // only those belonging to side-effect arrays.
            var propertyModels = _queryHandler.GetPartialPropertyModel(new List<string> { assetId });
            var partialProperties = GetPartialProperties(propertyModels, symmetricalArrayIds);
            if (isMeldavel)
            {
                // Adds the delay and gain properties, already reset above, to the same dictionary
                // before it is serialized.
                _meldavelPropertiesService.AddDelayAndGainPropertiesForMeldavel(meldavelSystemGroupArrayIds, partialProperties.Properties);
            }
            partialProperties.AssetId = assetId;
            PropertiesDTO properties = new PropertiesDTO(new PropertiesWithRequest { Properties = JsonConvert.SerializeObject(partialProperties, serializerSettings), RequestId = requestId }, "prediction.geometry.partialpropertyrecall", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(properties);
        }

        private void SendSystemGroupArrayResponseToFE(List<string> systemGroupArrayIds, LoudSpeakerPropertyUpdateOutParam outParam)
        {
            // outParam here comes from the last transaction of the batch, so its partial view
            // update goes out together with data for every impacted array.
            ArrayDataInfo datainfo = _loudSpeakerPropertiesService.GetArraysData(systemGroupArrayIds);

            SystemGroupArrayResponseDTO data = new SystemGroupArrayResponseDTO(datainfo, "prediction.geometry.systemgrouparraychanged", "SUCCESS", "", outParam.partialViewUpdateDTO);
            _solrozoManager.SendMessageAsync(data);
        }

        private void SendSignalRForMELDAVELViewPoints(string loudspeakerId, bool isMeldavel)
        {
            if (isMeldavel)
            {
                // The given id is mapped to its loudspeaker group, and that group's current
                // viewpoints are sent.
                string loudspeakerGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(loudspeakerId);
                SystemGroupDTO systemGroup = _arraySystemsService.GetSystemGroupClone(loudspeakerGroupId);
                var viewPointInfo = new ViewPointInfo
                {
                    LoudspeakerGroupId = loudspeakerGroupId,
                    ViewPoints = systemGroup.ViewPoints
                };
                var data = new ViewPointsResponseDTO(viewPointInfo, "prediction.geometry.updatedswviewpoints", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(data);
            }
        }

        private void CallLoadArrays(List<string> systemGroupArrayIds, string propertyName)
        {
            // The undo/redo name uses only the last property key of the batch, for example
            // "Updated p via -+ Button".
            _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs
            {
                SystemGroupArrayIds = systemGroupArrayIds,
                Acoustic2DData = Acoustic2DData.GeometryChanged,
                UndoRedoActionName = $"Updated {propertyName} via -+ Button",
                UpdateLocalDto = true
            });
        }

        private PartialPropertyDTO GetPartialProperties(Dictionary<string, Property> propertyModels, IEnumerable<string> symmetricalArrayIds)
        {
            var partialProperties = new PartialPropertyDTO();
            foreach (var property in propertyModels)
            {
                // A property key belongs to an array when its text before the first space is that
                // array's id, for example key "a b" under array "a"; a key without a space is
                // compared whole.
                if (symmetricalArrayIds.Contains(property.Key.Split(' ')[0]))
                {
                    partialProperties.Properties.Add(property.Key, property.Value.Value);
                }
            }
            return partialProperties;
        }

        ~LoudSpeakerPlusMinusHandler()
        {
            UpdateParametersTimer.Elapsed -= OnTimeElapsed;
        }
    }

    /// <summary>
    /// Shape of the UpdateParameters body; the lowercase names match its JSON fields.
    /// </summary>
    public class LoudspeakerParametersModel
    {
        public string propertyName { get; set; }
        public Dictionary<string, string> data { get; set; }
    }

    /// <summary>
    /// One pending property value for a loudspeaker, together with the request id of the call that
    /// set it.
    /// </summary>
    public class ParametersData
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string RequestId { get; set; }
    }

    public class ArrayAndProperty
    {
        public string LoudspeakerId { get; set; }
        public string PropertyKey { get; set; }
    }

}
