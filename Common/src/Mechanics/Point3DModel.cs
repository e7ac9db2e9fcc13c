/*
 * A mutable 3D point with X, Y and Z coordinates. Its pairwise selectors serve as aggregate
 * functions that keep the lower or higher point on one axis.
 */
using System;

namespace Common.Mechanics;

public class Point3DModel : ICloneable
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }


    /// <summary>
    /// Strict comparison: on equal X the second argument is returned. The other selectors behave
    /// the same way.
    /// </summary>
    public static Point3DModel MinXPoint(Point3DModel point1, Point3DModel point2)
    {
        return point1.X < point2.X ? point1 : point2;
    }

    public static Point3DModel MaxXPoint(Point3DModel point1, Point3DModel point2)
    {
        return point1.X > point2.X ? point1 : point2;
    }

    public static Point3DModel MinYPoint(Point3DModel point1, Point3DModel point2)
    {
        return point1.Y < point2.Y ? point1 : point2;
    }

    public static Point3DModel MaxYPoint(Point3DModel point1, Point3DModel point2)
    {
        return point1.Y > point2.Y ? point1 : point2;
    }

    /// <summary>
    /// Copies only the three coordinates, which are value types, so the copy is fully independent.
    /// </summary>
    public object Clone()
    {
        return new Point3DModel()
        {
            X = X, Y = Y, Z = Z
        };
    }
}
