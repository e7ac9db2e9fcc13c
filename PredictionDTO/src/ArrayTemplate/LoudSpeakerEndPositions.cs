/*
 * Records a loudspeaker's four corner points, top and bottom on the left and right, each as X, Y
 * and Z, plus one label coordinate. Clone copies all thirteen values into a new instance. Since
 * every value is a double, the copy shares nothing with the source.
 */
using System;

namespace PredictionDTO.ArrayTemplate
{
    public class LoudSpeakerEndPositions : ICloneable
    {
        public double TopLeftPosX { get; set; }
        public double TopRightPosX { get; set; }
        public double TopLeftPosY { get; set; }
        public double TopRightPosY { get; set; }
        public double TopLeftPosZ { get; set; }
        public double TopRightPosZ { get; set; }

        public double BottomLeftPosX { get; set; }
        public double BottomRightPosX { get; set; }
        public double BottomLeftPosY { get; set; }
        public double BottomRightPosY { get; set; }
        public double BottomLeftPosZ { get; set; }
        public double BottomRightPosZ { get; set; }
        public double PositionLabelCoordinate { get; set; }

        public object Clone()
        {
            // The assignments follow a different order than the declarations, but all thirteen
            // properties are set, so none falls back to zero.
            return new LoudSpeakerEndPositions
            {
                TopLeftPosX = TopLeftPosX,
                TopRightPosX = TopRightPosX,
                TopLeftPosY = TopLeftPosY,
                TopRightPosY = TopRightPosY,
                TopLeftPosZ = TopLeftPosZ,
                TopRightPosZ = TopRightPosZ,
                BottomLeftPosX = BottomLeftPosX,
                BottomLeftPosY = BottomLeftPosY,
                BottomLeftPosZ = BottomLeftPosZ,
                BottomRightPosX = BottomRightPosX,
                BottomRightPosY = BottomRightPosY,
                BottomRightPosZ = BottomRightPosZ,
                PositionLabelCoordinate = PositionLabelCoordinate
            };
        }
    }
}
