/*
 * Stores a loudspeaker's horizontal and roll aiming angles as doubles; Clone copies both into a
 * new, unshared instance.
 */
using System;

namespace PredictionDTO.ArrayTemplate
{
    public class LoudSpeakerAiming : ICloneable
    {
        public double LoudSpeakerHAngle { get; set; }
        public double LoudSpeakerRollAngle { get; set; }

        public object Clone()
        {
            return new LoudSpeakerAiming
            {
                LoudSpeakerHAngle = LoudSpeakerHAngle,
                LoudSpeakerRollAngle = LoudSpeakerRollAngle
            };
        }
    }
}
