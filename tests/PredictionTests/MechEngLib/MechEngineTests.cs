/*
 * Exercises the mechanical engine through its JSON interface. Products are loaded once in the
 * static constructor, and each test builds an array document with Flown or GroundStack. Render
 * then sets up that document and parses the rendering output, so tests can check angles, weights,
 * positions and rigging errors. Every array uses id 1, and the engine is one static instance, so
 * products added by individual tests stay registered for later tests. Splay calculation and the
 * EASE GLL export are driven through their own entry points.
 */
using MechEngLib;
using System.Drawing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PredictionTests.MechEngLib;

/// <summary>
/// The mechanical engine on a small product set: an A8-like frame, box and base plate.
/// Products are registered once per process, as the engine's product store is static.
/// </summary>
public class MechEngineTests
{
    /// <summary>
    /// Three products. The frame has TYPE 2, at most 12 boxes and eight suspension points running
    /// from X 0.1 down to -0.6. The box has three configurations with angles 0, 2 and 4. The base
    /// plate has TYPE 5 and at most 6 boxes. Only the box carries PMD_FOR_UI.
    /// </summary>
    private const string Products = """
    [{"id":"VTX_A8_AF","name":"Frame","pmdt":{"i":1,"configs":[{"id":1,"fields":{"orientation":0}}],
      "misc":{"TYPE":2,"MAX_BOX":12,"front_min":1,"front_max":4,"rear_min":5,"rear_max":8},
      "MASS":20,"LIMIT_FRONT":1500,"LIMIT_REAR":1500,"G":{"X":-0.25,"Y":0},"B":{"X":-0.45,"Y":-0.05},"H":{"X":0,"Y":-0.05},
      "CP":{"LIMIT":200,"X":-0.25,"Y":0.05},"suspensionPoints":[{"LIMIT":750,"X":0.1,"Y":0.05},{"LIMIT":750,"X":0,"Y":0.05},
      {"LIMIT":750,"X":-0.1,"Y":0.05},{"LIMIT":750,"X":-0.2,"Y":0.05},{"LIMIT":750,"X":-0.3,"Y":0.05},{"LIMIT":750,"X":-0.4,"Y":0.05},
      {"LIMIT":750,"X":-0.5,"Y":0.05},{"LIMIT":750,"X":-0.6,"Y":0.05}]}},
     {"id":"VTX_A8","name":"Box","pmdt":{"i":[1,2,3],"T":[0,2,4],"configs":[{"id":1,"fields":{"ANGLE":0}},{"id":2,"fields":{"ANGLE":2}},{"id":3,"fields":{"ANGLE":4}}],
      "misc":{"TYPE":1,"DEPTH":0.5,"WIDTH":0.6,"PMD_FOR_UI":1},"MASS":[30,30,30],"LIMIT_FRONT":[1000,1000,1000],"LIMIT_REAR":[1000,1000,1000],
      "A":{"X":[-0.45,-0.45,-0.45],"Y":[0,0,0]},"B":{"X":[-0.45,-0.45,-0.45],"Y":[-0.3,-0.29,-0.28]},"H":{"X":[0,0,0],"Y":[-0.3,-0.3,-0.3]},
      "G":{"X":[-0.2,-0.2,-0.2],"Y":[-0.15,-0.15,-0.15]},"L":{"X":[-0.05,-0.05,-0.05],"Y":[-0.15,-0.15,-0.15]}}},
     {"id":"VTX_A8_BP","name":"Base plate","pmdt":{"i":1,"configs":[{"id":1,"fields":{"ANGLE":0}}],"misc":{"TYPE":5,"MAX_BOX":6},
      "MASS":15,"G":{"X":-0.25,"Y":-0.03},"A":{"X":-0.25,"Y":0},"H":{"X":0,"Y":0},
      "suspensionPoints":[{"LIMIT":0,"X":0.05,"Y":-0.06},{"LIMIT":0,"X":-0.55,"Y":-0.06}]}}]
    """;

    /// <summary>
    /// Filled by SetUpProducts through its ref argument in the static constructor.
    /// </summary>
    private static readonly string PmdForUI;
    /// <summary>
    /// One engine for the whole class, with the system temp path as its working folder.
    /// </summary>
    private static readonly MechEngine Engine = new MechEngine(Path.GetTempPath());

    static MechEngineTests()
    {
        // Runs before any test touches Engine; a static readonly field can be passed by ref only
        // inside the static constructor.
        Engine.SetUpProducts(Products, ref PmdForUI);
    }

