/*
 * Manages three kinds of special object (balcony, normal and revolution), told apart by the id
 * prefixes "bso_", "nso_" and "rso_", on top of IVSVenueDataAccess. It creates them from a ThreeJs
 * payload, updates them together with their planes, and deletes, renames, hides, copies and
 * converts them. Most public methods pick the kind from the id prefix and then call the matching
 * data access method, while plane geometry work goes to IGeometryService. Creation swaps temporary
 * dictionary keys for sequential ids and then rekeys the payload. The methods named as
 * transactions catch and log exceptions instead of rethrowing, so callers learn of a failure only
 * through a null, empty or Failure result. The only mutable state kept on the instance is socMode.
 */
using System.Collections.Concurrent;
using Infrastructure;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PredictionDTO.Tags;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Venue;
using static Utilities.PredictionConstants;
using static Utilities.VenueEnums;
using System.Collections.Generic;


namespace VenueSynthesisService.Interfaces;

public class SpecialObjectService : ISpecialObjectService
{
    /// <summary>
    /// Per-instance mode value with no locking; it keeps its last value between calls and is
    /// written only through SetSocMode and ResetSocMode.
    /// </summary>
    private SocMode socMode;

    private readonly IVSVenueDataAccess _soDataAccess;
    private readonly IGeometryService _geometryService;
    private readonly IProbesService _probesService;
    private readonly IOperationsClipboardAccess _operationsClipboard;
    private readonly IOperationsService _operationsService;
    private readonly ICommonSOAndPlanesService _commonSOAndPlanesService;

    /// <summary>
    /// The planesService argument is stored as _geometryService and serves every geometry call in
    /// this class.
    /// </summary>
    public SpecialObjectService(IVSVenueDataAccess soDataAccess, IGeometryService planesService, IProbesService probesService, IOperationsClipboardAccess operationsClipboard, IOperationsService operationsService, ICommonSOAndPlanesService commonSOAndPlanesService)
    {
        _soDataAccess = soDataAccess;
        _geometryService = planesService;
        _probesService = probesService;
        _operationsClipboard = operationsClipboard;
        _operationsService = operationsService;
        _commonSOAndPlanesService = commonSOAndPlanesService;
    }

    public PredictionDTO.FEResponse.PasteStateDTO GetPasteStateDisabled()
    {
        return _operationsService.GetPasteStateDisabled();
    }

    public PredictionDTO.FEResponse.PasteStateDTO GetPastePointsStateDisabled()
    {
        return _operationsService.GetPastePointsStateDisabled();
    }

    public void ClearClipboard()
    {
        _operationsService.ClearClipboard();
    }

    /// <summary>
    /// The out map returned here has the same type as the oldvsNewTempObjectIds argument of
    /// CreateSpecialObjectTransaction.
    /// </summary>
    public PredictionDTO.GCFThreeJS.ThreeJs GetDataFromClipboard(out ConcurrentDictionary<string, string> oldvsNewObjectIds)
    {
        return _operationsService.GetDataFromClipboard(out oldvsNewObjectIds);
    }

