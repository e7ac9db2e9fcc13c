/*
 * Requests moving the identified system group to a new integer position.
 */
namespace PredictionDTO.ArrayTemplate
{
    public class MoveSystemGroupDTO
    {
        public string SystemGroupId { get; set; }
        public int NewPosition { get; set; }
    }
}
