/*
 * Integration tests that call the VenueSynthesisService services resolved from the running
 * program's container, so the services share one set of project state. CreateVenue loads planes
 * through the venue service. AddSystemGroup adds a group of six-cabinet suspended arrays in the
 * same two steps the front end triggers. Tests then drive tag hide and solo, copy and paste,
 * deletion, environment settings, save and open, undo, SPL panel settings, array transforms,
 * circuit grouping, spacing and cabinet gain, and check the results through the same services.
 */
using Microsoft.Extensions.DependencyInjection;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Projects;
using PredictionDTO.UndoRedoDTO;
using PredictionDTO.Tags;
using PredictionTests.PredictionAPI;
using Utilities;
using VenueSynthesisService.Interfaces;
using Xunit;

namespace PredictionTests.VenueSynthesisService;

/// <summary>VenueSynthesisService's services as the running program resolves them from its container, each test on a new project.</summary>
[Collection("Program")]
public class ServiceTests
{
    private readonly IServiceProvider _program;

    public ServiceTests(ProgramHost program)
    {
        _program = program.Host.Services;
        var projects = Get<IProjectsService>();
        // The transaction is cleared before a new project is created, so state left by an earlier
        // test in the collection does not carry over.
        projects.ClearTransaction();
        projects.CreateNewProjectTransaction();
    }

    private T Get<T>() => _program.GetRequiredService<T>();