    /// <summary>A flown array: frame (with its JSON extras) and boxes with the given labels.</summary>
    private static string Flown(string frameExtras, float cableWeight, params int[] labels) =>
        "{\"ArrayId\":1,\"ArrayType\":1,\"ModeType\":1,\"IndexOfFirstNonSubWoofer\":1,\"CableWeight\":" + cableWeight + ",\"unitsInArray\":[" +
        "{\"ProductId\":\"VTX_A8_AF\",\"AngleLabel\":-5,\"config\":{\"orientation\":0}" + frameExtras + "}" +
        string.Concat(labels.Select(label => ",{\"ProductId\":\"VTX_A8\",\"AngleLabel\":" + label + "}")) + "]}";

    /// <summary>A ground stack of boxes on the base plate; the first box's label is its tilt over the one below.</summary>
    private static string GroundStack(int boxes) =>
        "{\"ArrayId\":1,\"ArrayType\":2,\"IndexOfFirstNonSubWoofer\":" + (boxes - 1) + ",\"unitsInArray\":[" +
        string.Concat(Enumerable.Range(0, boxes).Select(i => "{\"ProductId\":\"VTX_A8\",\"AngleLabel\":" + (i == 0 ? 2 : 0) + "},")) +
        "{\"ProductId\":\"VTX_A8_BP\",\"AngleLabel\":0}]}";

    /// <summary>
    /// Sets up the array and returns the rendering data for array 1; the setup error text becomes
    /// the assertion message, so a rejected document fails here with its reason.
    /// </summary>
    private static JObject Render(string arrayJson)
    {
        string error = string.Empty;
        Assert.True(Engine.SetUpArrays(arrayJson, ref error), error);
        return JObject.Parse(Engine.GetArrayRenderingData(1));
    }

    /// <summary>
    /// Collects the displayMsg of every rigging error so a test can look for one message.
    /// </summary>
    private static List<string> Errors(JObject output) => output["riggingErrors"].Select(e => (string)e["displayMsg"]).ToList();

    [Fact]
    public void SetUpProducts_ListsOnlyProductsFlaggedForTheUI()
    {
        var products = JArray.Parse(PmdForUI);

        // Of the three products only VTX_A8 has PMD_FOR_UI 1, so it is the single entry, and its T
        // list 0, 2, 4 comes through unchanged.
        Assert.Equal("VTX_A8", (string)Assert.Single(products)["id"]);
        Assert.Equal(new[] { 0, 2, 4 }, products[0]["pmdt"]["T"].Values<int>());
    }

    [Fact]
    public void SetUpProducts_TakesAGroundOnlySubWithoutRearPoints()
    {
        string pmd = "";
        // A TYPE 11 product with no LIMIT_REAR, no B point and no configs must still load.
        Engine.SetUpProducts("""
            [{"id":"VTX_B8_GO","name":"Ground sub","pmdt":{"i":1,"misc":{"TYPE":11},"MASS":40,"LIMIT_FRONT":1000,
              "H":{"X":0,"Y":-0.5},"G":{"X":-0.3,"Y":-0.25},"L":{"X":0,"Y":-0.25},
              "suspensionPoints":[{"LIMIT":0,"X":0,"Y":-0.5},{"LIMIT":0,"X":-0.6,"Y":-0.5}]}}]
            """, ref pmd);

        string error = string.Empty;
        // The array also uses VTX_A8_BP from the class-wide set, so this test relies on earlier
        // products staying registered after a further SetUpProducts call.
        Assert.True(Engine.SetUpArrays("{\"ArrayId\":1,\"ArrayType\":2,\"IndexOfFirstNonSubWoofer\":1,\"unitsInArray\":[" +
            "{\"ProductId\":\"VTX_B8_GO\",\"AngleLabel\":0},{\"ProductId\":\"VTX_A8_BP\",\"AngleLabel\":0}]}", ref error), error);
    }

