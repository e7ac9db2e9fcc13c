/*
 * Three small requests: ids to delete, one id with a new name, and several Soc ids that share one
 * new name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class DeleteModel
    {
        [JsonProperty("ids")]
        public List<string> Ids { get; set; }
    }

    public class RenameRequestModel
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
    /// <summary>
    /// Unlike RenameRequestModel, one name applies to a whole list of ids.
    /// </summary>
    public class RenameSocRequest
    {
        [JsonProperty("socIds")]
        public List<string> SocIds { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