    /// <summary>A venue of one triangle plane per id, each in the tag given.</summary>
    private static void CreateVenue(IVenueService venue, params (string PlaneId, string TagId)[] planes)
    {
        var threeJs = new ThreeJs();
        foreach (var (planeId, tagId) in planes)
        {
            var vertexIds = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                // Vertex ids are numbered by the running vertex count, so they stay unique across
                // planes: the first plane gets v_1 to v_3 and the second v_4 to v_6. Coordinates
                // (i, i*i, 0) give the non-collinear points (0,0), (1,1) and (2,4).
                var vertex = new ThreeJsVertex { Id = $"v_{threeJs.Vertices.Count + 1}", Value = new() { i, i * i, 0 } };
                threeJs.Vertices[vertex.Id] = vertex;
                vertexIds.Add(vertex.Id);
            }
            // The triangulation repeats the three vertex ids, so each plane is one triangle of
            // type 1.
            threeJs.PlaneDataCollection[planeId] = new ThreeJsPlaneData { Id = planeId, Value = vertexIds, TriangulatedValues = string.Join(",", vertexIds), TagId = tagId, Type = 1 };
        }
        venue.CreateVenueTransaction(threeJs, new());
    }

    [Fact]
    public void HidingAFolderHidesThePlanesOfTheTagsInIt()
    {
        var tags = Get<ITagsService>();
        tags.CreateTagOrFolderTransaction(new CreateTagRequest { TagCategory = TagCategory.FOLDER.ToString() }, out var folder, out _);
        // The new tag is placed inside the folder through ParentId.
        tags.CreateTagOrFolderTransaction(new CreateTagRequest { TagCategory = TagCategory.TAG.ToString(), ParentId = folder.Id }, out var tag, out var isTag);
        // p_1 sits in the nested tag, while p_2 sits in t_1, outside the folder.
        CreateVenue(Get<IVenueService>(), ("p_1", tag.Id), ("p_2", "t_1"));

        // Only the folder id is given; p_1 is hidden through the tag nested in it, and p_2 is not.
        var hidden = tags.HideTagOrFolderTransaction(new HideTagRequest { IsHidden = true, TagData = { new BaseTag { Id = folder.Id } } });

        Assert.True(isTag);
        Assert.Contains("p_1", hidden);
        Assert.DoesNotContain("p_2", hidden);
    }

    [Fact]
    public void TurningSoloOffAfterSoloingASecondTagShowsTheTagsAsBeforeSolo()
    {
        var tags = Get<ITagsService>();
        tags.CreateTagOrFolderTransaction(new CreateTagRequest { TagCategory = TagCategory.TAG.ToString() }, out var first, out _);
        tags.CreateTagOrFolderTransaction(new CreateTagRequest { TagCategory = TagCategory.TAG.ToString() }, out var second, out _);

        // Solo the first tag, solo the second, then unsolo the second. Every tag, including t_1,
        // must end shown, as before any solo, rather than left in the first solo's state.
        tags.SoloTagOrFolderTransaction(new SoloTagRequest { IsSolo = true, TagData = new BaseTag { Id = first.Id } }, out _, out _);
        tags.SoloTagOrFolderTransaction(new SoloTagRequest { IsSolo = true, TagData = new BaseTag { Id = second.Id } }, out _, out _);
        tags.SoloTagOrFolderTransaction(new SoloTagRequest { IsSolo = false, TagData = new BaseTag { Id = second.Id } }, out _, out _);

        Assert.All(new[] { "t_1", first.Id, second.Id }, id => Assert.Equal(ButtonState.Off, tags.GetTag(id).IsHidden));
    }

    [Fact]
    public void PastingCopiedPlanesGivesThemNewIds()
    {
        CreateVenue(Get<IVenueService>(), ("p_1", "t_1"), ("p_2", "t_1"));
        var operations = Get<IOperationsService>();

        // Only p_1 is copied; the second list is empty.
        operations.CopyRequest(new List<string> { "p_1" }, new List<string>());
        // Pasting into t_1 yields one plane whose id differs from p_1.
        var pasted = operations.PasteHereTransaction("t_1");

        Assert.Single(pasted.PlaneDataCollection);
        Assert.DoesNotContain("p_1", pasted.PlaneDataCollection.Keys);
    }

    [Fact]
    public void DeletingAPlaneLeavesTheOthersInTheVenue()
    {
        CreateVenue(Get<IVenueService>(), ("p_1", "t_1"), ("p_2", "t_1"));

        // The returned data holds only the deleted planes.
        var deleted = Get<IGeometryService>().DeletePlanesTransaction(new List<string> { "p_1" });

        Assert.Equal(new[] { "p_1" }, deleted.PlaneDataCollection.Keys);
        Assert.Equal(new[] { "p_2" }, Get<IVenueService>().GetThreeJsDataFromVenue().PlaneDataCollection.Keys);
    }

    [Theory]
    [InlineData("{\"currentValues\":{\"Humidity\":35,\"Temperature\":18,\"AirAbsorption\":0,\"AtmosphericPressure\":100000,\"SoundSpeed\":342}}", true, 35)]
    [InlineData("{\"currentValues\":", false, 50)]
    public void EnvironmentSettingsAreTakenOnlyFromValidJson(string content, bool isSet, double humidity)
    {
        var settings = Get<IProjectSettingsService>();

        Assert.Equal(isSet, settings.SetEnvironmentSettings(content));
        Assert.Equal(humidity, settings.GetEnvironmentSettings().EnvironmentSettings.Humidity);
    }

    [Fact]
    public void SavingThenOpeningAProjectKeepsItsVenueAndSystemGroups()
    {
        var projects = Get<IProjectsService>();
        CreateVenue(Get<IVenueService>(), ("p_1", "t_1"), ("p_2", "t_1"));
        var group = AddSystemGroup();
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsyn");

        // Clearing between save and open means the plane and group ids seen afterwards can only
        // come from the file, and the empty check confirms the clear took effect.
        Assert.Equal("SUCCESS", projects.SaveProject(new SaveProjectDTO { FilePath = file, VenueName = "Hall" }, false));
        projects.ClearTransaction();
        Assert.Empty(Get<IArraySystemsService>().GetAllSystemGroupIds());
        var opened = projects.OpenProjectTransaction(file, out var project, out var model, out _, out var isNewer, false);
        // InitiateAcoustics is called with the opened model before the group ids are read back.
        projects.InitiateAcoustics(model);

        Assert.False(isNewer);
        Assert.Equal(Path.GetFileName(file), project.FileName);
        // The keys are sorted so the check does not depend on dictionary order.
        Assert.Equal(new[] { "p_1", "p_2" }, opened.PlaneDataCollection.Keys.Order());
        Assert.Equal(new[] { group.SystemGroupId }, Get<IArraySystemsService>().GetAllSystemGroupIds());
    }

    [Fact]
    public void AProjectFromBefore4_7WithoutACircuitGroupListOpens()
    {
        var projects = Get<IProjectsService>();
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsyn");
        // An empty project is saved and reopened to get its model, which is then rewritten as an
        // older file.
        Assert.Equal("SUCCESS", projects.SaveProject(new SaveProjectDTO { FilePath = file, VenueName = "Hall" }, false));
        projects.OpenProjectTransaction(file, out _, out var saved, out _, out _, false);
        saved.Version = new Version("4.6.0.0");
        saved.AcousticUnitCircuitGroupModel = null;
        File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(saved));
        projects.ClearTransaction();

        var opened = projects.OpenProjectTransaction(file, out var project, out _, out _, out _, false);
        // The file is deleted before the assertions, so a failing assertion does not leave it
        // behind.
        File.Delete(file);

        Assert.NotNull(opened);
        Assert.Equal(Path.GetFileName(file), project.FileName);
    }

    [Fact]
    public void UndoTakesAPlanePropertyChangeBack()
    {
        var undoRedo = Get<IUndoRedoService>();
        CreateVenue(Get<IVenueService>(), ("p_1", "t_1"));
        // A base snapshot taken before the change gives the undo of snapshot "1" a state to return
        // to.
        undoRedo.CreateUndoRedoBaseSnapshot();
        Get<IGeometryService>().UpdateBulkPlanePropertyTransaction(new List<string> { "p_1" }, "planeType", "Architectural");
        undoRedo.CreateNewSnapshot("1", "Updated Plane Type: Architectural");

        // Architectural is plane type 2; the plane was created as type 1.
        Assert.Equal(2, Get<IGeometryService>().GetPlaneDetails("p_1").Type);
        Assert.Equal("SUCCESS", undoRedo.Undo(new UndoRedoData("1", null, null, null), 0));
        Assert.Equal(1, Get<IGeometryService>().GetPlaneDetails("p_1").Type);
    }

    [Theory]
    [InlineData(DirectSPLTrigger.DirectSpl, 1)]
    [InlineData(DirectSPLTrigger.DelaySpread, 2)]
    [InlineData(DirectSPLTrigger.MeldavelMapping, 3)]
    public void EachSplTriggerSendsTheSettingsOfItsOwnPanel(DirectSPLTrigger trigger, double gain)
    {
        Get<IDirectSPLService>().SetDirectSPLSettings(new SPLSettingsDTO { Gain = 1 });
        Get<IDelaySpreadService>().SetDelaySpreadSettings(new SPLSettingsDTO { Gain = 2 });
        Get<IMeldavelMappingService>().SetMeldavelMappingSettings(new SPLSettingsDTO { Gain = 3 });

        Assert.Equal(gain, Get<ISPLService>().GetSPLSettingsACE(trigger).Gain);
    }

    /// <summary>A suspended group of VTX A8 arrays of six cabinets (one by default), added as the front end asks for it (ArraySystemsHandler).</summary>
    private SystemGroupDTO AddSystemGroup(int arrays = 1)
    {
        // MechanicalData starts empty.
        var group = new SystemGroupDTO { LoudSpeakerSystemId = "VTX_A8", Configuration = "Suspended Array", NoOfLoudSpeakers = arrays, NoOfCabinets = 6, MechanicalData = new() };
        // Each array starts blank; its generated id is read from the DTO after the add.
        group.LoudSpeakerDTO.AddRange(Enumerable.Range(0, arrays).Select(_ => new LoudSpeakerDTO()));
        Get<IArraySystemsService>().AddSystemGroupTransaction(group);
        // Post-processing runs second, on the same DTO, after the add transaction.
        Get<IArraySystemsService>().PostProcessingAddSystemsGrpTransaction(group);
        return group;
    }

    [Fact]
    public void ASystemGroupIsAddedMovedAndDeleted()
    {
        var arrays = Get<IArraySystemsService>();

        var group = AddSystemGroup();
        var arrayId = group.LoudSpeakerDTO[0].GeneratedLoudSpeakerId;
        Assert.Equal(new[] { group.SystemGroupId }, arrays.GetAllSystemGroupIds());
        Assert.Equal(new[] { arrayId }, arrays.GetAllSystemGroupArrayIds());

        // The array's top is moved to (3, 4, 8), and the absolute position must read back exactly
        // those values.
        arrays.TransformArraysTransaction(new() { new TransformArraysDto { GeneratedLoudSpeakerId = arrayId, LoudSpeakerTopPosX = 3, LoudSpeakerTopPosY = 4, LoudSpeakerTopPosZ = 8 } }, "Move", false, out _);
        var position = arrays.GetLoudspeaker(arrayId).LoudSpeakerLayout.LoudSpeakerAbsolutePosition;
        Assert.Equal((3d, 4d, 8d), (position.LoudSpeakerTopPosX, position.LoudSpeakerTopPosY, position.LoudSpeakerTopPosZ));

        // Deleting the group empties both the group list and the array list.
        arrays.DeleteSystemGroupTransaction(new() { group.SystemGroupId });
        Assert.Empty(arrays.GetAllSystemGroupIds());
        Assert.Empty(arrays.GetAllSystemGroupArrayIds());
    }

    [Fact]
    public void RemovingTwoOfThreeGroupedCabinetsLeavesEachOnItsOwnCircuit()
    {
        var array = AddSystemGroup().LoudSpeakerDTO[0];
        var circuits = Get<ICircuitGroupService>();
        // The first three cabinets are grouped onto one circuit first.
        circuits.AddTransaction(array.GeneratedLoudSpeakerId, new() { "acousticunit_1", "acousticunit_2", "acousticunit_3" });

        // Removing two of the three leaves every cabinet on its own circuit, so the six cabinets
        // by position read circuits 1 to 6.
        circuits.RemoveTransaction(array.GeneratedLoudSpeakerId, new() { "acousticunit_1", "acousticunit_2" });

        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Get<IArraySystemsService>().GetCircuitGroupInfo(array.UniqueMechanicalId).OrderBy(x => x.Position).Select(x => x.CircuitId));
    }

    [Fact]
    public void EdgeToEdgeSpacingOfThreeArraysIsSymmetricAboutTheGroupCentre()
    {
        // Three arrays are spaced edge to edge 2 apart around a bottom centre X of 0.
        var group = AddSystemGroup(3);
        group.SpacingMethod = "Edge to Edge";
        group.LoudSpeakerSpacing = 2;
        group.CenterPositions = new ArrayCenterPositions { TopX = 5, BottomX = 0 };

        Get<ILoudSpeakerSpacingPropertyService>().UpdateLoudspeakerPositions(group);

        var x = group.LoudSpeakerDTO.Select(a => a.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX).ToList();
        // With the centre at 0, the outer arrays mirror each other, so x0 equals -x2 to six
        // decimal places.
        Assert.Equal(x[0], -x[2], 6);
    }

    [Fact]
    public void ACabinetThatNoGainResponseMatchesGetsAnEmptyGainCell()
    {
        // The only response is for acousticunit_1.
        var responses = new List<UnitRelativeResponseDTO> { new() { MechanicalUnitId = "acousticunit_1", CircuitGrouping = 1, Gain = 3 } };

        // acousticunit_2 has no matching response, so its gain cell has no value.
        var cell = Get<ILoudSpeakerPropertiesService>().GetCabinetGain(new() { new PredictionDTO.Mechanics.AcousticUnitModel { AcousticUnitId = "acousticunit_2" } }, responses, 0);

        Assert.Null(cell.Value);
    }
}
