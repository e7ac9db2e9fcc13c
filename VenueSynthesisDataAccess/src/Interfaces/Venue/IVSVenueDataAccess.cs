/*
 * Declares the contract for venue data access: id counters, a grouped tree view, blocks, planes
 * and vertices, special geometry, the SOC object kinds, tag state and a list of object ids.
 * Members are grouped into regions by the kind of item they handle. Many share the same shapes:
 * string ids go in, and results come back as ThreeJs snapshots or as KeyValuePair or Dictionary
 * values keyed by id. Balcony, normal and revolution members repeat one pattern, so a signature
 * change to one kind usually has a twin in the other two.
 */
using PredictionDTO;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PredictionDTO.Tags;
using PredictionDTO.Venue;
using System.Collections.Generic;
using Infrastructure;
using System.Collections;
using Utilities;

namespace VenueSynthesisDataAccess.Interfaces.Venue;

/// <summary>
/// Every member is implicitly public, and an implementer must supply all of them, including each
/// overload, or the class will not compile.
/// </summary>
public interface IVSVenueDataAccess
{
    #region ID GENERATION

    /// <summary>
    /// Two members here return string ids; the others return int. The edge variants take a string
    /// key, so a separate counter can exist for each key.
    /// </summary>
    string GetNextTagId();
    int GetLastPlaneIndex();
    int GetLastVertexIndex();
    int GetLastBalconySplObjIndex();
    int GetLastNormalSplObjIndex();
    int GetLastRevolutionSplObjIndex();
    int GetLastBalconyEdgeId(string key);
    int GetLastNormalEdgeId(string key);
    int GetLastRevolutionEdgeId(string key);
    string GetNextVenueDrawingId();
    int GetLastVenueDrawingIndex();
    /// <summary>
    /// Unlike its neighbours, this member works from a list and a span count that the caller passes
    /// in, not from anything stored.
    /// </summary>
    int GetLastIdWithNoSeparator(string[] list, int spanCount);

    #endregion ID GENERATION

    #region TREE VIEW

    /// <summary>
    /// LinkedList keeps its items in insertion order. Each list under a group key can therefore
    /// hold an ordered sequence of siblings.
    /// </summary>
    Dictionary<string, LinkedList<TreeViewItem>> GetTreeViewItemsRepository();
    LinkedList<TreeViewItem> GetTreeViewItemByGroupId(string groupId);
    /// <summary>
    /// Takes a whole dictionary of the same shape that the getter returns, and that CreateVenue
    /// also accepts.
    /// </summary>
    void SetTreeViewItemsRepository(Dictionary<string, LinkedList<TreeViewItem>> orderedVenueTreeViewItems);
    void ClearTreeViewItemsRepository();

    void AddMasterTagTreeViewItem();

    void AddUntaggedTagTreeViewItem();

    void AddPlaneToTreeView(string parentGroupId, string planeId);

    /// <summary>
    /// Returns a bool rather than throwing, so callers have to check the result themselves.
    /// </summary>
    bool DeletePlane(string planeId);

    void AddGroup(string parentGroupId, string tagId);

    void AddTagToTreeView(string parentGroupId, string tagId, TagCategory treeViewItemType);

    void DeleteTag(string tagId);

    void UnGroup(IList<string> groupIds, IList<string> planeIds);

    /// <summary>
    /// The default "" is a compile-time constant copied into every call site. Changing it only
    /// takes effect once the callers are rebuilt.
    /// </summary>
    bool MoveTreeViewItems(IList<string> itemsToMove, string addBeforeItemId, string newParentGroup = "");

    /// <summary>
    /// An overload that takes the same move as a single request model. It is an alternative to the
    /// parameter list above.
    /// </summary>
    bool MoveTreeViewItems(MoveTreeViewItemsRequestModel moveTreeViewItemsRequestModel);

    void AddSpecialGeometryInTreeView(string parentGroupId, string specialGeometryId);

