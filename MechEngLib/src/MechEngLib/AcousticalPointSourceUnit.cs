/*
 * Represents an acoustic unit built through the BaseUnit constructor without a rear limit or point
 * B, so GetPointB returns null. It keeps an acoustic center point and returns it unchanged from
 * GetAcousticCenterPoint.
 */
using System.Drawing;

namespace MechEngLib
{
    // point source units have no rear point
    public class AcousticalPointSourceUnit : BaseUnit, IHasAcousticCenter
    {
        private PointF m_L { get; set; }

        private SuspensionPoint[] m_groundPoints;

        public AcousticalPointSourceUnit(string id, string name, PointF cog, float weight, float limitFront, PointF pointH, PointF acousticCenter, SuspensionPoint[] groundPoints)
            : base(id, name, cog, weight, limitFront, pointH)
        {
            this.m_L = acousticCenter;

            this.m_groundPoints = groundPoints;
        }

        #region Unit Interface
        public PointF GetAcousticCenterPoint()
        {
            return this.m_L;
        }
        #endregion
    }
}
