/*
 * Drives the running program's HTTP endpoints one controller group at a time against the shared
 * ProgramHost fixture, and checks either the HTTP response body or the SignalR message the job
 * pushes to the front end. Most tests go through program.Send, which records the message count
 * before posting and then polls for the first later message of the named event type. A reply left
 * over from an earlier test therefore cannot satisfy a later one. Helpers build shared state:
 * ImportFloor and AddAudience create planes, AddArray adds a system group, and OnAcousticsTab
 * switches tabs around a job. Because the host and its project are shared by the whole "Program"
 * collection, tests that change lasting settings post them back at the end.
 */
using System.Text.Json;
using Xunit;

namespace PredictionTests.PredictionAPI;

/// <summary>One job of each controller group, through HTTP, asserting what it returns or sends.</summary>
[Collection("Program")]
public class JobTests(ProgramHost program)
{
    /// <summary>
    /// Walks nested properties by name with GetProperty, which throws when a name is missing, so an
    /// absent key fails the test instead of comparing as empty. JsonElement.ToString gives the
    /// unquoted value for strings and the raw text for numbers, so a stored 1.6 compares as "1.6".
    /// </summary>
    private static string Str(JsonElement e, params string[] path) => path.Aggregate(e, (x, p) => x.GetProperty(p)).ToString();

    [Fact]
    public async Task AppInformationReturnsTheInstalledVersion()
    {
        // Post returns the response body as text whatever the status code, so this compares the
        // raw body.
        Assert.Equal("6.2.0", await program.Post("api/AppInformation/GetVersion"));
    }

    [Fact]
    public async Task ProjectSettingsKeepTheAudienceHeightsSet()
    {
        // The setter answers in its HTTP body with the literal text "200 OK", not over SignalR.
        Assert.Equal("200 OK", await program.Post("api/ProjectSettings/SetAudienceHeights?pageType=1", """{"currentValues":{"sitting":1.1,"standing":1.6}}"""));
        var heights = JsonDocument.Parse(await program.Post("api/ProjectSettings/GetAudienceHeights")).RootElement;
        Assert.Equal("1.6", Str(heights, "currentValues", "standing"));
        // Restores the heights so other tests on the shared host don't see 1.1 and 1.6; the reply
        // is not checked.
        await program.Post("api/ProjectSettings/ResetAudienceHeights?pageType=1");
    }

    [Fact]
    public async Task AppSettingsSendTheChosenTheme()
    {
        // The number 1 sent in the body comes back as the theme property of the themechanged
        // message, and Str turns it into "1".
        var theme = await program.Send("api/AppSettings/SetThemeSettings", """{"currentTheme":1}""", "prediction.geometry.themechanged");
        Assert.Equal("1", Str(theme, "theme"));
    }

    [Fact]
    public async Task AppSettingsOutliveAThemeBodyOfNull()
    {
        // A JSON null body is posted and its answer ignored. The test only requires that the next,
        // valid theme change still produces its message.
        await program.Post("api/AppSettings/SetThemeSettings", "null");
        var theme = await program.Send("api/AppSettings/SetThemeSettings", """{"currentTheme":1}""", "prediction.geometry.themechanged");
        Assert.Equal("1", Str(theme, "theme"));
    }

    [Fact]
    public async Task ThreeDSpaceViewOptionsKeepTheGridLineSetting()
    {
        await program.Post("api/ThreeDSpaceViewOptions/SetShowGridLine?showGridLine=false");
        // This getter is read with an HTTP GET directly on the client, not through Post.
        var options = JsonDocument.Parse(await program.Http.GetStringAsync("api/ThreeDSpaceViewOptions/GetThreeDSpaceViewOptions")).RootElement;
        Assert.False(options.GetProperty("showGridLine").GetBoolean());
        // Sets the grid line back on for the other tests sharing the host.
        await program.Post("api/ThreeDSpaceViewOptions/SetShowGridLine?showGridLine=true");
    }

