using Newtonsoft.Json;
using Utilities;

namespace PredictionDTO.AcousticsDTO
{
  /// <summary>
  /// All SPL settings: map plane options for 3D and 2D, three SPL setting sets and the coverage
  /// option.
  /// </summary>
  public class SPLSettings
{
    /// <summary>
    /// 3D MAP Planes SPL Options
    /// </summary>
    [JsonProperty("mapPlanes3d")]
    public PlanesSPLOptionsDTO MapPlanes3d { get; set; }

    /// <summary>
    /// 2D MAP Planes SPL Options
    /// </summary>
    [JsonProperty("mapPlanes2d")]
    public PlanesSPLOptionsDTO MapPlanes2d { get; set; }

    /// <summary>
    /// Direct SPL Settings
    /// </summary>
    [JsonProperty("directSPLSettings")]
    public SPLSettingsDTO DirectSPLSettingsDTO { get; set; }

    /// <summary>
    /// Delay Spread Settings
    /// </summary>
    [JsonProperty("delaySpreadSettings")]
    public SPLSettingsDTO DelaySpreadSettings { get; set; }

    /// <summary>
    /// MELDAVEL2D Mapping Settings
    /// </summary>
    [JsonProperty("meldavel2dMappingSettings")]
    public SPLSettingsDTO Meldavel2dMappingSettings { get; set; }

    /// <summary>
    /// Sent under the JSON key "coverageOption".
    /// </summary>
    [JsonProperty("coverageOption")] public CoverageOption CoverageOption { get; set; }
}
}
