/*
 * Covers project jobs that replace the shared project: opening files saved in older formats,
 * editing, and importing from the dashboard. Open writes a project to a temp file, opens it, waits
 * for save to be enabled, performs the front end's reload handshake, and then creates a new
 * project so later tests start fresh. The dashboard test runs a separate process of the program on
 * its own port, so the import is the first request that process ever receives.
 */
using System.Diagnostics;
using System.Text.Json;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Utilities;
using Xunit;

namespace PredictionTests.PredictionAPI;

/// <summary>Projects: edit project, opening projects saved by older versions, import from the dashboard.</summary>
[Collection("Program")]
public class ProjectsEditOpenImportTests(ProgramHost program)
{
    /// <summary>
    /// Same lookup as in the job tests: a missing property throws, and ToString gives unquoted
    /// string values.
    /// </summary>
    private static string Str(JsonElement e, params string[] path) => path.Aggregate(e, (x, p) => x.GetProperty(p)).ToString();

    [Fact]
    public async Task EditProjectSendsTheRecentProjects()
    {
        var recent = await program.Send("api/Projects/EditProject", "", "prediction.geometry.recentprojects");

        Assert.Equal("SUCCESS", Str(recent, "status"));
        // Only the JSON kind is checked, so an empty recent list passes.
        Assert.Equal(JsonValueKind.Array, recent.GetProperty("data").GetProperty("recentProjects").ValueKind);
    }

    [Fact]
    public async Task OpensAnEncryptedVersion1ProjectWithItsPlaneInItsTag()
    {
        const string project = """
            {"version":"1.0.0.0","splSettings":{},"probesData":[],"circuitGroup":[],"arrayInputsToME":[],"arrayFrames":[],"presetAndCircuitGroup":[],
             "threeJs":{"planeDataCollection":{"p_1":{"id":"p_1","type":2,"value":["v_1","v_2","v_3"],"triangulatedValues":"v_1,v_2,v_3","tagId":"t_2"}},
              "vertices":{"v_1":{"id":"v_1","value":[0,0,0]},"v_2":{"id":"v_2","value":[10,0,0]},"v_3":{"id":"v_3","value":[10,8,0]}},
              "tags":{"t_0":{"id":"t_0","name":"Venue"},"t_1":{"id":"t_1","name":"Untagged","parentTagID":"t_0","tagCategory":"UNTAGGED"},
               "t_2":{"id":"t_2","name":"Stalls","parentTagID":"t_0","tagCategory":"TAG","treeViewItems":[{"itemId":"p_1","itemType":3}]}}}}
            """;
        // The encryption returns the ciphertext and, through the out parameter, the version
        // number; both go into the wrapper object written to the file.
        var data = Hasher.EncryptStringData(project, out var version);

        // The wrapper's keys are used exactly as the program reads them. The plane already sits in
        // tag t_2 in this file.
        var tag = await Open($$"""{"EncryptVesrion":{{version}},"Data":"{{data}}"}""", "t_2");

        Assert.Equal("Stalls", Str(tag, "name"));
    }

    [Fact]
    public async Task OpensAVersion2ProjectWithItsGroupsAsTags()
    {
        // Saved without an autoSplayPoints key, as files of that version were.
        const string project = """
            {"version":"2.0.0.0","splSettings":{},"probesData":[],"circuitGroup":[],"arrayInputsToME":[],"arrayFrames":[],"presetAndCircuitGroup":[],
             "threeJs":{"planeDataCollection":{"p_1":{"id":"p_1","type":2,"value":["v_1","v_2","v_3"],"triangulatedValues":"v_1,v_2,v_3","groupId":"g_1"}},
              "vertices":{"v_1":{"id":"v_1","value":[0,0,0]},"v_2":{"id":"v_2","value":[10,0,0]},"v_3":{"id":"v_3","value":[10,8,0]}},
              "groups":{"g_0":{"id":"g_0","name":"Venue","treeViewItems":[{"itemId":"g_1"}]},
               "g_1":{"id":"g_1","name":"Group 1","parentGroupID":"g_0","treeViewItems":[{"itemId":"p_1"}]}}}}
            """;

        // Written as plain JSON, not in the encrypted wrapper. The group holding the plane must
        // come out as tag t_2, named "Tag 1".
        var tag = await Open(project, "t_2");

        Assert.Equal("Tag 1", Str(tag, "name"));
    }

