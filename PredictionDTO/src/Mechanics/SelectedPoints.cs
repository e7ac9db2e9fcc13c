/*
 * Holds labelled points and a radius; unlike in RiggingPoints, Points starts as null.
 */
using System.Collections.Generic;

namespace PredictionDTO.Mechanics
{
    public class SelectedPoints
    {
        public List<LabeledPoint> Points { get; set; }
        public float Radius { get; set; }
    }
}
