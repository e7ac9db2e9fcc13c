/*
 * Plain data record for a base plate, with the same option-property map layout that array frames
 * use.
 */
using System.Collections.Generic;

namespace PredictionSystems
{
    public class BasePlate
    {
        public string BasePlateID { get; set; }
        public string BasePlateName { get; set; }
        public string MaxLimit { get; set; }
        public int ExtBarCount { get; set; }
        public int? FrameBarCount { get; set; }

        public Dictionary<ArrayFrameOptionType, ArrayFrameOptionProperty> ArrayFrameOptionProperties { get; set; } = new Dictionary<ArrayFrameOptionType, ArrayFrameOptionProperty>();
    }
}
