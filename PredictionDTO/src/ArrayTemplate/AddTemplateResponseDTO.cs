/*
 * Holds an id and a name, which Newtonsoft.Json writes under the lowercase keys "id" and "name".
 */
using Newtonsoft.Json;

namespace PredictionDTO.ArrayTemplate
{
    public class AddTemplateResponseDTO
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
