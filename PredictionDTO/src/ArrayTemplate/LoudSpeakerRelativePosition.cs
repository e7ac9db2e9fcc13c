/*
 * Stores a loudspeaker's X, Y and Z position relative to a reference point, all as doubles; Clone
 * returns a new instance with the three values copied, so later changes to either one stay
 * separate.
 */
using System;

namespace PredictionDTO.ArrayTemplate
{
    /// <summary>
    /// Loudspeaker Reference position
    /// </summary>
    public class LoudSpeakerRelativePosition : ICloneable
    {
        public double LoudSpeakerPosXRelative { get; set; }
        public double LoudSpeakerPosYRelative { get; set; }
        public double LoudSpeakerPosZRelative { get; set; }

        public object Clone()
        {
            return new LoudSpeakerRelativePosition
            {
                LoudSpeakerPosXRelative = LoudSpeakerPosXRelative,
                LoudSpeakerPosYRelative = LoudSpeakerPosYRelative,
                LoudSpeakerPosZRelative = LoudSpeakerPosZRelative,
            };
        }
    }
}
