using PredictionDTO.GCFThreeJS;
using System.Collections.Concurrent;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// ICommonSOAndPlanesService
    /// </summary>
    public interface ICommonSOAndPlanesService
    {
        /// <summary>
        /// Create new room and custom planes, descriptors using clone
        /// </summary>
        /// <param name="threeJs"></param>
        /// <param name="oldRealvsNewTempObjectIds"></param>
        ThreeJs CreatePastedPlanesAndSO(ThreeJs threeJs, out ConcurrentDictionary<string, string> oldRealvsNewTempObjectIds);
        /// <summary>
        /// Sets the cut operation flag
        /// </summary>
        void SetIsCutOperationFlag();
        /// <summary>
        /// Clear
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets the group name
        /// </summary>
        /// <param name="soId"></param>
        /// <param name="oldKey"></param>
        /// <param name="soPrefix"></param>
        /// <param name="isAClipBoardOperartion"></param>
        /// <returns></returns>
        string GetgroupName(string soId, string oldKey, string soPrefix, bool isAClipBoardOperartion);
    }
}
