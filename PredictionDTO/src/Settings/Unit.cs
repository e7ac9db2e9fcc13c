using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Settings
{
	/// <summary>
	/// Unit.
	/// </summary>
	public class Unit
    {
        /// <summary>
        /// Gets the unit id.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets the unit title.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets physical quantities.
        /// </summary>
        [JsonProperty("physicalQuantities")]
        public PhysicalQuantities PhysicalQuantities { get; set; }
    }

    /// <summary>
    /// UnitsDTO.
    /// </summary>
    public class UnitsDTO
    {
        /// <summary>
        /// Gets the unit list.
        /// </summary>
        [JsonProperty("unitsMasterData")]
        public List<Unit> Units { get; set; } = new List<Unit>();

        /// <summary>
        /// Gets or sets currently selected project settings.
        /// </summary>
        [JsonProperty("unitSettings")]
        public AppSettings appSettings { get; set; }

        /// <summary>
        /// Gets or sets default values.
        /// </summary>
        [JsonProperty("defaultValues")]
        public AppDefaultValues defaultValues { get; set; }
    }

    /// <summary>
    /// AppSettings.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// selected unit id.
        /// </summary>
        [JsonProperty("unit")]
        public int Unit { get; set; }
    }

    /// <summary>
    /// AppDefaultValues.
    /// </summary>
    public class AppDefaultValues
    {
        /// <summary>
        /// default unit id.
        /// </summary>
        [JsonProperty("unit")]
        public int Unit { get; set; }
    }

}
