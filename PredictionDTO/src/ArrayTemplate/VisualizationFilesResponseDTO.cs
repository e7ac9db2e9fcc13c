/*
 * Wraps a list of visualization file entries in an FEResponseDTO. The list is serialised under
 * data, alongside the base event type, status and message.
 */
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using System.Collections.Generic;

namespace PredictionDTO.ArrayTemplate
{
    public class VisualizationFilesResponseDTO : FEResponseDTO
    {
        [JsonProperty(PropertyName = "data")] public List<VisualizationFilesDto> Data { get; set; }

        /// <summary>
        /// Only message is optional, and the constructor stores data as given, including null.
        /// </summary>
        public VisualizationFilesResponseDTO(List<VisualizationFilesDto> data, string eventType, string status, string message = "") 
            : base(eventType, status, message)
        {
            Data = data;
        }
    }
}
