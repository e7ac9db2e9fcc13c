/*
 * Groups an id with input and output objects, both created at construction so neither starts null.
 */
using Newtonsoft.Json;

namespace PredictionDTO.Ucf
{
    public class ACEArrayDTO
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        
        public LoadArraysAceInput AceInput { get; set; }= new LoadArraysAceInput();

        public LoadArraysAceOutput AceOutput { get; set; } = new LoadArraysAceOutput();
    }
}
