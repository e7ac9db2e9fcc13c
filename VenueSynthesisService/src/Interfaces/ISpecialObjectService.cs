using Infrastructure;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SpecialObject;
using PredictionDTO.Tags;
using PredictionDTO.Venue;
using System.Collections.Concurrent;
using Utilities;
using static Utilities.VenueEnums;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for Special object service
    /// </summary>
    public interface ISpecialObjectService
    {
        /// <summary>
        /// Request for CreateSpecial object
        /// </summary>
        /// <param name="venueData">venue data</param>
        void CreateSpecialObjectTransaction(ThreeJs venueData, bool isAClipBoardOperartion, List<string> objectIds = null, ConcurrentDictionary<string, string> oldvsNewTempObjectIds = null);


        /// <summary>
        /// Request for CreateSpecial object with the same id as tool 3.x [For import scenario]
        /// </summary>
        /// <param name="venueData">venue data</param>
        void CreateSOWithSameId(ThreeJs venueData);

        /// <summary>
        /// Request to update the balcony special object
        /// </summary>
        /// <param name="venueData">venue data</param>
        /// <returns></returns>
        StatusCheck.Status UpdateSpecialObjectAndPlanesTransaction(ThreeJs venueData, string requestId, out List<string> planeIdsDeleted);

        /// <summary>
        /// get the planes and images that are present inside the special object
        /// </summary>
        /// <param name="soIds"></param>
        /// <returns></returns>
        List<string> GetPlanesAndImagesInsideObjects(List<string> soIds);

        /// <summary>
        /// Delete normal special objects
        /// </summary>
        /// <param name="soIds"></param>
        /// <param name="planeIds"></param>
        /// <returns></returns>
        ThreeJs DeleteSOTransaction(List<string> soIds, out List<string> planeIds);
        /// <summary>
        /// The extra flag decides whether object ids are also removed during deletion.
        /// </summary>
        ThreeJs DeleteSOTransaction(List<string> soIds, out List<string> planeIds, bool removeObjectIds);

        /// <summary>
        /// Get polar coordinates
        /// </summary>
        /// <param name="splObjId"></param>
        /// <returns>This method takes splObjId as an argument and returns polar coordinate </returns>
        Dictionary<string, SpecialObject2DData> GetSpecialObject2DData(string splObjId);

        /// <summary>
        /// Get Last Saved data from DB
        /// </summary>
        /// <param name="venueData"></param>
        /// <returns></returns>
        ThreeJs GetLastSavedVenueDataFromDB(ThreeJs venueData);

        /// <summary>
        /// Gives the Three.js data for one special object by its id.
        /// </summary>
        ThreeJs GetThreeJsDataBySOC(string socId);

        /// <summary>
        /// Get last saved data from DB of Balcony Type special object Id
        /// </summary>
        /// <param name="balconyId"></param>
        /// <param name="threeJs"></param>
        void GetBalconySO(string balconyId, ThreeJs threeJs);
        /// <summary>
        /// Get last saved data from DB of Normal Type special object Id
        /// </summary>
        /// <param name="normalId"></param>
        /// <param name="threeJs"></param>
        void GetNormalSO(string normalId, ThreeJs threeJs);
        /// <summary>
        /// Get last saved data from DB of Revolution Type special object Id
        /// </summary>
        /// <param name="revolutionId"></param>
        /// <param name="threeJs"></param>
        void GetRevolutionSO(string revolutionId, ThreeJs threeJs);

        /// <summary>
        /// Add point
        /// </summary>
        /// <param name="addPointRequestModel"></param>
        void AddPointTransaction(AddPointRequestModel addPointRequestModel);

        /// <summary>
        /// The unitConversionRequired flag decides whether values are converted to other units
        /// before they are returned.
        /// </summary>
        BalconySpecialObjectDTO GetBalconySOUsingId(string id, bool unitConversionRequired);
        NormalSpecialObjectDTO GetNormalSOUsingId(string id, bool unitConversionRequired);
        RevolutionSpecialObjectDTO GetRevolutionSOUsingRevolutionId(string revolutionId, bool unitConversionRequired);

        BalconySpecialObjectDTO GetBalconySO(string balconyId);
        NormalSpecialObjectDTO GetNormalSO(string normalId);

        RevolutionSpecialObjectDTO GetRevolutionSO(string revolutionId);

        void UpdatePlaneTypeTransaction(UpdatePlaneTypeRequestModel model);

        /// <summary>
        /// Changes the plane type of an edge plane that belongs to a special object, without a
        /// transaction.
        /// </summary>
        void UpdatePlaneTypeOfSOEdge(string planeId, string value);

        /// <summary>
        /// Apply a delta value on special objects inner or outer init geometry
        /// </summary>
        /// <param name="soThreeJs"></param>
        /// <param name="deltaValue"></param>
        void MoveByDeltaSOInitXYZ(ThreeJs soThreeJs, int deltaValue);

        /// <summary>
        /// construct action for user action log based on operation and venue data
        /// </summary>
        /// <param name="venueData"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        string GetActionNameForSpecialObject(ThreeJs venueData, string operation);

        /// <summary>
        /// Builds the text for the user action log when a property changes.
        /// </summary>
        string GetUserActionOnPropertyChange(string soName, string propertyValue);

        void SetSocMode(SocMode mode);
        SocMode GetSocMode();
        /// <summary>
        /// Puts the special object mode back to its default.
        /// </summary>
        void ResetSocMode();

        /// <summary>
        /// rename the service to publish proper event for undo redo handling
        /// </summary>
        /// <param name="model"></param>
        void RenameSoc(RenameRequestModel model);
        string GetSocName(string socId);
        void RenameSocTransaction(RenameSocRequest model);

        /// <summary>
        /// Copies the points of the given objects to the clipboard and returns them.
        /// </summary>
        ThreeJs CopyPointsTransaction(IEnumerable<string> socIds);
        /// <summary>
        /// Like the operations clipboard, the out map links old ids to new ones for remapping.
        /// </summary>
        ThreeJs GetDataFromClipboard(out ConcurrentDictionary<string, string> oldvsNewObjectIds);
        void ClearClipboard();

        PasteStateDTO GetPasteStateDisabled();
        PasteStateDTO GetPastePointsStateDisabled();
        List<string> ShowHideSocTransaction(LockHidePlaneRequestModel lockHideModel);
        TagsAndObjectsHideShowResponse UpdateHideStateOfTagsAndObjectsTransaction(TagsObjectsHideStateEventArgs tagsObjectsHideStateEventArgs);
        List<string> GetAllPlaneIds();

        /// <summary>
        /// The axis string picks the direction in which parent objects are updated.
        /// </summary>
        List<UpdateParentSpecialObject> UpdateParentSo(ThreeJs threeJs, string axis);

        /// <summary>
        /// When deleteSoc is true the source objects are deleted after conversion; returns the ids
        /// of the new planes.
        /// </summary>
        List<string> ConvertSocToPlanes(List<string> socIds, bool deleteSoc);
    }
}
