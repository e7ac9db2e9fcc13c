/*
 * Plain record of one mechanical unit: its ids, angle label, type, position and pin position, with
 * no copying or JSON naming of its own.
 */
namespace PredictionDTO.Mechanics;

public class MechanicalUnitModel
{
    public string MechanicalUnitId { get; set; }
    public string ProductId { get; set; }
    public double AngleLabel { get; set; }
    public int UnitType { get; set; }
    public string UniqueMechanicalId { get; set; }
    public int Position { get; set; }
    public float PinPosition { get; set; }

    public string ParentProductId { get; set; }
}
