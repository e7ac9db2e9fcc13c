/*
 * Front-end response that carries a PlanesSPLOptionsDTO under the key planesSplOptionsDto. That
 * key's casing differs from the property name PlanesSPLOptionsDTO.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.FEResponse
{
    public class PlanesSPLOptionsResponseDTO : FEResponseDTO
    {
        public PlanesSPLOptionsResponseDTO(PlanesSPLOptionsDTO planesSPLOptionsDTO, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            PlanesSPLOptionsDTO = planesSPLOptionsDTO;
        }

        [JsonProperty("planesSplOptionsDto")] public PlanesSPLOptionsDTO PlanesSPLOptionsDTO { get; set; }
    }
}
