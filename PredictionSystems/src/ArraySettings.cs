/*
 * Describes acoustic units of an array as read from JSON: type, product ID, default preset,
 * circuit grouping and amplification mode, the allowed values for each, and optional linked
 * identical-speaker and caster-subwoofer entries. Enum properties carry StringEnumConverter so
 * they appear as names in the JSON. MELDAVELSystem builds its preset, circuit-group and unit
 * listings from ArraySettings objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PredictionSystems.Models;

namespace PredictionSystems
{
    public class ArraySettings
    {
        public string AcousticUnitName { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AcousticUnitType AcousticUnitType { get; set; }
        public string DefaultCircuitGrouping { get; set; }
        public string DefaultPresetID { get; set; }
        public string AmplifierType { get; set; }
        public string DefaultAmplificationMode { get; set; }
        public string ProductId { get; set; }
        /// <summary>
        /// Null when the unit has no identical speaker; MELDAVELSystem.GetIdenticalSpeakerIds skips
        /// such units.
        /// </summary>
        public IdenticalSpeaker IdenticalSpeaker { get; set; }
        public CasterSubwoofer CasterSubwoofer { get; set; }
        public bool IsCasterSupported { get; set; }

        /// <summary>
        /// Key is the preset ID and Value is the display value; the MELDAVEL preset lookups read it in
        /// that direction.
        /// </summary>
        public IDictionary<string, string> Presets { get; set; } = new Dictionary<string, string>();

        public IList<string> CircuitGrouping { get; set; } = new List<string>();

        /// <summary>
        /// An empty list makes MELDAVELSystem report HasAmplicationMode as false for this unit.
        /// </summary>
        public IList<string> AmplificationMode { get; set; } = new List<string>();
    }
    public class IdenticalSpeaker
    {
        public string AcousticUnitName { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AcousticUnitType AcousticUnitType { get; set; }
        public string ProductId { get; set; }
        public string DefaultPresetID { get; set; }

        public double OffAxisAngle { get; set; }
        public double OffAxisVAngle { get; set; }

        public IDictionary<string, string> Presets { get; set; } = new Dictionary<string, string>();
    }

    public class CasterSubwoofer
    {
        public string AcousticUnitName { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public AcousticUnitType AcousticUnitType { get; set; }
        public string ProductId { get; set; }
        public bool IsCasterSupported { get; set; }
    }
}
