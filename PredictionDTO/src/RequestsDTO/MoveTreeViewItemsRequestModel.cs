/*
 * Describes moving tree items between parent groups, giving each parent as a TagInfo with its id
 * and its lock and hide state.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.RequestsDTO
{
    public class MoveTreeViewItemsRequestModel
    {
        [JsonProperty("oldParentGroup")]
        public TagInfo OldParentGroup { get; set; }

        [JsonProperty("itemsToMove")]
        public IList<string> ItemsToMove { get; set; }

        /// <summary>
        /// Id of the item that the moved items go before, as a plain string.
        /// </summary>
        [JsonProperty("addBeforeItem")]
        public string AddBeforeItem { get; set; }

        /// <summary>
        /// The key is written as "NewParentGroup", unlike the camelCase keys beside it.
        /// </summary>
        [JsonProperty("NewParentGroup")]
        public TagInfo NewParentGroup { get; set; }
    }

    public class TagInfo
    {
        [JsonProperty("tagId")]
        public string TagId { get; set; }

        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }

        [JsonProperty("isHidden")]
        public bool IsHidden { get; set; }
    }

}
