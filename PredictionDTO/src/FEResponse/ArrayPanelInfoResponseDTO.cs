/*
 * Defines the array panel response, plus plain panel-info classes for suspended or ground-stacked,
 * distributed subwoofer and point-source arrays. ArrayPanelInfo pairs a config string and a
 * Configuration with an untyped PanelInfo slot.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PredictionSystems;

namespace PredictionDTO.FEResponse;

public class ArrayPanelInfoResponseDTO : FEResponseDTO
{
    public ArrayPanelInfoResponseDTO(ArrayPanelInfo arrayPanelInfo, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        ArrayPanelInfo = arrayPanelInfo;
    }

    /// <summary>
    /// Null handling is Ignore, so a null ArrayPanelInfo drops the "arrayPanelInfo" key from the
    /// JSON instead of writing null.
    /// </summary>
    [JsonProperty("arrayPanelInfo", NullValueHandling = NullValueHandling.Ignore)]
    public ArrayPanelInfo ArrayPanelInfo { get; set; }
}

public class SuspendedOrGroundStackArrayPanelInfo
{
    public string CabinetPosition { get; set; }
    public string SpeakerType { get; set; }
    public string PinPosition { get; set; }
    public double? AngleTotal { get; set; }
    public int? CGroup { get; set; }
}

public class DistributedSubWooferArrayPanelInfo
{
    public string PositionName { get; set; }
    public string PositionColor { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can add cabinets without a null check.
    /// </summary>
    public List<MeldavelCabinetsInfo> CabinetsInfo { get; set; } = new List<MeldavelCabinetsInfo>();
}

public class MeldavelCabinetsInfo
{
    public string SpeakerNumber { get; set; }
    public string SpeakerType { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
}

public class PointSourceArrayPanelInfo
{
    public string SpeakerNumber { get; set; }
    public string SpeakerType { get; set; }
}

public class ArrayPanelInfo
{
    public string Config { get; set; }
    public Configuration Configuration { get; set; }
    /// <summary>
    /// Typed as object, so Newtonsoft writes whatever runtime type is stored here. The panel-info
    /// classes in this file share no base type.
    /// </summary>
    public object PanelInfo { get; set; }
}
