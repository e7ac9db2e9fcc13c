/*
 * Holds a loudspeaker's frame units, optional front and rear point values, and frame details;
 * Clone deep-copies both the units list and the details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PredictionDTO.Mechanics;

namespace PredictionDTO.ArrayTemplate
{
    public class LoudSpeakerFrames : ICloneable
    {
        public List<MechanicalUnitOutput> FrameUnits { get; set; } = [];
        public int? FrontPoint { get; set; }
        public int? RearPoint { get; set; }
        public FrameDetailsME FrameDetailsME { get; set; }



        public object Clone()
        {
            // A null FrameUnits list or a null FrameDetailsME stays null in the copy, but a null
            // element inside the list would throw.
            var loudSpeakerFrames = new LoudSpeakerFrames
            {
                FrontPoint = FrontPoint,
                RearPoint = RearPoint,
                FrameUnits = FrameUnits?.Select(fu =>
                    {
                        return (MechanicalUnitOutput)fu.Clone();
                    }).ToList(),
                FrameDetailsME = (FrameDetailsME)FrameDetailsME?.Clone()
            };
            return loudSpeakerFrames;
        }
    }
}
