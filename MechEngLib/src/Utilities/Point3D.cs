/*
 * Mutable 3D point whose raw float coordinates are changed in place by the offset, scale and shift
 * methods. X, Y and Z return values rounded to four decimals, while Xo, Yo and Zo return the raw
 * values and stay out of JSON.
 */
using System.Drawing;
using Newtonsoft.Json;
using System;
using System.Dynamic;

namespace Utilities
{
    public class Point3D
    {
        public Point3D(Point3D p3D)
        {
            this.x = p3D.x;
            this.y = p3D.y;
            this.z = p3D.z;
        }

        public Point3D(float x, float y, float z) 
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        private float x;

        private float y;

        private float z;

        /// <summary>
        /// PointF X becomes x and PointF Y becomes z, with the given value as the y height.
        /// </summary>
        public Point3D(PointF twoDPoint, float defaultY = 0)
        {
            this.x = twoDPoint.X;
            this.y = defaultY;
            this.z = twoDPoint.Y;
        }

        public void Offset3D(Point3D point)
        {
            // Subtracts the argument's rounded coordinates, so an offset of 1.23456 removes
            // 1.2346.
            this.x -= point.X;
            this.z -= point.Z;
            this.y -= point.Y;
        }
        public void Scale(float coeff)
        {
            this.x *= coeff;
            this.z *= coeff;
            this.y *= coeff;
        }

        public void OffsetYAndZ(Point3D point)
        {
            this.z -= point.Z;
            this.y -= point.Y;
        }

        public void ShiftZ(float val)
        {
            this.z += val;
        }

        public void ShiftX(float val)
        {
            this.x += val;
        }

        /// <summary>
        /// Returns a new point and leaves this one unchanged.
        /// </summary>
        public Point3D GetYShiftedVal(float val)
        {
            return new Point3D(x, y + val, z);
        }

        public float Y { get { return MathF.Round(y, MathHelper.PRECISION_OF_DECIMAL_DIGITS); } }
        public float X { get { return MathF.Round(x, MathHelper.PRECISION_OF_DECIMAL_DIGITS); } }
        public float Z { get { return MathF.Round(z, MathHelper.PRECISION_OF_DECIMAL_DIGITS); } }

        [JsonIgnore] public float Yo { get { return y; } }
        [JsonIgnore] public float Xo { get { return x; } }
        [JsonIgnore] public float Zo { get { return z; } }

    }
}
