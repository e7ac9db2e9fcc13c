/*
 * Collects the editable properties of one array in a system group: the array's loudspeaker data,
 * group name, system type, cabinets, symmetry, preset and circuit models, gain, delay, layout
 * method, amplifier, angle and ids.
 */
using System.Collections.Generic;
using PredictionSystems;
using PredictionSystems.Models;
using Utilities;

namespace PredictionDTO.ArrayTemplate
{
    public class SystemGroupArraysPropertyModel
    {
        /// <summary>
        /// Holds a LoudSpeakerDTO rather than an ArrayDataInfo and starts as a fresh instance, so
        /// it is not null until reassigned.
        /// </summary>
        public LoudSpeakerDTO ArrayDataInfo { get; set; } = new LoudSpeakerDTO();
        public string SystemGroupName { get; set; }
        public string LoudSpeakerSystemType { get; set; }
        public int Cabinets { get; set; }
        public bool SymmetryState { get; set; }
        public List<PresetAndCircuitGroupingModel> PresetAndCircuitGroupingModel { get; set; } = [];
        public int NoOfArraysInSystemGroup { get; set; }
        public string ArrayId { get; set; }
        public Configuration Config { get; set; }
        public double InputGain { get; set; }
        public double Delay { get; set; }
        public SystemGroupConstants.Method LayoutMethod { get; set; }
        public string Amplifier { get; set; }
        public string SystemGroupArrayId { get; set; }
        public string SymmetryType { get; set; }
        public double VAngle { get; set; }
        public string UniqueMechanicalId { get; set; }
        public bool IsAutoSplayDisabled { get; set; }
    }
}
