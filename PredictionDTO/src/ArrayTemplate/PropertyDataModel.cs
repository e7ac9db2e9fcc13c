/*
 * Pairs an untyped value with a flag for whether its control is visible.
 */
namespace PredictionDTO.ArrayTemplate
{
    public class PropertyDataModel
    {
        public bool ControlVisibility { get; set; }
        public object Value { get; set; }
    }
}
