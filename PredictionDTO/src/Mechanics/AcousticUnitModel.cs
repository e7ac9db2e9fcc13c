/*
 * Holds one acoustic unit's product, angle, placement, colour and circuit data, and copies itself
 * through ICloneable. Clone builds a new instance and assigns each of the eleven properties. Since
 * they are value types or immutable strings, the copy shares no mutable state with the source.
 */
using System;

namespace PredictionDTO.Mechanics;

public class AcousticUnitModel : ICloneable
{
    public string AcousticUnitId { get; set; }
    public string ProductId { get; set; }
    public double AngleLabel { get; set; }
    public int UnitType { get; set; }
    public int Orientation { get; set; }
    public int Position { get; set; }
    public string Color { get; set; }
    public int CircuitId { get; set; }
    public string CircuitName { get; set; }
    public float PinPosition { get; set; }
    public string UniqueMechanicalId { get; set; }
    /// <summary>
    /// Callers must cast the returned object back to AcousticUnitModel. A property added later must
    /// also be added to this initializer, or clones will hold its default value.
    /// </summary>
    public object Clone()
    {
        return new AcousticUnitModel()
        {
            AcousticUnitId = this.AcousticUnitId,
            ProductId = this.ProductId,
            AngleLabel = this.AngleLabel,
            Orientation = this.Orientation,
            Position = this.Position,
            Color = this.Color,
            CircuitId = this.CircuitId,
            CircuitName = this.CircuitName,
            PinPosition = this.PinPosition,
            UniqueMechanicalId = this.UniqueMechanicalId,
            UnitType = this.UnitType
        };
    }
}
