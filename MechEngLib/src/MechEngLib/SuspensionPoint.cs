/*
 * Defines point-and-limit value holders. SuspensionPoint and CablePoint get a public limit and
 * coordinate from PointWithLimit, and the parameterless constructors leave limit 0 at the origin.
 * ConnectionPoint pairs a coordinate with a label that starts empty.
 */
using System.Drawing;

namespace MechEngLib
{
    public class SuspensionPoint : PointWithLimit
    {
        public SuspensionPoint() {
            
        }
        
    }

    public class CablePoint : PointWithLimit
    {
        public CablePoint(float limit, PointF point) : base(limit, point) {
            
        }

        public CablePoint() {
            
        }
    }
    

    public class PointWithLimit
    {
        public float Limit;

        public PointF Point;

        public PointWithLimit() {}

        public PointWithLimit(float limit, PointF point) {
            Limit = limit;
            Point = point;
        }
    }

    public class ConnectionPoint
    {
        public PointF point;
        public string label = string.Empty;

        public ConnectionPoint() {
            
        }
    }
}
