/*
 * Unit tests of two operation clipboards. The acoustics clipboard holds copied array positions,
 * group positions and cabinet angles for loudspeaker groups. The venue clipboard holds copied
 * plane ids and gives out name suffixes for pasted planes and groups. Each test builds its own
 * in-memory data store, so no clipboard state passes from one test to the next.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.GCFThreeJS;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Acoustics.Loudspeakers;
using VenueSynthesisDataAccess.Venue;
using Xunit;

namespace PredictionTests.VenueSynthesisDataAccess;

public class ClipboardTests
{
    [Theory]
    [InlineData(true, new[] { 1.0, 2.0, 3.0 })]
    [InlineData(false, new[] { 4.0, 5.0, 6.0 })]
    public void CopiedArrayPositions_TakeTopOrBottomAndClearEmptiesClipboard(bool useTop, double[] expected)
    {
        // The clipboard and the loudspeaker data access share this one store, so GetGroupPositions
        // finds the group that is put into it below.
        var data = new AcousticsAndMechanicsData();
        var loudspeakers = new LoudspeakersDataAccess(null, null, null, null, data);
        var array = new LoudSpeakerDTO { GeneratedLoudSpeakerId = "a" };
        var pos = array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition;
        (pos.LoudSpeakerTopPosX, pos.LoudSpeakerTopPosY, pos.LoudSpeakerTopPosZ) = (1, 2, 3);
        (pos.LoudSpeakerBottomPosX, pos.LoudSpeakerBottomPosY, pos.LoudSpeakerBottomPosZ) = (4, 5, 6);
        // Only TopX is set in the group's CenterPositions, so the copied group position is
        // expected as 7, 0, 0. Its rotation angle comes from OrientationAngle, 30.
        data.SystemGroups["sg_1"] = new SystemGroupDTO { SystemGroupId = "sg_1", LoudSpeakerDTO = { array }, CenterPositions = new ArrayCenterPositions { TopX = 7 }, LoudSpeakerSpacing = 2, OrientationAngle = 30 };
        var clipboard = new LoudspeakerOperationsClipboard(data);
        var operations = new LoudspeakerOperationsDataAccess(loudspeakers);

        // useTop picks which end of the array is copied. True gives the top coordinates 1, 2, 3
        // and false gives the bottom ones 4, 5, 6, as the InlineData expects.
        clipboard.SetArrayPositionsToClipboard(operations.GetArrayPositions("a", useTop));
        clipboard.SetGroupPositionsToClipboard(operations.GetGroupPositions("sg_1", true));
        clipboard.SetCabinetAnglesToClipboard(new() { ["cfg"] = new() { 1.5 } });

        Assert.Equal(expected, clipboard.GetArrayPositionsFromClipboard());
        Assert.Equal(new[] { 7.0, 0, 0 }, clipboard.GetGroupPositionsFromClipboard().GroupPositions);
        Assert.Equal(30, clipboard.GetGroupPositionsFromClipboard().RotationAngle);

        // Clearing must empty all three parts. Group positions then come back as an object with no
        // positions and zero spacing and angle, not as null.
        clipboard.ClearAcousticClipboard();

        var group = clipboard.GetGroupPositionsFromClipboard();
        Assert.Empty(clipboard.GetArrayPositionsFromClipboard());
        Assert.Empty(clipboard.GetCabinetAnglesFromClipboard());
        Assert.True(group.GroupPositions.Count == 0 && group.Spacing == 0 && group.RotationAngle == 0);
    }

    [Fact]
    public void PastedNames_GetCopySuffixWithCounter_ButNotAfterCut()
    {
        var clipboard = new OperationsClipboardAccess(new VenueData());

        // After a cut, the first plane suffix is empty and the next one is already " Copy".
        clipboard.SetClipboard(new() { "p1" }, new(), new ThreeJs(), isCut: true);
        Assert.Equal("", clipboard.GetPastedPlaneNameSuffix());
        Assert.Equal(" Copy", clipboard.GetPastedPlaneNameSuffix());
        // Two counter updates move the plane suffix to " Copy 2". The group suffix does not follow
        // the plane counter and stays " Copy".
        clipboard.UpdatePlaneNameCounter();
        clipboard.UpdatePlaneNameCounter();
        Assert.Equal(" Copy 2", clipboard.GetPastedPlaneNameSuffix());
        Assert.Equal(" Copy", clipboard.GetPastedGroupNameSuffix());

        // A copy (isCut false) replaces the stored plane ids, and the plane suffix starts again at
        // " Copy".
        clipboard.SetClipboard(new() { "p2" }, new(), new ThreeJs(), isCut: false);
        Assert.Equal(" Copy", clipboard.GetPastedPlaneNameSuffix());
        Assert.Equal(new[] { "p2" }, clipboard.GetPlaneIds());
    }
}
