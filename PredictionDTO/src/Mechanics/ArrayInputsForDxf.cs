/*
 * Adds a group name and position to ArrayInputs; the inherited Clone returns a plain ArrayInputs
 * without these four values.
 */
namespace PredictionDTO.Mechanics;

public class ArrayInputsForDxf : ArrayInputs
{
    public string GroupName { get; set; }
    public double PositionX { get; set; }
    public double PositionY { get; set; }
    public double PositionZ { get; set; }
}
