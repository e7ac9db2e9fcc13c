/*
 * Declares no members, so an instance serialises as an empty JSON object.
 */
namespace PredictionDTO.AcousticsDTO
{
    public class MeasurementModeAceResponse
    {
    }
}