    void MoveSpecialGeometry(string specialGeometryId, string newParentGroupId);

    void DeleteSpecialGeometryInTreeView(string specialGeometryId);

    void AddBlockInTreeView(string parentGroupId, string blockId);

    void MoveBlock(string blockId, string newParentGroupId);

    void DeleteBlockInTreeView(string blockId);

    #endregion TREE VIEW

    #region BLOCK

    Dictionary<string, PredictionDTO.GCFThreeJS.Block> GetBlocksClone();

    void ClearBlocks();

    void AddBlock(PredictionDTO.GCFThreeJS.Block block);

    void DeleteBlock(string blockId);

    void HideBlock(string blockId, bool value);
    Block GetBlock(string blockId);

    Dictionary<string, Block> GetBlocks(List<string> blockIds);

    IEnumerable<Block> GetBlockByTagId(string tagId);
    List<string> GetBlockIdsByTagIds(List<string> tagIds);

    List<string> GetTagIdsByBlockIds(IEnumerable<string> blockIds);

    int GetNextBlockIndex();

    void TransformBlock(PredictionDTO.GCFThreeJS.Block block);

    void AddBlocksCopy(Dictionary<string, Block> blocks);

    Block GetClonedBlock(string blockId);

    #endregion BLOCK

    #region PLANE

    List<string> GetDegeneratedPlaneIds();

    void HandleDegeneratePlanes(List<string> planeIds, ThreeJs threeJs);

    void ClearDegeratedPlaneIds();

    void AddDegeneratedPlaneIds(IEnumerable<string> planeIds);

    /// <summary>
    /// Because the status message is passed by ref, the caller must assign it before the call, and
    /// the implementation may read it or replace it.
    /// </summary>
    void HandleDegenerateResponse(List<string> planeIds, ref string statusMessageToFe, string eventName, ThreeJs threeJs);

    List<string> ResetDegeneratePlanes(ThreeJs threeJs);

    void UpdateDegenaratedPlaneIds(List<string> planeIds);

    void ReversePlanes(List<string> planeIds);

    /// <summary>
    /// Returns a ThreeJs value, whereas deleting a single plane with DeletePlane returns only a
    /// bool.
    /// </summary>
    ThreeJs DeletePlanes(List<string> planeIds);

    void HidePlanes(IEnumerable<string> planeIds, bool value);

    List<string> GetVertices(string planeId);

    ThreeJs GetThreeJsDataFromVenue();

    ThreeJsForAcosuticGcfSnapshot GetThreeJsDataForAcosuticGcfSnapshot();

    void UpdateBasicProperties(string assetId, string propertyId, string propertyValue);

    bool IsEmptyVenue();

    /// <summary>
    /// Maps an integer type code to a string. The same int codes are passed to UpdatePlaneType and
    /// come back as a list from GetAllPlaneType.
    /// </summary>
    string GetPlaneType(int type);
    ThreeJsVertex GetVertexDetails(string vertexId);
    ThreeJsPlaneData GetPlaneDetails(string planeId);

    /// <summary>
    /// The ordering flag is passed straight through to the implementation. The signature does not
    /// fix what order it selects.
    /// </summary>
    ThreeJs GetThreeJsData(IEnumerable<string> planeIds, bool ordering);

    ThreeJs GetThreeJsForTransform(TransformGeometryDto transformGeometryDto, Transform transform);
    void UpdateBulkPlaneProperty(List<string> assetIds, string propertyId, string propertyValue);

    /// <summary>
    /// Takes both the geometry and a tree-view repository, so a venue's geometry and its hierarchy
    /// are supplied in one call.
    /// </summary>
    void CreateVenue(ThreeJs data, Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItemsRepository);

    bool AreAllPlanesFromSameGroup(List<string> planeIdsAndGroupIds, string groupId);

