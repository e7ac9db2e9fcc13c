/*
 * Describes one unit of a loudspeaker system relative to its array: ids, product, type, relative
 * position and angles, optional acoustical centre coordinates, preset, circuit grouping, gain,
 * delay, position, amplification mode and four corner points. Clone returns a new instance with
 * every scalar and string copied and each corner point cloned. The copy therefore never shares a
 * Point3DModel with the source.
 */
using System;
using CommonSgfEnums;
using Point3DModel = Common.Mechanics.Point3DModel;

namespace PredictionDTO.ArrayTemplate
{
    public class UnitRelativeResponseDTO : ICloneable
    {
        public string RequestId { get; set; }
        public string LoudSpeakerSystemId { get; set; }
        public string UnitRelativeId { get; set; }
        public string UniqueMechanicalId { get; set; }
        public string ProductId { get; set; }
        public int UnitType { get; set; }
        public double UnitRelativePosX { get; set; }
        public double UnitRelativePosY { get; set; }
        public double UnitRelativePosZ { get; set; }
        /// <summary>
        /// Acoustical centre coordinates are nullable floats, unlike the double positions, so an
        /// unset centre stays distinct from zero and is copied as null.
        /// </summary>
        public float? AcousticalCenterX { get; set; }
        public float? AcousticalCenterY { get; set; }
        public float? AcousticalCenterZ { get; set; }
        public double UnitRelativeHAngle { get; set; }
        public double UnitRelativeVAngle { get; set; }
        public double UnitRelativeRollAngle { get; set; }
        public string Preset { get; set; }
        /// <summary>
        /// CircuitGrouping is an int here, while PresetsAndCircuitGroup stores its circuit grouping
        /// as a string, so moving a value between the two needs parsing or formatting.
        /// </summary>
        public int CircuitGrouping { get; set; }
        public string MechanicalUnitId { get; set; }
        public double Gain { get; set; }
        public double Delay { get; set; }
        public int Position { get; set; }
        public string PinPosition { get; set; }
        public int Orientation { get; set; }
        public AmplificationMode AmplificationMode { get; set; }
        public string ParentProductId { get; set; }
        public string Abc { get; set; }
        public double HAngle { get; set; }
        public int Cgroup { get; set; }

        /// <summary>
        /// The four corner points are reference types; Clone copies each through ?., so a missing
        /// corner stays null rather than throwing.
        /// </summary>
        public Point3DModel FrontTop { get; set; }
        public Point3DModel RearTop { get; set; }
        public Point3DModel FrontBottom { get; set; }
        public Point3DModel RearBottom { get; set; }

        // Deep clone
        public object Clone()
        {
            // The 28 scalar and string properties are copied in declaration order by value or as
            // immutable strings, and the four points are cloned last.
            return new UnitRelativeResponseDTO()
            {
                RequestId = this.RequestId,
                LoudSpeakerSystemId = this.LoudSpeakerSystemId,
                UnitRelativeId = this.UnitRelativeId,
                UniqueMechanicalId = this.UniqueMechanicalId,
                ProductId = this.ProductId,
                UnitType = this.UnitType,
                UnitRelativePosX = this.UnitRelativePosX,
                UnitRelativePosY = this.UnitRelativePosY,
                UnitRelativePosZ = this.UnitRelativePosZ,
                AcousticalCenterX = this.AcousticalCenterX,
                AcousticalCenterY = this.AcousticalCenterY,
                AcousticalCenterZ = this.AcousticalCenterZ,
                UnitRelativeHAngle = this.UnitRelativeHAngle,
                UnitRelativeVAngle = this.UnitRelativeVAngle,
                UnitRelativeRollAngle = this.UnitRelativeRollAngle,
                Preset = this.Preset,
                CircuitGrouping = this.CircuitGrouping,
                MechanicalUnitId = this.MechanicalUnitId,
                Gain = this.Gain,
                Delay = this.Delay,
                Position = this.Position,
                PinPosition = this.PinPosition,
                Orientation = this.Orientation,
                AmplificationMode = this.AmplificationMode,
                ParentProductId = this.ParentProductId,
                Abc = this.Abc,
                HAngle = this.HAngle,
                Cgroup = this.Cgroup,
                FrontTop = (Point3DModel)FrontTop?.Clone(),
                FrontBottom = (Point3DModel)FrontBottom?.Clone(),
                RearTop = (Point3DModel)RearTop?.Clone(),
                RearBottom = (Point3DModel)RearBottom?.Clone()
            };
        }
    }
}
