using Infrastructure;
using PredictionDTO.GCFThreeJS;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    public interface IVenueUtilityService
    {
        void UpdateTempIdsInThreeJs(ThreeJs threeJS);

        /// <summary>
        /// Takes the last plane ID as an int but returns the next ID as a string.
        /// </summary>
        string GetNextPlaneIdForTriangle(ThreeJs threeJs, string eventName, int planeCount, int lastPlaneId);

        /// <summary>
        /// Returns a set of strings. When the caller omits planeOriginFlow, it is an empty string.
        /// </summary>
        HashSet<string> UpdateWithACEOutputAndRemoveInvalidPlanes(ACEDataStructure aceDataStructure, ThreeJs threeJs, string planeOriginFlow = "");
    }
}
