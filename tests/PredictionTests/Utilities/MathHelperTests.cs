/*
 * Tests MathHelper's normalization into 0..1 and back, snapping to a step, choosing the nearer
 * entry of a sorted set, and a range check that takes its bounds in either order.
 */
using Xunit;

namespace PredictionTests.Utilities;

public class MathHelperTests
{
    /// <summary>
    /// The value is scaled as (value − min) / (max − min), so 10 over -10..30 gives 20 / 40 = 0.5.
    /// Out-of-range values clamp to 0 or 1.
    /// </summary>
    [Theory]
    [InlineData(-30, 0.0)]
    [InlineData(10, 0.5)]
    [InlineData(50, 1.0)]
    public void GetNormalizedValue_ClampsIntoUnitRange(double value, double expected)
    {
        Assert.Equal(expected, MathHelper.GetNormalizedValue(value, -10, 30));
    }

    [Fact]
    public void GetDeNormalizedValue_IsInverseAndRounds()
    {
        Assert.Equal(10.0, MathHelper.GetDeNormalizedValue(0.5, -10, 30));
        // The optional fourth argument sets the decimals, so a third of 0..10 becomes 3.3.
        Assert.Equal(3.3, MathHelper.GetDeNormalizedValue(1 / 3.0, 0, 10, 1));
    }

    /// <summary>
    /// 464 rounds up and 461 rounds down, while the halfway values go toward positive: 462.5 gives
    /// 465 and -462.5 gives -460.
    /// </summary>
    [Theory]
    [InlineData(464f, 465f)]
    [InlineData(461f, 460f)]
    [InlineData(462.5f, 465f)]
    [InlineData(-462.5f, -460f)]
    [InlineData(-464f, -465f)]
    public void GetValueToNearestMultiple_SnapsToStep(float input, float expected)
    {
        Assert.Equal(expected, MathHelper.GetValueToNearestMultiple(input, 5f));
    }

    /// <summary>
    /// Within 0, 10, 20, 40 and 50, 12 goes to 10 and 17 goes to 20, and 45, halfway between 40 and
    /// 50, goes to 50. 60 lies past the last entry, so the call returns false and leaves adjusted
    /// at -1.
    /// </summary>
    [Theory]
    [InlineData(12f, true, 10f)]
    [InlineData(17f, true, 20f)]
    [InlineData(45f, true, 50f)]
    [InlineData(60f, false, -1f)]
    public void GetAdjustedValueWithinDataSet_PicksNearerEntry(float value, bool found, float expected)
    {
        float[] data = { 0f, 10f, 20f, 40f, 50f };
        float adjusted = -1f;
        Assert.Equal(found, MathHelper.GetAdjustedValueWithinDataSet(in data, value, 0, data.Length - 1, ref adjusted));
        Assert.Equal(expected, adjusted);
    }

    [Fact]
    public void InBetween_AcceptsBoundsInEitherOrder()
    {
        // 5 counts as inside whether the bounds are given as 10 then 0 or the other way round,
        // while 11 is outside 0..10.
        Assert.True(MathHelper.InBetween(5, 10, 0));
        Assert.False(MathHelper.InBetween(11, 0, 10));
    }
}
