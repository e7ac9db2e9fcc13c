/*
 * Tests of the app-wide settings stores and the project settings store: the recent-project list,
 * the unit system, and the environment and audience-height values. Each test works on a fresh
 * PredictionData or VenueData.
 */
using Infrastructure;
using PredictionDTO.Projects;
using VenueSynthesisData;
using VenueSynthesisDataAccess.AppData;
using Xunit;

namespace PredictionTests.VenueSynthesisDataAccess;

public class SettingsTests
{
    // Startup sets this from appsettings.json before PredictionData is built.
    static SettingsTests() => global::PredictionDTO.VersionInformation.Version1 ??= "1.0.0.0";

    [Fact]
    public void RecentProjects_AreKeyedByForwardSlashPath()
    {
        var data = new PredictionData();
        var projects = new UserProjectsAccess(data);
        var first = new DateTime(2024, 1, 1);

        // The backslash and forward-slash forms of one path count as the same project. The second
        // add replaces the first, taking its name and later access date, and the stored path uses
        // forward slashes.
        projects.AddProject(@"C:\venues\hall.vs", "Hall", "img", "d", first, false);
        projects.AddProject("C:/venues/hall.vs", "Hall 2", "img", "d", first.AddDays(1), false);

        var project = Assert.Single(projects.GetProjects());
        Assert.Equal(("C:/venues/hall.vs", "Hall 2", first.AddDays(1)), (project.FilePath, project.VenueName, project.AccessedDate));

        // Delete also accepts the backslash form and removes the entry stored under forward
        // slashes.
        projects.DeleteProject(@"C:\venues\hall.vs");
        Assert.Empty(projects.GetProjects());
    }

    [Fact]
    public void UnitSettings_SwitchToImperialAndReset()
    {
        var data = new PredictionData();
        var settings = new AppSettingDataAccess(data);

        // Unit index 2 gives feet and Fahrenheit, and UnitConversionRequired becomes true. The
        // default stays at index 1, the metric setting that ResetUnitSettings brings back.
        settings.SetUnitSettings(2);
        Assert.True(settings.UnitConversionRequired());
        Assert.Equal(("ft", MeasuringUnitType.IMPERIAL), (settings.GetSelectedUnitName(), settings.GetMeasuringUnitType()));
        var units = settings.GetUnitSettings();
        Assert.Equal((2, 1), (units.appSettings.Unit, units.defaultValues.Unit));
        Assert.Equal(new[] { "Celcius", "Fahrenheit" }, units.Units.Select(u => u.PhysicalQuantities.Temperature));

        settings.ResetUnitSettings();
        Assert.Equal(("m", MeasuringUnitType.METRIC), (settings.GetSelectedUnitName(), settings.GetMeasuringUnitType()));
    }

    [Fact]
    public void ProjectSettings_WriteReadAndResetToDefaults()
    {
        var settings = new ProjectSettingsDataAccess(new VenueData());

        settings.SetAudienceHeights(1.0, 2.0);
        // Only the second argument, temperature 30, is checked here; getCurrentEnvironmentSetting
        // returns it as the string "30".
        settings.SetEnvironmentSettings(40, 30, 0, 100000, 350);
        Assert.Equal("30", settings.getCurrentEnvironmentSetting(ProjectSettingsDataAccess.TEMPERATURE));
        Assert.Equal(2.0, settings.GetProjectSettings().AudienceHeights.AudienceHeights.Standing);

        // Even after the settings are set to null, a reset must give the defaults: 22 degrees, 50
        // humidity, 101300 pressure, 344.54 sound speed and air absorption 1, with a standing
        // audience height of 1.7.
        settings.SetProjectSettings(null);
        settings.ResetProjectSettings();

        var env = settings.GetEnvironmentSettings().EnvironmentSettings;
        Assert.Equal((22.0, 50.0, 101300.0, 344.54, 1), (env.Temperature, env.Humidity, env.AtmosphericPressure, env.SoundSpeed, env.AirAbsorption));
        Assert.Equal(1.7, settings.GetAudienceHeights().AudienceHeights.Standing);
    }
}
