/*
 * Holds one planar face filled by ReadDXF.LoadDXF: corner ids, scaled XYZ corner coordinates,
 * triangulation ids, loop values, an RGB color and a layer name.
 */
using System;
using System.Collections.Generic;

namespace MechEngLib
{
    public class PlaneODA
    {
        public List<Int64> Corner_Ids { get; set; } = new List<long>();
        public List<Int64> Triangulated_Corner_Ids { get; set; } = new List<long>();
        public List<List<Double>> Corners { get; set; } = new List<List<Double>>();
        public List<Int64> loops { get; set; } = new List<long>();

        public byte R;
        public byte G;
        public byte B;

        public string Layer;
    }
}