    /// <summary>
    /// listeningHeight is ref and must be assigned by the caller. planesData is out, so every
    /// implementation must assign it on every path that returns.
    /// </summary>
    string GetPlaneTypeInfo(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData);
    /// <summary>
    /// Has the same parameter shape and the same ref and out rules as GetPlaneTypeInfo just above.
    /// </summary>
    string GetPlaneTypeInfoForSoc(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData);

    List<string> DeleteVertices(List<string> vertices);

    void UpdatePlaneType(List<string> planeIds, int planeType);

    VenueDrawingDTO GetVenueDrawingDetails(string venueDrawingId);

    void AddUpdateVenueDrawing(VenueDrawingDTO venueDrawingDTO);

    bool HasImage(List<ThreeJsPlaneData> planes);

    bool IsIntermediateState(List<ThreeJsPlaneData> planes);

    bool IsIntermediateStateForIsSolid(List<ThreeJsPlaneData> planes);

    bool IsDegenerateSelected(List<ThreeJsPlaneData> planes);

    void ClearVenue();

    void UpdatePlane(ThreeJsPlaneData plane);

    #endregion PLANE

    #region VERTEX

    IEnumerable<string> GetTagNames();

    void AddVertex(ThreeJsVertex vertex);

    HashSet<string> GetUniqueVerticesFromOtherPlanes(HashSet<string> planeIds);

    void UpdateVertex(ThreeJsVertex vertex);

    #endregion VERTEX

    #region Property Page
    string GetListeningHeightType(string planeId);

    VenueDrawingDTO GetVenueDrawingPlane(string venueDrawingId);

    void AddPlane(ThreeJsPlaneData planeData);

    string GetObjectId(string planeId);

    /// <summary>
    /// The three include flags are independent, giving eight possible combinations for an
    /// implementation to handle.
    /// </summary>
    bool IsVisiblePlanesExists(bool includeAudience, bool includeVirtual, bool includeArchitectural);

    bool IsVisibleAudiencePlaneExists();

    int GetPlanesCountInMemory();

    #endregion

    #region Special Geometry
    void ConvertToNormalPlanes(IEnumerable<string> planeIds);
    SpecialGeometry CreateSpecialGeometry(string modelName);

    void AddSpecialGeometry(SpecialGeometry specialGeometry);

    void UpdateSpecialGeometry(SpecialGeometry spatDto);

    void DeleteSpecialGeometry(string specialGeometryId);

    Dictionary<string, SpecialGeometry> GetSpecialGeometriesClone();

    void ClearSpecialGeometries();

    SpecialGeometry GetSpecialGeometry(string specialGeometryId);

    IEnumerable<SpecialGeometry> GetSpecialGoemtriesByTagId(string tagId);

    /// <summary>
    /// The unit-conversion flag lets one method serve callers whose values either need conversion
    /// or are already converted.
    /// </summary>
    void UpdateSpecialGeometryProperty(string specialGeometryId, string propertyKey, string propertyValue, bool unitConversionRequired);

    List<string> GetSpecialGeometryIdsByTagIds(List<string> tagIds);

    List<string> GetTagsOfSpecialGeometries(IEnumerable<string> specialGeometryIds);

    void HideSpecialGeometry(string specialGeometryId, bool value);

    #endregion

    #region SOCobjects
    /// <summary>
    /// Takes a ThreeJs value and returns one, so callers must use the returned value rather than
    /// assume the argument was changed in place.
    /// </summary>
    ThreeJs GetLastSavedVenueDataFromDB(ThreeJs venueData);

    ThreeJs GetThreeJsDataBySOC(string socId);

    void CreateBalcony(BalconySpecialObjectDTO balcony);

    void CreateNormal(NormalSpecialObjectDTO normal);

    void CreateRevolution(RevolutionSpecialObjectDTO revolution);

    /// <summary>
    /// The out list must be assigned by every implementation, even when it is empty. The same holds
    /// for UpdateNormal and UpdateRevolution.
    /// </summary>
    void UpdateBalcony(BalconySpecialObjectDTO value, out List<string> planeToDeleteFromPlanesTable);