    /// <summary>
    /// Reads a named JSON array as strings. The undo predicates below use it to look at the first
    /// entry of undoItems.
    /// </summary>
    private static IEnumerable<string> Items(JsonElement state, string list) => state.GetProperty(list).EnumerateArray().Select(i => i.GetString());

    [Fact]
    public async Task SpecialGeometryCreatesASpatHead()
    {
        // The job takes its input from the query string, so the body is empty.
        var created = await program.Send("api/SpecialGeometry/CreateSpecialGeometry?modelName=Spat_Head", "", "prediction.geometry.specialGeometryresponse");
        Assert.Equal("Spat_Head", Str(created, "data", "specialGeometry", "modelName"));
    }

    /// <summary>Imports a 10 m x 8 m floor from a Wavefront OBJ file (the engine's venue format); returns the plane id.</summary>
    private async Task<string> ImportFloor()
    {
        // A GUID file name keeps parallel or repeated runs from colliding in the shared temp
        // folder.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".obj");
        // Four corners of a 10 by 8 rectangle at z 0 and one face joining them with 1-based vertex
        // indices.
        File.WriteAllText(file, "v 0 0 0\nv 10 0 0\nv 10 8 0\nv 0 8 0\nf 1 2 3 4\n");
        // In a $$ raw string, only {{...}} interpolates, so the single braces stay literal JSON
        // around the file path.
        var venue = await program.Send("api/Import", $$"""{"filePath":"{{file}}","importFrom":"venue"}""", "prediction.geometry.geometrydata");
        // The file is deleted only after the geometrydata message has arrived, so the import has
        // already produced its reply.
        File.Delete(file);
        Assert.Equal("SUCCESS", Str(venue, "status"));
        // Single throws unless exactly one plane came back. The plane's property name is its id.
        return venue.GetProperty("data").GetProperty("planeDataCollection").EnumerateObject().Single().Name;
    }

    [Fact]
    public async Task ImportReadsAVenueFileThroughTheEngine()
    {
        // Passes or fails on ImportFloor's own checks: a SUCCESS status and exactly one imported
        // plane.
        await ImportFloor();
    }

    [Fact]
    public async Task ExportWritesTheChosenPlanesToAGcfFile()
    {
        var planeId = await ImportFloor();
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gcf");

        // The plane list names the id that the import just returned.
        var note = await program.Send("api/Export/ExportToGcf", $$"""{"path":"{{file}}","planes":["{{planeId}}"]}""", "prediction.geometry.notificationmsg");

        // The file is read after the notification, which arrives once the export job has answered.
        var gcf = File.ReadAllText(file);
        File.Delete(file);
        Assert.Equal("Export GCF successful.", Str(note, "statusMessage"));
        // With (?m), ^ and $ match per line, so some line must be a face of four indices each
        // between 1 and 4, matching the four imported corners.
        Assert.Matches("(?m)^f [1-4] [1-4] [1-4] [1-4]$", gcf);
        // The far corner (10, 8, 0) must appear unchanged as a vertex line.
        Assert.Contains("v 10 8 0", gcf);
    }

    [Fact]
    public async Task PlanesAddAPlaneThatTheEngineValidates()
    {
        // A triangle of three vertices under temporary tmp_ ids for the plane and its vertices.
        var body = """
            {"planeDataCollection":{"tmp_p":{"id":"tmp_p","type":2,"value":["tmp_v0","tmp_v1","tmp_v2"],"triangulatedValues":"tmp_v0,tmp_v1,tmp_v2"}},
             "vertices":{"tmp_v0":{"id":"tmp_v0","value":[0,0,0]},"tmp_v1":{"id":"tmp_v1","value":[3,0,0]},"tmp_v2":{"id":"tmp_v2","value":[0,3,0]}}}
            """;
        // %20 encodes the space in the action value "Add Plane".
        var planes = await program.Send("api/Planes?action=Add%20Plane", body, "prediction.geometry.updateplanes");

        Assert.Equal("SUCCESS", Str(planes, "status"));
        var plane = planes.GetProperty("data").GetProperty("planeDataCollection").EnumerateObject().Single();
        // The returned key is "p" plus digits rather than tmp_p, so the program assigns its own id
        // to the new plane.
        Assert.Matches("^p[0-9]+$", plane.Name);
        // All three vertex references survive the engine's validation.
        Assert.Equal(3, plane.Value.GetProperty("value").GetArrayLength());
    }

