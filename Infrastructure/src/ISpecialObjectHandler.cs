using PredictionDTO.GCFThreeJS;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Requests for special objects: create, update, paste, modes, and deletion.
    /// </summary>
    public interface ISpecialObjectHandler
    {
        /// <summary>
        /// raise when special object param request is generated or server requested for params
        /// </summary>
        void CreateSpecialObjectRequest(string content);

        /// <summary>
        /// raise when special object update request generated 
        /// </summary>
        void UpdateSpecialObjectRequest(string soContent, string userAction, string eventName, string requestId);

        /// <summary>
        /// raise when special object update request generated 
        /// </summary>
        void UpdateSpecialObjectRequest(ThreeJs soContent, string userAction, string eventName, string requestId);

        /// <summary>
        /// raise when special object add to point request generated 
        /// </summary>
        void AddPointRequest(string body, string actionName);

        /// <summary>
        /// raise when special object create object symmetry request generated 
        /// </summary>
        void CreateSoSymmetryRequest(string body, string axis, string action);

        /// <summary>
        /// Raised when SO copy paste request is generated
        /// </summary>
        void PasteRequest(
            ThreeJs threeJs,
            string actionName,
            string eventName,
            string requestId,
            List<string> objectIds = null,
            ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds = null
        );

        /// <summary>
        /// Raised when SO machine mode is changed
        /// </summary>
        void SetSocMode(int mode);

        /// <summary>
        /// Raised when SO machine mode is reset
        /// </summary>
        void ResetSocMode();

        /// <summary>
        /// Raised when SO name is changed
        /// </summary>
        void RenameSocRequest(string body);

        /// <summary>
        /// Raised when SO is duplicated
        /// </summary>
        void DuplicateSocRequest(string body);

        /// <summary>
        /// Raised when one or more SO is deleted.
        /// </summary>
        void DeleteSpecialObjectRequest(string content);

        /// <summary>
        /// Raised when special object hide/show operation is performed.
        /// </summary>
        void HideShowSocRequest(string body);

        /// <summary>
        /// Raised when one or more SO is converted to Planes.
        /// </summary>
        void ConvertToPlanesRequest(string body);
    }
}
