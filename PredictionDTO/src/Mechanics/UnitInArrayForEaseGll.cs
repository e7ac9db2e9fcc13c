/*
 * Describes one unit inside an array for export, with gain, delay, preset, angles, config,
 * suspension points, type, position, frame bar count, suspension points mode and orientation.
 * Several keys carry NullValueHandling.Ignore, so they are left out of the JSON while null.
 */
using Newtonsoft.Json;
using PredictionSystems;
using System.Collections.Generic;

namespace PredictionDTO.Mechanics;
public class UnitInArrayForEaseGll
{
    public double Gain { get; set; } = 0;
    public double Delay { get; set; } = 0;
    public string Preset { get; set; }
    public string ProductId { get; set; }
    public double AngleLabel { get; set; }
    public int RollAngle { get; set; }
    [JsonProperty("config", NullValueHandling = NullValueHandling.Ignore)]
    public Config Config { get; set; }
    [JsonProperty("suspensionPoints", NullValueHandling = NullValueHandling.Ignore)]
    public List<SuspensionPoints> SuspensionPoints { get; set; }
    /// <summary>
    /// unitType has no attribute and is written under that exact name.
    /// </summary>
    public UnitType unitType { get; set; }
    public string ParentProductId { get; set; }
    /// <summary>
    /// Position is a plain int and is never null, so Ignore has no effect here and the position key
    /// is always written, with 0 by default.
    /// </summary>
    [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
    public int Position { get; set; } = 0;
    [JsonProperty("num_frame_bar", NullValueHandling = NullValueHandling.Ignore)]
    public int? FrameBarCount { get; set; }

    /// <summary>
    /// The field keeps whatever was set, including Unknown; only the getter maps Unknown to null.
    /// </summary>
    private ArrayFrameSuspensionType? arrayFrameSuspensionType;

    [JsonProperty("suspension_points_mode", NullValueHandling = NullValueHandling.Ignore)]
    public ArrayFrameSuspensionType? SuspensionPointsMode
    {
        get
        {
            // Unknown is read back as null, so the Ignore setting omits the suspension_points_mode
            // key instead of writing Unknown.
            if (arrayFrameSuspensionType == ArrayFrameSuspensionType.Unknown) return null;
            return arrayFrameSuspensionType;
        }
        set
        {
            arrayFrameSuspensionType = value;
        }
    }

    /// <summary>
    /// Orientation starts at 1, not 0, when neither a caller nor the JSON sets it.
    /// </summary>
    [JsonProperty("orientation")]
    public int Orientation { get; set; } = 1;
}
