/*
 * Holds one array's inputs for export. The ArrayInputs fields are repeated here rather than
 * inherited, and it adds horn orientation, a second angle, a position, and array-level gain and
 * delay. It has no Clone, and its units are UnitInArrayForEaseGll entries that carry their own
 * gain, delay and preset.
 */
using Newtonsoft.Json;
using CommonSgfEnums;
using PredictionSystems;
using System.Collections.Generic;

namespace PredictionDTO.Mechanics;
public class ArrayInputsForEaseGll
{
    public uint ArrayId { get; set; }
    public int ArrayType { get; set; }
    public int ModeType { get; set; }
    public SubWooferOrientation SubWooferOrientation { get; set; }
    public int HasPullBack { get; set; }
    public float CableWeight { get; set; }
    public int IndexOfFirstNonSubWoofer { get; set; }
    public HornOrientation HornOrientation { get; set; }
    [JsonProperty("HAngle", NullValueHandling = NullValueHandling.Ignore)]
    public double? HAngle { get; set; }

    /// <summary>
    /// Like HAngle, RAngle is left out of the JSON while it is null.
    /// </summary>
    [JsonProperty("RAngle", NullValueHandling = NullValueHandling.Ignore)]
    public double? RAngle { get; set; }

    [JsonProperty("unitsInArray")]
    public List<UnitInArrayForEaseGll> UnitsInArray { get; set; }
    public double PositionX { get; set; }
    public double PositionY { get; set; }
    public double PositionZ { get; set; }

    /// <summary>
    /// Gain and Delay stay 0 unless a caller or the JSON sets them.
    /// </summary>
    public double Gain { get; set; } = 0;
    public double Delay { get; set; } = 0;
}
