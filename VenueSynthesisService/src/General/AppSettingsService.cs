/*
 * Serves application settings by passing almost every request straight to the injected settings
 * data-access object. A few methods add logic. Unit resets and updates catch and log any exception
 * instead of throwing. Mapping options are converted into a display form that describes complex
 * summing in words. The tour points file path is returned only when the tour should be shown.
 * Callers set two flags, IsFileOpenMode and IsAppReloading, and either one suppresses the tour, so
 * they must be set before GetTourPointsFile is called to take effect.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Utilities;
using Infrastructure;
using System.Reflection;
using PredictionDTO.Settings;
using VenueSynthesisService.Interfaces;
using VenueSynthesisDataAccess.Interfaces.AppData;

namespace VenueSynthesisService.General
{
    public class AppSettingsService : IAppSettingsService
    {
        /// <summary>
        /// The single store behind every getter and setter here; it is supplied once by the
        /// constructor.
        /// </summary>
        private IAppSettingsDataAccess _appSettingsData;
        private const string _version = "Version";

        /// <summary>
        /// When true, GetTourPointsFile returns an empty path whatever the stored tour setting or
        /// file version.
        /// </summary>
        public bool IsFileOpenMode { get; set; }
        /// <summary>
        /// Suppresses the tour in the same way as IsFileOpenMode.
        /// </summary>
        public bool IsAppReloading { get; set; }

        public AppSettingsService(IAppSettingsDataAccess appSettingsData)
        {
            _appSettingsData = appSettingsData;
        }

        public UnitsDTO GetUnitSettings()
        {
            return _appSettingsData.GetUnitSettings();
        }

        /// <summary>
        /// Exceptions from the reset are logged with this method's name and not rethrown, so
        /// callers cannot tell whether the reset succeeded.
        /// </summary>
        public void ResetUnitSettings()
        {
            try
            {
                _appSettingsData.ResetUnitSettings();
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        public void SetUnitSettings(UnitsDTO model)
        {
            try
            {
                // A unit value of zero is treated as no choice and leaves the stored unit
                // untouched. A null model or appSettings throws, and the catch below logs that.
                if (model.appSettings.Unit !=0)
                {
                    _appSettingsData.SetUnitSettings(model.appSettings.Unit);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        public bool UnitConversionRequired()
        {
            return _appSettingsData.UnitConversionRequired();
        }

        public string GetSelectedUnit()
        {
            return _appSettingsData.GetSelectedUnitName();
        }

        public MeasuringUnitType GetMeasuringUnitType()
        {
            return _appSettingsData.GetMeasuringUnitType();
        }

        /// <summary>
        /// Maps stored options into the display DTO. A true ComplexSumming flag becomes the
        /// all-frequencies sentence, and false becomes the below-300 Hz sentence. Shadowing and
        /// grid resolution are copied unchanged.
        /// </summary>
        public MappingOptionsNew GetMappingOptions()
        {
            MappingOptions mappingOptions = _appSettingsData.GetMappingOptions();

            return new MappingOptionsNew
            {
                Shadowing = mappingOptions.Shadowing,
                ComplexSumming = mappingOptions.ComplexSumming ? "Use complex summation for all frequencies" : "Use complex summation for frequencies below 300 Hz",
                GridResolution = mappingOptions.GridResolution,
            };
        }

        public void SetMappingOptions(MappingOptions mappingOptions)
        {
            _appSettingsData.SetMappingOptions(mappingOptions);
        }

        public bool GetProductTourSettings()
        {
            return _appSettingsData.GetProductTourSettings();
        }
        public void SetProductTourSettings(bool showTour)
        {
            _appSettingsData.SetProductTourSettings(showTour);
        }

        /// <summary>
        /// Returns the full path of assets/tourpoints.json under the web app folder when the tour
        /// should run, otherwise an empty string. Any failure reading, parsing or comparing is
        /// logged and also yields an empty string.
        /// </summary>
        public string GetTourPointsFile()
        {
            string tourpointsFilePath = string.Empty;

            try
            {
                var jsonfilePath = Path.Combine(FilePathHelper.GetWebAppPath(), @"assets/tourpoints.json");
                var jsonString = File.ReadAllText(jsonfilePath);
                var jsonData = JObject.Parse(jsonString);

                Version jsonFileVersion = null;
                Version dbFileVersion = null;

                // Both versions stay null when the JSON has no Version property. A value that is
                // not a valid version string throws from the Version constructor and ends in the
                // catch.
                if (jsonData.TryGetValue(_version, out JToken version))
                {
                    jsonFileVersion = new Version(version.Value<string>());
                    dbFileVersion = _appSettingsData.GetTourFileVersion();
                }

                if (!IsFileOpenMode && !IsAppReloading)
                {
                    // Comparing Version values with > is false when either side is null, so
                    // without versions only the stored tour setting can show the tour. Example: a
                    // JSON version of 1.2 against a stored 1.1 shows the tour and stores 1.2.
                    if (_appSettingsData.GetProductTourSettings() || jsonFileVersion > dbFileVersion)
                    {
                        // Recording the file's version means the same file will not show the tour
                        // again on version alone; this stores null when the JSON had no version.
                        _appSettingsData.SetTourFileVersion(jsonFileVersion);
                        tourpointsFilePath = jsonfilePath;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the path stays empty.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }

            return tourpointsFilePath;
        }

        public void SetPropertySingleSection(string singleSectionKey, bool isSolo)
        {
            _appSettingsData.SetPropertySingleSection(singleSectionKey, isSolo);
        }

        public Dictionary<string, bool> GetPropertySingleSection()
        {
            return _appSettingsData.GetPropertySingleSection();
        }

        public bool GetPlaneOrientationSettings()
        {
            return _appSettingsData.GetPlaneOrientationSettings();
        }

        public void SetPlaneOrientationSettings(bool planeOrientation)
        {
            _appSettingsData.SetPlaneOrientationSettings(planeOrientation);
        }

        public void SetDisplayTheme(Theme displayTheme)
        {
            _appSettingsData.SetDisplayTheme(displayTheme);
        }

        public bool GetShowZBottomForArrays()
        {
            return _appSettingsData.GetShowZBottomForArrays();
        }

        public void SetShowZBottomForArrays(bool showZBottom)
        {
            _appSettingsData.SetShowZBottomForArrays(showZBottom);
        }

        public bool GetShowProjectNameInTitle()
        {
           return _appSettingsData.GetShowProjectNameInTitle();
        }

        public void SetShowProjectNameInTitle(bool show)
        {
            _appSettingsData.SetShowProjectNameInTitle(show);
        }

        public bool GetBypassDashboardOnStartup()
        {
            return _appSettingsData.GetBypassDashboardOnStartup();
        }

        public void SetBypassDashboardOnStartup(bool bypassDashboard)
        {
            _appSettingsData.SetBypassDashboardOnStartup(bypassDashboard);
        }
    }
}
