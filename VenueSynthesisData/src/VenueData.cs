using PredictionDTO.GCFThreeJS;
using PredictionDTO.Projects;
using PredictionDTO.Settings;
using PredictionDTO.Venue;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VenueSynthesisData
{
    /// <summary>
    /// class for venue related models for speaker, speaker array, venue
    /// </summary>
    public class VenueData : IVenueData
    {

        /// <summary>
        /// Geometry data for the venue
        /// </summary>
        public ThreeJs GeometryData { get; set; } = new ThreeJs();

        /// <summary>
        /// Contains a collection of tree view items to building the nested object data for venue tree, to save and load , obj to send to app
        /// </summary>
        public ConcurrentDictionary<string, LinkedList<TreeViewItem>> TreeViewItemsRepository { get; set; } = new ConcurrentDictionary<string, LinkedList<TreeViewItem>>();

        /// <summary>
        /// It is to keep track the in the multi-level structure of the venue tree items, to be a helper object to find the child object easily
        /// </summary>
        public ConcurrentDictionary<string, string> ParentDictionary { get; set; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// List of degenrated plane into copy group
        /// </summary>
        public List<string> DegeneratedPlaneIds { get; set; } = new List<string>();

        /// <summary>
        /// Plane copy count
        /// </summary>
        public int PlaneCopyCount { get; set; } = 0;
        /// <summary>
        /// Total number of copied group
        /// </summary>
        public int GroupCopyCount { get; set; } = 0;


        /// <summary>
        /// Holds the plane ids
        /// </summary>
        public List<string> PlaneIds { get; set; } = new List<string>();

        /// <summary>
        /// copy of copied geometry
        /// </summary>
        public ThreeJs ThreeJsClipboard { get; set; } = null;

        /// <summary>
        /// Contains the List of block ids
        /// </summary>
        public List<string> BlockIds { get; set; } = new List<string>();

        /// <summary>
        /// Checks whether the venue is cut or not
        /// </summary>
        public bool IsCut { get; set; } = false;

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
        public int SpecialGeometryCount { get; set; } = 0;
    }
}
