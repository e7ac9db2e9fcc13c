/*
 * Exercises the property handler against geometry created through the host's own services. Each
 * test builds planes, spat heads, tags or straight objects, then either reads a panel with
 * GetPropertyModels, whose result is keyed by panel name, or writes values with
 * UpdatePropertyModels. Writes are checked in one of two ways: by polling the owning service until
 * the value changes, or by awaiting a named message the host receives after a recorded count.
 * Tests share one host through the collection, so each test works only with the ids it creates.
 */
using Microsoft.Extensions.DependencyInjection;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.Tags;
using PredictionDTO.SpecialObject;
using PropertiesEngine;
using static Utilities.VenueEnums;
using VenueSynthesisService.Interfaces;
using PredictionTests.PredictionAPI;
using Xunit;

namespace PredictionTests.PropertiesProvider;

/// <summary>
/// The property panel jobs of planes, SO planes, spat heads, straight objects and mixed selections,
/// through the IPropertyHandler of the running program (each test adds what it reads); what it sends
/// is read by the SignalR client.
/// </summary>
[Collection("Program")]
public class GeometryPropertiesTests
{
    /// <summary>
    /// Shared host whose Count and Next let a test wait for a message sent after a given point.
    /// </summary>
    private readonly ProgramHost _program;
    private readonly IServiceProvider _services;
    private readonly IPropertyHandler _properties;
    private readonly IGeometryService _geometry;

    public GeometryPropertiesTests(ProgramHost program)
    {
        _program = program;
        _services = program.Host.Services;
        // GetService returns null when a service is not registered, so a missing registration
        // surfaces as a null reference inside a test.
        _properties = _services.GetService<IPropertyHandler>();
        _geometry = _services.GetService<IGeometryService>();
    }

    /// <summary>Adds a 4 m x 2 m floor plane of the given type and returns its id.</summary>
    private string AddPlane(int type, bool isSOPlane = false)
    {
        // Builds a 4 by 2 rectangle at z 0 from four vertices, then one plane over them.
        var threeJs = new ThreeJs();
        double[][] corners = { new double[] { 0, 0, 0 }, new double[] { 4, 0, 0 }, new double[] { 4, 2, 0 }, new double[] { 0, 2, 0 } };
        for (int i = 0; i < corners.Length; i++)
        {
            var vertex = new ThreeJsVertex { Id = "tmp_v" + i };
            vertex.Value.AddRange(corners[i]);
            threeJs.Vertices[vertex.Id] = vertex;
        }
        // The vertex keys sort as tmp_v0 to tmp_v3, giving the outline order; the triangulation
        // splits the rectangle into triangles (0,1,2) and (0,2,3).
        threeJs.PlaneDataCollection["tmp_p"] = new ThreeJsPlaneData
        {
            Id = "tmp_p", Type = type, IsSOPlane = isSOPlane, Value = threeJs.Vertices.Keys.OrderBy(x => x).ToList(),
            TriangulatedValues = "tmp_v0,tmp_v1,tmp_v2,tmp_v0,tmp_v2,tmp_v3"
        };
        _geometry.UpdatePlanesTransaction(threeJs);
        // The id is read back from the collection after the transaction instead of returning the
        // key set above, so the caller gets whatever key the collection holds once the update has
        // run.
        return threeJs.PlaneDataCollection.Keys.Single();
    }

    private string AddSpat(double x)
    {
        // Creates a SPAT, sets its X and pushes the change back with a second transaction.
        var spat = _services.GetService<ISpecialGeometryService>().CreateSpecialGeometryTrasaction("SPAT").SpecialGeometry;
        spat.X = x;
        _services.GetService<ISpecialGeometryService>().UpdateSpecialGeometryTrasaction(spat);
        return spat.Id;
    }

    [Fact]
    public void PlanePanel_ShowsTheTypeAndTheCornersOfThePlane()
    {
        var planeId = AddPlane(2);

        var model = _properties.GetPropertyModels(new List<string> { planeId })["Plane"].Single();

        Assert.Equal("Architectural", model.GetProperty("planeType").Value);
        // Corner X values are 0, 4, 4, 0 around the outline; sorting them gives 0, 0, 4, 4
        // whatever order the rows come in.
        var cornerX = model.Properties.Values.Where(x => x.Name.StartsWith("CornerX")).Select(x => Convert.ToDouble(x.Value));
        Assert.Equal(new double[] { 0, 0, 4, 4 }, cornerX.OrderBy(x => x));
    }

