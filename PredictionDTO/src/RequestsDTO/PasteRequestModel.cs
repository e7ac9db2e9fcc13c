/*
 * Carries the id of the group a paste targets.
 */
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class PasteRequestModel
    {
        [JsonProperty("groupId")]
        public string GroupId { get; set; }
    }
}
