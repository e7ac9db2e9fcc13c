using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using PredictionDTO.Projects;
using PredictionDTO.Venue;
using PredictionSystems;
using PredictionVersionManager;
using PredictionVersionManager.Services;
using Utilities;
using Xunit;

namespace PredictionTests.PredictionVersionManager
{
    public class ProjectUpgradeTests
    {
        /// <summary>
        /// The arrays are listed out of position order, SG_2 before SG_1. The read must also
        /// tolerate the trailing comma after "A12".
        /// </summary>
        private const string Version1Project = @"{
            ""version"": ""1.0.0.0"", ""description"": ""old"",
            ""systemGroups"": [ { ""SystemGroupId"": ""G1"", ""Configuration"": ""Suspended Array"", ""IsMute"": true, ""Method"": ""Manual"",
                ""LoudSpeakerDTO"": [
                    { ""GeneratedLoudSpeakerId"": ""SG_2"", ""Position"": 2 },
                    { ""GeneratedLoudSpeakerId"": ""SG_1"", ""Position"": 1, ""LoudSpeakerAiming"": { ""LoudSpeakerVAngle"": -5 },
                      ""UnitsRelative"": [ { ""UnitRelativeId"": ""u1"", ""Position"": 1 } ] } ] } ],
            ""arrayInputsToME"": [ { ""ArrayId"": 1, ""unitsInArray"": [ { ""unitType"": 1, ""position"": 1, ""ProductId"": ""Frame"" },
                { ""unitType"": 2, ""position"": 2, ""ProductId"": ""A12"", } ] } ],
            ""arrayFrames"": [ { ""systemGroupArrayId"": ""SG_1"", ""suspensionMode"": 0, ""suspensionPoints"": ""QuadPoint"" } ],
            ""presetAndCircuitGroup"": [ { ""SystemGroupArrayId"": ""SG_1"", ""SpeakerName"": ""915S"" } ],
            ""circuitGroup"": [ { ""AcousticUnitId"": ""1"", ""SystemGroupArrayId"": ""SG_1"", ""CircuitId"": 3 } ] }";

        private static SaveProjectModel ReadVersion1(out bool isArrayOrderWrong)
        {
            // The static version is set only if it is still null, and its value is shared with any
            // other code in the process.
            global::PredictionDTO.VersionInformation.Version1 ??= "3.4.0.0";
            var path = Path.GetTempFileName();
            File.WriteAllText(path, Version1Project);
            // The temp file is deleted whether the read returns or throws.
            try { return new ProjectFileVersionService().ReadFile(path, out isArrayOrderWrong); }
            finally { File.Delete(path); }
        }

        [Fact]
        public void ReadFile_Version1_0_0_0_GivesCurrentModel()
        {
            var model = ReadVersion1(out bool isArrayOrderWrong);

            // The file lists SG_2 before SG_1, and the read reports the array order as wrong.
            Assert.True(isArrayOrderWrong);
            var group = Assert.Single(model.SystemGroups);
            // IsMute true becomes ButtonState.On, the group angle is taken from SG_1's
            // LoudSpeakerVAngle of -5, and the stored Manual method comes back as Auto.
            Assert.Equal(ButtonState.On, group.IsMute);
            Assert.Equal(-5, group.SystemGroupVAngle);
            Assert.Equal(EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto), group.Method);
            // Both arrays point to the single mechanical entry, which holds SG_1's units-relative
            // data (u1).
            var mechanicalId = Assert.Single(group.MechanicalData).Key;
            Assert.All(group.LoudSpeakerDTO, x => Assert.Equal(mechanicalId, x.UniqueMechanicalId));
            Assert.Equal("u1", Assert.Single(group.MechanicalData[mechanicalId].UnitsRelativeDTO).UnitRelativeId);
            // The speaker name "915S" is read back as "VRX915S".
            Assert.Equal("VRX915S", Assert.Single(model.PresetAndCircuitGroup).SpeakerName);
            var circuit = Assert.Single(model.AcousticUnitCircuitGroupModel);
            // The circuit entry for acoustic unit 1 comes out with product A12, position 2 and
            // circuit 3, matching the second entry of unitsInArray.
            Assert.Equal(("A12", 2, 3), (circuit.ProductId, circuit.Position, circuit.CircuitId));
        }

        [Fact]
        public void ConvertToThreeJsWithTags_ShiftsGroupsAndMovesRootPlanesToUntagged()
        {
            // p_1 sits in g_1 under the root g_0, while p_2 belongs directly to the root.
            var old = new ThreeJsOld();
            foreach (var id in new[] { "p_1", "p_2" })
                old.PlaneDataCollection[id] = new ThreeJsPlaneDataOld { Id = id, GroupId = id == "p_1" ? "g_1" : "g_0", Normals = new double[] { 0, 0, 1 } };
            old.Groups["g_0"] = new Group { Id = "g_0", Name = "Root" };
            old.Groups["g_0"].TreeViewItems.AddLast(new TreeViewItem("g_1", TagCategory.TAG));
            old.Groups["g_1"] = new Group { Id = "g_1", Name = "Group 1", ParentGroupID = "g_0" };
            old.Groups["g_1"].TreeViewItems.AddLast(new TreeViewItem("p_1", TagCategory.Plane));

            var threeJs = ThreeJsWithTagsUpdater.ConvertToThreeJsWithTags(old);

            // Group ids move up by one: g_0 becomes t_0 and g_1 becomes t_2, named "Tag 1" under
            // parent t_0. The new t_1 takes the planes that belonged directly to the root, so p_2
            // gets t_1.
            Assert.Equal("t_2", threeJs.PlaneDataCollection["p_1"].TagId);
            Assert.Equal("t_1", threeJs.PlaneDataCollection["p_2"].TagId);
            Assert.Equal(("Tag 1", "t_0", nameof(TagCategory.TAG)), (threeJs.Tags["t_2"].Name, threeJs.Tags["t_2"].ParentTagID, threeJs.Tags["t_2"].TagCategory));
            // The root tag lists t_1 before t_2, and t_1 holds only p_2.
            Assert.Equal(new[] { "t_1", "t_2" }, threeJs.Tags["t_0"].TreeViewItems.Select(x => x.ItemId));
            Assert.Equal("p_2", Assert.Single(threeJs.Tags["t_1"].TreeViewItems).ItemId);
        }

        [Fact]
        public void ConvertToThreeJsWithTags_ListsARootPlaneOnlyUnderUntagged()
        {
            var old = new ThreeJsOld();
            old.PlaneDataCollection["p_1"] = new ThreeJsPlaneDataOld { Id = "p_1", GroupId = "g_0", Normals = new double[] { 0, 0, 1 } };
            old.Groups["g_0"] = new Group { Id = "g_0", Name = "Root" };
            old.Groups["g_0"].TreeViewItems.AddLast(new TreeViewItem("p_1", TagCategory.Plane));

            var threeJs = ThreeJsWithTagsUpdater.ConvertToThreeJsWithTags(old);

            // A plane listed in the root's own items is not kept there; it appears only under t_1.
            Assert.Equal(new[] { "t_1" }, threeJs.Tags["t_0"].TreeViewItems.Select(x => x.ItemId));
            Assert.Equal("p_1", Assert.Single(threeJs.Tags["t_1"].TreeViewItems).ItemId);
        }
    }
}
