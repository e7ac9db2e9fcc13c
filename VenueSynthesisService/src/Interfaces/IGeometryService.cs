using Infrastructure;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.RequestsDTO;
using PredictionDTO.Venue;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents a service for managing geometry.
/// </summary>
public interface IGeometryService
{
    /// <summary>
    /// Starts the transaction, updates the geometry properties of Planes , adds an entry in the venue events table and finsihed the transaction.
    /// </summary>
    /// <param name="planes">ThreeJs Data.</param>
    /// <param name="eventName">Event Name.</param>
    /// <param name="isTransformWholeVenue">true - if transform event triggered for whole venue.</param>
    void UpdatePlanesTransaction(ThreeJs planes, string eventName = "prediction.geometry.updateplanes", bool isTransformWholeVenue = false);

    /// <summary>
    /// Updates the planes.
    /// </summary>
    /// <param name="planes">Planes.</param>
    /// <param name="eventName">Event Name.</param>
    /// <param name="isSoc">SOC or not.</param>
    /// <param name="isTransformWholeVenue">whether it is whole venue input.</param>
    void UpdatePlanes(ThreeJs planes, string eventName = "prediction.geometry.updateplanes", bool isSoc = false, bool isTransformWholeVenue = false);

    /// <summary>
    /// Hides the planes. And adds an entry in the venue events table.
    /// And commits the transaction.
    /// </summary>
    /// <param name="planeIds">plane Ids.</param>
    /// <param name="value">value to be updated.</param>
    void HidePlanesTransaction(IEnumerable<string> planeIds, bool value);

    /// <summary>
    /// Gets the plane type.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns>Plane Type.</returns>
    string GetPlaneType(int type);

    /// <summary>
    /// Gets the vertex details.
    /// </summary>
    /// <param name="vertexId">The corner id.</param>
    /// <returns>Vertex Details.</returns>
    ThreeJsVertex GetVertexDetails(string vertexId);

    /// <summary>
    /// Gets the vertices from the planeId.
    /// </summary>
    /// <param name="planeId">The plane id.</param>
    /// <returns>List of vertexId.</returns>
    List<string> GetVertices(string planeId);

    /// <summary>
    /// Gets the plane details.
    /// </summary>
    /// <param name="planeId">The plane id.</param>
    /// <returns>The plane details.</returns>
    ThreeJsPlaneData GetPlaneDetails(string planeId);

    /// <summary>
    /// Give the update data in GCF format from DB.
    /// </summary>
    /// <param name="planeIds">Plane Ids.</param>
    /// <param name="ordering">True for Points.position/surface.points arry ordering.</param>
    /// <returns>ThreeJsUpdate.</returns>
    ThreeJs GetThreeJsDataFromDB(IEnumerable<string> planeIds, bool ordering = false);

    /// <summary>
    /// Give the update data in GCF format from DB.
    /// </summary>
    /// <param name="transformGeometryDto">transform geometry dto.</param>
    /// <param name="transform">Translate and rotate values.</param>
    /// <returns>_ThreeJsUpdate.</returns>
    ThreeJs GetThreeJsForTransform(TransformGeometryDto transformGeometryDto, Transform transform);

    /// <summary>
    /// Updates the asset properties.
    /// </summary>
    /// <param name="assetId">The assetId.</param>
    /// <param name="propertyId">The propertyId.</param>
    /// <param name="propertyValue">The propertyValue.</param>
    void UpdateBasicProperties(string assetId, string propertyId, string propertyValue);

    /// <summary>
    /// The update bulk plane property transaction.
    /// </summary>
    /// <param name="assetIds">The asset ids.</param>
    /// <param name="propertyId">The property id.</param>
    /// <param name="propertyValue">The property value.</param>
    void UpdateBulkPlanePropertyTransaction(List<string> assetIds, string propertyId, string propertyValue);

    /// <summary>
    /// Delete planes.
    /// </summary>
    /// <param name="planeIds">The plane ids.</param>
    /// <returns>Planes.</returns>
    ThreeJs DeletePlanes(List<string> planeIds);

    /// <summary>
    /// Delete planes.
    /// </summary>
    /// <param name="planeIds">The plane ids.</param>
    /// <returns>Planes.</returns>
    ThreeJs DeletePlanesTransaction(List<string> planeIds);

    /// <summary>
    /// Updates the plane type transaction.
    /// </summary>
    /// <param name="planesOfEdge">Planes which were changed.</param>
    /// <param name="planeType">Plane Type.</param>
    void UpdatePlaneType(List<string> planesOfEdge, int planeType);

