/*
 * Checks jobs whose answers come from data files installed with the web app, resolving paths under
 * FilePathHelper.GetWebAppPath and checking that the files exist on disk. The help test puts a
 * shell script on PATH in place of the system opener, so no viewer or browser starts, and reads
 * what it was asked to open from a file the script writes.
 */
using System.Text.Json;
using Utilities;
using Xunit;

namespace PredictionTests.PredictionAPI;

/// <summary>The jobs that read the shipped data files: materials, tour points, array visualization and help.</summary>
[Collection("Program")]
public class MaterialsTourVisualizationAndHelpTests(ProgramHost program)
{
    [Fact]
    public async Task PlanesAnswerTheShippedMaterials()
    {
        var materials = JsonDocument.Parse(await program.Post("api/Planes/GetMaterials")).RootElement;

        // The answer is an array of materials; only their ids are compared.
        Assert.Contains("Concrete", materials.EnumerateArray().Select(m => m.GetProperty("id").GetString()));
    }

    [Fact]
    public async Task AppSettingsAnswerTheTourPointsFileWhileTheTourIsOn()
    {
        var path = await program.Http.GetStringAsync("api/AppSettings/GetTourPointsFile");

        // Read with a GET, the answer is the full path: the web app root joined with the relative
        // asset path.
        Assert.Equal(Path.Combine(FilePathHelper.GetWebAppPath(), "assets/tourpoints.json"), path);
        Assert.True(File.Exists(path));
    }

    [Fact]
    public async Task ArrayVisualizationAnswersTheTexturesPath()
    {
        var textures = JsonDocument.Parse(await program.Post("api/ArrayVisualization/GetTexturesPath")).RootElement;

        // Status and path are compared as one tuple, so a mismatch shows both.
        Assert.Equal(("SUCCESS", "assets/3d/textures"), (textures.GetProperty("status").GetString(), textures.GetProperty("data").GetString()));
    }

    [Fact]
    public async Task ArrayVisualizationGivesEachProductOfASeriesItsMesh()
    {
        var files = await program.Send("api/ArrayVisualization/GetSeriesVisualizationFiles?seriesName=VTX", "", "prediction.geometry.seriesvisualizationfiles");

        // For each series entry and each of its visualization files, builds root + objectFilePath
        // + objectFileName + ".obj".
        var meshes = files.GetProperty("data").EnumerateArray().SelectMany(s => s.GetProperty("visualizationFiles").EnumerateObject()
            .Select(u => Path.Combine(FilePathHelper.GetWebAppPath(), s.GetProperty("objectFilePath").GetString(), u.Value.GetProperty("objectFileName").GetString() + ".obj"))).ToList();
        Assert.Contains(meshes, m => m.EndsWith("assets/3d/VTX_A8_AF.obj"));
        // Passing m as the message puts the missing path in the failure output.
        Assert.All(meshes, m => Assert.True(File.Exists(m), m));
    }

    /// <summary>Puts a recording opener (xdg-open and open) first on PATH while the job runs; returns what it was asked to open.</summary>
    [Theory]
    [InlineData("Credits", "/Backend/Help/Credits.pdf")]
    [InlineData("ReleaseNotes", "/Backend/Help/Release Notes.pdf")]
    [InlineData("ContactDRADETIA", "https://")]
    public async Task AppInformationHandsTheFileOrAddressToTheOpener(string job, string expected)
    {
        // A fresh temp folder holds the two fake openers and the record file.
        var dir = Directory.CreateTempSubdirectory().FullName;
        var record = Path.Combine(dir, "opened");
        foreach (var name in new[] { "xdg-open", "open" })
        {
            // The script writes its first argument to a .tmp file and then renames it. The record
            // only appears once it is complete, so the polling loop never reads half of it.
            File.WriteAllText(Path.Combine(dir, name), $"#!/bin/sh\nprintf '%s' \"$1\" > '{record}.tmp' && mv '{record}.tmp' '{record}'\n");
            File.SetUnixFileMode(Path.Combine(dir, name), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }
        var path = Environment.GetEnvironmentVariable("PATH");
        // Prepending puts the fake openers ahead of the real ones. The ':' separator is the Unix
        // one, matching the sh scripts.
        Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
        try
        {
            await program.Post("api/AppInformation/" + job);
            // Polls for up to 10 s in 50 ms steps. If the record never appears, ReadAllText below
            // throws and fails the test.
            for (var waited = 0; waited < 10000 && !File.Exists(record); waited += 50) await Task.Delay(50);
        }
        finally
        {
            // PATH is process-wide, so it is restored even when the request throws.
            Environment.SetEnvironmentVariable("PATH", path);
        }

        var opened = File.ReadAllText(record);
        Directory.Delete(dir, true);
        Assert.Contains(expected, opened);
        // The argument must be an address or a file that exists on disk.
        Assert.True(opened.StartsWith("https://") || File.Exists(opened), opened);
    }
}
