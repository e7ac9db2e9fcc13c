using PredictionDTO.GCFThreeJS;
using PredictionDTO.Projects;
using PredictionDTO.Settings;
using PredictionDTO.Venue;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VenueSynthesisData
{
    /// <summary>
    /// Venue store holding geometry, the tree, copy counters and clipboard state. ThreeJsClipboard
    /// starts null and AudienceHeights, EnvironmentSettings and ProjectDetails have no initializer,
    /// so readers must handle null. The id lists are plain List instances and are not synchronized.
    /// </summary>
    public interface IVenueData
    {
        /// <summary>
        /// Geometry data for the venue
        /// </summary>
        public ThreeJs GeometryData { get; set; }

        /// <summary>
        /// Contains a collection of tree view items to building the nested object data for venue tree, to save and load , obj to send to app
        /// </summary>
        public ConcurrentDictionary<string, LinkedList<TreeViewItem>> TreeViewItemsRepository { get; set; }

        /// <summary>
        /// It is to keep track the in the multi-level structure of the venue tree items, to be a helper object to find the child object easily
        /// </summary>
        public ConcurrentDictionary<string, string> ParentDictionary { get; set; }

        /// <summary>
        /// List of degenrated plane into copy group
        /// </summary>
        public List<string> DegeneratedPlaneIds { get; set; }

        /// <summary>
        /// Plane copy count
        /// </summary>
        public int PlaneCopyCount { get; set; }

        /// <summary>
        /// Total number of copied group
        /// </summary>
        public int GroupCopyCount { get; set; }

        /// <summary>
        /// Holds the plane ids
        /// </summary>
        public List<string> PlaneIds { get; set; }

        /// <summary>
        /// copy of copied geometry
        /// </summary>
        public ThreeJs ThreeJsClipboard { get; set; }

        /// <summary>
        /// Contains the List of block ids
        /// </summary>
        public List<string> BlockIds { get; set; }

        /// <summary>
        /// Checks whether the venue is cut or not
        /// </summary>
        public bool IsCut { get; set; }

        /// <summary>
        /// Model class that holds Audience height settings
        /// </summary>
        public AudienceHeightsDTO AudienceHeights { get; set; }
        /// <summary>
        /// Model class that holds environment settings
        /// </summary>
        public EnvironmentSettingsDTO EnvironmentSettings { get; set; }

        /// <summary>
        /// Project Details with version history
        /// </summary>
        public ProjectDetailsDto ProjectDetails { get; set; }

        /// <summary>
        /// Count for clipboard speciality
        /// </summary>
        public int SpecialGeometryCount { get; set; }
    }
}