    [Fact]
    public void PlanePanelOfSeveralPlanes_ShowsMultipleAndDropsPerPlaneRows()
    {
        var ids = new List<string> { AddPlane(2), AddPlane(3) };

        var model = _properties.GetPropertyModels(ids)["Plane"].Single();

        // Mixed types 2 and 3 collapse to "Multiple", and rows that belong to one plane, its name
        // and corners, are left out.
        Assert.Equal("Multiple", model.GetProperty("planeType").Value);
        Assert.Null(model.GetProperty("planeName"));
        Assert.DoesNotContain(model.Properties.Values, x => x.Name.StartsWith("Corner"));
    }

    [Theory]
    [InlineData(false, "Plane")]
    [InlineData(true, "SOPlane")]
    public void PlaneOfASpecialObject_GetsTheSOPlanePanel(bool isSOPlane, string panel)
    {
        var planeId = AddPlane(2, isSOPlane);

        var models = _properties.GetPropertyModels(new List<string> { planeId });

        // Each plane lands in exactly one panel, chosen by the IsSOPlane flag.
        Assert.Equal(panel, models.Keys.Single());
        Assert.Equal("Architectural", models[panel].Single().GetProperty("planeType").Value);
    }

    /// <summary>One plane is edited on its own, several in one bulk transaction.</summary>
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public async Task PlaneTypeEdit_ChangesEveryPlaneAndAsksForReload(int planeCount)
    {
        var ids = Enumerable.Range(0, planeCount).Select(_ => AddPlane(2)).ToList();

        // Count is taken before the update so Next ignores messages sent earlier by this or other
        // tests.
        var from = _program.Count;
        _properties.UpdatePropertyModels(ids, new Dictionary<string, string> { ["planeType"] = "Audience" }, "r1");

        var reload = await _program.Next("prediction.geometry.planepropertiesupdated", from);
        Assert.Equal(ids, reload.GetProperty("ids").EnumerateArray().Select(x => x.GetString()));
        // The test expects "Audience" to be stored as type 1 on every plane.
        Assert.All(ids, id => Assert.Equal(1, _geometry.GetPlaneDetails(id).Type));
    }

    [Fact]
    public void SpatPanelAndPositionEdit_ReadAndWriteTheSpat()
    {
        var spatId = AddSpat(1.5);
        var spats = _services.GetService<ISpecialGeometryService>();

        var model = _properties.GetPropertyModels(new List<string> { spatId })["Spathead"].Single();
        _properties.UpdatePropertyModels(new List<string> { spatId }, new Dictionary<string, string> { ["posX"] = "3" }, "r2");

        // This assert runs after the edit yet expects 1.5, so the test relies on the model keeping
        // the value read before the update.
        Assert.Equal(1.5, model.GetProperty("posX").Value);
        // The write lands later, so X is polled up to 100 times at 100 ms, about ten seconds,
        // before the final assert.
        for (int i = 0; i < 100 && spats.GetSpecialGeometry(spatId).X != 3; i++)
            Thread.Sleep(100);
        Assert.Equal(3, spats.GetSpecialGeometry(spatId).X);
    }

    [Fact]
    public async Task TagEditOfPlaneAndSpat_RetagsBothAndTellsTheFrontEnd()
    {
        var planeId = AddPlane(2);
        var spatId = AddSpat(0);
        // Creates a fresh tag; the second out value is discarded.
        _services.GetService<ITagsService>().CreateTagOrFolderTransaction(new CreateTagRequest { TagCategory = "TAG" }, out Tag tag, out _);
        var ids = new List<string> { planeId, spatId };

        // A plane and a spat selected together share the CommonGeometry panel.
        var model = _properties.GetPropertyModels(ids)["CommonGeometry"].Single();
        var from = _program.Count;
        _properties.UpdatePropertyModels(ids, new Dictionary<string, string> { ["tagName"] = tag.Id }, "r3");

        // The tag name is read from the model taken before the edit.
        Assert.Equal("t_1", model.GetProperty("tagName").Value);
        // The deletetag message carries the affected plane and special geometry ids under "data",
        // one list for each kind.
        var response = (await _program.Next("prediction.geometry.deletetag", from)).GetProperty("data");
        Assert.Equal(planeId, response.GetProperty("impactedPlaneIds").EnumerateArray().Single().GetString());
        Assert.Equal(spatId, response.GetProperty("impactedSpecialGeometryIds").EnumerateArray().Single().GetString());
        Assert.Equal(tag.Id, _geometry.GetPlaneDetails(planeId).TagId);
        Assert.Equal(tag.Id, _services.GetService<ISpecialGeometryService>().GetSpecialGeometry(spatId).TagId);
    }

