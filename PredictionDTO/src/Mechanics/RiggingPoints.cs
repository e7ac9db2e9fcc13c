/*
 * Defines labelled 3D points and the groups built from them. These are rigging points for a
 * product, connecting points, and front and rear points, which list a span of ints with an
 * optional flag for hiding the point on the frame. Each type except ConnectingPoints has a Clone
 * that copies its lists rather than sharing them, so edits to a copy do not reach the source.
 */
using System.Linq;

namespace PredictionDTO.Mechanics
{

    public class RiggingPoints : System.ICloneable
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        /// <summary>
        /// Starts empty rather than null, but a caller may still set it to null, and Clone carries
        /// that over as null.
        /// </summary>
        public System.Collections.Generic.List<LabeledPoint> Points { get; set; } = new System.Collections.Generic.List<LabeledPoint>();
        public float Radius { get; set; }

        public object Clone()
        {
            return new RiggingPoints
            {
                Id = this.Id,
                ProductId = this.ProductId,
                Points = this.Points?.Select(lp => (LabeledPoint)lp.Clone()).ToList(),
                Radius = this.Radius
            };
        }
    }

    /// <summary>
    /// Same points and radius as RiggingPoints, without the ids; it does not implement ICloneable.
    /// </summary>
    public class ConnectingPoints
    {
        public System.Collections.Generic.List<LabeledPoint> Points { get; set; } = new System.Collections.Generic.List<LabeledPoint>();
        public float Radius { get; set; }
    }

    public class LabeledPoint : System.ICloneable
    {
        public string Label { get; set; }
        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        /// <summary>
        /// The members are a string and three floats, so this field-by-field copy is complete.
        /// </summary>
        public object Clone()
        {
            return new LabeledPoint
            {
                Label = this.Label,
                X = this.X,
                Y = this.Y,
                Z = this.Z
            };
        }
    }


    public class FrontPoint : System.ICloneable
    {
        public string Id { get; set; }

        /// <summary>
        /// Clone gives the copy its own list of the same ints, so adding or removing spans on one
        /// side leaves the other unchanged; a null span stays null.
        /// </summary>
        public System.Collections.Generic.List<int> span { get; set; } = new System.Collections.Generic.List<int>();

        public bool? DoNotShowFrontRiggingPointOnFrame { get; set; }

        public object Clone()
        {
            return new FrontPoint
            {
                Id = this.Id,
                span = this.span != null ? new System.Collections.Generic.List<int>(this.span) : null,
                DoNotShowFrontRiggingPointOnFrame = this.DoNotShowFrontRiggingPointOnFrame,
            };
        }
    }

    public class RearPoint : System.ICloneable
    {
        public string Id { get; set; }

        /// <summary>
        /// As in FrontPoint, Clone copies this list into a new one.
        /// </summary>
        public System.Collections.Generic.List<int> span { get; set; } = new System.Collections.Generic.List<int>();

        public bool? DoNotShowRearRiggingPointOnFrame { get; set; }

        public object Clone()
        {
            return new RearPoint
            {
                Id = this.Id,
                span = this.span != null ? new System.Collections.Generic.List<int>(this.span) : null,
                DoNotShowRearRiggingPointOnFrame = this.DoNotShowRearRiggingPointOnFrame,
            };
        }
    }
}
