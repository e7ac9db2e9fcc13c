/*
 * Answers property queries for assets and pushes property updates to the front end. Models from
 * IPropertyHandler are flattened into a view-model tree per asset, and the result is hidden when
 * the asset's class belongs to a tab other than the one the solrozo manager reports as active. The
 * PropertiesChanged and AutoSplayAnglesChanged events, subscribed in the constructor, trigger a
 * full or partial resend serialized as camelCase, indented JSON inside a PropertiesDTO with a
 * topic string.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PredictionDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.Property;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Utilities;

namespace PropertiesEngine
{
    public sealed class PropertySystemQueryHandler
    {
        #region Declaration

        private readonly IPropertyHandler _propertiesHandler;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISignallingEvents _signallingEvents;
        /// <summary>
        /// Classes shown only while tab "1" is active.
        /// </summary>
        private readonly List<string> venuePropertiesClassNames = new List<string> { "Plane", "SOPlane", "Curved", "Straight", "Revolution", "Spathead", "LinesBlock" };
        /// <summary>
        /// Classes shown only while tab "2" is active.
        /// </summary>
        private readonly List<string> acousticPropertiesClassNames = new List<string> { "Template", "Multiple" };

        #endregion

        #region Constructor

        public PropertySystemQueryHandler(IPropertyHandler propertiesProvider, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents, ISignallingEvents signallingEvents)
        {
            _propertiesHandler = propertiesProvider;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
            _signallingEvents = signallingEvents;
            _predictionEvents.PropertiesChanged += this.OnPropertiesChanged;
            _predictionEvents.AutoSplayAnglesChanged += this.OnAutoSplayAnglesChanged;
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Returns the leaves of the first model of the first entry; an empty result throws.
        /// </summary>
        public Dictionary<string, Property> GetPartialPropertyModel(List<string> assetIds)
        {
            var propertyModels = _propertiesHandler.GetPropertyModels(assetIds, true);
            var propertyModel = propertyModels.Values.First()[0];
            return propertyModel.Properties;
        }

        public Dictionary<string, object> GetPartialProperties(List<string> assetIds, string propertyKey)
        {
            return _propertiesHandler.GetPartialProperties(assetIds, propertyKey);
        }

        /// <summary>
        /// Waits at most five seconds for the active-tab signal, then continues either way. Each
        /// entry becomes one AssetPropertyModel built from the leaves of all its models, with the
        /// first model supplying the tree. Several assets yield Guid.Empty and no class name, so
        /// isShowProperty stays true; exceptions are logged and whatever was built is returned.
        /// </summary>
        public List<AssetPropertyModel> GetBulkAssetPropertiesQuery(List<string> assetIds, out bool isShowProperty)
        {
            List<AssetPropertyModel> responseData = [];
            isShowProperty = true;
            try
            {
                _signallingEvents.ActiveTabSignal.WaitOne(PredictionConstants.FIVE_SECONDS_TIMEOUT);
                var propertyModels = _propertiesHandler.GetPropertyModels(assetIds, false);

                int i = 0;
                foreach (KeyValuePair<string, List<PropertyModel>> model in propertyModels)
                {
                    // Checks the first entry on every pass, so an empty first list stops the loop
                    // before anything is added.
                    bool isResult = propertyModels.Values.FirstOrDefault()?.Count == 0;
                    if (isResult)
                        break;
                    List<Property> properties = [];
                    PropertyModel data = model.Value[0];
                    model.Value.ForEach(pro => properties.AddRange(pro.Properties.Values.ToList()));
                    Result<List<BasePropertyItemModel>> values = PropertySystemViewModelBuilder.ConstructPropertyViewModelTree(properties, data, (uint)model.Value.Count);
                    // With one asset the entry takes assetIds[i], where i counts dictionary
                    // entries.
                    string assetId = assetIds.Count > 1 ? Convert.ToString(Guid.Empty) : assetIds[i];
                    string assetClass = assetIds.Count > 1 ? null : data.AssetClassName;
                    responseData.Add(new AssetPropertyModel { AssetId = assetId, ClassName = assetClass, Values = values.ResultValue });
                    i++;
                }

                if (responseData.Count > 0 && !string.IsNullOrEmpty(responseData[0].ClassName))
                {
                    // Only the last dot-separated segment counts, e.g. "Geo.Plane" gives "Plane".
                    string[] className = responseData[0].ClassName.Split('.');
                    isShowProperty = GetIsShowProperty(className.LastOrDefault());
                }
            }
            catch (Exception ex)
            {
                Utilities.PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return responseData;
        }
        /// <summary>
        /// Hides a class only while its tab is inactive: venue classes need "1", acoustic "2",
        /// "Mechanics" "3"; other names always show. Null or empty counts as both venue and
        /// acoustic, so it is hidden under any tab.
        /// </summary>
        private bool GetIsShowProperty(string className)
        {
            bool isShowProperty = true;
            if ((IsVenueProperty(className) && _solrozoManager.ActiveTabInfo != "1")
                || (IsAcousticproperty(className) && _solrozoManager.ActiveTabInfo != "2")
                || (className == "Mechanics" && _solrozoManager.ActiveTabInfo != "3"))
            {
                isShowProperty = false;
            }
            return isShowProperty;
        }
        private bool IsVenueProperty(string className)
        {
            if (string.IsNullOrEmpty(className) || venuePropertiesClassNames.Any(x => x == className))
            {
                return true;
            }
            return false;
        }
        private bool IsAcousticproperty(string className)
        {
            if (string.IsNullOrEmpty(className) || acousticPropertiesClassNames.Any(x => x == className))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every listed asset receives the property set of the first entry; failures are logged,
        /// not rethrown.
        /// </summary>
        public void UpdateAssetPropertiesQuery(PropertiesSetRequestModels models)
        {
            try
            {
                _propertiesHandler.UpdatePropertyModels(
                models.AssetProperties.Select(x => x.AssetId).ToList(),
                models.AssetProperties.FirstOrDefault()?.Properties,
                models.RequestId);
            }
            catch (Exception ex)
            {
                Utilities.PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        #endregion

        #region Private Method

        private void OnPropertiesChanged(object sender, EventArgs e)
        {
            // The cast with as yields null for any argument type other than PropertiesEventArgs.
            PropertiesEventArgs eventArgs = e as PropertiesEventArgs;
            this.SendUpdatedPropertiesToFE(eventArgs.AssetIds, eventArgs.RequestId);
        }

        private void OnAutoSplayAnglesChanged(object sender, EventArgs e)
        {
            PropertiesEventArgs eventArgs = e as PropertiesEventArgs;
            // Only the first asset is sent, keyed by its id plus " AutoSplay", e.g. "A1" gives "A1
            // AutoSplay".
            this.SendAutoSplayAnglesPropertiesToFE(eventArgs.AssetIds, eventArgs.AssetIds.FirstOrDefault() + " AutoSplay");
        }

        /// <summary>
        /// Reuses the bulk query, so the same tab rule decides whether anything is sent; the
        /// request id travels with the serialized list.
        /// </summary>
        private void SendUpdatedPropertiesToFE(List<string> assetIds, string requestId)
        {
            DefaultContractResolver contractResolver = new DefaultContractResolver()
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };
            var setting = new JsonSerializerSettings()
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };

            var properties = GetBulkAssetPropertiesQuery(assetIds, out bool showProperty);
            if (showProperty)
            {
                PropertiesDTO dtoData = new PropertiesDTO(new PropertiesWithRequest()
                {
                    Properties = JsonConvert.SerializeObject(properties, setting),
                    RequestId = requestId
                }, "prediction.geometry.propertiesrecall", "SUCCESS", "");

                _solrozoManager.SendMessageAsync(dtoData);
            }
        }

        /// <summary>
        /// Sends only one asset's AutoSplay entry, with no request id and no tab check, under its
        /// own topic.
        /// </summary>
        private void SendAutoSplayAnglesPropertiesToFE(List<string> assetIds, string propertyId)
        {
            string assetId = assetIds.FirstOrDefault();

            DefaultContractResolver contractResolver = new DefaultContractResolver()
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };
            var setting = new JsonSerializerSettings()
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };

            Dictionary<string, object> updatedProperties = GetPartialProperties(new List<string>() { assetId }, propertyId);
            PartialPropertyDTO partialPropertyDTO = new PartialPropertyDTO() { AssetId = assetId, Properties = updatedProperties };

            PropertiesDTO dtoData = new PropertiesDTO(new PropertiesWithRequest()
            {
                Properties = JsonConvert.SerializeObject(partialPropertyDTO, setting)
            }, "prediction.geometry.partialpropertyrecallwithoutrequestid", "SUCCESS", "");

            _solrozoManager.SendMessageAsync(dtoData);
        }
        #endregion
    }
}
