/*
 * Limit indication for an id, with an optional colour and tooltip.
 */
namespace PredictionDTO.Property;

public class LimitIndicationPropertyDTO
{
    public string Id { get; set; }
    public string? Color { get; set; }
    public string? Tooltip { get; set; }

}
