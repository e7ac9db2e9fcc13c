/*
 * Sets the off-axis state for one array: whether it is enabled, whether it is on the positive
 * side, and the angle.
 */
namespace PredictionDTO.AcousticsDTO;

public class OffAxisDto
{
    public string SystemGroupArrayId { get; set; }

    public bool IsOffAxisEnabled { get; set; }

    public bool IsOffAxisPositive { get; set; }

    public double OffAxisAngle { get; set; }
}
