using PredictionDTO.GCFThreeJS;
using PredictionDTO.Venue;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Builds and sends engine requests for venue planes and geometry.
    /// </summary>
    public interface IPlanesHandler
    {
        /// <summary>
        /// Raise getmaterialsrequest.
        /// </summary>
        /// <returns></returns>
        string GetMaterialsRequest();

        /// <summary>
        /// Raise updateplanesrequest to and handle revalidate response
        /// </summary>
        /// <param name="threeJs"></param>
        /// <param name="actionName"></param>
        /// <param name="isRevalidate"></param>
        void PlanesRequestWithoutRequestQueue(ThreeJs threeJs, string actionName, string requestId, string eventName, bool isRevalidate = false);

        /// <summary>
        /// Raise geometry request.
        /// </summary>
        /// <param name="threeJs"></param>
        /// <param name="actionName"></param>
        /// <param name="eventName"></param>
        void GeometryRequest(ThreeJs threeJs, string actionName, string eventName = "prediction.geometry.updateplanes", 
            string actionModel = "", bool isTransformWholeVenue = false);

        /// <summary>
        /// gets and sets the  transform geometry request for drag and drop and rotate of venue
        /// (Move and Scale of Venue)
        /// </summary>
        void TransformGeometryRequest(ThreeJs threeJs, string actionName);

        /// <summary>
        /// Raise transform geometry request for microphones.
        /// </summary>
        /// <param name="actionName"></param>
        void TransformGeometryRequestNew(TransformGeometryDto transformGeometryDto, Transform transform, string actionName);

        /// <summary>
        /// Raise hide geometry request.
        /// </summary>
        /// <param name="body"></param>
        /// <param name="actionName"></param>
        void HideGeometryRequest(string body, string actionName);

        /// <summary>
        /// Raise updateplanestyperequest.
        /// </summary>
        /// <param name="body"></param>
        /// <param name="actionName"></param>
        void UpdatePlaneTypeRequest(string body, string actionName);

        /// <summary>
        /// Raise addcornerrequest.
        /// </summary>
        /// <param name="planeId"></param>
        void AddCornerRequest(string planeId);

        /// <summary>
        /// Raise deletecornerrequest.
        /// </summary>
        /// <param name="body"></param>
        void DeleteCornerRequest(string body);

        /// <summary>
        /// Save the venue while actiontype is save or exit with unsaved changes.
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        string SaveVenueDrawingRequest(string content);


        /// <summary>
        /// Raise when open project from dashboard process.
        /// </summary>
        /// <param name="threeJs"></param>
        void HandleOpenProject(ThreeJs threeJs, Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItemsRepository, string requstId);

        /// <summary>
        /// Raise when send pen request
        /// </summary>
        /// <param name="threeJs"></param>
        void PenRequest(ThreeJs threeJs, string action);

        /// <summary>
        /// Raise when autofix warpedplanes
        /// </summary>
        void AutoFixWarpedPlanesRequest(string body, string actionName);

        /// <summary>
        /// Raise delete geometry request.
        /// </summary>
        void DeleteGeometryRequest(string body, string actionName);

        /// <summary>
        /// Raise reverse planes request.
        /// </summary>
        void ReversePlanesRequest(string body, string actionName);
    }
}
