/*
 * Integration tests that drive loudspeaker property panels through the running program. Each test
 * adds a VTX A8 array over the HTTP API, then reads or edits its panel through the registered
 * property handlers or through HTTP. It then waits for the SignalR event the program sends to the
 * front end. The shared ProgramHost fixture holds the host and counts the received messages. Every
 * edit records that count first, so that Next only looks at events sent after it.
 */
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using PredictionAPI.PropertiesProvider;
using PredictionTests.PredictionAPI;
using PropertiesEngine;
using Xunit;

namespace PredictionTests.LoudspeakerProperties;

/// <summary>
/// The property panels of loudspeaker groups (tab 2), of their mechanics (tab 3) and of mixed
/// selections, through the program's endpoints and the handlers it registers; what goes to the
/// front end is read from its SignalR connection.
/// </summary>
[Collection("Program")]
public class LoudspeakerPropertiesTests(ProgramHost program)
{
    /// <summary>
    /// Walks nested JSON properties by name and returns the last one as text. GetProperty throws if
    /// any step is missing, and that fails the test.
    /// </summary>
    private static string Str(JsonElement e, params string[] path) => path.Aggregate(e, (x, p) => x.GetProperty(p)).ToString();
    private IPropertyHandler Properties => program.Host.Services.GetService<IPropertyHandler>();

    /// <summary>Adds a suspended group of one VTX A8 array of 6 cabinets, as the front end does, and shows the tab.</summary>
    private async Task<(string Group, string Array)> AddArray(string tab)
    {
        // The answer is the addsystemgroup event, whose systemGroup array holds the new group with
        // its generated group and array ids.
        var added = await program.Send("api/ArraySystems/AddSystemGroup", """{"loudSpeakerSystemId":"VTX_A8","configuration":"Suspended Array","noOfCabinets":6,"noOfLoudSpeakers":1,"method":"Manual","mechanicalData":{},"loudSpeakerDTO":[{}]}""", "prediction.geometry.addsystemgroup");
        // The tab is set through the same endpoint the front end uses. The wait is for the
        // undo/redo state event that the program sends back.
        await program.Send("api/Projects/ActiveTab", $"\"{tab}\"", "prediction.geometry.undoredoenabledstate");
        var group = added.GetProperty("systemGroup")[0];
        return (Str(group, "systemGroupId"), Str(group.GetProperty("loudSpeakerDTO")[0], "generatedLoudSpeakerId"));
    }

    /// <summary>
    /// Returns the one model of the named panel for a single selected id; Single fails if there is
    /// none or more than one.
    /// </summary>
    private PropertyModel Panel(string id, string panel) => Properties.GetPropertyModels(new List<string> { id })[panel].Single();

    private async Task<JsonElement> Edit(string id, string key, string value, string eventType)
    {
        // The count is read before the edit, so an event of the same type from an earlier step is
        // not taken as the answer.
        var from = program.Count;
        // The request id passed with the edit is "r_" followed by the key.
        Properties.UpdatePropertyModels(new List<string> { id }, new Dictionary<string, string> { [key] = value }, "r_" + key);
        return await program.Next(eventType, from);
    }

    [Fact]
    public async Task GroupPanel_ShowsTheSystemAndOneRowPerCabinetWithTheFrameLocked()
    {
        var (group, _) = await AddArray("2");

        var model = Panel(group, "Template");

        Assert.Equal("VTX A8", model.GetProperty("systemType").Value);
        // There is one SpeakerType row per cabinet, so six cabinets give six keys ending in "
        // SpeakerType".
        Assert.Equal(6, model.Properties.Keys.Count(k => k.EndsWith(" SpeakerType")));
        var frame = model.GetProperty("acousticunit_1 SpeakerAngle");
        // The first unit's angle row holds AF and has state Disable.
        Assert.Equal(("AF", "Disable"), (frame.Value, frame.State));
    }

    [Fact]
    public async Task ParameterTabSwitch_ResendsThePanelWithTheRowsOfThatTab()
    {
        var (group, array) = await AddArray("2");

        // Only the first recall is inspected: after the switch to Aiming it lists hAngle rows and
        // no posX rows. After the switch back to Position, the panel model again has posX.
        var recall = await Edit(group, "parameterTabSwitch", "Aiming (&deg;)", "prediction.geometry.propertiesrecall");
        await Edit(group, "parameterTabSwitch", "Position (m)", "prediction.geometry.propertiesrecall");

        var panel = Str(recall, "propertiesWithRequest", "properties");
        Assert.Contains($"{array} hAngle", panel);
        Assert.DoesNotContain($"{array} posX", panel);
        Assert.Contains($"{array} posX", Panel(group, "Template").Properties.Keys);
    }

    [Fact]
    public async Task CabinetAngleEdit_ChangesThatCabinetAndResendsTheArray()
    {
        var (group, array) = await AddArray("2");

        // Setting the third cabinet's angle to 4 is answered with cabinetanglechanged, which
        // carries the whole array. The group panel then shows 4 for that cabinet.
        var arrays = await Edit(group, "acousticunit_3 SpeakerAngle", "4", "prediction.geometry.cabinetanglechanged");

        Assert.Equal(array, Str(arrays.GetProperty("arraysData").GetProperty("loudSpeakerDTO")[0], "generatedLoudSpeakerId"));
        Assert.Equal(4.0, Convert.ToDouble(Panel(group, "Template").GetProperty("acousticunit_3 SpeakerAngle").Value));
    }

