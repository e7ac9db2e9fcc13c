/*
 * Front-end response that sends a list of special-object parent updates under the key data. Each
 * entry holds a nullable parent id and a linked id paired with a mirrored axis.
 */
namespace PredictionDTO.FEResponse
{
    public class SpecialObjectUpdateParentModel : FEResponseDTO
    {
        public SpecialObjectUpdateParentModel(List<UpdateParentSpecialObject> updateParentSoc, string eventType, string status, string message = "") : base(eventType, status, message)
        {
            UpdateParentSpecialObject = updateParentSoc;
        }

        [JsonProperty("data")]
        public List<UpdateParentSpecialObject> UpdateParentSpecialObject { get; set; }
    }

    public class UpdateParentSpecialObject
    {
        [JsonProperty("parentSoId")]
        public string? ParentSoId { get; set; }
        /// <summary>
        /// This is a single KeyValuePair, not a dictionary, so each entry holds exactly one linked
        /// id and one axis string.
        /// </summary>
        [JsonProperty("linkedSoIdAndMirroredAxis")]
        public   KeyValuePair<string, string>  LinkedSoIdAndMirroredAxis { get; set; }
    }
}
