using System;
using Utilities;
// ReSharper disable InconsistentNaming

namespace PredictionDTO.AcousticsDTO;

/// <summary>
/// Direct SPL & Delay Spread setting for ACE
/// </summary>
public class SPLSettingsACE
{
    /// <summary>
    /// Gets or sets the value indicating the type of the signal (Sine, Noise)
    /// </summary>
    public int SignalType { get; set; }

    /// <summary>
    /// Gets or sets the center frequency
    /// </summary>
    public int CenterFrequency { get; set; }

    /// <summary>
    /// Gets or sets the gain to apply
    /// </summary>
    public double Gain { get; set; }

    /// <summary>
    /// DBA, DBB, DBC, or DBZ
    /// </summary>
    public int WeightedType { get; set; }
}
/// <summary>
/// Mapping for FE(.Net)
/// </summary>
public class SPLSettingsDTO: SPLSettingsACE, ICloneable
{
    /// <summary>
    /// Gets or sets the value indicating whether to automatically calculate the direct or delay spread
    /// </summary>
    public bool AutoCalculate { get; set; }

    /// <summary>
    /// Gets or sets the value indicating whether to trigger spl or not
    /// </summary>
    public bool TriggerSPL { get; set; }

    /// <summary>
    /// MemberwiseClone copies all int, double and bool members, so the clone is independent.
    /// </summary>
    public object Clone()
    {
        var cloned = (SPLSettingsDTO)this.MemberwiseClone();
        return cloned;
    }
}