    [Fact]
    public async Task OperationsPasteACopiedPlaneAsANewOne()
    {
        var planeId = await ImportFloor();
        // Copy answers in its HTTP body; the empty blockIds array copies planes only.
        Assert.Equal("Copy Request Received", await program.Post("api/Operations/Copy", $$"""{"planeIds":["{{planeId}}"],"blockIds":[]}"""));

        // Paste takes no body; the copied ids come from the earlier Copy call.
        var pasted = await program.Send("api/Operations/Paste?action=Paste", "", "prediction.geometry.paste");

        var plane = pasted.GetProperty("data").GetProperty("planeDataCollection").EnumerateObject().Single();
        // The pasted plane must carry an id different from the one it was copied from.
        Assert.NotEqual(planeId, plane.Name);
    }

    [Fact]
    public async Task PropertiesAnswerThePanelOfAPlane()
    {
        var planeId = await ImportFloor();

        // The job takes a JSON array of asset ids and returns an array of panels, and Single
        // requires exactly one panel for the one id.
        var panel = JsonDocument.Parse(await program.Post("api/propertysystem/BulkAssetPropertyView", $$"""["{{planeId}}"]""")).RootElement.EnumerateArray().Single();

        Assert.Equal(planeId, Str(panel, "assetId"));
        // Only the suffix of the class name is checked.
        Assert.EndsWith("Plane", Str(panel, "className"));
    }

    [Fact]
    public async Task SpecialObjectCreatesAStraightObject()
    {
        // One straight object under the temporary key tmp_so, named "Straight 1" and 3 wide.
        var created = await program.Send("api/SpecialObject/CreateSpecialObject", """{"normalSO":{"tmp_so":{"id":"tmp_so","name":"Straight 1","width":3}}}""", "prediction.geometry.createsplobj");

        // The entry is read by position rather than by key, so the check holds even if the program
        // renames tmp_so.
        Assert.Equal("Straight 1", Str(created.GetProperty("data").GetProperty("normalSO").EnumerateObject().Single().Value, "name"));
    }

    [Fact]
    public async Task MechanicsSendsTheGlobalErrorTray()
    {
        // The job needs no input; only the status of the tray message is checked.
        var tray = await program.Send("api/Mechanics/GetGlobalErrorTray", "", "prediction.geometry.globalerrortray");
        Assert.Equal("SUCCESS", Str(tray, "status"));
    }

    /// <summary>Adds a group of one suspended array of 6 x VTX A8 (the shipped catalogue); returns the group and array ids.</summary>
    private async Task<(string Group, string Array)> AddArray()
    {
        // One loudspeaker entry of six cabinets whose top sits at (0, 5, 8), with empty mechanical
        // data left for the program to fill.
        var body = """
            {"loudSpeakerSystemId":"VTX_A8","configuration":"Suspended Array","noOfLoudSpeakers":1,"noOfCabinets":6,"mechanicalData":{},
             "loudSpeakerDTO":[{"noOfCabinets":6,"loudSpeakerLayout":{"loudSpeakerAbsolutePosition":{"loudSpeakerTopPosX":0,"loudSpeakerTopPosY":5,"loudSpeakerTopPosZ":8}}}]}
            """;
        // Takes the first group of the addsystemgroup message.
        var added = (await program.Send("api/ArraySystems/AddSystemGroup?action=Add", body, "prediction.geometry.addsystemgroup")).GetProperty("systemGroup")[0];
        // The array id is the generatedLoudSpeakerId of the group's first loudspeaker entry.
        return (Str(added, "systemGroupId"), Str(added.GetProperty("loudSpeakerDTO")[0], "generatedLoudSpeakerId"));
    }

