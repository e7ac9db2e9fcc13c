/*
 * Finds a point by one-based label in any array. It writes the point to the ref argument and
 * returns true only when the label is in range.
 */
using System.Drawing;

namespace MechEngLib
{
    public static class ProductHelper
    {
        // This method is global.
        public static bool GetGroundPoint(in PointF[] groundPoints, int groundPointLabel, ref PointF groundPoint)
        {
            if (MathHelper.InRange(1, groundPointLabel, groundPoints.Length))
            {
                groundPoint = groundPoints[groundPointLabel - 1];
                return true;
            }
            return false;
        }
    }
}
