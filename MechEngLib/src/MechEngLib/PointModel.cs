/*
 * Wraps a PointF in a reference type so that a point can be shared and changed in place, as Plane
 * does with its getter-only corners. Get returns a copy of the struct, so changing that copy
 * leaves the model untouched.
 */
using System.Drawing;

namespace MechEngLib
{
    public class PointModel
    {
        private PointF point;

        public float X 
        {
            get { return point.X; }
            set { point.X = value; }
        }

        public float Y
        {
            get { return point.Y; }
            set { point.Y = value; }
        }

        public PointF Get()
        {
            return point;
        }

        public void Set(PointF pt)
        {
            X = pt.X;
            Y = pt.Y;
        }

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
