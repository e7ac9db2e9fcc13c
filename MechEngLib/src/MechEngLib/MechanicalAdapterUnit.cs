/*
 * Represents an adapter with a top rear point A, a compression link point C and one suspension
 * point with a limit, plus the base points B and H. All of them are fixed at construction, and the
 * getters expose them without changing them.
 */
using System.Drawing;

namespace MechEngLib
{
    public class MechanicalAdapterUnit : BaseUnit, IHasRearConnection
    {
        public MechanicalAdapterUnit(string id, string name, PointF cog, float weight, float limitFront, float limitRear,
            PointF PointA, PointF PointB, PointF PointH, PointF PointC, SuspensionPoint suspensionPoint) :
            base(id, name, cog, weight, limitFront, limitRear, PointB, PointH) {

            this.m_A = PointA;
            this.m_C = PointC;
            this.m_suspensionPoint = suspensionPoint;
        }

        #region Unit Interface
        /// <summary>
        /// Always has a value, because the constructor assigns A on every path; the nullable type
        /// only matches the rear-connection getter.
        /// </summary>
        public PointF? GetTopRearConnectionPoint() {
            return m_A;
        }

        public PointF? GetCompressionLinkPoint() {
            return m_C;
        }

        /// <summary>
        /// Reads from the SuspensionPoint passed to the constructor, which must be non-null;
        /// GetSuspensionPointLimit reads the same object.
        /// </summary>
        public PointF GetSuspensionPoint() {
            return this.m_suspensionPoint.Point;
        }

        public float GetSuspensionPointLimit() {
            return this.m_suspensionPoint.Limit;
        }
        #endregion

        #region Setter / Getter
        private PointF? m_A { get; }
        private PointF? m_C { get; }
        private SuspensionPoint m_suspensionPoint;

        #endregion
    }
}
