/*
 * Builds and applies the property panel for special-object planes. GetPropertyModels turns a
 * selection into plane ids, expanding it when every id is a tag. It combines values across the
 * selected planes and fills a clone of the "SOPlane" template from the first plane. Bulk updates
 * go through VenueRequestQueueHandler, whose callback runs UpdatePropertyModel for each plane. The
 * callback then sends front-end messages and fires the tag and venue events. The constructor keeps
 * the services and template in fields that these paths share.
 */
using Autofac;
using DocumentFormat.OpenXml;
using GCFSPL.Interfaces;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PredictionAPIHandler.Handlers;
using PredictionDTO;
using PredictionDTO.Assets;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Tags;
using PredictionDTO.Venue;
using PredictionSystems;
using PropertiesEngine;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisDataAccess.Interfaces;
using VenueSynthesisData.Interfaces;
using VenueSynthesisService.Interfaces;
using VenueSynthesisUtilities;
using Event = PredictionDTO.Event;
using VenueDrawing = PredictionDTO.Venue.VenueDrawing;

namespace PredictionAPI.PropertiesProvider
{
    /// <summary>
    /// Extends PlanePropertiesHandler: all dependencies go to the base constructor, and a few are
    /// also kept in fields used by the methods below.
    /// </summary>
    public class SOPlanePropertiesHandler : PlanePropertiesHandler, ISOPlanePropertiesHandler
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SOPlanePropertiesHandler"/> class.
        /// </summary>
        /// <param name="assetPropertyMetadataProcessor">The asset property metadata processor.</param>
        /// <param name="appSettingService">The application setting service.</param>
        /// <param name="planeService">The geometry service plane.</param>
        /// <param name="planesHandler">The plane handler.</param>
        /// <param name="predictionEvents">The Prediction event.</param>
        /// <param name="solrozoManager">The solrozo manager.</param>
        /// <param name="appSettingsHandler">The application settings handler</param>
        public SOPlanePropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IAppSettingsService appSettingService, IGeometryService planeService, IPlanesHandler planesHandler, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager, IAppSettingsHandler appSettingsHandler, IProbesService probesService, ISpecialObjectService specialObjectService, ISignallingEvents signallingEvents, IGCFSnapshots gcfSnapshots, ISplPersistencyHandler splPersistencyHandler, ITagsService tagsService)
            : base(assetPropertyMetadataProcessor, appSettingService, planeService, planesHandler, predictionEvents, solrozoManager, appSettingsHandler, probesService, specialObjectService, signallingEvents, gcfSnapshots, splPersistencyHandler, tagsService)
        {
            // Only the plane name is listed here, so a multi-plane selection gets a model without
            // a plane name field.
            RemoveableProperties = new List<string>() { PlaneNameAsset };
            _planeService = planeService;
            _predictionEvents = predictionEvents;
            // The template is fetched once here; GetPropertyModels clones it on each call, so
            // per-request values are not written into this shared instance.
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("SOPlane");
            _specialObjectService = specialObjectService;
            _probesService = probesService;
            _tagsService = tagsService;
        }
        #endregion Constructor

        #region public methods
        /// <summary>
        /// Get Property Models for Selected Plane
        /// </summary>
        /// <param name="args">list of selected asset ids</param>
        /// <param name="isPartial">not used</param>
        /// <returns>Property Model</returns>
        public override Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            var response = new Dictionary<string, List<PropertyModel>>();
            var models = new List<PropertyModel>();
            response.Add("SOPlane", models);
            // Tag ids start with "t_". Only a selection made entirely of tags is expanded to
            // planes: ["t_1","t_2"] gives 2 == 2 and is expanded, while ["t_1","p1"] gives 1 != 2
            // and is used as is.
            int tagCount = args.Count(x => x.StartsWith("t_"));
            args = tagCount == args.Count ? GetPlanesInTags(args) : args;
            // An empty selection, or tags holding no planes, returns the dictionary with an empty
            // "SOPlane" list rather than null.
            if (args.Count == 0)
            {
                return response;
            }
            // The combined type, listening height and per-plane details cover the whole selection;
            // planesDetails feeds the tag, edit, mapped, solid and degenerate checks that follow.
            var planeType = GetValuesForMultiSelection(args, out var listeningHeight, out var planesDetails);
            var tagId = GetTagsForMultiSelection(planesDetails);
            var allowEditPlaneTypeOrIsSolid = AllowEditPlaneTypeOrIsSolidForMultiSelection(planesDetails);
            var isMapped = _planeService.IsIntermediateState(planesDetails);
            var isSolid = _planeService.IsIntermediateStateForIsSolid(planesDetails);
            var isDegenereatedPlane = _planeService.IsDegenerateSelected(planesDetails);
            // The first id supplies the base plane details, while the values combined from all
            // planes are passed alongside. If these details are null, no model is added.
            var id = args.First();
            var planeDetails = _planeService.GetPlaneDetails(id);
            if (planeDetails != null)
            {
                var availableTags = _planeService.GetAvailableTags();
                bool allowEditPlaneTypeOrIsSolid1 = allowEditPlaneTypeOrIsSolid;
                // The template is cloned so that the helpers below fill a private copy.
                var propertyModel = (PropertyModel)_defaultModel.Clone();
                GetPlaneType(propertyModel, planeDetails, allowEditPlaneTypeOrIsSolid1, planeType, args,isDegenereatedPlane,planesDetails);
                GetListeningHeight(propertyModel, planeDetails, allowEditPlaneTypeOrIsSolid1, listeningHeight);

                GetIsMapped(propertyModel, planeDetails, allowEditPlaneTypeOrIsSolid1, isMapped,isDegenereatedPlane);
                GetIsSolid(propertyModel, planeDetails, allowEditPlaneTypeOrIsSolid1, isSolid,isDegenereatedPlane);
                GetTag(propertyModel, tagId, planeDetails, availableTags);

                // Venue drawing fields are added only for a single plane whose drawing id is set
                // and resolves to a drawing. In that case the general section is hidden, and the
                // drawing section is read-only when the flag is true, otherwise enabled.
                if (args.Count == 1)
                {
                    if (!string.IsNullOrEmpty(planeDetails.VenueDrawingId))
                    {
                        VenueDrawingDTO venueDrawing = _planeService.GetVenueDrawingDetails(planeDetails.VenueDrawingId);
                        if (venueDrawing != null)
                        {
                            GetTagForImage(propertyModel, tagId, planeDetails, allowEditPlaneTypeOrIsSolid1, availableTags);
                            GetVenueDrawintProperty(propertyModel, VenueDrawingInvertColorsAsset, venueDrawing.ImageInvertColors, allowEditPlaneTypeOrIsSolid1);
                            GetVenueDrawintProperty(propertyModel, VenueDrawingOpacityAsset, venueDrawing.ImageOpacity, allowEditPlaneTypeOrIsSolid1);
                            SetSectionState(propertyModel, PlaneGeneralSessionAsset, "hidden");
                            SetSectionState(propertyModel, VenueDrawingSessionAsset, allowEditPlaneTypeOrIsSolid1 ? "read-only" : "enabled");
                        }
                    }
                }
                else
                {
                    // With several planes selected, the plane name property is stripped.
                    propertyModel.RemoveProperties(RemoveableProperties);
                }
                models.Add(propertyModel);
            }
            return response;
        }

        /// <summary>
        /// Updates the Special Object Plane Model
        /// </summary>
        /// <param name="assetId">The asset id of the plane</param>
        /// <param name="properties">The updated properties</param>
        public override void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            // Any exception stops the remaining properties for this plane and is only logged, so
            // the caller sees no failure.
            try
            {
                // Properties are applied one by one in dictionary order. A plane type change also
                // updates the special-object edge, and type, listening height or mapped changes
                // remove every probe on the plane.
                foreach (var property in properties)
                {
                    string propertyKey = property.Key;

                    _planeService.UpdateBasicProperties(assetId, propertyKey, property.Value);

                    if (propertyKey == PlaneTypeAsset)
                    {
                        _specialObjectService.UpdatePlaneTypeOfSOEdge(assetId, property.Value);
                    }

                    if (propertyKey.Equals(PlaneTypeAsset) || propertyKey.Equals(ListeningHeightAsset) || propertyKey.Equals(IsMappedProperty))
                    {
                        _probesService.RemoveAllProbesOnPlane(new List<string>() { assetId });
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Queue the request for updating Prediction Data Accordingly
        /// </summary>
        /// <param name="assetIds"></param>
        /// <param name="properties"></param>
        public override void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            // The ids and properties are packed into a queue item keyed by requestId. The
            // per-plane work is done by the private overload passed as the callback.
            var reqObj = new PropertyUpdateRequestModel();
            reqObj.AssetIds = assetIds;
            reqObj.Properties = properties;
            var requestQueueData = new RequestQueueDataForVenue(reqObj, requestId, string.Empty, "", "");
            // Assigning to Action<object> selects the private single-argument overload, not this
            // public method.
            Action<object> updateMethod = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueData, updateMethod);
        }

        /// <summary>
        /// Update property model for multiple selection planes
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            // The queued data must be a RequestQueueDataForVenue holding a
            // PropertyUpdateRequestModel, or these casts throw.
            var planeData = (RequestQueueDataForVenue)data;
            var requestModel = (PropertyUpdateRequestModel)planeData._queueItem;
            int tagCount = requestModel.AssetIds.Count(x => x.StartsWith("t_"));
            // Uses the same all-tags rule as GetPropertyModels to turn tag ids into plane ids.
            var planeIds = tagCount == requestModel.AssetIds.Count ? GetPlanesInTags(requestModel.AssetIds) : requestModel.AssetIds;
            foreach (var item in planeIds)
            {
                // Each plane receives the full property set, and the queue item's identifier is
                // passed as its request id.
                UpdatePropertyModel(item, requestModel.Properties,planeData._itemIdentifier);
            }
            // The loader is hidden once all planes are updated, before any notification is sent.
            SendHideLoaderToFE();
            // Only the first property decides which notifications follow.
            var property = requestModel.Properties.FirstOrDefault();
            // The match is a substring test. The reload message carries the ids as requested, so
            // tag ids stay unexpanded.
            if (property.Key.Contains(PlaneTypeAsset))
            {
                PropertyReloadResponseDTO data1 = new PropertyReloadResponseDTO(requestModel.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS", string.Empty);
                _solrozoManager.SendMessageAsync(data1);
            }
            // For a tag change, the message lists the expanded plane ids, uses the property value
            // as the target tag id and includes the current tag list. The hide and solo state
            // event is then raised for the same planes.
            if (property.Key.Contains("tagName") || property.Key.Contains("tagImageName"))
            {
                var response = new UpdateTagResponse
                {
                    ImpactedPlaneIds = planeIds,
                    TargetTagId = property.Value,
                    Tags = _planeService.GetTags()
                };
                UpdateTagResponseDto tagResult = new UpdateTagResponseDto(response,
                    "prediction.geometry.deletetag", "SUCCESS", string.Empty);
                _solrozoManager.SendMessageAsync(tagResult);
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = planeIds });
            }
            // The user action is built from the first property, flagged as multiple when more than
            // one plane was updated, and is sent with the venue changed event.
            var updatedUserAction = GetUpdatedUserAction(requestModel.Properties.FirstOrDefault(), planeIds.Count > 1);
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(updatedUserAction));
        }
        #endregion
    }
}