    /// <summary>Adds a 20 m x 20 m seated audience plane in front of the arrays; returns its id.</summary>
    private async Task<string> AddAudience()
    {
        // A 20 by 20 square from x -10 to 10 and y 10 to 30 at z 0, split into the two triangles
        // v0-v1-v2 and v0-v2-v3. An array placed at y 5 therefore faces it along +y.
        var body = """
            {"planeDataCollection":{"tmp_p":{"id":"tmp_p","type":1,"listeningHeightType":"Seated","value":["tmp_v0","tmp_v1","tmp_v2","tmp_v3"],"triangulatedValues":"tmp_v0,tmp_v1,tmp_v2,tmp_v0,tmp_v2,tmp_v3"}},
             "vertices":{"tmp_v0":{"id":"tmp_v0","value":[-10,10,0]},"tmp_v1":{"id":"tmp_v1","value":[10,10,0]},"tmp_v2":{"id":"tmp_v2","value":[10,30,0]},"tmp_v3":{"id":"tmp_v3","value":[-10,30,0]}}}
            """;
        // The plane's id is the only key of the returned planeDataCollection.
        return (await program.Send("api/Planes?action=Add%20Plane", body, "prediction.geometry.updateplanes")).GetProperty("data").GetProperty("planeDataCollection").EnumerateObject().Single().Name;
    }

    [Fact]
    public async Task ArraySystemsAddAGroupWithItsCabinetsAndMechanics()
    {
        // The count is taken before AddArray so that Next can find the same addsystemgroup message
        // again and read all of it.
        var from = program.Count;
        var (group, array) = await AddArray();

        var added = (await program.Next("prediction.geometry.addsystemgroup", from)).GetProperty("systemGroup")[0];
        // Compares system id and cabinet count in one tuple; Str gives the number 6 as "6".
        Assert.Equal(("VTX_A8", "6"), (Str(added, "loudSpeakerSystemId"), Str(added, "noOfCabinets")));
        // One mute/solo state per cabinet, so six for the six-cabinet array.
        Assert.Equal(6, added.GetProperty("loudSpeakerDTO")[0].GetProperty("cabinetsMuteSoloStates").GetArrayLength());
        // The mechanical data is keyed by the loudspeaker's uniqueMechanicalId, so that key must
        // exist.
        Assert.True(added.GetProperty("mechanicalData").TryGetProperty(Str(added.GetProperty("loudSpeakerDTO")[0], "uniqueMechanicalId"), out _));
        // The program assigns prefixed ids: sg_ for groups and a_ for arrays.
        Assert.StartsWith("sg_", group);
        Assert.StartsWith("a_", array);
    }

    [Fact]
    public async Task DirectSplMapsTheAudienceWithTheEngine()
    {
        // An audience plane and an array are both added first, so there is something to map.
        await AddAudience();
        await AddArray();

        // Turning autoCalculate on starts the calculation whose directspldata message is awaited.
        var spl = await program.Send("api/DirectSPL/SetDirectSPLOptions", """{"autoCalculate":true}""", "prediction.geometry.directspldata");

        Assert.Equal("SUCCESS", Str(spl, "status"));
    }

    [Fact]
    public async Task SplTurnsTheMappingOn()
    {
        // Waits for the getmapping message and reads the flag back from its splMappingDTO.
        var mapping = await program.Send("api/SPL/SetIsMapped", """{"isMapped":true,"activeMode":"3D","activePanel":"quickspl"}""", "prediction.geometry.getmapping");

        Assert.True(mapping.GetProperty("splMappingDTO").GetProperty("isMapped").GetBoolean());
        // Turns mapping off again for the other tests; the reply is not awaited as a message.
        await program.Post("api/SPL/SetIsMapped", """{"isMapped":false,"activeMode":"3D","activePanel":"quickspl"}""");
    }

