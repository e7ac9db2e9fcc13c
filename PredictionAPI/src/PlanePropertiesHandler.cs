/*
 * Builds the property-panel model for selected planes and applies panel edits back to the
 * geometry. GetPropertyModels turns tag-only selections into planes, reads plane data from the
 * geometry service, and fills a clone of the "Plane" template through the Get* helpers, removing
 * rows that do not apply to multi-select, image planes or the plane's shape. UpdatePropertyModels
 * queues each edit; the queued callback reads the first property only, picks a bulk, tag, isSolid
 * or per-plane path, and then notifies the front end, fires events and removes probes when needed.
 * Corner rows are keyed '<vertex id> <axis>', which the vertex update path parses back.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using PropertiesEngine;
using VenueSynthesisService.Interfaces;
using PredictionAPI;
using Infrastructure;
using Infrastructure.Events;
using PredictionDTO.GCFThreeJS;
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using Utilities;
using System.Diagnostics;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO.Tags;
using PredictionDTO.Venue;
using System.Drawing;
using GCFSPL.Interfaces;
using static Utilities.VenueEnums;

namespace PredictionAPI
{
    /// <summary>
    /// Handles the plane property requests
    /// </summary>
    public partial class PlanePropertiesHandler : IPlanePropertiesHandler, IPropertyHandler
    {
        /// <summary>
        /// The Plane template loaded in the constructor. It is typed dynamic, so the Clone call in
        /// GetPropertyModels is resolved at run time and its result is cast to PropertyModel.
        /// </summary>
        protected dynamic _defaultModel;
        protected IGeometryService _geometryService;
        protected IPlanesHandler _planesHandler;
        protected IPredictionEvents _predictionEvents;
        protected ISolrozoManager _solrozoManager;
        protected IProbesService _probesService;
        protected readonly IAppSettingsService _appSettingService;
        protected ISpecialObjectService _specialObjectService;
        protected IAppSettingsHandler _appSettingsHandler;
        /// <summary>
        /// Created in the constructor; it guards model building in GetPropertyModels.
        /// </summary>
        protected object lockObject;
        protected readonly ISignallingEvents _signallingEvents;
        protected readonly IGCFSnapshots _gcfSnapshots;
        protected readonly ISplPersistencyHandler _splPersistencyHandler;
        protected ITagsService _tagsService;


        /// <summary>
        /// The position of each letter is the coordinate index used when a corner edit is written
        /// back: X 0, Y 1, Z 2.
        /// </summary>
        private readonly List<string> _listOfXYZ = new List<string>() { "X", "Y", "Z" };
        /// <summary>
        /// One stopwatch is shared by all queued updates; it is restarted only when RunTimers is
        /// on.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Rows removed when more than one plane is selected: name, corner, rectangle, polygon,
        /// position and angle rows.
        /// </summary>
        protected List<string> RemovableProperties = new List<string> { PlaneNameAsset, "CornerX", "CornerY", "CornerZ", VertexIndexLabel, RectangleBreadthName, RectangleLengthName, RectangleLength, RectangleBreadth, NoOfSidesName, PolygonRadiusName, NoOfSides, PolygonRadius, PositionX, PositionY, PositionZ, PositionLabel, "HAngle", "VAngle", "RAngle", AngleLabel};
        /// <summary>
        /// Rows removed for a free-form Shape without a drawing, which keeps only its corners.
        /// </summary>
        protected List<string> RemovableRectanglePolygonProperties = new List<string> { RectangleBreadthName, RectangleLengthName, RectangleLength, RectangleBreadth, NoOfSidesName, PolygonRadiusName, NoOfSides, PolygonRadius, PositionX, PositionY, PositionZ, PositionLabel};
        /// <summary>
        /// Rows removed for shapes other than the two rectangle kinds.
        /// </summary>
        protected List<string> RemovableRectangleProperties = new List<string> { RectangleBreadthName, RectangleLengthName, RectangleLength, RectangleBreadth };
        /// <summary>
        /// Rows removed for rectangles, and for image planes of other shapes.
        /// </summary>
        protected List<string> RemovablePolygonProperties = new List<string> { NoOfSidesName, PolygonRadiusName, NoOfSides, PolygonRadius };
        /// <summary>
        /// Angle rows and their label, removed for planes without a drawing.
        /// </summary>
        protected List<string> AngleProperties = new List<string> { "HAngle", "VAngle", "RAngle", AngleLabel };
        /// <summary>
        /// Keys that select the bulk path for several planes and that remove probes after any
        /// update.
        /// </summary>
        protected List <string> PlaneTypeRelatedProperties = new List<string> {PlaneTypeAsset, ListeningHeightAsset, IsMappedProperty};


        /// <summary>
        /// Stores the services, loads the Plane property template once for cloning, creates the
        /// lock, and subscribes OnAddingCorner to AddCorner.
        /// </summary>
        public PlanePropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, IAppSettingsService appSettingService, IGeometryService planeService, IPlanesHandler planesHandler, IPredictionEvents predictionEvents, ISolrozoManager solrozoManager, IAppSettingsHandler appSettingsHandler, IProbesService probesService, ISpecialObjectService specialObjectService, ISignallingEvents signallingEvents, IGCFSnapshots gcfSnapshots, ISplPersistencyHandler splPersistencyHandler,ITagsService tagsService)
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
            lockObject = new object();
            _splPersistencyHandler = splPersistencyHandler;
            _tagsService = tagsService;
        }

        /// <summary>
        /// The finalizer removes the AddCorner subscription made in the constructor.
        /// </summary>
        ~PlanePropertiesHandler()
        {
            _predictionEvents.AddCorner -= OnAddingCorner;
        }

        /// <summary>
        /// Set by the AddCorner event and cleared at the end of GetCornerValues, so focus on a new
        /// corner lasts for one model build.
        /// </summary>
        private bool _isCornerAdded = false;
        private void OnAddingCorner(object sender, EventArgs e)
        {
            _isCornerAdded = true;
        }

        /// <summary>
        /// Gets the PropertyModel corresponding to a Plane
        /// </summary>
        /// <param name="args"></param>A list of identifiers for a plane. List will have more than 1 identifier in case of multi-select
        /// <param name="isPartial"></param> Whether model needs all property values or only a partial list
        /// <returns>A PropertyModel</returns>
        public virtual Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            // Always returns a dictionary with the single key "Plane". Its list gets one model
            // when the first resolved id has plane details. It stays empty when the ids resolve to
            // nothing or the details are null, and also when a step throws, which is logged
            // without rethrowing.
            var planeModels = new Dictionary<string, List<PropertyModel>>();
            try
            {
                var propertyModels = new List<PropertyModel>();
                planeModels.Add("Plane", propertyModels);

                // Model building runs under lockObject, so concurrent calls fill models one after
                // another; GetCornerValues reads and clears _isCornerAdded inside this section.
                lock (lockObject)
                {

                    // The count is compared with the list size, so an empty args list also counts
                    // as all tags and goes through GetPlanesInTags.
                    var tagArgs = args.Count(x => x.StartsWith("t_"));
                    // If we already have a tag guid in args use the original code flow else GetPlanesInTags will return you planeGuids from the tag selection
                    args = tagArgs == args.Count ? GetPlanesInTags(args) : args;

                    if (args.Any())
                    {

                        // For several ids this returns the shared type and fills listeningHeight
                        // and planesData. For one id, type and height stay empty and the first
                        // plane's own values are shown.
                        var planeType = GetValuesForMultiSelection(args, out string listeningHeight, out List<ThreeJsPlaneData> planesData);
                        //Use Distinct method and check how many tags are available within the list
                        var tagsForMultiple = GetTagsForMultiSelection(planesData);
                        // This value becomes the read-only flag passed to every helper below. It
                        // is true only for more than one plane with an image among them.
                        bool allowEdit = AllowEditPlaneTypeOrIsSolidForMultiSelection(planesData);
                        // These two flags make the isMapped and isSolid checkbox states
                        // "intermediate" in GetStateOfIsMapped and GetStateOfIsSolid.
                        bool isMappedIntermediate = _geometryService.IsIntermediateState(planesData);
                        bool isSolidIntermediate = _geometryService.IsIntermediateStateForIsSolid(planesData);

                        // A degenerate selection makes the plane-type row Readonly in state, and
                        // it sets the isMapped checkbox to notselected-disabled unless
                        // intermediate.
                        bool isDegenerate = _geometryService.IsDegenerateSelected(planesData);

                        // Only the first id supplies the values shown; shared multi-select values
                        // override them where not empty.
                        var firstPlane = args.First();
                        var planeData = _geometryService.GetPlaneDetails(firstPlane);
                        if (planeData != null)
                        {
                            var availableTags = _geometryService.GetAvailableTags();                            
                            var isPlaneReadonly = allowEdit;
                            // Each call fills its own clone, so the stored template keeps its
                            // original rows between calls.
                            var modelPlane = (PropertyModel)_defaultModel.Clone();
                            
                            GetPlaneType(modelPlane, planeData, isPlaneReadonly, planeType, args, isDegenerate, planesData);
                            GetListeningHeight(modelPlane, planeData, isPlaneReadonly, listeningHeight);
                            GetIsMapped(modelPlane, planeData, isPlaneReadonly, isMappedIntermediate, isDegenerate);
                            GetIsSolid(modelPlane, planeData, isPlaneReadonly, isSolidIntermediate, isDegenerate);
                            GetTag(modelPlane, tagsForMultiple, planeData, availableTags); 
                            //For single select
                            if (args.Count == 1)
                            {
                                // Planes with a drawing id skip the corner rows, and their
                                // position comes from the stored plane position rather than the
                                // vertex centroid.
                                GetVenueShapesParameters(planeData, modelPlane, firstPlane, isPlaneReadonly, (int)planeData.VenueShape, planeData.VenueDrawingId);
                                // A plane with a drawing id is shown as an image. If its drawing
                                // details are null, no image rows are filled and the angle rows
                                // keep their template values.
                                if (!string.IsNullOrEmpty(planeData.VenueDrawingId))
                                {
                                    var venueDrawingData = _geometryService.GetVenueDrawingDetails(planeData.VenueDrawingId);
                                    if (venueDrawingData != null)
                                    {
                                        GetTagForImage(modelPlane, tagsForMultiple, planeData, isPlaneReadonly, availableTags);
                                        GetVenueDrawintProperty(modelPlane, VenueDrawingInvertColorsAsset, venueDrawingData.ImageInvertColors, isPlaneReadonly);
                                        GetVenueDrawintProperty(modelPlane, VenueDrawingOpacityAsset, venueDrawingData.ImageOpacity, isPlaneReadonly);
                                        GetAngle(modelPlane, planeData, isPlaneReadonly);
                                        //Hide other property rows
                                        SetSectionState(modelPlane, PlaneGeneralSessionAsset, "hidden");
                                        SetSectionState(modelPlane, DynamicCornersAsset, "hidden");
                                        SetSectionState(modelPlane, AnglesSectionAsset, "hidden");
                                        // The drawing section becomes "read-only" under the
                                        // read-only flag; otherwise it gets the text of
                                        // ControlState.MakeItEditable.
                                        SetSectionState(modelPlane, VenueDrawingSessionAsset, isPlaneReadonly ? "read-only" : Convert.ToString(ControlState.MakeItEditable));
                                    }
                                }
                                else
                                {
                                    // Planes without a drawing lose the angle rows and their
                                    // label.
                                    modelPlane.RemoveProperties(AngleProperties);
                                }
                            }
                            // Remove prop corners etc for multi-select
                            // Single selection needs extra columns
                            else
                            {
                                // Drops every row in RemovableProperties.
                                modelPlane.RemoveProperties(RemovableProperties);
                            }
                            // Added last, so the list stays empty if any step above throws.
                            propertyModels.Add(modelPlane);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // The dictionary built so far is still returned after logging.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
            return planeModels;
        }

        /// <summary>
        /// Returns the single shared tag id, or Multiple when a second distinct id exists. Tags A,
        /// B, A give Multiple; A, A give A. An empty list makes First throw.
        /// </summary>
        protected string GetTagsForMultiSelection(List<ThreeJsPlaneData> planes)
        {
            var selectedTags = planes.Select(y => y.TagId).Distinct();
            if(selectedTags.Skip(1).Any()) 
                return "Multiple";
            else
                return selectedTags.First();
        }

        /// <summary>
        /// Adds to each id the child tag ids found recursively, adds the ids themselves, removes
        /// duplicates, and lets the geometry service map the set to plane ids. Tag T with child tag
        /// U yields the planes found for T and U.
        /// </summary>
        protected List<string> GetPlanesInTags(List<string> args)
        {
            List<string> planesinTags = new();

            // Handle Tag Selection outside of Multiselect as well. Adding this functionality to select a single/multiple tags as a single selection is a workaround to push this change to FE
            foreach (string planeOrTag in args)
            {
                // A fresh list is used for each id, because GetChildTagIdsRecursively fills the
                // list it receives by ref.
                var prevTags = new List<string>();
                _geometryService.GetChildTagIdsRecursively(planeOrTag, ref prevTags);
                planesinTags.AddRange(prevTags);
            }

            // To handle if single/multiple is combination of tag and non tag planes. We are retaining the behavior where we show multiple in plane settings property, when multiple tags are selected
            planesinTags.AddRange(args);

            // Distinct means an id reached from several inputs is passed to the service once.
            return _geometryService.GetPlanesInTags(planesinTags.Distinct().ToList());
        }


        /// <summary>
        /// Fills the tagName dropdown. A single DropdownValuesList holds every available tag as id
        /// and label, and its selected option is the current tag's name. The row value is the tag
        /// id, or Multiple for a selection spanning tags.
        /// </summary>
        protected void GetTag(PropertyModel model, string tagsForMultiple, ThreeJsPlaneData planeData, Dictionary<string, string> availableTags)
        {            
            var tagProperty = model.GetProperty("tagName");
            var thePlanePossibleValues = new List<DropdownValuesList>();
            // Add data for DropdownValues.
            var dropDown = new DropdownValuesList();

            foreach (var keyValuePair in availableTags)
            {
                dropDown.DropdownValues.Add(new DropdownValues() { Id = keyValuePair.Key, Label = keyValuePair.Value });
            }
            
            // Exact, case-sensitive comparison with the text produced by GetTagsForMultiSelection.
            var multiSelectState = tagsForMultiple.Equals("Multiple");
            var label = multiSelectState ? tagsForMultiple : _tagsService.GetTagName(planeData.TagId);

            // The MasterTag name is shown as an empty option, while the row value still holds the
            // tag id.
            if (label == "MasterTag")
                label = string.Empty;

            dropDown.DropdownOption = label;

            thePlanePossibleValues.Add(dropDown);
            tagProperty.PossibleValues = thePlanePossibleValues.ToArray();
            tagProperty.Value = multiSelectState ? tagsForMultiple : planeData.TagId;
            // On Unix the shortcut hint is Cmd + T; on other platforms the template hint is left
            // as it is.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                tagProperty.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        /// <summary>
        /// If the drawing is associated with an image, add the imagetag property
        /// </summary>
        /// <param name="model"></param>
        /// <param name="tagsForMultiple"></param>
        /// <param name="planeData"></param>
        /// <param name="isReadonly"></param>
        /// <param name="availableTags"></param>
        protected void GetTagForImage(PropertyModel model, string tagsForMultiple, ThreeJsPlaneData planeData, bool isReadonly, Dictionary<string, string> availableTags)
        {
            // Unlike GetTag, this row also takes the read-only flag, with a ReadOnly or
            // MakeItEditable state.
            string state = isReadonly ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.MakeItEditable);
            var tagProperty = model.GetProperty("tagImageName");
            tagProperty.ReadOnly = isReadonly;
            tagProperty.State = state;
            var thePlanePossibleValues = new List<DropdownValuesList>();
            //Add data for DropdownValues.
            var dropDown = new DropdownValuesList();
            foreach (var keyValuePair in availableTags)
            {
                dropDown.DropdownValues.Add(new DropdownValues() { Id = keyValuePair.Key, Label = keyValuePair.Value });
            }
            // The dropdown, the MasterTag rule and the value are filled as in GetTag, but on the
            // tagImageName row.
            var multiSelectState = tagsForMultiple.Equals("Multiple");
            var label = multiSelectState ? tagsForMultiple : _tagsService.GetTagName(planeData.TagId);

            if (label == "MasterTag")
                label = string.Empty;

            dropDown.DropdownOption = label;

            thePlanePossibleValues.Add(dropDown);
            tagProperty.PossibleValues = thePlanePossibleValues.ToArray();
            tagProperty.Value = multiSelectState ? tagsForMultiple : planeData.TagId;
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                tagProperty.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        /// <summary>
        /// Sets the angle properties of the plane
        /// </summary>
        /// <param name="model"></param>
        /// <param name="planeData"></param>
        /// <param name="isReadonly"></param>
        private void GetAngle(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly)
        {
            // Each angle is truncated with TruncateValue and written as a string; all three rows
            // share one read-only flag and state.
            string state = isReadonly ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.MakeItEditable);
            var angleProperty = model.GetProperty("HAngle");
            angleProperty.Value = Convert.ToString(planeData.HAngle.TruncateValue());
            angleProperty.ReadOnly = isReadonly;
            angleProperty.State = state;
            var vAngleProperty = model.GetProperty("VAngle");
            vAngleProperty.Value = Convert.ToString(planeData.VAngle.TruncateValue());
            vAngleProperty.ReadOnly = isReadonly;
            vAngleProperty.State = state;
            var rotationProperty = model.GetProperty("RAngle");
            rotationProperty.Value = Convert.ToString(planeData.RAngle.TruncateValue());
            rotationProperty.ReadOnly = isReadonly;
            rotationProperty.State = state;
        }

        /// <summary>
        /// Gets the Plane type and listening height to determine if they are empty. Determines if plane type update is possible
        /// </summary>
        /// <param name="args"></param>
        /// <param name="listeningHeight"></param>
        /// <param name="planesData"></param>
        /// <returns></returns>
        public virtual string GetValuesForMultiSelection(List<string> args, out string listeningHeight, out List<ThreeJsPlaneData> planesData)
        {
            // Returns a plane type only for several ids. For one id, planesData holds that plane's
            // details and both strings are empty. With no ids, all three results stay empty.
            string planeType = string.Empty;
            listeningHeight = string.Empty;
            planesData = new List<ThreeJsPlaneData>();
            if (args.Count > 1)
            {
                // The geometry service fills listeningHeight by ref and replaces planesData
                // through out for the whole selection.
                planeType = _geometryService.GetPlaneTypeInfo(args, ref listeningHeight, out planesData);
            }
            else if (args.Count == 1)
            {
                planesData.Add(_geometryService.GetPlaneDetails(args[0]));
            }

            return planeType;
        }

        /// <summary>
        /// Checks whether a multi-selection contains an image
        /// </summary>
        /// <param name="planes"></param>
        /// <returns></returns>
        public virtual bool AllowEditPlaneTypeOrIsSolidForMultiSelection(List<ThreeJsPlaneData> planes)
        {
            // A single plane returns false without asking the service. GetPropertyModels passes
            // the result on as the read-only flag.
            bool allowEdit = false;
            if (planes.Count > 1)
            {
                allowEdit = _geometryService.HasImage(planes);
            }

            return allowEdit;
        }

        /// <summary>
        /// Accepts an id of asset and edited properties and applies it on the model and the corresponding geometry
        /// </summary>
        /// <param name="assetId"></param>
        /// <param name="properties"></param>
        public virtual void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            // Only the first entry is applied. An empty dictionary yields a default pair whose
            // null key makes StartsWith throw, and the catch logs it.
            var propertyData = properties.FirstOrDefault();
            try
            {
                string propertyKey = propertyData.Key;
                // Keys starting with v are corner coordinates of the form '<vertex id> <axis>',
                // the keys GetCornerValues gives its corner rows.
                if (propertyKey.StartsWith("v"))
                {
                    // Reloads the plane with the edited coordinate applied; nothing is sent when
                    // the axis token is not X, Y or Z.
                    var threeJsFromDb = GetThreeJsForUpdatedVertex(assetId, propertyData, out bool planeUpdateRequired);
                    if (planeUpdateRequired)
                    {
                        string actionName = GetUpdatedUserAction(propertyData);
                        // The changed plane goes straight to the planes handler as an updatevertex
                        // request, outside the request queue.
                        _planesHandler.PlanesRequestWithoutRequestQueue(threeJsFromDb, actionName, requestId, "prediction.geometry.updatevertex", false);
                    }
                }
                else
                {
                    // Every other key is passed with its raw string value to the geometry service.
                    _geometryService.UpdateBasicProperties(assetId, propertyKey, propertyData.Value);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }

        /// <summary>
        /// Update method for multiple properties 
        /// </summary>
        /// <param name="assetIds"></param>
        /// <param name="properties"></param>
        public virtual void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            // Wraps ids and properties into a queue item and hands it to VenueRequestQueueHandler
            // under requestId. The private overload is the processor, so the update runs through
            // that callback.
            var queueItem = new PredictionAPIHandler.Handlers.PropertyUpdateRequestModel()
            {
                AssetIds = assetIds,
                Properties = properties
            };

            var itemForQueue = new RequestQueueDataForVenue(queueItem, requestId, string.Empty, string.Empty, string.Empty);
            Action<object> requestHandler = UpdatePropertyModels;
            VenueRequestQueueHandler.ProcessRequest(requestId, itemForQueue, requestHandler);
        }

        /// <summary>
        /// Queue callback. Several planes with a plane-type-related key take the bulk path. Tag
        /// keys collect affected planes and then update in bulk, and isSolid updates in bulk. Any
        /// other key is applied plane by plane, and so is a plane-type-related key on a single
        /// plane. Messages, events and probe removal follow.
        /// </summary>
        private void UpdatePropertyModels(object data)
        {
            try
            {
                // Start measuring time taken for a single plane type update
                if (AppSettingsHelper.RunTimers)
                    _stopwatch.Restart();
            // data must be the RequestQueueDataForVenue built by the public overload; any other
            // object makes the cast throw, and the error is logged.
            PredictionAPIHandler.Handlers.RequestQueueDataForVenue requestData = (PredictionAPIHandler.Handlers.RequestQueueDataForVenue)data;
            PredictionAPIHandler.Handlers.PropertyUpdateRequestModel queueItem =
                (PredictionAPIHandler.Handlers.PropertyUpdateRequestModel)requestData._queueItem;

                List<string> signallingMetricsPlaneIds = new();
                // For plane and venue show / hide and solo operations, _showPlanes and _hidePlanes are populated that may contain tags. Replace it with Planes.
                var tagArgs = queueItem.AssetIds.Count(x => x.StartsWith("t_"));
                // If we already have a tag guid in args use the original code flow else GetPlanesInTags will return you planeGuids from the tag selection
                var assetIds = tagArgs == queueItem.AssetIds.Count ? GetPlanesInTags(queueItem.AssetIds) : queueItem.AssetIds;
                // Only the first property is acted on; the per-plane branch passes the whole
                // dictionary to UpdatePropertyModel, which also reads only its first entry.
                var properties = queueItem.Properties;
                var propertyData = properties.FirstOrDefault();
                var propertyKey = propertyData.Key;
                var propertyValue = propertyData.Value;
                bool isPlaneTypeRelatedProperty = IsPlaneTypeRelatedProperty(propertyKey);

                // The bulk path needs more than one resolved id and an exact key match in
                // PlaneTypeRelatedProperties.
                if (assetIds.Count > 1 && isPlaneTypeRelatedProperty)
                {

                    UpdateBulkPlaneProperty(assetIds, propertyKey, propertyValue);
                    SendHideLoaderToFE();
                }
                // To reinstate old behaviour of updating signalling receivers and transmitters based on selected geometries using plane settings, dont perform a bulk update in such cases. We need to apply signalling properties only on plane and not the associated image

                else if (propertyKey.Equals("tagName") || propertyKey.Equals("tagImageName"))
                {
                    // Collect all signalling plane
                    foreach (var planeId in assetIds)
                    {
                        // Only ids starting with p are looked up. The tag lookup runs before the
                        // bulk update, so each adds the planes of the tag it currently has.
                        if (planeId.StartsWith("p")) 
                        {
                            var tagId = _tagsService.GetTagIdFromPlaneId(planeId);
                            var tagPlaneIds = _tagsService.GetPlaneIdsByTagId(tagId);

                            signallingMetricsPlaneIds.AddRange(tagPlaneIds);
                        }
                    }

                    // Tag changes for all resolved ids are written in one bulk transaction after
                    // collection.
                    _geometryService.UpdateBulkPlanePropertyTransaction(assetIds, propertyKey, propertyValue);
                }
                else
                {
                    // isSolid is written in bulk even for a single plane; other keys go through
                    // UpdatePropertyModel once per plane, passing the request's item identifier as
                    // request id.
                    if (propertyKey.Equals("isSolid"))
                        _geometryService.UpdateBulkPlanePropertyTransaction(assetIds, propertyKey, propertyValue);
                    else
                    {
                        foreach (var planeId in assetIds)
                        {
                            UpdatePropertyModel(planeId, properties, requestData._itemIdentifier);
                        }
                    }
                }

              // Contains, not equality: any key containing the plane type asset name sends
              // planepropertiesupdated, listing the ids as requested, before tag expansion.
              if (propertyData.Key.Contains(PlaneTypeAsset))
              {
                  PropertyReloadResponseDTO responseDTO = new(queueItem.AssetIds,
                  "prediction.geometry.planepropertiesupdated", "SUCCESS");
                  _solrozoManager.SendMessageAsync(responseDTO);
                  // End measuring time taken for a single plane type update
                  if (AppSettingsHelper.RunTimers)
                  {
                      _stopwatch.Stop();
                      PredictionLogger.Information("*** Total time taken in Solrozo for Plane Type update is: " +
                                                   _stopwatch.Elapsed.TotalMilliseconds.ToString());
                  }
              }
              if (propertyData.Key.Contains("tagName") || propertyData.Key.Contains("tagImageName"))
              {
                  // The response carries the expanded plane ids, the new tag id taken from the
                  // property value, and the tag list read after the update.
                  UpdateTagResponse updateTagResponse = new UpdateTagResponse()
                  {
                      ImpactedPlaneIds = assetIds,
                      TargetTagId = propertyData.Value,
                      Tags = _geometryService.GetTags(),
                  };

                  var feResponse = new UpdateTagResponseDto(updateTagResponse,"prediction.geometry.deletetag","SUCCESS");
                  _solrozoManager.SendMessageAsync(feResponse);

                  // We are sending this event here to support acoustics signalling AppIdle handling. This event is not being handled by the prediction handler
                  _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() { GeometryIds = signallingMetricsPlaneIds});

                  // The timer below stops only if it was not already stopped by the plane type
                  // branch for the same key.
                  SendHideLoaderToFE();
                  // End measuring time taken for a single plane type update
                  if (AppSettingsHelper.RunTimers)
                  {
                      _stopwatch.Stop();
                      PredictionLogger.Information("*** Total time taken in Solrozo for Tag Name change is: " +
                                                   _stopwatch.Elapsed.TotalMilliseconds.ToString());
                  }
              }

              // Vertex edits already passed their user action to the planes handler, so only other
              // keys fire the venue-changed event. The text uses plural wording when more than one
              // plane was updated.
              if (!propertyData.Key.StartsWith("v"))
              {
                      string actionName = GetUpdatedUserAction(propertyData, assetIds.Count > 1);
                      _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(actionName));
                      SendHideLoaderToFE();

              }
              // Plane type, listening height or isMapped changes remove every probe on the
              // resolved planes, for one plane or several.
              if (isPlaneTypeRelatedProperty)
                {
                    _probesService.RemoveAllProbesOnPlaneTransaction(assetIds);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod().Name}");
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the keys in PlaneTypeRelatedProperties.
        /// </summary>
        private bool IsPlaneTypeRelatedProperty(string propertyKey)
        {
            return PlaneTypeRelatedProperties.Contains(propertyKey);
        }

        /// <summary>
        /// Sends a hide-loader message with the flag true and status SUCCESS through
        /// _solrozoManager, without awaiting the returned task.
        /// </summary>
        protected void SendHideLoaderToFE()
        {
           HideLoaderStateDTO responseDTO = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS");
           _solrozoManager.SendMessageAsync(responseDTO);
        }

        /// <summary>
        /// Converts the stored IsMapped value with Convert.ToBoolean, writes it as True or False,
        /// and gets the checkbox state from GetStateOfIsMapped.
        /// </summary>
        protected void GetIsMapped(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, bool isIntermediate, bool isDegenerate)
        {
            bool isMapped = Convert.ToBoolean(planeData.IsMapped);
            var isMappedProperty = model.GetProperty(IsMappedProperty);
            isMappedProperty.Value = Convert.ToString(isMapped);
            isMappedProperty.ReadOnly = isReadonly;
            isMappedProperty.State = GetStateOfIsMapped(isDegenerate, isReadonly,
                isIntermediate, isMapped);
        }

        /// <summary>
        /// Handles the isSolid checkbox in the same way, with its state from GetStateOfIsSolid.
        /// </summary>
        protected void GetIsSolid(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, bool isIntermediate, bool isDegenerate)
        {
            bool isSolid = Convert.ToBoolean(planeData.IsSolid);
            var isSolidProperty = model.GetProperty("isSolid");
            isSolidProperty.Value = Convert.ToString(isSolid);
            isSolidProperty.ReadOnly = isReadonly;
            isSolidProperty.State = GetStateOfIsSolid(isDegenerate, isReadonly, isIntermediate,
                isSolid);
        }

        /// <summary>
        /// A degenerate selection makes the state ReadOnly even when the flag is false, while the
        /// ReadOnly field follows only the flag. A non-empty shared type wins; otherwise the
        /// geometry service names the first plane's type. Any image among the selected planes
        /// retitles the type sub-section to TYPE.
        /// </summary>
        protected void GetPlaneType(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, string planeTypeForMultiple, List<string> args, bool isDegenerate, List<ThreeJsPlaneData> planesData)
        {
            var state = (isReadonly || isDegenerate) ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.MakeItEditable);
            var planetype = _geometryService.GetPlaneType(planeData.Type);
            var planeTypeProperty = model.GetProperty(PlaneTypeAsset);
            planeTypeProperty.Value = string.IsNullOrEmpty(planeTypeForMultiple) ? planetype : planeTypeForMultiple;
            planeTypeProperty.ReadOnly = isReadonly;
            planeTypeProperty.State = state;
            bool hasImage = _geometryService.HasImage(planesData);
            if (hasImage)
            {
                var compositeProperty = model.GetCompositeProperty(PlaneTypeSubSection);
                compositeProperty.Title = TYPE;
            }
        }

        /// <summary>
        /// An empty stored height shows as Seated, and a non-empty shared height from multi-select
        /// replaces it. Both empty gives Seated; a shared value H gives H.
        /// </summary>
        protected void GetListeningHeight(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, string listeningHeightForMultiple)
        {
            var state = isReadonly ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.MakeItEditable);
            var listeningHeightProperty = model.GetProperty(ListeningHeightAsset);
            listeningHeightProperty.Value = string.IsNullOrEmpty(planeData.ListeningHeightType) ? "Seated" : planeData.ListeningHeightType;
            listeningHeightProperty.Value = (string.IsNullOrEmpty(listeningHeightForMultiple) ? listeningHeightProperty.Value : listeningHeightForMultiple);
            listeningHeightProperty.ReadOnly = isReadonly;
            listeningHeightProperty.State = state;
        }

        /// <summary>
        /// Builds the user-action text for one change. For corner keys the token after the space is
        /// the axis: '&lt;id&gt; Y' with value 2 gives "Updated Plane Corner Y: 2", or "Updated
        /// Corner Y: 2" for several planes. Known keys map to fixed singular or plural phrases;
        /// unlisted keys return an empty string.
        /// </summary>
        protected string GetUpdatedUserAction(KeyValuePair<string, string> property, bool multipleUpdates = false)
        {
            string userActionName = string.Empty;

            if (property.Key.StartsWith("v"))
            {
                userActionName = multipleUpdates ? "Updated " : "Updated Plane ";
                var vertexSplitArr = property.Key.Split(Convert.ToChar(" "));
                string vertexIndex = vertexSplitArr[1];
                userActionName += $"Corner {vertexIndex}: {property.Value}";
            }
            else
            {
                switch (property.Key)
                {
                    case PlaneNameAsset:
                        userActionName = $"Rename Plane: {property.Value}";
                        break;
                    case PlaneTypeAsset:
                        userActionName = $"Updated Plane Type: {property.Value}";
                        break;
                    case ListeningHeightAsset:
                        userActionName = $"Updated Listening Height: {property.Value}";
                        break;
                    case IsMappedProperty:
                        // The value is parsed with Convert.ToBoolean, so it must be boolean text.
                        // For example, false on one plane gives "Plane: excluded from mapping".
                        userActionName = (multipleUpdates ? MULTIPLEPLANES : "Plane") + (Convert.ToBoolean(property.Value) ? ": included in mapping" : ": excluded from mapping");
                        break;
                    case "isSolid":
                        // A true isSolid value reads as orbit transparency disabled, and a false
                        // one as enabled.
                        userActionName = (multipleUpdates ? MULTIPLEPLANES : "Plane") + (Convert.ToBoolean(property.Value) ? ": disabled orbit transparency" : ": enabled orbit transparency");
                        break;
                    case VenueDrawingOpacityAsset:
                        userActionName = $"Updated {(multipleUpdates ? MULTIPLEIMAGES : "Image")} Opacity";
                        break;
                    case VenueDrawingInvertColorsAsset:
                        userActionName = $"Updated {(multipleUpdates ? MULTIPLEIMAGES : "Image")} invert drawing color";
                        break;
                    case "tagName":
                        userActionName = $"Updated {(multipleUpdates ? "Geometries" : "Geometry")} Tag";
                        break;
                    case "tagImageName":
                        userActionName = $"Updated {(multipleUpdates ? MULTIPLEIMAGES : "Image")} Tag";
                        break;
                }
            }
            return userActionName;
        }

        /// <summary>
        /// Writes any value as text with Convert.ToString and applies the read-only flag and state;
        /// used for the drawing invert-colors and opacity rows.
        /// </summary>
        protected void GetVenueDrawintProperty(PropertyModel model, string propertyName, object propertyValue, bool isReadonly)
        {
            var state = isReadonly ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.MakeItEditable);
            var venueDrawingProperty = model.GetProperty(propertyName);
            venueDrawingProperty.Value = Convert.ToString(propertyValue);
            venueDrawingProperty.ReadOnly = isReadonly;
            venueDrawingProperty.State = state;
        }

        /// <summary>
        /// Sets a composite section's state by name; a section the model lacks is left alone.
        /// </summary>
        protected void SetSectionState(PropertyModel model,string propertyName,string state)
        {
            var property = model.GetCompositeProperty(propertyName);
            if (property != null)
            {
                property.State = state;
            }
        }

        /// <summary>
        ///  Update plane type or is Solid  
        /// </summary>
        /// <param name="assetIds"></param>
        /// <param name="propertyKey"></param>
        /// <param name="propertyValue"></param>
        private void UpdateBulkPlaneProperty(List<string> assetIds, string propertyKey, string propertyValue)
        {
                // SPL data is cleared first, then all planes are written in one transaction, and
                // then SO edges are updated, which happens only for a plane type key.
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
        /// For a plane type change only, each plane id and the new type go to the special object
        /// service, one call per plane.
        /// </summary>
        private void UpdateSOEdgeTypeTransaction(List<string> assetIds, string propertyKey, string propertyValue)
        {
            if (propertyKey == PlaneTypeAsset)
            {
                foreach (var planeId in assetIds)
                {
                    _specialObjectService.UpdatePlaneTypeOfSOEdge(planeId, propertyValue);
                }
            }
        }

      /// <summary>
      /// With conversion, it returns a new vertex with the same Id and every coordinate passed
      /// through ConvertMetersToFeet; otherwise it returns the stored vertex instance itself.
      /// </summary>
      private ThreeJsVertex GetUnitConvertedCornerDetails(ThreeJsVertex cornerDetailsFromDb, bool unitConversionRequired)
      {
          if (unitConversionRequired)
          {
              var unitConvertedVertex = new ThreeJsVertex();
              unitConvertedVertex.Id = cornerDetailsFromDb.Id;
              foreach (var value in cornerDetailsFromDb.Value)
              {
                  unitConvertedVertex.Value.Add(value.ConvertMetersToFeet());
              }

              return unitConvertedVertex;
          }

          return cornerDetailsFromDb;
      }

      /// <summary>
      /// A free-form Shape without a drawing keeps only its corners, and its rectangle, polygon and
      /// position rows are removed. Every other case, including any image plane, gets position plus
      /// rectangle or polygon rows.
      /// </summary>
      private void GetVenueShapesParameters(ThreeJsPlaneData planeData, PropertyModel model, string planeId, bool isReadonly, int venueShape, string venuDrawingId)
       {
           var vertexIds = _geometryService.GetVertices(planeId);  
           var isImage = !string.IsNullOrEmpty(venuDrawingId);
           //Corners will not be displayed when the geometry is associated with a drawing.
           if (!isImage)
           {
               GetCornerValues(model, isReadonly, vertexIds, venueShape);
           }
           if (venueShape == (int)VenueShapes.Shape && !isImage)
           {
               //Hide parameters rectangle/polygon parameters and position
               model.RemoveProperties(RemovableRectanglePolygonProperties);
           }
           else
           {
               GetRectangleOrPolygonParameters(planeData, model, isReadonly, venueShape, vertexIds, isImage);
           }     
       }

       /// <summary>
       /// Position is filled for every plane that reaches here. Both rectangle kinds get length and
       /// breadth and lose the polygon rows. Other shapes lose the rectangle rows and get side
       /// count and radius, except image planes, which lose the polygon rows too.
       /// </summary>
       private void GetRectangleOrPolygonParameters(ThreeJsPlaneData planeData, PropertyModel model, bool isReadonly, int venueShape, IList<string> vertexIds, bool isImage)
       {
            var state = isReadonly ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.MakeItEditable);
            bool unitConversionRequired = _appSettingsHandler.UnitConversionRequired();
            // The centroid is needed for the position of planes without a drawing and for the
            // polygon radius; image planes use neither.
            var centroid = GetCentroid(vertexIds, vertexIds.Count);
            GetPositionProperties(planeData, model, centroid, state, unitConversionRequired, isImage);
            if (venueShape == (int)VenueShapes.TopDownRectangle || venueShape== (int) VenueShapes.BottomUpRectangle)
            {
                GetRectangleProperties(model, state, unitConversionRequired, vertexIds, venueShape);
                model.RemoveProperties(RemovablePolygonProperties);
            }
            //Show only position properties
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
       /// Renames the rectangle parameter section to the polygon section and reuses it. Sides equal
       /// the vertex count; the radius is the first vertex's distance to the centroid. A square
       /// (1,0,0), (0,1,0), (-1,0,0), (0,-1,0) gives 4 sides and radius 1.
       /// </summary>
       private void GetPolygonProperties(PropertyModel model, string state, bool unitConversionRequired, IList<string> vertexIds, ThreeJsVertex centroid)
       {
            var parameterSection = model.GetCompositeProperty(RectangleParameterSection);
            parameterSection.Name = PolygonParameterSection;
            var noOfSidesProperty = model.GetProperty(NoOfSides);
            var polygonRadiusProperty = model.GetProperty(PolygonRadius);
            var vertex1 = _geometryService.GetVertexDetails(vertexIds[0]);
            noOfSidesProperty.Value = vertexIds.Count;
            polygonRadiusProperty.Value = GetDistanceBtnTwoPoints(vertex1, centroid, unitConversionRequired).TruncateValue();
            noOfSidesProperty.State = state;
            polygonRadiusProperty.State = state;
            
            // The bounds are converted from meters to feet and truncated, so they use the same
            // unit as the converted radius.
            if (unitConversionRequired) 
            {
                polygonRadiusProperty.Metadata.Unit = FeetUnit;
                polygonRadiusProperty.Min=Utilities.DoubleExtensions.ConvertMetersToFeet(polygonRadiusProperty.Min).TruncateValue();
                polygonRadiusProperty.Max=Utilities.DoubleExtensions.ConvertMetersToFeet(polygonRadiusProperty.Max).TruncateValue();
            }
       }

        /// <summary>
        /// Averages each coordinate over the vertices, fetched one by one, dividing by
        /// noOfVertices, which callers set to vertexIds.Count. Vertices (0,0,0), (2,0,0) and
        /// (1,3,0) give (1,1,0). An empty list gives NaN components, since 0.0/0 is NaN.
        /// </summary>
        private ThreeJsVertex GetCentroid(IList<string> vertexIds, int noOfVertices)
        {
            double x = 0, y = 0, z = 0;
            foreach (var vertexId in vertexIds)
            {
                var vertex = _geometryService.GetVertexDetails(vertexId);                
                x+= vertex.Value[0];
                y+= vertex.Value[1];
                z+= vertex.Value[2];
            }

            ThreeJsVertex centroid = new ThreeJsVertex();
            centroid.Value.Add(x / noOfVertices);
            centroid.Value.Add(y / noOfVertices);
            centroid.Value.Add(z / noOfVertices);

            return centroid;
        }

      /// <summary>
      /// Needs at least three vertices. The first side runs from vertex 1 to vertex 2 and the
      /// second from vertex 2 to vertex 3. TopDownRectangle maps them to length and breadth in that
      /// order, and BottomUpRectangle swaps them. For (0,0,0), (5,0,0), (5,2,0), TopDown shows
      /// length 5 and breadth 2, while BottomUp shows length 2 and breadth 5.
      /// </summary>
      private void GetRectangleProperties(PropertyModel model, string state, bool unitConversionRequired, IList<string> vertexIds, int venueShape)
      {
            var rectLength = model.GetProperty(RectangleLength);
            var rectBreadth = model.GetProperty(RectangleBreadth);
            var vertex1 = _geometryService.GetVertexDetails(vertexIds[0]);
            var vertex2 = _geometryService.GetVertexDetails(vertexIds[1]);
            var vertex3 = _geometryService.GetVertexDetails(vertexIds[2]);
            var firstSide = GetDistanceBtnTwoPoints(vertex1, vertex2, unitConversionRequired);
            var secondSide = GetRectBreadth(vertex2, vertex3, unitConversionRequired);
            bool isRectangle = venueShape == (int)VenueShapes.TopDownRectangle;
            //Update property value
            rectLength.Value = isRectangle ? firstSide.TruncateValue() : secondSide.TruncateValue();
            rectBreadth.Value = isRectangle ? secondSide.TruncateValue() : firstSide.TruncateValue();

            rectLength.State = state;
            rectBreadth.State = state;

            // Min and Max of both rows are converted from meters to feet and truncated, matching
            // the converted sides.
            if (unitConversionRequired)
            {
                rectLength.Metadata.Unit = FeetUnit;
                rectBreadth.Metadata.Unit = FeetUnit;
                rectLength.Min = Utilities.DoubleExtensions.ConvertMetersToFeet(rectLength.Min).TruncateValue();
                rectLength.Max = Utilities.DoubleExtensions.ConvertMetersToFeet(rectLength.Max).TruncateValue();
                rectBreadth.Min = Utilities.DoubleExtensions.ConvertMetersToFeet(rectBreadth.Min).TruncateValue();
                rectBreadth.Max = Utilities.DoubleExtensions.ConvertMetersToFeet(rectBreadth.Max).TruncateValue();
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
                    positionXProperty.Value = Convert.ToDouble(planeData.Position.X).ConvertMetersToFeet().TruncateValue();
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
                positionXProperty.Min = Utilities.DoubleExtensions.ConvertMetersToFeet(positionXProperty.Min).TruncateValue();
                positionXProperty.Max = Utilities.DoubleExtensions.ConvertMetersToFeet(positionXProperty.Max).TruncateValue();
                positionYProperty.Min = Utilities.DoubleExtensions.ConvertMetersToFeet(positionYProperty.Min).TruncateValue();
                positionYProperty.Max = Utilities.DoubleExtensions.ConvertMetersToFeet(positionYProperty.Max).TruncateValue();
                positionZProperty.Min = Utilities.DoubleExtensions.ConvertMetersToFeet(positionZProperty.Min).TruncateValue();
                positionZProperty.Max = Utilities.DoubleExtensions.ConvertMetersToFeet(positionZProperty.Max).TruncateValue();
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
          var distance = Math.Sqrt(Math.Pow(vertex2.Value[0] - vertex1.Value[0], 2) + Math.Pow(vertex2.Value[1] - vertex1.Value[1], 2) + Math.Pow(vertex2.Value[2] - vertex1.Value[2], 2));
          return unitConversionRequired ? Utilities.DoubleExtensions.ConvertMetersToFeet(distance) : distance;
        }

       /// <summary>
       /// The same Euclidean formula as GetDistanceBtnTwoPoints, here for the second and third
       /// vertices.
       /// </summary>
       private static double GetRectBreadth(ThreeJsVertex vertex2, ThreeJsVertex vertex3, bool unitConversionRequired)
       {
          var rectBreadth = Math.Sqrt(Math.Pow(vertex3.Value[0] - vertex2.Value[0], 2) + Math.Pow(vertex3.Value[1] - vertex2.Value[1], 2) + Math.Pow(vertex3.Value[2] - vertex2.Value[2], 2));
          return unitConversionRequired ? Utilities.DoubleExtensions.ConvertMetersToFeet(rectBreadth) : rectBreadth;
        }

       /// <summary>
       /// Fills the dynamic corner section for a plane without a drawing. Each child of the section
       /// is paired in order with a vertex id, and its rows are re-keyed by that id, so edits
       /// return as '&lt;vertex id&gt; &lt;axis&gt;' keys for GetThreeJsForUpdatedVertex.
       /// </summary>
       private void GetCornerValues(PropertyModel model, bool isReadonly,IList<string> vertexIds, int venueShape)
       {
            //The corners are enabled only in freeform and for other shapes it will be shown only read only
            if (venueShape != (int)VenueShapes.Shape)
            {
                // Shapes other than VenueShapes.Shape force the read-only flag for every corner
                // row.
                isReadonly = true;
            }

            // Passes one less than the vertex count to AddPropertyChildren. The loop below indexes
            // vertexIds by child position, so the section must not end up with more children than
            // vertices.
            model.AddPropertyChildren(DynamicCornersAsset, vertexIds.Count - 1);
            var state = isReadonly ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.MakeItEditable);
            var dynamicCorner = model.GetCompositeProperty(DynamicCornersAsset);
            // The section's first icon is disabled whenever the corners are read-only.
            dynamicCorner.PossibleIcons.First().Disabled = isReadonly;
            int counter = 0;
            bool unitConvertionRequired = _appSettingsHandler.UnitConversionRequired();
            string unit = _appSettingService.GetSelectedUnit();
            // The selected unit is appended in lower case; a unit text of Meters would add "
            // (meters)".
            dynamicCorner.Title += " (" + unit.ToLower()+")";
            // The last child id marks the newest corner, whose X row gets focus right after
            // AddCorner.
            string lastCornerChildGuid = dynamicCorner.CompositePropertyChildren.LastOrDefault();
            foreach (var compositePropertyChildren in dynamicCorner.CompositePropertyChildren)
            {
                CompositeProperty cornerChild;
                model.CompositePropertyChildren.TryGetValue(compositePropertyChildren, out cornerChild);

                // Children missing from the model's composite map are skipped and do not advance
                // counter.
                if (cornerChild != null)
                {
                    var subCornerChild = model.GetLeafCompositePorperty(cornerChild);
                    if (subCornerChild != null)
                    {
                        var cornerDetailsFromDb = _geometryService.GetVertexDetails(vertexIds[counter]);
                        var cornerDetails = GetUnitConvertedCornerDetails(cornerDetailsFromDb, unitConvertionRequired);

                        // The corner's leaf section takes the vertex id as its name.
                        subCornerChild.Name = cornerDetails.Id;
                        subCornerChild.State = state;
                        HashSet<string> subKeyList = new HashSet<string>();
                        // For tab index focus
                        bool isFocused = _isCornerAdded && compositePropertyChildren.Equals(lastCornerChildGuid);
                        foreach (var subKey in subCornerChild.Properties)
                        {
                            Property subValue;
                            model.Properties.TryGetValue(subKey, out subValue);
                            // The vertex index label row is re-keyed by the vertex id alone and
                            // shows the 1-based corner number.
                            if (subValue != null && subValue.Name.Equals(VertexIndexLabel))
                            {
                                subValue.Id = cornerDetails.Id;
                                subKeyList.Add(subValue.Id);
                                // Each row is added under its new key and its old key is removed;
                                // the collected keys then replace the corner's row list.
                                model.Properties.Add(subValue.Id, subValue);
                                model.Properties.Remove(subKey);
                                var displayValue = Convert.ToString(counter + 1);
                                subValue.Metadata.LabelValue = displayValue;
                            }
                            else if (subValue != null)
                            {
                                // Coordinate rows get the key '<vertex id> <placeholder>', are
                                // bound to the vertex id, and are named CornerTitle plus axis plus
                                // the 1-based number, so the third corner's X row ends in X3.
                                subValue.Id = cornerDetails.Id + " " + subValue.PlaceHolder;
                                subValue.BoundTo = cornerDetails.Id;
                                subValue.ReadOnly = isReadonly;
                                subValue.State = state;
                                subValue.Name = CornerTitle + subValue.PlaceHolder + (counter + 1).ToString();
                                subKeyList.Add(subValue.Id);
                                model.Properties.Add(subValue.Id, subValue);
                                model.Properties.Remove(subKey);

                                // The bounds are converted when the selected unit text equals
                                // FeetUnit, while the values come from the vertex converted by
                                // UnitConversionRequired; the two settings are read separately.
                                if (unit.Equals(FeetUnit))
                                {
                                    subValue.Min = Utilities.DoubleExtensions.ConvertMetersToFeet(subValue.Min);
                                    subValue.Max = Utilities.DoubleExtensions.ConvertMetersToFeet(subValue.Max);
                                }

                                // X, Y and Z take coordinates 0, 1 and 2; other placeholders keep
                                // their value, and only the X row gets the focus flag.
                                switch (subValue.PlaceHolder)
                                {
                                    case "X":
                                        subValue.Value = cornerDetails.Value[0].TruncateValue();
                                        subValue.Metadata.Focus = isFocused;
                                      break;
                                    case "Y":
                                        subValue.Value = (cornerDetails.Value[1]).TruncateValue();
                                        break;
                                    case "Z":
                                        subValue.Value = cornerDetails.Value[2].TruncateValue();
                                        break;
                                }
                            }
                        }
                        // The corner now lists only its re-keyed rows.
                        subCornerChild.Properties.Clear();
                        foreach (var key in subKeyList)
                        {
                            subCornerChild.Properties.Add(key);
                        }
                    } 
                    counter++; 
                }
            }
            // Cleared after one build, so the focus applies only to the first panel build after
            // AddCorner.
            _isCornerAdded = false;
       }

        /// <summary>
        /// Parses a key of the form '&lt;vertex id&gt; &lt;axis&gt;'. Only for axis X, Y or Z is
        /// the plane loaded and planeUpdateRequired set; the named vertex's coordinate is then
        /// overwritten, converted from feet to meters under unit conversion. An unknown vertex id
        /// leaves the flag true and the data unchanged. A key without a space makes the second
        /// Split index throw.
        /// </summary>
        private ThreeJs GetThreeJsForUpdatedVertex(string assetId, KeyValuePair<string, string> properties, out bool planeUpdateRequired)
        {
            ThreeJs threeJs=null;
            planeUpdateRequired = false;
            var key = properties.Key;

            if (key.Contains("v"))
            {
                string vertexId = key.Split(Convert.ToChar(" "))[0];
                string axis = key.Split(Convert.ToChar(" "))[1];
                if (_listOfXYZ.Contains(axis))
                {
                    planeUpdateRequired = true;
                    threeJs = _geometryService.GetThreeJsDataFromDB(new List<string>() { assetId });
                    ThreeJsVertex threeJsVertexPosition = null;
                    if (threeJs.Vertices.ContainsKey(vertexId))
                    {
                        threeJsVertexPosition = threeJs.Vertices[vertexId];
                    }
            
                    double vertexValue = Convert.ToDouble(properties.Value);
                    // The loop turns the axis letter into its coordinate index through _listOfXYZ.
                    for (var index = 0; index < _listOfXYZ.Count; index++)
                    {
                        if (axis.Equals(_listOfXYZ[index]))
                        {
                            if (threeJsVertexPosition == null) break;
                            threeJsVertexPosition.Value[index] = _appSettingsHandler.UnitConversionRequired() ? vertexValue.ConvertFeetToMeters() : vertexValue;
                            break;
                        }
                    }
                }
            }

            return threeJs;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the second test reads (not mapped and read-only) or
        /// degenerate. Intermediate always wins. Degenerate and not intermediate gives
        /// notselected-disabled. Mapped and read-only but not degenerate gives selected-disabled.
        /// Editable and not degenerate gives an empty state.
        /// </summary>
        private string GetStateOfIsMapped(bool isDegenarate, bool isReadonly, bool isIntermediate, bool isMapped)
        {
            string isMappedState = string.Empty;
            // by default mapping will be enabled. So revert the logic
            if (isIntermediate)
            {
                isMappedState = "intermediate";
            } 
            else if ((isMapped == false && isReadonly) || isDegenarate)
            {
                isMappedState = "notselected-disabled";
            } 
            else if (isMapped && isReadonly)
            {
                isMappedState = "selected-disabled";
            }

             return isMappedState;
         }

         /// <summary>
         /// The read-only flag hides the checkbox before any other test. Otherwise intermediate
         /// comes first, a degenerate selection then gives notselected-disabled, and an editable,
         /// non-degenerate, non-intermediate selection gives an empty state.
         /// </summary>
         private string GetStateOfIsSolid(bool isDegenarate, bool isReadonly, bool isIntermediate, bool isSolid)
         {
             string isSolidState = string.Empty;
             if (isReadonly)
             {
                 isSolidState = "hidden";
             }
             else if (isIntermediate)
             {
                 isSolidState = "intermediate";
             }
             else if ((isSolid == false && isReadonly) || isDegenarate)
             {
                 isSolidState = "notselected-disabled";
             }
             else if (isSolid && isReadonly)
             {
                 isSolidState = "selected-disabled";
             }

             return isSolidState;
         }
   
    }
}