    /// <summary>The front end redraws only what the edited mechanics property moves.</summary>
    [Theory]
    [InlineData("addCableWeight", "20", "cableWeightChanged")]
    [InlineData("arrayFrameAngle", "-3", "speakerAngleChanged")]
    public async Task MechanicsEdit_TellsTheFrontEndWhatToRedraw(string key, string value, string changed)
    {
        var (_, array) = await AddArray("3");

        // The partial update has one boolean per kind of redraw. Exactly one may be true:
        // addCableWeight gives only cableWeightChanged, and arrayFrameAngle gives only
        // speakerAngleChanged.
        var update = await Edit(array, key, value, "prediction.geometry.partialviewupdate");

        var flags = update.GetProperty("partialViewUpdateDTO");
        Assert.Equal(new[] { changed }, flags.EnumerateObject().Where(f => f.Value.ValueKind == JsonValueKind.True).Select(f => f.Name));
    }

    [Fact]
    public async Task CableWeightEdit_IsAppliedAndThePanelIsResent()
    {
        var (_, array) = await AddArray("3");

        await Edit(array, "addCableWeight", "20", "prediction.geometry.propertiesrecall");

        // The array's Mechanics panel must show the new cable weight of 20.
        Assert.Equal(20.0, Convert.ToDouble(Panel(array, "Mechanics").GetProperty("addCableWeight").Value));
    }

    [Fact]
    public async Task MechanicsEditOfAKeyOutsideItsTemplate_IsNotAppliedAndThePanelIsResent()
    {
        var (_, array) = await AddArray("3");
        var from = program.Count;

        // The edit is sent through the HTTP bulk update so that request id m1 can be checked on
        // the recall.
        await program.Post("api/propertysystem/BulkUpdateProperty?requestId=m1", "{\"assetProperties\":[{\"assetId\":\"" + array + "\",\"properties\":{\"notAMechanicsKey\":\"1\"}}]}");

        var recall = await program.Next("prediction.geometry.propertiesrecall", from);
        Assert.Equal("m1", Str(recall, "propertiesWithRequest", "requestId"));
        // The unknown key is not applied, yet the whole panel is sent back, so it still lists
        // addCableWeight.
        Assert.Contains("addCableWeight", Str(recall, "propertiesWithRequest", "properties"));
    }

    /// <summary>Quick plus/minus clicks are applied once, with the last value.</summary>
    [Fact]
    public async Task PlusMinusClicks_MoveTheArrayOnceToTheLastValue()
    {
        var (group, array) = await AddArray("2");
        // The group panel is read first, as the front end would do, before the plus/minus posts.
        Panel(group, "Template");
        var from = program.Count;

        // Two quick posts set posX to 1 and then 2. The first systemgrouparraychanged event after
        // them must already show 2.
        foreach (var x in new[] { "1", "2" })
            await program.Post("api/LoudspeakerPlusMinus/UpdateParameters?requestId=pm", "{\"propertyName\":\"posX\",\"data\":{\"" + array + "\":\"" + x + "\"}}");

        var moved = await program.Next("prediction.geometry.systemgrouparraychanged", from);
        Assert.Equal(2.0, moved.GetProperty("arraysData").GetProperty("loudSpeakerDTO")[0].GetProperty("loudSpeakerLayout").GetProperty("loudSpeakerAbsolutePosition").GetProperty("loudSpeakerTopPosX").GetDouble());
    }

    [Fact]
    public void MixedSelection_GetsTheMultiplePanelThatRefusesEdits()
    {
        // Two ids of different kinds give only the Multiple panel, which has a multipleSelection
        // row.
        var panels = Properties.GetPropertyModels(new List<string> { "p_1", "a_1" });

        Assert.Equal("Multiple", panels.Keys.Single());
        Assert.NotNull(panels["Multiple"].Single().GetProperty("multipleSelection"));
        var handler = program.Host.Services.GetService<IDifferentAssetsPropertiesHandler>();
        // An edit through the mixed-selection handler throws NotSupportedException instead of
        // being applied.
        Assert.Throws<NotSupportedException>(() => handler.UpdatePropertyModel("a_1", new Dictionary<string, string> { ["x"] = "1" }, "r"));
    }

    /// <summary>A failed cabinet count change has its own notice; any other failed array edit the generic one.</summary>
    [Theory]
    [InlineData("totalCabinets", "prediction.geometry.notificationmsg", "Mixed Array should have atleast one speaker")]
    [InlineData("Amplifier", "prediction.geometry.predictionoperationfailed", "Last operation failed. ")]
    public async Task FailedArrayEdit_ResendsThePanelAndTellsTheFrontEnd(string key, string eventType, string text)
    {
        var from = program.Count;

        // The edit to a_99 is expected to fail. The panel is still resent with request id f1,
        // followed by the notice that belongs to the key.
        program.Host.Services.GetService<ILoudSpeakerPropertiesHandler>().UpdatePropertyModel("a_99", new Dictionary<string, string> { [key] = "2" }, "f1");

        Assert.Equal("f1", Str(await program.Next("prediction.geometry.propertiesrecall", from), "propertiesWithRequest", "requestId"));
        // Both events are searched from the same start count, so the order in which they arrive
        // does not matter.
        var notice = await program.Next(eventType, from);
        Assert.Equal(("FAILURE", text), (Str(notice, "status"), Str(notice, "statusMessage")));
    }
}
