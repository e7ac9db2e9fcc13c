/*
 * Shapes the mechanical result for one array as JSON: its id, optional front and rear points, top
 * point, units, frame units, details and rigging errors. FrameUnits and OtherDetails have no
 * attribute, so they serialize under their C# names.
 */
using Common.Mechanics;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Mechanics;
public class ArrayOutputModel
{
    [JsonProperty("array_id")]
    public uint ArrayId { get; set; }

    /// <summary>
    /// A null FrontPoint or RearPoint is written as null, since no Ignore setting is given.
    /// </summary>
    [JsonProperty("frontPoint")]
    public int? FrontPoint { get; set; }

    [JsonProperty("rearPoint")]
    public int? RearPoint { get; set; }

    [JsonProperty("array_top")]
    public Point3DModel ArrayTop { get; set; }

    [JsonProperty("units")]
    public List<UnitOutputModel> Units { get; set; }

    /// <summary>
    /// Starts as an empty list, so it is never null unless a caller sets it so.
    /// </summary>
    public List<MechanicalUnitOutput> FrameUnits { get; set; } = new();
    public OtherDetails OtherDetails { get; set; }

    [JsonProperty("riggingErrors")]
    public List<RiggingError> RiggingErrors { get; set; }


}
