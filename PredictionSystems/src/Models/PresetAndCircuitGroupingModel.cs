/*
 * Describes one speaker's chosen preset, circuit grouping and amplification mode, together with
 * the option lists it may choose from, as built by SuspendedArray.GetPresetAndCircuitGroup. Clone
 * returns a copy with new lists, so a later change to one copy's lists does not reach the other.
 */
using CommonSgfEnums;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace PredictionSystems.Models
{
    public class PresetAndCircuitGroupingModel : ICloneable
    {
        public string ProductId { get; set; }
        public string SpeakerName { get; set; }
        public string Preset { get; set; }
        public string CircuitGroup { get; set; }
        public IEnumerable<string> PossibleCircuitGrouping { get; set; }
        public List<string> PossiblePresets { get; set; }
        public List<string> PossiblePresetsIds { get; set; }
        public string UniqueMechanicalId { get; set; }
        public string AmplificationMode { get; set; }
        public IEnumerable<string> PossibleAmplificationModes { get; set; }
        public AcousticUnitType AcousticUnitType { get; set; }
        /// <summary>
        /// Each non-null collection is copied into a fresh List&lt;string&gt;, so an IEnumerable
        /// source is enumerated once, here; a null collection stays null. Strings and the enum are
        /// assigned directly, which is enough because neither can be changed in place.
        /// </summary>
        public object Clone()
        {
            return new PresetAndCircuitGroupingModel
            {
                ProductId = this.ProductId,
                SpeakerName = this.SpeakerName,
                Preset = this.Preset,
                CircuitGroup = this.CircuitGroup,
                PossibleCircuitGrouping = this.PossibleCircuitGrouping != null ? new List<string>(this.PossibleCircuitGrouping) : null,
                PossiblePresets = this.PossiblePresets != null ? new List<string>(this.PossiblePresets) : null,
                PossiblePresetsIds = this.PossiblePresetsIds != null ? new List<string>(this.PossiblePresetsIds) : null,
                UniqueMechanicalId = this.UniqueMechanicalId,
                AmplificationMode = this.AmplificationMode,
                PossibleAmplificationModes = this.PossibleAmplificationModes != null ? new List<string>(this.PossibleAmplificationModes) : null,
                AcousticUnitType = this.AcousticUnitType
            };
        }
    }
}
