/*
 * Represents an acoustic unit with an optional top rear point A, an acoustic center and ground
 * points. Its three constructors give three shapes: ground-only, fully connected, and front-only.
 * Callers can tell them apart through GetTopRearConnectionPoint and GetPointB.
 */
using System.Drawing;
using System.Linq;

namespace MechEngLib
{
    public class AcousticalSubUnit : BaseUnit, IHasRearConnection, IGroundUnit, IHasAcousticCenter
    {
        /// <summary>
        /// Null when the unit has no top rear connection; GetTopRearConnectionPoint passes the null
        /// on to callers.
        /// </summary>
        private PointF? m_A { get; set; }

        private PointF m_L { get; set; }

        private SuspensionPoint[] m_groundPoints;

        private bool m_groundOnly;

        /// <summary>
        /// Ground-only form: both limits are set to -1, point B is the origin rather than null, A
        /// is null, and m_groundOnly is the only flag set to true; the other constructors leave it
        /// false.
        /// </summary>
        public AcousticalSubUnit(string id, string name, PointF cog, float weight, PointF pointH, PointF acousticCenter, SuspensionPoint[] groundPoints)
            : base(id, name, cog, weight, -1, -1, new PointF(), pointH)
        {
            this.m_A = null;
            this.m_L = acousticCenter;
            this.m_groundPoints = groundPoints;
            this.m_groundOnly = true;
        }

        public AcousticalSubUnit(string id, string name, PointF cog, float weight, float limitFront, float limitRear, PointF pointA, PointF pointB, PointF pointH, PointF acousticCenter, SuspensionPoint[] groundPoints)
            : base(id, name, cog, weight, limitFront, limitRear, pointB, pointH)
        {
            this.m_A = pointA;
            this.m_L = acousticCenter;
            this.m_groundPoints = groundPoints;
        }

        /// <summary>
        /// Uses the BaseUnit constructor without a rear limit, so m_LimitRear and m_B stay null,
        /// and m_A keeps its default of null.
        /// </summary>
        public AcousticalSubUnit(string id, string name, PointF cog, float weight, float limitFront, PointF pointH, PointF acousticCenter, SuspensionPoint[] groundPoints)
            : base(id, name, cog, weight, limitFront, pointH)
        {
            this.m_L = acousticCenter;
            this.m_groundPoints = groundPoints;
        }

        #region Unit Interface
        public PointF? GetTopRearConnectionPoint()
        {
            return this.m_A;
        }

        public PointF GetAcousticCenterPoint()
        {
            return this.m_L;
        }

        /// <summary>
        /// Projects each SuspensionPoint to its coordinate and drops its limit, so the array passed
        /// to the constructor must be non-null by this point.
        /// </summary>
        public PointF[] GetGroundPoints()
        {
            return this.m_groundPoints.Select(eachItem => eachItem.Point).ToArray();
        }
        #endregion
    }
}
