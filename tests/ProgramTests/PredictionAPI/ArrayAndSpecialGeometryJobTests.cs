/*
 * Integration tests of array and special-geometry jobs against the running program. They add
 * planes and VTX A8 groups through the HTTP API and wait for the matching SignalR answer. Then
 * they check what later requests return for the ids the program generated. The cases are deleting
 * one array of a pair, the PDF front view, keeping a sent bottom position, and fresh
 * special-geometry ids.
 */
using System.Text.Json;
using Xunit;

namespace PredictionTests.PredictionAPI;

/// <summary>Deleting one array of a pair, the PDF front view, the bottom position of an added array, special geometry ids.</summary>
[Collection("Program")]
public class ArrayAndSpecialGeometryJobTests(ProgramHost program)
{
    private static string Str(JsonElement e, params string[] path) => path.Aggregate(e, (x, p) => x.GetProperty(p)).ToString();

    /// <summary>Adds a group of suspended 6 x VTX A8 arrays with the given absolute positions (as JobTests.AddArray); returns the group sent back.</summary>
    private async Task<JsonElement> AddA8Group(params string[] positions)
    {
        // With $$$, single and double braces stay literal JSON and only triple braces interpolate.
        // One array object is made per position string, and noOfLoudSpeakers is set to the count,
        // so two positions give a pair.
        var arrays = string.Join(",", positions.Select(p => $$$"""{"noOfCabinets":6,"loudSpeakerLayout":{"loudSpeakerAbsolutePosition":{{{p}}}}}"""));
        var body = $$"""{"loudSpeakerSystemId":"VTX_A8","configuration":"Suspended Array","noOfLoudSpeakers":{{positions.Length}},"noOfCabinets":6,"mechanicalData":{},"loudSpeakerDTO":[{{arrays}}]}""";
        return (await program.Send("api/ArraySystems/AddSystemGroup?action=Add", body, "prediction.geometry.addsystemgroup")).GetProperty("systemGroup")[0];
    }

    /// <summary>
    /// The top end of an array at x 0, y 5, z 8, with no bottom position given.
    /// </summary>
    private const string Top = """{"loudSpeakerTopPosX":0,"loudSpeakerTopPosY":5,"loudSpeakerTopPosZ":8}""";

    [Fact]
    public async Task DeletingOneArrayOfAPairLeavesTheOtherItsMechanicsForSpl()
    {
        // One plane, 20 by 20 at height 0, spanning x -10 to 10 and y 10 to 30, split into two
        // triangles. The plane id used later is read from the answer, not taken as tmp_p.
        var body = """
            {"planeDataCollection":{"tmp_p":{"id":"tmp_p","type":1,"listeningHeightType":"Seated","value":["tmp_v0","tmp_v1","tmp_v2","tmp_v3"],"triangulatedValues":"tmp_v0,tmp_v1,tmp_v2,tmp_v0,tmp_v2,tmp_v3"}},
             "vertices":{"tmp_v0":{"id":"tmp_v0","value":[-10,10,0]},"tmp_v1":{"id":"tmp_v1","value":[10,10,0]},"tmp_v2":{"id":"tmp_v2","value":[10,30,0]},"tmp_v3":{"id":"tmp_v3","value":[-10,30,0]}}}
            """;
        var plane = (await program.Send("api/Planes?action=Add%20Plane", body, "prediction.geometry.updateplanes")).GetProperty("data").GetProperty("planeDataCollection").EnumerateObject().Single().Name;
        var arrays = (await AddA8Group(Top, """{"loudSpeakerTopPosX":4,"loudSpeakerTopPosY":5,"loudSpeakerTopPosZ":8}""")).GetProperty("loudSpeakerDTO");
        var (kept, deleted) = (Str(arrays[0], "generatedLoudSpeakerId"), Str(arrays[1], "generatedLoudSpeakerId"));

        // Only the second array of the pair is deleted. The endpoint answers with an
        // acknowledgement text.
        Assert.Equal("DeleteSystemGroupArray Request Received", await program.Post("api/ArraySystems/DeleteSystemGroupArray", $$"""["{{deleted}}"]"""));

        // The receiver at x 0, y 20, 1.2 above ground lies inside the plane. The kept array must
        // still give its frequency response, with 7 values for rec_9.
        var levels = await program.Send("api/Probes/AddProbe", $$"""{"systemGroupArrayID":"{{kept}}","receivers":[{"id":"rec_9","impX":0,"impY":20,"impZ":1.2,"isEnabled":true,"planeId":"{{plane}}"}]}""", "prediction.geometry.probesdata");
        Assert.Equal(7, levels.GetProperty("data").GetProperty("frf").GetProperty("rec_9").GetArrayLength());
    }

    [Fact]
    public async Task PdfFrontViewAnswersTheViewOfASuspendedArray()
    {
        var array = Str((await AddA8Group(Top)).GetProperty("loudSpeakerDTO")[0], "generatedLoudSpeakerId");

        // The body is the array id, sent as a JSON string.
        var view = JsonDocument.Parse(await program.Post("api/Pdf/GetFrontViewData", $"\"{array}\"")).RootElement;

        var mechanics = view.GetProperty("arrayData").GetProperty("mechanicalData").EnumerateObject().Single().Value;
        // The unit of the sixth cabinet is expected as uRel_6 in the single mechanics entry.
        Assert.Contains(mechanics.GetProperty("unitsRelativeDTO").EnumerateArray(), u => Str(u, "unitRelativeId") == "uRel_6");
    }

    /// <summary>The front end sends both ends of a dropped array (it has the array's shape from GetArray3DInfo); the add keeps them.</summary>
    [Fact]
    public async Task ArraySystemsAddKeepsTheBottomPositionTheFrontEndSends()
    {
        // The bottom end comes from the front end at y 5.3, z 6.5. The add must keep z 6.5 in the
        // absolute layout, in the zero-rotation layout and in the group's center positions.
        var added = await AddA8Group("""{"loudSpeakerTopPosX":0,"loudSpeakerTopPosY":5,"loudSpeakerTopPosZ":8,"loudSpeakerBottomPosX":0,"loudSpeakerBottomPosY":5.3,"loudSpeakerBottomPosZ":6.5}""");

        var layout = added.GetProperty("loudSpeakerDTO")[0].GetProperty("loudSpeakerLayout");
        Assert.Equal(6.5, layout.GetProperty("loudSpeakerAbsolutePosition").GetProperty("loudSpeakerBottomPosZ").GetDouble());
        Assert.Equal(6.5, layout.GetProperty("loudSpeakerZeroGroupRotationPosition").GetProperty("bottomPosZ").GetDouble());
        Assert.Equal(6.5, added.GetProperty("centerPositions").GetProperty("bottomZ").GetDouble());
    }

    [Fact]
    public async Task SpecialGeometryCreatedAfterADeleteGetsANewId()
    {
        // Each call creates a Spat_Head model and returns its id from the specialGeometryresponse
        // event.
        async Task<string> Create() => Str(await program.Send("api/SpecialGeometry/CreateSpecialGeometry?modelName=Spat_Head", "", "prediction.geometry.specialGeometryresponse"), "data", "specialGeometry", "id");
        var (first, second, third) = (await Create(), await Create(), await Create());
        await program.Post($"api/SpecialGeometry/DeleteSpecialGeometry?specialGeometryId={second}");

        // After the middle one of three is deleted, the next id must differ from all three,
        // including the deleted one.
        var created = await Create();

        Assert.DoesNotContain(created, new[] { first, second, third });
    }
}