    [Fact]
    public async Task ProbesAnswerTheLevelAtANewProbe()
    {
        var plane = await AddAudience();
        var (_, array) = await AddArray();

        // One receiver at (0, 20, 1.2): the centre of the audience square, 1.2 above it, tied to
        // that plane's id.
        var levels = await program.Send("api/Probes/AddProbe", $$"""{"systemGroupArrayID":"{{array}}","receivers":[{"id":"rec_1","impX":0,"impY":20,"impZ":1.2,"isEnabled":true,"planeId":"{{plane}}"}]}""", "prediction.geometry.probesdata");

        // Requires exactly seven entries in the frf result for receiver rec_1.
        Assert.Equal(7, levels.GetProperty("data").GetProperty("frf").GetProperty("rec_1").GetArrayLength());
    }

    [Fact]
    public async Task DelayOptimizerAnswersADelayPerArray()
    {
        await AddAudience();
        var (group, array) = await AddArray();
        // The optimiser is switched on before Optimize and switched off again at the end.
        await program.Post("api/DelayOptimizer/SetDelayOptimizer", "true");

        // The body maps each group id to the ids of its arrays to optimise.
        var delays = await program.Send("api/DelayOptimizer/Optimize", $$"""{"{{group}}":["{{array}}"]}""", "prediction.geometry.delayoptimizerdata");

        // The first delay entry must belong to the one array sent.
        Assert.Equal(array, Str(delays.GetProperty("data").GetProperty("delays")[0], "systemGroupArrayId"));
        await program.Post("api/DelayOptimizer/SetDelayOptimizer", "false");
    }

    [Fact]
    public async Task AcousticOperationsPasteTheCopiedArrayPosition()
    {
        var (_, array) = await AddArray();
        // The body is a JSON string holding the array id, hence the escaped quotes. Copying has to
        // enable paste before the paste step.
        var state = await program.Send("api/AcousticOperations/CopyArrayPositions", $"\"{array}\"", "prediction.geometry.pastearraypositionsstate");
        Assert.True(state.GetProperty("pasteEnabled").GetBoolean());

        // Pastes the copied position back onto the same array.
        var changed = await program.Send("api/AcousticOperations/PasteArrayPositions", $"\"{array}\"", "prediction.geometry.systemgrouparraychanged");

        Assert.Equal("SUCCESS", Str(changed, "status"));
    }

    [Fact]
    public async Task MechanicsAnswerThePanelOfTheActiveArray()
    {
        var (_, array) = await AddArray();

        // Takes the array id as a JSON string, like the copy and paste jobs.
        var info = await program.Send("api/Mechanics/GetMechanicsActiveArrayInfo", $"\"{array}\"", "prediction.geometry.suspendedorgroundstackarraypanelinfo");

        Assert.Equal("Suspended Array", Str(info, "arrayPanelInfo", "config"));
        // At least one panel row must name the cabinet type of the catalogue entry that AddArray
        // used.
        Assert.Contains(info.GetProperty("arrayPanelInfo").GetProperty("panelInfo").EnumerateArray(), row => Str(row, "speakerType") == "A8");
    }

    [Fact]
    public async Task QRCodeEncodesTheArray()
    {
        var (_, array) = await AddArray();

        // Answers in its HTTP body with an array of codes, one per id sent; Single requires
        // exactly one.
        var code = JsonDocument.Parse(await program.Post("api/QRCode/GetQRCodes", $$"""["{{array}}"]""")).RootElement.EnumerateArray().Single();

        Assert.Equal(array, Str(code, "id"));
        // The code text must contain the cabinet type between a comma and a space.
        Assert.Contains(",A8 ", Str(code, "qrcode"));
    }

    /// <summary>Runs the job on the acoustics tab ("2"), where acoustic changes join undo/redo; back to the venue tab after.</summary>
    private async Task OnAcousticsTab(Func<Task> job)
    {
        // The tab id goes as a JSON string. Waiting for the undo-state message makes sure the
        // switch is done before the job runs.
        await program.Send("api/Projects/ActiveTab", "\"2\"", "prediction.geometry.undoredoenabledstate");
        // The finally block returns to tab "1" even when the job throws, so later tests don't
        // start on the acoustics tab.
        try { await job(); }
        finally { await program.Send("api/Projects/ActiveTab", "\"1\"", "prediction.geometry.undoredoenabledstate"); }
    }