    [Fact]
    public void SetUpProducts_TakesABasePlateWithOneConfigurationListedAsAnArray()
    {
        string pmd = "";
        // Same plate as in Products, but each per-configuration value is a one-element array and
        // suspensionPoints is nested one level deeper.
        Engine.SetUpProducts("""
            [{"id":"VTX_A8_BP1","name":"Base plate","pmdt":{"i":[1],"configs":[{"id":1,"fields":{"ANGLE":0}}],"misc":{"TYPE":5,"MAX_BOX":6,"ROOSTER_ANGLE":[0]},
              "MASS":[15],"G":{"X":[-0.25],"Y":[-0.03]},"A":{"X":[-0.25],"Y":[0]},"H":{"X":[0],"Y":[0]},
              "suspensionPoints":[[{"LIMIT":0,"X":0.05,"Y":-0.06},{"LIMIT":0,"X":-0.55,"Y":-0.06}]]}}]
            """, ref pmd);

        // The expected values match the scalar plate in the GroundStack test, so the array form
        // must be read the same way.
        var output = Render(GroundStack(2).Replace("VTX_A8_BP", "VTX_A8_BP1"));

        Assert.Equal(0.36, (double)output["units"][0]["position"]["Z"], 3);
        // 75 = two boxes at 30 plus the plate's 15.
        Assert.Equal(75f, (float)output["otherDetails"]["TotalWeight"]);
    }

    [Fact]
    public void FlownArray_AccumulatesSplayFromTheFrameAngleAndPicksTheRiggingPointAboveTheCoG()
    {
        // Frame with label -5, then boxes labelled 0, 2 and 4, with no cable weight.
        var output = Render(Flown("", 0, 0, 2, 4));
        var details = output["otherDetails"];

        // Each box angle is the previous unit's angle minus its own label: -5, -5 - 0 = -5, -5 - 2
        // = -7, -7 - 4 = -11.
        Assert.Equal(new[] { -5f, -5f, -7f, -11f }, output["units"].Select(u => (float)u["AbsAngleInDeg"]));
        // 110 = frame 20 plus three boxes at 30.
        Assert.Equal(110f, (float)details["TotalWeight"]);
        Assert.Equal("> 10 : 1", (string)details["SafetyFactorString"]);
        // Label 4 is the frame's fourth suspension point, at X -0.2, the same point the pick-point
        // test hangs from.
        Assert.Equal(4, (int)details["angleLabelsForRigging"][0]);
        Assert.True((bool)details["status"]);
    }

    [Theory]
    [InlineData(3, 300, "Cable Point Load Exceeds Load Limit!")]
    [InlineData(3, 700, "Frame Load Exceeds Load Limit!")]
    [InlineData(13, 0, "Configuration exceeds the maximum number of boxes allowed")]
    public void FlownArray_BeyondALimit_ReportsTheLimitAndFailsTheStatus(int boxes, float cableWeight, string expectedError)
    {
        // new int[boxes] gives every box label 0; 13 boxes is one over the frame's MAX_BOX of 12.
        var output = Render(Flown("", cableWeight, new int[boxes]));

        Assert.Contains(expectedError, Errors(output));
        Assert.False((bool)output["otherDetails"]["status"]);
    }

    [Theory]
    [InlineData(1, 2, false)]
    [InlineData(1, 8, true)]
    public void ChosenSuspensionPoints_SplitTheLoadByLeverOnlyWhenTheCoGLiesBetweenThem(int front, int rear, bool coGBetween)
    {
        // front and rear pick frame points by 1-based index: point 1 is at X 0.1, point 2 at X 0
        // and point 8 at X -0.6. Only the 1 and 8 pair is expected to pass.
        var output = Render(Flown(",\"suspensionPoints\":[{\"front\":" + front + "},{\"rear\":" + rear + "}]", 0, 0, 2, 4));
        var details = output["otherDetails"];

        Assert.Equal(coGBetween, (bool)details["status"]);
        if (coGBetween)
        {
            // Lever rule about the points, at the frame angle of -5 degrees.
            double angle = -5 * Math.PI / 180;
            // Horizontal position of each point after rotating (x, 0.05) by the frame angle: x cos
            // a - 0.05 sin a.
            double frontX = 0.1 * Math.Cos(angle) - 0.05 * Math.Sin(angle), rearX = -0.6 * Math.Cos(angle) - 0.05 * Math.Sin(angle);
            // The output keeps the horizontal CoG coordinate under the Y key, so it is compared
            // with the rotated X values of the points.
            double cogX = (double)details["ArrayCoG"]["Y"];
            // Lever rule: the front takes the share of the 110 total set by the CoG's distance
            // from the rear point over the span between the points, rounded to a whole number.
            Assert.Equal(Math.Round(110 * (cogX - rearX) / (frontX - rearX)), (double)details["FrontLoad"], 0);
        }
        else
        {
            // With the CoG outside the chosen pair, the split is refused and reported instead.
            Assert.Contains("Invalid CG Location", Errors(output));
            Assert.Equal("CoG Error", (string)details["SafetyFactorString"]);
        }
    }

