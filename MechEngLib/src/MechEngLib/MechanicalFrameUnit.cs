/*
 * Represents a frame with an ordered list of suspension points, front and rear label spans,
 * optional per-hole angle limits, a cable point and a vertical offset. Spans hold one-based labels
 * into m_suspensionPoints, and GetSuspensionPoint turns a label into a coordinate.
 * GetOriginPointForExtensionBar picks the label from the spans by orientation and flags.
 * GetSuspensionPoints returns all points reversed for FRONT, otherwise an optional label range.
 */
using System;
using System.Drawing;
using System.Linq;

namespace MechEngLib
{

    public class MechanicalFrameUnit : BaseUnit
    {

        public PointF m_compressionLinkPoint { get; }
        public SuspensionPoint[] m_suspensionPoints;

        public CablePoint m_cablePoint;


        /// <summary>
        /// One-based labels into m_suspensionPoints; the constructor guarantees min &lt;= max
        /// within each pair.
        /// </summary>
        public int m_front_min;
        public int m_front_max;
        public int m_rear_min;
        public int m_rear_max;

        /// <summary>
        /// Indexed directly by nHole, without the one-based shift used for suspension labels;
        /// either array may be null.
        /// </summary>
        public float[] m_angle_min;
        public float[] m_angle_max;

        private float? m_yOffset;


        public MechanicalFrameUnit(
            string id, string name, PointF cog,
            float weight, float limitFront, float limitRear,
            PointF PointB, PointF PointH,
            float? yOffset,
            int? frontMin, int? frontMax,
            int?rearMin, int? rearMax,
            SuspensionPoint[] suspensionPoints, CablePoint cablePoint,
            float[] angle_min = null, float[] angle_max = null
            )
            : base(id, name, cog,
                weight, limitFront, limitRear,
                PointB, PointH) {
            this.m_yOffset = yOffset;
            this.m_suspensionPoints = suspensionPoints;
            // The cable point must be non-null. Its coordinate is copied here once, so later edits
            // to m_cablePoint.Point do not change m_compressionLinkPoint.
            this.m_compressionLinkPoint = cablePoint.Point;

            // Sorts each pair so the bounds cannot be swapped, and a null becomes 0. For example,
            // frontMin 5 and frontMax 2 give 2 and 5; a null frontMin with frontMax 4 gives 0 and
            // 4.
            m_front_min = Math.Min(frontMin.GetValueOrDefault(), frontMax.GetValueOrDefault());
            m_front_max = Math.Max(frontMin.GetValueOrDefault(), frontMax.GetValueOrDefault());

            m_rear_min = Math.Min(rearMin.GetValueOrDefault(), rearMax.GetValueOrDefault());
            m_rear_max = Math.Max(rearMin.GetValueOrDefault(), rearMax.GetValueOrDefault());

            m_angle_min = angle_min;
            m_angle_max = angle_max;

            this.m_cablePoint = cablePoint;
        }

        public CablePoint GetCablePointInfo() {
            return this.m_cablePoint;
        }

        /// <summary>
        /// FRONT returns every point in reverse order and ignores frameSpan. Otherwise frameSpan is
        /// an inclusive label range: (2, 4) becomes AsSpan(1, 3), which yields labels 2, 3 and 4. A
        /// range outside the array makes AsSpan throw ArgumentOutOfRangeException.
        /// </summary>
        public PointF[] GetSuspensionPoints(_Orientation orientation, Tuple<int, int>? frameSpan = null) {
            if (orientation == _Orientation.FRONT) {
                return this.m_suspensionPoints.Reverse().Select(eachItem => eachItem.Point).ToArray();
            }

            if (frameSpan != null) {
                return this.m_suspensionPoints.AsSpan(frameSpan.Item1 - 1, frameSpan.Item2 - frameSpan.Item1 + 1)
                    .ToArray().Select(eachItem => eachItem.Point).ToArray();
            }
            
            return this.m_suspensionPoints.Select(eachItem => eachItem.Point).ToArray();
        }

        public int[] GetFrontPointSpan() {
            return new[] {this.m_front_min, this.m_front_max};
        }

        public int[] GetRearPointSpan() {
            return new[] { this.m_rear_min, this.m_rear_max };
        }

        // Mainly for ebPB.
        // We don't update m_front_max for open frame while PB.
        public int[] GetFrontPointSpanPB() {
            // Pairs the front start with the rear end, giving one span that covers both groups.
            return new[] { this.m_front_min, this.m_rear_max };
        }

        /// <summary>
        /// Falls back to -180 and 180 for each bound whose array is null; otherwise nHole must be a
        /// valid index into that array.
        /// </summary>
        public void GetAngleMinMaxForSingle(int nHole, out float Amin, out float Amax) {
            if (this.m_angle_min == null) {
                Amin = -180f;
            }
            else {
                Amin = this.m_angle_min[nHole];
            }

            if (this.m_angle_max == null) {
                Amax = 180f;
            }
            else {
                Amax = this.m_angle_max[nHole];
            }
        }

        public PointF GetOriginPointForExtensionBar(_Orientation ebOrientation, bool isAfEbIntegrated,
            bool flipForOrientation) {
            
            // Integrated setups use rear_min when flipped and front_min otherwise. Separate ones
            // use rear_max for a FRONT bar and front_min for any other orientation. A span left at
            // 0 resolves to the origin through GetSuspensionPoint.
            int suspensionPointLabel;
            
            if (isAfEbIntegrated) {
                suspensionPointLabel = flipForOrientation ? this.m_rear_min : this.m_front_min;
            }
            else {
                suspensionPointLabel = ebOrientation == _Orientation.FRONT ? this.m_rear_max : this.m_front_min;
            }
            
            return this.GetSuspensionPoint(suspensionPointLabel);
        }

        /// <summary>
        /// Label n reads element n - 1. A null label, or one that MathHelper.InRange rejects
        /// against 1 and the array length, yields the origin point.
        /// </summary>
        public PointF GetSuspensionPoint(int? suspensionPointLabel) {
            return suspensionPointLabel != null && MathHelper.InRange(1, suspensionPointLabel.Value, m_suspensionPoints.Length)
                ? m_suspensionPoints[suspensionPointLabel.Value - 1].Point
                : new PointF();
        }

        public float GetYOffset() {
            // A null offset is reported as 0.
            return this.m_yOffset.GetValueOrDefault();
        }
    }
}
