/*
 * Holds a set of 3D points with a radius and an optional flag. Clone copies each point through its
 * own Clone, so the new list can be changed without touching the original; a null Points list
 * stays null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace PredictionDTO.Mechanics
{
    public class HighlightPoints : ICloneable
    {
        public List<Common.Mechanics.Point3DModel> Points { get; set; }
        public float Radius { get; set; }
        public bool? VisualLinesNeeded { get; set; }

        public object Clone()
        {
            return new HighlightPoints
            {
                Radius = this.Radius,
                VisualLinesNeeded = this.VisualLinesNeeded,
                Points = this.Points?.Select(p => (Common.Mechanics.Point3DModel)p.Clone()).ToList()
            };
        }
    }
}
