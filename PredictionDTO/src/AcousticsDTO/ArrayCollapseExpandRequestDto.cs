/*
 * Requests collapsing or expanding an array, identified by loudspeaker and system group ids, via
 * IsCollapsed.
 */
namespace PredictionDTO.AcousticsDTO
{
    public class ArrayCollapseExpandRequestDto
    {
        public string LoudSpeakerId { get; set; }
        public string SystemGroupId { get; set; }
        public bool IsCollapsed { get; set; }
    }
}
