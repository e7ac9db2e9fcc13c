/*
 * Declares application settings as getter and setter pairs. They cover units, mapping options,
 * product tour, per-tab sections, plane orientation, display theme, array Z-bottom display,
 * project name in the title and dashboard bypass.
 */
using PredictionDTO.Settings;
using System;
using System.Collections.Generic;
using Utilities;

namespace VenueSynthesisDataAccess.Interfaces.AppData
{
    public interface IAppSettingsDataAccess
    {
        UnitsDTO GetUnitSettings();

        void ResetUnitSettings();

        /// <summary>
        /// The unit is set as an int but read back as UnitsDTO or a name.
        /// </summary>
        void SetUnitSettings(int unit);

        string GetSelectedUnitName();

        bool UnitConversionRequired();

        Infrastructure.MeasuringUnitType GetMeasuringUnitType();

        MappingOptions GetMappingOptions();

        void SetMappingOptions(MappingOptions shadowing);

        bool GetProductTourSettings();

        void SetProductTourSettings(bool showTour);

        /// <summary>
        /// Tour file version is read and written as a System.Version.
        /// </summary>
        Version GetTourFileVersion();

        void SetTourFileVersion(Version tourFileVersion);

        /// <summary>
        /// Stored one tab at a time, but returned as a string-to-bool dictionary.
        /// </summary>
        void SetPropertySingleSection(string activeTab, bool isSolo);

        Dictionary<string, bool> GetPropertySingleSection();

        bool GetPlaneOrientationSettings();

        void SetPlaneOrientationSettings(bool planeOrientation);

        Theme GetDisplayTheme();

        void SetDisplayTheme(Theme displayTheme);

        bool GetShowZBottomForArrays();

        void SetShowZBottomForArrays(bool showZBottom);

        bool GetShowProjectNameInTitle();

        void SetShowProjectNameInTitle(bool show);

        bool GetBypassDashboardOnStartup();

        void SetBypassDashboardOnStartup(bool bypassDashboard);
    }
}
