/*
 * Groups an array's loudspeakers, its vertical angle and its string-keyed mechanical data; both
 * collections start empty rather than null.
 */
using System.Collections.Generic;

namespace PredictionDTO.ArrayTemplate
{
    public class ArrayDataInfo
    {
        public List<LoudSpeakerDTO> LoudSpeakerDTO { get; set; } = [];
        public double VAngle { get; set; }
        public Dictionary<string, MechanicalData> MechanicalData { get; set; } = [];
    }
}
