/*
 * Represents an acoustic unit with a front and rear limit, points A, B and H, and an acoustic
 * center. Every value is fixed in the constructor, so both getters return what was passed in.
 */
using System.Drawing;

namespace MechEngLib
{
    public class AcousticalUnit : BaseUnit, IHasRearConnection, IHasAcousticCenter
    {
        public AcousticalUnit(string id, string name, PointF cog, float weight, float limitFront, float limitRear, PointF pointA, PointF pointB, PointF pointH, PointF acousticCenter)
            : base(id, name, cog, weight, limitFront, limitRear, pointB, pointH)
        {
            m_A = pointA;
            m_L = acousticCenter;
        }

        #region Unit Interface
        public PointF? GetTopRearConnectionPoint()
        {
            return m_A;
        }

        public PointF GetAcousticCenterPoint()
        {
            return m_L;
        }
        #endregion

        #region Setter / Getter

        /// <summary>
        /// Declared nullable to match the rear-connection getter, but the only constructor always
        /// assigns it, so it is never null here.
        /// </summary>
        private PointF? m_A { get; }

        private PointF m_L { get; }

        #endregion
    }
}
