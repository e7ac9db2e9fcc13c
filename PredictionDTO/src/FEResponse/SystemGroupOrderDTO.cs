/*
 * Front-end response that sends the order of system groups as a linked list of their ids, under
 * systemGroupsIdLinkedList, beside the base fields.
 */
namespace PredictionDTO.FEResponse
{
    public class SystemGroupOrderDTO : FEResponseDTO
    {
        public SystemGroupOrderDTO(LinkedList<string> systemGroupsIdLinkedList, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            SystemGroupsIdLinkedList = systemGroupsIdLinkedList;
        }

        [JsonProperty("systemGroupsIdLinkedList")]
        public LinkedList<string> SystemGroupsIdLinkedList { get; set; }

    }
}
