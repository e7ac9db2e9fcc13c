/*
 * Carries DXF export choices: format and detail level as strings, an integer unit, and flags for
 * exporting all groups, writing a single file, creating accessory layers and including suspension
 * points.
 */
using Newtonsoft.Json;

namespace PredictionDTO.AcousticsDTO;

/// <summary>
/// Defines the exported dxf settings
/// </summary>
public class DxfExportSettings
{
    [JsonProperty("format")] public string Format { get; set; }

    [JsonProperty("detailLevel")] public string DetailLevel { get; set; }

    [JsonProperty("unit")] public int Unit { get; set; }

    [JsonProperty("exportAllGroups")] public bool ExportAllGroups { get; set; }
    [JsonProperty("singleFile")] public bool SingleFile { get; set; }

    [JsonProperty("createLayersForAccessory")]
    public bool CreateLayersForAccessory { get; set; }

    [JsonProperty("includeSuspensionPoints")]
    public bool IncludeSuspensionPoints { get; set; }
}
