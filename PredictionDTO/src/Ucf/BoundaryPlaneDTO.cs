/*
 * Holds group and array ids, a boundary string, an offset and six lists of doubles, three for the
 * 3D axes and three relative ones; each list starts empty rather than null.
 */
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class BoundaryPlaneDTO
    {
        public string SystemGroupId { get; set; }
        public string SystemGroupArrayId { get; set; }
        public string Boundary { get; set; }
        public double Offset { get; set; }
        public List<double> Boundary3Dxx { get; set; } = new List<double>();
        public List<double> Boundary3Dyy { get; set; } = new List<double>();
        public List<double> Boundary3Dzz { get; set; } = new List<double>();
        public List<double> BoundaryRelxx { get; set; } = new List<double>();
        public List<double> BoundaryRelyy { get; set; } = new List<double>();
        public List<double> BoundaryRelzz { get; set; } = new List<double>();
    }
}