    /// <summary>
    /// Exceptions from CreateInitialSO are logged and swallowed, so the caller gets no signal. Any
    /// create calls the data access layer received before the failure are not undone here, and
    /// venueData may be left only partly rekeyed.
    /// </summary>
    public void CreateSpecialObjectTransaction(ThreeJs venueData, bool isAClipBoardOperartion, List<string> objectIds, ConcurrentDictionary<string, string> oldvsNewTempObjectIds)
    {
        try
        {
            CreateInitialSO(venueData, isAClipBoardOperartion, objectIds, oldvsNewTempObjectIds);
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// Persists every special object in the payload under the Id it already carries: no temp-key
    /// filter, no renumbering, and no change to ObjectIds or dictionary keys. A failure stops the
    /// remaining creations and is only logged.
    /// </summary>
    public void CreateSOWithSameId(ThreeJs venueData)
    {
        try
        {
            foreach (var balcony in venueData.BalconySO)
            {
                _soDataAccess.CreateBalcony(balcony.Value);
            }

            foreach (var normalSO in venueData.NormalSO)
            {
                _soDataAccess.CreateNormal(normalSO.Value);
            }

            foreach (var rev in venueData.RevolutionSO)
            {
                _soDataAccess.CreateRevolution(rev.Value);
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// Creates only the entries whose keys carry a temp prefix ("tempb_", "tempn_", "tempr_") and
    /// skips every other entry. Each kind gets ids that continue from the last stored index; for
    /// example, a last balcony index of 4 and two temp balconies give "bso_5" and "bso_6", in the
    /// order the dictionary enumerates them. After all three loops, object ids are recorded and the
    /// payload dictionaries are rekeyed.
    /// </summary>
    private void CreateInitialSO(ThreeJs venueData, bool isAClipBoardOperartion, List<string> objectIds, ConcurrentDictionary<string, string> oldvsNewTempObjectIds)
    {
        // For each kind, these maps link the temp key to the new id and its DTO, so the dictionary
        // can be rekeyed after enumeration ends. tempObjIdVsNewObjId is one flat temp-to-new map
        // across all three kinds, used by UpdateObjectIds.
        var oldvsNewBalcony = new Dictionary<string, KeyValuePair<string, BalconySpecialObjectDTO>>();
        var oldvsNewNormalSO = new Dictionary<string, KeyValuePair<string, NormalSpecialObjectDTO>>();
        var oldvsNewRevolution = new Dictionary<string, KeyValuePair<string, RevolutionSpecialObjectDTO>>();
        var tempObjIdVsNewObjId = new Dictionary<string, string>();

        // The Count check avoids the index lookup when the payload has no balconies.
        if (venueData.BalconySO.Count > 0)
        {
            // The index is read once and then incremented locally, so the ids assigned within one
            // call are contiguous.
            int index = _soDataAccess.GetLastBalconySplObjIndex();

            foreach (var balcony in venueData.BalconySO)
            {
                if (balcony.Key.StartsWith("tempb_"))
                {
                    // Pre-increment makes the first new id the stored last index plus one.
                    balcony.Value.Id = "bso_" + ++index;
                    tempObjIdVsNewObjId[balcony.Key] = balcony.Value.Id;

                    // The generated name depends on the new id, the temp key, the "Curved" shape
                    // label and whether this is a clipboard operation.
                    string name = _commonSOAndPlanesService.GetgroupName(balcony.Value.Id, balcony.Key, "Curved", isAClipBoardOperartion);
                    // A linked object keeps the name it arrived with; every other object takes the
                    // generated name.
                    balcony.Value.Name = balcony.Value.IsLinked ? balcony.Value.Name : name;

                    _soDataAccess.CreateBalcony(balcony.Value);

                    // The dictionary cannot be rekeyed while it is being enumerated, so the
                    // mapping is saved and applied later in ReplaceTemIdOfSODictionaryKey.
                    oldvsNewBalcony.Add(balcony.Key, new KeyValuePair<string, BalconySpecialObjectDTO>(balcony.Value.Id, balcony.Value));
                }
            }
        }

        // Same scheme as balconies, with "tempn_" keys, "nso_" ids and the "Straight" label.
        if (venueData.NormalSO.Count > 0)
        {
            int index = _soDataAccess.GetLastNormalSplObjIndex();

            foreach (var normal in venueData.NormalSO)
            {
                if (normal.Key.StartsWith("tempn_"))
                {
                    normal.Value.Id = "nso_" + ++index;
                    tempObjIdVsNewObjId[normal.Key] = normal.Value.Id;

                    string name = _commonSOAndPlanesService.GetgroupName(normal.Value.Id, normal.Key, "Straight", isAClipBoardOperartion);
                    normal.Value.Name = normal.Value.IsLinked ? normal.Value.Name : name;


                    _soDataAccess.CreateNormal(normal.Value);

                    oldvsNewNormalSO.Add(normal.Key, new KeyValuePair<string, NormalSpecialObjectDTO>(normal.Value.Id, normal.Value));
                }
            }
        }

        // Same scheme again, with "tempr_" keys, "rso_" ids and the "Revolution" label.
        if (venueData.RevolutionSO.Count > 0)
        {
            int index = _soDataAccess.GetLastRevolutionSplObjIndex();

            foreach (var rev in venueData.RevolutionSO)
            {
                if (rev.Key.StartsWith("tempr_"))
                {
                    rev.Value.Id = "rso_" + ++index;
                    tempObjIdVsNewObjId[rev.Key] = rev.Value.Id;

                    string name = _commonSOAndPlanesService.GetgroupName(rev.Value.Id, rev.Key, "Revolution", isAClipBoardOperartion);
                    rev.Value.Name = rev.Value.IsLinked ? rev.Value.Name : name;


                    _soDataAccess.CreateRevolution(rev.Value);

                    oldvsNewRevolution.Add(rev.Key, new KeyValuePair<string, RevolutionSpecialObjectDTO>(rev.Value.Id, rev.Value));
                }
            }
        }

        UpdateObjectIds(venueData, objectIds, oldvsNewTempObjectIds, tempObjIdVsNewObjId);

        ReplaceTemIdOfSODictionaryKey(venueData, oldvsNewBalcony, oldvsNewNormalSO, oldvsNewRevolution);
    }

    /// <summary>
    /// When objectIds is given, each id goes through two lookups: from the real id to its temp id,
    /// then from the temp id to the new id. Only ids found in both maps are added. For example,
    /// objectIds ["bso_2"], the map {"bso_2":"tempb_1"} and {"tempb_1":"bso_7"} together add
    /// "bso_7". When objectIds is null or empty, every newly created id is added. Each added id
    /// goes both into venueData.ObjectIds and to the store.
    /// </summary>
    private void UpdateObjectIds(ThreeJs venueData, List<string> objectIds, ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds, Dictionary<string, string> tempvsNewObjecIds)
    {
        if (objectIds != null && objectIds.Count > 0)
        {
            foreach (string objectId in objectIds)
            {
                if (oldRealvsNewTempObjectIds.TryGetValue(objectId, out string tempId) && tempvsNewObjecIds.TryGetValue(tempId, out string newId))
                {
                    venueData.ObjectIds.Add(newId);
                    _soDataAccess.AddObjectId(newId);
                }
            }
        }
        else
        {
            foreach (var temp in tempvsNewObjecIds)
            {
                venueData.ObjectIds.Add(temp.Value);
                _soDataAccess.AddObjectId(temp.Value);
            }
        }
    }

    /// <summary>
    /// Moves each created DTO from its temp key to its new id key. The removed value is discarded
    /// because the same DTO is taken back from the saved mapping.
    /// </summary>
    private void ReplaceTemIdOfSODictionaryKey(ThreeJs venueData, Dictionary<string, KeyValuePair<string, BalconySpecialObjectDTO>> newBalcony, Dictionary<string, KeyValuePair<string, NormalSpecialObjectDTO>> newNormalSO, Dictionary<string, KeyValuePair<string, RevolutionSpecialObjectDTO>> newRevolution)
    {
        foreach (var balcony in newBalcony)
        {
            venueData.BalconySO.Remove(balcony.Key, out _);
            venueData.BalconySO[balcony.Value.Key] = balcony.Value.Value;
        }

        foreach (var normal in newNormalSO)
        {
            venueData.NormalSO.Remove(normal.Key, out _);
            venueData.NormalSO[normal.Value.Key] = normal.Value.Value;
        }

        foreach (var rev in newRevolution)
        {
            venueData.RevolutionSO.Remove(rev.Key, out _);
            venueData.RevolutionSO[rev.Value.Key] = rev.Value.Value;
        }
    }

    /// <summary>
    /// RequestQueue.IsNotACurbedRequest is checked both before any work and again after planes and
    /// special objects are updated. If the second check fails, those updates stand, but the
    /// redundant planes are not deleted and Failure is returned with planeIdsDeleted already
    /// filled. On an exception, planeIdsDeleted is reset to null and Failure is returned.
    /// </summary>
    public Utilities.StatusCheck.Status UpdateSpecialObjectAndPlanesTransaction(ThreeJs venueData, string requestId, out List<string> planeIdsDeleted)
    {
        Utilities.StatusCheck.Status status = Utilities.StatusCheck.Status.Failure;
        planeIdsDeleted = null;

        if (RequestQueue.IsNotACurbedRequest(requestId))
        {
            try
            {
                // UpdatePlanes runs first so that plane flags and owner ids are set before
                // UpdateSO persists the special objects and collects the plane ids they dropped.
                UpdatePlanes(venueData);
                UpdateSO(venueData, out planeIdsDeleted);

                if (RequestQueue.IsNotACurbedRequest(requestId))
                {
                    DeleteRedundantSocPlanesData(venueData, planeIdsDeleted);
                    status = Utilities.StatusCheck.Status.Success;
                }
            }
            catch (Exception ex)
            {
                planeIdsDeleted = null;
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        return status;
    }

    /// <summary>
    /// planeIdsDeleted is non-null here because UpdateSO always creates it. When the list is empty,
    /// the geometry call is skipped. The vertices reported as deleted are appended to venueData so
    /// they travel back with the payload.
    /// </summary>
    private void DeleteRedundantSocPlanesData(ThreeJs venueData, List<string> planeIdsDeleted)
    {
        if (planeIdsDeleted.Count > 0)
        {
            ThreeJs redundantSocPlanesData = _geometryService.DeletePlanes(planeIdsDeleted);
            venueData.DeletedVertices.AddRange(redundantSocPlanesData.DeletedVertices);
        }
    }

    /// <summary>
    /// Each object's temp edge keys are replaced before its update call, so the store receives the
    /// final edge ids. Plane ids reported as removed by each update are gathered into one list
    /// covering all three kinds.
    /// </summary>
    private void UpdateSO(ThreeJs venueData, out List<string> planeIdsDeleted)
    {
        planeIdsDeleted = new List<string>();

        foreach (var balcony in venueData.BalconySO)
        {
            ReplaceTempIdsOfBalconyEdge(balcony);

            _soDataAccess.UpdateBalcony(balcony.Value, out List<string> balconyPlaneIdsDeleted);
            planeIdsDeleted.AddRange(balconyPlaneIdsDeleted);
        }

        foreach (var normalSO in venueData.NormalSO)
        {
            ReplaceTempIdsOfNormalEdge(normalSO);

            _soDataAccess.UpdateNormal(normalSO.Value, out List<string> normalPlaneIdsDeleted);
            planeIdsDeleted.AddRange(normalPlaneIdsDeleted);
        }

        foreach (var rev in venueData.RevolutionSO)
        {
            ReplaceTempIdsOfRevolutionEdge(rev);

            _soDataAccess.UpdateRevolution(rev.Value, out List<string> revPlaneIdsDeleted);
            planeIdsDeleted.AddRange(revPlaneIdsDeleted);
        }
    }

    /// <summary>
    /// Flagging must come before the geometry update so the plane data being pushed already carries
    /// IsSOPlane and ObjectId. The update is skipped when there are no planes.
    /// </summary>
    private void UpdatePlanes(ThreeJs venueData)
    {
        AssignGroupIdAndSetIsSOPlaneFlag(venueData);

        if (venueData.PlaneDataCollection.Count > 0)
        {
            _geometryService.UpdatePlanes(venueData, "prediction.geometry.updateplanes", true);
        }
    }

    /// <summary>
    /// Returns null for a null or empty id. Matching uses Contains, and any id containing neither
    /// "bso_" nor "nso_" goes to the revolution lookup, including ids of no known kind.
    /// </summary>
    public Dictionary<string, SpecialObject2DData> GetSpecialObject2DData(string splObjId)
    {
        Dictionary<string, SpecialObject2DData> splObjdata = null;
        if (!string.IsNullOrEmpty(splObjId))
        {
            if (splObjId.Contains("bso_"))
            {
                splObjdata = _soDataAccess.GetBalcony2dData(splObjId);
            }
            else if (splObjId.Contains("nso_"))
            {
                splObjdata = _soDataAccess.GetNormal2dData(splObjId);
            }
            else
            {
                splObjdata = _soDataAccess.GetRevolution2dData(splObjId);
            }
        }
        return splObjdata;
    }

    public ThreeJs GetLastSavedVenueDataFromDB(ThreeJs venueData)
    {

        ThreeJs threeJsData = _soDataAccess.GetLastSavedVenueDataFromDB(venueData);

        return threeJsData;
    }

    public ThreeJs GetThreeJsDataBySOC(string socId)
    {

        return _soDataAccess.GetThreeJsDataBySOC(socId);
    }

    /// <summary>
    /// Despite the method name, each plane listed by a special object gets IsSOPlane set and its
    /// ObjectId set to the owning object's dictionary key, not to Value.Id. Plane ids missing from
    /// PlaneDataCollection are ignored. If a plane is listed under more than one kind, the later
    /// loop wins: revolution over normal over balcony.
    /// </summary>
    private void AssignGroupIdAndSetIsSOPlaneFlag(ThreeJs venueData)
    {
        foreach (var balcony in venueData.BalconySO)
        {
            foreach (var balconyPlaneId in balcony.Value.PlaneIds)
            {
                if (venueData.PlaneDataCollection.ContainsKey(balconyPlaneId))
                {
                    venueData.PlaneDataCollection[balconyPlaneId].IsSOPlane = true;
                    venueData.PlaneDataCollection[balconyPlaneId].ObjectId = balcony.Key;
                }
            }
        }

        foreach (var normalSO in venueData.NormalSO)
        {
            foreach (var normalPlaneId in normalSO.Value.PlaneIds)
            {
                if (venueData.PlaneDataCollection.ContainsKey(normalPlaneId))
                {
                    venueData.PlaneDataCollection[normalPlaneId].IsSOPlane = true;
                    venueData.PlaneDataCollection[normalPlaneId].ObjectId = normalSO.Key;
                }
            }
        }

        foreach (var rev in venueData.RevolutionSO)
        {
            foreach (var revPlaneId in rev.Value.PlaneIds)
            {
                if (venueData.PlaneDataCollection.ContainsKey(revPlaneId))
                {
                    venueData.PlaneDataCollection[revPlaneId].IsSOPlane = true;
                    venueData.PlaneDataCollection[revPlaneId].ObjectId = rev.Key;
                }
            }
        }
    }

    /// <summary>
    /// Writes the fetched DTO into the given payload under the key returned by the data access
    /// layer, replacing any entry with that key. The normal and revolution versions below follow
    /// the same pattern.
    /// </summary>
    public void GetBalconySO(string balconyId, ThreeJs threeJs)
    {
        var result = _soDataAccess.GetBalcony(balconyId);
        threeJs.BalconySO[result.Key] = result.Value;
    }

    public void GetNormalSO(string normalId, ThreeJs threeJs)
    {
        var result = _soDataAccess.GetNormal(normalId);
        threeJs.NormalSO[result.Key] = result.Value;
    }

    public void GetRevolutionSO(string revolutionId, ThreeJs threeJs)
    {
        var result = _soDataAccess.GetRevolution(revolutionId);
        threeJs.RevolutionSO[result.Key] = result.Value;
    }

    /// <summary>
    /// These overloads return only the DTO and leave out the key that came with it.
    /// </summary>
    public BalconySpecialObjectDTO GetBalconySO(string balconyId)
    {
        var result = _soDataAccess.GetBalcony(balconyId);
        return result.Value;
    }

    public NormalSpecialObjectDTO GetNormalSO(string normalId)
    {
        var result = _soDataAccess.GetNormal(normalId);
        return result.Value;
    }

    public RevolutionSpecialObjectDTO GetRevolutionSO(string revolutionId)
    {
        var result = _soDataAccess.GetRevolution(revolutionId);
        return result.Value;
    }

    /// <summary>
    /// An id carrying none of the three prefixes is ignored without notice, and exceptions are only
    /// logged.
    /// </summary>
    public void AddPointTransaction(AddPointRequestModel addPointRequestModel)
    {
        try
        {
            if (!string.IsNullOrEmpty(addPointRequestModel.SOId))
            {
                if (addPointRequestModel.SOId.Contains("bso_"))
                {
                    _soDataAccess.AddBalconyPoint(addPointRequestModel.SOId, addPointRequestModel.SpecialObject2DData);
                }
                else if (addPointRequestModel.SOId.Contains("nso_"))
                {
                    _soDataAccess.AddNormalPoint(addPointRequestModel.SOId, addPointRequestModel.SpecialObject2DData);
                }
                else if (addPointRequestModel.SOId.Contains("rso_"))
                {
                    _soDataAccess.AddRevolutionPoint(addPointRequestModel.SOId, addPointRequestModel.SpecialObject2DData);
                }
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// When conversion is requested, the DTO's length fields are converted from meters to feet in
    /// place before it is returned. The RangeFinder results are cast back to float. A null DTO is
    /// returned unchanged.
    /// </summary>
    public BalconySpecialObjectDTO GetBalconySOUsingId(string id, bool unitConversionRequired)
    {
        BalconySpecialObjectDTO specialObject = _soDataAccess.GetBalcony(id).Value;
        if (specialObject != null && unitConversionRequired)
        {
            specialObject.FrontWidth = specialObject.FrontWidth.ConvertMetersToFeet();
            specialObject.RearWidth = specialObject.RearWidth.ConvertMetersToFeet();
            specialObject.InitX = specialObject.InitX.ConvertMetersToFeet();
            specialObject.InitY = specialObject.InitY.ConvertMetersToFeet();
            specialObject.InitZ = specialObject.InitZ.ConvertMetersToFeet();
            specialObject.RangeFinderX = (float)specialObject.RangeFinderX.ConvertMetersToFeet();
            specialObject.RangeFinderZ = (float)specialObject.RangeFinderZ.ConvertMetersToFeet();
        }
        return specialObject;
    }

    /// <summary>
    /// Same conversion as the balcony version, but Width replaces the two balcony width fields.
    /// </summary>
    public NormalSpecialObjectDTO GetNormalSOUsingId(string id, bool unitConversionRequired)
    {
        NormalSpecialObjectDTO specialObject = _soDataAccess.GetNormal(id).Value;
        if (specialObject != null && unitConversionRequired)
        {
            specialObject.Width = specialObject.Width.ConvertMetersToFeet();
            specialObject.InitX = specialObject.InitX.ConvertMetersToFeet();
            specialObject.InitY = specialObject.InitY.ConvertMetersToFeet();
            specialObject.InitZ = specialObject.InitZ.ConvertMetersToFeet();
            specialObject.RangeFinderX = (float)specialObject.RangeFinderX.ConvertMetersToFeet();
            specialObject.RangeFinderZ = (float)specialObject.RangeFinderZ.ConvertMetersToFeet();
        }
        return specialObject;
    }

    /// <summary>
    /// Same conversion again, with PerpendicularLength as the kind-specific length field.
    /// </summary>
    public RevolutionSpecialObjectDTO GetRevolutionSOUsingRevolutionId(string revolutionId, bool unitConversionRequired)
    {
        RevolutionSpecialObjectDTO specialObject = _soDataAccess.GetRevolution(revolutionId).Value;
        if (specialObject != null && unitConversionRequired)
        {
            specialObject.PerpendicularLength = specialObject.PerpendicularLength.ConvertMetersToFeet();
            specialObject.InitX = specialObject.InitX.ConvertMetersToFeet();
            specialObject.InitY = specialObject.InitY.ConvertMetersToFeet();
            specialObject.InitZ = specialObject.InitZ.ConvertMetersToFeet();
            specialObject.RangeFinderX = (float)specialObject.RangeFinderX.ConvertMetersToFeet();
            specialObject.RangeFinderZ = (float)specialObject.RangeFinderZ.ConvertMetersToFeet();
        }
        return specialObject;
    }

    /// <summary>
    /// Order of steps: the edge type is stored and its plane ids are read, then the geometry
    /// service gets the new type for those planes, and then all probes on them are removed.
    /// planeIds is null when model.Id is empty or has no known prefix.
    /// </summary>
    public void UpdatePlaneTypeTransaction(UpdatePlaneTypeRequestModel model)
    {
        try
        {
            List<string> planeIds = UpdatePlaneType(model);
            _geometryService.UpdatePlaneType(planeIds, model.Type);
            _probesService.RemoveAllProbesOnPlane(planeIds);
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }
    }

    /// <summary>
    /// Finds the special object that owns the plane. If the plane has no owner, or the owner id has
    /// no known prefix, nothing changes.
    /// </summary>
    public void UpdatePlaneTypeOfSOEdge(string planeId, string value)
    {
        string objectId = _soDataAccess.GetObjectId(planeId);
        if (!string.IsNullOrEmpty(objectId))
        {
            if (objectId.Contains("bso_"))
            {
                UpdateTypeOfBalconyEdge(planeId, value, objectId);
            }
            else if (objectId.Contains("nso_"))
            {
                UpdateTypeOfNormalEdge(planeId, value, objectId);
            }
            else if (objectId.Contains("rso_"))
            {
                UpdateTypeOfRevolutionEdge(planeId, value, objectId);
            }
        }
    }

    /// <summary>
    /// Only the first edge that contains the plane is updated. When the stored types of that edge's
    /// planes all have one value, the edge takes the enum value parsed from the description string;
    /// otherwise it gets 0. For example, types [2,2] give the parsed value and [2,3] give 0. An
    /// empty type list also gives 0, because its distinct count is 0.
    /// </summary>
    private void UpdateTypeOfRevolutionEdge(string planeId, string value, string revolutionId)
    {
        Dictionary<string, SOCEdges> edges = _soDataAccess.GetRevolutionEdges(revolutionId);
        foreach (var edge in edges.Values)
        {
            if (edge.Planes.Contains(planeId))
            {
                var planeTypes = GetAllPlaneType(edge);
                int typeValue = planeTypes.Distinct().Count() == 1 ? (int)value.GetValueFromDescription<Utilities.PredictionConstants.PlaneType>() : 0;

                _soDataAccess.UpdateTypeOfRevolutionEdge(revolutionId, edge.Id, typeValue);
                break;
            }
        }
    }

    /// <summary>
    /// Same rule as the revolution version, applied to a normal object's edges.
    /// </summary>
    private void UpdateTypeOfNormalEdge(string planeId, string value, string normalId)
    {
        Dictionary<string, SOCEdges> edges = _soDataAccess.GetNormalEdges(normalId);
        foreach (var edge in edges.Values)
        {
            if (edge.Planes.Contains(planeId))
            {
                var planeTypes = GetAllPlaneType(edge);
                int typeValue = planeTypes.Distinct().Count() == 1 ? (int)value.GetValueFromDescription<Utilities.PredictionConstants.PlaneType>() : 0;

                _soDataAccess.UpdateTypeOfNormalEdge(normalId, edge.Id, typeValue);
                break;
            }
        }
    }

    private List<int> GetAllPlaneType(SOCEdges edge)
    {
        return _soDataAccess.GetAllPlaneType(edge);
    }

    /// <summary>
    /// Same rule as the revolution version, applied to a balcony's edges.
    /// </summary>
    private void UpdateTypeOfBalconyEdge(string planeId, string value, string balconyId)
    {
        Dictionary<string, SOCEdges> edges = _soDataAccess.GetBalconyEdges(balconyId);
        foreach (var edge in edges.Values)
        {
            if (edge.Planes.Contains(planeId))
            {
                var planeTypes = GetAllPlaneType(edge);
                int typeValue = planeTypes.Distinct().Count() == 1 ? (int)value.GetValueFromDescription<Utilities.PredictionConstants.PlaneType>() : 0;

                _soDataAccess.UpdateTypeOfBalconyEdge(balconyId, edge.Id, typeValue);
                break;
            }
        }
    }

    /// <summary>
    /// Loads the object into venueData under its returned key and returns its plane ids from the
    /// database. The list is empty for an empty id or an unknown prefix.
    /// </summary>
    private List<string> GetSpecialObjectUsingSOId(string sOId, ThreeJs venueData)
    {
        List<string> planeIdsBasedOnSO = [];
        if (!string.IsNullOrEmpty(sOId))
        {
            if (sOId.Contains("bso_"))
            {
                var balcony = _soDataAccess.GetBalconySOUsingSOId(sOId);
                venueData.BalconySO[balcony.Key] = balcony.Value;
                planeIdsBasedOnSO.AddRange(_soDataAccess.GetBalconyPlanesFromDb(sOId));
            }
            else if (sOId.Contains("nso_"))
            {
                var normalSO = _soDataAccess.GetNormalSOUsingSOId(sOId);
                venueData.NormalSO[normalSO.Key] = normalSO.Value;
                planeIdsBasedOnSO.AddRange(_soDataAccess.GetNormalPlanesFromDb(sOId));
            }
            else if (sOId.Contains("rso_"))
            {
                var rev = _soDataAccess.GetRevolutionSOUsingSOId(sOId);
                venueData.RevolutionSO[rev.Key] = rev.Value;
                planeIdsBasedOnSO.AddRange(_soDataAccess.GetRevolutionPlanesFromDb(sOId));
            }
        }
        return planeIdsBasedOnSO;
    }

    /// <summary>
    /// The edge's plane ids are read before its type is stored. The result stays null when the id
    /// is empty or has no known prefix.
    /// </summary>
    private List<string> UpdatePlaneType(UpdatePlaneTypeRequestModel model)
    {
        List<string> planeIds = null;
        if (!string.IsNullOrEmpty(model.Id))
        {
            if (model.Id.Contains("bso_"))
            {
                planeIds = _soDataAccess.GetBalconyEdgePlanes(model.Id, model.EdgeId);
                _soDataAccess.UpdateTypeOfBalconyEdge(model.Id, model.EdgeId, model.Type);
            }
            else if (model.Id.Contains("nso_"))
            {
                planeIds = _soDataAccess.GetNormalEdgePlanes(model.Id, model.EdgeId);
                _soDataAccess.UpdateTypeOfNormalEdge(model.Id, model.EdgeId, model.Type);
            }
            else if (model.Id.Contains("rso_"))
            {
                planeIds = _soDataAccess.GetRevolutionEdgePlanes(model.Id, model.EdgeId);
                _soDataAccess.UpdateTypeOfRevolutionEdge(model.Id, model.EdgeId, model.Type);
            }
        }
        return planeIds;
    }

    /// <summary>
    /// The whole id list is passed to each of the three delete calls whatever the prefix of each
    /// id, so matching ids to kinds is left to the data access layer. An empty list does nothing.
    /// </summary>
    private void DeleteSpecialObject(List<string> soIds, bool removeObjectIds = true)
    {
        if (soIds.Count > 0)
        {
            _soDataAccess.DeleteBalcony(soIds);
            _soDataAccess.DeleteNormal(soIds);
            _soDataAccess.DeleteRevolution(soIds);
            if (removeObjectIds)
            {
                _soDataAccess.RemoveObjectIds(soIds);
            }
        }
    }

    /// <summary>
    /// Adds the same integer delta to InitX, InitY and InitZ of every object; for example, 10 with
    /// a delta of 2 becomes 12 on each axis. Only the given payload changes; nothing is persisted
    /// here.
    /// </summary>
    public void MoveByDeltaSOInitXYZ(ThreeJs soThreeJs, int deltaValue)
    {
        foreach (var balcony in soThreeJs.BalconySO)
        {
            balcony.Value.InitX = balcony.Value.InitX + deltaValue;
            balcony.Value.InitY = balcony.Value.InitY + deltaValue;
            balcony.Value.InitZ = balcony.Value.InitZ + deltaValue;
        }

        foreach (var normalSO in soThreeJs.NormalSO)
        {
            normalSO.Value.InitX = normalSO.Value.InitX + deltaValue;
            normalSO.Value.InitY = normalSO.Value.InitY + deltaValue;
            normalSO.Value.InitZ = normalSO.Value.InitZ + deltaValue;
        }

        foreach (var rev in soThreeJs.RevolutionSO)
        {
            rev.Value.InitX = rev.Value.InitX + deltaValue;
            rev.Value.InitY = rev.Value.InitY + deltaValue;
            rev.Value.InitZ = rev.Value.InitZ + deltaValue;
        }

    }

    /// <summary>
    /// Rebuilds the edge dictionary so that temp edges get ids continuing from the last edge id
    /// stored for this object's key. The counter is passed by ref so it advances across all edges
    /// of the object. An object with no edges is left as is.
    /// </summary>
    private void ReplaceTempIdsOfRevolutionEdge(KeyValuePair<string, RevolutionSpecialObjectDTO> revolution)
    {
        if (revolution.Value.Edges.Count > 0)
        {
            int index = _soDataAccess.GetLastRevolutionEdgeId(revolution.Key);

            Dictionary<string, SOCEdges> newEdges = new();
            foreach (var edge in revolution.Value.Edges)
            {
                UpdateTempSOEdges(newEdges, edge, ref index);
            }
            revolution.Value.Edges = newEdges;
        }
    }

    /// <summary>
    /// Same rebuild as for revolutions, using the normal object's last edge id.
    /// </summary>
    private void ReplaceTempIdsOfNormalEdge(KeyValuePair<string, NormalSpecialObjectDTO> normal)
    {
        if (normal.Value.Edges.Count > 0)
        {
            int index = _soDataAccess.GetLastNormalEdgeId(normal.Key);

            Dictionary<string, SOCEdges> newEdges = new();
            foreach (var edge in normal.Value.Edges)
            {
                UpdateTempSOEdges(newEdges, edge, ref index);
            }
            normal.Value.Edges = newEdges;
        }
    }

    /// <summary>
    /// Same rebuild as for revolutions, using the balcony's last edge id.
    /// </summary>
    private void ReplaceTempIdsOfBalconyEdge(KeyValuePair<string, BalconySpecialObjectDTO> balcony)
    {
        if (balcony.Value.Edges.Count > 0)
        {
            int index = _soDataAccess.GetLastBalconyEdgeId(balcony.Key);

            Dictionary<string, SOCEdges> newEdges = new();
            foreach (var edge in balcony.Value.Edges)
            {
                UpdateTempSOEdges(newEdges, edge, ref index);
            }
            balcony.Value.Edges = newEdges;
        }
    }

    /// <summary>
    /// A "tempe_" key gets the id "e_" plus the next index, written both to the edge's Id and to
    /// the new key; any other edge keeps its key. If a key repeats, the first edge is kept and
    /// later ones are dropped. For example, with a last index of 3, the edges
    /// {"e_1","tempe_a","tempe_b"} become {"e_1","e_4","e_5"}.
    /// </summary>
    private void UpdateTempSOEdges(Dictionary<string, SOCEdges> newEdges, KeyValuePair<string, SOCEdges> edge, ref int lastEdgeIndex)
    {
        if (edge.Key.StartsWith("tempe_"))
        {
            edge.Value.Id = "e_" + ++lastEdgeIndex;
            if (!string.IsNullOrEmpty(edge.Value.Id) && !newEdges.ContainsKey(edge.Value.Id))
                newEdges.Add(edge.Value.Id, edge.Value);
        }
        else if (!newEdges.ContainsKey(edge.Key))
        {
            newEdges.Add(edge.Key, edge.Value);
        }
    }

    /// <summary>
    /// Convenience overload that also removes the deleted ids from the stored object id list.
    /// </summary>
    public ThreeJs DeleteSOTransaction(List<string> soIds, out List<string> planeIds)
    {
        return DeleteSOTransaction(soIds, out planeIds, true);
    }

    /// <summary>
    /// Order of steps: collect the planes and images inside the objects, delete them through the
    /// geometry service, which returns the removed data, then delete the objects. On an exception,
    /// null is returned and planeIds holds whatever was collected before the failure, possibly just
    /// the initial empty list.
    /// </summary>
    public ThreeJs DeleteSOTransaction(List<string> soIds, out List<string> planeIds, bool removeObjectIds)
    {
        ThreeJs redundantSOData = null;
        planeIds = new List<string>();
        try
        {
            planeIds = _soDataAccess.GetPlanesAndImagesInsideObjects(soIds);
            redundantSOData = _geometryService.DeletePlanes(planeIds);
            DeleteSpecialObject(soIds, removeObjectIds);
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }

        return redundantSOData;
    }

    public List<string> GetPlanesAndImagesInsideObjects(List<string> soIds)
    {
        return _soDataAccess.GetPlanesAndImagesInsideObjects(soIds);
    }

    /// <summary>
    /// The label comes from the first balcony if any exist, else the first normal object, else the
    /// first revolution; "first" follows each dictionary's enumeration order. For example, "Delete"
    /// with a balcony named "B1" gives "Delete B1". If all three collections are empty, First()
    /// throws InvalidOperationException.
    /// </summary>
    public string GetActionNameForSpecialObject(ThreeJs venueData, string operation)
    {
        if (venueData.BalconySO.Count > 0)
        {
            return operation + " " + venueData.BalconySO.First().Value.Name;
        }

        if (venueData.NormalSO.Count > 0)
        {
            return operation + " " + venueData.NormalSO.First().Value.Name;
        }

        return operation + " " + venueData.RevolutionSO.First().Value.Name;
    }

    /// <summary>
    /// For example, "A" and "B" give "Rename A: B".
    /// </summary>
    public string GetUserActionOnPropertyChange(string soName, string propertyValue)
    {
        return "Rename " + soName + ": " + propertyValue;
    }

    public void SetSocMode(SocMode mode)
    {
        socMode = mode;
    }

    public SocMode GetSocMode()
    {
        return socMode;
    }

    public void ResetSocMode()
    {
        SetSocMode(SocMode.Unknown);
    }

    public void RenameSoc(RenameRequestModel model)
    {
        _soDataAccess.RenameSoc(model.Id, model.Name);
    }


    public string GetSocName(string socId)
    {
        return _soDataAccess.GetSocName(socId);
    }

    /// <summary>
    /// A single id gets the exact name. Several ids get the name plus a counter in list order, for
    /// example "Stand 1" and "Stand 2". Each object's linked objects are renamed right after it. An
    /// empty list passes through the loop without doing anything.
    /// </summary>
    public void RenameSocTransaction(RenameSocRequest model)
    {
        if (model.SocIds.Count is 1)
        {
            var Id = model.SocIds[0];
            RenameSoc(new RenameRequestModel() { Id = Id, Name = model.Name });
            RenameLinkedSOs(Id, model.Name);
        }
        else
        {
            // Handle bulk rename, batch select multiple soc and rename
            int countIndex = 1;
            foreach (var Soc in model.SocIds)
            {
                var Id = Soc;
                var Name = $"{model.Name} {countIndex}";
                RenameSoc(new RenameRequestModel() { Id = Id, Name = Name });
                RenameLinkedSOs(Id, Name);
                countIndex++;
            }
        }

    }

    /// <summary>
    /// Linked ids are the keys of the parent's LinkedSoIdsAndMirroredAxis, and each gets
    /// "&lt;base&gt; Linked n". For example, base "Stand 2" with two links gives "Stand 2 Linked 1"
    /// and "Stand 2 Linked 2". Numbering restarts at 1 for each parent. A missing DTO or an unknown
    /// prefix renames nothing.
    /// </summary>
    private void RenameLinkedSOs(string parentSoId, string baseName)
    {
        Dictionary<string, string> linkedSOIds = null;

        // Fetch linked SO ids based on SO type
        if (parentSoId.Contains("bso_"))
        {
            var baloniData = GetBalconySO(parentSoId);
            linkedSOIds = baloniData?.LinkedSoIdsAndMirroredAxis;
        }
        else if (parentSoId.Contains("nso_"))
        {
            var normalData = GetNormalSO(parentSoId);
            linkedSOIds = normalData?.LinkedSoIdsAndMirroredAxis;
        }
        else if (parentSoId.Contains("rso_"))
        {
            var revolutionData = GetRevolutionSO(parentSoId);
            linkedSOIds = revolutionData?.LinkedSoIdsAndMirroredAxis;
        }

        // Rename each linked SO
        if (linkedSOIds != null && linkedSOIds.Count > 0)
        {
            int countIndex = 1;
            foreach (var linkedSoId in linkedSOIds.Keys)
            {
                string linkedName = $"{baseName} Linked {countIndex}";
                RenameSoc(new RenameRequestModel() { Id = linkedSoId, Name = linkedName });
                countIndex++;
            }
        }
    }

    /// <summary>
    /// Gathers the plane ids of every object, loads their ThreeJs data from the geometry service,
    /// adds each object's DTO, and puts the result on the clipboard with two empty collections and
    /// false. The common service is then cleared. The same ThreeJs instance is both stored on the
    /// clipboard and returned.
    /// </summary>
    public ThreeJs CopyPointsTransaction(IEnumerable<string> socIds)
    {
        List<string> allSocPlaneIds = [];
        foreach (var soc in socIds)
        {
            allSocPlaneIds.AddRange(_soDataAccess.GetSocPlaneIds(soc));
        }

        var threeJs = _geometryService.GetThreeJsDataFromDB(allSocPlaneIds);
        UpdateSocInThreeJs(socIds, threeJs);

        _operationsClipboard.SetClipboard([], [], threeJs, false);

        _commonSOAndPlanesService.Clear();

        return threeJs;
    }

    /// <summary>
    /// Matches prefixes with StartsWith, where most methods here use Contains, so only ids that
    /// begin with a prefix are loaded.
    /// </summary>
    private void UpdateSocInThreeJs(IEnumerable<string> socIds, ThreeJs threeJs)
    {
        foreach (var soc in socIds)
        {
            if (soc.StartsWith("bso_"))
            {
                GetBalconySO(soc, threeJs);
            }
            else if (soc.StartsWith("nso_"))
            {
                GetNormalSO(soc, threeJs);
            }
            else if (soc.StartsWith("rso_"))
            {
                GetRevolutionSO(soc, threeJs);
            }
        }
    }

    /// <summary>
    /// A Value of true stores ButtonState.On, and the same flag goes to HidePlanes for the object's
    /// planes. The result lists every affected plane id across all selected objects.
    /// </summary>
    public List<string> ShowHideSocTransaction(LockHidePlaneRequestModel lockHideModel)
    {
        List<string> allSOCPlaneIds = new();
        foreach (var id in lockHideModel.SelectedIds)
        {
            var socHideState = lockHideModel.Value ? ButtonState.On : ButtonState.Off;
            _soDataAccess.HideSoc(id, socHideState);
            var socPlaneIds = _soDataAccess.GetSocPlaneIds(id).ToList();
            _geometryService.HidePlanes(socPlaneIds, lockHideModel.Value);
            allSOCPlaneIds.AddRange(socPlaneIds);
        }
        return allSOCPlaneIds;
    }

    public TagsAndObjectsHideShowResponse UpdateHideStateOfTagsAndObjectsTransaction(
            TagsObjectsHideStateEventArgs tagsObjectsHideStateEventArgs)
    {
        var tagsAndObjectsToUpdate = _soDataAccess.UpdateHideStateOfTagsAndObjects(tagsObjectsHideStateEventArgs);
        return tagsAndObjectsToUpdate;
    }

    public List<string> GetAllPlaneIds()
    {
        return _soDataAccess.GetAllPlaneIds();
    }

    /// <summary>
    /// Results are concatenated in the order balcony, normal, revolution; the collection expression
    /// is cast to get a List.
    /// </summary>
    public List<UpdateParentSpecialObject> UpdateParentSo(ThreeJs threeJs, string axis)
    {
        var updateBalcony = UpdateParentBalcony(threeJs, axis);
        var updateNormal = UpdateParentNormal(threeJs, axis);
        var updateRevolution = UpdateParentRevolution(threeJs, axis);

        var updatedLinksAndMirroredAxis = (List<UpdateParentSpecialObject>)
        [
            ..updateBalcony,
            ..updateNormal,
            ..updateRevolution
        ];

        return updatedLinksAndMirroredAxis;
    }

    /// <summary>
    /// Only linked balconies are processed: each one's parent records the link with the given axis,
    /// and a matching entry is returned. The balcony's Id is used, not its dictionary key.
    /// </summary>
    private List<UpdateParentSpecialObject> UpdateParentBalcony(ThreeJs threeJs, string axis)
    {
        List<UpdateParentSpecialObject> updatedLinksAndMirroredAxis = [];
        foreach (var sOData in threeJs.BalconySO)
        {
            var balcony = sOData.Value;
            if (balcony.IsLinked)
            {
                var parentId = balcony.ParentSoIdWhenLinked;
                _soDataAccess.UpdateParentBalcony(parentId, balcony.Id, axis);
                updatedLinksAndMirroredAxis.Add(new UpdateParentSpecialObject()
                {
                    ParentSoId = parentId,
                    LinkedSoIdAndMirroredAxis = new(balcony.Id, axis)
                });
            }
        }

        return updatedLinksAndMirroredAxis;
    }

    /// <summary>
    /// Same processing as balconies, applied to linked normal objects.
    /// </summary>
    private List<UpdateParentSpecialObject> UpdateParentNormal(ThreeJs threeJs, string axis)
    {
        List<UpdateParentSpecialObject> updatedLinksAndMirroredAxis = [];
        foreach (var sOData in threeJs.NormalSO)
        {
            var normal = sOData.Value;
            if (normal.IsLinked)
            {
                var parentId = normal.ParentSoIdWhenLinked;
                _soDataAccess.UpdateParentNormal(parentId, normal.Id, axis);
                updatedLinksAndMirroredAxis.Add(new UpdateParentSpecialObject()
                {
                    ParentSoId = parentId,
                    LinkedSoIdAndMirroredAxis = new(normal.Id, axis)
                });
            }
        }

        return updatedLinksAndMirroredAxis;
    }

    /// <summary>
    /// Same processing as balconies, applied to linked revolutions.
    /// </summary>
    private List<UpdateParentSpecialObject> UpdateParentRevolution(ThreeJs threeJs, string axis)
    {
        List<UpdateParentSpecialObject> updatedLinksAndMirroredAxis = [];
        foreach (var sOData in threeJs.RevolutionSO)
        {
            var rev = sOData.Value;
            if (rev.IsLinked)
            {
                var parentId = rev.ParentSoIdWhenLinked;
                _soDataAccess.UpdateParentRevolution(parentId, rev.Id, axis);
                updatedLinksAndMirroredAxis.Add(new UpdateParentSpecialObject()
                {
                    ParentSoId = parentId,
                    LinkedSoIdAndMirroredAxis = new(rev.Id, axis)
                });
            }
        }

        return updatedLinksAndMirroredAxis;
    }

    /// <summary>
    /// Only objects that have planes or images are handled, and each one gets a new tag under "t_0"
    /// named after it. With deleteSoc true, the existing planes are retagged through the "tagName"
    /// property and turned into normal planes; after the loop, every listed object is deleted,
    /// including those with no planes. With deleteSoc false, the planes are copied into the tag and
    /// the originals stay. On an exception, the ids collected so far are returned, and the final
    /// deletion is skipped if the failure happened inside the loop.
    /// </summary>
    public List<string> ConvertSocToPlanes(List<string> socIds, bool deleteSoc)
    {
        List<string> convertedPlaneIds = new();
        try
        {
            foreach (var socId in socIds)
            {
                var socName = _soDataAccess.GetSocName(socId);
                var socPlaneIds = _soDataAccess.GetPlanesAndImagesInsideObjects([socId]);
                if (socPlaneIds.Count > 0)
                {
                    // Create a new special object tag node under T0 so each converted SOC gets its own node
                    var newTagId = _soDataAccess.GetNextTagId();
                    var newTag = new Tag
                    {
                        Id = newTagId,
                        Name = socName,
                        ParentTagID = "t_0",
                        Color = TagColorPicker.GetNextColor(),
                        TagCategory = TagCategory.SpecialGeometry.ToString(),
                        IsHidden = ButtonState.Off
                    };
                    // The tag is stored before the planes are retagged or copied so that the new
                    // tag id already exists when they refer to it.
                    _soDataAccess.AddTag(newTag);

                    if (deleteSoc)
                    {
                        _geometryService.UpdateBulkPlanePropertyTransaction(socPlaneIds, "tagName", newTagId);
                        _geometryService.ConvertSocPlanesToNormalPlanes(socPlaneIds);
                        convertedPlaneIds.AddRange(socPlaneIds);
                    }
                    else
                    {
                        var duplicatedPlaneIds = DuplicateSocPlanesIntoTag(socPlaneIds, newTagId);
                        convertedPlaneIds.AddRange(duplicatedPlaneIds);
                    }
                }
            }
            if (deleteSoc)
            {
                DeleteSpecialObject(socIds, removeObjectIds: true);
            }
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
        }

        return convertedPlaneIds;
    }

    /// <summary>
    /// Works in three passes: load the planes and collect their vertex ids, clone each vertex once
    /// under a new "v" id, then clone each plane under a new "p" id with its vertex references
    /// remapped. Planes or vertices that cannot be found are skipped. For example, a last vertex
    /// index of 10 and vertices v3 and v4 give v11 and v12.
    /// </summary>
    private List<string> DuplicateSocPlanesIntoTag(List<string> sourcePlaneIds, string newTagId)
    {
        List<string> duplicatedPlaneIds = new();

        Dictionary<string, ThreeJsPlaneData> sourcePlanes = new();
        // Collecting the ids in a set means a vertex shared by several planes is cloned once, so
        // the copied planes share it just as the originals did.
        HashSet<string> allSourceVertexIds = new();
        foreach (var planeId in sourcePlaneIds)
        {
            var data = _soDataAccess.GetPlaneDetails(planeId);
            if (data is null) continue;
            sourcePlanes[planeId] = data;
            foreach (var vId in data.Value) allSourceVertexIds.Add(vId);
        }

        // New vertex ids continue from the stored last index; the counter lives only in this call.
        var vIndex = _soDataAccess.GetLastVertexIndex();
        var vertexMap = new Dictionary<string, string>();
        foreach (var vId in allSourceVertexIds)
        {
            var vertex = _soDataAccess.GetVertexDetails(vId);
            if (vertex is null) continue;
            // The clone gets the new id, so the source vertex stays unchanged.
            var newVertex = (ThreeJsVertex)vertex.Clone();
            newVertex.Id = "v" + ++vIndex;
            vertexMap[vId] = newVertex.Id;
            _soDataAccess.AddVertex(newVertex);
        }

        int pIndex = _soDataAccess.GetLastPlaneIndex();
        foreach (var srcEntry in sourcePlanes)
        {
            var newPlane = (ThreeJsPlaneData)srcEntry.Value.Clone();
            newPlane.Id = "p" + ++pIndex;
            newPlane.TagId = newTagId;
            // Clearing the special object flag and owner turns the copy into an ordinary plane,
            // marked as converted, that belongs only to the new tag.
            newPlane.IsSOPlane = false;
            newPlane.IsConvertedPlane = true;
            newPlane.ObjectId = string.Empty;

            for (int idx = 0; idx < newPlane.Value.Count; idx++)
            {
                // Vertex ids missing from the map, such as vertices that could not be loaded, keep
                // pointing at the original vertex.
                if (vertexMap.TryGetValue(newPlane.Value[idx], out var mappedId))
                    newPlane.Value[idx] = mappedId;
            }

            if (!string.IsNullOrEmpty(newPlane.TriangulatedValues))
            {
                // TriangulatedValues is a comma-separated list of vertex ids, remapped token by
                // token. For example, "v3,v4,v9" becomes "v11,v12,v9" when v9 has no copy.
                var tri = newPlane.TriangulatedValues.Split(",");
                for (int ti = 0; ti < tri.Length; ti++)
                {
                    if (vertexMap.TryGetValue(tri[ti], out var mappedId))
                        tri[ti] = mappedId;
                }
                newPlane.TriangulatedValues = string.Join(",", tri);
            }

            _soDataAccess.AddPlane(newPlane);
            duplicatedPlaneIds.Add(newPlane.Id);
        }

        return duplicatedPlaneIds;
    }
}
