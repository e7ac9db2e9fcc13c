/*
 * Carries one flag saying whether a project is opened.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Projects
{
    public class ReloadApplicationDTO
    {
        [JsonProperty("isProjectOpened")]
        public bool IsProjectOpened { get; set; }
    }
}
