/*
 * Stores per-array mechanical and preset data in the shared _acousticsAndMechanicsData store,
 * keyed by a unique mechanical id string. Most values are lists: Add methods append to the list
 * for an id or create a one-item list, Remove methods drop a whole id, and getters log when an id
 * is missing and return an empty list or null. The Update methods change presets, amplification
 * modes and circuit grouping in place. They resolve a unit's speaker name through
 * _predictionAcousticsAPIs, find the PresetsAndCircuitGroup entry whose SpeakerType matches that
 * name, and for some presets copy the new value onto the units-relative acoustics entries of the
 * same product. Because getters return the stored lists and dictionaries themselves, except
 * GetFrameUnitsMEOutput, callers that edit them are editing the store.
 */
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using PredictionSystems.Interfaces;
using PredictionDTO.ArrayTemplate;
using VenueSynthesisData;
using PredictionDTO.Mechanics;
using Utilities;
using PredictionDTO.AcousticsDTO;
using PredictionSystems;
using PredictionSystems.Models;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
    {
        /// <summary>
        /// Appends to the list already held under the config's UniqueMechanicalId, or starts a
        /// one-item list. Nothing checks for duplicates, so adding the same config twice stores it
        /// twice.
        /// </summary>
        public void AddMechanicalUnitConfig(MechanicalUnitConfig mechanicalUnitConfig)
        {
            if (_acousticsAndMechanicsData.MechanicalUnitConfig.TryGetValue(mechanicalUnitConfig.UniqueMechanicalId, out var listOfMechanicalUnitConfig))
            {
                listOfMechanicalUnitConfig.Add(mechanicalUnitConfig);

            }
            else
            {
                _acousticsAndMechanicsData.MechanicalUnitConfig[mechanicalUnitConfig.UniqueMechanicalId] = new List<MechanicalUnitConfig> { mechanicalUnitConfig };
            }
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's Add or Remove changes the store. For an
        /// unknown id it logs at Information level and returns a new empty list that is not stored,
        /// so anything added to that list is lost.
        /// </summary>
        public List<MechanicalUnitConfig> GetMechanicalUnitConfig(string uniqueMechId)
        {
            if (!_acousticsAndMechanicsData.MechanicalUnitConfig.TryGetValue(uniqueMechId, out var result))
            {
                PredictionLogger.Information($"There might be an error : MechanicalUnitConfig not found for uniqueMechId: {uniqueMechId}");
                result = new List<MechanicalUnitConfig>();
            }
            return result;
        }

        /// <summary>
        /// Returns null when the id is unknown or when no config in its list has a matching
        /// MechanicalUnitId. The match uses exact, case-sensitive string Equals.
        /// </summary>
        public MechanicalUnitConfig GetMechanicalUnitConfig(string uniqueMechId, string unitId)
        {
            var mechanicalUnitConfigs = GetMechanicalUnitConfig(uniqueMechId);
            return mechanicalUnitConfigs.FirstOrDefault(x => x.MechanicalUnitId.Equals(unitId));
        }

        /// <summary>
        /// Drops the whole list for the id. If the id is absent, this does nothing.
        /// </summary>
        public void RemoveMechanicalUnitConfig(string uniqueMechId)
        {
            _acousticsAndMechanicsData.MechanicalUnitConfig.TryRemove(uniqueMechId, out var result);
        }


        /// <summary>
        /// Every item is removed from the list of the first item's UniqueMechanicalId, so all items
        /// are expected to share that id. An empty argument list throws on the [0] index. If the id
        /// is not stored, the removals hit the throwaway empty list returned by the getter, and the
        /// store is unchanged.
        /// </summary>
        public void RemoveMechanicalUnitConfig(List<MechanicalUnitConfig> mechanicalUnitConfigs)
        {
            var listOfMechanicalUnitConfig = GetMechanicalUnitConfig(mechanicalUnitConfigs[0].UniqueMechanicalId);

            foreach (var mechanicalUnitConfig in mechanicalUnitConfigs)
            {
                // List.Remove drops only the first equal element. An item that is not found is
                // skipped without error.
                listOfMechanicalUnitConfig.Remove(mechanicalUnitConfig);
            }
        }

        /// <summary>
        /// Clears the three ME output maps for every id at once. Mechanical unit configs and preset
        /// data are left untouched.
        /// </summary>
        private void ClearMeOutputData()
        {
            _acousticsAndMechanicsData.ArrayFrameOptions.Clear();
            _acousticsAndMechanicsData.ArrayStatistics.Clear();
            _acousticsAndMechanicsData.FrameUnitsMEOutput.Clear();
        }

        /// <summary>
        /// Gives the options of every id in no guaranteed order.
        /// </summary>
        public IEnumerable<ArrayFrameOptionsDTO> GetArrayFrameOptions()
        {
            return _acousticsAndMechanicsData.ArrayFrameOptions.Values;
        }

        /// <summary>
        /// When the id is missing, it logs and returns the type's default value, null for a class,
        /// so callers must check for it.
        /// </summary>
        public ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechId)
        {
            if (!_acousticsAndMechanicsData.ArrayFrameOptions.TryGetValue(uniqueMechId, out var arrayFrameOptions))
            {
                PredictionLogger.Information($"There might be an error : ArrayFrameOptions not found for uniqueMechId: {uniqueMechId}");
            }
            return arrayFrameOptions;
        }

        /// <summary>
        /// Overwrites any options already stored for the id.
        /// </summary>
        public void AddArrayFrameOptions(ArrayFrameOptionsDTO arrayFrameOptions, string uniqueMechId)
        {
            _acousticsAndMechanicsData.ArrayFrameOptions[uniqueMechId] = arrayFrameOptions;
        }

        public void RemoveArrayFrameOptions(string uniqueMechId)
        {
            _acousticsAndMechanicsData.ArrayFrameOptions.TryRemove(uniqueMechId, out var result);
        }

        /// <summary>
        /// Same lookup as GetArrayFrameOptions, but a miss is logged at Error level. The default
        /// value is still returned.
        /// </summary>
        public OtherDetails GetArrayStatistics(string uniqueMechId)
        {

            if (!_acousticsAndMechanicsData.ArrayStatistics.TryGetValue(uniqueMechId, out var arrayStatistics))
            {
                PredictionLogger.Error($"ArrayStatistics not found for uniqueMechId: {uniqueMechId}");
            }

            return arrayStatistics;

        }

        public void AddArrayStatistics(OtherDetails arrayStatistics, string uniqueMechId)
        {
            _acousticsAndMechanicsData.ArrayStatistics[uniqueMechId] = arrayStatistics;
        }

        public void RemoveArrayStatistics(string uniqueMechId)
        {
            _acousticsAndMechanicsData.ArrayStatistics.TryRemove(uniqueMechId, out var result);
        }
        
        /// <summary>
        /// Unlike the other getters, it hands back clones of each output. Callers can therefore
        /// edit the result without touching the store, and a missing id yields an empty list rather
        /// than null.
        /// </summary>
        public List<MechanicalUnitOutput> GetFrameUnitsMEOutput(string uniqueMechId)
        {
            if (!_acousticsAndMechanicsData.FrameUnitsMEOutput.TryGetValue(uniqueMechId, out var result))
            {
                PredictionLogger.Error($"FrameUnits not found for uniqueMechId: {uniqueMechId}");
                result = new List<MechanicalUnitOutput>();
            }

            // The cast requires each Clone call to return a MechanicalUnitOutput; otherwise it
            // throws InvalidCastException.
            return result.ConvertAll(x => (MechanicalUnitOutput)x.Clone());
        }

        /// <summary>
        /// Stores the caller's list object directly, replacing any earlier list. Later edits to
        /// that list through the caller's reference show up in the store.
        /// </summary>
        public void AddFrameUnitsOutput(List<MechanicalUnitOutput> frameUnits, string uniqueMechId)
        {
            _acousticsAndMechanicsData.FrameUnitsMEOutput[uniqueMechId] = frameUnits;
        }

        public void RemoveFrameUnitsMEOutput(string uniqueMechId)
        {
            _acousticsAndMechanicsData.FrameUnitsMEOutput.TryRemove(uniqueMechId, out var result);
        }

        /// <summary>
        /// Clears both preset and circuit-group maps for every id. The ME output maps are not
        /// touched.
        /// </summary>
        private void ClearPresetAndCircuitGroupData()
        {
            _acousticsAndMechanicsData.PresetsAndCircuitGroups.Clear();
            _acousticsAndMechanicsData.CircuitGroupInfo.Clear();
        }

        /// <summary>
        /// Returns the live dictionary, so changes made through it act on the store directly.
        /// </summary>
        public ConcurrentDictionary<string, List<PresetsAndCircuitGroup>> GetPresetsAndCircuitGroups()
        {
            return _acousticsAndMechanicsData.PresetsAndCircuitGroups;
        }

        public ConcurrentDictionary<string, List<AcousticUnitCircuitGroupModel>> GetCircuitGroupInfo()
        {
            return _acousticsAndMechanicsData.CircuitGroupInfo;
        }

        /// <summary>
        /// Returns null after an Error log when the id is missing. The Update methods below call
        /// FirstOrDefault on the result without a check, so in their case a missing id ends in a
        /// NullReferenceException.
        /// </summary>
        public List<PresetsAndCircuitGroup> GetPresetsAndCircuitGroupsUsingUniqueMechId(string uniqueMechId)
        {
            if (!_acousticsAndMechanicsData.PresetsAndCircuitGroups.TryGetValue(uniqueMechId, out var result))
            {
                PredictionLogger.Error($"PresetsAndCircuitGroups not found for uniqueMechId: {uniqueMechId}");
            }
            return result;
        }

        /// <summary>
        /// Has the same effect as DeletePresetAndCircuitGroup. An absent id is a no-op.
        /// </summary>
        public void RemovePresetAndCircuitGroupUsingUniqueMechId(string uniqueMechId)
        {
            _acousticsAndMechanicsData.PresetsAndCircuitGroups.Remove(uniqueMechId, out var result);
        }

        /// <summary>
        /// Each entry goes under its own UniqueMechanicalId, so one call can fill several ids. For
        /// example, entries with ids A, A, B give A two entries and B one. The second A entry finds
        /// the list that the first one created.
        /// </summary>
        public void AddPresetsAndCircuitGroups(List<PresetsAndCircuitGroup> presetAndCgs)
        {
            foreach (var presetAndCg in presetAndCgs)
            {
                string uniqueMechId = presetAndCg.UniqueMechanicalId;
                if (!_acousticsAndMechanicsData.PresetsAndCircuitGroups.TryGetValue(uniqueMechId, out var presetsAndCircuitGroups))
                {
                    _acousticsAndMechanicsData.PresetsAndCircuitGroups[uniqueMechId] = new List<PresetsAndCircuitGroup> { presetAndCg };
                }
                else
                {
                    presetsAndCircuitGroups.Add(presetAndCg);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, for an unknown id, and logs the miss only at
        /// Information level.
        /// </summary>
        public List<AcousticUnitCircuitGroupModel> GetCircuitGroupInfo(string uniqueMechId)
        {
            if (!_acousticsAndMechanicsData.CircuitGroupInfo.TryGetValue(uniqueMechId, out var result))
            {
                PredictionLogger.Information($"There might be an error : CircuitGroupInfo not found for UniqueMechId: {uniqueMechId}");
            }
            return result;
        }

        /// <summary>
        /// Appends to the id's existing list, or starts a one-item list, with no duplicate check.
        /// </summary>
        public void AddCircuitGroupInfo(AcousticUnitCircuitGroupModel circuitGroup)
        {
            if (_acousticsAndMechanicsData.CircuitGroupInfo.TryGetValue(circuitGroup.UniqueMechanicalId, out var otherCircuitGroupInfo))
            {
                otherCircuitGroupInfo.Add(circuitGroup);
            }
            else
            {
                _acousticsAndMechanicsData.CircuitGroupInfo[circuitGroup.UniqueMechanicalId] = new List<AcousticUnitCircuitGroupModel> { circuitGroup };
            }
        }

        /// <summary>
        /// Replaces the id's whole list with the caller's list object.
        /// </summary>
        public void AddCircuitGroupInfo(string uniqueMechId, List<AcousticUnitCircuitGroupModel> circuitGroups)
        {
            _acousticsAndMechanicsData.CircuitGroupInfo[uniqueMechId] = circuitGroups;
        }

        public void DeletePresetAndCircuitGroup(string uniqueMechId)
        {
            _acousticsAndMechanicsData.PresetsAndCircuitGroups.Remove(uniqueMechId, out var result);
        }

        public void RemoveCircuitGroupInfo(string uniqueMechanicalId)
        {
            _acousticsAndMechanicsData.CircuitGroupInfo.Remove(uniqueMechanicalId, out var result);
        }

        /// <summary>
        /// Matches by AcousticUnitId rather than by object. For example, passing models with unit
        /// ids u1 and u3 removes every stored model for u1 or u3 under that id, including ones that
        /// are different instances. An unknown id leaves the lookup result null, and the
        /// null-conditional call then skips the removal.
        /// </summary>
        public void RemoveCircuitGroupInfoForUnits(string uniqueMechanicalId, List<AcousticUnitCircuitGroupModel> circuitGroupInfos)
        {
            // Select is lazy, so this sequence is re-enumerated for each stored element that
            // RemoveAll tests.
            var tobeRemovedUnitIds = circuitGroupInfos.Select(x => x.AcousticUnitId);
            _acousticsAndMechanicsData.CircuitGroupInfo.TryGetValue(uniqueMechanicalId, out var presetAndCirucitGroups);
            presetAndCirucitGroups?.RemoveAll(x => tobeRemovedUnitIds.Contains(x.AcousticUnitId));
        }

        /// <summary>
        /// Same append-or-create rule as AddCircuitGroupInfo, but keyed by the passed id rather
        /// than the entry's own UniqueMechanicalId.
        /// </summary>
        public void AddPresetsAndCircuitGroups(string uniqueMechId, PresetsAndCircuitGroup presetsAndCircuitGroup)
        {
            if (_acousticsAndMechanicsData.PresetsAndCircuitGroups.ContainsKey(uniqueMechId))
            {
                _acousticsAndMechanicsData.PresetsAndCircuitGroups[uniqueMechId].Add(presetsAndCircuitGroup);
            }
            else
            {
                _acousticsAndMechanicsData.PresetsAndCircuitGroups[uniqueMechId] = new List<PresetsAndCircuitGroup> { presetsAndCircuitGroup };
            }
        }

        /// <summary>
        /// Sets Preset in place on every units-relative entry whose ProductId equals productId.
        /// Entries of other products keep their preset.
        /// </summary>
        public void UpdatePresetsInUnitsRelative(string productId, string uniqueMechanicalId, string presetId)
        {
            var unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechanicalId);
            var selectedUnitsRelativeAcoustics = unitsRelativeAcoustics.Where(x => x.ProductId.Equals(productId));
            foreach (var unitsRelativeAcoustic in selectedUnitsRelativeAcoustics)
            {
                unitsRelativeAcoustic.Preset = presetId;
            }
        }

        /// <summary>
        /// Chain of lookups: the first array unit of the given type, then its speaker name, then
        /// the preset entry with that SpeakerType, then the preset name converted to its id. The id
        /// is stored on the entry and pushed to units-relative entries sharing the entry's
        /// ProductId. A missing unit or missing entry throws NullReferenceException.
        /// </summary>
        public void UpdatePresetsBasedOnUnitType(string uniqueMechanicalId, SystemGroupDTO systemGroup, List<ArrayAcousticUnit> arayAcousticUnits, string primarySpeakerPreset, AcousticUnitType acousticUnitType)
        {

            var configuration = systemGroup.Configuration;

            var selPrimarySpeaker = arayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(acousticUnitType));
            var speaker = _predictionAcousticsAPIs.GetAcousticUnitName(systemGroup.LoudSpeakerSystemId, configuration, selPrimarySpeaker.ProductId);

            var presetsAndCircuitGroups = GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
            var presetAndCgSpeaker = presetsAndCircuitGroups.FirstOrDefault(x => x.SpeakerType.Equals(speaker));
            var primarySpeakerPresetID = _predictionAcousticsAPIs.GetSpeakerPresetID(systemGroup.LoudSpeakerSystemId, configuration, primarySpeakerPreset);
            presetAndCgSpeaker.Preset = primarySpeakerPresetID;

            UpdatePresetsInUnitsRelative(presetAndCgSpeaker.ProductId, uniqueMechanicalId, presetAndCgSpeaker.Preset);
        }

        /// <summary>
        /// Does nothing when speakerPresetsAndCG holds no model of the given unit type.
        /// selectedIndex must be a valid index into that model's PossiblePresets. Unlike
        /// UpdatePresetsBasedOnUnitType, it updates only the preset entry and not the
        /// units-relative entries.
        /// </summary>
        public void UpdatePresetForIdenticalSpeaker(string uniqueMechanicalId, SystemGroupDTO systemGroup, List<ArrayAcousticUnit> arayAcousticUnits, List<PresetAndCircuitGroupingModel> speakerPresetsAndCG, int selectedIndex, AcousticUnitType acousticUnitType)
        {
            var configuration = systemGroup.Configuration;
            var selectedPresetsAndCG = speakerPresetsAndCG.FirstOrDefault(x => x.AcousticUnitType.Equals(acousticUnitType));
            if (selectedPresetsAndCG != null)
            {
                var arrayUnit = arayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(acousticUnitType));
                var speakerName = _predictionAcousticsAPIs.GetAcousticUnitName(systemGroup.LoudSpeakerSystemId, configuration, arrayUnit.ProductId);

                var presetsAndCircuitGroups = GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
                var presetAndCgSpeaker = presetsAndCircuitGroups.FirstOrDefault(x => x.SpeakerType.Equals(speakerName));
                var primarySpeakerPresetID = _predictionAcousticsAPIs.GetSpeakerPresetID(systemGroup.LoudSpeakerSystemId, configuration, selectedPresetsAndCG.PossiblePresets[selectedIndex]);
                presetAndCgSpeaker.Preset = primarySpeakerPresetID;
            }
        }

        public void UpdateAmpModeInUnitsRelative(string productId, string uniqueMechanicalId, string ampMode)
        {
            var unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechanicalId);
            var selectedUnitsRelativeAcoustics = unitsRelativeAcoustics.Where(x => x.ProductId.Equals(productId));
            // Converts the mode's description text to the AmplificationMode enum and stores its
            // integer value. Every entry of the product gets the same number.
            var ampModeValue = (int)EnumHelper.GetValueFromDescription<CommonSgfEnums.AmplificationMode>(ampMode);
            foreach (var unitsRelativeAcoustic in selectedUnitsRelativeAcoustics)
            {
                unitsRelativeAcoustic.AmpMode = ampModeValue;
            }
        }

        /// <summary>
        /// Resolves the identical secondary speaker's preset entry, sets its preset id, and copies
        /// that id to units-relative entries sharing the entry's ProductId.
        /// </summary>
        public void UpdateIdenticalPrimarySpeakerPreset(string loudspeakerId, string uniqueMechanicalId, string value)
        {
            var systemGroup = GetSystemGroupForLoudSpeaker(loudspeakerId);
            var configuration = systemGroup.Configuration;
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, configuration);
            var identicalSpeakereUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalSecondarySpeaker));
            // The speaker type is taken directly from the second underscore-separated part of the
            // ProductId, not through GetAcousticUnitName. For example, "a_b_c" gives "b". A
            // ProductId with no underscore throws IndexOutOfRangeException.
            var identicalPrimary = identicalSpeakereUnit.ProductId.Split('_')[1];
            var presetsAndCircuitGroups = GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
            var presetAndCgSpeaker = presetsAndCircuitGroups.FirstOrDefault(x => x.SpeakerType.Equals(identicalPrimary));
            // The preset id is looked up with the system group's LoudSpeakerSystemId, as in the
            // other preset updates.
            var primarySpeakerPresetID = _predictionAcousticsAPIs.GetSpeakerPresetID(systemGroup.LoudSpeakerSystemId, configuration, value);
            presetAndCgSpeaker.Preset = primarySpeakerPresetID;
            UpdatePresetsInUnitsRelative(presetAndCgSpeaker.ProductId, uniqueMechanicalId, primarySpeakerPresetID);
        }

        /// <summary>
        /// Writes the same circuit grouping to the primary speaker's entry and, if present, to the
        /// identical secondary speaker's entry, keeping the two in step. Units-relative entries are
        /// not touched.
        /// </summary>
        public void UpdatePrimarySpeakerCircuitGrouping(string loudspeakerId, string uniqueMechanicalId, string propertyValue)
        {
            var systemGroup = GetSystemGroupForLoudSpeaker(loudspeakerId);
            var configuration = systemGroup.Configuration;
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, configuration);
            var primarySpeakerUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var primarySpeaker = _predictionAcousticsAPIs.GetAcousticUnitName(systemGroup.LoudSpeakerSystemId, configuration, primarySpeakerUnit.ProductId);
            var presetsAndCircuitGroups = GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
            var presetAndCgSpeaker = presetsAndCircuitGroups.FirstOrDefault(x => x.SpeakerType.Equals(primarySpeaker));
            presetAndCgSpeaker.CircuitGrouping = propertyValue;

            var identicalSpeakereUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalSecondarySpeaker));
            // An array without an identical secondary unit updates only the primary. If such a
            // unit exists, its preset entry must exist as well, or the assignment below throws.
            if (identicalSpeakereUnit != null)
            {
                var identicalSpeakerName = _predictionAcousticsAPIs.GetAcousticUnitName(systemGroup.LoudSpeakerSystemId, configuration, identicalSpeakereUnit.ProductId);
                presetAndCgSpeaker = presetsAndCircuitGroups.FirstOrDefault(x => x.SpeakerType.Equals(identicalSpeakerName));
                presetAndCgSpeaker.CircuitGrouping = propertyValue;
            }
        }

        /// <summary>
        /// Forwards to AddPresetsAndCircuitGroups, so both names share the same append-or-create
        /// behaviour.
        /// </summary>
        public void AddPresetAndCircuitGroups(string uniqueMechId, PresetsAndCircuitGroup presetsAndCircuitGroup)
        {
            AddPresetsAndCircuitGroups(uniqueMechId, presetsAndCircuitGroup);
        }
    }
}
