/*
 * Groups rigging points with a front and a rear point and deep-copies them: Clone calls each
 * member's own Clone and casts the result back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PredictionDTO.Mechanics;

public class FrameDetailsME : ICloneable
{
    public List<RiggingPoints> RiggingPoints { get; set; }
    public FrontPoint FrontPoint { get; set; }
    public RearPoint RearPoint { get; set; }
    /// <summary>
    /// A null list, front point or rear point stays null in the copy, but every element of a
    /// non-null list must itself be non-null.
    /// </summary>
    public object Clone()
    {
        return new FrameDetailsME()
        {
            RiggingPoints = this.RiggingPoints?.Select(rp => (RiggingPoints)rp.Clone()).ToList(),//copying riggingpoints
            FrontPoint = (FrontPoint)this.FrontPoint?.Clone(),
            RearPoint = (RearPoint)this.RearPoint?.Clone()
        };
    }
}
