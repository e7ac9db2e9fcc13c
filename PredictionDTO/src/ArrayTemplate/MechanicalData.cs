/*
 * Gathers an array's per-unit relative data, its other details, frames and relative position;
 * Clone deep-copies each part by calling that part's own Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PredictionDTO.Mechanics;

namespace PredictionDTO.ArrayTemplate
{
    public class MechanicalData : ICloneable
    {
        public List<UnitRelativeResponseDTO> UnitsRelativeDTO { get; set; } = [];
        public OtherDetails OtherDetails { get; set; }
        public LoudSpeakerFrames LoudSpeakerFrames { get; set; } = new();
        public LoudSpeakerRelativePosition LoudSpeakerRelativePosition { get; set; } = new();

        public object Clone()
        {
            // UnitsRelativeDTO is cloned without a null check, so it must be non-null; the other
            // three parts are cloned through ?. and stay null when null.
            return new MechanicalData()
            {
                UnitsRelativeDTO = UnitsRelativeDTO.Select(item => (UnitRelativeResponseDTO)item.Clone()).ToList(),
                OtherDetails = (OtherDetails)OtherDetails?.Clone(),
                LoudSpeakerFrames = (LoudSpeakerFrames)LoudSpeakerFrames?.Clone(),
                LoudSpeakerRelativePosition = (LoudSpeakerRelativePosition)LoudSpeakerRelativePosition?.Clone(),
            };
        }
    }
}
