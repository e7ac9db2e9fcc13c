/*
 * Checks that a tag's hidden state is worked out from every special geometry carrying that tag
 * after a hide-state update. With both geometries in t_1, one hidden gives Mixed and both hidden
 * gives On. The response and the stored tag must agree.
 */
using Infrastructure;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Groups;
using Utilities;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Venue;
using Xunit;

namespace PredictionTests.VenueSynthesisDataAccess;

public class VenueTagsTests
{
    [Theory]
    [InlineData(true, true, ButtonState.On)]
    [InlineData(false, true, ButtonState.Mixed)]
    public void TagHideState_FollowsAllItsSpecialGeometries(bool firstHidden, bool secondHidden, ButtonState expected)
    {
        var data = new VenueData();
        data.GeometryData.Tags["t_1"] = new Tag { Id = "t_1", ParentTagID = "t_0" };
        data.GeometryData.SpecialGeometry["splgm_1"] = new SpecialGeometry { Id = "splgm_1", TagId = "t_1", IsHidden = firstHidden };
        data.GeometryData.SpecialGeometry["splgm_2"] = new SpecialGeometry { Id = "splgm_2", TagId = "t_1", IsHidden = secondHidden };

        // Only splgm_2 is named in the request, yet the result reflects the flags of both
        // geometries in t_1.
        var response = new VSVenueDataAccess(data).UpdateHideStateOfTagsAndObjects(new TagsObjectsHideStateEventArgs { GeometryIds = ["splgm_2"] });

        Assert.Equal(expected, response.TagsHidden["t_1"]);
        Assert.Equal(expected, data.GeometryData.Tags["t_1"].IsHidden);
    }
}
