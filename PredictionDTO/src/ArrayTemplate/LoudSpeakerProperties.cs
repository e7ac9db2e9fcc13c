/*
 * Holds a loudspeaker's mute, solo, hidden and limit-indication state; Clone copies all four into
 * a new instance, and mute stays a ButtonState rather than a bool.
 */
using System;
using Utilities;

namespace PredictionDTO.ArrayTemplate
{
    public class LoudSpeakerProperties : ICloneable
    {
        public ButtonState IsMute { get; set; }
        public bool IsSolo { get; set; }
        public bool IsHidden { get; set; }
        public bool LimitIndication { get; set; }

        public object Clone()
        {
            return new LoudSpeakerProperties
            {
                IsHidden = IsHidden,
                LimitIndication = LimitIndication,
                IsMute = IsMute,
                IsSolo = IsSolo
            };
        }
    }
}
