/*
 * Returns a coverage angle as a whole number. The property has no JsonProperty attribute, so its
 * JSON name follows the serializer's naming settings.
 */
using System.Reflection.Metadata;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Ucf;

namespace PredictionDTO.FEResponse;

public class CoverageAngleResponseDTO : FEResponseDTO
{
    public CoverageAngleResponseDTO(int coverageAngle, string eventType, string status, string message = "") : base(eventType, status, message)
    {
        CoverageAngle = coverageAngle;
    }

    public int CoverageAngle { get; set; }
}
