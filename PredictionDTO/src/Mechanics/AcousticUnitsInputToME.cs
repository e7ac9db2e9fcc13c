/*
 * Carries a subset of the acoustic unit data in AcousticUnitModel, without the colour, circuit or
 * pin fields, and copies it field by field.
 */
using System;

namespace PredictionDTO.Mechanics;

public class AcousticUnitsInputToME : ICloneable
{
    public string AcousticUnitId { get; set; }
    public string ProductId { get; set; }
    public double AngleLabel { get; set; }
    public int UnitType { get; set; }
    public string UniqueMechanicalId { get; set; }
    public int Position { get; set; }
    public int Orientation { get; set; }

    /// <summary>
    /// All seven properties are copied as values or immutable strings, so the clone is independent,
    /// but the caller still has to cast the result.
    /// </summary>
    public object Clone()
    {
        return new AcousticUnitsInputToME
        {
            AcousticUnitId = this.AcousticUnitId,
            ProductId = this.ProductId,
            AngleLabel = this.AngleLabel,
            UnitType = this.UnitType,
            Orientation = this.Orientation,
            Position = this.Position,
            UniqueMechanicalId = this.UniqueMechanicalId
        };
    }
}
