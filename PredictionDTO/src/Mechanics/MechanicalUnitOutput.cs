/*
 * Describes one frame unit's computed placement: position, angles, orientation, highlight and
 * cable points, and a compression link. Clone builds a copy that shares no mutable member with the
 * source.
 */
using Common.Mechanics;
using Newtonsoft.Json;
using PredictionSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PredictionDTO.Mechanics;

public class MechanicalUnitOutput : System.ICloneable
{
    #region Public Properties
    public string FrameUnitId { get; set; }
    public string Id { get; set; }
    public string ProductId { get; set; }
    public int Orientation { get; set; }
    public Point3DModel Position { get; set; }
    public float AbsAngleInDeg { get; set; }

    public List<HighlightPoints> HighlightPoints { get; set; }
    public Point3DModel CompressionLink { get; set; }
    public List<Point3DModel> CablePoints { get; set; }
    public float AngleForUnitInDeg { get; set; }

    #endregion
    /// <summary>
    /// Position and CompressionLink are copied through Point3DModel.Clone, each HighlightPoints
    /// through its own Clone (which copies its points in turn), and CablePoints point by point. A
    /// null member stays null, but a null entry inside either list would throw when its Clone is
    /// called.
    /// </summary>
    public object Clone()
    {
        return new MechanicalUnitOutput
        {
            FrameUnitId = FrameUnitId,
            Id = Id,
            ProductId = ProductId,
            Orientation = Orientation,
            Position = (Point3DModel)Position?.Clone(),
            AbsAngleInDeg = AbsAngleInDeg,
            HighlightPoints = HighlightPoints?.Select(hp => (HighlightPoints)hp.Clone()).ToList(),
            CompressionLink = (Point3DModel)CompressionLink?.Clone(),
            CablePoints = CablePoints?.Select(cp => (Point3DModel)cp.Clone()).ToList(),
            AngleForUnitInDeg = AngleForUnitInDeg
        };
    }

}