    /// <summary>Posts on the acoustics tab and waits for the undo item that the job records.</summary>
    private Task<JsonElement> Recorded(string path, string body, string undoItem) =>
        program.Send(path, body, "prediction.geometry.undoredoenabledstate", m => Items(m, "undoItems").FirstOrDefault() == undoItem);

    [Fact]
    public async Task LoudspeakerPlusMinusStepsTheGainOfTheSelectedArray()
    {
        // The array is added on the venue tab, before switching, so its creation is not part of
        // the acoustics undo history.
        var (_, array) = await AddArray();
        await OnAcousticsTab(async () =>
        {
            // Loads the array into the property view before the plus/minus update.
            await program.Post("api/propertysystem/BulkAssetPropertyView", $$"""["{{array}}"]""");
            // The count is taken after the property view, so only messages caused by the update
            // are searched.
            var from = program.Count;
            // In a $$$ raw string, only {{{...}}} interpolates, so {{{array}}} becomes the array
            // id used as a key inside the literal JSON braces.
            await program.Post("api/LoudspeakerPlusMinus/UpdateParameters?requestId=r1", $$$"""{"propertyName":"gain","data":{"{{{array}}}":"3"}}""");

            // The gain sent as "3" must come back as the first loudspeaker's inputGain.
            var changed = await program.Next("prediction.geometry.systemgrouparraychanged", from);
            Assert.Equal("3", Str(changed.GetProperty("arraysData").GetProperty("loudSpeakerDTO")[0], "inputGain"));
            // Waits until the first undoItems entry is exactly this text; otherwise Next times out
            // after 15 s and fails the test.
            await program.Next("prediction.geometry.undoredoenabledstate", from, m => Items(m, "undoItems").FirstOrDefault() == "Updated gain via -+ Button");
        });
    }

    [Fact]
    public async Task AutoSplayAddsAPointAsAnAcousticChange()
    {
        // Nothing is asserted here: the test fails only if Recorded times out waiting for "Auto
        // splay point added".
        var plane = await AddAudience();
        var (_, array) = await AddArray();
        await OnAcousticsTab(() => Recorded("api/AutoSplay/AddAutoSplayPoint",
            $$"""{"systemGroupArrayID":"{{array}}","receivers":[{"id":"asp_1","impX":0,"impY":20,"impZ":1.2,"isEnabled":true,"planeId":"{{plane}}"}]}""", "Auto splay point added"));
    }

    [Fact]
    public async Task CoverageSetsTheImpactPointOption()
    {
        // The option value 2 from the query string must appear in the undo text.
        await OnAcousticsTab(() => Recorded("api/Coverage/SetImpactPointsOption?value=2", "", "Set Impact Point Option: 2"));
    }

    [Fact]
    public async Task SplVsDistanceKeepsTheFrequencyRangeOfTheArray()
    {
        var (_, array) = await AddArray();
        // Only the suffix of the first undo item is checked. The ?. gives null when the list is
        // empty, and == true turns that into false.
        await OnAcousticsTab(() => program.Send("api/SPLvsDistance/SetSplvsDistanceSettings",
            $$"""{"systemGroupArrayId":"{{array}}","frequencyType":1,"minFrequency":500,"maxFrequency":8000}""",
            "prediction.geometry.undoredoenabledstate", m => Items(m, "undoItems").FirstOrDefault()?.EndsWith(": SPLOD property updated") == true));
    }

    [Fact]
    public async Task CircuitGroupGroupsCabinetsAndReloadsTheArrayProperties()
    {
        var (_, array) = await AddArray();

        // Groups the first two of the array's six cabinets into one circuit.
        var reload = await program.Send("api/CircuitGroup/Add", $$"""{"systemGroupArrayId":"{{array}}","cabinetIds":["acousticunit_1","acousticunit_2"]}""", "prediction.geometry.reloadproperties");

        // The reload message must name the array whose properties changed.
        Assert.Equal(array, Str(reload, "assetId"));
    }

