using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    /// <summary>
    /// DelayOptimizerDelayModel.
    /// </summary>
    public class DelayOptimizerDelayModel
    {
        /// <summary>
        /// Gets or sets systemGroupArrayId.
        /// </summary>
        [JsonProperty("systemGroupArrayId")]
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// Gets or sets Delay.
        /// </summary>
        [JsonProperty("delay")]
        public double Delay { get; set; }
    }
}
