/*
 * Flat set of array properties exchanged as JSON. It holds the array's identity, the chosen
 * loudspeaker type, amplifier, speaker preset and circuit grouping, and the option lists offered
 * for each choice. It also holds a cabinet count, top, bottom and angle number lists, link flags,
 * input gain, delay and a hidden flag. Each chosen value is a plain string, and nothing here
 * checks it against its Available list.
 */
using Common.Mechanics;
using Newtonsoft.Json;
using PredictionDTO.CAS;
using System.Collections.Generic;
using Utilities;

namespace PredictionDTO.ArrayTemplate
{
    public class ArrayPropertiesDTO 
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("loudSpeakerType")]
        public string LoudSpeakerType { get; set; }

        /// <summary>
        /// This has no JsonProperty attribute, so Newtonsoft.Json writes it under its C# name. The
        /// four Available lists start null, unlike the geometry lists below.
        /// </summary>
        public List<string> AvailableLoudSpeakerTypes { get; set; }

        [JsonProperty("cabinets")]
        public int Cabinets { get; set; }

        /// <summary>
        /// Starts as an empty list so callers can add without a null check. No rule here ties the
        /// lengths of ArrayTop, ArrayBottom or ArrayAngles to Cabinets.
        /// </summary>
        [JsonProperty("arrayTop")]
        public List<double> ArrayTop { get; set; } = new List<double>();

        [JsonProperty("arrayBottom")]
        public List<double> ArrayBottom { get; set; } = new List<double>();

        [JsonProperty("arrayAngles")]
        public List<double> ArrayAngles { get; set; } = new List<double>();

        [JsonProperty("hasGeometryLinked")]
        public bool HasGeometryLinked { get; set; }

        public List<string> AvailableAmplifiers { get; set; }

        [JsonProperty("amplifier")]
        public string Amplifier { get; set; }

        public List<string> AvailableSpeakerPresets { get; set; }

        [JsonProperty("speakerPreset")]
        public string SpeakerPreset { get; set; }

        [JsonProperty("circuitGrouping")]
        public string CircuitGrouping { get; set; }

        public List<string> AvailableCircuitGroupings { get; set; }

        [JsonProperty("isArrayCalibrationLinked")]
        public bool IsArrayCalibrationLinked { get; set; }

        [JsonProperty("inputGain")]
        public double InputGain { get; set; }

        [JsonProperty("delay")]
        public double Delay { get; set; }

        [JsonProperty("isHidden")]
        public bool IsHidden { get; set; }
    }
}
