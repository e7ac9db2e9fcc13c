/*
 * Keeps the per-loudspeaker side data that sits next to the loudspeaker DTOs in the shared
 * _acousticsAndMechanicsData store. It flattens the per-system-group preset and circuit-group maps
 * into single lists. It forwards off-axis settings to the loudspeaker and, when one exists, to its
 * array definition, and reads top and bottom corner positions. It also adds to, replaces, removes
 * and reads the unit-relative acoustic and mechanical lists (keyed by unique mechanical id) and
 * per-cabinet mute, solo and display-name entries (keyed by loudspeaker id).
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionSystems.Models;
using System.Collections.Concurrent;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Utilities;
using VenueSynthesisData;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
    {
        public List<PresetAndCircuitGroupingModel> GetAllPresetsAndCircuitGroup()
        {
            // Results from every system group go into one flat list in dictionary enumeration
            // order, so which group an entry came from is not kept in the result.
            List<PresetAndCircuitGroupingModel> circuitGroupingForPreset = new List<PresetAndCircuitGroupingModel>();

            var systemGroupsPresetAndCircuitGroupList = GetPresetsAndCircuitGroups();

            foreach (List<PresetsAndCircuitGroup> groupList in systemGroupsPresetAndCircuitGroupList.Values)
            {
                circuitGroupingForPreset.AddRange(ConvertToPresetsAndCGModel(groupList));
            }

            return circuitGroupingForPreset;
        }

        /// <summary>
        /// Same flattening as GetAllPresetsAndCircuitGroup: each per-group list is turned into new
        /// model objects and appended; an empty source map yields an empty list.
        /// </summary>
        public List<AcousticUnitCircuitGroupModel> GetAllAcousticUnitsCircuitGroups()
        {
            List<AcousticUnitCircuitGroupModel> circuitGroupList = new List<AcousticUnitCircuitGroupModel>();

            var systemGroupsCircuitGroupList = GetCircuitGroupInfo();

            foreach (List<AcousticUnitCircuitGroupModel> groupList in systemGroupsCircuitGroupList.Values)
            {
                circuitGroupList.AddRange(ConvertToAcousticUnitModel(groupList));
            }

            return circuitGroupList;
        }

        private List<AcousticUnitCircuitGroupModel> ConvertToAcousticUnitModel(List<AcousticUnitCircuitGroupModel> circuitGroupInfos)
        {
            List<AcousticUnitCircuitGroupModel> circuitGroupInfoConvertList = new List<AcousticUnitCircuitGroupModel>();
            foreach (var circuitGroupInfo in circuitGroupInfos)
            {
                // Builds a new object with seven properties copied across, so edits to the
                // returned item's fields do not reach the stored model.
                circuitGroupInfoConvertList.Add(new AcousticUnitCircuitGroupModel
                {
                    AcousticUnitId = circuitGroupInfo.AcousticUnitId,
                    UniqueMechanicalId = circuitGroupInfo.UniqueMechanicalId,
                    CircuitId = circuitGroupInfo.CircuitId,
                    CircuitName = circuitGroupInfo.CircuitName,
                    Color = circuitGroupInfo.Color,
                    Position = circuitGroupInfo.Position,
                    ProductId = circuitGroupInfo.ProductId
                });
            }
            return circuitGroupInfoConvertList;
        }

        /// <summary>
        /// The DTO is used without a null check, so the setter relies on GetLoudspeaker finding the
        /// id.
        /// </summary>
        public void SetIsOffAxisEnabled(string systemGroupArrayId, bool isOffAxisEnabled)
        {
            var loudSpeakerDTO = GetLoudspeaker(systemGroupArrayId);
            loudSpeakerDTO.IsOffAxisEnabled = isOffAxisEnabled;
        }

        public void SetIsOffAxisPositive(string systemGroupArrayId, bool isOffAxisPositive)
        {
            var loudSpeakerDTO = GetLoudspeaker(systemGroupArrayId);
            loudSpeakerDTO.IsOffAxisPositive = isOffAxisPositive;
        }

        public void SetOffAxisAngle(string systemGroupArrayId, double offAxisAngle)
        {
            var loudSpeakerDTO = GetLoudspeaker(systemGroupArrayId);
            loudSpeakerDTO.OffAxisAngle = offAxisAngle;
            // The angle is written to the loudspeaker first and then mirrored onto the array
            // definition when one exists for the same id, so both hold the same value afterwards.
            var arrayDefinition = GetArrayDefinition(systemGroupArrayId);
            if (arrayDefinition != null)
            {
                arrayDefinition.OffAxisAngle = offAxisAngle;
            }
        }

        public List<double> GetArrayTopPositions(string systemGroupArrayId)
        {
            // Gives [X, Y, Z] of the top position, or an empty list when no loudspeaker matches
            // the id, so callers should check Count before indexing.
            List<double> value = new List<double>();
            var loudSpeakerDTO = GetLoudspeaker(systemGroupArrayId);
            if (loudSpeakerDTO != null)
            {
                value.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX);
                value.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY);
                value.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ);
            }
            return value;
        }

        public List<double> GetArrayBottomPositions(string systemGroupArrayId)
        {
            // Same layout as GetArrayTopPositions but for the bottom corner: [X, Y, Z], or empty
            // when the loudspeaker is not found.
            List<double> value = new List<double>();
            var loudSpeakerDTO = GetLoudspeaker(systemGroupArrayId);
            if (loudSpeakerDTO != null)
            {
                value.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX);
                value.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY);
                value.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ);
            }
            return value;
        }

        private void ClearUnitsRelativeData()
        {
            // All three side maps are emptied together, so unit-relative acoustic and mechanical
            // lists and cabinet mute and solo entries are dropped as one set.
            _acousticsAndMechanicsData.UnitsRelativeAcoustics.Clear();
            _acousticsAndMechanicsData.UnitsRelativeMechanical.Clear();
            _acousticsAndMechanicsData.CabinetsMuteSoloState.Clear();
        }

        public ConcurrentDictionary<string, List<UnitsRelativeAcoustics>> GetUnitsRelativeAcoustics()
        {
            return _acousticsAndMechanicsData.UnitsRelativeAcoustics;
        }

        public List<UnitsRelativeAcoustics>? GetUnitsRelativeAcoustics(string uniqueMechId)
        {
            // On a miss TryGetValue leaves value null, so this returns null after logging an
            // error; callers must handle null.
            if (!_acousticsAndMechanicsData.UnitsRelativeAcoustics.TryGetValue(uniqueMechId, out var value))
            {
                PredictionLogger.Error($"UnitsRelativeAcoustics not found for UniqueMechId: {uniqueMechId}");
            }
            return value;
        }

        public ConcurrentDictionary<string, List<UnitsRelativeMechanical>> GetUnitsRelativeMechanical()
        {
            return _acousticsAndMechanicsData.UnitsRelativeMechanical;
        }

        public List<UnitsRelativeMechanical>? GetUnitsRelativeMechanical(string uniqueMechId)
        {
            // Same lookup as the acoustic overload but logged at Information level; a missing key
            // still returns null.
            if (!_acousticsAndMechanicsData.UnitsRelativeMechanical.TryGetValue(uniqueMechId, out var value))
            {
                PredictionLogger.Information($"There might be an error : UnitsRelativeMechanical not found for UniqueMechId: {uniqueMechId}");
            }
            return value;
        }

        public void AddUnitsRelativeAcoustics(string uniqueMechId, UnitsRelativeAcoustics unit)
        {
            // A known key gets the unit appended to its existing list; an unknown key starts a new
            // one-element list. Adding units u1 then u2 for id "M" gives a list [u1, u2].
            if (_acousticsAndMechanicsData.UnitsRelativeAcoustics.TryGetValue(uniqueMechId, out var value))
            {
                value.Add(unit);
            }
            else
            {
                _acousticsAndMechanicsData.UnitsRelativeAcoustics[uniqueMechId] = new List<UnitsRelativeAcoustics> { unit };
            }
        }

        public void AddUnitsRelativeAcoustics(string uniqueMechId, List<UnitsRelativeAcoustics> units)
        {
            // Unlike the single-unit overload, this replaces any list already under the key
            // instead of appending to it, and stores the list the caller passes in.
            _acousticsAndMechanicsData.UnitsRelativeAcoustics[uniqueMechId] = units;
        }

        public void AddUnitsRelativeMechanical(string uniqueMechId, UnitsRelativeMechanical unit)
        {
            if (_acousticsAndMechanicsData.UnitsRelativeMechanical.TryGetValue(uniqueMechId, out var value))
            {
                value.Add(unit);
            }
            else
            {
                // Mirrors AddUnitsRelativeAcoustics: append when the key exists, otherwise create
                // a list holding just this unit.
                _acousticsAndMechanicsData.UnitsRelativeMechanical[uniqueMechId] = new List<UnitsRelativeMechanical> { unit };
            }
        }

        public void AddUnitsRelativeMechanical(string uniqueMechId, List<UnitsRelativeMechanical> units)
        {
            // Overwrites the whole mechanical list for the key with the given list.
            _acousticsAndMechanicsData.UnitsRelativeMechanical[uniqueMechId] = units;
        }

        public void RemoveUnitsRelativeAcoustics(string uniqueMechId)
        {
            // Removing a key that is not present does nothing and raises no error.
            _acousticsAndMechanicsData.UnitsRelativeAcoustics.Remove(uniqueMechId, out _);
        }

        public void RemoveUnitsRelativeMechanical(string uniqueMechId)
        {
            _acousticsAndMechanicsData.UnitsRelativeMechanical.Remove(uniqueMechId, out _);
        }

        // Device Mute Solo State Methods
        public void AddCabinetsMuteSoloState(string loudSpeakerId, List<AcousticUnitMuteSoloStateModel> units)
        {
            // Replaces any existing cabinet entries for this loudspeaker with the given list; the
            // update methods below act only on entries stored here.
            _acousticsAndMechanicsData.CabinetsMuteSoloState[loudSpeakerId] = units;
        }

        public void RemoveCabinetsMuteSoloState(string loudSpeakerId)
        {
            _acousticsAndMechanicsData.CabinetsMuteSoloState.Remove(loudSpeakerId, out _);
        }

        public void UpdateCabinetsMuteState(string loudSpeakerId, List<string> acousticUnitIds, bool muteState)
        {
            // Each id is matched with Find, which returns the first entry with that
            // AcousticUnitId; ids with no entry are skipped silently. Only a missing loudspeaker
            // gets logged.
            if (_acousticsAndMechanicsData.CabinetsMuteSoloState.TryGetValue(loudSpeakerId, out var muteSoloStates))
            {
                foreach (var acousticUnitId in acousticUnitIds)
                {
                    var muteSoloState = muteSoloStates.Find(x => x.AcousticUnitId == acousticUnitId);
                    if (muteSoloState != null)
                    {
                        muteSoloState.IsMute = muteState;
                    }
                }
            }
            else
            {
                PredictionLogger.Error($"CabinetsMuteSoloState not found for LoudSpeakerId: {loudSpeakerId}");
            }
        }

        public List<AcousticUnitMuteSoloStateModel> GetCabinetsMuteSoloState(string loudSpeakerId)
        {
            // A miss returns a new empty list that is not stored, so adding to it does not
            // register cabinets for the loudspeaker.
            if (_acousticsAndMechanicsData.CabinetsMuteSoloState.TryGetValue(loudSpeakerId, out var muteSoloState))
            {
                return muteSoloState;
            }
            return new List<AcousticUnitMuteSoloStateModel>();
        }

        public string? GetSoloedCabinetAcousticUnitId(string loudSpeakerId)
        {
            if (_acousticsAndMechanicsData.CabinetsMuteSoloState.TryGetValue(loudSpeakerId, out var muteSoloStates))
            {
                // Returns the first entry in list order with IsSolo set. Null comes back both when
                // none is soloed and when the loudspeaker is unknown.
                var soloedCabinet = muteSoloStates.Find(x => x.IsSolo);
                return soloedCabinet?.AcousticUnitId;
            }
            return null;
        }

        public void UpdateCabinetsSoloState(string loudSpeakerId, string acousticUnitId, bool soloState)
        {
            if (_acousticsAndMechanicsData.CabinetsMuteSoloState.TryGetValue(loudSpeakerId, out var muteSoloStates))
            {
                // Only the matched entry changes, and other entries' IsSolo flags are left alone.
                // If two cabinets are soloed, GetSoloedCabinetAcousticUnitId reports whichever
                // comes first in the list.
                var muteSoloState = muteSoloStates.Find(x => x.AcousticUnitId == acousticUnitId);
                if (muteSoloState != null)
                {
                    muteSoloState.IsSolo = soloState;
                }
            }
            else
            {
                PredictionLogger.Error($"CabinetsMuteSoloState not found for LoudSpeakerId: {loudSpeakerId}");
            }
        }

        public void UpdateCabinetDisplayName(string loudSpeakerId, string acousticUnitId, string displayName)
        {
            if (_acousticsAndMechanicsData.CabinetsMuteSoloState.TryGetValue(loudSpeakerId, out var muteSoloStates))
            {
                // Changes only DisplayName on the first matching entry; an unknown acoustic unit
                // id is ignored without logging.
                var muteSoloState = muteSoloStates.Find(x => x.AcousticUnitId == acousticUnitId);
                if (muteSoloState != null)
                {
                    muteSoloState.DisplayName = displayName;
                }
            }
            else
            {
                PredictionLogger.Error($"CabinetsMuteSoloState not found for LoudSpeakerId: {loudSpeakerId}");
            }
        }

        public void UpdateCabinetsMuteState(string loudSpeakerId, Dictionary<string, bool> cabinetMuteStates)
        {
            if (_acousticsAndMechanicsData.CabinetsMuteSoloState.TryGetValue(loudSpeakerId, out var muteSoloStates))
            {
                // Each cabinet gets its own state. For example {"A": true, "B": false} mutes A and
                // unmutes B, and keys with no matching entry are skipped.
                foreach (var kvp in cabinetMuteStates)
                {
                    var acousticUnitId = kvp.Key;
                    var muteState = kvp.Value;
                    var muteSoloState = muteSoloStates.Find(x => x.AcousticUnitId == acousticUnitId);
                    if (muteSoloState != null)
                    {
                        muteSoloState.IsMute = muteState;
                    }
                }
            }
            else
            {
                PredictionLogger.Error($"CabinetsMuteSoloState not found for LoudSpeakerId: {loudSpeakerId}");
            }
        }

        public void UpdateCabinetsMuteState(string loudSpeakerId, bool state)
        {
            if (_acousticsAndMechanicsData.CabinetsMuteSoloState.TryGetValue(loudSpeakerId, out var muteSoloStates))
            {
                // Sets every cabinet of the loudspeaker to the same mute state and leaves solo
                // flags unchanged.
                foreach (var muteSoloState in muteSoloStates)
                {
                    muteSoloState.IsMute = state;
                }
            }
            else
            {
                PredictionLogger.Error($"CabinetsMuteSoloState not found for LoudSpeakerId: {loudSpeakerId}");
            }
        }
    }
}
