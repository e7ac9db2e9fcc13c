/*
 * Front-end response that maps string keys to ordered linked lists of venue tree view items.
 */
using PredictionDTO.Venue;

namespace PredictionDTO.FEResponse
{
    public class MoveTreeViewItemsResponseDTO : FEResponseDTO
    {
        [JsonProperty("venueTreeViewItems")]
        public Dictionary<string, LinkedList<TreeViewItem>> VenueTreeViewItems { get; set; } = new();
        /// <summary>
        /// The constructor replaces the empty dictionary from the initializer with its argument, so
        /// passing null leaves the property null.
        /// </summary>
        public MoveTreeViewItemsResponseDTO(Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItems, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            VenueTreeViewItems = venueTreeViewItems;
        }
    }
}
