/*
 * Supplies the two ids shared by loudspeaker DTO subclasses.
 */
namespace PredictionDTO.ArrayTemplate
{
    public abstract class LoudSpeakerDTOBase
    {
        public string GeneratedLoudSpeakerId { get; set; }
        public string UniqueMechanicalId { get; set; }
    }
}
