using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.Projects;
using PredictionDTO.Settings;
using Utilities;

namespace Infrastructure
{
    /// <summary>
    /// User preferences persisted as JSON, with defaults applied when a setting is absent.
    /// </summary>
    public class PredictionData : Interfaces.IPredictionData
    {
        /// <summary>
        /// Keys of PropertiesSingleSection. Changing them orphans values that were already saved.
        /// </summary>
        private const string VenueSingleSectionEnabled = "venueSingleSectionEnabled";
        private const string AcousticSingleSectionEnabled = "acousticSingleSectionEnabled";
        private const string MechanicsSingleSectionEnabled = "mechanicsSingleSectionEnabled";

        /// <summary>
        /// Enable or disable the On/Off for show Z-Bottom
        /// for arrays stored
        /// in userdatafile
        /// </summary>
        public bool ShowZBottomForArrays { get; set; }

        /// <summary>
        /// The measuring unit type included in this class
        /// for measuring unit imperial or metric
        /// </summary>
        public MeasuringUnitType SelectedUnit { get; set; } = MeasuringUnitType.METRIC;

        /// <summary>
        /// Whether the project name appears in the window title.
        /// </summary>
        public bool ShowProjectNameInTitle { get; set; }

        /// <summary>
        /// Whether startup skips the dashboard.
        /// </summary>
        public bool BypassDashboardOnStartup { get; set; }

        /// <summary>
        /// The units list for measuring
        /// </summary>
        [JsonIgnore]
        public List<Units> Units { get; set; } = new List<Units>()
        {
            new Units{Id=1, Value = "m / kg / C&deg;",IsDefault = true,IsSelected = true},
            new Units{Id=2, Value = "ft / lb / F&deg;",IsDefault = false, IsSelected = false}
        };

        /// <summary>
        ///The mapping options settings 
        ///contains Shadowing,Complex Summing
        ///and the resolution for mapping
        /// </summary>
        public MappingOptions MappingOptions { get; set; } = new MappingOptions()
        {
            Shadowing = true,
            ComplexSumming = true,
            GridResolution = 0.7
        };

        /// <summary>
        /// The recent projects list 
        /// used for dashboard
        /// gets the top 6 recent opened projects
        /// </summary>
        public List<Project> Projects { get; set; } = new List<Project>();

        /// <summary>
        /// Defines project sorting in Dashboard, default is "accessedDate". Relevant values are A-Z, date modified, date accessed.
        /// </summary>
        public string ProjectsSortBy { get; set; } = "accessedDate";

        /// <summary>
        /// Defines the direction of the Recent Projects list ordered alphabetically in dashboard.
        /// Descending = "desc", Ascending	= "asc".
        /// </summary>
        public string ProjectsOrderBy { get; set; } = "desc";

        /// <summary>
        /// property to store whether to show tour or not.
        /// </summary>
        public bool ShowTour { get; set; } = true;

        /// <summary>
        /// property to store tour file version.
        /// </summary>
        public Version TourFileVersion { get; set; } = new Version(VersionInformation.Version1);

        /// <summary>
        /// show/hide single section for the heads-up panel.
        /// </summary>
        public Dictionary<string, bool> PropertiesSingleSection { get; set; } = new Dictionary<string, bool>
        {
            { VenueSingleSectionEnabled, false },
            { AcousticSingleSectionEnabled, true },
            { MechanicsSingleSectionEnabled, false }
        };

        /// <summary>
        /// enable or disable invert plane 
        /// spec_changes 3.4
        /// </summary>
        public bool PlaneOrientation { get; set; } = true;

        /// <summary>
        /// Interface theme. It defaults to dark.
        /// </summary>
        public Theme DisplayTheme { get; set; } = Theme.Dark;

        /// <summary>
        /// Serialized as lowercase "version". It defaults to the same base version as the tour
        /// file.
        /// </summary>
        [JsonProperty("version")]
        public Version Version { get; set; } = new Version(VersionInformation.Version1);

        /// <summary>
        /// The 3D space view options
        /// contains show/hide axis,grid line,Plane Edges
        /// transparency mode,show/hide audience planes
        /// tape measurements.
        /// </summary>
        public ThreeDSpaceViewOptions ThreeDSpaceViewOptions { get; set; } = new ThreeDSpaceViewOptions
        {
            ShowVenueAxis = true,
            ShowGridLine = true,
            UseTagColorsForPlanes = false,
            ShowPlaneEdges = true,
            TransparencyMode = false,
            ShowAudiencePlanes = false,
            ShowSplFlags = true,
            ShowTapeMeasurements = true
        };
    }
}
