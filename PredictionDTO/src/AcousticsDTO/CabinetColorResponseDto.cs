/*
 * Sends cabinet colours per loudspeaker to the front end. A list of them is wrapped in an
 * FEResponseDTO, which carries the event type, status and message.
 */
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO
{
    public class CabinetColorResponse
    {
        public string LoudSpeakerId { get; set; }
        /// <summary>
        /// Starts as an empty dictionary, so entries can be added without a null check.
        /// </summary>
        public Dictionary<string,string> CabinetsColor { get; set; } = new Dictionary<string, string>();
    }

    public class CabinetColorResponseDto : FEResponseDTO
    {
        [JsonProperty("data")] 
        public List<CabinetColorResponse> Data { get; set; }

        /// <summary>
        /// The message argument is optional; the data, event type and status must be given.
        /// </summary>
        public CabinetColorResponseDto(List<CabinetColorResponse> data, string eventType, string status, string message= "") 
            : base(eventType, status, message)
        {
            Data = data;
        }
    }
}
