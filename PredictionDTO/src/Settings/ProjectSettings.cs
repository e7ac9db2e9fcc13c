using Newtonsoft.Json;

namespace PredictionDTO.Settings
{
    /// <summary>
    /// AudienceHeights.
    /// </summary>
    public class AudienceHeights
    {
        /// <summary>
        /// Gets or sets sitting.
        /// </summary>
        [JsonProperty("sitting")]
        public double Sitting { get; set; }

        /// <summary>
        /// Gets or sets standing.
        /// </summary>
        [JsonProperty("standing")]
        public double Standing { get; set; }
    }
    
    /// <summary>
    /// AudienceHeightsDTO.
    /// </summary>
    public class AudienceHeightsDTO
    {
        /// <summary>
        /// Gets or sets AudienceHeights.
        /// </summary>
        [JsonProperty("currentValues")]
        public AudienceHeights AudienceHeights { get; set; } = new AudienceHeights();

        /// <summary>
        /// Gets or sets default values for AudienceHeights.
        /// </summary>
        [JsonProperty("defaultValues")]
        public AudienceHeights DefaultValues { get; set; } = new AudienceHeights();
    }

    /// <summary>
    /// EnvironmentSettings.
    /// </summary>
    public class EnvironmentSettings
    {
        /// <summary>
        /// Gets or sets SoundSpeed.
        /// </summary>
        public double SoundSpeed { get; set; }

        /// <summary>
        /// Gets or sets AirAbsorption.
        /// </summary>
        public int AirAbsorption { get; set; }

        /// <summary>
        /// Gets or sets Humidity.
        /// </summary>
        public double Humidity { get; set; }

        /// <summary>
        /// Gets or sets Temperature.
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// Gets or sets AtmosphericPressure.
        /// </summary>
        public double AtmosphericPressure { get; set; }
    }

    /// <summary>
    /// EnvironmentSettingsDTO.
    /// </summary>
    public class EnvironmentSettingsDTO
    {
        /// <summary>
        /// Gets or sets EnvironmentSettings.
        /// </summary>
        [JsonProperty("currentValues")]
        public EnvironmentSettings EnvironmentSettings { get; set; } = new EnvironmentSettings();

        /// <summary>
        /// Gets or sets default values for EnvironmentSettings.
        /// </summary>
        [JsonProperty("defaultValues")]
        public EnvironmentSettings DefaultValues { get; set; } = new EnvironmentSettings();
    }

    /// <summary>
    /// Project settings without the current and default value wrappers used by the DTOs. These
    /// properties carry no JSON names, so they serialize under their C# names. All three start out
    /// null.
    /// </summary>
    public class ProjectSettingsACE
    {
        /// <summary>
        /// Null unless it is set, since there is no initializer.
        /// </summary>
        public EnvironmentSettings EnvironmentSettings { get; set; }

        /// <summary>
        /// Gets or sets AudienceHeights.
        /// </summary>
        public AudienceHeights AudienceHeights { get; set; }

        /// <summary>
        /// Null unless it is set, since there is no initializer.
        /// </summary>
        public MappingOptions MappingOptions { get; set; }
    }

    /// <summary>
    /// ProjectSettingsDTO.
    /// </summary>
    public class ProjectSettingsDTO
    {
        /// <summary>
        /// Gets or sets AudienceHeights.
        /// </summary>
        [JsonProperty("audienceHeights")]
        public AudienceHeightsDTO AudienceHeights { get; set; }

        /// <summary>
        /// Gets or sets environment settings.
        /// </summary>
        [JsonProperty("environmentSettings")]
        public EnvironmentSettingsDTO EnvironmentSettings { get; set; }

    }

	/// <summary>
	/// ThreeDSpaceViewOptions.
	/// </summary>
	public class ThreeDSpaceViewOptions
	{
		/// <summary>
		/// Gets or sets a value indicating whether ShowVenueAxis.
		/// </summary>
		public bool ShowVenueAxis { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether ShowGridLine.
		/// </summary>
		public bool ShowGridLine { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether UseTagColorsForPlanes.
		/// </summary>
		public bool UseTagColorsForPlanes { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether ShowPlaneEdges.
		/// </summary>
		public bool ShowPlaneEdges { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether TransparencyMode.
		/// </summary>
		public bool TransparencyMode { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether ShowAudiencePlanes.
		/// </summary>
		public bool ShowAudiencePlanes { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether ShowSplFlags.
		/// </summary>
		public bool ShowSplFlags { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether ShowTapeMeasurements.
		/// </summary>
		public bool ShowTapeMeasurements { get; set; }
	}
}
