/*
 * Tests conversion between the ThreeJs scene and GCF in both directions. GcfFormatter must write
 * planes with numeric corner ids, vertices and tag groups, and split planes by type;
 * ThreeJsFormatter must number vertices, planes and blocks from the given args and report planes
 * with repeated corners separately. The helpers build every scene on the same three vertices v1 to
 * v3 and tag t_2.
 */
using Newtonsoft.Json.Linq;
using PredictionAdapter;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using Xunit;
using PlaneType = Utilities.PredictionConstants.PlaneType;

namespace PredictionTests.PredictionAdapter
{
    public class GcfFormatterTests
    {
        /// <summary>
        /// Each plane is the triangle v1, v2, v3 facing +z, tagged t_2, and mapped unless told
        /// otherwise.
        /// </summary>
        private static ThreeJsPlaneData Plane(string id, PlaneType type, string height = "Seated", int mapped = 1) => new ThreeJsPlaneData
        {
            Id = id, Type = (int)type, ListeningHeightType = height, IsMapped = mapped, TagId = "t_2",
            Normals = new double[] { 0, 0, 1 }, Value = new List<string> { "v1", "v2", "v3" }, TriangulatedValues = "v1,v2,v3",
        };

        private static T Scene<T>(T scene, params ThreeJsPlaneData[] planes) where T : class
        {
            // dynamic lets one helper fill both scene types through their PlaneDataCollection and
            // Vertices members.
            dynamic s = scene;
            foreach (var p in planes) s.PlaneDataCollection[p.Id] = p;
            // Vertex vN sits at x = N.
            for (int i = 1; i <= 3; i++) s.Vertices["v" + i] = new ThreeJsVertex { Id = "v" + i, Value = new List<double> { i, 0, 0 } };
            return scene;
        }

        [Fact]
        public void ConvertToGcfFormat_WritesPlanesVerticesAndGroups()
        {
            var threeJs = Scene(new ThreeJs(), Plane("p1", PlaneType.Audience, "Standing"), Plane("p2", PlaneType.Virtual));
            threeJs.Tags["t_0"] = new Tag { Name = "Root" };
            threeJs.Tags["t_2"] = new Tag { Name = "Seats", ParentTagID = "t_0" };

            var gcf = JObject.Parse(new GcfFormatter().ConvertToGcfFormat(threeJs, true));

            var p1 = gcf["planes"].First(x => (string)x["id"] == "p1");
            // An audience plane with a Standing height is written with isAudience 2, and its
            // vertices v1 to v3 become corner ids 1 to 3.
            Assert.Equal(2, (int)p1["isAudience"]);
            Assert.Equal(new long[] { 1, 2, 3 }, p1["corner_ids"].ToObject<long[]>());
            Assert.Equal(1, (int)gcf["planes"].First(x => (string)x["id"] == "p2")["isVirtual"]);
            Assert.Equal(3, gcf["vertices"].Count());
            // Both planes carry tag t_2, so only t_2 becomes a group; the root tag t_0 gets none.
            Assert.Null(gcf["groups"]["t_0"]);
            Assert.Equal(new[] { "p1", "p2" }, gcf["groups"]["t_2"]["PlaneIds"].ToObject<string[]>().OrderBy(x => x));
        }

        [Fact]
        public void GetGCFPlanes_SplitsByType_ArchitecturalOnlyWhenMapped()
        {
            // p3 is architectural but unmapped, so it should be left out.
            var scene = Scene(new ThreeJsForAcosuticGcfSnapshot(), Plane("p1", PlaneType.Audience), Plane("p2", PlaneType.Architectural),
                Plane("p3", PlaneType.Architectural, mapped: 0), Plane("p4", PlaneType.Virtual));

            var planes = new GcfFormatter().GetGCFPlanes(scene);

            Assert.Equal("p1", Assert.Single(planes[PlaneType.Audience]).Id);
            Assert.Equal("p2", Assert.Single(planes[PlaneType.Architectural]).Id);
            Assert.Equal("p4", Assert.Single(planes[PlaneType.Virtual]).Id);
            Assert.Equal(new long[] { 1, 2, 3 }, planes[PlaneType.Audience].Single().Triangulated_Corner_Ids);
        }

        [Fact]
        public void GetGCFPlanes_KeepsAllPlanes_WhenOneIsNotTriangulated()
        {
            var untriangulated = Plane("p2", PlaneType.Audience);
            // An empty triangulation string.
            untriangulated.TriangulatedValues = "";
            var scene = Scene(new ThreeJsForAcosuticGcfSnapshot(), Plane("p1", PlaneType.Audience), untriangulated);

            var planes = new GcfFormatter().GetGCFPlanes(scene);

            Assert.Equal(new[] { "p1", "p2" }, planes[PlaneType.Audience].Select(x => x.Id).OrderBy(x => x));
            // p2 is kept, with no triangulated corners.
            Assert.Empty(planes[PlaneType.Audience].Single(x => x.Id == "p2").Triangulated_Corner_Ids);
        }

        [Fact]
        public void ThreeJsFormatter_NumbersAfterArgs_AndKeepsDuplicateCornerPlanesApart()
        {
            var gcf = new Gcf();
            for (int i = 1; i <= 3; i++) gcf.Vertices.Add(new Vertex { Id = "v" + i, Xyz = new List<double> { i, 0, 0 } });
            gcf.Planes.Add(new Plane { Id = "a", IsAudience = 1, Normal = new List<double> { 0, 0, 1 }, Corner_Ids = new List<long> { 1, 2, 3 } });
            gcf.Planes.Add(new Plane { Id = "b", Normal = new List<double> { 0, 0, 1 }, Corner_Ids = new List<long> { 1, 2, 2, 3 } });
            gcf.Groups["G"] = new GcfGroup { GroupName = "Stage", PlaneIds = new[] { "b" } };
            gcf.Blocks["x"] = new Block { TagId = "G" };
            // Numbering starts at VertexID 10 and PlainID 20, so three vertices become v10 to v12
            // and planes a and b become p20 and p21; block ids come from BlockId.
            var args = new ThreeJsFormatterArgs { VertexID = 10, PlainID = 20, GroupID = "t_5", FileName = "Hall.dxf", BlockId = 3 };

            var old = new ThreeJsFormatter().GetThreeJS(gcf, args, out var planeIds, out var duplicates);

            Assert.Equal(new[] { "v10", "v11", "v12" }, old.Vertices.Keys.OrderBy(x => x));
            Assert.Equal("p20", planeIds["a"]);
            // Plane b's repeated corner 2 is collapsed in the scene, leaving three vertices.
            Assert.Equal(new[] { "v10", "v11", "v12" }, old.PlaneDataCollection["p21"].Value);
            Assert.Equal((int)PlaneType.Audience, old.PlaneDataCollection["p20"].Type);
            // Ungrouped plane a and plane b of group G get distinct group ids g_4 and g_5; block
            // x, tagged G, follows G to g_5.
            Assert.Equal("g_4", old.PlaneDataCollection["p20"].GroupId);
            Assert.Equal("g_5", old.PlaneDataCollection["p21"].GroupId);
            Assert.Equal("g_5", old.Blocks["b_3"].TagId);
            // The duplicates scene keeps plane b with all four of its corners.
            Assert.Equal(4, Assert.Single(duplicates.PlaneDataCollection).Value.Value.Count);
        }
    }
}