    /// <summary>
    /// The flip plane vertices.
    /// </summary>
    /// <param name="planeIds">The plane ids.</param>
    void ReversePlanesTransaction(List<string> planeIds);

    /// <summary>
    /// To check whether given all the planes belongs to the given group in the given input data.
    /// </summary>
    /// <param name="planeIdsAndGroupIds">planes and groups to check.</param>
    /// <param name="groupId">group id.</param>
    /// <returns>true or false</returns>
    bool AreAllPlanesFromSameGroup(List<string> planeIdsAndGroupIds, string groupId);

    /// <summary>
    /// Gets the edge type info for the given plane ids. Also returns the plane data in the given out parameter.
    /// </summary>
    /// <param name="planeIds">set of plane ids.</param>
    /// <param name="listeningHeight">listening height of the venue.</param>
    /// <param name="planesData">plane detail data.</param>
    /// <returns>edge type.</returns>
    string GetPlaneTypeInfo(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData);

    /// <summary>
    /// Gets the edge type info for the given plane ids by not including planes with type roof, roomWallInlet, roomWallOutlet.
    /// It also returns the plane data in the given out parameter.
    /// </summary>
    /// <param name="planeIds">set of plane ids.</param>
    /// <param name="listeningHeight"> listening height of the venue. </param>
    /// <param name="planesData">plane detail data.</param>
    /// <returns>plane's type.</returns>
    string GetPlaneTypeInfoForSoc(List<string> planeIds, ref string listeningHeight, out List<ThreeJsPlaneData> planesData);

    /// <summary>
    /// Deletes a corner
    /// </summary>
    /// <param name="threeJs">threejs data.</param>
    /// <param name="deleteCornerRequestModel">header data.</param>
    void DeleteCornerTransaction(ThreeJs threeJs, DeleteCornerRequestModel deleteCornerRequestModel);

    /// <summary>
    /// Gets the last index of the plane.
    /// </summary>
    /// <returns>plane index.</returns>
    int GetLastPlaneIndex();

    /// <summary>
    /// Gets the last index of the vertex.
    /// </summary>
    /// <returns>vertex index.</returns>
    int GetLastVertexIndex();

    /// <summary>
    /// Gets the venue drawing details.
    /// </summary>
    /// <param name="venueDrawingId">venue drawing id.</param>
    /// <returns>venue drawing data.</returns>
    VenueDrawingDTO GetVenueDrawingDetails(string venueDrawingId);

    /// <summary>
    /// Saves venue drawing.
    /// </summary>
    /// <param name="venueDrawingDTO">venue drawing dto.</param>
    void SaveVenueDrawingTransaction(VenueDrawingDTO venueDrawingDTO);

    /// <summary>
    /// Allows to edit the plane type for the multi selection.
    /// </summary>
    /// <param name="planes">planes list data.</param>
    /// <returns>true/false.</returns>
    bool AllowEditPlaneTypeForMultiSelection(List<ThreeJsPlaneData> planes);

    /// <summary>
    /// Gets whether the selection is in temp state.
    /// </summary>
    /// <param name="planes">list of plane's data.</param>
    /// <returns>true/false.</returns>
    bool IsIntermediateState(List<ThreeJsPlaneData> planes);

    /// <summary>
    /// Gets whether the given plane and image selection is in temp state with IsSolid property.
    /// </summary>
    /// <param name="planes">list of plane's data.</param>
    /// <returns>true/false.</returns>
    bool IsIntermediateStateForIsSolid(List<ThreeJsPlaneData> planes);

    /// <summary>
    /// Gets whether the selection has any degenerated planes.
    /// </summary>
    /// <param name="planes">list of plane's data.</param>
    /// <returns>true/false.</returns>
    bool IsDegenerateSelected(List<ThreeJsPlaneData> planes);

    /// <summary>
    /// Adds the id into degenerated plane ids.
    /// </summary>
    /// <param name="id"> id to be added. </param>
    void AddObjectId(string id);

    /// <summary>
    /// Updates the planes data into db.
    /// </summary>
    /// <param name="planeData">plane data.</param>
    void UpdatePlanesTransaction(IEnumerable<ThreeJsPlaneData> planeData);

    /// <summary>
    /// Gets whether the given planes has images.
    /// </summary>
    /// <param name="planesData">given planes. </param>
    /// <returns>returns the image availability status.</returns>
    bool IsImageAvailable(List<ThreeJsPlaneData> planesData);

    /// <summary>
    /// Gets all the available tags and sub tags.
    /// </summary>
    /// <returns>all available tags and sub tags.</returns>
    Dictionary<string, string> GetAvailableTags();

