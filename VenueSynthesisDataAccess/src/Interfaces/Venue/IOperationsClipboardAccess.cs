/*
 * Declares a clipboard holding plane and line ids, a ThreeJs payload and a cut flag. It also holds
 * counters that supply name suffixes for pasted planes and groups.
 */
using PredictionDTO.GCFThreeJS;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Venue
{
    public interface IOperationsClipboardAccess
    {
        List<string> GetPlaneIds();

        ThreeJs GetThreeJs();

        /// <summary>
        /// Ids, payload and cut flag are set together in one call, and no getter for line ids is
        /// declared.
        /// </summary>
        void SetClipboard(List<string> planeIds, List<string> lineIds, ThreeJs threeJs, bool isCut);

        string GetPastedPlaneNameSuffix();

        /// <summary>
        /// The suffix getter and counter update are separate calls, one pair for planes and one for
        /// groups.
        /// </summary>
        void UpdatePlaneNameCounter();

        string GetPastedGroupNameSuffix();

        void UpdateGroupNameCounter();

        void Clear();

        bool GetCutState();

    }
}
