/*
 * Holds four float bounds and four Point3DModel points, paired by the suffixes 1 and 2. The points
 * stay null until set.
 */
using Common.Mechanics;

namespace PredictionDTO.ArrayTemplate
{
    public class ViewPointsMinMaxModel
    {
        public float MaxX1 { get; set; }
        public float MinY1 { get; set; }
        public float MinX2 { get; set; }
        public float MaxY2 { get; set; }
        public Point3DModel MinPoint1 { get; set; }
        public Point3DModel MaxPoint1 { get; set; }
        public Point3DModel MinPoint2 { get; set; }
        public Point3DModel MaxPoint2 { get; set; }
    }
}
