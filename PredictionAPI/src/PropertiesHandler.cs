/*
 * Routes property reads and updates for a selection of asset ids to specialised handlers, fetched
 * from the service provider on each call. The handler depends on the first id's prefix, the number
 * of ids, the manager's active tab, and data from the geometry, lines-block and array-system
 * services. Tag selections are expanded to all descendant tags and then classified by what they
 * contain. GetPropertyModels also records the first id as the selected asset, which its MELDAVEL
 * checks then read.
 */
using Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using PredictionAPI.PropertiesProvider;
using PredictionDTO.GCFThreeJS;
using PropertiesEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI;

/// <summary>
/// Implements the same interface as the handlers it delegates to, so callers can treat it as one
/// handler.
/// </summary>
public class PropertiesHandler : IPropertyHandler
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IGeometryService _planeService;
    private readonly ITagsService _tagsService;
    private readonly ISolrozoManager _solrozoManager;
    private readonly IArraySystemsService _arraySystemsService;
    private readonly IAssetIdService _assetIdService;
    private readonly ILinesBlockService _linesBlockService;

    /// <summary>
    /// Handlers are not injected directly but fetched from the provider per request, so each call
    /// gets whatever lifetime their registrations give them.
    /// </summary>
    public PropertiesHandler(IServiceProvider serviceProvider, IGeometryService planeService, ITagsService tagsService, ISolrozoManager solrozoManager, IArraySystemsService arraySystemsService, IAssetIdService assetIdService, ILinesBlockService linesBlockService)
    {
        _serviceProvider = serviceProvider;
        _planeService = planeService;
        _tagsService = tagsService;
        _solrozoManager = solrozoManager;
        _arraySystemsService = arraySystemsService;
        _assetIdService = assetIdService;
        _linesBlockService = linesBlockService;
    }

    /// <summary>
    /// The type comes from the first id alone, and the resolved handler is used without a null
    /// check, so the list must be non-empty and start with an id whose prefix maps to a handler.
    /// </summary>
    public Dictionary<string, object?> GetPartialProperties(List<string> assetIds, string propertyKey)
    {
        string assetType = GetAssetType(assetIds.FirstOrDefault());
        IPropertyHandler propertyHandler = GetPropertyHandler(assetType, assetIds);
        return propertyHandler.GetPartialProperties(assetIds, propertyKey);
    }
    /// <summary>
    /// Records the first id as the selected asset, then routes: same-type ids, mixed or multiple
    /// array/group ids, or a MELDAVEL selection each reach a different handler. Null clears the
    /// selection and returns an empty result.
    /// </summary>
    public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string>? args, bool isPartial = false)
    {

        // Also returned empty for an empty list, and when no branch finds a handler.
        Dictionary<string, List<PropertyModel>> propeties = new Dictionary<string, List<PropertyModel>>();
        if (args != null)
        {
            // Set before routing because the MELDAVEL checks below read it; an empty list stores
            // null here.
            _assetIdService.SelectedAssetId = args.FirstOrDefault();
            // AreAssetsOfDifferentType is true only for several ids with at least one sg_ or a_
            // id, so this branch takes a single non-MELDAVEL id or several ids of other prefixes,
            // such as ["p1","p2"].
            if (args.Count > 0 && !AreAssetsOfDifferentType(args) && !IsMeldavel(_assetIdService.SelectedAssetId))
            {
                string assetType = GetAssetType(args[0]);
                IPropertyHandler propertyHandler = GetPropertyHandler(assetType, args);
                if (propertyHandler != null)
                {
                    propeties = propertyHandler.GetPropertyModels(args, isPartial);
                }
            }
            else if (AreAssetsOfDifferentType(args))
            {
                // Several array ids of one group collapse to the first, so ["a_1","a_2"] in one
                // group shows a_1's properties; any other mix, such as ["sg_1","p1"], goes to the
                // different-assets handler with isPartial forced to false.
                if (args.All(x => x.StartsWith("a_")) && _arraySystemsService.AreArraysOfSameGroup(args))
                {
                    args = new List<string> { args[0] };
                    string assetType = GetAssetType(args[0]);
                    IPropertyHandler propertyHandler = GetPropertyHandler(assetType, args);
                    if (propertyHandler != null)
                    {
                        propeties = propertyHandler.GetPropertyModels(args, isPartial);
                    }
                }
                else
                {


                    IPropertyHandler propertyHandler = _serviceProvider.GetService<IDifferentAssetsPropertiesHandler>();
                    propeties = propertyHandler.GetPropertyModels(args, false);
                }
            }
            else if (IsMeldavel(_assetIdService.SelectedAssetId))
            {
                // A group id is used directly; an array position id is mapped to its MELDAVEL group
                // first.
                string meldavelGroupId = _assetIdService.SelectedAssetId.StartsWith("sg_")? _assetIdService.SelectedAssetId : GetMeldavelGroupId(_assetIdService.SelectedAssetId);
                // A sg_ id maps to Template when the active tab is "2" and to Mechanics otherwise.
                string assetType = GetAssetType(meldavelGroupId);
                IPropertyHandler propertyHandler = GetPropertyHandler(assetType, new List<string>() { meldavelGroupId });
                if (propertyHandler != null)
                {
                    propeties = propertyHandler.GetPropertyModels(new List<string>() { meldavelGroupId }, isPartial);
                }

            }
        }
        else
        {
            _assetIdService.SelectedAssetId = string.Empty;
        }
        return propeties;
    }

    private string GetMeldavelGroupId(string positionId)
    {
        return _arraySystemsService.GetMeldavelGroupIdUsingPositionId(positionId);
    }

    /// <summary>
    /// Checks only the count and prefixes: ["a_1","a_2"] is true, ["p1","t_2"] is false, and any
    /// single id is false.
    /// </summary>
    private bool AreAssetsOfDifferentType(List<string> args)
    {
        return args.Count > 1 && (args.Any(x => x.StartsWith("sg_")) || args.Any(x => x.StartsWith("a_")));
    }

    public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties,
        string requestId)
    {
        // An id with no known prefix yields an empty type, and the update is dropped without
        // error.
        string assetType = GetAssetType(assetId);
        if (!string.IsNullOrEmpty(assetType))
        {
            IPropertyHandler propertyHandler = GetPropertyHandler(assetType, new List<string>() { assetId });
            if (propertyHandler != null)
            {
                propertyHandler.UpdatePropertyModel(assetId, properties, requestId);
            }
        }
    }
    public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties,
        string requestId)
    {
        // Only the first id decides the handler, so all ids are expected to share its type; an
        // empty list yields an empty type and no update.
        string assetType = GetAssetType(assetIds.FirstOrDefault());
        if (!string.IsNullOrEmpty(assetType))
        {
            IPropertyHandler propertyHandler = GetPropertyHandler(assetType, assetIds);
            if (propertyHandler != null)
            {
                propertyHandler.UpdatePropertyModels(assetIds, properties, requestId);
            }
        }
    }

    /// <summary>
    /// Maps a type name to a handler, and an unknown or empty type returns null. Lines blocks and
    /// special geometry use their own handler for one id and the common geometry handler for
    /// several.
    /// </summary>
    private IPropertyHandler GetPropertyHandler(string type, List<string> assetIds)
    {
        IPropertyHandler? propertyHandler = null;

        switch (type)
        {
            case "Plane":
                {
                    propertyHandler = GetVenuePropertyHandler(assetIds);
                    break;
                }
            case "Template":
                {
                    propertyHandler = _serviceProvider.GetService<ILoudSpeakerGroupPropertiesHandler>();
                    break;
                }
            case "Mechanics":
                {
                    propertyHandler = _serviceProvider.GetService<IMechanicsPropertiesHandler>();
                    break;
                }
            case "LinesBlock":
                {
                    if (assetIds.Count == 1)
                    {
                        propertyHandler = _serviceProvider.GetService<ILinesBlockPropertiesHandler>();
                        break;
                    }
                    propertyHandler = _serviceProvider.GetService<ICommonGeometryPropertiesHandler>();
                    break;
                }
            case "Spathead":
                {
                    if (assetIds.Count == 1)
                    {
                        propertyHandler = _serviceProvider.GetService<ISpatHeadPropertiesHandler>();
                        break;
                    }
                    propertyHandler = _serviceProvider.GetService<ICommonGeometryPropertiesHandler>();
                    break;
                }
        }
        return propertyHandler;
    }

    /// <summary>
    /// The first match wins. All ids starting with p use the first plane's handler, and all t_ ids
    /// go through tag expansion. Any b_ or splgm_ id gives the common geometry handler, and a
    /// single remaining id is matched by group prefix. Anything else, such as ["p1","t_2"], returns
    /// null.
    /// </summary>
    private IPropertyHandler GetVenuePropertyHandler(List<string> planeIdsAndTagIds)
    {
        if (planeIdsAndTagIds == null || planeIdsAndTagIds.Count == 0) { return null; }

            // Only the first plane's SO flag decides, even when several planes are selected.
            if (planeIdsAndTagIds.TrueForAll(x => x.StartsWith("p")))
            {
                //Multiple planes
                return GetSinglePlaneProperyHandler(planeIdsAndTagIds[0]);
            }
            if (planeIdsAndTagIds.TrueForAll(x => x.StartsWith("t_")))
            {
                //Multiple tags
                return GetTagPropertyHandler(planeIdsAndTagIds);
            }
            if (planeIdsAndTagIds.Any(x => x.StartsWith("splgm_") || x.StartsWith("b_")))
            {
                //Special planes balcony, revolution or normal
                return _serviceProvider.GetService<ICommonGeometryPropertiesHandler>();
            }
            // For a Plane-typed single id, only nso_, rso_ and bso_ ids get here, because single p
            // and t_ ids matched above.
            if (planeIdsAndTagIds.Count == 1)
            {
                return GetSingleGroupProperyHandler(planeIdsAndTagIds[0]);
            }

        return null;
    }

    /// <summary>
    /// Decides from tag contents in this order. Planes with geometry or lines give the common
    /// handler. Special geometry alone gives ISpatHeadPropertiesHandler for one item and the common
    /// handler for several, and lines alone do the same with the lines-block handler. Geometry with
    /// lines gives the common handler, and exactly one SO plane gives the SO-plane handler.
    /// Anything else, including several planes or empty tags, gets the plain plane handler.
    /// </summary>
    private IPropertyHandler GetTagPropertyHandler(List<string> planeIdsAndTagIds)
    {
        List<string> planeIds = GetPlanesInTags(planeIdsAndTagIds, out var geometriesIds, out List<string> blockIds);
        var anyPlanes = planeIds.Any();
        var anyGeometries = geometriesIds.Any();
        var anyLines = blockIds.Any();

        if (anyPlanes && (anyGeometries || anyLines))
        {
            return _serviceProvider.GetService<ICommonGeometryPropertiesHandler>();
        }
        if (OnlySpecialGeometryAvailable(anyPlanes, anyGeometries, anyLines))
        {
            return geometriesIds.Count > 1 ? _serviceProvider.GetService<ICommonGeometryPropertiesHandler>() : _serviceProvider.GetService<ISpatHeadPropertiesHandler>();
        }
        if (OnlyLinesAvailable(anyPlanes, anyGeometries, anyLines))
        {
            return blockIds.Count > 1 ? _serviceProvider.GetService<ICommonGeometryPropertiesHandler>() : _serviceProvider.GetService<ILinesBlockPropertiesHandler>();
        }
        if (anyGeometries && anyLines)
        {
            return _serviceProvider.GetService<ICommonGeometryPropertiesHandler>();
        }
        if (OnlySingleSOPlanesAvailable(anyPlanes, anyGeometries, anyLines, planeIds))
        {
            return _serviceProvider.GetService<ISOPlanePropertiesHandler>();
        }

        return _serviceProvider.GetService<IPlanePropertiesHandler>();
    }

    private bool OnlySingleSOPlanesAvailable(bool planesAvailable, bool specialGeometryAvailable, bool linesAvailable, List<string> planeIds)
    {
        return planesAvailable && !linesAvailable && !specialGeometryAvailable && planeIds.Count == 1 && IsSOPlane(planeIds[0]);
    }

    private static bool OnlySpecialGeometryAvailable(bool planesAvailable, bool specialGeometryAvailable, bool linesAvailable)
    {
        return !planesAvailable && !linesAvailable && specialGeometryAvailable;
    }

    private static bool OnlyLinesAvailable(bool planesAvailable, bool specialGeometryAvailable, bool linesAvailable)
    {
        return !planesAvailable && !specialGeometryAvailable && linesAvailable;
    }
    /// <summary>
    /// bso_, nso_ and rso_ ids each have a dedicated handler; any other id gets the plain plane
    /// handler.
    /// </summary>
    private IPropertyHandler GetSingleGroupProperyHandler(string groupId)
    {
        IPropertyHandler? propertyHandler = null;
        switch (groupId)
        {

            case string when groupId.StartsWith("bso_"):
                {
                    propertyHandler = _serviceProvider.GetService<IBalconyPropertiesHandler>();
                    break;
                }
            case string when groupId.StartsWith("nso_"):
                {
                    propertyHandler = _serviceProvider.GetService<INormalPropertiesHandler>();
                    break;
                }
            case string when groupId.StartsWith("rso_"):
                {
                    propertyHandler = _serviceProvider.GetService<IRevolutionPropertiesHandler>();
                    break;
                }
            default:
                {
                    propertyHandler = _serviceProvider.GetService<IPlanePropertiesHandler>();
                    break;
                }
        }
        return propertyHandler;
    }

    private IPropertyHandler GetSinglePlaneProperyHandler(string planeId)
    {
        return IsSOPlane(planeId) ? _serviceProvider.GetService<ISOPlanePropertiesHandler>() : _serviceProvider.GetService<IPlanePropertiesHandler>();
    }

    /// <summary>
    /// Each selected tag is expanded to its descendants, the selected tags are appended and
    /// duplicates dropped, and that set is then queried for special geometry, line blocks and
    /// planes.
    /// </summary>
    private List<string> GetPlanesInTags(List<string> args, out List<string>? geometriesIds, out List<string> blockIds)
    {
        List<string> tagIDs = new List<string>();
        foreach (string tagId in args)
        {
            List<string> outTagIDs = new List<string>();
            _planeService.GetChildTagIdsRecursively(tagId, ref outTagIDs);
            tagIDs.AddRange(outTagIDs);
        }
        tagIDs.AddRange(args);
        var allTagIds = tagIDs.Distinct().ToList();
        geometriesIds = _planeService.GetSpecialGeometryIdsByTagIds(allTagIds);
        blockIds = _linesBlockService.GetBlockIdsByTagIds(allTagIds);
        return _planeService.GetPlanesInTags(allTagIds);
    }

    private bool IsSOPlane(string assetId)
    {
        bool isSOPlane = false;
        if (!string.IsNullOrEmpty(assetId))
        {
            var planeInfo = _planeService.GetPlaneDetails(assetId);
            // An id without plane details counts as not SO.
            isSOPlane = planeInfo != null ? Convert.ToBoolean(planeInfo.IsSOPlane) : false;
        }
        return isSOPlane;
    }
    /// <summary>
    /// Any id starting with a lowercase p is a Plane before the other checks run. Both sg_ and a_
    /// give Template when the active tab is "2" and Mechanics otherwise, and null or an unknown
    /// prefix gives an empty string.
    /// </summary>
    public string GetAssetType(string assetId)
    {
        if (assetId != null)
        {
            if (assetId.StartsWith("p") || assetId.StartsWith("t_") || assetId.StartsWith("nso_") || assetId.StartsWith("rso_") || assetId.StartsWith("bso_"))
            {
                return "Plane";
            }
            else if (assetId.StartsWith("sg_"))
            {
                if (_solrozoManager.ActiveTabInfo != "2")
                {
                    return "Mechanics";
                }
                else
                {
                    return "Template";
                }
            }
            else if (assetId.StartsWith("a_"))
            {
                if (_solrozoManager.ActiveTabInfo == "2")
                {
                    return "Template";
                }
                else
                {
                    return "Mechanics";
                }
            }
            else if (assetId.StartsWith("b_"))
            {
                return "LinesBlock";
            }
            else if (assetId.StartsWith("splgm_"))
            {
                return "Spathead";
            }
        }
        return "";
    }

    /// <summary>
    /// The array-system service is asked only about non-empty a_ or sg_ ids; any other id is not
    /// MELDAVEL.
    /// </summary>
    private bool IsMeldavel(string assetId)
    {
        return !string.IsNullOrEmpty(assetId) && (assetId.StartsWith("a_") || assetId.StartsWith("sg_")) && _arraySystemsService.IsMeldavel(assetId);
    }
}
