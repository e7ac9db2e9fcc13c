using PredictionDTO.GCFThreeJS;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Infrastructure
{
   
    /// <summary>
    /// Result of a geometry import. It carries two geometry variants, one with unique plane corners
    /// and one with duplicate plane corners, plus an engine status and an optional timer.
    /// </summary>
    public class ImportEventArgs : EventArgs
    {
        /// <summary>
        /// gets or sets threeJS with unique corners in geometry planes
        /// </summary>
        public ThreeJs ThreeJsWithUniqueCornersInPlanes { get; set; }

        /// <summary>
        /// gets or sets threeJS with duplicate corners in geometry planes
        /// </summary>
        public ThreeJs ThreeJsWithDuplicateCornersInPlanes { get; set; }

        /// <summary>
        /// gets or sets whether all planes has unique corners in geometry planes
        /// </summary>
        public bool IsAllPlanesHasUniqueCorners { get; set; }

        /// <summary>
        /// gets or sets the request id
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// gets or sets the gcf threejs plane id dictionary
        /// </summary>
        public Dictionary<string, string> GcfThreeJsPlaneIds { get; set; }

        /// <summary>
        /// gets or sets the Ace status
        /// </summary>
        public AceStatus AceStatus { get; set; }

        /// <summary>
        /// gets or sets the Ace status message
        /// </summary>
        public string AceStatusMessage { get; set; }

        /// <summary>
        /// get or set import operation from
        /// </summary>
        public string ImportOperationFrom { get; set; }

        /// <summary>
        /// set or get to make a note of time while load from finder csv file
        /// </summary>
        public Stopwatch Timer { get; set; }
    }
}
