/*
 * Integration tests of DXF import and export. Each test either writes a small DXF text file to a
 * temporary path or has the program write one into a temporary folder. The file goes through the
 * import or export endpoints, and the test checks the geometry the program reports or the text it
 * wrote.
 */
using System.Text.Json;
using Xunit;

namespace PredictionTests.PredictionAPI;

/// <summary>DXF drawings in and out, through the CAD library that MechEngLib loads (stubs/odgeom).</summary>
[Collection("Program")]
public class CadDrawingTests(ProgramHost program)
{
    private static string Str(JsonElement e, params string[] path) => path.Aggregate(e, (x, p) => x.GetProperty(p)).ToString();

    /// <summary>
    /// Builds a minimal DXF: group codes and values on alternating lines, a HEADER section, an
    /// ENTITIES section, and EOF at the end.
    /// </summary>
    private static string Dxf(string header, string entities) =>
        $"0\nSECTION\n2\nHEADER\n{header}0\nENDSEC\n0\nSECTION\n2\nENTITIES\n{entities}0\nENDSEC\n0\nEOF\n";

    /// <summary>
    /// Builds a 3DFACE on a layer from twelve numbers, four corners of x, y, z. Value i gets code
    /// 10*(i%3+1)+i/3, so corner 0 has codes 10, 20, 30 and corner 3 has 13, 23, 33.
    /// </summary>
    private static string Face(string layer, params int[] xyz) =>
        $"0\n3DFACE\n8\n{layer}\n" + string.Concat(xyz.Select((v, i) => $"{10 * (i % 3 + 1) + i / 3}\n{v}\n"));

    private async Task<JsonElement> ImportOptions(string file) =>
        await program.Send("api/Import/GetUnitFromFile", JsonSerializer.Serialize(new { filePath = file }), "prediction.geometry.showImportOptions");

    [Fact]
    public async Task ImportReadsTheFacesAndLinesOfADxfDrawingInItsUnit()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");
        // $INSUNITS 4 means millimetres in DXF, so faces of 10000 by 8000 by 4000 are expected
        // back as 10, 8 and 4 after import with unit 3.
        File.WriteAllText(file, Dxf("9\n$INSUNITS\n70\n4\n",
            Face("Floor", 0, 0, 0, 10000, 0, 0, 10000, 8000, 0, 0, 8000, 0) + Face("Wall", 0, 8000, 0, 10000, 8000, 0, 10000, 8000, 4000, 0, 8000, 4000) +
            "0\nLINE\n8\nRail\n10\n0\n20\n4000\n30\n1000\n11\n10000\n21\n4000\n31\n1000\n"));

        var options = await ImportOptions(file);
        Assert.Equal(("SUCCESS", "3"), (Str(options, "status"), Str(options, "importOptions", "selectedUnit")));
        var venue = await program.Send("api/Import", JsonSerializer.Serialize(new { filePath = file, importFrom = "venue", unit = 3, planesGroupBy = 2, linesGroupBy = 2, importLines = true }),
            "prediction.geometry.geometrydata");
        // The file is deleted before the asserts, so a failing assert does not leave it behind.
        File.Delete(file);

        Assert.Equal("SUCCESS", Str(venue, "status"));
        var data = venue.GetProperty("data");
        var corners = data.GetProperty("vertices").EnumerateObject().Select(v => string.Join(" ", v.Value.GetProperty("value").EnumerateArray().Select(c => Math.Round(c.GetDouble(), 3)))).ToList();
        // The two faces give two planes; one corner of the wall is at 10, 8, 4.
        Assert.Equal(2, data.GetProperty("planeDataCollection").EnumerateObject().Count());
        Assert.Contains("10 8 4", corners);
        // The Rail line from (0, 4000, 1000) to (10000, 4000, 1000) comes back as a block whose
        // points are its two ends in metres: 0, 4, 1 and 10, 4, 1.
        Assert.Equal([0, 4, 1, 10, 4, 1], data.GetProperty("blocks").EnumerateObject().Single(b => Str(b.Value, "tagName") == "Rail").Value.GetProperty("points").EnumerateArray().Select(p => Math.Round(p.GetDouble(), 3)));
        var tags = data.GetProperty("tags").EnumerateObject().Select(t => Str(t.Value, "name")).ToList();
        Assert.Contains("Floor", tags);
        Assert.Contains("Wall", tags);
    }

    [Fact]
    public async Task ImportOptionsLeaveTheUnitOpenForADrawingThatNamesNone()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dxf");
        // The header is empty and names no $INSUNITS, so the unit choice must stay enabled.
        File.WriteAllText(file, Dxf("", Face("0", 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0)));

        var options = await ImportOptions(file);
        File.Delete(file);

        Assert.Equal("SUCCESS", Str(options, "status"));
        Assert.False(options.GetProperty("importOptions").GetProperty("disableUnits").GetBoolean());
    }

    /// <summary>
    /// Adds one suspended six-cabinet VTX A8 array with its top end at the given point.
    /// </summary>
    private async Task AddArrayAt(int x, int y, int z) =>
        await program.Send("api/ArraySystems/AddSystemGroup?action=Add",
            """{"loudSpeakerSystemId":"VTX_A8","configuration":"Suspended Array","noOfLoudSpeakers":1,"noOfCabinets":6,"mechanicalData":{},"loudSpeakerDTO":[{"noOfCabinets":6,"loudSpeakerLayout":{"loudSpeakerAbsolutePosition":"""
            + JsonSerializer.Serialize(new { loudSpeakerTopPosX = x, loudSpeakerTopPosY = y, loudSpeakerTopPosZ = z }) + "}}]}", "prediction.geometry.addsystemgroup");

    [Fact]
    public async Task DxfExportWritesAnInsertOfEachArrayAtItsPosition()
    {
        await AddArrayAt(-7, 3, 9);
        await AddArrayAt(7, 3, 9);
        var folder = Directory.CreateTempSubdirectory().FullName;

        // With exportAllGroups and singleFile set, both arrays go into one file, which is found
        // later by its " - Arrays.dxf" ending.
        var settings = new { format = "DXF", detailLevel = "High", unit = 5, exportAllGroups = true, singleFile = true, createLayersForAccessory = false, includeSuspensionPoints = false };

        // Export reports its progress as notifications. The wait skips "Export started" and takes
        // the next notice, which must say the export completed.
        var done = await program.Send("api/Export/DxfExport", JsonSerializer.Serialize(new { path = folder, data = settings }),
            "prediction.geometry.notificationmsg", m => Str(m, "statusMessage") != "Export started");

        Assert.Equal("Export completed", Str(done, "statusMessage"));
        var dxf = File.ReadAllText(Directory.GetFiles(folder, "* - Arrays.dxf").Single());
        Directory.Delete(folder, true);
        // Only the ENTITIES section is searched. Each array's insert point must appear there as
        // codes 10, 20, 30 with -7 or 7, then 3 and 9.
        var entities = dxf[dxf.IndexOf("2\nENTITIES\n")..];
        Assert.Contains("10\n-7\n20\n3\n30\n9\n", entities);
        Assert.Contains("10\n7\n20\n3\n30\n9\n", entities);
        Assert.Contains("0\n3DFACE\n", dxf);
    }
}