    private Tag AddTag(string parentId = null)
    {
        // ParentId stays null unless a parent is given, in which case the new tag is created under
        // it.
        _services.GetService<ITagsService>().CreateTagOrFolderTransaction(new CreateTagRequest { TagCategory = "TAG", ParentId = parentId }, out Tag tag, out _);
        return tag;
    }

    private void PutInTag(string spatId, Tag tag)
    {
        var spats = _services.GetService<ISpecialGeometryService>();
        // Reads the stored spat, sets its tag and writes it back through the update transaction.
        var spat = spats.GetSpecialGeometry(spatId);
        spat.TagId = tag.Id;
        spats.UpdateSpecialGeometryTrasaction(spat);
    }

    [Fact]
    public async Task TagEditOfATagAndASpat_RetagsTheSpatOfTheTagAndTheSelectedSpat()
    {
        var tagged = AddSpat(0);
        var selected = AddSpat(1);
        var tag = AddTag();
        PutInTag(tagged, tag);
        var target = AddTag();

        var from = _program.Count;
        // The selection mixes a tag id with a spat id; both the spat inside that tag and the
        // selected spat are expected to be retagged.
        _properties.UpdatePropertyModels(new List<string> { tag.Id, selected }, new Dictionary<string, string> { ["tagName"] = target.Id }, "r5");

        await _program.Next("prediction.geometry.deletetag", from);
        var spats = _services.GetService<ISpecialGeometryService>();
        Assert.Equal(target.Id, spats.GetSpecialGeometry(tagged).TagId);
        Assert.Equal(target.Id, spats.GetSpecialGeometry(selected).TagId);
    }

    [Fact]
    public void SpatEditThroughAParentTag_MovesTheSpatOfTheChildTag()
    {
        var spatId = AddSpat(1.5);
        var parent = AddTag();
        PutInTag(spatId, AddTag(parent.Id));
        var spats = _services.GetService<ISpecialGeometryService>();

        // Only the parent tag is selected; the edit is expected to reach the spat held by its
        // child tag.
        _properties.UpdatePropertyModels(new List<string> { parent.Id }, new Dictionary<string, string> { ["posX"] = "3" }, "r6");

        // Polls up to 50 times at 100 ms, about five seconds.
        for (int i = 0; i < 50 && spats.GetSpecialGeometry(spatId).X != 3; i++)
            Thread.Sleep(100);
        Assert.Equal(3, spats.GetSpecialGeometry(spatId).X);
    }

    private string AddStraightObject()
    {
        var threeJs = new ThreeJs();
        // The "N" format gives 32 hex digits with no hyphens, so the id is unique per call.
        var id = "nso_" + Guid.NewGuid().ToString("N");
        threeJs.NormalSO[id] = new NormalSpecialObjectDTO { Id = id, Name = "Straight 1", Width = 3 };
        // The test returns the id it built, so it depends on the object being stored under that
        // same id.
        _services.GetService<ISpecialObjectService>().CreateSOWithSameId(threeJs);
        return id;
    }

    [Theory]
    [InlineData(SocMode.Depth_Height, "hidden")]
    [InlineData(SocMode.Distance_Angle, "enabled")]
    public void StraightObjectPanel_HidesTheRangeFinderWhenDepthAndHeightAreGiven(SocMode mode, string rangeFinderState)
    {
        var objectId = AddStraightObject();
        // The mode is set before the panel is read, because the range finder's State depends on
        // it.
        _services.GetService<ISpecialObjectService>().SetSocMode(mode);

        var model = _properties.GetPropertyModels(new List<string> { objectId })["Straight"].Single();

        Assert.Equal(3.0, model.GetProperty("width").Value);
        Assert.Equal(rangeFinderState, model.GetProperty("rangeFinderX").State);
    }

    [Fact]
    public void StraightObjectRename_RenamesTheObject()
    {
        var objectId = AddStraightObject();
        var objects = _services.GetService<ISpecialObjectService>();

        _properties.UpdatePropertyModels(new List<string> { objectId }, new Dictionary<string, string> { ["specialObjectName"] = "Stage" }, "r4");

        // Polls the rename up to 100 times at 100 ms before asserting.
        for (int i = 0; i < 100 && objects.GetNormalSO(objectId).Name != "Stage"; i++)
            Thread.Sleep(100);
        Assert.Equal("Stage", objects.GetNormalSO(objectId).Name);
    }
}