    [Fact]
    public void SinglePickPoint_HangsTheArrayWithTheCoGUnderThePoint()
    {
        // Mode 1 with pick_point 4 hangs the array from the single point at X -0.2 instead of from
        // a front and rear pair.
        var output = Render(Flown(",\"suspension_points_mode\":1,\"pick_point\":\"4\"", 0, 0, 2, 4));

        // The frame angle is read back from the output because hanging changes it.
        double angle = (double)output["units"][0]["AbsAngleInDeg"] * Math.PI / 180;
        double pointX = -0.2 * Math.Cos(angle) - 0.05 * Math.Sin(angle);
        // The CoG ends up under the rotated pick point, to two decimals.
        Assert.Equal(pointX, (double)output["otherDetails"]["ArrayCoG"]["Y"], 2);
        // The array turns away from its -5 label to get there.
        Assert.NotEqual(-5, (double)output["units"][0]["AbsAngleInDeg"]);
    }

    [Fact]
    public void NewSinglePointArray_OnAFlippedFrame_HangsFromTheHoleNearestTheCoG()
    {
        string pmd = "";
        // A flipped frame with orientation 1, FLIP_LABELS set, and three points whose front and
        // rear ranges both cover labels 1 to 3.
        Engine.SetUpProducts("""
            [{"id":"VTX_A8_FLIP_AF","name":"Frame","pmdt":{"i":1,"configs":[{"id":1,"fields":{"orientation":1}}],
              "misc":{"TYPE":2,"MAX_BOX":12,"FLIP_LABELS":1,"front_min":1,"front_max":3,"rear_min":1,"rear_max":3},
              "MASS":20,"LIMIT_FRONT":1500,"LIMIT_REAR":1500,"G":{"X":-0.25,"Y":0},"B":{"X":-0.45,"Y":-0.05},"H":{"X":0,"Y":-0.05},"CP":{"LIMIT":200,"X":-0.25,"Y":0.05},
              "suspensionPoints":[{"LIMIT":750,"X":-0.6,"Y":0.05},{"LIMIT":750,"X":-0.5,"Y":0.05},{"LIMIT":750,"X":-0.4,"Y":0.05}]}}]
            """, ref pmd);

        // IsAddArray is added and the frame is swapped for the flipped one; no pick_point is
        // given, so the engine must choose the hole.
        var output = Render(Flown(",\"suspension_points_mode\":1", 0, 0, 2, 4).Replace("{\"ArrayId\":1,", "{\"ArrayId\":1,\"IsAddArray\":true,")
            .Replace("\"VTX_A8_AF\",\"AngleLabel\":-5,\"config\":{\"orientation\":0}", "\"VTX_A8_FLIP_AF\",\"AngleLabel\":-5,\"config\":{\"orientation\":1}"));

        // A front-facing frame lists its holes from the other end, so they run -0.4, -0.5, -0.6. The CoG
        // lies beyond the first of them, so the array hangs from it, which the flipped labels call 3.
        double angle = (double)output["units"][0]["AbsAngleInDeg"] * Math.PI / 180;
        Assert.Equal(3, (int)output["otherDetails"]["angleLabelsForRigging"][0]);
        Assert.Equal(-0.4 * Math.Cos(angle) - 0.05 * Math.Sin(angle), (double)output["otherDetails"]["ArrayCoG"]["Y"], 2);
    }

    [Fact]
    public void CalculateSplay_AimsTheTopAtTheFarEndOfTheAudienceAndSplaysFromTheAllowedAngles()
    {
        var angles = new float[] { 0, 2, 4 };
        float[] Splay(float audienceEnd)
        {
            // A non-acoustic first object with one fixed angle, followed by three boxes that may
            // take 0, 2 or 4.
            var objects = new[] { new ArrayObject { Angles = new float[] { 0 }, isAcousticalUnit = false } }
                .Concat(Enumerable.Range(0, 3).Select(i => new ArrayObject { Angles = angles })).ToArray();
            var plane = new Plane { PlaneType = PlaneTypeEnum.Listening };
            // Only audienceEnd varies between calls, so the two results differ by the far end of
            // the floor alone.
            plane.InitFloor(5, 0, audienceEnd, 2);
            var calcSplay = new CalcSplay();
            // The array document, the objects, the planes and the array position (0, 8) must all
            // be accepted.
            Assert.True(calcSplay.SetUserInput(Flown("", 0, 0, 0, 0), objects, new[] { plane }, new PointF(0, 8)));
            // The out values of CalculateSplay are not checked, only the returned angles.
            return calcSplay.CalculateSplay(0, out _, out _).ToArray();
        }

        var near = Splay(30);
        var far = Splay(60);

        // For the nearer audience the top angle lies between straight down and level.
        Assert.InRange(near[0], -90f, 0f);
        // A farther audience end raises the top angle.
        Assert.True(far[0] > near[0]);
        // From the third returned angle on, each is one of the allowed 0, 2 or 4.
        Assert.All(near.Skip(2), angle => Assert.Contains(angle, angles));
    }

