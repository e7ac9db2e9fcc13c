/*
 * Records the preset, circuit grouping and amplification mode for one mechanical unit and product.
 */
using System;

namespace PredictionDTO.ArrayTemplate
{
    public class PresetsAndCircuitGroup : ICloneable
    {
        public string UniqueMechanicalId { get; set; }
        public string ProductId { get; set; }
        public string SpeakerType { get; set; }
        public string Preset { get; set; }
        public string CircuitGrouping { get; set; }
        public string AmplificationMode { get; set; }

        public object Clone()
        {
            // A shallow MemberwiseClone is enough here because every property is an immutable
            // string.
            var systemGroupDTO = (PresetsAndCircuitGroup)MemberwiseClone();
            return systemGroupDTO;
        }
    }
}
