/*
 * Represents a pull-back unit whose point A serves as both its top rear connection and its
 * pull-back point. It also holds one suspension point with a limit. Base points B and H are the
 * origin.
 */
using System.Drawing;

namespace MechEngLib
{
    public class MechanicalPullBackUnit : BaseUnit, IHasRearConnection, IPullBack
    {
        public PointF m_A { get; }

        private SuspensionPoint m_suspensionPoint;

        /// <summary>
        /// Takes weight after the two limits, unlike most units, and passes it to the base in the
        /// usual position.
        /// </summary>
        public MechanicalPullBackUnit(string id, string name, PointF cog, float limitFront, float limitRear, float weight,
            PointF PointA, SuspensionPoint suspensionPoint) : base(id, name, cog, weight, limitFront, limitRear, new PointF(),
            new PointF())
        {
            this.m_A = PointA;
            this.m_suspensionPoint = suspensionPoint;
        }

        #region Unit Interface
        public PointF? GetTopRearConnectionPoint() {
            return m_A;
        }
        public PointF GetPullBackPoint() {
            return m_A;
        }
        /// <summary>
        /// Requires the SuspensionPoint given to the constructor to be non-null; the limit getter
        /// below reads the same object.
        /// </summary>
        public PointF GetSuspensionPoint() {
            return this.m_suspensionPoint.Point;
        }

        public float GetSuspensionPointLimit() {
            return this.m_suspensionPoint.Limit;
        }
        #endregion
    }
}
