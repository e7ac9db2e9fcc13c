/*
 * Builds the property-panel model for one or more selected planes and writes edits from that panel
 * back to the geometry. GetPropertyModels turns tag-only selections into plane ids and collects
 * plane data from the geometry service. It then fills a clone of the "Plane" template through the
 * Get* helpers and removes rows that do not fit multi-select, image planes or the plane's shape.
 * Edits enter through UpdatePropertyModels, which queues the request; the queued callback acts on
 * the first property only, picks a bulk, tag, isSolid or per-plane path, and then sends front-end
 * messages and events and removes probes. Corner rows are keyed '<vertex id> <axis>', the form
 * that the vertex update path parses back. The AddCorner event sets a flag that focuses the newest
 * corner on the next build.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GCFSPL.Interfaces;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO.Common;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.ManageAssets.Request;
using PredictionDTO.Tags;
using PredictionDTO.Venue;
using PropertiesEngine;
using Utilities;
using VenueSynthesisService.Interfaces;


namespace PredictionAPI
{
    public partial class PlanePropertiesHandler : IPlanePropertiesHandler, IPropertyHandler
    {
        /// <summary>
        /// Always returns a dictionary with the single key "Plane". Its list gets one model when
        /// the first resolved id has plane details. It stays empty when the ids resolve to nothing,
        /// when the details are null, or when a step throws; a thrown exception is logged and not
        /// rethrown.
        /// </summary>
        public virtual Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            var properties = new Dictionary<string, List<PropertyModel>>();
                  
            try
            {
                
                List<PropertyModel> planeProperties = new List<PropertyModel>();
                // The list is registered before it is filled, and the model is added as the last
                // step, so a failure part way through still returns the key with an empty list.
                properties.Add("Plane", planeProperties);

                // Model building runs under lockObject, so concurrent calls fill models one after
                // another; GetCornerValues reads and clears the shared _isCornerAdded flag inside
                // this section.
                lock (lockObject)
                {
                    // Ids are replaced by the planes inside them only when every id starts with
                    // t_, that is, when the selection is tags only; a mix of tags and planes is
                    // used as given. An empty list also passes this test, because 0 equals 0, and
                    // goes through GetPlanesInTags.
                    int count = args.Count(x => x.StartsWith("t_"));

                    args = count == args.Count ?  GetPlanesInTags(args) : args;

                    if (args.Any())
                    {
                        // For several ids this returns the shared plane type and fills
                        // listeningHeight and planesData from the geometry service. For one id the
                        // type and height stay empty, so the helpers below fall back to the first
                        // plane's own values.
                        var planeType = GetValuesForMultiSelection(args, out var listeningHeight, out var planesData);

                        // Gives one tag id when all selected planes share it, otherwise the text
                        // Multiple.
                        var tagsForMultiple = GetTagsForMultiSelection(planesData);

                        // The helpers below receive this value as their read-only flag. It is true
                        // only when more than one plane is selected and the geometry service finds
                        // an image among them.
                        var editableForMultiple = AllowEditPlaneTypeOrIsSolidForMultiSelection(planesData);

                        // These two flags come from the whole selection, and they make the
                        // isMapped and isSolid checkbox states "intermediate" in
                        // GetStateOfIsMapped and GetStateOfIsSolid.
                        var isIntermediateMapping = _geometryService.IsIntermediateState(planesData);

                        var isIntermediateIssolid = _geometryService.IsIntermediateStateForIsSolid(planesData);

                        // A degenerate selection makes the plane-type row read-only in state, and
                        // it turns the isMapped checkbox to notselected-disabled unless the
                        // selection is intermediate.
                        var isDegenerate = _geometryService.IsDegenerateSelected(planesData);
                        
                        // Only the first id supplies the values shown. For multi-select, the
                        // shared type and height gathered above replace them where they are not
                        // empty.
                        string id = args[0];

                        var planeData = _geometryService.GetPlaneDetails(id);

                        if (planeData != null)
                        {
                            var availableTags = _geometryService.GetAvailableTags();
                            var isEditable = editableForMultiple;

                            // The template loaded in the constructor is cloned, so each call fills
                            // its own model rather than the stored template.
                            var plane = (PropertyModel)_defaultModel.Clone();

                            // Each of these five helpers fills its own property of the clone, and
                            // none reads a row that another writes.
                            GetPlaneType(plane, planeData, isEditable, planeType, args, isDegenerate, planesData);

                            GetListeningHeight(plane, planeData, isEditable, listeningHeight);

                            GetIsMapped(plane, planeData, isEditable, isIntermediateMapping, isDegenerate);

                            GetIsSolid(plane, planeData, isEditable, isIntermediateIssolid, isDegenerate);

                            GetTag(plane, tagsForMultiple, planeData, availableTags);

                           
                            // Shape, corner, position and image rows are built only for a single
                            // selection; with several planes they are all stripped in the else
                            // branch.
                            if (args.Count == 1)
                            {
                                // Corner rows are skipped for planes with a drawing id, and those
                                // planes take their position from the stored plane position
                                // instead of the vertex centroid.
                                GetVenueShapesParameters(planeData, plane, id, isEditable, (int)planeData.VenueShape, planeData.VenueDrawingId);
                                // A plane with a venue drawing id is shown as an image. If its
                                // drawing details come back null, none of the image rows are
                                // filled and the angle rows keep their template values.
                                if (!string.IsNullOrEmpty(planeData.VenueDrawingId))
                                {
                                    var venueDrawingDetails = _geometryService.GetVenueDrawingDetails(planeData.VenueDrawingId);

                                    if (venueDrawingDetails != null)
                                    {
                                        GetTagForImage(plane, tagsForMultiple, planeData, isEditable, availableTags);
                                        GetVenueDrawintProperty(plane, VenueDrawingInvertColorsAsset, venueDrawingDetails.ImageInvertColors, isEditable);
                                        GetVenueDrawintProperty(plane, VenueDrawingOpacityAsset, venueDrawingDetails.ImageOpacity, isEditable);
                                        GetAngle(plane, planeData, isEditable);
                                        // The general, corner and angle sections are hidden so
                                        // that only the drawing section is visible for an image.
                                        SetSectionState(plane, PlaneGeneralSessionAsset, "hidden");
                                        SetSectionState(plane, DynamicCornersAsset, "hidden");
                                        SetSectionState(plane, AnglesSectionAsset, "hidden");
                                        // The drawing section becomes "read-only" when the
                                        // read-only flag is set; otherwise it gets the text of
                                        // ControlState.Updateable.
                                        SetSectionState(plane, VenueDrawingSessionAsset, isEditable ? "read-only" : Convert.ToString(ControlState.Updateable));
                                    }
                                }
                                else
                                {
                                    // Planes without a drawing lose the horizontal, vertical and
                                    // rotation angle rows and their label.
                                    plane.RemoveProperties(AngleProperties);
                                }
                            }
                            else
                            {
                                // Multi-select drops the name, corner, rectangle, polygon,
                                // position and angle rows listed in RemovableProperties.
                                plane.RemoveProperties(RemovableProperties);
                            }

                            planeProperties.Add(plane);
                        }
                    }
                }
               
              
               


            }
            catch (Exception ex)
            {
                // The exception is logged with the method name. The dictionary built so far is
                // still returned below.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return properties;
        }

        /// <summary>
        /// Skip(1).Any() checks for a second distinct tag without counting them all. Tags A, A, B
        /// give Multiple; tags A, A give A. An empty list makes First throw.
        /// </summary>
        protected string GetTagsForMultiSelection(List<ThreeJsPlaneData> planes)
        {
            var tagsForMultiple = planes.Select(y => y.TagId).Distinct();

            return tagsForMultiple.Skip(1).Any() ? "Multiple" : tagsForMultiple.First();
        }

        /// <summary>
        /// Adds to each id the tag ids that GetChildTagIdsRecursively finds beneath it, adds the
        /// ids themselves, removes duplicates, and lets the geometry service map that set to plane
        /// ids. For example, tag T with child tag U yields the planes the service finds for T and
        /// U.
        /// </summary>
        protected List<string> GetPlanesInTags(List<string> args)
        {
            var planesIdCollection = new List<string>();

            foreach (var t in args)
            {

                List<string> plnIdList = new List<string>();

                // The helper fills the list passed by ref, and a fresh list is used for each id so
                // that results from one id are not collected twice.
                _geometryService.GetChildTagIdsRecursively(t, ref plnIdList);

                planesIdCollection.AddRange(plnIdList);
            }

            // The input ids are kept as well, so a tag with no child tags still adds its own
            // planes.
            planesIdCollection.AddRange(args);

            // Distinct means an id reached from several inputs is passed to the service only once.
            return _geometryService.GetPlanesInTags(planesIdCollection.Distinct().ToList());
        }

        /// <summary>
        /// Fills the tagName dropdown. A single DropdownValuesList holds every available tag as id
        /// and label, and its selected option is the current tag's name. The row value is the
        /// plane's tag id, or Multiple when the selection spans several tags.
        /// </summary>
        protected void GetTag(PropertyModel model, string tagsForMultiple, ThreeJsPlaneData planeData, Dictionary<string, string> availableTags)
        {
            var tagNameProperty = model.GetProperty("tagName");
            var dropDownValues = new List<DropdownValuesList>();
            var dropDownValue = new DropdownValuesList();
            foreach (var dict in availableTags)
            {
                dropDownValue.DropdownValues.Add(new DropdownValues
                {
                    Id = dict.Key, Label = dict.Value
                });
            }     
            // The comparison is exact and case-sensitive, so only the literal text Multiple from
            // GetTagsForMultiSelection counts as a multi-tag selection.
            bool multipleTags = tagsForMultiple.Equals("Multiple" );
            string tagName = multipleTags ? tagsForMultiple : _tagsService.GetTagName(planeData.TagId);
            // The MasterTag name is shown as an empty option, while the row value below still
            // carries the tag id.
            if (tagName == "MasterTag")
            {
                tagName = string.Empty;
            }

            dropDownValue.DropdownOption = tagName;
            dropDownValues.Add(dropDownValue);
            tagNameProperty.PossibleValues = dropDownValues.ToArray();
            tagNameProperty.Value = multipleTags ? tagsForMultiple : planeData.TagId;
            // On Unix the shortcut hint is set to Cmd + T; on other platforms the template's hint
            // is left unchanged.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                tagNameProperty.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        /// <summary>
        /// Fills the tagImageName row for an image plane in the same way GetTag fills tagName. It
        /// also applies the read-only flag and the matching Readonly or Updateable state.
        /// </summary>
        protected void GetTagForImage(PropertyModel model, string tagsForMultiple, ThreeJsPlaneData planeData, bool isReadonly, Dictionary<string, string> availableTags)
        {
            var state = isReadonly ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Updateable);
            var tagNameForImageProperty = model.GetProperty("tagImageName");
            tagNameForImageProperty.ReadOnly = isReadonly;
            tagNameForImageProperty.State = state;
           
            var dropDownValues = new List<DropdownValuesList>();
            var dropDownValue = new DropdownValuesList();
            foreach (var dict in availableTags)
            {
                dropDownValue.DropdownValues.Add(new DropdownValues
                {
                    Id = dict.Key, Label = dict.Value
                });
            }
            bool multipleTags = tagsForMultiple.Equals("Multiple");
            string tagName = multipleTags ? tagsForMultiple : _tagsService.GetTagName(planeData.TagId);
            if (tagName == "MasterTag")
            {
                tagName = string.Empty;
            }

            dropDownValue.DropdownOption = tagName;
            dropDownValues.Add(dropDownValue);
            tagNameForImageProperty.PossibleValues = dropDownValues.ToArray();
            tagNameForImageProperty.Value = multipleTags ? tagsForMultiple : planeData.TagId;
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                tagNameForImageProperty.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        /// <summary>
        /// Shows the three plane angles, each truncated by DoubleExtensions.TruncateValue and
        /// converted to a string. All three rows get the same read-only flag and state.
        /// </summary>
        private void GetAngle(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly)
        {

            var state = isReadonly ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Updateable);

            var hAngleProperty = model.GetProperty("HAngle");
            hAngleProperty.Value = Convert.ToString(DoubleExtensions.TruncateValue(planeData.HAngle));
            hAngleProperty.ReadOnly = isReadonly;
            hAngleProperty.State = state;


            var vAngleProperty = model.GetProperty("VAngle");
            vAngleProperty.Value = Convert.ToString(DoubleExtensions.TruncateValue(planeData.VAngle));
            vAngleProperty.ReadOnly = isReadonly;
            vAngleProperty.State = state;

            var rAngleProperty = model.GetProperty("RAngle");
            rAngleProperty.Value = Convert.ToString(DoubleExtensions.TruncateValue(planeData.RAngle));
            rAngleProperty.ReadOnly = isReadonly;
            rAngleProperty.State = state;
        }

        /// <summary>
        /// Returns a plane type only for several ids. For one id it returns empty and planesData
        /// holds that plane's details. With no ids, both strings stay empty and planesData is an
        /// empty list.
        /// </summary>
        public virtual string GetValuesForMultiSelection(List<string> args, out string listeningHeight, out List<ThreeJsPlaneData> planesData)
        {
            var planeType = string.Empty;
            listeningHeight = string.Empty;
            planesData = new List<ThreeJsPlaneData>();
            if (args.Count > 1)
            {
                // The geometry service fills listeningHeight and planesData by ref for the whole
                // selection.
                planeType = _geometryService.GetPlaneTypeInfo(args, ref listeningHeight, ref planesData);
            }
            else if (args.Count == 1)
            {
                planesData.Add(_geometryService.GetPlaneDetails(args[0]));
            }

            return planeType;
        }

        /// <summary>
        /// Returns false for a single plane without asking the service. For several planes it
        /// returns whether the geometry service finds an image among them. GetPropertyModels passes
        /// the result on as the read-only flag.
        /// </summary>
        public virtual bool AllowEditPlaneTypeOrIsSolidForMultiSelection(List<ThreeJsPlaneData> planes)
        {
            var editable = false;
            if (planes.Count > 1)
            {
                editable = _geometryService.HasImage(planes);
            }
            return editable;
        }

        /// <summary>
        /// Applies only the first entry of properties to one asset. A key starting with v is a
        /// corner coordinate: the plane is reloaded with that coordinate changed and sent to the
        /// planes handler as an updatevertex request outside the request queue. Any other key goes
        /// to UpdateBasicProperties with its raw string value. Failures are logged and swallowed,
        /// including an empty dictionary, whose default key is null.
        /// </summary>
        public virtual void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            KeyValuePair<string, string> firstProperty = properties.FirstOrDefault();
            try
            {
                var propertyKey = firstProperty.Key;

                if (propertyKey.StartsWith("v"))
                {
                    bool planeCornerUpdateRequired;
                    ThreeJs threeJs = GetThreeJsForUpdatedVertex(assetId, firstProperty, out planeCornerUpdateRequired);

                    // Nothing is sent when the axis token after the space is not X, Y or Z.
                    if (planeCornerUpdateRequired)
                    {
                        string userAction = GetUpdatedUserAction(firstProperty);
                        _planesHandler.PlanesRequestWithoutRequestQueue(threeJs, userAction, requestId, "prediction.geometry.updatevertex", false);
                    }
                }
                else
                {
                    _geometryService.UpdateBasicProperties(assetId, propertyKey, firstProperty.Value);                  
                }               
               
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Wraps the ids and properties into a queue item and hands it to VenueRequestQueueHandler
        /// under requestId. The private overload is given as the processor, so the update work is
        /// done through that callback.
        /// </summary>
        public virtual void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            var queueItem = new PropertyUpdateRequestModel()
            {
                AssetIds = assetIds,
                Properties = properties
            };

           
            var requestQueueItem = new RequestQueueDataForVenue(queueItem ,requestId, processorType:"", itemType: "");
       
            Action<object> queueDataProcessor = UpdatePropertyModels;
       
           VenueRequestQueueHandler.ProcessRequest(requestId, requestQueueItem, queueDataProcessor);
        }

        /// <summary>
        /// Queue callback. It resolves tag-only selections to planes and then chooses one update
        /// path from the first property. Several planes with a plane-type-related key take the bulk
        /// path; tag keys collect affected planes and then update in bulk; isSolid updates in bulk.
        /// Any other key goes plane by plane, and so does a plane-type-related key on a single
        /// plane. Notifications follow the update.
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            try
            {
                // The stopwatch restarts only when RunTimers is on; it is stopped and logged in
                // the plane type or tag branch below.
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }

                List<string> impactedPlanesForTag = new List<string>();

                // data must be the RequestQueueDataForVenue built by the public overload; any
                // other object makes the cast throw, and the catch logs the error.
                var requestQueueItem = (RequestQueueDataForVenue) data;

                var queueItem = (PropertyUpdateRequestModel)requestQueueItem._queueItem;

                int count = queueItem.AssetIds.Count(x=> x.StartsWith("t_"));

                // The same tag-only rule as in GetPropertyModels applies: ids are expanded only
                // when every one of them starts with t_.
                var assetIds = count == queueItem.AssetIds.Count ?  GetPlanesInTags(queueItem.AssetIds) : queueItem.AssetIds;

                var properties = queueItem.Properties;

                // Only the first property is acted on. The per-plane branch passes the whole
                // dictionary to UpdatePropertyModel, which also reads only its first entry.
                var propertyKey = properties.FirstOrDefault().Key;

                var propertyValue = properties.FirstOrDefault().Value;

                var isPlaneTypeRelatedProperty = IsPlaneTypeRelatedProperty(propertyKey);

                // The bulk path needs more than one resolved id and an exact key match in
                // PlaneTypeRelatedProperties.
                if (assetIds.Count > 1 & isPlaneTypeRelatedProperty)
                {
                    UpdateBulkPlaneProperty(assetIds, propertyKey, propertyValue);
                    SendHideLoaderToFE();
                }
                else if(propertyKey.Equals("tagName") || propertyKey.Equals("tagImageName"))
                {
                    foreach (var assetId in assetIds)
                    {
                        // Only ids starting with p are looked up. Each one adds every plane of its
                        // current tag, and because this runs before the bulk update, the list
                        // holds the planes of the tags being left.
                        if (assetId.StartsWith("p"))
                        {
                            string tagId = _tagsService.GetTagIdFromPlaneId(assetId);

                            List<string> list = _tagsService.GetPlaneIdsByTagId(tagId);

                            impactedPlanesForTag.AddRange(list);
                        }
                    }
                        
                    // Tag changes for all resolved ids are written in one bulk transaction after
                    // the affected planes are collected.
                    _geometryService.UpdateBulkPlanePropertyTransaction(assetIds, propertyKey, propertyValue);
                }
                else if (propertyKey.Equals("isSolid"))
                {
                    _geometryService.UpdateBulkPlanePropertyTransaction(assetIds, propertyKey, propertyValue);
                }
                else
                {
                    foreach (var assetId in assetIds)
                    {
                        // Each asset is updated separately, and the request's item identifier is
                        // passed on as its request id.
                        UpdatePropertyModel(assetId, properties, requestQueueItem._itemIdentifier);
                    }
                }

                // This check uses Contains rather than equality, so any key containing the plane
                // type asset name sends planepropertiesupdated. The message lists the ids as they
                // were requested, before tag expansion.
                if (properties.FirstOrDefault().Key.Contains(PlaneTypeAsset))
                {
                    var eventArgs = new PropertyReloadResponseDTO(queueItem.AssetIds, "prediction.geometry.planepropertiesupdated", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(eventArgs);

                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information($"*** Total time taken in Solrozo for Plane Type update is: {_stopwatch.Elapsed.TotalMilliseconds}");
                    }
                }

                if (properties.FirstOrDefault().Key.Contains("tagName") || properties.FirstOrDefault().Key.Contains("tagImageName"))
                {
                    // The response carries the expanded plane ids, the new tag id taken from the
                    // property value, and the tag list read after the update.
                    var tagName =  new UpdateTagResponse() 
                    { 
                        ImpactedPlaneIds = assetIds,
                        TargetTagId = properties.FirstOrDefault().Value,
                        Tags = _geometryService.GetTags()
                    };
               
                    var eventArgs = new UpdateTagResponseDto(tagName, "prediction.geometry.deletetag", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(eventArgs);
                    // The event gets the planes collected before the update, not the resolved ids.
                    _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = impactedPlanesForTag });
                    SendHideLoaderToFE();
                    if (AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information($"*** Total time taken in Solrozo for Tag Name change is: {_stopwatch.Elapsed.TotalMilliseconds}");
                    }
                }

                // Vertex edits already passed their user action to the planes handler in
                // UpdatePropertyModel, so only other keys fire a venue-changed event here. The
                // action text uses plural wording when more than one plane was updated.
                if (!properties.FirstOrDefault().Key.StartsWith("v"))
                {
                    var userAction = GetUpdatedUserAction(properties.FirstOrDefault(), assetIds.Count > 1?  true:false);
                    _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
                    SendHideLoaderToFE();
                }

                // Changes to plane type, listening height or isMapped remove every probe on the
                // affected planes, for one plane as well as for several.
                if (isPlaneTypeRelatedProperty)
                {
                    _probesService.RemoveAllProbesOnPlaneTransaction(assetIds);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }



        /// <summary>
        /// Exact, case-sensitive match against the three keys in PlaneTypeRelatedProperties.
        /// </summary>
        private bool IsPlaneTypeRelatedProperty(string propertyKey)
        {
            return PlaneTypeRelatedProperties.Contains(propertyKey);
        }
        
        /// <summary>
        /// Sends a hide-loader message with the flag true and status SUCCESS through
        /// _solrozoManager. The returned task is not awaited.
        /// </summary>
        protected void SendHideLoaderToFE()
        {
            var response = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(response);
        }

        /// <summary>
        /// Converts the stored IsMapped value with Convert.ToBoolean, writes it as True or False
        /// text, and gets the checkbox state from GetStateOfIsMapped.
        /// </summary>
        protected void GetIsMapped(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, bool isIntermediate, bool isDegenerate)
        {
            var mappedValue = Convert.ToBoolean(planeData.IsMapped);
            var isMappedprop = model.GetProperty(IsMappedProperty);
            isMappedprop.Value = Convert.ToString(mappedValue);
            isMappedprop.ReadOnly = isReadonly;
            isMappedprop.State = GetStateOfIsMapped(isDegenerate, isReadonly, isIntermediate, mappedValue);
        }

        /// <summary>
        /// Handles the isSolid checkbox in the same way, with its state from GetStateOfIsSolid.
        /// </summary>
        protected void GetIsSolid(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, bool isIntermediate, bool isDegenerate)
        {
            var solidValue = Convert.ToBoolean(planeData.IsSolid);
            var isSolidprop = model.GetProperty("isSolid");
            isSolidprop.Value = Convert.ToString(solidValue);
            isSolidprop.ReadOnly = isReadonly;
            isSolidprop.State = GetStateOfIsSolid(isDegenerate, isReadonly, isIntermediate, solidValue);
        }

        /// <summary>
        /// The state becomes Readonly for a degenerate selection as well as when the flag is set,
        /// but the ReadOnly field follows only the flag. A non-empty shared type from multi-select
        /// wins; otherwise the geometry service names the first plane's type. If any selected plane
        /// has an image, the type sub-section title is set to TYPE.
        /// </summary>
        protected void GetPlaneType(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, string planeTypeForMultiple, List<string> args, bool isDegenerate, List<ThreeJsPlaneData> planesData)
        {
            var state = isReadonly || isDegenerate ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Updateable);
            var planeTypeValue = _geometryService.GetPlaneType(planeData.Type);
            var planeTypeProp = model.GetProperty(PlaneTypeAsset);
            planeTypeProp.Value = string.IsNullOrEmpty(planeTypeForMultiple)  ? planeTypeValue : planeTypeForMultiple;
            planeTypeProp.ReadOnly = isReadonly; 
            planeTypeProp.State = state;

            bool isImage = _geometryService.HasImage(planesData);
            if (isImage)
            {
                var compositeProperty = model.GetCompositeProperty(PlaneTypeSubSection);
                compositeProperty.Title = TYPE;

            }
        }

        /// <summary>
        /// An empty stored height is shown as Seated, and a non-empty shared height from
        /// multi-select then replaces it. With stored and shared heights both empty the row shows
        /// Seated; with a shared value H it shows H.
        /// </summary>
        protected void GetListeningHeight(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, string listeningHeightForMultiple)
        {
            var state = isReadonly ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Updateable);

            var listeningHeightProp = model.GetProperty(ListeningHeightAsset);
            listeningHeightProp.Value = string.IsNullOrEmpty(planeData.ListeningHeightType) ? "Seated" : planeData.ListeningHeightType;
            listeningHeightProp.Value = string.IsNullOrEmpty(listeningHeightForMultiple)  ? listeningHeightProp.Value : listeningHeightForMultiple;
            listeningHeightProp.ReadOnly = isReadonly;
            listeningHeightProp.State = state;
        }

        /// <summary>
        /// Builds the user-action text for one property change. For corner keys the token after the
        /// space is the axis: key '&lt;id&gt; X' with value 3.5 gives "Updated Plane Corner X:
        /// 3.5", or "Updated Corner X: 3.5" for several planes. Other known keys map to fixed
        /// phrases in singular or plural form. An unlisted key returns an empty string.
        /// </summary>
        protected string GetUpdatedUserAction(KeyValuePair<string, string> property, bool multipleUpdates = false)
        {
            var userAction = string.Empty;
            var propertyKey = property.Key;
            if (propertyKey.StartsWith("v"))
            {
                userAction = multipleUpdates == false ? "Updated Plane " : "Updated ";
                var corner = propertyKey.Split(' ')?[1]!;
                userAction += $"Corner {corner}: {property.Value}";
            }
            else
            {
                switch (propertyKey)
                {
                    case PlaneNameAsset:
                        userAction = $"Rename Plane: {property.Value}";
                        break;
                    case PlaneTypeAsset:
                        userAction = $"Updated Plane Type: {property.Value}";
                        break;
                    case ListeningHeightAsset:
                        userAction = $"Updated Listening Height: {property.Value}";
                        break;
                    case IsMappedProperty:
                        // isMapped and isSolid parse their value with Convert.ToBoolean, so it
                        // must be boolean text. For example, isMapped True on several planes gives
                        // MULTIPLEPLANES followed by ": included in mapping".
                        userAction = (multipleUpdates == false ? $"Plane" : MULTIPLEPLANES) + (Convert.ToBoolean(property.Value) ? ": included in mapping" : ": excluded from mapping");
                        break;
                    case "isSolid":
                        // A true isSolid value is reported as orbit transparency disabled, and a
                        // false one as enabled.
                        userAction = (multipleUpdates == false ? $"Plane" : MULTIPLEPLANES) +  (Convert.ToBoolean(property.Value) ? ": disabled orbit transparency" : ": enabled orbit transparency");
                        break;
                    case VenueDrawingOpacityAsset:
                        userAction = $"Updated {(multipleUpdates == false ? "Image": MULTIPLEIMAGES)} Opacity";
                        break;
                    case VenueDrawingInvertColorsAsset:
                        userAction = $"Updated {(multipleUpdates == false ? "Image" : MULTIPLEIMAGES)} invert drawing color";
                        break;
                    case "tagName":
                        userAction = $"Updated {(multipleUpdates == false ? "Geometry" : "Geometries")} Tag";
                        break;
                    case "tagImageName":
                        userAction = $"Updated {(multipleUpdates == false ? "Image" : MULTIPLEIMAGES)} Tag";
                        break;
                }
            }

            return userAction;
        }

        
        /// <summary>
        /// Writes any value as text with Convert.ToString and applies the read-only flag and state.
        /// It is used for the invert-colors and opacity rows.
        /// </summary>
        protected void GetVenueDrawintProperty(PropertyModel model, string propertyName, object propertyValue, bool isReadonly)
        {
            var state = isReadonly ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Updateable);
            var visibileProperty = model.GetProperty(propertyName);
            visibileProperty.Value = Convert.ToString(propertyValue);
            visibileProperty.ReadOnly = isReadonly;
            visibileProperty.State = state;
        }

        /// <summary>
        /// Sets a composite section's state by name; a section that the model lacks is skipped
        /// without error.
        /// </summary>
        protected void SetSectionState(PropertyModel model, string propertyName, string state)
        {
            var visibileProperty = model.GetCompositeProperty(propertyName);
            if (visibileProperty != null) visibileProperty.State = state;
        }

        /// <summary>
        /// Clears SPL data first, then writes the property to all planes in one transaction, and
        /// then updates SO edges, which happens only for a plane type key.
        /// </summary>
        private void UpdateBulkPlaneProperty(List<string> assetIds, string propertyKey, string propertyValue)
        {
            ResetSpl();

            _geometryService.UpdateBulkPlanePropertyTransaction(assetIds, propertyKey, propertyValue);

            UpdateSOEdgeTypeTransaction(assetIds, propertyKey, propertyValue);
        }

        /// <summary>
        /// Calls both SPL handler resets, the 3D one first and then the 2D one.
        /// </summary>
        private void ResetSpl()
        {
            _splPersistencyHandler.Set3dSplPersistenceFlagsAndSendClear3dSplToFE();
            _splPersistencyHandler.Clear2dSplCacheAndSendClear2dSplToFE();
        }

        /// <summary>
        /// For a plane type change only, each plane id is passed with the new type to the special
        /// object service, one call per plane.
        /// </summary>
        private void UpdateSOEdgeTypeTransaction(List<string> assetIds, string propertyKey, string propertyValue)
        {
            if (propertyKey == PlaneTypeAsset)
            {
                foreach (string assetId in assetIds)
                {
                    _specialObjectService.UpdatePlaneTypeOfSOEdge(assetId, propertyValue);
                }
            }
        }

        /// <summary>
        /// With conversion, it returns a new vertex with the same Id and each coordinate passed
        /// through ConvertMetersToFeet. Without conversion, it returns the stored vertex instance
        /// itself.
        /// </summary>
        private ThreeJsVertex GetUnitConvertedCornerDetails(ThreeJsVertex cornerDetailsFromDb, bool unitConversionRequired)
        {
            if (unitConversionRequired)
            {
                var unitConvertedCornerDetails = new ThreeJsVertex();

                unitConvertedCornerDetails.Id = cornerDetailsFromDb.Id;

                foreach (var vertexPoint in cornerDetailsFromDb.Value)
                {
                    unitConvertedCornerDetails.Value.Add(vertexPoint.ConvertMetersToFeet());
                }
                return unitConvertedCornerDetails;
            }
            else
            {
                return cornerDetailsFromDb;
            }
        }

        /// <summary>
        /// Corner rows are built only for planes without a drawing. An Arbitrary shape without a
        /// drawing keeps only its corners: rectangle, polygon and position rows are removed and the
        /// method returns. Every other case, including any image plane, goes on to position plus
        /// rectangle or polygon rows.
        /// </summary>
        private void GetVenueShapesParameters(ThreeJsPlaneData planeData, PropertyModel model, string planeId, bool isReadonly, int venueShape, string venuDrawingId)
        {
            var vertexIds = _geometryService.GetVertices(planeId);

            bool isImage = !string.IsNullOrEmpty(venuDrawingId);

            if (!isImage)
            {
                GetCornerValues(model, isReadonly, vertexIds, venueShape);
            }

            if (venueShape == (int)VenueShape.Arbitrary && !isImage)
            {
                model.RemoveProperties(RemovableRectanglePolygonProperties);
                return;
            }

            GetRectangleOrPolygonParameters(planeData, model, isReadonly, venueShape, vertexIds,isImage);
        }

        /// <summary>
        /// Position is filled for every shape that reaches this method. Rectangle and Square get
        /// length and breadth and lose the polygon rows. Other shapes lose the rectangle rows and
        /// get side count and radius, except image planes, which lose the polygon rows too and keep
        /// only position.
        /// </summary>
        private void GetRectangleOrPolygonParameters(ThreeJsPlaneData planeData, PropertyModel model, bool isReadonly, int venueShape, IList<string> vertexIds, bool isImage)
        {
            var state = isReadonly ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Updateable);
            var unitConversionRequired = _appSettingsHandler.UnitConversionRequired();

            // The centroid is computed for every plane here, but image planes use it for nothing,
            // because their position comes from planeData and their polygon rows are removed.
            var centroid = GetCentroid(vertexIds, vertexIds.Count);

            GetPositionProperties(planeData, model, centroid, state, unitConversionRequired, isImage);

            if (venueShape == (int)VenueShape.Rectangle || venueShape == (int)VenueShape.Square)
            {
                GetRectangleProperties(model, state, unitConversionRequired, vertexIds, venueShape);

                model.RemoveProperties(RemovablePolygonProperties);
            }
            else
            {
                model.RemoveProperties(RemovableRectangleProperties);

                if (!isImage)
                {
                    GetPolygonProperties(model, state, unitConversionRequired, vertexIds, centroid);
                }
                else
                {
                    model.RemoveProperties(RemovablePolygonProperties);
                }
            }
        }

        /// <summary>
        /// Reuses the rectangle parameter section by renaming it to the polygon section. The side
        /// count is the vertex count, and the radius is the distance from the first vertex to the
        /// centroid. Vertices (1,0,0), (0,1,0), (-1,0,0) and (0,-1,0) have centroid (0,0,0), giving
        /// 4 sides and radius 1.
        /// </summary>
        private void GetPolygonProperties(PropertyModel model, string state, bool unitConversionRequired, IList<string> vertexIds, ThreeJsVertex centroid)
        {
            var compositeProperty = model.GetCompositeProperty(RectangleParameterSection);
            compositeProperty.Name = PolygonParameterSection;
            var noOfSidesProperty = model.GetProperty(NoOfSides);
            var polygonRadiusProperty = model.GetProperty(PolygonRadius);
            var postion1 = _geometryService.GetVertexDetails(vertexIds[0]);


            noOfSidesProperty.Value = vertexIds.Count;
            polygonRadiusProperty.Value = GetDistanceBtnTwoPoints(postion1, centroid, unitConversionRequired).TruncateValue();
            noOfSidesProperty.State = state;
            polygonRadiusProperty.State = state;

            // The bounds are converted from meters to feet and truncated, so they use the same
            // unit as the converted radius and its FeetUnit label.
            if (unitConversionRequired)
            {
                polygonRadiusProperty.Metadata.Unit = FeetUnit;
                polygonRadiusProperty.Min = polygonRadiusProperty.Min.ConvertMetersToFeet().TruncateValue();
                polygonRadiusProperty.Max = polygonRadiusProperty.Max.ConvertMetersToFeet().TruncateValue();
            }
        }

        /// <summary>
        /// Averages each coordinate over the vertices fetched one by one, dividing by noOfVertices
        /// (callers pass vertexIds.Count). Vertices (0,0,0), (2,0,0) and (1,3,0) give (1,1,0). Each
        /// vertex needs at least three coordinates, and an empty list gives NaN components because
        /// 0.0/0 is NaN.
        /// </summary>
        private ThreeJsVertex GetCentroid(IList<string> vertexIds, int noOfVertices)
        {
            double x = 0, y = 0, z = 0;
            foreach (var vId in vertexIds)
            {
                var vertex = _geometryService.GetVertexDetails(vId);
                x += vertex.Value[0];
                y += vertex.Value[1];
                z += vertex.Value[2];
            }

            var centroid = new ThreeJsVertex();
            centroid.Value.Add(x / noOfVertices);
            centroid.Value.Add(y / noOfVertices);
            centroid.Value.Add(z / noOfVertices);
            return centroid;
        }

        /// <summary>
        /// Needs at least three vertices. The first side runs from vertex 1 to vertex 2 and the
        /// second from vertex 2 to vertex 3. Square puts them into length and breadth in that
        /// order; any other shape reaching here swaps them. For (0,0,0), (4,0,0), (4,3,0) the sides
        /// are 4 and 3, so Square shows length 4 and breadth 3, while Rectangle shows length 3 and
        /// breadth 4.
        /// </summary>
        private void GetRectangleProperties(PropertyModel model, string state, bool unitConversionRequired, IList<string> vertexIds, int venueShape)
        {
            var lengthProperty = model.GetProperty(RectangleLength);
            var breadthProperty = model.GetProperty(RectangleBreadth);
            var postion1 = _geometryService.GetVertexDetails(vertexIds[0]);
            var position2 = _geometryService.GetVertexDetails(vertexIds[1]);
            var position3 = _geometryService.GetVertexDetails(vertexIds[2]);


            var length = GetDistanceBtnTwoPoints(postion1, position2, unitConversionRequired);
            var breadth = GetRectBreadth(position2, position3, unitConversionRequired);
            var isSquare = venueShape == (int)VenueShape.Square;

            lengthProperty.Value = isSquare ? length.TruncateValue() : breadth.TruncateValue();
            breadthProperty.Value = isSquare ? breadth.TruncateValue() : length.TruncateValue();
            lengthProperty.State = state;
            breadthProperty.State = state;

            // Both rows' Min and Max bounds are converted from meters to feet and truncated,
            // matching the converted side lengths.
            if (unitConversionRequired)
            {
                lengthProperty.Metadata.Unit = FeetUnit;
                breadthProperty.Metadata.Unit = FeetUnit;

                lengthProperty.Min = lengthProperty.Min.ConvertMetersToFeet().TruncateValue();
                lengthProperty.Max = lengthProperty.Max.ConvertMetersToFeet().TruncateValue();

                breadthProperty.Min = breadthProperty.Min.ConvertMetersToFeet().TruncateValue();
                breadthProperty.Max = breadthProperty.Max.ConvertMetersToFeet().TruncateValue();
            }
        }

        private void GetPositionProperties(ThreeJsPlaneData planeData, PropertyModel model, ThreeJsVertex centroid, string state, bool unitConversionRequired, bool isImage)
        {
            var positionXProperty = model.GetProperty(PositionX);
            var positionYProperty = model.GetProperty(PositionY);
            var positionZProperty = model.GetProperty(PositionZ);
            positionXProperty.State = state;
            positionYProperty.State = state;
            positionZProperty.State = state;

            if (unitConversionRequired)
            {
                if (isImage)
                {
                    positionXProperty.Value =Convert.ToDouble(planeData.Position.X).ConvertMetersToFeet().TruncateValue();
                    positionYProperty.Value = Convert.ToDouble(planeData.Position.Y).ConvertMetersToFeet().TruncateValue();
                    positionZProperty.Value = Convert.ToDouble(planeData.Position.Z).ConvertMetersToFeet().TruncateValue();
                }
                else
                {
                    positionXProperty.Value = centroid.Value[0].ConvertMetersToFeet().TruncateValue();
                    positionYProperty.Value = centroid.Value[1].ConvertMetersToFeet().TruncateValue();
                    positionZProperty.Value = centroid.Value[2].ConvertMetersToFeet().TruncateValue();
                }

                positionXProperty.Metadata.Unit = FeetUnit;
                positionYProperty.Metadata.Unit = FeetUnit;
                positionZProperty.Metadata.Unit = FeetUnit;

                positionXProperty.Min = positionXProperty.Min.ConvertMetersToFeet().TruncateValue();
                positionXProperty.Max = positionXProperty.Max.ConvertMetersToFeet().TruncateValue();

                positionYProperty.Min = positionYProperty.Min.ConvertMetersToFeet().TruncateValue();
                positionYProperty.Max = positionYProperty.Max.ConvertMetersToFeet().TruncateValue();

                positionZProperty.Min = positionZProperty.Min.ConvertMetersToFeet().TruncateValue();
                positionZProperty.Max = positionZProperty.Max.ConvertMetersToFeet().TruncateValue();
            }
            else
            {
                if (isImage)
                {
                    positionXProperty.Value = Convert.ToDouble(planeData.Position.X).TruncateValue();
                    positionYProperty.Value = Convert.ToDouble(planeData.Position.Y).TruncateValue();
                    positionZProperty.Value = Convert.ToDouble(planeData.Position.Z).TruncateValue();
                }
                else
                {
                    positionXProperty.Value = centroid.Value[0].TruncateValue();
                    positionYProperty.Value = centroid.Value[1].TruncateValue();
                    positionZProperty.Value = centroid.Value[2].TruncateValue();
                }
            }
        }

        private static double GetDistanceBtnTwoPoints(ThreeJsVertex vertex1, ThreeJsVertex vertex2, bool unitConversionRequired)
        {
            var distance = Math.Sqrt(Math.Pow((vertex2.Value[0] - vertex1.Value[0]), 2) + Math.Pow((vertex2.Value[1] - vertex1.Value[1]), 2) + Math.Pow((vertex2.Value[2] - vertex1.Value[2]), 2));
            return unitConversionRequired ? distance.ConvertMetersToFeet() : distance;
        }

        /// <summary>
        /// Uses the same Euclidean formula as GetDistanceBtnTwoPoints, applied to the second and
        /// third vertices of a rectangle.
        /// </summary>
        private static double GetRectBreadth(ThreeJsVertex vertex2, ThreeJsVertex vertex3, bool unitConversionRequired)
        {
            var distance = Math.Sqrt(Math.Pow((vertex3.Value[0] - vertex2.Value[0]), 2) + Math.Pow((vertex3.Value[1] - vertex2.Value[1]), 2) + Math.Pow((vertex3.Value[2] - vertex2.Value[2]), 2));
            return unitConversionRequired ? distance.ConvertMetersToFeet() : distance;
        }

        /// <summary>
        /// Fills the dynamic corner section of a plane without a drawing. Corners are editable only
        /// for an Arbitrary shape, and other shapes force the read-only flag. Each child of the
        /// section is matched in order to a vertex id, and its rows are re-keyed by that id, so
        /// edits return as '&lt;vertex id&gt; &lt;axis&gt;' keys that GetThreeJsForUpdatedVertex
        /// parses.
        /// </summary>
        private void GetCornerValues(PropertyModel model, bool isReadonly, IList<string> vertexIds, int venueShape)
        {
            if (venueShape != (int)VenueShape.Arbitrary)
            {
                isReadonly = true;
            }
            // Passes one less than the vertex count to AddPropertyChildren. The loop below indexes
            // vertexIds by child position, so the section must not end up with more children than
            // vertices.
            model.AddPropertyChildren(DynamicCornersAsset, vertexIds.Count - 1);
            var state = isReadonly ? Convert.ToString(ControlState.Readonly) : Convert.ToString(ControlState.Updateable);
            var dynamicCornersProperty = model.GetCompositeProperty(DynamicCornersAsset);
            // The section's first icon is disabled whenever the corners are read-only.
            dynamicCornersProperty.PossibleIcons[0].Disabled = isReadonly;
            var index = 0;
            var unitConversionRequired = _appSettingsHandler.UnitConversionRequired();

            var unit = _appSettingService.GetSelectedUnit();
            // The selected unit is appended to the title in lower case; a unit text of Feet would
            // add " (feet)".
            dynamicCornersProperty.Title = dynamicCornersProperty.Title + " (" + unit.ToLower() + ")";

            // The last child id marks the newest corner, whose X field gets focus when a corner
            // was just added.
            var cornerCount = dynamicCornersProperty.CompositePropertyChildren.LastOrDefault();
            foreach (var child in dynamicCornersProperty.CompositePropertyChildren)
            {
                CompositeProperty modelC;
                // Children missing from the model's composite map are skipped and do not advance
                // index.
                model.CompositePropertyChildren.TryGetValue(child, out modelC);
                if (modelC != null)
                {
                    CompositeProperty corner = model.GetLeafCompositePorperty(modelC);
                    if (corner != null)
                    {
                        var cornerFromDb = _geometryService.GetVertexDetails(vertexIds[index]);
                        var unitConvertedCornerDetails = GetUnitConvertedCornerDetails(cornerFromDb, unitConversionRequired);

                        // The corner's leaf section is renamed to the vertex id.
                        corner.Name = unitConvertedCornerDetails.Id;
                        corner.State = state;
                        var propNewCollection = new HashSet<string>();

                        var focusOnText = _isCornerAdded && child.Equals(cornerCount);

                        foreach (var assetProp in corner.Properties)
                        {
                            Property modelP;
                            model.Properties.TryGetValue(assetProp, out modelP);
                            // The vertex index label row is re-keyed by the vertex id alone and
                            // labelled with the 1-based corner number.
                            if (modelP != null && modelP.Name.Equals(VertexIndexLabel))
                            {
                                //VertexIndex
                                modelP.Id = unitConvertedCornerDetails.Id;
                                propNewCollection.Add(modelP.Id);
                                // Each row is added under its new key and its old key is removed.
                                // The new keys are collected and replace the corner's row list
                                // after the loop.
                                model.Properties.Add(modelP.Id, modelP);
                                model.Properties.Remove(assetProp);
                                var cornerIndex = Convert.ToString(index + 1);
                                modelP.Metadata.LabelValue = cornerIndex;
                            }
                            else if (modelP != null)
                            {
                                // Coordinate rows get the key '<vertex id> <placeholder>', are
                                // bound to the vertex id, and are named CornerTitle plus axis plus
                                // the 1-based number, so the second corner's Y row ends in Y2.
                                modelP.Id = unitConvertedCornerDetails.Id + " " + modelP.PlaceHolder;
                                modelP.BoundTo = unitConvertedCornerDetails.Id;
                                modelP.ReadOnly = isReadonly;
                                modelP.State = state;

                                modelP.Name = CornerTitle + modelP.PlaceHolder +(index +1).ToString();
                                propNewCollection.Add(modelP.Id);
                                model.Properties.Add(modelP.Id, modelP);
                                model.Properties.Remove(assetProp);
                                // The bounds are converted when the selected unit text equals
                                // FeetUnit, while the values come from a vertex converted
                                // according to UnitConversionRequired; the two settings are read
                                // separately.
                                if (unit.Equals(FeetUnit))
                                {
                                    modelP.Min = modelP.Min.ConvertMetersToFeet();
                                    modelP.Max = modelP.Max.ConvertMetersToFeet();
                                }

                                // Placeholders X, Y and Z take coordinate 0, 1 and 2; any other
                                // placeholder keeps its value. Only the X row receives the focus
                                // flag.
                                switch (modelP.PlaceHolder)
                                {
                                    case "X":
                                        modelP.Value = unitConvertedCornerDetails.Value[0].TruncateValue();
                                        modelP.Metadata.Focus = focusOnText;
                                        break;
                                    case "Y":
                                        modelP.Value = unitConvertedCornerDetails.Value[1].TruncateValue();
                                        break;
                                    case "Z":
                                        modelP.Value = unitConvertedCornerDetails.Value[2].TruncateValue();
                                        break;
                                    default:
                                        continue;
                                }
                            }
                        }

                        // The corner's old row keys are replaced by the re-keyed set.
                        corner.Properties.Clear();
                        foreach (var prop in propNewCollection)
                        {
                            corner.Properties.Add(prop);
                        }                       
                    }

                    index++;
                }
            }

            // The flag is cleared after one build, so focus goes to the new corner only on the
            // first panel build after AddCorner.
            _isCornerAdded = false;
        }

        /// <summary>
        /// Parses a key of the form '&lt;vertex id&gt; &lt;axis&gt;'. Only for axis X, Y or Z is
        /// the plane loaded and planeUpdateRequired set. The named vertex's coordinate is then
        /// overwritten, converted from feet to meters when unit conversion is on. If the vertex id
        /// is not among the plane's vertices, the flag stays true and the data returns unchanged. A
        /// key without a space makes the second Split index throw.
        /// </summary>
        private ThreeJs GetThreeJsForUpdatedVertex(string assetId, KeyValuePair<string, string> properties, out bool planeUpdateRequired)
        {
            ThreeJs planeData = null;
            planeUpdateRequired = false;
            var propertyKey = properties.Key;
            
            if (propertyKey.Contains("v"))
            {
                var vertexId = propertyKey.Split(' ')[0];

                var verticesIndex = propertyKey.Split(' ')[1];

                if (_listOfXYZ.Contains(verticesIndex))
                {
                    planeUpdateRequired = true;
                    planeData = _geometryService.GetThreeJsDataFromDB(new List<string>() { assetId }, false);
                    ThreeJsVertex vertex = null;
                    if (planeData.Vertices.ContainsKey(vertexId))
                    {
                        vertex = planeData.Vertices[vertexId];
                    }
                    var value = Convert.ToDouble(properties.Value);
                    // The loop maps the axis letter to its index in _listOfXYZ: X to 0, Y to 1, Z
                    // to 2.
                    for (var i = 0; i < _listOfXYZ.Count; i++)
                    {
                        if (verticesIndex.Equals(_listOfXYZ[i]))
                        {
                            if (vertex == null)
                            {
                                break;
                            }
                         
                            vertex.Value[i] = _appSettingsHandler.UnitConversionRequired() ? value.ConvertFeetToMeters() : value;
                           
                            break;
                        }
                    }
                }
            }

            return planeData;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the second test reads (not mapped and read-only) or
        /// degenerate. An intermediate selection gives intermediate whatever else holds. Degenerate
        /// and not intermediate gives notselected-disabled. Mapped, read-only and not degenerate
        /// gives selected-disabled. Editable and not degenerate gives an empty state.
        /// </summary>
        private string GetStateOfIsMapped(bool isDegenarate, bool isReadonly, bool isIntermediate, bool isMapped)
        {
            string state = string.Empty;

            if (isIntermediate)
            {
                state = "intermediate";
            }
            else if (!isMapped && isReadonly || isDegenarate)
            {
                state = "notselected-disabled";
            }
            else if (isMapped && isReadonly)
            {
                state = "selected-disabled";
            }
           
            return state;
        }

        /// <summary>
        /// The read-only flag hides the checkbox before any other test. Otherwise intermediate
        /// comes first, then a degenerate selection gives notselected-disabled, and an editable,
        /// non-degenerate, non-intermediate selection gives an empty state.
        /// </summary>
        private string GetStateOfIsSolid(bool isDegenarate, bool isReadonly, bool isIntermediate, bool isSolid)
        {
            string state = string.Empty;

            if (isReadonly)
            {
                state = "hidden";
            }else if (isIntermediate)
            {
                state = "intermediate";
            }
            else if (!isSolid && isReadonly || isDegenarate)
            {
                state = "notselected-disabled";
            }
            else if (isSolid && isReadonly)
            {
                state = "selected-disabled";
            }

            return state;
        }

        /// <summary>
        /// Stores the services, loads the Plane property template once for GetPropertyModels to
        /// clone, and subscribes OnAddingCorner to AddCorner.
        /// </summary>
        public PlanePropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor,
            IAppSettingsService appSettingService,IGeometryService planeService, 
            IPlanesHandler planesHandler, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager,
             IAppSettingsHandler appSettingsHandler, IProbesService probesService, 
             ISpecialObjectService specialObjectService, ISignallingEvents signallingEvents, 
             IGCFSnapshots gcfSnapshots, ISplPersistencyHandler splPersistencyHandler, ITagsService tagsService)
        {
            _appSettingService = appSettingService;
            _geometryService = planeService;
            _planesHandler = planesHandler;
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Plane");
            _predictionEvents = predictionEvents;

            _solrozoManager = solrozoManager;
           
            _appSettingsHandler = appSettingsHandler;

            _probesService = probesService;

            _predictionEvents.AddCorner += OnAddingCorner;

            _specialObjectService = specialObjectService;

            _signallingEvents = signallingEvents;

            _gcfSnapshots = gcfSnapshots;

            _splPersistencyHandler = splPersistencyHandler;

            _tagsService = tagsService;
        }

        /// <summary>
        /// Only sets the flag; GetCornerValues reads it to focus the newest corner's X field and
        /// then clears it.
        /// </summary>
        private void OnAddingCorner(object sender, EventArgs e)
        {
            _isCornerAdded = true;
        }

        #region Destructor

        /// <summary>
        /// The finalizer removes the AddCorner subscription made in the constructor.
        /// </summary>
        ~PlanePropertiesHandler()
        {
            _predictionEvents.AddCorner -= OnAddingCorner;
        }

        #endregion
        #region declarations

        private readonly IPredictionEvents _predictionEvents;
        /// <summary>
        /// One stopwatch is shared by all queued updates; it times from the callback's start to the
        /// plane type or tag message.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// The Plane template from the metadata processor; GetPropertyModels clones it and never
        /// fills it directly.
        /// </summary>
        private readonly Model _defaultModel;
        private readonly IGeometryService _geometryService;
        private readonly IAppSettingsService _appSettingService;
        private readonly IPlanesHandler _planesHandler;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IAppSettingsHandler _appSettingsHandler;
        private readonly IProbesService _probesService;
        private readonly ISpecialObjectService _specialObjectService;
        private readonly ISignallingEvents _signallingEvents;
        private readonly IGCFSnapshots _gcfSnapshots;
        private readonly ISplPersistencyHandler _splPersistencyHandler;
        private readonly ITagsService _tagsService;
        /// <summary>
        /// Set by the AddCorner event and cleared at the end of GetCornerValues.
        /// </summary>
        private bool _isCornerAdded;

        /// <summary>
        /// The position of each letter is the coordinate index used when a corner edit is written
        /// back.
        /// </summary>
        private readonly List<string> _listOfXYZ = new List<string>()
        {
            "X", "Y", "Z"
        };       

        /// <summary>
        /// Rows removed when more than one plane is selected.
        /// </summary>
        private readonly List<string> RemovableProperties = new List<string>()
        {
            PlaneNameAsset,
            "CornerX",
            "CornerY",
            "CornerZ",
            VertexIndexLabel,
            RectangleBreadthName,
            RectangleLengthName,
            RectangleLength,
            RectangleBreadth,
            NoOfSidesName,
            PolygonRadiusName,
            NoOfSides,
            PolygonRadius,
            PositionX,
            PositionY,
            PositionZ,
            PositionLabel,
            "HAngle",
            "VAngle",
            "RAngle",
            AngleLabel
        };

        /// <summary>
        /// Rows removed for an Arbitrary shape without a drawing, leaving only its corners.
        /// </summary>
        private readonly List<string> RemovableRectanglePolygonProperties = new List<string>()
        {
            RectangleBreadthName,
            RectangleLengthName,
            RectangleLength,
            RectangleBreadth,
            NoOfSidesName, PolygonRadiusName, NoOfSides,PolygonRadius, PositionX, PositionY, PositionZ ,PositionLabel
            };

        /// <summary>
        /// Rows removed for shapes other than Rectangle and Square.
        /// </summary>
        private readonly List<string> RemovableRectangleProperties = new List<string>() { RectangleBreadthName, RectangleLengthName, RectangleLength, RectangleBreadth };

        /// <summary>
        /// Rows removed for Rectangle and Square, and for image planes of other shapes.
        /// </summary>
        private readonly List<string> RemovablePolygonProperties = new List<string>() {NoOfSidesName, PolygonRadiusName, NoOfSides, PolygonRadius};

        /// <summary>
        /// Angle rows and their label, removed for planes without a drawing.
        /// </summary>
        private readonly List<string> AngleProperties = new List<string>() { "HAngle", "VAngle", "RAngle" , AngleLabel };

        /// <summary>
        /// Keys that select the bulk path for several planes and that trigger probe removal after
        /// any update.
        /// </summary>
        private readonly List<string> PlaneTypeRelatedProperties = new List<string>() { PlaneTypeAsset, ListeningHeightAsset,IsMappedProperty };

        /// <summary>
        /// Guards model building in GetPropertyModels.
        /// </summary>
        private readonly object lockObject = new object();
       
        
        #endregion
    }
}
