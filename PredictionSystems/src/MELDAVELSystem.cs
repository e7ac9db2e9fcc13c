/*
 * Array system built on a string-keyed map of ArraySettings, one per acoustic unit, that answers
 * preset, amplifier, unit and identical-speaker queries from that map. Primary-speaker lookups
 * index the map by the description of AcousticUnitType.PrimarySpeaker, so that entry must exist
 * before they are called. The constructor turns auto-splay off for every instance, and queries
 * this class does not override keep the base defaults.
 */
using PredictionSystems.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace PredictionSystems
{
    public class MELDAVELSystem : ArraySystemBase
    {
        public Dictionary<string, ArraySettings> AcousticUnits { get; set; }

        public MELDAVELSystem()
        {
            IsAutoSplayDisabled = true;
        }
        public override List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(bool isMixedWithIdenticalSpeaker = false)
        {
            List<PresetAndCircuitGroupingModel> presetAndCircuitGroups = new List<PresetAndCircuitGroupingModel>();
            foreach (var item in AcousticUnits)
            {
                ArraySettings speakerDetails = item.Value;
                // Preset names and IDs come from the Values and Keys of the same dictionary, which
                // a Dictionary enumerates in matching order, so position i pairs a display value
                // with its ID.
                presetAndCircuitGroups.Add(new PresetAndCircuitGroupingModel
                {
                    ProductId = speakerDetails.ProductId,
                    SpeakerName = speakerDetails.AcousticUnitName,
                    Preset = speakerDetails.DefaultPresetID,
                    CircuitGroup = speakerDetails.DefaultCircuitGrouping,
                    PossiblePresets = speakerDetails.Presets.Values.ToList(),
                    PossiblePresetsIds = speakerDetails.Presets.Keys.ToList(),
                    AmplificationMode = speakerDetails.DefaultAmplificationMode,
                    PossibleAmplificationModes = speakerDetails.AmplificationMode,
                    AcousticUnitType = speakerDetails.AcousticUnitType
                });
            }

            // One entry is built per unit, then entries with a repeated ProductId are dropped,
            // keeping the first in dictionary order; two units sharing product ID X yield a single
            // entry for X.
            return presetAndCircuitGroups.GroupBy(x => x.ProductId).Select(x => x.First()).ToList();
        }

        public override string GetDefaultPresetID()
        {
            // The indexer throws KeyNotFoundException if no unit is keyed by the PrimarySpeaker
            // description; GetAmplifierType below has the same precondition.
            return AcousticUnits[EnumHelper.GetEnumDescription(AcousticUnitType.PrimarySpeaker)].DefaultPresetID;
        }

        public override string GetAmplifierType()
        {
            return AcousticUnits[EnumHelper.GetEnumDescription(AcousticUnitType.PrimarySpeaker)].AmplifierType;
        }

        public override Dictionary<string, UnitTypeProductIdModel> GetAllAcousticUnitsOfArray()
        {
            Dictionary<string, UnitTypeProductIdModel> unitTypeModels = new Dictionary<string, UnitTypeProductIdModel>();
            if (AcousticUnits != null)
            {
                foreach (var series in AcousticUnits)
                {
                    ArraySettings speakerDetails = series.Value;

                    // Results are keyed by unit name, and Add throws if two units share a name; a
                    // null AcousticUnits gives an empty dictionary instead.
                    unitTypeModels.Add(speakerDetails.AcousticUnitName, new UnitTypeProductIdModel
                    {
                        UnitType = speakerDetails.AcousticUnitType,
                        ProductId = speakerDetails.ProductId,
                        HasAmplicationMode = speakerDetails.AmplificationMode.Any()
                    });
                }

            }
            return unitTypeModels;
        }

        public override string GetSpeakerPresetID(string presetValue)
        {
            // Only the first unit in dictionary order is searched; presets of the other units are
            // ignored.
            ArraySettings arraySettings = AcousticUnits.FirstOrDefault().Value;
            // Looks up an ID from its display value; with no match FirstOrDefault gives a default
            // pair whose Key is null. Example: with Presets {"P1": "Standard"}, presetValue
            // "Standard" returns "P1".
            return arraySettings.Presets.FirstOrDefault(x => x.Value.Equals(presetValue)).Key;
        }

        public override List<string> GetIdenticalSpeakerIds()
        {
            var idenSpeakerIDS = new List<string>();
            foreach (var item in AcousticUnits)
            {
                // Units without an identical speaker add nothing, and the list can repeat an ID if
                // several units share one.
                if (item.Value.IdenticalSpeaker != null)
                {
                    idenSpeakerIDS.Add(item.Value.IdenticalSpeaker.ProductId);
                }
            }

            return idenSpeakerIDS;
        }
    }
}
