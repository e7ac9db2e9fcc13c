/*
 * Checks that ComputeAngle folds angles into a half turn each way, keeping 180 as 180, and that an
 * unknown loudspeaker has zero width.
 */
using Common;
using Xunit;

namespace PredictionTests.Common;

public class ArrayInfoCalcTests
{
    [Theory]
    [InlineData(270, -90)]
    [InlineData(-270, 90)]
    [InlineData(180, 180)]
    [InlineData(45, 45)]
    public void ComputeAngle_FoldsIntoHalfTurn(double angle, double expected)
    {
        Assert.Equal(expected, ArrayInfoCalc.ComputeAngle(angle));
    }

    [Fact]
    public void GetWidthOfArray_UnknownIdIsZero()
    {
        Assert.Equal(0f, ArrayInfoCalc.GetWidthOfArray("no-such-loudspeaker"));
    }
}
