/*
 * Fills the plane rows of a property model for one or more selected planes and writes plane
 * property changes back. HandlePlaneTypeProperties is the entry point. For a given plane it loads
 * that plane's details, merges values for the whole selection from the geometry and tag services,
 * and fills planeType, ListeningHeight, includeInMapping, isSolid and tagName. With no plane id it
 * removes those rows. UpdateBulkPlaneProperty clears 2D and 3D SPL results on the front end,
 * applies the change, and copies plane type changes onto special-object edges. A tag change on an
 * object spreads to the planes inside it and is announced through messages and events.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO;
using PredictionAPIHandler.Handlers;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Tags;
using PropertiesEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    public class SOPropertiesHandler
    {
        protected IGeometryService _geometryService;
        protected ITagsService _tagsService;
        protected ISolrozoManager _solrozoManager;
        protected ISplPersistencyHandler _splPersistencyHandler;
        protected ISpecialObjectService _specialObjectService;
        protected IPredictionEvents _predictionEvents;
        protected PropertyModel _defaultModel;
        protected IAppSettingsHandler _appSettingsHandler;
        protected IProbesService _probesService;
        protected Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// These are the keys filled by the GetPlaneType, GetListeningHeight, GetIsMapped,
        /// GetIsSolid and GetTag helpers, and they are removed as a group when no plane is
        /// selected. A new plane row must be listed here as well as filled, or it stays in the
        /// model with no plane to describe.
        /// </summary>
        private readonly List<string> RemovablePlaneTypeProperties = new List<string>()
        {
            "planeType",
            "ListeningHeight",
            "includeInMapping",
            "isSolid",
            "tagName"
        };

        public SOPropertiesHandler(IGeometryService geometryService,
                                  ITagsService tagsService,
                                  ISolrozoManager solrozoManager,
                                  ISplPersistencyHandler splPersistencyHandler,
                                  ISpecialObjectService specialObjectService,
                                  IPredictionEvents predictionEvents)
        {
            _geometryService = geometryService;
            _tagsService = tagsService;
            _solrozoManager = solrozoManager;
            _splPersistencyHandler = splPersistencyHandler;
            _specialObjectService = specialObjectService;
            _predictionEvents = predictionEvents;
        }

        /// <summary>
        /// With two or more ids, the geometry service returns a combined plane-type value and
        /// writes the combined listening height through the ref argument. With exactly one id, only
        /// that plane's details are added and both strings stay empty. With none, all outputs are
        /// empty. An empty string tells GetPlaneType and GetListeningHeight to fall back to the
        /// single plane's own value.
        /// </summary>
        public virtual string GetValuesForMultiSelection(List<string> args, out string listeningHeight, out List<ThreeJsPlaneData> planesData)
        {
            var intermediateState = string.Empty;
            listeningHeight = string.Empty;
            planesData = new List<ThreeJsPlaneData>();
            if (args.Count > 1)
            {
                intermediateState = _geometryService.GetPlaneTypeInfoForSoc(args, ref listeningHeight, out planesData);
            }
            else if (args.Count == 1)
            {
                planesData.Add(_geometryService.GetPlaneDetails(args[0]));
            }
            return intermediateState;
        }

        /// <summary>
        /// The ReadOnly flag follows isReadonly only, but State also turns ReadOnly for a
        /// degenerate plane. For example, an editable view of a degenerate plane gets ReadOnly
        /// false with State "ReadOnly". A non-empty multi-selection value replaces the plane's own
        /// type name.
        /// </summary>
        protected void GetPlaneType(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, string planeTypeForMultiple)
        {
            var viewingState = isReadonly || Convert.ToBoolean(planeData.IsDegenarate)
                        ? Convert.ToString(ControlState.ReadOnly)
                        : Convert.ToString(ControlState.Editable);
            var planeTypeName = _geometryService.GetPlaneType(planeData.Type);
            var planeTypeProperty = model.GetProperty("planeType");
            planeTypeProperty.Value = string.IsNullOrEmpty(planeTypeForMultiple) ? planeTypeName : planeTypeForMultiple;
            planeTypeProperty.ReadOnly = isReadonly;
            planeTypeProperty.State = viewingState;
        }

        /// <summary>
        /// A plane with no listening height type shows "Seated", and a non-empty multi-selection
        /// value overrides it. Unlike plane type, degeneracy does not affect the state here.
        /// </summary>
        protected void GetListeningHeight(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, string listeningHeightForMultiple)
        {
            var viewingState = isReadonly ? Convert.ToString(ControlState.ReadOnly) : Convert.ToString(ControlState.Editable);
            var listeningHeightProperty = model.GetProperty("ListeningHeight");
            listeningHeightProperty.Value = string.IsNullOrEmpty(planeData.ListeningHeightType) ? "Seated" : planeData.ListeningHeightType;
            listeningHeightProperty.Value = string.IsNullOrEmpty(listeningHeightForMultiple) ? listeningHeightProperty.Value : listeningHeightForMultiple;
            listeningHeightProperty.ReadOnly = isReadonly;
            listeningHeightProperty.State = viewingState;
        }

        /// <summary>
        /// The value is stored as the text form of the bool. The checkbox state comes from
        /// GetStateOfIsMapped, which ranks the intermediate state above the degenerate and
        /// read-only cases.
        /// </summary>
        protected void GetIsMapped(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, bool isIntermediate)
        {
            var isMapped = Convert.ToBoolean(planeData.IsMapped);
            var isMappedProperty = model.GetProperty("includeInMapping");
            isMappedProperty.Value = Convert.ToString(isMapped);
            isMappedProperty.ReadOnly = isReadonly;
            isMappedProperty.State = GetStateOfIsMapped(Convert.ToBoolean(planeData.IsDegenarate), isReadonly, isIntermediate, isMapped);
        }

        protected void GetIsSolid(PropertyModel model, ThreeJsPlaneData planeData, bool isReadonly, bool isIntermediate)
        {
            var isSolid = Convert.ToBoolean(planeData.IsSolid);
            var isSolidProperty = model.GetProperty("isSolid");
            isSolidProperty.Value = Convert.ToString(isSolid);
            isSolidProperty.ReadOnly = isReadonly;
            isSolidProperty.State = GetStateOfIsSolid(Convert.ToBoolean(planeData.IsDegenarate), isReadonly, isIntermediate, isSolid);
        }

        /// <summary>
        /// Builds one dropdown list holding every available tag as an id/label pair. The selected
        /// option is the plane's tag name, or "Multiple" for a mixed selection. The value is the
        /// tag id, or "Multiple" passed through unchanged.
        /// </summary>
        protected void GetTag(PropertyModel model, string tagsForMultiple, ThreeJsPlaneData planeData, Dictionary<string, string> availableTags)
        {
            var tagNameProperty = model.GetProperty("tagName");
            List<DropdownValuesList> dropdownValuesList = new List<DropdownValuesList>();
            var tagNames = new DropdownValuesList();
            foreach (var availableTag in availableTags)
            {
                tagNames.DropdownValues.Add(new DropdownValues() { Id = availableTag.Key, Label = availableTag.Value });
            }
            var isTagsMultiple = tagsForMultiple.Equals("Multiple");
            var tagNameforSelectedGeometry = isTagsMultiple ? tagsForMultiple : _tagsService.GetTagName(planeData.TagId);
            // A plane on the master tag shows an empty selection, while Value at 237 still carries
            // its tag id.
            if(tagNameforSelectedGeometry== "MasterTag")//To show empty value in the FE when master Tag is available
            {
                tagNameforSelectedGeometry = string.Empty;
            }
            tagNames.DropdownOption = tagNameforSelectedGeometry;
            dropdownValuesList.Add(tagNames);
            tagNameProperty.PossibleValues=dropdownValuesList.ToArray();
            tagNameProperty.Value = isTagsMultiple ? tagsForMultiple : planeData.TagId;
            // .NET reports Unix on both Linux and macOS, so both get the Cmd + T label. Other
            // platforms keep the shortcut already in the model.
            if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
            {
                tagNameProperty.Metadata.ActionableValues.ActionShortCut = "Cmd + T";
            }
        }

        /// <summary>
        /// The SPL results are cleared before the update so the front end drops results computed
        /// for the old plane values.
        /// </summary>
        protected void UpdateBulkPlaneProperty(List<string> assetIds, string propertyKey, string propertyValue)
        {
            ResetSpl();
            _geometryService.UpdateBulkPlanePropertyTransaction(assetIds, propertyKey, propertyValue);
            UpdateSOEdgeTypeTransaction(assetIds, propertyKey, propertyValue);
        }

        /// <summary>
        /// planeId picks the plane whose own values fill the rows, while planeIds is the whole
        /// selection used for the combined and intermediate values. A single selection still passes
        /// through GetValuesForMultiSelection and yields one plane in planesData.
        /// </summary>
        protected void HandlePlaneTypeProperties(List<string> args, PropertyModel clonedModel, bool isReadonly, string[] planeIds, string planeId)
        {
            if (!string.IsNullOrEmpty(planeId))
            {
                var planeData = _geometryService.GetPlaneDetails(planeId);
                var planeTypeForMultiple = GetValuesForMultiSelection(planeIds.ToList(), out var listeningHeightForMultiple, out var planesData);
                var isIntermediate = _geometryService.IsIntermediateState(planesData);
                var isIntermediateSolid = _geometryService.IsIntermediateStateForIsSolid(planesData);
                var availableTags = _geometryService.GetAvailableTags();
                var tagsForMultiple = _tagsService.GetTagForMultiSelection(planeIds.ToList());
                GetPlaneType(clonedModel, planeData, isReadonly, planeTypeForMultiple);
                GetListeningHeight(clonedModel, planeData, isReadonly, listeningHeightForMultiple);
                GetIsMapped(clonedModel, planeData, isReadonly, isIntermediate);
                GetIsSolid(clonedModel, planeData, isReadonly, isIntermediateSolid);
                GetTag(clonedModel, tagsForMultiple, planeData, availableTags);
            }
            else
            {
                clonedModel.RemoveProperties(RemovablePlaneTypeProperties);
            }
        }

        /// <summary>
        /// Both the 3D and the 2D SPL results are invalidated, and the front end is told to clear
        /// each of them.
        /// </summary>
        private void ResetSpl()
        {
            _splPersistencyHandler.Set3dSplPersistenceFlagsAndSendClear3dSplToFE();
            _splPersistencyHandler.Clear2dSplCacheAndSendClear2dSplToFE();
        }

        /// <summary>
        /// Only planeType changes are copied to special-object edges. Every other key leaves the
        /// edges unchanged.
        /// </summary>
        private void UpdateSOEdgeTypeTransaction(List<string> assetIds, string propertyKey, string propertyValue)
        {
            if (propertyKey == "planeType")
            {
                foreach (var assetId in assetIds)
                {
                    _specialObjectService.UpdatePlaneTypeOfSOEdge(assetId, propertyValue);
                }
            }
        }

        /// <summary>
        /// Applies the property to every plane and image inside the object. The response, the
        /// events and the loader hide follow only when the first entry of properties has a key
        /// containing tagName or tagImageName. TargetTagId is taken from that entry's value. The
        /// user action names Geometries when more than one plane is affected.
        /// </summary>
        protected void HandleTagNameUpdate(string assetId, Dictionary<string, string> properties, KeyValuePair<string, string> property)
        {
            List<string> impactedPlaneIds = _specialObjectService.GetPlanesAndImagesInsideObjects(new List<string> { assetId });
            _geometryService.UpdateBulkPlanePropertyTransaction(impactedPlaneIds, property.Key, property.Value);
            if (properties.FirstOrDefault().Key.Contains("tagName") || properties.FirstOrDefault().Key.Contains("tagImageName"))
            {
                UpdateTagResponse updateTagResponse = new UpdateTagResponse
                {
                    ImpactedObjectIds = new List<string>() { assetId },
                    ImpactedPlaneIds = impactedPlaneIds,
                    TargetTagId = properties.FirstOrDefault().Value,
                    Tags = _geometryService.GetTags()
                };
                UpdateTagResponseDto updateTagResponseDto = new UpdateTagResponseDto(updateTagResponse, "prediction.geometry.deletetag", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(updateTagResponseDto);
                _predictionEvents.FireTagsHideAndSoloStateChanged(this, new TagsObjectsHideStateEventArgs() {  GeometryIds = impactedPlaneIds});
                var userAction = GetUpdatedUserAction(assetId, property, impactedPlaneIds.Count > 1);
                _predictionEvents.FireVenueChangedEvent(this, new UserActionEventArgs(userAction));
                HideLoader();
            }
        }

        protected void HideLoader()
        {
            var hideLoaderState = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(hideLoaderState);
        }
        /// <summary>
        /// C# binds &amp; tighter than |, so the second test reads (!isMapped &amp; isReadonly) |
        /// isDegenarate. Intermediate wins first, then degenerate or unmapped-and-read-only, then
        /// mapped-and-read-only. An editable, non-degenerate plane gets an empty string. For
        /// example, mapped true, readonly false, degenerate true gives "notselected-disabled" even
        /// though the plane is mapped.
        /// </summary>
        private string GetStateOfIsMapped(bool isDegenarate, bool isReadonly, bool isIntermediate, bool isMapped)
        {
            string stateOfIsMapped = string.Empty;
            if (isIntermediate)
            {
                stateOfIsMapped = "intermediate";
            }
            else if (!isMapped & isReadonly | isDegenarate)
            {
                stateOfIsMapped = "notselected-disabled";
            }
            else if (isMapped & isReadonly)
            {
                stateOfIsMapped = "selected-disabled";
            }
            return stateOfIsMapped;
        }
       
        /// <summary>
        /// Same ranking as GetStateOfIsMapped, applied to the solid flag. For example, solid true,
        /// readonly true, degenerate false, not intermediate gives "selected-disabled".
        /// </summary>
        private static string GetStateOfIsSolid(bool isDegenarate, bool isReadonly, bool isIntermediate, bool isSolid)
        {
            string stateOfIsSolid = string.Empty;
            if (isIntermediate)
            {
                stateOfIsSolid = "intermediate";
            }
            else if (!isSolid & isReadonly | isDegenarate)
            {
                stateOfIsSolid = "notselected-disabled";
            }
            else if (isSolid & isReadonly)
            {
                stateOfIsSolid = "selected-disabled";
            }
            return stateOfIsSolid;
        }

        /// <summary>
        /// Starts from the special object's name and appends text for the changed key. Plane type
        /// and listening height add a leading space, and the two flags add a colon phrase. For
        /// example, includeInMapping "true" gives "&lt;name&gt;: included in mapping". A tagName
        /// change replaces the name entirely, and an unknown key returns just the name.
        /// </summary>
        protected string GetUpdatedUserAction(string assetId, KeyValuePair<string, string> property, bool multipleUpdates = true)
        {
            string userAction = _specialObjectService.GetSocName(assetId);
            switch (property.Key)
            {
                case "planeType":
                    userAction += $" Updated Plane Type: {property.Value}";
                    break;
                case "ListeningHeight":
                    userAction += $" Updated Listening Height: {property.Value}";
                    break;
                case "includeInMapping":
                    userAction += $"{(Convert.ToBoolean(property.Value) ? ": included in mapping" : ": excluded from mapping")}";
                    break;
                case "isSolid":
                    userAction += $"{(Convert.ToBoolean(property.Value) ? ": disabled orbit transparency" : ": enabled orbit transparency")}";
                    break;
                case "tagName":
                    userAction = $"Updated {(multipleUpdates ? "Geometries" : "Geometry")} Tag";
                    break;
            }

            return userAction;
        }
    }
}
