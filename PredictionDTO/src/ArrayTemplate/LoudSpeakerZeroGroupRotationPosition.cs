/*
 * Holds a loudspeaker's top and bottom points as X, Y and Z, used as the layout's
 * zero-group-rotation position; Clone copies all six doubles into a new instance, so the copy is
 * fully independent.
 */
using System;

namespace PredictionDTO.ArrayTemplate
{
    public class LoudSpeakerZeroGroupRotationPosition : ICloneable
    {
        public double TopPosX { get; set; }
        public double TopPosY { get; set; }
        public double TopPosZ { get; set; }
        public double BottomPosX { get; set; }
        public double BottomPosY { get; set; }
        public double BottomPosZ { get; set; }

        public object Clone()
        {
            return new LoudSpeakerZeroGroupRotationPosition
            {
                BottomPosX = BottomPosX,
                BottomPosY = BottomPosY,
                BottomPosZ = BottomPosZ,
                TopPosX = TopPosX,
                TopPosY = TopPosY,
                TopPosZ = TopPosZ
            };
        }
    }
}