    void UpdateNormal(NormalSpecialObjectDTO value, out List<string> planeToDeleteFromPlanesTable);

    void UpdateRevolution(RevolutionSpecialObjectDTO value, out List<string> planeToDeleteFromPlanesTable);

    /// <summary>
    /// KeyValuePair is a struct, so this result is never null. When nothing matches, a default pair
    /// has a null key and a null value.
    /// </summary>
    KeyValuePair<string, BalconySpecialObjectDTO> GetBalcony(string balconyId);

    KeyValuePair<string, NormalSpecialObjectDTO> GetNormal(string normalId);

    KeyValuePair<string, RevolutionSpecialObjectDTO> GetRevolution(string revolutionId);

    void DeleteBalconyUsingGroupId(List<string> soGroupIds);

    void DeleteBalcony(List<string> ids);

    void DeleteNormalUsingGroupId(List<string> soGroupIds);

    void DeleteNormal(List<string> ids);

    void DeleteRevolutionUsingGroupId(List<string> soGroupIds);

    void DeleteRevolution(List<string> ids);

    /// <summary>
    /// Returns 2D data keyed by string, in the same shape as the normal and revolution versions
    /// below.
    /// </summary>
    Dictionary<string, SpecialObject2DData> GetBalcony2dData(string splObjId);

    Dictionary<string, SpecialObject2DData> GetNormal2dData(string splObjId);

    Dictionary<string, SpecialObject2DData> GetRevolution2dData(string splObjId);

    void UpdateTypeOfBalconyEdge(string id, string edgeId, int type);

    void UpdateTypeOfNormalEdge(string id, string edgeId, int type);

    void UpdateTypeOfRevolutionEdge(string id, string edgeId, int type);

    Dictionary<string, SOCEdges> GetBalconyEdges(string balconyId);

    Dictionary<string, SOCEdges> GetNormalEdges(string normalId);

    Dictionary<string, SOCEdges> GetRevolutionEdges(string revolutionId);

    void AddBalconyPoint(string sOId, IEnumerable<SpecialObject2DData> specialObject2DDataList);

    void AddNormalPoint(string sOId, IEnumerable<SpecialObject2DData> specialObject2DDataList);

    void AddRevolutionPoint(string sOId, IEnumerable<SpecialObject2DData> specialObject2DDataList);

    KeyValuePair<string, BalconySpecialObjectDTO> GetBalconySOUsingSOId(string sOId);

    KeyValuePair<string, NormalSpecialObjectDTO> GetNormalSOUsingSOId(string sOId);

    KeyValuePair<string, RevolutionSpecialObjectDTO> GetRevolutionSOUsingSOId(string sOId);

    List<string> GetBalconyPlanesFromDb(string balconyId);

    List<string> GetNormalPlanesFromDb(string sOId);

    List<string> GetRevolutionPlanesFromDb(string sOId);

    List<string> GetBalconyEdgePlanes(string id, string edgeId);

    List<string> GetNormalEdgePlanes(string id, string edgeId);

    List<string> GetRevolutionEdgePlanes(string id, string edgeId);

    void RenameSoc(string id, string name);

    string GetSocName(string id);

    IEnumerable<string> GetSocPlaneIds(string socId);

    List<string> GetPlanesAndImagesInsideObjects(List<string> soIds);

    /// <summary>
    /// Takes a Utilities.ButtonState rather than the bool used by HidePlanes, HideBlock and
    /// HideSpecialGeometry.
    /// </summary>
    void HideSoc(string id, Utilities.ButtonState value);

    #endregion

    #region Hide Show Tags and objects
    TagsAndObjectsHideShowResponse UpdateHideStateOfTagsAndObjects(TagsObjectsHideStateEventArgs tagsObjectsHideStateEventArgs);

    List<string> GetAllPlaneIds();

