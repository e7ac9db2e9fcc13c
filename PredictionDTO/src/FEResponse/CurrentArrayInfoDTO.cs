/*
 * Holds the current array's context: its system group id, the independent or lowest linked array
 * id, the linked array ids, amp type, circuit info and two capability flags.
 */
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse
{
    public class CurrentArrayInfoDTO
    {
        public string SystemGroupId { get; set; }
        public string IndependentOrMinLinkedArrayId { get; set; }
        public List<string> LinkedArrayIds { get; set; }
        public string AmpType { get; set; }
        public CircuitInfoDTO CircuitInfo { get; set; }
        public bool IsDspSupported { get; set; }
        public bool IsMasterBypassEnabled { get; set; }
    }
}
