using PredictionSystems;
using System.Collections.Generic;

namespace PredictionVersionManager.Version1_0_0_0
{
    /// <summary>
    /// Model for system group preset and circuit grouping.
    /// </summary>
    public class PresetAndCircuitGroupingModel_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets product id
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Gets or sets loudspeaker name
        /// </summary>
        public string SpeakerName { get; set; }

        /// <summary>
        /// Gets or sets preset
        /// </summary>
        public string Preset { get; set; }

        /// <summary>
        /// Gets or sets circuit group
        /// </summary>
        public string CircuitGroup { get; set; }

        /// <summary>
        /// Gets or sets possible presets
        /// </summary>
        public List<string> PossiblePresets { get; internal set; }

        /// <summary>
        /// Gets or sets possible preset ids.
        /// </summary>
        public List<string> PossiblePresetsIds { get; internal set; }

        /// <summary>
        /// Gets or sets system group identifier.
        /// </summary>
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// Gets or sets amplification mode
        /// </summary>
        public string AmplificationMode { get; set; }

        /// <summary>
        /// Gets or sets possible amplification modes
        /// </summary>
        public List<string> PossibleAmplificationModes { get; internal set; }

        /// <summary>
        /// Gets the acoustic unit type.
        /// </summary>
        public AcousticUnitType AcousticUnitType { get; internal set; }
    }
}
