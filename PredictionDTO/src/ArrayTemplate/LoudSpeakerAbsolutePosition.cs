/*
 * Holds a loudspeaker's top and bottom points in absolute coordinates, optional corner positions,
 * and a height derived from the two points; Clone gives an independent copy.
 */
using System;

namespace PredictionDTO.ArrayTemplate
{
    /// <summary>
    /// Actual Loudspeaker Position
    /// </summary>
    public class LoudSpeakerAbsolutePosition : ICloneable
    {
        public double LoudSpeakerTopPosX { get; set; }
        public double LoudSpeakerTopPosY { get; set; }
        public double LoudSpeakerTopPosZ { get; set; }
        public double LoudSpeakerBottomPosX { get; set; }
        public double LoudSpeakerBottomPosY { get; set; }
        public double LoudSpeakerBottomPosZ { get; set; }
        public LoudSpeakerEndPositions LoudSpeakerEndPositions { get; set; }
        /// <summary>
        /// Always computed as top Z minus bottom Z, narrowed to float: 2.5 and 0.5 give 2.0. The
        /// setter discards its value, so assigning ZVal, as Clone does, has no effect.
        /// </summary>
        public float ZVal { get => (float)(LoudSpeakerTopPosZ - LoudSpeakerBottomPosZ); private set { } }
        public object Clone()
        {
            // Corner positions are cloned through ?., so a null set stays null in the copy instead
            // of throwing.
            return new LoudSpeakerAbsolutePosition
            {
                LoudSpeakerBottomPosX = LoudSpeakerBottomPosX,
                LoudSpeakerBottomPosY = LoudSpeakerBottomPosY,
                LoudSpeakerBottomPosZ = LoudSpeakerBottomPosZ,
                LoudSpeakerTopPosX = LoudSpeakerTopPosX,
                LoudSpeakerTopPosY = LoudSpeakerTopPosY,
                LoudSpeakerTopPosZ = LoudSpeakerTopPosZ,
                LoudSpeakerEndPositions = (LoudSpeakerEndPositions)LoudSpeakerEndPositions?.Clone(),
                ZVal = ZVal
            };
        }
    }
}
