/*
 * Tests CASData, a value stored in one _FormatControl form and read or written in another, along
 * with its Frequency, Gain, FilterType and MasterReset variants. GetValue takes a target form, a
 * ref output, a precision or class name, and a min/max range. SetValue reports UPDATED or
 * NO_CHANGE. The min and max drive normalization, so the same stored value reads differently under
 * different ranges.
 */
using System;
using Utilities;
using Xunit;

namespace PredictionTests.Utilities;

public class CASDataTests
{
    [Fact]
    public void NormalizedValue_ReadsAsNumberAndString()
    {
        var data = new CASData(0.5, _FormatControl.NORMALIZED);
        object value = null;
        // Normalized 0.5 over -10..30 reads as -10 + 0.5 × 40 = 10.
        Assert.True(data.GetValue(_FormatControl.NUMBER, ref value, null, -10, 30));
        Assert.Equal(10.0, value);
        // Read as a string with precision 2 over 0..1, the same value gives "0.5".
        Assert.True(data.GetValue(_FormatControl.STRING, ref value, 2, 0, 1));
        Assert.Equal("0.5", value);
    }

    [Fact]
    public void NumberSetFromText_ParsesDigitsAndClamps()
    {
        var data = new CASData(0.0, _FormatControl.NUMBER);
        // Only the numeric part of "-3.5 dB" is kept, and setting the same number again reports
        // NO_CHANGE.
        Assert.Equal(_SetStatus.UPDATED, data.SetValue(_FormatControl.STRING, "-3.5 dB", -20, 10));
        Assert.Equal(-3.5, data.GetValue());
        Assert.Equal(_SetStatus.NO_CHANGE, data.SetValue(_FormatControl.NUMBER, -3.5, -20, 10));
        // 99 is clamped to the max of 10.
        data.SetValue(_FormatControl.NUMBER, 99.0, -20, 10);
        Assert.Equal(10.0, data.GetValue());
        // Empty text leaves the value as it was.
        Assert.Equal(_SetStatus.NO_CHANGE, data.SetValue(_FormatControl.STRING, "", -20, 10));
    }

    [Fact]
    public void NumberSetFromNormalized_DeNormalizes()
    {
        var data = new CASData(0.0, _FormatControl.NUMBER);
        // 0.5 normalized over 20..220 gives 20 + 0.5 × 200 = 120.
        data.SetValue(_FormatControl.NORMALIZED, 0.5, 20, 220);
        Assert.Equal(120.0, data.GetValue());
        // Three steps of 0.5 add 1.5, giving 121.5.
        Assert.True(data.BumpValue(3, 0.5, 20, 220));
        Assert.Equal(121.5, data.GetValue());
    }

    [Fact]
    public void EnumClassString_ReadsAsFilterDescription()
    {
        var data = new CASData(3, _FormatControl.STRING);
        object value = null;
        // With this class name, the stored 3 reads as the filter name "Parametric EQ".
        data.GetValue(_FormatControl.STRING, ref value, className: "talvitra.common.enum");
        Assert.Equal("Parametric EQ", value);
    }

    [Fact]
    public void UnsupportedConversion_Throws()
    {
        object value = null;
        // Reading a variant as a number, and bumping a filter type, both throw Exception.
        Assert.Throws<Exception>(() => new CASData("x", _FormatControl.VARIANT).GetValue(_FormatControl.NUMBER, ref value));
        Assert.Throws<Exception>(() => new FilterTypeData(1, _FormatControl.NUMBER).BumpValue(1, 1));
    }

    [Fact]
    public void FrequencyData_ShowsAndReadsKiloHertz()
    {
        var data = new FrequencyData(1234);
        object value = null;
        data.GetValue(_FormatControl.STRING, ref value, null, 20, 20000);
        // 1234 shows as "1.23 kHz". The text "1.5 kHz" is parsed back to 1500 and then shows with
        // two decimals.
        Assert.Equal("1.23 kHz", value);
        data.SetValue(_FormatControl.STRING, "1.5 kHz", 20, 20000);
        Assert.Equal(1500, data.GetValue());
        data.GetValue(_FormatControl.STRING, ref value, null, 20, 20000);
        Assert.Equal("1.50 kHz", value);
    }

    [Fact]
    public void GainData_AppendsUnitToNumbers()
    {
        object value = null;
        new GainData(-3.0, _FormatControl.NUMBER).GetValue(_FormatControl.STRING, ref value, null, -20, 10);
        // A gain reads with one decimal and a " dB" suffix.
        Assert.Equal("-3.0 dB", value);
    }

    [Fact]
    public void MasterResetData_ComparesAsIntegers()
    {
        var data = new MasterResetData(1, _FormatControl.INTEGER);
        // 1.0 equals the stored 1 when compared as integers, so the value is unchanged, while 2
        // updates it.
        Assert.Equal(_SetStatus.NO_CHANGE, data.SetValue(_FormatControl.NUMBER, 1.0));
        Assert.Equal(_SetStatus.UPDATED, data.SetValue(_FormatControl.NUMBER, 2));
        Assert.Equal(2, data.GetValue());
    }
}
