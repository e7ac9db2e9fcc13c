/*
 * Carries one mechanical unit's input: ids, angle label, roll angle, optional front and rear
 * suspension points, position relative to an acoustic unit, type and optional frame bar count.
 * Clone is a typed method rather than ICloneable and copies all eleven properties. Each of them is
 * a string or value type, so the copy can be changed freely without affecting the original.
 */
namespace PredictionDTO.Mechanics
{
    public class MechanicalUnitsInputToME
    {
        public string MechanicalUnitId { get; set; }
        public string ProductId { get; set; }
        public double AngleLabel { get; set; }
        public int RollAngle { get; set; }
        public string UniqueMechanicalId { get; set; }
        public int? RearSuspensionPoint { get; set; }
        public int? FrontSuspensionPoint { get; set; }
        public int PositionBasedOnAcousticUnit { get; set; }
        public int UnitType { get; set; }
        public string ParentProductId { get; set; }
        public int? FrameBarCount { get; set; }
        public MechanicalUnitsInputToME Clone()
        {
            return new MechanicalUnitsInputToME()
            {
                UniqueMechanicalId = this.UniqueMechanicalId,
                AngleLabel = this.AngleLabel,
                RollAngle = this.RollAngle,
                FrameBarCount = this.FrameBarCount,
                FrontSuspensionPoint = this.FrontSuspensionPoint,
                MechanicalUnitId = this.MechanicalUnitId,
                ProductId = this.ProductId,
                ParentProductId = this.ParentProductId,
                PositionBasedOnAcousticUnit = this.PositionBasedOnAcousticUnit,
                UnitType = this.UnitType,
                RearSuspensionPoint = this.RearSuspensionPoint

            };
        }
    }
}
