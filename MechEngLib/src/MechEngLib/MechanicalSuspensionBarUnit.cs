/*
 * Represents a suspension bar with one suspension point and a pull-back point. The pull-back point
 * is stored as the base point B and point H is the origin. GetPullBackPoint reads it back from
 * m_B.
 */
using System.Drawing;

namespace MechEngLib
{
    public class MechanicalSuspensionBarUnit : BaseUnit, IPullBack
    {
        private SuspensionPoint m_suspensionPoint;
        public MechanicalSuspensionBarUnit(string id, string name, PointF cog, float weight, float limitFront, float limitRear, SuspensionPoint suspensionPoint, PointF pullBackPoint)
            : base(
                id,
                name,
                cog,
                weight,
                limitFront,
                limitRear,
                pullBackPoint,
                new PointF()
            ) {
            this.m_suspensionPoint = suspensionPoint;
        }


        /// <summary>
        /// Same as the other constructor, except that the front limit is fixed at 0.
        /// </summary>
        public MechanicalSuspensionBarUnit(string id, string name, PointF cog, float weight, float limitRear, SuspensionPoint suspensionPoint, PointF pullBackPoint)
            : base(
                id,
                name,
                cog,
                weight,
                0,
                limitRear,
                pullBackPoint,
                new PointF()
            ) {
            this.m_suspensionPoint = suspensionPoint;
        }

        /// <summary>
        /// Both constructors assign m_B, so GetValueOrDefault always returns the given pull-back
        /// point, never the fallback.
        /// </summary>
        public PointF GetPullBackPoint() {
            return m_B.GetValueOrDefault();
        }

        public PointF GetSuspensionPoint() {
            return this.m_suspensionPoint.Point;
        }

        public float GetSuspensionPointLimit() {
            return this.m_suspensionPoint.Limit;
        }
    }
}
