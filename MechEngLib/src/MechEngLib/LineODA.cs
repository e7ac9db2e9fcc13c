/*
 * Holds one line read by ReadDXF.LoadDXF: six scaled coordinate values, an RGB color and a layer
 * name.
 */
using System;
using System.Collections.Generic;

namespace MechEngLib
{
    public class LineODA
    {
        public List<Double> PointXYZ;

        public byte R;
        public byte G;
        public byte B;

        public string Layer;
    }
}
