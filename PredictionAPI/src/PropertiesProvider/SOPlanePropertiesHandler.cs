/*
 * Supplies and applies the property panel for special-object planes, building on the plane handler
 * it derives from. GetPropertyModels turns the selection into a single cloned "SOPlane" model. The
 * selection is plane ids, or ids that are all tags. Its rows are filled from values computed over
 * the whole selection, and plane details come from the first id. Updates go through the venue
 * request queue. The public UpdatePropertyModels enqueues the request. The private overload later
 * expands tags, applies every property to every plane through UpdatePropertyModel, notifies the
 * front end and raises venue events. Apart from _planeService, the fields assigned in the
 * constructor are declared in the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.Tags;
using PropertiesEngine;
using Utilities;
using VenueSynthesisService.Interfaces;
using PropertyUpdateRequestModel = PredictionAPIHandler.Handlers.PropertyUpdateRequestModel;

namespace PredictionAPI.PropertiesProvider
{
    public class SOPlanePropertiesHandler : PlanePropertiesHandler, ISOPlanePropertiesHandler
    {
        /// <summary>
        /// Same geometry service instance that is passed to the base constructor, kept here for
        /// this class's own calls.
        /// </summary>
        private readonly IGeometryService _planeService;

        public SOPlanePropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IAppSettingsService appSettingService, IGeometryService planeService, IPlanesHandler planesHandler, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager, IAppSettingsHandler appSettingsHandler, IProbesService probesService, ISpecialObjectService specialObjectService, ISignallingEvents signallingEvents, GCFSPL.Interfaces.IGCFSnapshots gcfSnapshots, ISplPersistencyHandler splPersistencyHandler, ITagsService tagsService) 
            : base(assetPropertyMetadataProcessor, appSettingService, planeService, planesHandler, predictionEvents, solrozoManager, appSettingsHandler, probesService, specialObjectService, signallingEvents, gcfSnapshots, splPersistencyHandler, tagsService)
        {
            // The plane-name row is the only removable one; GetPropertyModels strips it when more
            // than one plane is selected, so a multi-plane selection shows no name row.
            RemovableProperties = new List<string> { PlaneNameAsset };
            _planeService = planeService;
            _predictionEvents = predictionEvents;
            // Template for every request; GetPropertyModels fills a clone of it rather than the
            // template itself.
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("SOPlane");
            _specialObjectService = specialObjectService;
            _probesService = probesService;
            _tagsService = tagsService;
        }

        /// <summary>
        /// The result always holds the "SOPlane" key. Its list is empty when the selection resolves
        /// to no planes or the first plane has no details, and holds one model otherwise.
        /// </summary>
        public override Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            var propertyModels = new Dictionary<string, List<PropertyModel>>();
            var propertyModel = new List<PropertyModel>();
            propertyModels.Add("SOPlane", propertyModel);

            // The ids are treated as tags only when every id has the t_ prefix. ["t_1","t_2"]
            // gives 2 == 2 and is expanded to the planes in those tags. ["t_1","p_5"] gives 1 != 2
            // and is kept as is, tag id included.
            var tagsCount = args.Count(x => x.StartsWith("t_"));
            args = tagsCount == args.Count ? GetPlanesInTags(args) : args;
            if (args.Count == 0)
            {
                return propertyModels;
            }

            // Values over the whole selection: min is what GetListeningHeight shows, and
            // threeJsPlanes feeds the tag, edit-mode, intermediate-state and degenerate checks
            // below.
            var propertyValues = GetValuesForMultiSelection(args, out var min, out var threeJsPlanes);
            var tag = GetTagsForMultiSelection(threeJsPlanes);
            var conditionForEditMode = AllowEditPlaneTypeOrIsSolidForMultiSelection(threeJsPlanes);
            var isMutatedForAll = _planeService.IsIntermediateState(threeJsPlanes);
            var isMutatedForIsSolid = _planeService.IsIntermediateStateForIsSolid(threeJsPlanes);
            var isDegenerate = _planeService.IsDegenerateSelected(threeJsPlanes);
            // args is not empty here, so the first id is always present.
            var planeId = args[0];
            var plane = _planeService.GetPlaneDetails(planeId);
            if (plane != null)
            {
                var availableTags = _planeService.GetAvailableTags();
                var isEdit = conditionForEditMode;
                // Clone so the rows below are written to a copy and not to the template in
                // _defaultModel.
                var soPlanePropertyModel = (PropertyModel)_defaultModel.Clone();

                // Each Get* call writes its own row of the clone, from the first plane plus the
                // selection-wide values computed above.
                GetPlaneType(soPlanePropertyModel, plane, isEdit, propertyValues, args, isDegenerate, threeJsPlanes);
                GetListeningHeight(soPlanePropertyModel, plane, isEdit, min);
                GetIsMapped(soPlanePropertyModel, plane, isEdit, isMutatedForAll, isDegenerate);
                GetIsSolid(soPlanePropertyModel, plane, isEdit, isMutatedForIsSolid, isDegenerate);
                GetTag(soPlanePropertyModel, tag, plane, availableTags);

                //special condition where both plane and image are selected
                if (args.Count == 1)
                {
                    // Image rows are added only for a single plane whose VenueDrawingId resolves
                    // to drawing details. The general plane section is then hidden and the drawing
                    // section shown in its place.
                    if (!string.IsNullOrEmpty(plane.VenueDrawingId))
                    {
                        var selectedVenueDrawing = _planeService.GetVenueDrawingDetails(plane.VenueDrawingId);
                        if (selectedVenueDrawing != null)
                        {
                            GetTagForImage(soPlanePropertyModel, tag, plane, isEdit, availableTags);
                            GetVenueDrawintProperty(soPlanePropertyModel, VenueDrawingInvertColorsAsset, selectedVenueDrawing.ImageInvertColors, isEdit);
                            GetVenueDrawintProperty(soPlanePropertyModel, VenueDrawingOpacityAsset, selectedVenueDrawing.ImageOpacity, isEdit);
                            SetSectionState(soPlanePropertyModel, PlaneGeneralSessionAsset, "hidden");
                            // isEdit is the read-only flag that the other rows take as well (set
                            // only for several planes with an image), so here the section is enabled.
                            SetSectionState(soPlanePropertyModel, VenueDrawingSessionAsset, isEdit ? "read-only" : "enabled");
                        }
                    }
                }
                else
                {
                    // Several planes: drop the rows listed in RemovableProperties, i.e. the plane
                    // name.
                    soPlanePropertyModel.RemoveProperties(RemovableProperties);
                }

                propertyModel.Add(soPlanePropertyModel);
            }
            return propertyModels;
        }

        /// <summary>
        /// Applies each property in turn to one plane. A plane-type change also updates the
        /// special-object edge. A change to type, listening height or mapping removes every probe
        /// on the plane. An exception is logged and swallowed, so properties after the failing one
        /// are not applied and the caller is not told.
        /// </summary>
        public override void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            try
            {
                foreach (var property in properties)
                {
                    var key = property.Key;
                    _planeService.UpdateBasicProperties(assetId, key, property.Value);

                    if (key == PlaneTypeAsset)
                    {
                        _specialObjectService.UpdatePlaneTypeOfSOEdge(assetId, property.Value);
                    }

                    if (key.Equals(PlaneTypeAsset) || key.Equals(ListeningHeightAsset) || key.Equals(IsMappedProperty))
                    {
                        _probesService.RemoveAllProbesOnPlane(new List<string>() { assetId });
                    }
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Returns once the request is handed to VenueRequestQueueHandler with the private overload
        /// as callback; the update runs when the queue invokes it with the RequestQueueDataForVenue
        /// built here.
        /// </summary>
        public override void UpdatePropertyModels(List<string> assetIds, Dictionary<string,
            string> properties, string requestId)
        {
            var queueItem = new PropertyUpdateRequestModel() { AssetIds = assetIds, Properties = properties };
            var queueData = new RequestQueueDataForVenue(queueItem, requestId);
            Action<object> act = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, queueData, act);
        }

        /// <summary>
        /// Queue callback; expects the RequestQueueDataForVenue built by the public overload.
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            var requestData = (RequestQueueDataForVenue)data;
            var queueItem = (PropertyUpdateRequestModel)requestData._queueItem;
            var tagCount = queueItem.AssetIds.Count(x => x.StartsWith("t_"));
            // Same all-tags rule as GetPropertyModels: the ids are expanded to planes only when
            // every one has the t_ prefix.
            var targetIds = tagCount == queueItem.AssetIds.Count ? GetPlanesInTags(queueItem.AssetIds) : queueItem.AssetIds;
            foreach (var id in targetIds)
            {
                UpdatePropertyModel(id, queueItem.Properties, requestData._itemIdentifier);
            }

            // Sent once, after every plane has been updated and before the follow-up messages.
            SendHideLoaderToFE();

            // Only the first property decides which notifications follow, even when several were
            // applied.
            var firstProperty = queueItem.Properties.FirstOrDefault();
            // Substring test on the key. The reload message carries the ids as received, tag ids
            // included, not the expanded targetIds.
            if (firstProperty.Key.Contains(PlaneTypeAsset))
            {
                var response = new PropertyReloadResponseDTO(queueItem.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS");
                _solrozoManager.SendMessageAsync(response);
            }

            // Tag changes report the expanded plane ids, the new tag id taken from the value, and
            // the current tag list. They then raise the hide/solo-state event for the same planes.
            if (firstProperty.Key.Contains("tagName") || firstProperty.Key.Contains("tagImageName"))
            {
                UpdateTagResponse updateTagResponse = new UpdateTagResponse
                {
                    ImpactedPlaneIds = targetIds,
                    TargetTagId = firstProperty.Value,
                    Tags = _planeService.GetTags()
                };
                var tagUpdateMessage = new UpdateTagResponseDto(updateTagResponse, "prediction.geometry.deletetag", "SUCCESS");
                _solrozoManager.SendMessageAsync(tagUpdateMessage);
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = targetIds });
            }

            // The second argument is true when more than one plane was updated.
            var userAction = GetUpdatedUserAction(queueItem.Properties.FirstOrDefault(), targetIds.Count > 1);
            _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
        }

    }
}