    [Fact]
    public async Task ArrayVisualizationListsTheFilesOfASeries()
    {
        var files = await program.Send("api/ArrayVisualization/GetSeriesVisualizationFiles?seriesName=VTX", "", "prediction.geometry.seriesvisualizationfiles");

        // The first visualization entry of the series must have the catalogue id of the array used
        // above.
        Assert.Equal("VTX_A8", Str(files.GetProperty("data")[0], "id"));
    }

    [Fact]
    public async Task Acoustic2DRaysSetTheSplayAngleBelowACabinet()
    {
        var (_, array) = await AddArray();

        // Sets the angle value 4 for the second cabinet, acousticunit_2.
        var updated = await program.Send("api/Acoustic2DRays/UpdateAngles?requestId=r2", $$"""{"systemGroupArrayId":"{{array}}","value":4,"unitId":"acousticunit_2"}""", "prediction.geometry.raysangleupdated");

        // Maps each unitRelativeId to its vertical angle. Single requires one mechanical entry,
        // and ToDictionary throws on duplicate ids.
        var units = updated.GetProperty("arraysData").GetProperty("mechanicalData").EnumerateObject().Single().Value.GetProperty("unitsRelativeDTO")
            .EnumerateArray().ToDictionary(u => Str(u, "unitRelativeId"), u => u.GetProperty("unitRelativeVAngle").GetDouble());
        // The angles of the first two units must differ by 4 to three decimals, for example 0 and
        // -4.
        Assert.Equal(4, units["uRel_1"] - units["uRel_2"], 3);
    }

    [Fact]
    public async Task PdfWritesTheRiggingManualOfAGroup()
    {
        var (group, _) = await AddArray();
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

        // The export answers in its HTTP body with the text "SUCCESS".
        Assert.Equal("SUCCESS", await program.Post("api/Pdf/ExportManual", $$"""{"fullPath":"{{file}}","systemGroupDetails":[{"systemGroupId":"{{group}}"}]}"""));

        var pdf = File.ReadAllBytes(file);
        File.Delete(file);
        // The first four bytes of every PDF file are the ASCII signature "%PDF".
        Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
    }

    [Fact]
    public async Task Meldavel2dMappingMapsTheSelectedDistributedSubwoofers()
    {
        await AddAudience();
        // Four loudspeakers of one cabinet each in the distributed subwoofer configuration, given
        // no positions.
        var group = Str((await program.Send("api/ArraySystems/AddSystemGroup?action=Add",
            """{"loudSpeakerSystemId":"VTX_B8","configuration":"Distributed Subwoofer Array","noOfLoudSpeakers":4,"noOfCabinets":1,"mechanicalData":{},"loudSpeakerDTO":[{"noOfCabinets":1},{"noOfCabinets":1},{"noOfCabinets":1},{"noOfCabinets":1}]}""",
            "prediction.geometry.addsystemgroup")).GetProperty("systemGroup")[0], "systemGroupId");
        await OnAcousticsTab(async () =>
        {
            // 2D mode is set inside the tab. The finally block below turns auto-calculation off
            // and then restores 3D before the tab switches back.
            await program.Post("api/SPL/SetActiveMode?activeMode=2D");
            try
            {
                // Selects the group by its id, sent as a JSON string, and waits for the mapping
                // message.
                await program.Send("api/SPL/SelectMeldavel", $"\"{group}\"", "prediction.geometry.getmapping");

                var map = await program.Send("api/Meldavel2dMapping/SetMeldavelMappingOptions", """{"autoCalculate":true}""", "prediction.geometry.meldavel2dmappingdata");

                Assert.Equal("SUCCESS", Str(map, "status"));
                // The mapping must contain at least one mesh.
                Assert.NotEmpty(map.GetProperty("data").GetProperty("directSPLAceResponse").GetProperty("meshes").EnumerateArray());
            }
            finally
            {
                await program.Post("api/Meldavel2dMapping/SetMeldavelMappingOptions", """{"autoCalculate":false}""");
                await program.Post("api/SPL/SetActiveMode?activeMode=3D");
            }
        });
    }
}
