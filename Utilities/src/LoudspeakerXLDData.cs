/*
 * Turns one loudspeaker's input values into the nine text lines of its block in an XLD-format
 * file: eight pairs of a quoted label and a value, then a closing semicolon line.
 */
namespace Utilities;

public class LoudspeakerXLDData
{
    public XLDFileInput XLDFileInput { get; set; }

    public LoudspeakerXLDData(XLDFileInput xldFileInput)
    {
        this.XLDFileInput = xldFileInput;
    }

    /// <summary>
    /// Label and Speaker are wrapped in double quotes; the other values go into the line as given,
    /// so strings such as PositionValue appear unchanged. A null XLDFileInput throws
    /// NullReferenceException here.
    /// </summary>
    public string[] GetLSXLDData()
    {
        string[] lsxldData =
        {
            $"\"Label\",\"{this.XLDFileInput.LabelValue}\"",
            $"\"Position\",{this.XLDFileInput.PositionValue}",
            $"\"Ver/Hor/Rot\",{this.XLDFileInput.VerHorRotValue}",
            $"\"Speaker\",\"{this.XLDFileInput.SpeakerValue}\"",
            $"\"Delay/Align\",{this.XLDFileInput.DelayAlignValue}",
            $"\"dB 1m\",{this.XLDFileInput.Db1mValue}",
            $"\"Watts\",{this.XLDFileInput.WattsValue}",
            $"\"Phase\",{this.XLDFileInput.PhaseValue}",
            ";",
        };

        return lsxldData;
    }
}

public class XLDFileInput
{
    public string LabelValue { get; set; }
    public string PositionValue { get; set; }
    public string VerHorRotValue { get; set; }
    public string SpeakerValue { get; set; }
    public string DelayAlignValue { get; set; }
    public string Db1mValue { get; set; }
    public int PhaseValue { get; set; }
    public int WattsValue { get; set; }
}
