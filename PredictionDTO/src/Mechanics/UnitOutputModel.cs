/*
 * Holds result values for one unit: an absolute angle in degrees, a position, a pin position
 * string, an orientation number, an acoustical centre and four TT_Point_ positions, with each
 * point stored as a Point3DModel.
 */
using Common.Mechanics;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace PredictionDTO.Mechanics
{
    public class UnitOutputModel
    {
        public float AbsAngleInDeg { get; set; }
        public Point3DModel Position { get; set; }
        public string PinPosition { get; set; }
        public int Orientation { get; set; }
        public Point3DModel AcousticalCenter { get; set; }
        public Point3DModel TT_Point_FT { get; set; }
        public Point3DModel TT_Point_RT { get; set; }
        public Point3DModel TT_Point_FB { get; set; }
        public Point3DModel TT_Point_RB { get; set; }
    }
}
