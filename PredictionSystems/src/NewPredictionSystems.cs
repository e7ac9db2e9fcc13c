/*
 * Holds the object tree read from the prediction-systems data: series keyed by name, each series
 * holding lists of array systems, and, for suspended systems, SuspendedArray entries with their
 * acoustic unit settings and downfills. SuspendedArray answers questions about one array: the name
 * of its primary unit, defaults taken from its first acoustic unit, a flat map of every unit
 * including identical speakers and caster subwoofers, and one preset and circuit-group record per
 * speaker. PullbackAccessoriesBase maps pullback names to frame ids. These methods only read
 * state, except GetPresetAndCircuitGroup, which can rewrite the preset lists in the records it has
 * just built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonSgfEnums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PredictionSystems.Models;
using Utilities;

namespace PredictionSystems
{
    /// <summary>
    /// Root of the deserialized data, with one ArraySeries per key.
    /// </summary>
    public class NewPredicitonSystems
    {
        public Dictionary<string, ArraySeries> PredictionSystems { get; set; } = new Dictionary<string, ArraySeries>();
    }
    public class ArraySeries
    {
        public bool Enabled { get; set; }
        /// <summary>
        /// The lists hold the base type, so the concrete systems, such as SuspendedSystem, depend
        /// on the type-name handling that PredictionModel uses when it reads the file.
        /// </summary>
        public Dictionary<string, List<ArraySystemBase>> ArraySystems { get; set; } = new Dictionary<string, List<ArraySystemBase>>();
    }

    /// <summary>
    /// One suspendable array configuration, stored under a mode and a make in
    /// SuspendedSystem.SuspendedArrays.
    /// </summary>
    public class SuspendedArray : ArrayFrameSuspensionBase
    {
        public bool Enabled { get; set; }

        public string ArrayID { get; set; }
        /// <summary>
        /// StringEnumConverter reads and writes these enums by name instead of by number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ModeType ArrayMode { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ArrayMakeType ArrayMake { get; set; }
        /// <summary>
        /// Keyed by description string, and unlike Downfill it has no initializer; every method
        /// below iterates it or indexes it.
        /// </summary>
        public Dictionary<string, ArraySettings> AcousticUnits { get; set; }
        public Dictionary<string, string> Downfill { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Throws KeyNotFoundException when no entry sits under the description that EnumHelper
        /// gives for PrimarySpeaker.
        /// </summary>
        public string GetPrimaryAcousticUnitName() => this.AcousticUnits[EnumHelper.GetEnumDescription(AcousticUnitType.PrimarySpeaker)].AcousticUnitName;

        /// <summary>
        /// This method and the three after it read the first entry of AcousticUnits in dictionary
        /// enumeration order. On an empty map, FirstOrDefault returns a default pair whose Value is
        /// null, so the member access throws.
        /// </summary>
        public List<string> GetDefaultSpeakerPresets() => this.AcousticUnits.FirstOrDefault().Value.Presets.Values.ToList();

        public string GetDefaultPresetID() => this.AcousticUnits.FirstOrDefault().Value.DefaultPresetID;

        public string GetAmplifierType() => this.AcousticUnits.FirstOrDefault().Value.AmplifierType;

        public string GetDefaultCircuitGroup() => this.AcousticUnits.FirstOrDefault().Value.DefaultCircuitGrouping;

        /// <summary>
        /// The indexer throws KeyNotFoundException for an id that is not in the map.
        /// </summary>
        internal string GetDownfillName(string downfillId)
        {
            return Downfill[downfillId];
        }

        /// <summary>
        /// Flattens every unit into a map keyed by unit name, adding each unit, then its identical
        /// speaker, then its caster subwoofer. Dictionary.Add throws ArgumentException if two of
        /// these share a name. Only identical-speaker entries carry off-axis angles.
        /// HasAmplicationMode is true when the unit's AmplificationMode collection is non-empty.
        /// </summary>
        public Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray()
        {
            var result = new Dictionary<string, UnitTypeProductIdModel>();
            foreach (var unit in AcousticUnits)
            {
                var settings = unit.Value;
                result.Add(settings.AcousticUnitName, new UnitTypeProductIdModel
                {
                    UnitType = settings.AcousticUnitType,
                    ProductId = settings.ProductId,
                    HasAmplicationMode = settings.AmplificationMode.Any(),
                    IsCasterSupported = settings.IsCasterSupported
                });
                if (settings.IdenticalSpeaker != null)
                {
                    result.Add(settings.IdenticalSpeaker.AcousticUnitName, new UnitTypeProductIdModel
                    {
                        UnitType = settings.IdenticalSpeaker.AcousticUnitType,
                        ProductId = settings.IdenticalSpeaker.ProductId,
                        OffAxis = settings.IdenticalSpeaker.OffAxisAngle,
                        OffAxisV = settings.IdenticalSpeaker.OffAxisVAngle,
                    });
                }
                if (settings.CasterSubwoofer != null)
                {
                    result.Add(settings.CasterSubwoofer.AcousticUnitName, new UnitTypeProductIdModel
                    {
                        UnitType = settings.CasterSubwoofer.AcousticUnitType,
                        ProductId = settings.CasterSubwoofer.ProductId,
                        IsCasterSupported = settings.CasterSubwoofer.IsCasterSupported
                    });
                }
            }
            return result;
        }
        /// <summary>
        /// Differs from the overload above in two ways: caster subwoofers are added only when
        /// isCasterAdded is true, and identical-speaker entries carry no off-axis angles.
        /// </summary>
        public Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray(bool isCasterAdded)
        {
            var result = new Dictionary<string, UnitTypeProductIdModel>();
            foreach (var unit in AcousticUnits)
            {
                var settings = unit.Value;
                result.Add(settings.AcousticUnitName, new UnitTypeProductIdModel
                {
                    UnitType = settings.AcousticUnitType,
                    ProductId = settings.ProductId,
                    HasAmplicationMode = settings.AmplificationMode.Any(),
                    IsCasterSupported = settings.IsCasterSupported
                });
                if (settings.IdenticalSpeaker != null)
                {
                    result.Add(settings.IdenticalSpeaker.AcousticUnitName, new UnitTypeProductIdModel
                    {
                        UnitType = settings.IdenticalSpeaker.AcousticUnitType,
                        ProductId = settings.IdenticalSpeaker.ProductId
                    });
                }
                if (isCasterAdded)
                {
                    if (settings.CasterSubwoofer != null)
                    {
                        result.Add(settings.CasterSubwoofer.AcousticUnitName, new UnitTypeProductIdModel
                        {
                            UnitType = settings.CasterSubwoofer.AcousticUnitType,
                            ProductId = settings.CasterSubwoofer.ProductId,
                            IsCasterSupported = settings.CasterSubwoofer.IsCasterSupported
                        });
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Collects identical-speaker product ids in unit order, and keeps any duplicates.
        /// </summary>
        public List<string> GetIdenticalSpeakerIds()
        {
            List<string> identicalSpeakerIds = new List<string>();
            foreach (var unit in AcousticUnits)
            {
                if (unit.Value.IdenticalSpeaker != null)
                {
                    identicalSpeakerIds.Add(unit.Value.IdenticalSpeaker.ProductId);
                }
            }
            return identicalSpeakerIds;
        }
        /// <summary>
        /// For each unit, adds records in a fixed order: first a caster record, but only for a
        /// subwoofer that has a caster, then the unit's own record, then an identical-speaker
        /// record. The caster record uses the subwoofer's presets and defaults under the caster's
        /// id, name and type. The identical-speaker record uses its own presets but the parent
        /// unit's circuit grouping, and has no amplification mode. Each PossiblePresets is a new
        /// list built by ToList, so the merge below never changes the settings.
        /// </summary>
        public List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(bool isMixedWithIdenticalSpeaker = false)
        {
            var result = new List<PresetAndCircuitGroupingModel>();
            foreach (var unit in AcousticUnits)
            {
                var settings = unit.Value;
                if (settings.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && settings.CasterSubwoofer != null)
                {
                    result.Add(new PresetAndCircuitGroupingModel
                    {
                        ProductId = settings.CasterSubwoofer.ProductId,
                        SpeakerName = settings.CasterSubwoofer.AcousticUnitName,
                        Preset = settings.DefaultPresetID,
                        CircuitGroup = settings.DefaultCircuitGrouping,
                        PossibleCircuitGrouping = settings.CircuitGrouping,
                        PossiblePresets = settings.Presets.Values.ToList(),
                        PossiblePresetsIds = settings.Presets.Keys.ToList(),
                        AmplificationMode = settings.DefaultAmplificationMode,
                        PossibleAmplificationModes = settings.AmplificationMode,
                        AcousticUnitType = settings.CasterSubwoofer.AcousticUnitType,
                    });
                }
                result.Add(new PresetAndCircuitGroupingModel
                {
                    ProductId = settings.ProductId,
                    SpeakerName = settings.AcousticUnitName,
                    Preset = settings.DefaultPresetID,
                    CircuitGroup = settings.DefaultCircuitGrouping,
                    PossibleCircuitGrouping = settings.CircuitGrouping,
                    PossiblePresets = settings.Presets.Values.ToList(),
                    PossiblePresetsIds = settings.Presets.Keys.ToList(),
                    AmplificationMode = settings.DefaultAmplificationMode,
                    PossibleAmplificationModes = settings.AmplificationMode,
                    AcousticUnitType = settings.AcousticUnitType,
                });
                var identicalSpeaker = settings.IdenticalSpeaker;
                if (identicalSpeaker != null)
                {
                    result.Add(new PresetAndCircuitGroupingModel
                    {
                        ProductId = identicalSpeaker.ProductId,
                        SpeakerName = identicalSpeaker.AcousticUnitName,
                        Preset = identicalSpeaker.DefaultPresetID,
                        CircuitGroup = settings.DefaultCircuitGrouping,
                        PossibleCircuitGrouping = settings.CircuitGrouping,
                        PossiblePresets = identicalSpeaker.Presets.Values.ToList(),
                        PossiblePresetsIds = identicalSpeaker.Presets.Keys.ToList(),
                        AcousticUnitType = identicalSpeaker.AcousticUnitType
                    });
                }
                // Merges presets pairwise into "primary/identical", e.g. "A" and "B" give "A/B".
                // This needs an earlier primary entry, and at least as many identical presets as
                // primary ones, or it throws. Only an identical primary speaker is merged.
                if (isMixedWithIdenticalSpeaker && identicalSpeaker != null && identicalSpeaker.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker)) 
                {
                    // FirstOrDefault searches every record added so far, so it returns the first
                    // primary and identical records from any earlier unit as well.
                    var primarySpeakerPreset = result.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
                    var identicalPreset = result.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
                    // After a merge, both records share one list. When a later unit reaches this
                    // point, the lists are the same object and it skips, which stops a second
                    // merge such as "A/C/C".
                    if (ReferenceEquals(primarySpeakerPreset.PossiblePresets, identicalPreset.PossiblePresets))
                    {
                        continue;
                    }
                    // The loop follows the primary list's length. With primary ["A","B"] and
                    // identical ["C","D","E"], the primary list becomes ["A/C","B/D"], and "E"
                    // does not appear in the merged list.
                    for (int i=0; i < primarySpeakerPreset.PossiblePresets.Count; i++)
                    {
                        primarySpeakerPreset.PossiblePresets[i] = primarySpeakerPreset.PossiblePresets[i] + "/" + identicalPreset.PossiblePresets[i];
                    }
                    identicalPreset.PossiblePresets = primarySpeakerPreset.PossiblePresets;                    
                }                
            }
            return result;
        }
        public Dictionary<string, string> GetDownfill(string secondaryUnitId)
        {
            return Downfill;
        }
    }
    /// <summary>
    /// Looks up pullback frame ids by pullback name.
    /// </summary>
    public class PullbackAccessoriesBase
    {
        public Dictionary<string, string> PullbackAccessories { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Returns an empty string, not an exception, for an unknown name; TryGetValue still throws
        /// ArgumentNullException for a null name.
        /// </summary>
        public string GetPullbackFrameId(string pullbackName)
        {
            var pullbackFrameId = string.Empty;
            if (PullbackAccessories.TryGetValue(pullbackName, out var frameIds))
            {
                pullbackFrameId = frameIds;
            }
            return pullbackFrameId;
        }
    }
}
