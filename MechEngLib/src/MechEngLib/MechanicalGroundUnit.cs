/*
 * Represents a ground unit with zero limits, point B at the origin, and a list of ground points
 * with limits. The points can be read all at once as coordinates or one at a time by a one-based
 * label.
 */
using System.Drawing;
using System.Linq;

namespace MechEngLib
{
    public class MechanicalGroundUnit : BaseUnit, IGroundUnit
    {
        public SuspensionPoint[] m_groundPoints;

        public MechanicalGroundUnit(string id, string name, PointF cog, float weight, PointF PointH, SuspensionPoint[] groundPoints)
            : base(id, name, cog, weight, 0, 0, new PointF(), PointH) {
            this.m_groundPoints = groundPoints;
        }
        #region Unit Interface
        public PointF[] GetGroundPoints()
        {
            return this.m_groundPoints.Select(eachItem => eachItem.Point).ToArray();
        }
        #endregion

        /// <summary>
        /// Writes to groundPoint only when the label passes the range check. On failure it returns
        /// false and leaves the caller's value unchanged; label 1 reads element 0.
        /// </summary>
        public bool GetGroundPoint(int groundPointLabel, ref PointF groundPoint)
        {
            bool ret = false;
            if(MathHelper.InRange(1, groundPointLabel, this.m_groundPoints.Length))
            {
                groundPoint = this.m_groundPoints[groundPointLabel - 1].Point;
                return true;
            }
            return ret;
        }
    }
}
