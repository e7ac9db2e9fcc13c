using PredictionDTO.Projects;
using PredictionDTO.Settings;
using System;
using System.Collections.Generic;
using Utilities;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Interface for data transfer between the MEs.
    /// </summary>
    public interface IPredictionData
    {
        /// <summary>
        /// Gets or sets the available measuring units.
        /// </summary>
        List<Units> Units { get; set; }

        /// <summary>
        /// Gets or sets the mapping options for projects and files.
        /// </summary>
        MappingOptions MappingOptions { get; set; }

        /// <summary>
        /// Gets or sets the recent projects.
        /// </summary>
        List<Project> Projects { get; set; }

        /// <summary>
        /// Gets or sets the current method by which projects should be sorted.
        /// </summary>
        string ProjectsSortBy { get; set; }

        /// <summary>
        /// Gets or sets the current method by which projects should be ordered.
        /// </summary>
        string ProjectsOrderBy { get; set; }

        /// <summary>
        /// Gets or sets the selected unit to present in.
        /// </summary>
        MeasuringUnitType SelectedUnit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tour should be shown.
        /// </summary>
        bool ShowTour { get; set; }

        /// <summary>
        /// Gets or sets the tour file version.
        /// </summary>
        Version TourFileVersion { get; set; }

        /// <summary>
        /// Gets or sets the PropertiesSingleSection.
        /// </summary>
        Dictionary<string, bool> PropertiesSingleSection { get; set; }

        /// <summary>
        /// Gets or sets the Current Application Version.
        /// </summary>
        Version Version { get; set; }

        /// <summary>
        /// Gets or sets a value pop-up when plane orientation is incorrect.
        /// </summary>
        public bool PlaneOrientation { get; set; }
        /// <summary>
        /// Display theme, the one property here without its own summary.
        /// </summary>
        public Theme DisplayTheme { get; set; }

        /// <summary>
        /// Gets or sets the visibility of Z bottom for arrays.
        /// </summary>
        public bool ShowZBottomForArrays { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the project name in the title.
        /// </summary>
        public bool ShowProjectNameInTitle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to bypass the dashboard on startup.
        /// </summary>
        public bool BypassDashboardOnStartup { get; set; }

        /// <summary>
        /// Gets or sets the 3D space view options.
        /// </summary>
        ThreeDSpaceViewOptions ThreeDSpaceViewOptions { get; set; }
    }
}