    /// <summary>
    /// Takes a single SOCEdges value and returns integer type codes.
    /// </summary>
    List<int> GetAllPlaneType(SOCEdges edge);

    #endregion

    #region Parent change

    /// <summary>
    /// The axis is a plain string, and the same three-argument shape repeats for normal and
    /// revolution.
    /// </summary>
    void UpdateParentBalcony(string parentBalconyId, string id, string axis);
    void UpdateParentNormal(string parentNormalId, string id, string axis);
    void UpdateParentRevolution(string parentRevolutionId, string id, string axis);

    #endregion

    #region Tag

    void AddMasterTag();

    void AddTag(Tag threeJsTag);

    Dictionary<string, Tag> GetTags();

    void ChangeColor(string tagId, string color);

    void RenameTag(string tagId, string name);

    bool FolderCollapseExpand(GroupCollapseExpandRequestModel groupCollapseExpandRequestModel);

    /// <summary>
    /// Returns one id sequence and hands back child tag ids through the out parameter. An
    /// implementation must assign that parameter before it returns.
    /// </summary>
    IEnumerable<string> HideTag(string tagId, bool isHidden, out List<string> childTagIds);

    /// <summary>
    /// A single string argument still binds to DeleteTag(string): string is
    /// IEnumerable&lt;char&gt;, not IEnumerable&lt;string&gt;, so the two overloads cannot be
    /// confused.
    /// </summary>
    IEnumerable<string> DeleteTag(IEnumerable<string> tagIds);

    string GetTagName(string tagId);

    string GetTagForMultiSelection(List<string> planeIds);
    /// <summary>
    /// An overload that adds geometry ids and line tag ids to the plane ids of the single-list
    /// version.
    /// </summary>
    string GetTagForMultiSelection(List<string> planeIds, List<string> geometryIds, List<string> lineTagIds);

    string GetParentTagId(string deletedTagId);

    string GetTagNameFromPlaneId(string planeId);

    string GetTagIdFromPlaneId(string planeId);

    /// <summary>
    /// This method is void, so results can only reach the caller through the ref list. The
    /// implementation may fill that list or replace it outright.
    /// </summary>
    void GetChildTagIdsRecursively(string tagId, ref List<string> allChildTagIds);

    Dictionary<string,string> GetAvailableTags();

    List<string> GetPlanesInTags(List<string> tagIds);

    void AddOrUpdateTag(Tag threeJsTag);

    bool IsTagAvailable(string tagId);

    /// <summary>
    /// The out pair must be assigned by every implementation. GetSoloTagIdAndItsChildrenIds returns
    /// a pair of the same type.
    /// </summary>
    IEnumerable<string> GetTagIdsToHideOnSolo(string tagToBeSoloed, out KeyValuePair<string, List<string>> soloTagIdAndItsChildrenIds);

    void SoloTag(string tagId, bool value);

    /// <summary>
    /// Hide states come back as ButtonState values keyed by tag id, matching the type used by
    /// HideSoc.
    /// </summary>
    Dictionary<string, Utilities.ButtonState> GetHideStateOfAllTagsExceptMasterTag();

    KeyValuePair<string, List<string>> GetSoloTagIdAndItsChildrenIds();

    /// <summary>
    /// Unlike GetChildTagIdsRecursively, the set here is passed by value. Being void, this method
    /// can only return results by changing the set object the caller passes in.
    /// </summary>
    void GetParentTagIdsRecursively(string tagId, HashSet<string> parentTagIds);

    Tag GetTag(string tagId);

    List<string> GetPlaneIdsByTagId(string tagId);

    string GetTagCategoryByTagId(string tagId);

    #endregion

    #region Project Object Properties

    /// <summary>
    /// Object ids are managed as a plain string list through add, bulk-remove and clear members.
    /// </summary>
    List<string> GetObjectIds();

    void AddObjectId(string objectId);

    void RemoveObjectIds(IEnumerable<string> objectIds);

    void ClearObjectIds();

    #endregion
}