    /// <summary>
    /// Gets the planes list in all the given tags.
    /// </summary>
    /// <param name="tagIds">tag ids list.</param>
    /// <returns>plane ids list.</returns>
    List<string> GetPlanesInTags(List<string> tagIds);

    /// <summary>
    /// Gets the special geometry ids list in the given tags.
    /// </summary>
    /// <param name="tagIds">tag ids list.</param>
    /// <returns>special geometry ids list.</returns>
    List<string> GetSpecialGeometryIdsByTagIds(List<string> tagIds);

    /// <summary>
    /// Updates the isvisible property.
    /// </summary>
    /// <param name="planeIds">plane ids to be updated.</param>
    /// <param name="value">property value.</param>
    void HidePlanes(IEnumerable<string> planeIds, bool value);

    /// <summary>
    /// Handles to update the properties in threejs points and surface props.
    /// </summary>
    /// <param name="planeIds">list of plane ids.</param>
    /// <param name="threeJs">three JS data.</param>
    void HandleDegeneratePlanes(List<string> planeIds, ThreeJs threeJs);

    /// <summary>
    /// Gets the list of planes ids which were identified with degenerate and roof internal edge.
    /// </summary>
    /// <returns>plane ids.</returns>
    List<string> GetDegeneratedPlaneIds();

    /// <summary>
    /// Clears the multi-selected ids.
    /// </summary>
    void ClearDegeratedPlaneIds();

    /// <summary>
    /// Adds the planeIds to the degenerated ids if the length is 0.
    /// </summary>
    /// <param name="planeIds">plane Ids to do logical plane selection update.</param>
    void AddDegeneratedPlaneIds(IEnumerable<string> planeIds);

    /// <summary>
    /// Analyzes the geometry and updates the selection planes to the degenerate planes if there are any or updates the status
    /// message according to the given scenario.
    /// </summary>
    /// <param name="planeIds">plane ids.</param>
    /// <param name="statusMessageToFe">status message to be sent to FE.</param>
    /// <param name="eventName">event name.</param>
    /// <param name="threeJs">threejs data.</param>
    void HandleDegenerateResponse(List<string> planeIds, ref string statusMessageToFe, string eventName, ThreeJs threeJs);

    /// <summary>
    /// Resets the plane selection by clearing multi-selected ids. Also make planes as non-degenerate planes.
    /// </summary>
    /// <param name="threeJs">threejs data.</param>
    void ResetDegeneratePlanes(ThreeJs threeJs);

    /// <summary>
    /// Updates the error message. Clears the previous data of ids. Adds the data to new ids.
    /// </summary>
    /// <param name="planeIds">plane ids.</param>
    /// <param name="errorMessage">error message.</param>
    void UpdateDegenaratedPlaneIdsAndErrorTray(List<string> planeIds, string errorMessage);

    /// <summary>
    /// Gets whether the passed planes has images or not.
    /// </summary>
    /// <param name="planes">list of plane's data.</param>
    /// <returns>true/false.</returns>
    bool HasImage(List<ThreeJsPlaneData> planes);

    /// <summary>
    /// Gets all the child tags.
    /// </summary>
    /// <param name="tagId">tag id.</param>
    /// <param name="allChildTagIds">all child tag ids.</param>
    void GetChildTagIdsRecursively(string tagId, ref List<string> allChildTagIds);

    /// <summary>
    /// Gets the tags and its subtags.
    /// </summary>
    /// <returns>tags with its children.</returns>
    Dictionary<string, Tag> GetTags();

    /// <summary>
    /// Splits the given non coplanar planes into two triangle planes.
    /// </summary>
    /// <param name="degeratedPlaneIds">plane ids which are identified with non coplanar.</param>
    /// <param name="value">edit history data.</param>
    /// <param name="eventName">event name to be passed down.</param>
    /// <param name="hasOnlyLoops">False if we have loops and normal non-degenerated planes.</param>
    /// <returns>Newly created planes and their updated old selection part planes data.</returns>
    NonCoPlanerData SplitNonCoPlanerPlanesIntoTriangles(List<string> degeratedPlaneIds, ThreeJs value, string eventName, bool hasOnlyLoops);

    /// <summary>
    /// To Get the Number if Planes present in Memory.
    /// </summary>
    /// <returns> Number of Planes in Memory of VS.</returns>
    int GetPlanesCountInMemory();

    /// <summary>
    /// To change planes with surface type to Normal plane.
    /// </summary>
    /// <param name="planesAndImageIds">plane and image ids.</param>
    void ConvertSocPlanesToNormalPlanes(List<string> planesAndImageIds);
}
