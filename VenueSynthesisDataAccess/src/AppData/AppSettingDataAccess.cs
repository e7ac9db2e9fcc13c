/*
 * Exposes application-wide settings stored on a shared prediction data object: measuring units,
 * mapping options, the product tour, plane orientation, theme and several display flags. Units are
 * the involved part. Each stored unit's Value string is split on '/' into distance, weight and
 * temperature labels. The selected unit is tracked both by IsSelected flags on the unit list and
 * by the SelectedUnit field. The unit marked IsDefault counts as the one needing no conversion.
 * Most other members pass values straight through.
 */
using System.Collections.Generic;
using System.Linq;
using PredictionDTO.Settings;
using Infrastructure;
using Infrastructure.Interfaces;
using VenueSynthesisDataAccess.Interfaces.AppData;
using Utilities;

namespace VenueSynthesisDataAccess.AppData
{
    public class AppSettingDataAccess : IAppSettingsDataAccess
    {
        private const string CELCIUS = "Celcius";
        private const string FAHRENHEIT = "Fahrenheit";
        /// <summary>
        /// Only this first character is tested, and StartsWith(char) is case-sensitive, so any
        /// temperature label not starting with an uppercase C counts as Fahrenheit.
        /// </summary>
        private const char CELCIUS_STARTCHAR = 'C';

        private readonly IPredictionData _predictionData = null;        
        #region Constructor

        public AppSettingDataAccess(IPredictionData predictionData)
        {
            _predictionData = predictionData;
        }
        #endregion Constructor

        public UnitsDTO GetUnitSettings()
        {
            List<Unit> units = new List<Unit>();

            foreach (var unit in _predictionData.Units)
            {
                var unitDTO = new Unit
                {
                    Id = unit.Id,
                    Title = unit.Value
                };

                // Value must hold at least three '/'-separated parts, or the index below throws.
                // For example, "m / kg / C" gives distance "m", weight "kg" and temperature
                // Celcius.
                var unitSystem = unit.Value.Split('/');

                string temperatureQuantity = unitSystem[2].Trim().StartsWith(CELCIUS_STARTCHAR)? CELCIUS : FAHRENHEIT;

                unitDTO.PhysicalQuantities = new PhysicalQuantities
                {
                    Distance = unitSystem[0].Trim(),
                    Weight = unitSystem[1].Trim(),
                    Temperature = temperatureQuantity
                };

                units.Add(unitDTO);
            }

            // The selected id is read from SelectedUnit, not from the IsSelected flags on the
            // list.
            return new UnitsDTO
            {
                Units = units,
                appSettings = new AppSettings
                {
                    Unit = GetSelectedUnitId()
                },
                defaultValues = new AppDefaultValues
                {
                    Unit = GetDefaultUnitId()
                }
            };
        }

        private int GetSelectedUnitId()
        {
            return (int)_predictionData.SelectedUnit;
        }

        private int GetDefaultUnitId()
        {
            // Takes the first unit flagged as default. When no unit has that flag, FirstOrDefault
            // yields null and reading Id throws.
            return _predictionData.Units.FirstOrDefault(x => x.IsDefault.Equals(true)).Id;
        }

        /// <summary>
        /// Selects the first default unit and deselects the first non-default one, so other units
        /// keep their flags. SelectedUnit is set to METRIC directly, not from the default unit's
        /// id.
        /// </summary>
        public void ResetUnitSettings()
        {
            _predictionData.Units.FirstOrDefault(x => x.IsDefault.Equals(true)).IsSelected = true;
            _predictionData.Units.FirstOrDefault(x => x.IsDefault.Equals(false)).IsSelected = false;
            _predictionData.SelectedUnit = MeasuringUnitType.METRIC;
        }

        /// <summary>
        /// Marks as selected only the unit whose Id equals the argument and clears every other
        /// unit. It then casts the same int to MeasuringUnitType. An id matching no unit leaves
        /// none selected, while SelectedUnit still takes the cast value.
        /// </summary>
        public void SetUnitSettings(int unit)
        {
            foreach (var unitItem in _predictionData.Units)
                unitItem.IsSelected = unitItem.Id.Equals(unit);

            _predictionData.SelectedUnit = (MeasuringUnitType)unit;
        }

        /// <summary>
        /// Returns "m" when the selected unit is the default one and "ft" otherwise. It does not
        /// read the unit's own distance label.
        /// </summary>
        public string GetSelectedUnitName()
        {
            if (!UnitConversionRequired())
                return "m";
            return "ft";
        }

        public bool UnitConversionRequired()
        {
            // Uses the first unit flagged IsSelected. When none is selected, reading IsDefault
            // throws.
            return !_predictionData.Units.FirstOrDefault(x => x.IsSelected.Equals(true)).IsDefault;
        }

        public MeasuringUnitType GetMeasuringUnitType()
        {
            // Reads the IsSelected flags, unlike GetSelectedUnitId, which casts SelectedUnit.
            int selectedUnit = System.Convert.ToInt32(_predictionData.Units.FirstOrDefault(x => x.IsSelected.Equals(true)).Id);
            return (MeasuringUnitType)selectedUnit;
        }

        public MappingOptions GetMappingOptions() => _predictionData.MappingOptions;

        public void SetMappingOptions(MappingOptions mappingOptions) => _predictionData.MappingOptions = mappingOptions;

        public bool GetProductTourSettings() => _predictionData.ShowTour;

        public void SetProductTourSettings(bool showTour) => _predictionData.ShowTour = showTour;

        public System.Version GetTourFileVersion() => _predictionData.TourFileVersion;

        public void SetTourFileVersion(System.Version tourFileVersion) => _predictionData.TourFileVersion = tourFileVersion;

        /// <summary>
        /// Indexer assignment adds the key if it is absent and overwrites it otherwise.
        /// </summary>
        public void SetPropertySingleSection(string singleSectionKey, bool value) => _predictionData.PropertiesSingleSection[singleSectionKey] = value;

        public Dictionary<string, bool> GetPropertySingleSection() => _predictionData.PropertiesSingleSection;

        public bool GetPlaneOrientationSettings() => _predictionData.PlaneOrientation;
        public void SetPlaneOrientationSettings(bool planeOrientation) => _predictionData.PlaneOrientation = planeOrientation;

        public Theme GetDisplayTheme() => _predictionData.DisplayTheme;
        public void SetDisplayTheme(Theme displayTheme) => _predictionData.DisplayTheme = displayTheme;

        public bool GetShowZBottomForArrays() => _predictionData.ShowZBottomForArrays;
        public void SetShowZBottomForArrays(bool showZBottom) => _predictionData.ShowZBottomForArrays = showZBottom;

        public bool GetShowProjectNameInTitle() => _predictionData.ShowProjectNameInTitle;

        public void SetShowProjectNameInTitle(bool show) => _predictionData.ShowProjectNameInTitle = show;

        public bool GetBypassDashboardOnStartup() => _predictionData.BypassDashboardOnStartup;

        public void SetBypassDashboardOnStartup(bool bypassDashboard) => _predictionData.BypassDashboardOnStartup = bypassDashboard;
    }
}
