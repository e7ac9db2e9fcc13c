/*
 * A weightless unit with origin points, zero front limit, and no point B.
 */
using System.Drawing;

namespace MechEngLib
{
    public class NoFrame : BaseUnit
    {
        public NoFrame() 
            : base("NO_FRAME", " No Frame", new PointF(), 0, 0, new Point()) { }
    }
}
