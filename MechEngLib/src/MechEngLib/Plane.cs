/*
 * Models a 2D segment between two mutable points, P1F and P2F, which InitFloor sets together.
 * Length, direction angle and slope are derived from the X and Y differences of the two points.
 * P1L and P2L return new PointF copies moved in Y by ListeningOffset; that offset is fixed at
 * zero, so they equal the stored points. PlaneType drives three read-only flags, each true for
 * exactly one enum value, while IsHidden and IsStandingHt are plain switches.
 */
using System;

using System.Drawing;

namespace MechEngLib
{
    public class Plane
    {
        /// <summary>
        /// The properties are getter-only, but the PointModel objects are mutable, so callers
        /// change them in place through Set or InitFloor instead of replacing them.
        /// </summary>
        public PointModel P1F { get; } = new PointModel();
        public PointModel P2F { get; } = new PointModel();
        public PointF P1L
        {
            get
            {
                return new PointF(P1F.X, P1F.Y + ListeningOffset);
            }
        }

        public PointF P2L
        {
            get
            {
                return new PointF(P2F.X, P2F.Y + ListeningOffset);
            }
        }

        public PlaneTypeEnum PlaneType { get; set; }
        public bool IsArchitectural
        {
            get
            {
                return PlaneType == PlaneTypeEnum.Architectural;
            }
        }

        public bool IsVirtual 
        {
            get
            {
                return PlaneType == PlaneTypeEnum.Virtual;
            }
        }

        public bool IsListening
        {
            get
            {
                return PlaneType == PlaneTypeEnum.Listening;
            }
        }

        public bool IsHidden { get; set; }

        public bool IsStandingHt { get; set; } = true;
        private float StandingHt = 1.7F;
        private float SittingHt = 1.2F;
        
        
        
        public float Dx()
        {
            return P2F.X - P1F.X;
        }

        public float Dy()
        {
            return P2F.Y - P1F.Y;
        }

        public float Length()
        {
            return (float)Math.Sqrt(Dx() * Dx() + Dy() * Dy());
        }

        public float ListeningOffset
        {
            get
            {
                return 0F;
            }
        }
        /// <summary>
        /// Atan2 takes the Y difference first and returns radians in -π..π, measured from +X; for
        /// example, (0,0) to (0,2) gives π/2, and identical points give 0.
        /// </summary>
        public double Angle()
        {
            return Math.Atan2(P2F.Y - P1F.Y, P2F.X - P1F.X);
        }
        /// <summary>
        /// The division is done in float before widening to double, so a zero X difference gives
        /// ±Infinity, or NaN when Y is also zero; for (0,0) to (2,1) the slope is 0.5.
        /// </summary>
        public double Slope()
        {
            return (P2F.Y - P1F.Y)/(P2F.X - P1F.X);
        }
        public void InitFloor(float x1, float y1, float x2, float y2)
        {
            P1F.Set(x1, y1);
            P2F.Set(x2, y2);
        }
    }
}