    [Fact]
    public void GroundStack_StacksTheBoxesUpFromTheGroundWithTheTopBoxTilted()
    {
        var output = Render(GroundStack(2));
        var units = output["units"];

        // Units run top box, second box, base plate; only the top box carries label 2.
        Assert.Equal(new[] { 2f, 0f, 0f }, units.Select(u => (float)u["AbsAngleInDeg"]));
        // The second box sits 0.06 up, the depth of the plate's suspension points below its A
        // point.
        Assert.Equal(0.06, (double)units[1]["position"]["Z"], 3);
        // 0.36 = 0.06 + 0.3, the drop from the box's A point to its H point.
        Assert.Equal(0.36, (double)units[0]["position"]["Z"], 3);
        Assert.Equal(75f, (float)output["otherDetails"]["TotalWeight"]);
        Assert.True((bool)output["otherDetails"]["status"]);
    }

    [Fact]
    public void GroundStack_AboveTheBasePlatesBoxLimit_IsReported()
    {
        // Seven boxes is one over the base plate's MAX_BOX of 6.
        var output = Render(GroundStack(7));

        Assert.Contains("Configuration exceeds the maximum number of boxes allowed", Errors(output));
    }

    [Theory]
    [InlineData("{\"ArrayId\":1,\"ArrayType\":1,\"unitsInArray\":[{\"ProductId\":\"VTX_NONE\"},{\"ProductId\":\"VTX_A8\"}]}", "Unknown product type : VTX_NONE")]
    [InlineData("{\"ArrayId\":1,\"ArrayType\":0,\"unitsInArray\":[{\"ProductId\":\"VTX_A8\"}]}", "Unknown Array/Cluster type")]
    public void SetUpArrays_RejectsUnknownProductsAndArrayTypes(string arrayJson, string expectedMessage)
    {
        string error = string.Empty;

        // VTX_NONE was never registered, and ArrayType 0 is neither the flown type 1 nor the
        // ground type 2 used elsewhere; SetUpArrays returns false and puts the reason in error.
        Assert.False(Engine.SetUpArrays(arrayJson, ref error));
        Assert.Contains(expectedMessage, error);
    }

    [Fact]
    public void EaseGllExport_WritesOneElementPerBoxWithTheArrayGainAndDelay()
    {
        // A fresh folder, so the file check cannot pick up output from an earlier run.
        var folder = Directory.CreateTempSubdirectory().FullName;
        var array = JObject.Parse(Flown("", 0, 0, 2, 4));
        foreach (var unit in array["unitsInArray"])
        {
            // Every unit gets the same preset, the frame included.
            unit["Preset"] = "A8_FL";
        }
        // The export document wraps the array with its system, configuration, group and array
        // names, a delay of 1.5 and a gain of -3.
        var export = new JObject { ["ArraysInputs"] = new JArray(new JObject { ["ArrayInputs"] = array,
            ["ArrayInfo"] = JObject.Parse("{\"LoudSpeakerSystemId\":\"S1\",\"Configuration\":\"C\",\"GroupName\":\"G\",\"ArrayName\":\"A\",\"Delay\":1.5,\"Gain\":-3}") }) };
        string error = string.Empty;

        Assert.True(Engine.SetUpArraysForEaseGll(export.ToString(), ref error));
        // Exporting array 1 under project name P must return an empty result.
        Assert.Empty(Engine.ExportEaseGllDataForArray("P", folder, new List<uint> { 1 }));
        // The file name is made from the project, group and array names.
        var lines = File.ReadAllLines(Path.Combine(folder, "P - G - A.xglc"));
        // Three Box Type lines, one for each box; the frame adds none.
        Assert.Equal(3, lines.Count(l => l.Contains("\"Box Type\", \"A8\"")));
        // The array delay is written with two decimals.
        Assert.Contains(lines, l => l.Contains("\"Delay\", 1.50"));
    }
}
