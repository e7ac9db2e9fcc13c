/*
 * Integration tests that resolve handlers from the program's container, call them with JSON
 * strings as the front end would, and wait for each reply on the recording service by event name.
 * Sends notes the message count before a request, so earlier messages of the same event type
 * cannot satisfy a later wait. AddPlane and AddArray build minimal inputs through the real
 * handlers and return the ids those handlers generate. Several tests pin which failure message
 * wins when more than one input is missing.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionTests.PredictionAPI;
using Utilities;
using Xunit;

namespace PredictionTests.PredictionAPIHandler;

/// <summary>
/// The handlers as the program registers them (its own container), each test on a new project;
/// what a handler sends is read from the test's recording ISignalRService.
/// </summary>
[Collection("Program")]
public class HandlerTests
{
    /// <summary>
    /// The host comes from the Program collection, so its service container and message record are
    /// shared by every test in that collection.
    /// </summary>
    private readonly ProgramHost _program;
    private RecordingSignalR Sent => _program.Sent;

    public HandlerTests(ProgramHost program)
    {
        _program = program;
        // A constructor cannot await, so Wait blocks until the new project's details arrive before
        // the test body runs.
        Sends<ProjectDetailsResponseDto>("prediction.geometry.projectdetails", () => Get<IProjectsHandler>().CreateNewProjectRequest()).Wait();
    }

    private T Get<T>() => _program.Host.Services.GetRequiredService<T>();

    /// <summary>Runs the request and returns the first message of the event type it sends.</summary>
    private async Task<T> Sends<T>(string eventType, Action request, Func<T, bool> match = null) where T : FEResponseDTO
    {
        // Only messages recorded from this index on are searched.
        var from = Sent.Count;
        request();
        return await Sent.Next(eventType, from, match);
    }

    /// <summary>Adds a 4 m x 2 m floor plane of the type through the planes handler; returns its id.</summary>
    private async Task<string> AddPlane(int type)
    {
        var threeJs = new ThreeJs();
        // The corners span a 4 m by 2 m rectangle at height 0.
        double[][] corners = [[0, 0, 0], [4, 0, 0], [4, 2, 0], [0, 2, 0]];
        for (var i = 0; i < corners.Length; i++)
        {
            // The vertex and plane ids are temporary; the plane's real id is read from the
            // handler's response instead of being assumed to be tmp_p.
            threeJs.Vertices["tmp_v" + i] = new ThreeJsVertex { Id = "tmp_v" + i };
            threeJs.Vertices["tmp_v" + i].Value.AddRange(corners[i]);
        }
        // The triangulation splits the rectangle into two triangles, v0-v1-v2 and v0-v2-v3.
        threeJs.PlaneDataCollection["tmp_p"] = new ThreeJsPlaneData
        {
            Id = "tmp_p", Type = type, ListeningHeightType = "Seated", Value = ["tmp_v0", "tmp_v1", "tmp_v2", "tmp_v3"], TriangulatedValues = "tmp_v0,tmp_v1,tmp_v2,tmp_v0,tmp_v2,tmp_v3"
        };
        var updated = await Sends<ThreeJsDataResponseDTO>("prediction.geometry.updateplanes", () => Get<IPlanesHandler>().GeometryRequest(threeJs, "Add Plane"));
        Assert.Equal("SUCCESS", updated.Status);
        return updated.Data.PlaneDataCollection.Keys.Single();
    }

    /// <summary>Adds a group of one suspended array of 6 x VTX A8 through the array systems handler.</summary>
    private async Task<(string Group, string Array)> AddArray()
    {
        // The group is serialized because the handler takes a JSON string. It holds one array of
        // six cabinets.
        var group = new SystemGroupDTO
        {
            LoudSpeakerSystemId = "VTX_A8", Configuration = "Suspended Array", NoOfLoudSpeakers = 1, NoOfCabinets = 6, MechanicalData = [],
            LoudSpeakerDTO = [new LoudSpeakerDTO { NoOfCabinets = 6 }]
        };
        var added = await Sends<SystemGroupResponseDTO>("prediction.geometry.addsystemgroup",
            () => Get<IArraySystemsHandler>().AddSystemGroupRequest(JsonConvert.SerializeObject(group), "Add"));
        return (added.SystemGroup[0].SystemGroupId, added.SystemGroup[0].LoudSpeakerDTO[0].GeneratedLoudSpeakerId);
    }

    [Fact]
    public async Task ProjectsSaveAndOpenTheVenueAndNameTheProjectAfterTheFile()
    {
        var planeId = await AddPlane(1);
        // A GUID file name in the temp folder keeps runs from colliding.
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsyn");
        var projects = Get<IProjectsHandler>();

        var details = await Sends<ProjectDetailsResponseDto>("prediction.geometry.projectdetails",
            () => projects.SaveProjectRequest($$"""{"filePath":"{{file}}","imageData":"","venueName":"Hall"}""", false));
        Assert.Equal("Hall", details.Data.ProjectName);
        // Searching from index 0 finds the save confirmation whether it was sent before or after
        // the project details.
        await Sent.Next<FEResponseDTO>("prediction.geometry.saveproject", 0, m => m.Status == "SUCCESS");
        // Starting a new project clears the venue, so the plane seen after opening must come from
        // the file.
        await Sends<ProjectDetailsResponseDto>("prediction.geometry.projectdetails", projects.CreateNewProjectRequest);

        var opened = await Sends<ThreeJsDataResponseDTO>("prediction.geometry.openproject",
            () => projects.OpenProjectRequest($$"""{"filePath":"{{file}}"}"""));
        Assert.Equal([planeId], opened.Data.PlaneDataCollection.Keys);
        File.Delete(file);
    }

    /// <summary>
    /// With no planes, the plane warning appears. With one audience plane (type 1), the
    /// sound-source warning appears, so planes are checked first.
    /// </summary>
    [Theory]
    [InlineData(0, "Add and enable the visibility of at least one Plane with a type matching the Plane mapping options selection")]
    [InlineData(1, "Unmute and enable the visibility of at least one sound source in the Venue")]
    public async Task DirectSplWithNothingToMapWarnsOfTheMissingPlaneFirst(int audiencePlanes, string warning)
    {
        if (audiencePlanes > 0) await AddPlane(1);

        var reply = await Sends<DirectSPLResponseDTO>("prediction.geometry.directspldata",
            () => Get<IDirectSPLHandler>().SetDirectSPLSettingsRequest("""{"autoCalculate":true}"""));

        Assert.Equal(("FAILURE", warning), (reply.Status, reply.StatusMessage));
    }

    [Fact]
    public async Task TagsCreatedFromASelectedPlaneMoveItAndAnswerWithTheMoveInsteadOfTheNewTag()
    {
        var planeId = await AddPlane(2);

        // The reply arrives on the deletetag event as a move of the plane into the new tag, not as
        // a create message.
        var moved = await Sends<UpdateTagResponseDto>("prediction.geometry.deletetag",
            () => Get<ITagsHandler>().CreateTagOrFolderRequest($$"""{"tagCategory":"TAG","parentId":"t_0","geometryIds":["{{planeId}}"]}"""));

        Assert.Equal([planeId], moved.Data.ImpactedPlaneIds);
        Assert.StartsWith("t_", moved.Data.TargetTagId);
    }

    [Theory]
    [InlineData("/nonexistent-folder", "Access to the folder is denied.")]
    [InlineData("", "No valid Arrays to Export")]
    public async Task ExportOfArraysNeedsAWritableFolderAndArrays(string folder, string failure)
    {
        folder = folder == "" ? Path.GetTempPath() : folder;

        var note = await Sends<FEResponseDTO>("prediction.geometry.notificationmsg",
            () => Get<IExportHandler>().DxfExport($$$"""{"path":"{{{folder}}}","data":{"exportAllGroups":true,"format":"DXF"}}"""));

        Assert.Equal(("FAILURE", failure), (note.Status, note.StatusMessage));
    }

    [Fact]
    public async Task ImportOfAFileThatCannotBeReadReportsTheFailure()
    {
        var reply = await Sends<ThreeJsDataResponseDTO>("prediction.geometry.geometrydata",
            () => Get<IImportHandler>().LoadVenueRequest("""{"filePath":"/nonexistent-folder/hall.obj","importFrom":"venue"}"""));

        // On failure the reply carries no data.
        Assert.Equal(("FAILURE", "Import failed. "), (reply.Status, reply.StatusMessage));
        Assert.Null(reply.Data);
    }

    [Fact]
    public async Task ImageImportOfAPdfThatCannotBeReadReportsTheFailure()
    {
        // LoadImage returns its reply directly, so it is awaited instead of read from the record.
        var reply = await Get<IImportHandler>().LoadImage("""{"filePath":"/nonexistent-folder/plan.pdf"}""");

        Assert.Equal(("FAILURE", "Import failed. Unable to convert PDF to image. "), (reply.Status, reply.StatusMessage));
    }

    /// <summary>
    /// Operation 0 (mute) is answered on the mute event and also changes cabinet state. Operation 1
    /// (hide) is answered on the hide event and does not.
    /// </summary>
    [Theory]
    [InlineData(0, "prediction.geometry.systemgroupmute", true)]
    [InlineData(1, "prediction.geometry.systemgrouphide", false)]
    public async Task ArraySystemsMuteAlsoMutesTheCabinetsButHideDoesNot(int operation, string answer, bool cabinetsChange)
    {
        var arrays = Get<IArraySystemsHandler>();
        var (groupId, _) = await AddArray();

        // Counting from here ignores any cabinet messages sent while the array was being added.
        var from = Sent.Count;
        var state = await Sends<SystemGroupOperationsResponseDTO>(answer,
            () => arrays.SystemGroupOperationRequest($$"""{"state":true,"operationType":{{operation}},"systemGroupIDs":["{{groupId}}"]}""", "Action"));

        Assert.Equal(ButtonState.On, state.Data.GroupsState[groupId]);
        // The fixed pause gives a later cabinet message time to arrive before the record is
        // checked once.
        await Task.Delay(500);
        Assert.Equal(cabinetsChange, Sent.Any<FEResponseDTO>(from, m => m.EventTypeName == "prediction.geometry.cabinetsmutesolostatechange"));
    }

    /// <summary>
    /// With nothing selected, the array warning appears even though there is no audience plane
    /// either. Only once an array is selected does the audience warning show.
    /// </summary>
    [Theory]
    [InlineData(false, "Select Arrays to Optimize")]
    [InlineData(true, "Add and enable the visibility of at least one Audience Plane to run Delay Optimizer")]
    public async Task DelayOptimizerWarnsOfMissingArraysBeforeMissingAudience(bool withArray, string warning)
    {
        // Without an array, the tuple stays default and is not read.
        var selection = withArray ? await AddArray() : default;

        var reply = await Sends<FEResponseDTO>("prediction.geometry.delayoptimizerdata",
            () => Get<IDelayOptimizerHandler>().Optimize(withArray ? $$"""{"{{selection.Group}}":["{{selection.Array}}"]}""" : "{}"));

        Assert.Equal(("FAILURE", warning), (reply.Status, reply.StatusMessage));
    }
}
