/*
 * Front-end response that carries a list of system groups, and optionally their ids in order as a
 * linked list, a partial view update and an off-axis refresh flag. The two constructors differ in
 * whether the id list is set and whether the flag can be chosen.
 */
using PredictionDTO.ArrayTemplate;

namespace PredictionDTO.FEResponse
{
    public class SystemGroupResponseDTO : FEResponseDTO
    {
        /// <summary>
        /// This constructor leaves SystemGroupsIdLinkedList null. Only the second constructor
        /// assigns it.
        /// </summary>
        public SystemGroupResponseDTO(List<SystemGroupDTO> systemGroup, string eventType, string status, string message = "",
            PartialViewUpdateDTO partialViewUpdate = null, bool isRefreshOffAxis = false) : base(eventType, status, message)
        {
            SystemGroup = systemGroup;
            PartialViewUpdateDTO = partialViewUpdate;
            IsRefreshOffAxis = isRefreshOffAxis;
        }

        /// <summary>
        /// This constructor chains to the first one without passing isRefreshOffAxis, so that flag
        /// is false, and then it sets the id list. A response built with the id order cannot set
        /// the off-axis flag through its constructor; it must be set afterwards through the
        /// property.
        /// </summary>
        public SystemGroupResponseDTO(LinkedList<string> systemGroupsIdLinkedList, List<SystemGroupDTO> systemGroup, string eventType, string status, string message = "",
            PartialViewUpdateDTO partialViewUpdate = null) : this(systemGroup, eventType, status, message, partialViewUpdate)
        {
            SystemGroupsIdLinkedList = systemGroupsIdLinkedList;
        }

        [JsonProperty("systemGroupsIdLinkedList")]
        public LinkedList<string> SystemGroupsIdLinkedList { get; set; }

        [JsonProperty("systemGroup")]
        public List<SystemGroupDTO> SystemGroup { get; set; }

        /// <summary>
        /// This key is omitted from the JSON when null, which is the default for both constructors.
        /// </summary>
        [JsonProperty("PartialViewUpdateDTO", NullValueHandling = NullValueHandling.Ignore)]
        public PartialViewUpdateDTO PartialViewUpdateDTO { get; set; }

        [JsonProperty("isRefreshOffAxis")]
        public bool IsRefreshOffAxis { get; set; } = false;
    }
}
