/*
 * Represents a frame that stands in the ground. Base limits are zero, points B and H are the
 * origin, every frame span is -1, and the cable point is an empty default. Its ground points also
 * serve as the frame's suspension points. With three or more, the third becomes the extension-bar
 * origin and the trailing point is removed from the list.
 */
using System.Drawing;
using System.Linq;

namespace MechEngLib
{

    public class MechanicalFrameInGroundUnit : MechanicalFrameUnit, IGroundUnit
    {
        private SuspensionPoint m_EbOriginPoint;

        /// <summary>
        /// Takes weight before cog, unlike the other unit constructors, and passes them to the base
        /// in cog, weight order.
        /// </summary>
        public MechanicalFrameInGroundUnit(string id, string name, float weight, PointF cog, float? yOffset, SuspensionPoint[] groundPoints)
            : base(
                id,
                name,
                cog,
                weight,
                0,
                0,
                new PointF(),
                new PointF(),
                yOffset,
                frontMin: -1,
                frontMax: -1,
                rearMin: -1,
                rearMax: -1,
                groundPoints,
                new CablePoint()
            ) {
            // With exactly three points, labels 1 and 2 stay as ground points and label 3 becomes
            // the extension-bar origin. The base constructor had already stored the full array, so
            // this overwrites it.
            if (groundPoints.Length >= 3) {
                this.m_EbOriginPoint = groundPoints[2];
                this.m_suspensionPoints = groundPoints.SkipLast(1).ToArray();
            }
            else {
                this.m_suspensionPoints = groundPoints.ToArray();
            }
        }

        /// <summary>
        /// Returns the origin when fewer than three ground points were given, because no origin
        /// point is stored in that case.
        /// </summary>
        public PointF GetOriginPointForExtensionBar() {
            if (this.m_EbOriginPoint != null) {
                return this.m_EbOriginPoint.Point;
            }
            else { 
                return new PointF();
            }
        }

        #region Unit Interface
        /// <summary>
        /// Reads the trimmed m_suspensionPoints, not the raw constructor array.
        /// </summary>
        public new PointF[] GetGroundPoints()
        {
            return this.m_suspensionPoints.Select(eachItem => eachItem.Point).ToArray();
        }
        #endregion
    }


}
