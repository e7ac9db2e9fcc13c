/*
 * Tests EnumHelper's mapping between enum members and their description texts, name parsing with a
 * fallback, and InMemoryEnumDescriptor's token lookup. It also tests string helpers for UTF-8
 * memory streams, number padding and byte-size formatting.
 */
using System.IO;
using CommonSgfEnums;
using Utilities;
using Xunit;

namespace PredictionTests.Utilities;

public class EnumHelperTests
{
    /// <summary>
    /// A member with a description gives that text, so VTX_F18S gives "VTX F18S" and None gives an
    /// empty string. Without a description, the member name is returned.
    /// </summary>
    [Theory]
    [InlineData(SpeakerType.VTX_F18S, "VTX F18S")]
    [InlineData(SpeakerType.None, "")]
    [InlineData(AmplificationMode.NumOfEnums, "NumOfEnums")]
    public void GetEnumDescription_GivesDescriptionOrName(object value, string expected)
    {
        Assert.Equal(expected, EnumHelper.GetEnumDescription((System.Enum)value));
    }

    /// <summary>
    /// The text is matched against descriptions first, then member names, and anything else gives
    /// Unknown.
    /// </summary>
    [Theory]
    [InlineData("2 x Boxes", CGMode.TwoBox)]
    [InlineData("NumOfEnums", CGMode.NumOfEnums)]
    [InlineData("no such mode", CGMode.Unknown)]
    public void GetValueFromDescription_MatchesDescriptionThenName(string text, CGMode expected)
    {
        Assert.Equal(expected, EnumHelper.GetValueFromDescription<CGMode>(text));
    }

    [Fact]
    public void SharedDescription_ResolvesToFirstMember()
    {
        // Several members share the description "Fullrange", and the lookup returns NONE.
        Assert.Equal(Crossover.NONE, EnumHelper.GetValueFromDescription<Crossover>("Fullrange"));
    }

    [Fact]
    public void GetEnumStringEnumType_ParsesNameOrGivesDefault()
    {
        Assert.Equal(PresetType.MONITOR, EnumHelper.GetEnumStringEnumType<PresetType>("MONITOR"));
        // The name match is case-sensitive: "Monitor" does not match MONITOR and gives ST1x
        // instead.
        Assert.Equal(PresetType.ST1x, EnumHelper.GetEnumStringEnumType<PresetType>("Monitor"));
    }

    [Fact]
    public void FormatDescriptor_MapsSerializedToken()
    {
        // Calling init a second time must not fail or change the lookup.
        InMemoryEnumDescriptor.init();
        InMemoryEnumDescriptor.init();
        Assert.Equal(_FormatControl.NORMALIZED, InMemoryEnumDescriptor.GetFormatEnum("norm"));
        Assert.Equal(_FormatControl.RESTRICTED, InMemoryEnumDescriptor.GetFormatEnum("restricted"));
    }
}

public class StringHelperTests
{
    [Fact]
    public void GetMemoryStream_HoldsUtf8Text()
    {
        using var reader = new StreamReader("Söderhamn ∆ 5".GetMemoryStream());
        Assert.Equal("Söderhamn ∆ 5", reader.ReadToEnd());
    }

    [Fact]
    public void PadNumbers_OrdersIdsNumerically()
    {
        // Numbers are padded to ten digits, so an ordinal compare puts p_2 before p_10.
        Assert.True(string.CompareOrdinal(HelperMethods.PadNumbers("p_2"), HelperMethods.PadNumbers("p_10")) < 0);
        Assert.Equal("t_0000000007", HelperMethods.PadNumbers("t_7"));
    }

    /// <summary>
    /// Zero gives "0B" with no space. Otherwise the largest unit is used and a whole number drops
    /// its decimals: 1536 gives "1.5 KB" and 5 × 1024 × 1024 gives "5 MB".
    /// </summary>
    [Theory]
    [InlineData(0L, "0B")]
    [InlineData(1536L, "1.5 KB")]
    [InlineData(5L * 1024 * 1024, "5 MB")]
    public void BytesToString_UsesLargestUnit(long bytes, string expected)
    {
        Assert.Equal(expected, HelperMethods.BytesToString(bytes));
    }
}