    /// <summary>Opens the project file and returns the tag that holds its plane, now "p1".</summary>
    private async Task<JsonElement> Open(string content, string tagId)
    {
        // A unique temp file with the .vsyn extension.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsyn");
        File.WriteAllText(file, content);
        // Taken before the open, so the wait for saveoptionstate only sees messages caused by this
        // open.
        var from = program.Count;

        var opened = await program.Send("api/Projects/OpenProject", $$"""{"filePath":"{{file}}"}""", "prediction.geometry.openproject");

        Assert.Equal("SUCCESS", Str(opened, "status"));
        // The open ends by enabling save, as the file was changed for backward compatibility.
        await program.Next("prediction.geometry.saveoptionstate", from, m => m.GetProperty("data").GetProperty("saveOptionEnabled").GetBoolean());
        // The reload handshake must finish before the next request.
        await Reload();
        File.Delete(file);
        // A new project replaces the opened one before the id checks below, so the shared host is
        // left on a new project even if they fail.
        await program.Send("api/Projects/CreateNewProject", "", "prediction.geometry.projectdetails");
        var tag = opened.GetProperty("data").GetProperty("tags").GetProperty(tagId);
        // The plane p_1 is renumbered to p1, and the tag's only tree item must point at it.
        Assert.Equal("p1", Str(tag.GetProperty("treeViewItems").EnumerateArray().Single(), "itemId"));
        Assert.Equal(tagId, Str(opened, "data", "planeDataCollection", "p1", "tagId"));
        return tag;
    }

    /// <summary>
    /// The front end's reload after an open, which lowers the program's SignalR drop flag:
    /// ReloadApplication with IsProjectOpened, then FEReady and SetThemeInitialized.
    /// </summary>
    private async Task Reload()
    {
        var from = program.Count;
        await program.Post("api/Projects/ReloadApplication", """{"isProjectOpened":true}""");
        var settings = program.Host.Services.GetRequiredService<IAppSettingsHandler>();
        // Waits up to 5 s for the reload flag to rise before FEReady; on timeout the loop simply
        // ends.
        for (var waited = 0; !settings.IsAppReloading && waited < 5000; waited += 50) await Task.Delay(50);
        await program.Post("api/Projects/FEReady");
        await program.Post("api/Projects/SetThemeInitialized");
        // The undo-state message marks the end of the reload.
        await program.Next("prediction.geometry.undoredoenabledstate", from);
    }

    /// <summary>
    /// Starts the program as its users do (Main, on another port beside the shared host) and
    /// imports from the dashboard as its first request.
    /// </summary>
    [Fact]
    public async Task DashboardImportAsTheFirstRequestSendsTheFilesPlanes()
    {
        // Runs the built program assembly with dotnet. The double underscore in the variable name
        // maps onto the Kestrel:Endpoints:Http:Url setting, moving it to port 11008.
        var start = new ProcessStartInfo("dotnet", $"\"{typeof(global::PredictionAPI.Program).Assembly.Location}\"");
        start.Environment["Kestrel__Endpoints__Http__Url"] = "http://localhost:11008";
        using var child = Process.Start(start);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".obj");
        File.WriteAllText(file, "v 0 0 0\nv 10 0 0\nv 10 8 0\nv 0 8 0\nf 1 2 3 4\n");
        try
        {
            using var http = new HttpClient { BaseAddress = new Uri("http://localhost:11008/") };
            // Up to 120 tries 500 ms apart. Any answer, even an error status, ends the wait, while
            // HttpRequestException means the process isn't listening yet.
            for (var tries = 0; tries < 120; tries++)
            {
                try { await http.PostAsync("api/AppInformation/GetVersion", null); break; }
                catch (HttpRequestException) { await Task.Delay(500); }
            }
            // Completed by the first geometrydata message; TrySetResult ignores any later ones.
            var geometry = new TaskCompletionSource<JsonElement>();
            await using var hub = new HubConnectionBuilder().WithUrl("http://localhost:11008/signalr").Build();
            hub.On<string, JsonElement>("Notify", (_, m) => { if (Str(m, "eventTypeName") == "prediction.geometry.geometrydata") geometry.TrySetResult(m); });
            await hub.StartAsync();
            // The client announces it is ready before the import, so the geometry message is sent
            // to it.
            await hub.InvokeAsync("FeReadyForMessages");

            await http.PostAsync("api/Import", new StringContent($$"""{"filePath":"{{file}}","importFrom":"dashboard"}""", System.Text.Encoding.UTF8, "application/json"));

            // Throws TimeoutException if no geometry arrives within 30 s.
            var venue = await geometry.Task.WaitAsync(TimeSpan.FromSeconds(30));
            Assert.Equal("SUCCESS", Str(venue, "status"));
            // The single imported plane keeps all four corners of the rectangle.
            Assert.Equal(4, venue.GetProperty("data").GetProperty("planeDataCollection").EnumerateObject().Single().Value.GetProperty("value").GetArrayLength());
        }
        finally
        {
            // Kills the whole process tree and waits for it to exit, so port 11008 is freed.
            child.Kill(true);
            await child.WaitForExitAsync();
            File.Delete(file);
        }
    }
}
