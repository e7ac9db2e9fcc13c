/*
 * A box described by four corner points. It reports the smallest and largest coordinate on each
 * axis, and it picks the corner with the lowest or highest X or Y using a pairwise selector such
 * as Point3DModel.MinXPoint. Clone copies the corners deeply.
 */
using Common.Mechanics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.MELDAVEL;

public class ContainerEdge : ICloneable
{
    public Point3DModel FrontLeft { get; set; }
    public Point3DModel FrontRight { get; set; }
    public Point3DModel RearLeft { get; set; }
    public Point3DModel RearRight { get; set; }

    /// <summary>
    /// Axis extents are taken over all four corners, so the box need not be axis-aligned or
    /// ordered.
    /// </summary>
    public float GetMinX()
    {
        List<float> xValues = [FrontLeft.X, FrontRight.X, RearLeft.X, RearRight.X];
        return xValues.Min();
    }

    public float GetMaxX()
    {
        List<float> xValues = [FrontLeft.X, FrontRight.X, RearLeft.X, RearRight.X];
        return xValues.Max();
    }

    public float GetMinY()
    {
        List<float> yValues = [FrontLeft.Y, FrontRight.Y, RearLeft.Y, RearRight.Y];
        return yValues.Min();
    }

    public float GetMaxY()
    {
        List<float> yValues = [FrontLeft.Y, FrontRight.Y, RearLeft.Y, RearRight.Y];
        return yValues.Max();
    }

    public float GetMinZ()
    {
        List<float> zValues = [FrontLeft.Z, FrontRight.Z, RearLeft.Z, RearRight.Z];
        return zValues.Min();
    }

    public float GetMaxZ()
    {
        List<float> zValues = [FrontLeft.Z, FrontRight.Z, RearLeft.Z, RearRight.Z];
        return zValues.Max();
    }

    /// <summary>
    /// The selector folds the corners in the order FrontLeft, FrontRight, RearLeft, RearRight.
    /// Point3DModel's selectors keep the later point on a tie, so the fold alone could return the
    /// lower-Y corner.
    /// </summary>
    public Point3DModel GetPointWithMinMaxX(Func<Point3DModel, Point3DModel, Point3DModel> func)
    {
        List<Point3DModel> points = [FrontLeft, FrontRight, RearLeft, RearRight];

        // Minimum or maximum X value
        var pointMinMaxX = points.Aggregate(func);

        // If two points have the same x-axis value, take the one closer to the maximum y-value.
        var preferredPoint = points.Find(val => val.X.Equals(pointMinMaxX.X) && val.Y > pointMinMaxX.Y);

        return preferredPoint ?? pointMinMaxX;
    }

    public Point3DModel GetPointWithMinMaxY(Func<Point3DModel, Point3DModel, Point3DModel> func)
    {
        List<Point3DModel> points = [FrontLeft, FrontRight, RearLeft, RearRight];

        // Minimum or maximum Y value
        var pointMinMaxY = points.Aggregate(func);

        // If two points have the same y-axis value, take the one closer to the maximum x-value.
        var preferredPoint = points.Find(val => val.Y.Equals(pointMinMaxY.Y) && val.X > pointMinMaxY.X);

        return preferredPoint ?? pointMinMaxY;
    }

    /// <summary>
    /// Each corner is replaced by its own copy, so edits to the clone leave this box untouched.
    /// Null corners stay null.
    /// </summary>
    public object Clone()
    {
        return new ContainerEdge()
        {
            FrontLeft = (Point3DModel)this.FrontLeft?.Clone(),
            FrontRight = (Point3DModel)this.FrontRight?.Clone(),
            RearLeft = (Point3DModel)this.RearLeft?.Clone(),
            RearRight = (Point3DModel)this.RearRight?.Clone()
        };
    }
}
