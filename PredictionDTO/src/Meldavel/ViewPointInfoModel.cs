/*
 * A view point runs between two 3D points, with an optional distance and a type string, and can be
 * cloned deeply.
 */
using Common.Mechanics;
using System;

namespace PredictionDTO.Meldavel
{
    public class ViewPointInfoModel : ICloneable
    {
        public Point3DModel StartPoint { get; set; }
        public Point3DModel EndPoint { get; set; }
        public double? Distance { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Clones both points through their own Clone and keeps null points null; Distance and Type
        /// are copied as values.
        /// </summary>
        public object Clone()
        {
            return new ViewPointInfoModel
            {
                StartPoint = (Point3DModel)this.StartPoint?.Clone(),
                EndPoint = (Point3DModel)this.EndPoint?.Clone(),
                Distance = this.Distance,
                Type = this.Type
            };
        }
    }
}
