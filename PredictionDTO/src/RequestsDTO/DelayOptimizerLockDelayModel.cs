using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    /// <summary>
    /// DelayOptimizerLockDelayModel.
    /// </summary>
    public class DelayOptimizerLockDelayModel
    {
        /// <summary>
        /// Gets or sets systemGroupArrayId.
        /// </summary>
        [JsonProperty("systemGroupArrayId")]
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether delayLock.
        /// </summary>
        [JsonProperty("isDelayLocked")]
        public bool IsDelayLocked { get; set; }
    }
}
