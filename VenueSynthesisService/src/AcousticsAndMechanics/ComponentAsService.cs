/*
 * Holds the current values of amplifier filter parameters for onboarded loudspeaker arrays and
 * answers panel requests to read, subscribe to, set and bump them. Writes changed filters back
 * through the data access layer. Parameter metadata comes from GALNELIX.json: ParameterInfo maps
 * group to parameter id to metadata, AmplifierInfo maps amp type to filter type to group, and
 * ParametersByAmp flattens both into "ampType/filterType/paramId" keys plus the system_group ids.
 * Values sit in ParameterValues under keys prefixed by the current array id and, for circuit-level
 * parameters, the circuit name; both are read from the system_group/array_id and circuit_id
 * values. A successful set stores the value, publishes it through the stored callback,
 * recalculates dependent parameters and marks it dirty, and DirtyParamMap's UpdateDB event later
 * calls SetFiltersDataToDB. All state fields are static, so every instance shares them, and
 * OnboardSelectedArray must run before an array's values can be found.
 */
using CommonSgfEnums;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json.Linq;
using PredictionDTO.CAS;
using PredictionDTO.FEResponse;
using PredictionDTO.Ucf;
using PredictionSystems;
using System;
using System.Text.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Utilities;
using VenueSynthesisDataAccess.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;
using DtoConverter = VenueSynthesisDataAccess.Acoustics.DtoConverter;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Every public entry point resolves a request's Id and Path into a metadata key, then into a
    /// value key, before it touches ParameterValues. The static fields below are shared by every
    /// instance.
    /// </summary>
    public class ComponentAsService : IComponentAsService
    {
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IArrayLoaderDataAccess _arrayLoaderDataAccess;

        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly IPredictionEvents _predictionEvents;
        /// <summary>
        /// Raised by the private SetParameterValue with the metadata key as sender, only when a
        /// system_group parameter changes. Each constructed instance adds its own
        /// CurrentSystemGroupVariables_Changed handler to it.
        /// </summary>
        public static event EventHandler? SystemVariablesChanged;
        /// <summary>
        /// Keys look like "arrayId/ampType/filter/param", "arrayId/circuit/ampType/filter/param",
        /// or the unprefixed keys of ABOVE_ALL and system_group parameters. Each constructor
        /// replaces the whole map with an empty one.
        /// </summary>
        private static ConcurrentDictionary<string, CASData>? ParameterValues;
        /// <summary>
        /// Keyed by the lowest linked array id, or by the independent id when an array is not
        /// linked, as chosen by IfLinkedGetLowestNumberedArrayId.
        /// </summary>
        private static ConcurrentDictionary<string, CurrentArrayInfoDTO>? ArrayInfo;
        /// <summary>
        /// Filled by RegisterFilters from the "param_group" section of GALNELIX.json, as group id
        /// to parameter id to metadata.
        /// </summary>
        private static Dictionary<string, Dictionary<string, LACPanelParameterEnhancedInfo>>? ParameterInfo;
        /// <summary>
        /// Filled by RegisterAmplifierTypes from the "amplifiers" section, as amp type to filter
        /// type to the group whose parameters that filter uses.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>>? AmplifierInfo;
        /// <summary>
        /// Built by LoadParametersForAmp, and used as the single lookup from a request key to
        /// metadata.
        /// </summary>
        private static Dictionary<string, LACPanelParameterEnhancedInfo>? ParametersByAmp;
        /// <summary>
        /// Set on every onboarding, and stripped from metadata keys so they can be matched against
        /// HasDependents.
        /// </summary>
        private static string? CurrentAmpType;
        /// <summary>
        /// Maps "/group/parent" to the "/group/dependent" keys whose values derive from it, built
        /// from the depends_on entries in RegisterFilters. It is created once for the type and only
        /// ever appended to.
        /// </summary>
        private static Dictionary<string, List<string>>? HasDependents = new Dictionary<string, List<string>>();
        /// <summary>
        /// Used by the static publish helpers and by attribute-change responses. Those paths call
        /// it without a null check, so SetCallBackFunc must run before any internal publish.
        /// </summary>
        private static Action<CASResponse>? CallBack;
        /// <summary>
        /// Applied by the private SetParameterValue to incoming p_type values: 0 is stored as 3, 1
        /// and 2 stay as they are, and any other value passes through unchanged.
        /// </summary>
        private Dictionary<int, int> _pTypeValueMap = new()
        {
            { 0,3 },
            { 1,1 },
            { 2,2 }
        };

        /// <summary>
        /// Wires the service and loads parameter metadata, then starts with empty value and array
        /// maps.
        /// </summary>
        public ComponentAsService(IPredictionEvents predictionEvents,
                                  ILoudspeakersDataAccess loudspeakersDataAccess,
                                  IArrayLoaderDataAccess arrayLoaderDataAccess,
                                  ILoudSpeakerRule loudSpeakerRule)
        {
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _arrayLoaderDataAccess = arrayLoaderDataAccess;
            _predictionEvents = predictionEvents;
            _loudSpeakerRule = loudSpeakerRule;
            // Must run before LoadParametersForAmp, which reads both the ParameterInfo and
            // AmplifierInfo maps this call fills.
            PrepareParamterInfoFromJSONFile();
            LoadParametersForAmp();
            // Values and array info from any earlier instance are dropped here, because these are
            // static fields replaced on construction.
            ParameterValues = new ConcurrentDictionary<string, CASData>();
            ArrayInfo = new ConcurrentDictionary<string, CurrentArrayInfoDTO>();
            SystemVariablesChanged += CurrentSystemGroupVariables_Changed;
            // Dirty-parameter sweeps raise UpdateDB, which writes the filter values collected in
            // ParameterValues through SetFiltersDataToDB.
            DirtyParamMap.UpdateDB += SetFiltersDataToDB;
            InMemoryEnumDescriptor.init();
        }

        /// <summary>
        /// Detaches this instance's handlers from the shared static events and clears every publish
        /// subscription, which other instances also share.
        /// </summary>
        ~ComponentAsService()
        {
            SystemVariablesChanged -= CurrentSystemGroupVariables_Changed;
            DirtyParamMap.UpdateDB -= SetFiltersDataToDB;
            ClearSubscriptions();
        }

        /// <summary>
        /// Request-driven methods take their own callback per call. This stored one serves
        /// publishes that come from internal changes such as dependent recalculation, master reset
        /// and bypass.
        /// </summary>
        public void SetCallBackFunc(Action<CASResponse> callback)
        {
            CallBack = callback;
        }

        #region Topic PARAMETER And SUBSCRIBE/UNSUBSCRIBE API
        /// <summary>
        /// Builds the generic error reply used whenever a request's path cannot be resolved to
        /// metadata or a value.
        /// </summary>
        private GALNELIX_ErrorResponse GetFailedToProcess(LACPanelRequest request)
        {
            var errorResponse = new GALNELIX_ErrorResponse(request);
            errorResponse.SetErrorMsg("Failed to process command for : " + request.Data.idInfo.Path);
            return errorResponse;
        }

        /// <summary>
        /// Returns the parameter's metadata, not its value, so it succeeds even before any array is
        /// onboarded. Paths with no metadata get the error reply. It has no awaits, so it runs
        /// synchronously.
        /// </summary>
        public async Task GetParamResponse(LACPanelRequest request, Action<CASResponse> callback)
        {
            var getParamResponse = new GALNELIX_GetParamResponse(request);
            var getParamResponseData = new LACPanelGetParamResponseInfo(request);
            LACPanelParameterEnhancedInfo? paramInfo = null;
            if (GetParameterInfo(request.Data.idInfo, ref paramInfo))
            {
                getParamResponseData.parentClassName = paramInfo._parentClassName;
                getParamResponseData.hcontrolInfo = paramInfo;
                getParamResponse.Data = getParamResponseData;
                callback(getParamResponse);
            }
            else
            {
                callback(GetFailedToProcess(request));
            }
        }

        /// <summary>
        /// When master bypass is on, the "dis" flag is appended to the metadata's flag list; when
        /// it is off, every flag on that list is cleared. If the path has no metadata, a response
        /// with empty info is still sent.
        /// </summary>
        private void SendAttributeChangeResponseForMasterBypass(LACPanelRequest request, bool masterBypassValue, Action<CASResponse> callback)
        {
            var getAttributeChangeResponse = new GALNELIX_GetAttributeChangeResponse(request);
            var attributeChangeResponse = new AttributeChangeResponseInfo();
            LACPanelParameterEnhancedInfo? paramInfo = null;
            if (GetParameterInfo(request.Data.idInfo, ref paramInfo))
            {
                attributeChangeResponse.hcontrolInfo = paramInfo;
                attributeChangeResponse.idInfo = request.Data.idInfo;

                if (masterBypassValue)
                {
                    attributeChangeResponse.hcontrolInfo._flags.Add("dis");
                }
                else
                {
                    attributeChangeResponse.hcontrolInfo._flags.Clear();
                }
            }

            getAttributeChangeResponse.Data = attributeChangeResponse;
            callback(getAttributeChangeResponse);
        }

        /// <summary>
        /// Only paths containing p_enable get a response, because master bypass affects only the
        /// enable controls. Every other path produces no callback at all.
        /// </summary>
        public async Task GetAttributeChangeResponseForMasterBypass(LACPanelRequest request, Action<CASResponse> callback)
        {
            if(request.Data.idInfo.Path.Contains("p_enable"))
            {
                SendAttributeChangeResponseForMasterBypass(request, GetMasterByPassParamValue(), callback);
            }
        }

        /// <summary>
        /// The value is read in the format the subscriber asked for, and p_enable is masked by
        /// master bypass inside GetParameterValue. If no value exists, for example before
        /// onboarding, the subscriber gets the error reply and nothing is registered.
        /// </summary>
        public async Task GetSubResponse(LACPanelRequest request, Action<CASResponse> callback)
        {
            var subscribeResponse = new GALNELIX_SubscribeResponse(request);
            var subscribeResponseData = LACPanelSubPubResponseInfo.GetSubResponseInfo(request);
            subscribeResponse.Data = subscribeResponseData;

            if (GetParameterValue(request.Data.idInfo, InMemoryEnumDescriptor.GetFormatEnum(subscribeResponseData.format), out object paramValue))
            {
                // The subscribe acknowledgement goes out first, then the template is registered
                // and the current value is published at once, so a new subscriber starts with a
                // value.
                callback(subscribeResponse);
                subscribeResponseData.value = paramValue;
                PubResponseTemplateMap.RegisterForPublish(request.Data.idInfo, subscribeResponseData);
                var request2 = new GALNELIX_Publish(request);
                request2.Data = subscribeResponseData;
                callback(request2);
            }
            else
            {
                callback(GetFailedToProcess(request));
            }

        }

        /// <summary>
        /// Removes only the template for the requested format. Other formats subscribed on the same
        /// path keep receiving publishes.
        /// </summary>
        public async Task GetUnSubResponse(LACPanelRequest request, Action<CASResponse> callback)
        {
            var UnSubResponse = new GALNELIX_UnSubscribeResponse(request);
            var UnsubResponseData = new LACPanelUnSubResponseInfo(request);
            if (PubResponseTemplateMap.Remove(request.Data.idInfo, InMemoryEnumDescriptor.GetFormatEnum(request.Data.format)))
            {
                UnSubResponse.Data = UnsubResponseData;
                callback(UnSubResponse);
            }
            else
            {
                callback(GetFailedToProcess(request));
            }

            // Unsubscribing from a path ending in array_id is treated as the panel closing,
            // whether or not the removal above succeeded.
            if (request.Data.idInfo.Path.EndsWith("array_id"))
            {
                Galnelix_Closed();
            }
        }

        /// <summary>
        /// Only JSON numbers, read as double, and strings are applied; any other kind leaves retVal
        /// false and nothing is published. A slope write that ByPassUpdatesForRestrictedData blocks
        /// is reported as success without storing, so the current slope is republished unchanged.
        /// </summary>
        public async Task<bool> SetParameterValue(IdInfo idInfo, JsonElement jsonElement, _FormatControl incomingFormatControl, Action<CASResponse> callback)
        {
            var retVal = false;
            if (ByPassUpdatesForRestrictedData(idInfo))
            {
                retVal = true;
            }
            else if (jsonElement.ValueKind == JsonValueKind.Number)
                retVal = SetParameterValue(GetParamKey(idInfo), jsonElement.GetDouble(), incomingFormatControl);
            else if (jsonElement.ValueKind == JsonValueKind.String)
                retVal = SetParameterValue(GetParamKey(idInfo), jsonElement.GetString(), incomingFormatControl);

            if (retVal)
            {
                await PublishParam(GetParamKey(idInfo));
                // The dependent recalculation is started without being awaited, so this method can
                // return before dependents are republished.
                TriggerRecalculateDependentParams(idInfo);
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// The bump is truncated to an int before CASData.BumpValue applies it with the parameter's
        /// step, min and max. Parameters that are unknown, read-only, or have no value for the
        /// current array report false.
        /// </summary>
        public async Task<bool> BumpParameterValue(IdInfo idInfo, double bumpValue, Action<CASResponse> callback)
        {
            bool retVal = false;
            var ampedParamKey = GetParamKey(idInfo);
            if (ByPassUpdatesForRestrictedData(idInfo))
            {
                retVal = true;
            }
            else if (GetParameterInfo(ampedParamKey, out var paramInfo) && paramInfo.IsWritable())
            {
                var valueForSet = GetParamKey(ampedParamKey, in paramInfo);
                if (ParameterValues.TryGetValue(valueForSet, out var dataValue) && dataValue.BumpValue((int)bumpValue, paramInfo._step, paramInfo._min, paramInfo._max))
                {
                    // A successful bump re-enables master reset and marks the value dirty, keyed
                    // like the set path: by the circuit name for circuit-level parameters,
                    // otherwise by the array id.
                    ParameterValues.AddOrUpdate(valueForSet, dataValue, (key, value) => dataValue);
                    SetMasterResetParam(_MasterReset.INTERNAL_ENABLE);
                    DirtyParamMap.AddParamForDbUpdate(GetCurrentSystemGroupId(),
                        paramInfo._paramLevel == _ParamLevel.CIRCUIT ? GetCurrentCircuitName() : GetCurrentSystemGroupId(),
                        valueForSet);
                    retVal = true;
                }
            }

            if (retVal)
            {
                await PublishParam(ampedParamKey);
                TriggerRecalculateDependentParams(idInfo);
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// For any path ending in p_slope, reads the sibling p_type through the same Id, so
        /// "/x/p_slope" checks "/x/p_type". The slope write is skipped only when that type value is
        /// exactly 1. A missing type value lets the write through.
        /// </summary>
        bool ByPassUpdatesForRestrictedData(IdInfo idInfo)
        {
            //Don't do slope updates for slope control, if type is selection control
            if (idInfo.Path.EndsWith("p_slope") && GetValue(new IdInfo(idInfo.Id, idInfo.Path.Replace("p_slope", "p_type")), out int typeValue))
            {
                return 1 == typeValue;
            }

            return false;
        }

        /// <summary>
        /// The overloads all end in the three-argument string version. A metadata key such as
        /// "Amp/f/p_q" becomes its value key with the array and circuit prefix.
        /// </summary>
        bool GetParamKeyForValueMap(IdInfo idInfo, out string keyForValueMap)
        {
            return GetParamKeyForValueMap(idInfo, out keyForValueMap, out LACPanelParameterEnhancedInfo paramInfo);
        }

        bool GetParamKeyForValueMap(string ampedParam, out string keyForValueMap)
        {
            return GetParamKeyForValueMap(ampedParam, out keyForValueMap, out LACPanelParameterEnhancedInfo paramInfo);
        }

        /// <summary>
        /// Returns true only when a value is stored under the resolved key. The key is still
        /// returned when metadata exists but the value is missing, and is empty when there is no
        /// metadata.
        /// </summary>
        bool GetParamKeyForValueMap(string ampedParam, out string keyForValueMap, out LACPanelParameterEnhancedInfo enhancedInfo)
        {
            if (GetParameterInfo(ampedParam, out enhancedInfo))
            {
                keyForValueMap = GetParamKey(ampedParam, in enhancedInfo);
                return ParameterValues.ContainsKey(keyForValueMap);
            }
            keyForValueMap = string.Empty;
            return false;
        }

        bool GetParamKeyForValueMap(IdInfo idInfo, out string keyForValueMap, out LACPanelParameterEnhancedInfo enhancedInfo)
        {
            var ampedParam = GetParamKey(idInfo);
            return GetParamKeyForValueMap(ampedParam, out keyForValueMap, out enhancedInfo);
        }

        /// <summary>
        /// Converts the request's Id and Path to a metadata key. The default triggeredBy "$" never
        /// matches a dependent, so a direct edit updates every dependent.
        /// </summary>
        async Task TriggerRecalculateDependentParams(IdInfo idInfo, string triggeredBy = "$")
        {
            await TriggerRecalculateDependentParams(GetParamKey(idInfo), triggeredBy);
        }

        /// <summary>
        /// Re-derives parameters that follow ampedParamKey and publishes them. A p_type change is
        /// handled by filter type, and every other parameter goes through the HasDependents graph.
        /// </summary>
        async Task TriggerRecalculateDependentParams(string ampedParamKey, string triggeredBy = "$")
        {
            //If type,change slope 
            if (ampedParamKey.EndsWith("p_type"))
            {

                if (GetValueFromParamKey(ampedParamKey, out float typeValue))
                {
                    // HighPassFilter recalculates the slope from the type value, which sets a
                    // default slope only when that value is 1. LowPassFilter only republishes the
                    // slope it already has. PEQ republishes bandwidth and then updates bandwidth's
                    // own dependents, passing the type key as triggeredBy.
                    switch ((EQFilterType)typeValue)
                    {
                        case EQFilterType.HighPassFilter:
                            var changedParamKey = ampedParamKey.Replace("p_type", "p_slope");
                            await TriggerRecalculateDependentParams(ampedParamKey, changedParamKey, typeValue);
                            break;
                        case EQFilterType.LowPassFilter:
                            await PublishParam(ampedParamKey.Replace("p_type", "p_slope"));
                            break;
                        case EQFilterType.PEQ:
                            var changedParamKey2 = ampedParamKey.Replace("p_type", "p_bandwidth");
                            await PublishParam(changedParamKey2);
                            await TriggerRecalculateDependentParams(changedParamKey2, ampedParamKey);
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                //check for any dependent params, update their values and trigger publish with new data
                var changedParamkey = ampedParamKey.Replace(CurrentAmpType, string.Empty);
                float parentParamValue;
                if (HasDependents.TryGetValue(changedParamkey, out var dependentParams) && GetValueFromParamKey(ampedParamKey, out parentParamValue))
                {
                    foreach (var dependentParam in dependentParams)
                    {
                        // Skips the parameter that started this step, so q changing bandwidth does
                        // not push a value back into q.
                        if (!triggeredBy.EndsWith(dependentParam))
                        {
                            var dependentParamKey = ampedParamKey.Replace(changedParamkey, dependentParam);
                            await TriggerRecalculateDependentParams(ampedParamKey, dependentParamKey, parentParamValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes one dependent from its parent's value, stores it, and cascades; the first
        /// argument is the parent's metadata key. The dependent's min and max are passed to
        /// SetValue. Recursion stops when the stored value does not change or no rule applies.
        /// </summary>
        async Task TriggerRecalculateDependentParams(string triggeredBy, string dependentParamKey, float parentParamValue)
        {
            float? dependentFrequecy = default;
            if (GetParamKeyForValueMap(dependentParamKey, out var valueMapKeyForDependent, out var enhancedInfo))
            {
                //If q changed and bandwidth is dependent param and current frequency value exist in value map
                if (triggeredBy.EndsWith("p_q") && dependentParamKey.EndsWith("p_bandwidth")
                    && GetValue(valueMapKeyForDependent.Replace("p_bandwidth", "p_frequency"), out float frequency))
                {
                    dependentFrequecy = frequency;
                }


                float valueForDependentParam = 0;
                if (GetDependentValue(triggeredBy, parentParamValue, dependentParamKey, dependentFrequecy, ref valueForDependentParam))
                {
                    var status = SetValue(valueMapKeyForDependent, _FormatControl.NUMBER, valueForDependentParam, enhancedInfo._min, enhancedInfo._max);
                    if (status != _SetStatus.NO_CHANGE)
                    {
                        await PublishParam(dependentParamKey);
                        // The parent key is passed as triggeredBy, so the next level skips
                        // recomputing the parameter that caused this change.
                        await TriggerRecalculateDependentParams(dependentParamKey, triggeredBy);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the derivation rules: an ITechHD asc gain gives frequency and slope from
        /// CASStaticData.I_TECH_ASC_MAP, q gives bandwidth, type 1 gives the default slope, and
        /// bandwidth gives q. It returns false, leaving the ref value untouched, when no rule
        /// matches or the gain has no map entry.
        /// </summary>
        bool GetDependentValue(string parentKey, float dataForKey, string dependentParamKey, float? frequency, ref float valueFordependentParamKey)
        {
            bool ret = false;
            if (parentKey.EndsWith("/asc/p_gain"))
            {
                // The gain is truncated to int before the lookup; the tuple's first item is the
                // frequency and its second the slope.
                if (parentKey.StartsWith("ITechHD") && CASStaticData.I_TECH_ASC_MAP.TryGetValue((int)dataForKey, out var tuple))
                {
                    if (dependentParamKey.EndsWith("p_frequency"))
                    {
                        valueFordependentParamKey = tuple.Item1;
                        ret = true;
                    }
                    else if (dependentParamKey.EndsWith("p_slope"))
                    {
                        valueFordependentParamKey = tuple.Item2;
                        ret = true;
                    }
                }
            }
            else if (parentKey.EndsWith("p_q"))
            {
                if (dependentParamKey.EndsWith("p_bandwidth"))
                {
                    valueFordependentParamKey = GetBandWidthFromQAndFrequency(dataForKey, (int)(frequency ?? 20000));
                    ret = true;
                }
            }
            else if (parentKey.EndsWith("p_type"))
            {
                if (dependentParamKey.EndsWith("p_slope") && 1 == (int)dataForKey)
                {
                    valueFordependentParamKey = CASConstants.DEFAULT_SLOPE_FOR_6_DB_OCTAVE;
                    ret = true;
                }
            }
            else if (parentKey.EndsWith("p_bandwidth"))
            {
                if (dependentParamKey.EndsWith("p_q"))
                {
                    valueFordependentParamKey = GetQFromBandWidth(dataForKey);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds one Filter per filter type of the amp, filled only with defaults from the
        /// metadata. It returns false with a null map for an unknown amp type and false when the
        /// amp has no filter types.
        /// </summary>
        public bool GetDefaultFilters(AmplificationType amplificationType, out Dictionary<string, Filter> defaultFilters)
        {
            if (AmplifierInfo.TryGetValue(amplificationType.ToString(), out var amplifierParams))
            {
                defaultFilters = new Dictionary<string, Filter>();
                foreach (var amplifierParamKeyValue in amplifierParams)
                {
                    if (!defaultFilters.ContainsKey(amplifierParamKeyValue.Key))
                    {
                        Filter filter = new();
                        var ampWithFilterName = amplificationType.ToString() + "/" + amplifierParamKeyValue.Key;
                        var paramKeysOnly = ParameterInfo[amplifierParamKeyValue.Value].Keys.ToList();
                        // p_type is applied first because UpdateFilter keeps slope, q and
                        // bandwidth only when the filter's Type matches.
                        if (paramKeysOnly.Contains("p_type") && ParametersByAmp.TryGetValue(ampWithFilterName + "/p_type", out var paramInfo))
                        {
                            UpdateFilter("p_type", paramInfo._defaultParamValue, ref filter);
                            paramKeysOnly.Remove("p_type");
                        }
                        foreach (var paramKey in paramKeysOnly)
                        {
                            string ampWIthFilterNameAndParam = ampWithFilterName + "/" + paramKey;
                            if (ParametersByAmp.TryGetValue(ampWIthFilterNameAndParam, out paramInfo))
                            {
                                // Apart from p_type, only ARRAY and CIRCUIT level defaults go into
                                // a filter. ABOVE_ALL and UNKNOWN parameters are left out.
                                if (paramInfo._paramLevel == _ParamLevel.ARRAY || paramInfo._paramLevel == _ParamLevel.CIRCUIT)
                                {
                                    UpdateFilter(paramKey, paramInfo._defaultParamValue, ref filter);
                                }
                            }
                        }
                        defaultFilters.Add(amplifierParamKeyValue.Key, filter);
                    }
                }
                return defaultFilters.Count > 0;
            }
            defaultFilters = null;
            return false;
        }

        /// <summary>
        /// Linked arrays share one set of stored values under the smallest id. LINQ Min on strings
        /// uses string ordering, so "10" comes before "9".
        /// </summary>
        private string IfLinkedGetLowestNumberedArrayId(CurrentArrayInfoDTO currentArrayInfo)
        {
            if (currentArrayInfo.LinkedArrayIds != null)
                return currentArrayInfo.LinkedArrayIds.Min();
            else
                return currentArrayInfo.IndependentOrMinLinkedArrayId;

        }
        /// <summary>
        /// Loads an array's filter values from storage into ParameterValues unless they are already
        /// there. An amp type missing from AmplifierInfo throws.
        /// </summary>
        private void UpdateParameterValuesFromDB(CurrentArrayInfoDTO currentArrayInfo)
        {
            if (!(AmplifierInfo.TryGetValue(currentArrayInfo.AmpType, out var ampParams)))
                throw new Exception("Unknown AmpType");

            //We pick a random param, to check if it already exists in paramvalues
            var randomParamFromAmp = ampParams.Keys.ElementAt(RandomNumberGenerator.GetInt32(ampParams.Keys.Count));
            // Looks up the parameter group under the randomly picked filter type's name. It builds
            // one p_enable key from that group, using a random circuit when p_enable is
            // circuit-level, and treats an existing value as a sign the array is already loaded.
            // The indexer throws if that group has no p_enable entry.
            if (ParameterInfo.TryGetValue(randomParamFromAmp, out var paramsFromLibrary))
            {
                var randomParamKey = "p_enable";
                var sampleItemKeyOfadvanceFilter = currentArrayInfo.SystemGroupId + "/" +
                    (paramsFromLibrary[randomParamKey]._paramLevel == _ParamLevel.CIRCUIT ? currentArrayInfo.CircuitInfo.CircuitGroups[RandomNumberGenerator.GetInt32(currentArrayInfo.CircuitInfo.CircuitGroups.Count)].CircuitName + "/" : "") +
                    currentArrayInfo.AmpType + "/" +
                    randomParamFromAmp + "/" +
                    randomParamKey;
                // Returning here keeps edits made since the last onboarding instead of overwriting
                // them from storage.
                if (ParameterValues.ContainsKey(sampleItemKeyOfadvanceFilter))
                    return;
            }
            var linkedArrayId = IfLinkedGetLowestNumberedArrayId(currentArrayInfo);
            // Filters are always read for the lowest linked id, so every array of a linked set
            // shares one stored copy.
            if (!_loudspeakersDataAccess.FetchFilters(linkedArrayId, out var galnelixFilters, out var ascFilter))
            {
                PredictionLogger.Information($"No filter data found for array :{currentArrayInfo.CircuitInfo.SystemGroupArrayId}");
                return; //Data not found
            }

            var consolidatedFilterList = new Dictionary<string, Filter>();
            // The asc entry is converted separately because storage keeps array size compensation
            // in its own structure.
            consolidatedFilterList.Add("asc", DtoConverter.ConvertToGALNELIXFilter(ref ascFilter));
            foreach (var filter in galnelixFilters)
            {
                // Keyed by filter name plus circuit group name, for example "peq1"+"C1" gives
                // "peq1C1". The first filter with a given key wins, and bandwidth is derived from
                // its QOrSlope and Frequency.
                var key = filter.FilterName + filter.CGName;
                if (!consolidatedFilterList.ContainsKey(key))
                {
                    filter.BandWidth = GetBandWidthFromQAndFrequency(filter.QOrSlope, filter.Frequency);
                    consolidatedFilterList.Add(key, filter);
                }
            }

            foreach (var ampType in ampParams)
            {
                var ampWithFilterName = currentArrayInfo.AmpType + "/" +
                         ampType.Key;
                foreach (var paramKey in ParameterInfo[ampType.Value].Keys)
                {
                    var ampParamFilterWithFilterName = ampWithFilterName + "/" + paramKey;
                    if (ParametersByAmp.TryGetValue(ampParamFilterWithFilterName, out var paramInfo))
                    {
                        CASData? data = null;
                        // ABOVE_ALL values are shared across arrays and use defaults only, stored
                        // under "Amp/filter/param" with no array prefix.
                        if (paramInfo._paramLevel == _ParamLevel.ABOVE_ALL)
                        {
                            data = GetTypeDependentCasData(paramInfo._defaultParamValue, ampParamFilterWithFilterName, paramInfo._formatControl);
                            ParameterValues.AddOrUpdate(ampParamFilterWithFilterName, data, (key, value) => data);
                        }
                        else
                        {
                            var parentKey = linkedArrayId + "/";
                            if (paramInfo._paramLevel == _ParamLevel.ARRAY)
                            {
                                // Array-level values come from the filter keyed by filter type
                                // alone. The indexer throws when storage returned no filter of
                                // that type.
                                data = GetCasData(ampType.Key, paramKey, consolidatedFilterList[ampType.Key],
                                        paramInfo._formatControl, paramInfo._defaultParamValue);
                                var id = parentKey + ampParamFilterWithFilterName;
                                ParameterValues.AddOrUpdate(id, data, (key, value) => data);
                            }
                            else if (paramInfo._paramLevel == _ParamLevel.CIRCUIT)
                            {
                                foreach (var circitGroup in currentArrayInfo.CircuitInfo.CircuitGroups)
                                {
                                    // With linked id "A1", circuit "C1", amp "Amp", filter "peq1"
                                    // and param "p_gain", this reads
                                    // consolidatedFilterList["peq1C1"] and stores under
                                    // "A1/C1/Amp/peq1/p_gain".
                                    data = GetCasData(ampType.Key, paramKey, consolidatedFilterList[ampType.Key + circitGroup.CircuitName],
                                        paramInfo._formatControl, paramInfo._defaultParamValue);
                                    var paramKeyValue = parentKey + circitGroup.CircuitName + "/" + ampParamFilterWithFilterName;
                                    ParameterValues.AddOrUpdate(paramKeyValue, data, (key, value) => data);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The lookups assume the dirty map's shape: array id, then circuit name or array id, then
        /// the filter types changed under it. This overload checks only whether the circuit or
        /// array entry exists.
        /// </summary>
        bool isFilterUpdated(Dictionary<string, Dictionary<string, HashSet<string>>> affectedGroupIds, string systemGroupId, string cgName)
        {
            return affectedGroupIds.TryGetValue(systemGroupId, out var cGGroup)
                  && cGGroup.ContainsKey(cgName);
        }

        /// <summary>
        /// True only when that exact filter type is recorded as changed for the array and circuit,
        /// or for the array id when the parameter is array-level.
        /// </summary>
        bool isFilterUpdated(Dictionary<string, Dictionary<string, HashSet<string>>> affectedGroupIds, string systemGroupId, string cgName,
                            string filterType)
        {
            return affectedGroupIds.TryGetValue(systemGroupId, out var cGGroup)
                  && cGGroup.TryGetValue(cgName, out var filterTypes)
                  && filterTypes.Contains(filterType);
        }

        /// <summary>
        /// Handles DirtyParamMap's UpdateDB event. The sender is the dirty map itself. Only filters
        /// recorded as changed are rebuilt from ParameterValues, with defaults filling any missing
        /// fields. Each rebuilt filter is copied to every symmetric linked array, then written to
        /// storage and to the local DTOs, after which SPL is refreshed.
        /// </summary>
        void SetFiltersDataToDB(object? sender, EventArgs e)
        {
            var uniqueArrayIds = (Dictionary<string, Dictionary<string, HashSet<string>>>)sender;
            var uniqueArrayIdList = uniqueArrayIds.Keys.ToList();
            if (uniqueArrayIdList.Count <= 0)
                return;
            var linkedArrayIdsToInAppForDb = new Dictionary<string, Dictionary<string, List<string>>>();
            foreach (var arrayId in uniqueArrayIdList)
            {
                if (ArrayInfo.TryGetValue(arrayId, out var curArrayInfo))
                {
                    // Groups dirty arrays by amp type and records, for each, the linked ids from
                    // the symmetry rule that receive copies of its filters.
                    var linkedArrayIds = _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(arrayId);
                    var indexedArrayIdsForLinking = new Dictionary<string, List<string>>();
                    indexedArrayIdsForLinking.Add(arrayId, linkedArrayIds);
                    if (!linkedArrayIdsToInAppForDb.ContainsKey(curArrayInfo.AmpType))
                    {
                        linkedArrayIdsToInAppForDb.Add(curArrayInfo.AmpType, indexedArrayIdsForLinking);
                    }
                    else
                    {
                        linkedArrayIdsToInAppForDb[curArrayInfo.AmpType].Add(arrayId, linkedArrayIds);
                    }
                }
            }

            var ascFilterList = new List<ArraySizeCompensation>();
            var galnelixFilterList = new List<Filter>();
            var impactedArrayIds = new List<string>();

            foreach (var ampType in linkedArrayIdsToInAppForDb)
            {
                // This list is cleared for each array of one amp type, so a filter key built for
                // one array is not reused for later arrays of that type.
                var consolidatedFilterList = new Dictionary<string, Filter>();
                foreach (var linkedArray in ampType.Value)
                {
                    consolidatedFilterList.Clear();
                    var filterBaseItemKey = linkedArray.Key;
                    // Every linked id counts as impacted even if none of this array's filters
                    // turns out to be dirty, so each one gets an SPL refresh and a master bypass
                    // write.
                    impactedArrayIds.AddRange(linkedArray.Value);
                    Filters galneLixFilters = new Filters();
                    if (ArrayInfo.TryGetValue(filterBaseItemKey, out var arrayInfoOfOriginalArray))
                    {
                        foreach (var filterBaseItem in arrayInfoOfOriginalArray.CircuitInfo.CircuitGroups)
                        {
                            // Only circuit groups with at least one change are listed, so
                            // circuit-level filters are rebuilt for those circuits only.
                            if (isFilterUpdated(uniqueArrayIds, filterBaseItemKey, filterBaseItem.CircuitName))
                            {
                                CircuitGroup cgId = new CircuitGroup();
                                cgId.Id = filterBaseItem.GetCircuitId().ToString();
                                cgId.Name = filterBaseItem.CircuitName;
                                galneLixFilters.CircuitGroup.Add(cgId);
                            }
                        }
                    }
                    foreach (var ampParams in AmplifierInfo[ampType.Key])
                    {
                        var filterType = ampParams.Key;
                        var paramGroup = ampParams.Value;
                        var ampWithFilterName = ampType.Key + "/" + filterType;
                        var paramKeysOnly = ParameterInfo[paramGroup].Keys;
                        foreach (var paramKey in paramKeysOnly)
                        {
                            if (ParametersByAmp.TryGetValue(ampWithFilterName + "/" + paramKey, out var paramInfo))
                            {
                                if (paramInfo._paramLevel == _ParamLevel.ARRAY)
                                {
                                    string parentKeyInValueMap = filterBaseItemKey + "/" + ampWithFilterName + "/";
                                    if (!consolidatedFilterList.ContainsKey(filterType))
                                    {
                                        // An array-level filter type with no recorded change ends
                                        // this filter type's parameter loop, and none of its
                                        // filters are built.
                                        if (!isFilterUpdated(uniqueArrayIds, filterBaseItemKey, filterBaseItemKey, filterType))
                                            break;
                                        var filter = GetGALNELIXFilterObject(filterBaseItemKey, filterType, "", 0);
                                        UpdateWithP_Type(paramGroup, ampWithFilterName, parentKeyInValueMap, ref filter);
                                        consolidatedFilterList.Add(filterType, filter);
                                    }
                                    if (!paramKey.Equals("p_type") && consolidatedFilterList.TryGetValue(filterType, out var filterForUpdate))
                                    {
                                        UpdateValueOrUseDefault(paramKey, parentKeyInValueMap,
                                                                paramInfo._defaultParamValue, ref filterForUpdate);
                                    }
                                }
                                else if (paramInfo._paramLevel == _ParamLevel.CIRCUIT)
                                {
                                    for (int i = 0; i < galneLixFilters.CircuitGroup.Count; i++)
                                    {
                                        CircuitGroup cgId = galneLixFilters.CircuitGroup[i];
                                        // Circuit values are read with the same prefix
                                        // UpdateParameterValuesFromDB stores them under, and each
                                        // filter is keyed by circuit id plus filter type.
                                        string parentKeyInValueMap = filterBaseItemKey + "/" + cgId.Name + "/" + ampWithFilterName + "/";
                                        if (!consolidatedFilterList.ContainsKey(cgId.Id + filterType))
                                        {
                                            if (!isFilterUpdated(uniqueArrayIds, filterBaseItemKey, cgId.Name, filterType))
                                                continue;

                                            var filter = GetGALNELIXFilterObject(filterBaseItemKey, filterType, cgId.Name, int.Parse(cgId.Id));
                                            UpdateWithP_Type(paramGroup, ampWithFilterName, parentKeyInValueMap, ref filter);
                                            consolidatedFilterList.Add(cgId.Id + filterType, filter);
                                        }
                                        if (!paramKey.Equals("p_type") && consolidatedFilterList.TryGetValue(cgId.Id + filterType, out var filterForUpdate))
                                        {
                                            UpdateValueOrUseDefault(paramKey, parentKeyInValueMap,
                                                                    paramInfo._defaultParamValue, ref filterForUpdate);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    foreach (var filter in consolidatedFilterList)
                    {
                        // Each built filter is copied to every linked id. The asc filter is
                        // converted to ArraySizeCompensation, and the others become Filter copies
                        // carrying the linked id.
                        foreach (var linkedArrayId in linkedArrayIdsToInAppForDb[ampType.Key][filterBaseItemKey])
                        {
                            if (filter.Key.Equals("asc"))
                            {
                                var ascFilter = filter.Value;
                                ascFilterList.Add(DtoConverter.ConvertToAsc(linkedArrayId, ref ascFilter));
                            }
                            else
                            {
                                var finalFilter = new Filter(filter.Value);
                                finalFilter.SystemGroupArrayId = linkedArrayId;
                                galnelixFilterList.Add(finalFilter);
                            }
                        }
                    }
                }
            }

            // Bypass is read once here and written to every impacted array after the filter
            // writes.
            var isMasterByPassOn = GetMasterByPassParamValue();

            _loudspeakersDataAccess.UpdateGalnelixFilters(galnelixFilterList);
            _loudspeakersDataAccess.UpdateArraySizeCompensation(ascFilterList);
            UpdateLocalDTOAndFireSPL(ascFilterList, galnelixFilterList, impactedArrayIds);
            UpdateMasterBypass(impactedArrayIds, isMasterByPassOn);
        }

        /// <summary>
        /// When filters were written, the local DTO collection is updated here and the SPL event is
        /// told not to update it again. With nothing written, the event is asked to do it.
        /// </summary>
        private void UpdateLocalDTOAndFireSPL(List<ArraySizeCompensation> ascFilterList, List<Filter> galnelixFilterList, List<string> impactedArrayIds)
        {
            bool updateLocalDto = false;
            if (ascFilterList.Any() || galnelixFilterList.Any())
            {
                _arrayLoaderDataAccess.UpdateFiltersInLocalArrayDTOCollection(ascFilterList);
                _arrayLoaderDataAccess.UpdateFiltersInLocalArrayDTOCollection(galnelixFilterList);
            }
            else
            {
                updateLocalDto = true;
            }
            if (impactedArrayIds.Count > 0)
            {
                // The SPL event fires on the thread pool, so the dirty-map sweep does not wait on
                // its listeners. It is skipped entirely when no array was impacted.
                Task.Run(() =>
                {
                    _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs { SystemGroupArrayIds = impactedArrayIds, UndoRedoActionName = "Updated GALNELIX filters", ReloadProperties = false, UpdateLocalDto = updateLocalDto });
                });
            }
        }

        /// <summary>
        /// Writes the same bypass flag to the in-memory array DTO and to storage for each id.
        /// </summary>
        private void UpdateMasterBypass(List<string> arrayIds, bool isMasterByPassOn)
        {
            foreach (var arrayId in arrayIds)
            {
                _arrayLoaderDataAccess.UpdateMasterBypassInLocal(arrayId, isMasterByPassOn);
                _loudspeakersDataAccess.UpdateMasterByPassValue(arrayId, isMasterByPassOn);
            }
        }

        private Filter GetGALNELIXFilterObject(string arrayId, string filterName, string cgName, int cgId)
        {
            return new Filter()
            {
                SystemGroupArrayId = arrayId,
                FilterName = filterName,
                CGName = cgName,
                CGId = cgId
            };
        }

        /// <summary>
        /// Skipped when the group has no p_type or the filter has no p_type metadata. The value
        /// comes from the value map under the given prefix, falling back to the default.
        /// </summary>
        private void UpdateWithP_Type(string paramGroup, string ampWithFilterName, string parentKeyInValueMap, ref Filter filter)
        {
            //Order is important. Always fetch P_type first and use it for other fields
            if (ParameterInfo[paramGroup].Keys.Contains("p_type")
                && ParametersByAmp.TryGetValue(ampWithFilterName + "/p_type", out var paramInfo))
            {
                UpdateValueOrUseDefault("p_type", parentKeyInValueMap,
                    paramInfo._defaultParamValue, ref filter);
            }
        }

        /// <summary>
        /// Falls back to the metadata default whenever the stored filter has no value for this
        /// parameter, for example a slope on a PEQ filter.
        /// </summary>
        private CASData GetCasData(string filterType, string dataKey, Filter filter, _FormatControl formatControl, object defaultValue)
        {
            var data = GetData(filterType, dataKey, filter, formatControl);
            return GetTypeDependentCasData(data != null ? data : defaultValue, dataKey, formatControl);
        }

        /// <summary>
        /// Picks the CASData subclass by the key's suffix, so frequency, gain, type, master reset,
        /// q and slope get their own value handling. Any other key gets the base class.
        /// </summary>
        private CASData GetTypeDependentCasData(object data, string dataKey, _FormatControl formatControl)
        {
            CASData casValueObject;
            if (dataKey.EndsWith("p_frequency"))
            {
                casValueObject = new FrequencyData(data);
            }
            else if (dataKey.EndsWith("p_gain"))
            {
                casValueObject = new GainData(data, formatControl);
            }
            else if (dataKey.EndsWith("p_type"))
            {
                casValueObject = new FilterTypeData(data, formatControl);
            }
            else if (dataKey.EndsWith("master_reset"))
            {
                casValueObject = new MasterResetData(data, formatControl);
            }
            else if (dataKey.EndsWith("p_q"))
            {
                casValueObject = new QData(data, formatControl);
            }
            else if (dataKey.EndsWith("p_slope"))
            {
                casValueObject = new SlopeData(data, formatControl);
            }
            else
            {
                casValueObject = new CASData(data, formatControl);
            }
            return casValueObject;
        }

        /// <summary>
        /// The value key is the prefix plus the parameter id, such as "A1/C1/Amp/peq1/" + "p_gain".
        /// The default is used when nothing is stored.
        /// </summary>
        private void UpdateValueOrUseDefault(string paramKey, string keyForValueMapWithoutParamKey,
            object defaultParamValue, ref Filter filter)
        {
            object data = null;
            if (!GetValue(keyForValueMapWithoutParamKey + paramKey, ref data))
            {
                data = defaultParamValue;
            }
            UpdateFilter(paramKey, data, ref filter);
        }

        /// <summary>
        /// Copies one parameter into a storage Filter. Slope and q share QOrSlope and are kept only
        /// for matching filter types, which is why p_type must already be set. Unknown parameter
        /// ids leave the filter unchanged.
        /// </summary>
        private void UpdateFilter(string paramKey, object paramValue, ref Filter galnelixFilter)
        {
            if (paramKey.Equals("p_gain"))
            {
                galnelixFilter.Gain = Convert.ToDouble(paramValue);
            }
            else if (paramKey.Equals("p_enable"))
            {
                galnelixFilter.IsEnabled = Convert.ToBoolean(paramValue);
            }
            else if (paramKey.Equals("p_frequency"))
            {
                galnelixFilter.Frequency = Convert.ToInt32(paramValue);
            }
            else if (paramKey.Equals("p_type"))
            {
                // A numeric type, or a numeric string, is stored directly. Any other string is
                // read as an EQFilterType description.
                if (int.TryParse(Convert.ToString(paramValue), out int value))
                    galnelixFilter.Type = value;
                else if (paramValue is string)
                {
                    galnelixFilter.Type = (int)EnumHelper.GetValueFromDescription<EQFilterType>(Convert.ToString(paramValue));
                }
            }
            else if (paramKey.Equals("p_slope"))
            {
                if (galnelixFilter.Type == (int)EQFilterType.HighPassFilter
                    || galnelixFilter.Type == (int)EQFilterType.LowPassFilter)
                {
                    galnelixFilter.QOrSlope = Convert.ToSingle(paramValue);
                }
            }
            else if (paramKey.Equals("p_q"))
            {
                if (galnelixFilter.Type == (int)EQFilterType.PEQ)
                {
                    galnelixFilter.QOrSlope = Convert.ToSingle(paramValue);
                }
            }
            else if (paramKey.Equals("p_bandwidth"))
            {
                if (galnelixFilter.Type == (int)EQFilterType.PEQ)
                    galnelixFilter.BandWidth = Convert.ToDouble(paramValue);
            }
        }


        /// <summary>
        /// The asc filter stores only gain and enable. Any other asc parameter except p_type is
        /// derived from the gain through the ITechHD asc map, and is 0 when the map has no entry
        /// for that gain. p_type returns null so the default applies.
        /// </summary>
        private object GetData(string filterType, string dataKey, Filter filter, _FormatControl formatControl)
        {
            object data = null;
            if (filterType.Contains("asc"))
            {
                if (dataKey.Contains("p_gain"))
                {
                    data = filter.Gain;
                }
                else if (dataKey.Contains("p_enable"))
                {
                    data = filter.IsEnabled;
                }
                else if (!dataKey.EndsWith("p_type"))
                {
                    float valueForDependentParam = 0;
                    GetDependentValue("ITechHD/asc/p_gain", (float)filter.Gain, dataKey, 0, ref valueForDependentParam);

                    data = valueForDependentParam;
                }
            }
            else
            {
                return GetData(dataKey, filter, formatControl);
            }

            return data;
        }

        /// <summary>
        /// Reads the filter field matching the parameter id exactly. It returns null for unknown
        /// ids and for slope, q or bandwidth on a filter type that does not use them.
        /// </summary>
        private object GetData(string dataKey, Filter filterBaseItem, _FormatControl formatControl)
        {
            object data = null;
            if (dataKey.Equals("p_gain"))
            {
                data = filterBaseItem.Gain;
            }
            else if (dataKey.Equals("p_enable"))
            {
                data = filterBaseItem.IsEnabled;
            }
            else if (dataKey.Equals("p_frequency"))
            {
                data = filterBaseItem.Frequency;
            }
            else if (dataKey.Equals("p_type"))
            {
                data = filterBaseItem.Type;
            }
            else if (dataKey.Equals("p_slope"))
            {
                if (filterBaseItem.Type == (int)EQFilterType.HighPassFilter
                    || filterBaseItem.Type == (int)EQFilterType.LowPassFilter)
                {
                    data = filterBaseItem.QOrSlope;
                }
            }
            else if (dataKey.Equals("p_q"))
            {
                if (filterBaseItem.Type == (int)EQFilterType.PEQ)
                {
                    data = filterBaseItem.QOrSlope;
                }
            }
            else if (dataKey.Equals("p_bandwidth"))
            {
                if (filterBaseItem.Type == (int)EQFilterType.PEQ)
                    data = filterBaseItem.BandWidth;
            }
            return data;
        }

        /// <summary>
        /// Converts a bandwidth N in octaves to Q = sqrt(2^N) / (2^N - 1), rounded to three
        /// decimals. N = 1 gives 1.414, and N = 0 gives positive infinity.
        /// </summary>
        private float GetQFromBandWidth(double bandWidth)
        {
            return (float)Math.Round((Math.Sqrt(Math.Pow(2, bandWidth)) / (Math.Pow(2, bandWidth) - 1)), 3);
        }

        /// <summary>
        /// Q is first rounded to one decimal. The band edges are f·(sqrt(1 + 1/(4Q²)) ∓ 1/(2Q)),
        /// and the result is log2 of their ratio. Frequency cancels in that ratio, so only Q
        /// matters: Q 1.414 rounds to 1.4, giving edges 1.419f and 0.7047f and a bandwidth of about
        /// 1.01 octaves.
        /// </summary>
        private float GetBandWidthFromQAndFrequency(double q, int frequency)
        {
            float truncQ = (float)Math.Round(q * 10) / 10;
            var lowerLimitFrequency = (float)(frequency * (Math.Sqrt(1 + 1 / (4 * Math.Pow(truncQ, 2))) - 1 / (2 * (truncQ))));
            var upperLimitFrequency = (float)(frequency * (Math.Sqrt(1 + 1 / (4 * Math.Pow(truncQ, 2))) + 1 / (2 * (truncQ))));
            return ((float)Math.Round(Math.Log10(upperLimitFrequency / lowerLimitFrequency) / Math.Log10(2), 3));
        }

        /// <summary>
        /// Makes the given array current: it records its info, resets system values when the array
        /// changes, applies its master bypass, and loads its filter values. Requires
        /// "system_group/master_bypass" metadata.
        /// </summary>
        public bool OnboardSelectedArray(CurrentArrayInfoDTO currentArrayInfo)
        {
            ArrayInfo.AddOrUpdate(IfLinkedGetLowestNumberedArrayId(currentArrayInfo), currentArrayInfo, (key, value) => currentArrayInfo);
            CurrentAmpType = currentArrayInfo.AmpType;

            // Switching to another array resets every system_group value to its default, including
            // array_id and circuit_id.
            if (!currentArrayInfo.IndependentOrMinLinkedArrayId.Equals(GetCurrentSystemGroupId()))
            {
                ResetSystemGroupParams();
            }
            ParametersByAmp.TryGetValue("system_group/master_bypass", out var paramInfoForMasterByPass);
            // Bypass comes from the array DTO as 0 or 1 and overwrites whatever bypass value was
            // held before.
            var bypassData = new CASData(Convert.ToInt32(currentArrayInfo.IsMasterBypassEnabled), paramInfoForMasterByPass._formatControl);
            ParameterValues.AddOrUpdate("system_group/master_bypass", bypassData, (key, value) => bypassData);
            UpdateParameterValuesFromDB(currentArrayInfo);

            // Flushes pending changes so anything dirty is written before further edits are made
            // on the new array.
            DirtyParamMap.UpdateDBWithChangedParams(_SweepType.APP_SWEEP);
            return true;
        }



        #endregion

        /// <summary>
        /// The key has the form Id + Path, without any array or circuit prefix.
        /// </summary>
        private bool GetParameterInfo(string ampedParam, out LACPanelParameterEnhancedInfo paramInfo)
        {
            return ParametersByAmp.TryGetValue(ampedParam, out paramInfo);
        }


        private bool GetParameterInfo(IdInfo idInfo, ref LACPanelParameterEnhancedInfo enhancedInfo)
        {
            return GetParameterInfo(GetParamKey(idInfo), out enhancedInfo);
        }


        /// <summary>
        /// Its Id + Path gives "system_group/master_reset", the same key the value map uses.
        /// </summary>
        private IdInfo GetMasterResetIdInfo()
        {
            return new IdInfo("system_group", "/master_reset");
        }

        /// <summary>
        /// DISABLED is stored as a number and published when it changes. INTERNAL_ENABLE is stored
        /// with range 0 to 1 and published only on an actual change, so a run of edits publishes it
        /// once. Any other status is ignored.
        /// </summary>
        private void SetMasterResetParam(_MasterReset resetStatus)
        {
            switch (resetStatus)
            {
                case _MasterReset.DISABLED:
                    SetAndPublish(GetMasterResetIdInfo(), resetStatus);
                    break;
                case _MasterReset.INTERNAL_ENABLE:
                    if (GetParameterInfo("system_group/master_reset", out var paramEnhInfo)
                       && _SetStatus.UPDATED == SetValue("system_group/master_reset", paramEnhInfo._formatControl, (short)resetStatus, 0, 1))
                    {
                        PublishParam("system_group/master_reset", paramEnhInfo, new MasterResetData(resetStatus, paramEnhInfo._formatControl));
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each value is replaced with a new default object. No SystemVariablesChanged event fires,
        /// so master reset and bypass handlers do not run.
        /// </summary>
        private void ResetSystemGroupParams()
        {
            //Reset System level params to defaults
            Dictionary<string, LACPanelParameterEnhancedInfo> sysParams = new Dictionary<string, LACPanelParameterEnhancedInfo>();
            if (ParameterInfo.TryGetValue("system_group", out sysParams))
            {
                foreach (var sysParam in sysParams)
                {
                    var casValueObject = GetTypeDependentCasData(sysParam.Value._defaultParamValue, sysParam.Key, sysParam.Value._formatControl);
                    ParameterValues.AddOrUpdate(sysParam.Key, casValueObject, (key, value) => casValueObject);
                }
            }
        }



        /// <summary>
        /// Returns -1 when no master reset value is stored.
        /// </summary>
        private _MasterReset GetMasterResetParamValue()
        {
            object data = (short)-1;
            GetValue("system_group/master_reset", ref data);
            return (_MasterReset)data;
        }

        /// <summary>
        /// Returns false when no bypass value is stored, so enables publish unmasked.
        /// </summary>
        static bool GetMasterByPassParamValue()
        {
            object data = false;
            GetValue("system_group/master_bypass", ref data);
            return Convert.ToBoolean(data);
        }

        /// <summary>
        /// Without a stored array id this returns the text of a plain object, which matches no
        /// array id or key prefix.
        /// </summary>
        static string GetCurrentSystemGroupId()
        {
            object data = new object();
            GetValue("system_group/array_id", ref data);
            return data.ToString();
        }

        static string GetCurrentCircuitName()
        {
            object data = new object();
            GetValue("system_group/circuit_id", ref data);
            return data.ToString();
        }

        /// <summary>
        /// System group parameters keep their own ids as keys, and amp parameters become
        /// "ampType/filterType/paramId". When keys repeat, the first entry added wins.
        /// </summary>
        private void LoadParametersForAmp()
        {
            ParametersByAmp = new Dictionary<string, LACPanelParameterEnhancedInfo>();
            Dictionary<string, LACPanelParameterEnhancedInfo>? paramsFromSys = new Dictionary<string, LACPanelParameterEnhancedInfo>();
            if (ParameterInfo.TryGetValue("system_group", out paramsFromSys))
            {
                foreach (var systemParam in paramsFromSys)
                {
                    ParametersByAmp[systemParam.Key] = systemParam.Value;
                }
            }
            foreach (var ampGroup in AmplifierInfo)
            {
                foreach (var ampType in ampGroup.Value)
                {
                    var ampWithFilterName = ampGroup.Key + "/" + ampType.Key;
                    foreach (var paramKeysPerAmp in ParameterInfo[ampType.Value])
                    {
                        if (!ParametersByAmp.ContainsKey(ampWithFilterName + "/" + paramKeysPerAmp.Key))
                        {
                            ParametersByAmp.Add(ampWithFilterName + "/" + paramKeysPerAmp.Key, paramKeysPerAmp.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Path carries the leading "/", so Id "Amp" and Path "/peq1/p_gain" give
        /// "Amp/peq1/p_gain".
        /// </summary>
        private string GetParamKey(IdInfo idInfo)
        {
            return idInfo.Id + idInfo.Path;
        }

        /// <summary>
        /// Copies a circuit-level value to every other circuit of the current array. It swaps the
        /// current circuit name in the value key for each other name and marks each copy dirty. The
        /// copies are not published.
        /// </summary>
        private void SetParamValueForNonCurrentCircuits(string ampedParam, object valueToSet, LACPanelParameterEnhancedInfo paramInfo)
        {
            if (ArrayInfo.TryGetValue(GetCurrentSystemGroupId(), out var currArray))
            {
                var curCircuit = GetCurrentCircuitName();
                if (GetParamKeyForValueMap(ampedParam, out string valueKeyInCircuitSpecficFormat))
                {
                    foreach (var circutInfo in currArray.CircuitInfo.CircuitGroups)
                    {
                        if (curCircuit.Equals(circutInfo.CircuitName))
                        {
                            continue;
                        }
                        string circuitSpecificKeyInValueMap = valueKeyInCircuitSpecficFormat.Replace(curCircuit, circutInfo.CircuitName);
                        SetValue(circuitSpecificKeyInValueMap, paramInfo._formatControl, valueToSet, paramInfo._min, paramInfo._max);
                        DirtyParamMap.AddParamForDbUpdate(GetCurrentSystemGroupId(), circutInfo.CircuitName, circuitSpecificKeyInValueMap);
                    }
                }
            }
        }


        /// <summary>
        /// Stores the value as a number and publishes only when it changed and the value can be
        /// read back.
        /// </summary>
        private void SetAndPublish(IdInfo idInfo, object valueToSet)
        {
            if (GetParamKeyForValueMap(idInfo, out var valueKeyForParam, out var paramInfo)
                    && SetValue(valueKeyForParam, _FormatControl.NUMBER, valueToSet, paramInfo._min, paramInfo._max) != _SetStatus.NO_CHANGE
                    && ParameterValues.TryGetValue(valueKeyForParam, out var data))
            {
                PublishParam(GetParamKey(idInfo), paramInfo, data);
            }
        }

        /// <summary>
        /// Sends one publish for each format a subscriber registered on the key, converting the
        /// value to that format with the parameter's precision, range and class. Each registered
        /// template object gets the new value set on it before sending. Nothing is sent when the
        /// key has no subscribers.
        /// </summary>
        private static void PublishParam(string paramKey, LACPanelParameterEnhancedInfo paramInfo, CASData paramData)
        {
            GALNELIX_Publish request = new GALNELIX_Publish();
            if (PubResponseTemplateMap.TryGetValue(paramKey, out var respValueForPub))
            {
                var formats = respValueForPub.Keys;
                foreach (var format in formats)
                {
                    object value = new object();
                    if (paramData.GetValue(format, ref value, paramInfo._decimalPrecision, paramInfo._min, paramInfo._max, paramInfo._class))
                    {
                        request.Data = respValueForPub[format];
                        request.Data.value = value;
                        CallBack(request);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the key has no metadata or no value for the current array or circuit.
        /// </summary>
        private async Task<bool> PublishParam(string paramKey)
        {
            if (ParametersByAmp.TryGetValue(paramKey, out var paramInfo)
                  && ParameterValues.TryGetValue(GetParamKey(paramKey, in paramInfo), out var data))
            {
                if (paramKey.Contains("p_enable"))
                {
                    // With bypass on, a clone set to 0 is published, so subscribers see the enable
                    // as off while the stored setting is kept for when bypass ends.
                    if (GetMasterByPassParamValue())
                    {
                        var copiedData = data.Clone() as CASData;
                        copiedData.SetValue(copiedData.GetOriginalFormat(), 0, 0, 1, "");
                        PublishParam(paramKey, paramInfo, copiedData);
                    }
                    else
                    {
                        PublishParam(paramKey, paramInfo, data);
                    }

                    // Every enable publish is followed by an attribute change carrying the bypass
                    // state, so the panel's disabled flag stays in step with the value.
                    var getAttributeChangeRequest = new LACPanelRequest { Data = new LACPanelDataInfo(), Topic = "PARAMETER" };
                    SendAttributeChangeResponse(paramKey, GetMasterByPassParamValue(), getAttributeChangeRequest);
                }
                else
                {
                    PublishParam(paramKey, paramInfo, data);
                }
                return true;
            }
            return false;
        }

        public void ClearSubscriptions()
        {
            PubResponseTemplateMap.Clear();
        }

        /// <summary>
        /// Also drops values that are not array-scoped, such as system_group and ABOVE_ALL entries.
        /// </summary>
        public void DropAllArrays()
        {
            ParameterValues.Clear();
            ArrayInfo.Clear();
        }

        /// <summary>
        /// Removes each known array's info, then every value whose key begins with a removed id up
        /// to the first "/". Unknown ids are ignored.
        /// </summary>
        public void DropRemovedArrays(List<string> arrayIds)
        {
            HashSet<string> delArrayIds = new HashSet<string>();
            foreach (string arrayId in arrayIds)
            {
                if (ArrayInfo.ContainsKey(arrayId))
                {
                    delArrayIds.Add(arrayId);
                    if (!ArrayInfo.TryRemove(arrayId, out _))
                    {
                        PredictionLogger.Information("Unable to clear data for deleted array. A new array with same id may have undefined behaviour");
                    }
                }
            }

            if (delArrayIds.Count > 0)
            {
                foreach (var key in ParameterValues.Keys)
                {
                    if (delArrayIds.Contains(key.Substring(0, key.IndexOf("/"))))
                    {
                        if (!ParameterValues.TryRemove(key, out _))
                        {
                            PredictionLogger.Information("Unable to clear data for deleted array. A new array with same id may have undefined behaviour");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pending GALNELIX changes are written before the values are dropped. Values are reloaded from
        /// storage on the next onboarding.
        /// </summary>
        private void Galnelix_Closed()
        {
            DirtyParamMap.UpdateDBWithChangedParams(_SweepType.APP_SWEEP_ON_CLOSE);
            // Subscriptions are cleared before the values, so no publish goes out while the map is
            // being emptied.
            ClearSubscriptions();
            ParameterValues.Clear();
        }

        /// <summary>
        /// Restores the default of every non-system parameter of every amp type, publishing and
        /// recalculating dependents as it goes. Each set passes internalSet, so master reset is not
        /// switched back on during the reset.
        /// </summary>
        private async Task<bool> PerformMasterReset()
        {
            foreach (var param in ParametersByAmp)
            {
                if (param.Value._parentClassName != "system_group")
                {
                    SetParameterValue(param.Key, param.Value._defaultParamValue, param.Value._formatControl, true);
                    await PublishParam(param.Key);
                    await TriggerRecalculateDependentParams(param.Key);
                    if (param.Value._paramLevel == _ParamLevel.CIRCUIT)
                    {
                        // Circuit-level defaults are also copied to the other circuits of the
                        // current array, since the set above reaches only the current circuit.
                        SetParamValueForNonCurrentCircuits(param.Key, param.Value._defaultParamValue, param.Value);
                    }
                }
            }
            // Master reset is marked done, and every dirty value collected during the reset is
            // flushed in one sweep.
            SetMasterResetParam(_MasterReset.DISABLED);
            DirtyParamMap.UpdateDBWithChangedParams(_SweepType.APP_SWEEP);
            return true;
        }

        /// <summary>
        /// Changes only what subscribers see for each p_enable; stored enable values are untouched.
        /// The bypass key is marked dirty under the current array id and then flushed.
        /// </summary>
        private async Task<bool> PerformMasterByPass(bool value)
        {
            foreach (var param in ParametersByAmp)
            {
                if (param.Value._parentClassName != "system_group" && param.Key.Contains("p_enable"))
                {
                    await PublishParamForMasterBypass(param.Key, value);
                }
            }
            DirtyParamMap.AddParamForDbUpdate(GetCurrentSystemGroupId(), GetCurrentSystemGroupId(), "system_group/master_bypass");
            DirtyParamMap.UpdateDBWithChangedParams(_SweepType.APP_SWEEP);
            return true;
        }

        /// <summary>
        /// Same as the enable branch of PublishParam, but uses the given bypass state instead of
        /// reading it back.
        /// </summary>
        private async Task<bool> PublishParamForMasterBypass(string paramKey, bool value)
        {
            if (ParametersByAmp.TryGetValue(paramKey, out var paramInfo)
                  && ParameterValues.TryGetValue(GetParamKey(paramKey, in paramInfo), out var data))
            {
                if (value)
                {
                    var copiedData = data.Clone() as CASData;
                    copiedData.SetValue(data.GetOriginalFormat(), 0, 0, 1, "");
                    PublishParam(paramKey, paramInfo, copiedData);
                }
                else
                {
                    PublishParam(paramKey, paramInfo, data);
                }

                var getAttributeChangeRequest = new LACPanelRequest { Data = new LACPanelDataInfo(), Topic = "PARAMETER" };
                SendAttributeChangeResponse(paramKey, value, getAttributeChangeRequest);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits the metadata key at its first "/", which reverses GetParamKey:
        /// "Amp/peq1/p_enable" gives Id "Amp" and Path "/peq1/p_enable".
        /// </summary>
        private void SendAttributeChangeResponse(string paramKey, bool masterBypassValue, LACPanelRequest request)
        {
            string[] paramKeyVals = paramKey.Split("/", 2);
            request.Data.idInfo = new IdInfo()
            {
                Id = paramKeyVals[0],
                Path = "/" + paramKeyVals[1]
            };
            SendAttributeChangeResponseForMasterBypass(request, masterBypassValue, CallBack);
        }

        /// <summary>
        /// Does nothing without subscribers. UNKNOWN as the level republishes only parameters whose
        /// level is UNKNOWN.
        /// </summary>
        private async Task<bool> RepublishParams(_ParamLevel paramLevel)
        {
            if (PubResponseTemplateMap.HasSubscribers())
            {
                foreach (var param in ParametersByAmp)
                {
                    if (param.Value._paramLevel == paramLevel)
                    {
                        await PublishParam(param.Key);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs after a system_group value has already been stored, with its metadata key as
        /// sender. The tasks started here are not awaited.
        /// </summary>
        void CurrentSystemGroupVariables_Changed(object? sender, EventArgs e)
        {
            var paramKey = sender.ToString();
            if (paramKey.Equals("system_group/master_reset"))
            {
                // Master reset runs only when the panel set the value to RESET_FROM_FE. Internal
                // enables and disables take no action here.
                if (GetMasterResetParamValue() == _MasterReset.RESET_FROM_FE)
                {
                    PerformMasterReset();
                }
            }
            else if (paramKey.Equals("system_group/master_bypass"))
            {
                PerformMasterByPass(GetMasterByPassParamValue());
            }
            else
            {
                var paramLevel = _ParamLevel.UNKNOWN;
                // Pending edits are flushed first, then circuit-level parameters are republished,
                // because their value keys now resolve to the new circuit.
                if (paramKey.Equals("system_group/circuit_id"))
                {
                    paramLevel = _ParamLevel.CIRCUIT;
                    DirtyParamMap.UpdateDBWithChangedParams(_SweepType.APP_SWEEP);
                }
                else if (paramKey.Equals("system_group/array_id"))
                {
                    paramLevel = _ParamLevel.ARRAY;
                }

                RepublishParams(paramLevel);
            }
        }

        /// <summary>
        /// Builds the value key from a metadata key. ARRAY level gives "A1/Amp/peq1/p_gain",
        /// CIRCUIT level gives "A1/C1/Amp/peq1/p_gain", and system_group, ABOVE_ALL and UNKNOWN
        /// keys are returned unchanged.
        /// </summary>
        private static string GetParamKey(string ampedParam, in LACPanelParameterEnhancedInfo paramInfo)
        {
            string key = string.Empty;
            if (paramInfo._paramLevel != _ParamLevel.UNKNOWN
                && paramInfo._parentClassName != "system_group"
                && paramInfo._paramLevel != _ParamLevel.ABOVE_ALL)
            {
                key = key + GetCurrentSystemGroupId() + "/";
                if (paramInfo._paramLevel == _ParamLevel.CIRCUIT)
                {
                    key = key + GetCurrentCircuitName() + "/";
                }
            }
            key += ampedParam;
            return key;
        }

        /// <summary>
        /// Reads the value converted to the requested format. For p_enable the result is multiplied
        /// by 0 when bypass is on and by 1 when it is off, so a stored 1 reads as 0 under bypass.
        /// </summary>
        private bool GetParameterValue(IdInfo idInfo, _FormatControl valueFormat, out object paramValue)
        {
            var ampedParam = GetParamKey(idInfo);
            if (ParametersByAmp.TryGetValue(ampedParam, out var paramInfo)
                && ParameterValues.TryGetValue(GetParamKey(ampedParam, in paramInfo), out var data))
            {
                paramValue = new object();
                data.GetValue(valueFormat, ref paramValue, paramInfo._decimalPrecision, paramInfo._min, paramInfo._max, paramInfo._class);
                var paramKey = GetParamKey(ampedParam, in paramInfo);
                if (paramKey.Contains("p_enable"))
                {
                    paramValue = Convert.ToInt32(!GetMasterByPassParamValue()) * Convert.ToInt32(paramValue);
                }
                return true;
            }
            paramValue = null;
            return false;
        }

        /// <summary>
        /// Reads the incoming value as a number. Inside the range and not exactly at an end, it
        /// snaps to the step; outside the range, it is clamped to min and max. INTEGER parameters
        /// truncate the result, so 3.7 becomes 3. It returns false when the value cannot be read as
        /// a number.
        /// </summary>
        private bool AdjustValueToFollowStepSizeMultiple(string ampedParam, CASData valueFromCac, LACPanelParameterEnhancedInfo paramInfo, out CASData adjustedValueToSet)
        {
            var data = valueFromCac.GetValue();
            if (valueFromCac.GetValue(_FormatControl.NUMBER, ref data, min: paramInfo._min, max: paramInfo._max))
            {
                var value = Convert.ToSingle(data);
                if (MathHelper.IsWithin(value, (float)paramInfo._min, (float)paramInfo._max))
                {
                    if (value != paramInfo._min && value != paramInfo._max)
                    {
                        value = MathHelper.GetValueToNearestMultiple(Convert.ToSingle(data), (float)paramInfo._step);
                    }
                }
                else
                {
                    value = (float)MathHelper.Clamp(paramInfo._min, value, paramInfo._max);
                }
                if (paramInfo._formatControl == _FormatControl.INTEGER)
                {
                    adjustedValueToSet = new CASData((int)value, _FormatControl.INTEGER);
                }
                else
                {
                    adjustedValueToSet = new CASData(value, _FormatControl.NUMBER);
                }
                return true;
            }
            adjustedValueToSet = null;
            return false;
        }

        /// <summary>
        /// Stores a value for the current array or circuit. System group changes raise
        /// SystemVariablesChanged, and all other changes re-enable master reset (unless
        /// internalSet) and mark the value dirty.
        /// </summary>
        private bool SetParameterValue(string ampedParam, object paramValue, _FormatControl incomingFormat, bool internalSet = false)
        {
            if (paramValue is string p)
            {
                // Commas become dots, so "1,5" is read as 1.5 whatever the sender's decimal
                // separator.
                paramValue = p.Replace(',', '.');
            }
            if (ampedParam.Contains("p_type"))
            {
                if (_pTypeValueMap.TryGetValue(Convert.ToInt32(paramValue), out int val))
                    paramValue = val;
            }

            if (GetParameterInfo(ampedParam, out var paramInfo))
            {
                if (paramInfo.IsWritable()) //Some values may be write disabled, but only subscribable, e.g. p_enable when masterBypass is on
                {
                    Utilities._SetStatus isValueSet = _SetStatus.FAILED;
                    var paramKey = GetParamKey(ampedParam, in paramInfo);
                    // Restricted parameters are snapped to the step and clamped before being
                    // stored, and are stored unchanged if the value cannot be read as a number.
                    if (paramInfo._isRestricted)
                    {
                        var CasDataFromPacket = new CASData(paramValue, incomingFormat);
                        if (AdjustValueToFollowStepSizeMultiple(ampedParam, CasDataFromPacket, paramInfo, out var valueToSet))
                        {
                            isValueSet = SetValue(paramKey, valueToSet.GetOriginalFormat(), valueToSet.GetValue(), paramInfo._min, paramInfo._max);
                        }
                        else
                        {
                            isValueSet = SetValue(paramKey, incomingFormat, paramValue, paramInfo._min, paramInfo._max);
                        }
                    }
                    else
                    {
                        isValueSet = SetValue(paramKey, incomingFormat, paramValue, paramInfo._min, paramInfo._max, paramInfo._class);
                    }
                    if (isValueSet == _SetStatus.UPDATED)
                    {
                        if (paramInfo._parentClassName.Equals("system_group"))
                        {
                            if (SystemVariablesChanged != null)
                                SystemVariablesChanged(ampedParam, null);
                        }
                        else
                        {
                            if (!internalSet)
                            {
                                SetMasterResetParam(_MasterReset.INTERNAL_ENABLE);
                            }
                            DirtyParamMap.AddParamForDbUpdate(GetCurrentSystemGroupId(),
                                paramInfo._paramLevel == _ParamLevel.CIRCUIT ? GetCurrentCircuitName() : GetCurrentSystemGroupId(),
                                paramKey);
                        }
                    }
                    return isValueSet != 0;
                }
                // A read-only parameter that depends on others reports success without storing
                // anything, so callers still publish and recalculate it.
                return paramInfo._dependsOn != null;
            }
            return false;
        }


        /// <summary>
        /// Returns NO_CHANGE when no value is stored under the key, so writes for an array that is
        /// not loaded are ignored.
        /// </summary>
        private _SetStatus SetValue(string paramKeyForValue, _FormatControl incomingFormat, object value, double min = 0, double max = 1, string? _class = null)
        {
            _SetStatus retVal = _SetStatus.NO_CHANGE;
            if (ParameterValues.TryGetValue(paramKeyForValue, out var dataValue))
            {
                retVal = dataValue.SetValue(incomingFormat, value, min, max, _class);
                if (retVal == _SetStatus.UPDATED)
                {
                    ParameterValues.AddOrUpdate(paramKeyForValue, dataValue, (key, a) => dataValue);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the raw stored value, not converted to any output format.
        /// </summary>
        private static bool GetValue(string paramKeyForValue, ref object value)
        {
            if (ParameterValues.TryGetValue(paramKeyForValue, out var data))
            {
                value = data.GetValue();
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the Id and Path have no metadata, the key stays empty and the lookup fails.
        /// </summary>
        private bool GetValue(IdInfo idInfo, out float value)
        {
            GetParamKeyForValueMap(idInfo, out string paramKeyForValueMap);
            return GetValue(paramKeyForValueMap, out value);
        }

        private bool GetValue(IdInfo idInfo, out int value)
        {
            GetParamKeyForValueMap(idInfo, out var paramKeyForValueMap);
            return GetValue(paramKeyForValueMap, out value);
        }

        /// <summary>
        /// Fails when there is no metadata or no stored value; the value is then 0.
        /// </summary>
        private bool GetValueFromParamKey(string ampedParamKey, out float value)
        {
            if (GetParamKeyForValueMap(ampedParamKey, out string paramKeyForValueMap))
            {
                return GetValue(paramKeyForValueMap, out value);
            }
            value = 0;
            return false;
        }

        private bool GetValue(string paramKeyForValue, out float value)
        {
            object data = null;
            if (GetValue(paramKeyForValue, ref data))
            {
                value = Convert.ToSingle(data);
                return true;
            }
            value = 0;
            return false;
        }

        private static bool GetValue(string paramKeyForValue, out int value)
        {
            object data = null;
            if (GetValue(paramKeyForValue, ref data))
            {
                value = Convert.ToInt32(data);
                return true;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// amplifiers is read only when param_group exists. If the file is empty or missing, both
        /// maps keep what they held before, and on a first construction that is null.
        /// </summary>
        private void PrepareParamterInfoFromJSONFile()
        {
            if (GetGALNELIXJsonFileContent(out var jsonContent) &&
                ((JObject)jsonContent).TryGetValue("param_group", out var paramGroups))
            {
                RegisterFilters(paramGroups);
                if (((JObject)jsonContent).TryGetValue("amplifiers", out paramGroups))
                {
                    RegisterAmplifierTypes(paramGroups);
                }
            }
        }

        /// <summary>
        /// Replaces ParameterInfo from the parameter groups. Optional fields fall back to UNKNOWN,
        /// null, an empty name or false. A repeated parameter id within one group throws.
        /// </summary>
        private void RegisterFilters(JToken paramGroupJson)
        {
            ParameterInfo = new Dictionary<string, Dictionary<string, LACPanelParameterEnhancedInfo>>();
            foreach (JToken amplProp in paramGroupJson.Children())
            {
                var paramGroupName = amplProp.Value<string>("id");
                if (((JObject)amplProp).TryGetValue("parameters", out var paramArray))
                {
                    foreach (JToken paramProp in paramArray.Children())
                    {
                        _FormatControl formatControl = _FormatControl.UNKNOWN;
                        if (((JObject)paramProp).TryGetValue("control_format", out var token))
                        {
                            formatControl = (_FormatControl)token.Value<int>();
                        }
                        object defaultValue = null;
                        if (((JObject)paramProp).TryGetValue("default_value", out token))
                        {
                            defaultValue = token.ToObject(typeof(object));
                        }
                        _ParamLevel paramLevel = _ParamLevel.UNKNOWN;
                        if (((JObject)paramProp).TryGetValue("param_level", out token))
                        {
                            paramLevel = (_ParamLevel)token.Value<int>();
                        }
                        var parentClassName = string.Empty;
                        if (((JObject)paramProp).TryGetValue("parent_class_name", out token))
                        {
                            parentClassName = token.Value<string>();
                        }
                        List<string>? enums = null;
                        if (((JObject)paramProp).TryGetValue("enums", out token))
                        {
                            enums = new List<string>();
                            foreach (var enm in token.Children())
                            {
                                enums.Add(enm.Value<string>());
                            }
                        }
                        int? decimalPrecision = null;
                        if (((JObject)paramProp).TryGetValue("decimal_precision", out token))
                        {
                            decimalPrecision = token.Value<int>();
                        }
                        List<string> dependsOn = null;
                        if (((JObject)paramProp).TryGetValue("depends_on", out token))
                        {
                            // depends_on may be a single id or an array of ids.
                            if (token.Type == JTokenType.Array)
                            {
                                dependsOn = new List<string>();
                                foreach (var param in token.Children())
                                {
                                    string tokenString = (string)param;
                                    dependsOn.Add(tokenString);
                                }
                            }
                            else
                                dependsOn = new List<string> { token.Value<string>() };
                        }
                        var isWriteRestricted = false;
                        if (((JObject)paramProp).TryGetValue("is_restricted", out token))
                        {
                            // Only the value 1 marks a parameter as restricted.
                            isWriteRestricted = token.Value<int>() == 1;
                        }
                        LACPanelParameterEnhancedInfo paramInfo = new LACPanelParameterEnhancedInfo(
                            id: paramProp.Value<string>("id"),
                            name: paramProp.Value<string>("name"),
                            className: paramProp.Value<string>("class_name"),
                            stepSize: paramProp.Value<double>("step_size"),
                            min: paramProp.Value<double>("min"),
                            max: paramProp.Value<double>("max"),
                            decimalPrecision: decimalPrecision,
                            defaultParamValue: defaultValue,
                            formatControl: formatControl,
                            paramLevel: paramLevel,
                            parentClassName: parentClassName,
                            access: paramProp.Value<string>("access"),
                            enums: enums,
                            dependsOn: dependsOn,
                            isRestricted: isWriteRestricted
                        );
                        if (ParameterInfo.ContainsKey(paramGroupName))
                        {
                            ParameterInfo[paramGroupName].Add(paramInfo._id, paramInfo);
                        }
                        else
                        {
                            Dictionary<string, LACPanelParameterEnhancedInfo> paramInfoNew = new Dictionary<string, LACPanelParameterEnhancedInfo> { { paramInfo._id, paramInfo } };
                            ParameterInfo.Add(paramGroupName, paramInfoNew);
                        }

                        //Build dependers
                        if (paramInfo._dependsOn != null)
                        {
                            foreach (var dependerParam in paramInfo._dependsOn)
                            {
                                var parentKey = "/" + paramGroupName + "/" + dependerParam;
                                var dependentKey = "/" + paramGroupName + "/" + paramInfo._id;

                                if (HasDependents.ContainsKey(parentKey))
                                {
                                    HasDependents[parentKey].Add(dependentKey);
                                }
                                else
                                {
                                    List<string> dependents = new List<string>() { dependentKey };

                                    HasDependents.Add(parentKey, dependents);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each amplifier's amp_params is an object whose property names are filter types and whose
        /// values are parameter group ids. Entries for a repeated amp id are merged, and a repeated
        /// filter type within one amp throws.
        /// </summary>
        private void RegisterAmplifierTypes(JToken amplifiersJson)
        {
            AmplifierInfo = new Dictionary<string, Dictionary<string, string>>();
            foreach (JToken amp in amplifiersJson.Children())
            {
                var ampType = amp.Value<string>("id");
                if (((JObject)amp).TryGetValue("amp_params", out var amplProps))
                {
                    foreach (JToken ampl in amplProps.Children())
                    {
                        var ampFilter = (JProperty)ampl;
                        var filterType = ampFilter.Name;
                        var paramGroupName = ampFilter.Value.Value<string>();
                        if (AmplifierInfo.ContainsKey(ampType))
                        {
                            AmplifierInfo[ampType].Add(filterType, paramGroupName);
                        }
                        else
                        {
                            Dictionary<string, string> filterInfo = new Dictionary<string, string> { { filterType, paramGroupName } };
                            AmplifierInfo.Add(ampType, filterInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads GALNELIX.json from the prediction systems folder, decrypting it when the app
        /// settings say it is encrypted. Empty or missing content returns false with a null token.
        /// </summary>
        private static bool GetGALNELIXJsonFileContent(out JToken jToken)
        {
            string simAppDataPath = PredictionSystemsFilePathHelper.GetPredictionSystemsFilePath();
            string jsonFilePath = Path.Combine(simAppDataPath, "GALNELIX.json");
            var content = FilePathHelper.GetFileContent(jsonFilePath, AppSettingsHelper.IsEncrypted);
            if (!string.IsNullOrEmpty(content))
            {
                jToken = JToken.Parse(content);
                return true;
            }
            jToken = null;
            return false;
        }
    }
}
