using System.Drawing;
using System.Linq;

namespace MechEngLib
{
    public class MechanicalBasePlateUnit : BaseUnit, IGroundUnit
    {
        /// <summary>
        /// defines the PIN point (on a trunnion or baseplate) where the (hard)suspension bar should attach to
        /// </summary>
        public PointF m_A { get; private set; }

        private float m_roosterAngle;

        /// <summary>
        /// defines the GROUND points where the loudspeaker should sit
        /// </summary>
        public SuspensionPoint[] m_groundPoints;

        /// <summary>
        /// Both base limits are 0 and there is no B point; A is the pin for the suspension bar.
        /// </summary>
        public MechanicalBasePlateUnit(string id, string name, PointF cog, float weight, PointF PointA, PointF PointH, SuspensionPoint[] groundPoints, float roosterAngle)
            : base(id, name, cog, weight, 0, 0, new PointF(), PointH) {
            m_A = PointA;
            m_groundPoints = groundPoints;
            m_roosterAngle = roosterAngle;
        }

        #region Unit Interface
        public PointF[] GetGroundPoints()
        {
            return this.m_groundPoints.Select(eachItem => eachItem.Point).ToArray();
        }
        #endregion

        public float GetRoosterAngle()
        {
            return m_roosterAngle;
        }
    }
}
