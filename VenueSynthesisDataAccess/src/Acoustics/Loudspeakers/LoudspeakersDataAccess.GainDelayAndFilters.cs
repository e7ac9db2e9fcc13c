/*
 * Reads and edits loudspeaker array records held by the loudspeakers data-access class: positions,
 * aiming, spacing, per-cabinet gain and delay, circuit groups, presets, filters and the master
 * bypass flag. Most public methods resolve a loudspeaker through GetLoudspeaker. From it they
 * reach either its system group or the uniqueMechId that keys the acoustic-unit, mechanical-unit,
 * preset and circuit-group collections. They then assign to the objects those lookups return, with
 * no separate save call. Position writes truncate each coordinate and pass the loudspeaker on to
 * HandleLoadArraysPositionsData, and GetArraysData assembles a combined snapshot of loudspeakers
 * and their mechanical data.
 */
using PredictionAdapter;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisData;
using IO = System.IO;
using PredictionDTO.Ucf;
using CommonSgfEnums;
using System.Collections.Concurrent;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
    {
        /// <summary>
        /// Converts each loudspeaker's top and bottom absolute coordinates and its Offset from
        /// meters to feet, truncating each result, and returns the same ArrayDataInfo instance it
        /// was given. Aiming angles are not touched. Values must be in meters on entry, because a
        /// second call converts them again.
        /// </summary>
        private ArrayDataInfo ConvertToFeet(ArrayDataInfo arrayDataInfo)
        {
            foreach (LoudSpeakerDTO item in arrayDataInfo.LoudSpeakerDTO)
            {
                item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = DoubleExtensions.ConvertMetersToFeet(item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX).TruncateValue();
                item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = DoubleExtensions.ConvertMetersToFeet(item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY).TruncateValue();
                item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = DoubleExtensions.ConvertMetersToFeet(item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ).TruncateValue();

                item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = DoubleExtensions.ConvertMetersToFeet(item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX).TruncateValue();
                item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = DoubleExtensions.ConvertMetersToFeet(item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY).TruncateValue();
                item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = DoubleExtensions.ConvertMetersToFeet(item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ).TruncateValue();
                item.Offset = DoubleExtensions.ConvertMetersToFeet(item.Offset).TruncateValue();
            }

            return arrayDataInfo;
        }

        /// <summary>
        /// Returns the first acoustic unit of the mechanical id whose Id equals unitId, or null
        /// when none matches; every caller below checks for null before writing.
        /// </summary>
        private UnitsRelativeAcoustics GetUnitWithId(string uniqueMechId, string unitId)
        {
            List<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechId);
            UnitsRelativeAcoustics? acousticUnit = unitsRelativeAcoustics.FirstOrDefault(x => x.Id.Equals(unitId));
            return acousticUnit;
        }

        /// <summary>
        /// Changes only the name on the loudspeaker record; the system group and other loudspeakers
        /// are left as they are.
        /// </summary>
        public void RenameSystemGroupArray(string loudspeakerID, string name)
        {
            LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(loudspeakerID);
            loudSpeakerDTO.SystemGroupLoudSpeakerName = name;
        }

        /// <summary>
        /// For each DTO, copies truncated top and bottom positions and the horizontal and roll
        /// angles onto the loudspeaker, runs the position handler for it alone, and sets the
        /// group's vertical angle from the DTO's Vangle. When several DTOs share a group, the last
        /// one's Vangle is what remains. Returns the distinct group ids in first-seen order, or an
        /// empty list for empty input.
        /// </summary>
        public List<string> TransformArrays(List<TransformArraysDto> arrayDataDtos)
        {
            List<string> systemGroupsIds = new List<string>();

            foreach (TransformArraysDto arrayDataDto in arrayDataDtos)
            {
                LoudSpeakerDTO loudspeaker = GetLoudspeaker(arrayDataDto.GeneratedLoudSpeakerId);
                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = arrayDataDto.LoudSpeakerTopPosX.TruncateValue();
                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = arrayDataDto.LoudSpeakerTopPosY.TruncateValue();
                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = arrayDataDto.LoudSpeakerTopPosZ.TruncateValue();
                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = arrayDataDto.LoudSpeakerBottomPosX.TruncateValue();
                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = arrayDataDto.LoudSpeakerBottomPosY.TruncateValue();
                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = arrayDataDto.LoudSpeakerBottomPosZ.TruncateValue();
                loudspeaker.LoudSpeakerAiming.LoudSpeakerHAngle = arrayDataDto.LoudSpeakerAiming.LoudSpeakerHAngle.TruncateValue();
                loudspeaker.LoudSpeakerAiming.LoudSpeakerRollAngle = arrayDataDto.LoudSpeakerAiming.LoudSpeakerRollAngle.TruncateValue();

                SystemGroupDTO systemGroup = GetSystemGroup(loudspeaker.SystemGroupId);
                // The Contains check keeps each group id once, so two arrays in one group yield a
                // single entry.
                if (!systemGroupsIds.Contains(loudspeaker.SystemGroupId))
                    systemGroupsIds.Add(loudspeaker.SystemGroupId);
                // Positions are assigned before this call, so the loudspeaker handed over already
                // carries the new truncated coordinates.
                HandleLoadArraysPositionsData(arrayDataDto, systemGroup, new List<LoudSpeakerDTO> { loudspeaker });

                SystemGroupDTO systemGroupDTO = GetSystemGroup(systemGroup.SystemGroupId);
                systemGroupDTO.SystemGroupVAngle = arrayDataDto.Vangle;
            }
            return systemGroupsIds;
        }

        public double GetSystemGroupSpacing(string systemGroupId)
        {
            SystemGroupDTO systemGroup = GetSystemGroup(systemGroupId);
            return systemGroup.LoudSpeakerSpacing;
        }

        public string GetArrayNameFromId(string systemGroupArrayId)
        {
            LoudSpeakerDTO loudspeaker = GetLoudspeaker(systemGroupArrayId);
            return loudspeaker.SystemGroupLoudSpeakerName;
        }

        /// <summary>
        /// Returns acoustic units only, ordered by the key PadNumbers builds from each Id rather
        /// than by Position.
        /// </summary>
        public List<UnitRelativeResponseDTO> GetAcousticCabinetsData(string uniqueMechanicalId)
        {
            List<UnitRelativeResponseDTO> unitRelativeResponseDTOs = new();

            List<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechanicalId).OrderBy(x => x.Id.PadNumbers()).ToList();
            foreach (var item in unitsRelativeAcoustics)
            {
                UnitRelativeResponseDTO unitRelative = item.ConvertToUnitRelativeResponseDTO();
                unitRelativeResponseDTOs.Add(unitRelative);
            }
            return unitRelativeResponseDTOs;

        }
        /// <summary>
        /// Builds a list ordered by Position that mixes acoustic and mechanical cabinets. Acoustic
        /// units are added sorted by Position, then each mechanical unit is inserted at index
        /// Position - 1. Example: acoustic units at positions 1, 2 and 4 give [a1, a2, a4], and
        /// mechanical unit 3 goes in at index 2, giving [a1, a2, m3, a4].
        /// </summary>
        public List<UnitRelativeResponseDTO> GetAllCabinetsData(string uniqueMechanicalId)
        {
            List<UnitRelativeResponseDTO> unitRelativeResponseDTOs = new();

            List<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechanicalId).OrderBy(x => x.Position).ToList();
            foreach (var item in unitsRelativeAcoustics)
            {
                UnitRelativeResponseDTO unitRelative = item.ConvertToUnitRelativeResponseDTO();
                unitRelativeResponseDTOs.Add(unitRelative);
            }

            var mechanicalUnitsRelative = GetUnitsRelativeMechanical(uniqueMechanicalId);
            // A null result means no mechanical units, and the list then holds acoustic units
            // only.
            if (mechanicalUnitsRelative != null)
            {

                // Ascending order matters because each insert shifts later items. A Position must
                // be at least 1 and at most the current count plus one, or List.Insert throws.
                mechanicalUnitsRelative = mechanicalUnitsRelative.OrderBy(x => x.Position).ToList();
                foreach (var item in mechanicalUnitsRelative)
                {
                    unitRelativeResponseDTOs.Insert(item.Position - 1, item.ConvertToUnitRelativeResponseDTO());
                }
            }
            return unitRelativeResponseDTOs;
        }

        /// <summary>
        /// Works in three passes. The first collects loudspeakers in input order and their distinct
        /// mechanical ids. The second builds one MechanicalData per id and records its frame
        /// options and statistics. The third sets the RC500 flags. The vertical angle is then read
        /// from a single system group.
        /// </summary>
        public ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds)
        {
            ArrayDataInfo arrayDataInfo = new ArrayDataInfo();
            HashSet<string> uniqueMechanicalIds = new HashSet<string>();

            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                LoudSpeakerDTO loudspeaker = GetLoudspeaker(systemGroupArrayId);
                uniqueMechanicalIds.Add(loudspeaker.UniqueMechanicalId);
                arrayDataInfo.LoudSpeakerDTO.Add(loudspeaker);
            }

            // Pre-fetch frame options and details
            Dictionary<string, (ArrayFrameOptionsDTO, OtherDetails)> frameOptionsAndDetails = new Dictionary<string, (ArrayFrameOptionsDTO, OtherDetails)>();
            foreach (string uniqueMechId in uniqueMechanicalIds)
            {
                // Acoustic units are sorted by Position before conversion, so the MechanicalData
                // is built in cabinet order.
                List<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechId).OrderBy(x => x.Position).ToList();
                List<UnitsRelativeMechanical> unitsRelativeMechanical = GetUnitsRelativeMechanical(uniqueMechId);
                OtherDetails arrayAdditionalInfo = GetArrayStatistics(uniqueMechId);
                List<MechanicalUnitOutput> mechanicalUnitOutputs = GetFrameUnitsMEOutput(uniqueMechId);
                ArrayFrameOptionsDTO arrayFrameOptionsDTO = GetArrayFrameOptions(uniqueMechId);

                MechanicalData mechanicalData = unitsRelativeAcoustics.ConvertToMechanicalDataDTO(
                    unitsRelativeMechanical,
                    arrayAdditionalInfo,
                    mechanicalUnitOutputs,
                    GetFrontPoint(uniqueMechId),
                    GetRearPoint(uniqueMechId),
                    (ModeType)arrayFrameOptionsDTO.SuspensionMode);

                // The HashSet already makes ids distinct; the guard still keeps Dictionary.Add
                // from throwing if the key is present.
                if (!arrayDataInfo.MechanicalData.ContainsKey(uniqueMechId))
                {
                    arrayDataInfo.MechanicalData.Add(uniqueMechId, mechanicalData);
                }

                // Store in pre-fetch dictionary
                frameOptionsAndDetails[uniqueMechId] = (arrayFrameOptionsDTO, arrayAdditionalInfo);
            }

            // Runs after every MechanicalData exists, pairing each one with the frame options and
            // statistics stored in the first pass.
            foreach (string uniqueMechId in uniqueMechanicalIds)
            {
                if (frameOptionsAndDetails.TryGetValue(uniqueMechId, out var data) && arrayDataInfo.MechanicalData.TryGetValue(uniqueMechId, out var mechData))
                {
                    bool isPointSuspension = data.Item1.SuspensionPoints == ArrayFrameSuspensionType.SinglePoint;
                    bool isRC500Compatible = data.Item1.IsRC500Compatible;

                    // With single-point suspension, RC500 compatibility and both details present,
                    // WithinWeightLimit is true only for a TotalWeight strictly below 500. For
                    // example, 480 gives true and 500 gives false. On any other path
                    // WithinWeightLimit keeps whatever the conversion set.
                    if (isPointSuspension && isRC500Compatible && data.Item2 != null && mechData.OtherDetails != null)
                    {
                        mechData.OtherDetails.WithinWeightLimit = data.Item2.TotalWeight < 500f;
                        mechData.OtherDetails.IsRC500Compatible = isRC500Compatible;
                    }
                    else
                    {
                        // On this path OtherDetails may be null, in which case nothing is set.
                        if (mechData.OtherDetails != null)
                            mechData.OtherDetails.IsRC500Compatible = isRC500Compatible;
                    }
                }
            }

            // VAngle comes from the group of the first id only, so it describes that one group
            // even when the ids span several groups.
            LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(systemGroupArrayIds.FirstOrDefault());
            SystemGroupDTO systemGroup = GetSystemGroup(loudSpeakerDTO.SystemGroupId);
            arrayDataInfo.VAngle = systemGroup.SystemGroupVAngle;
            return arrayDataInfo;
        }

        /// <summary>
        /// Never returns null: it gives an empty list when the mechanical id has no entry or its
        /// list is empty, and otherwise the converted models.
        /// </summary>
        public List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(string uniqueMechId)
        {
            List<PresetsAndCircuitGroup> presetsAndCirGroups;
            GetPresetsAndCircuitGroups().TryGetValue(uniqueMechId, out presetsAndCirGroups);

            List<PresetAndCircuitGroupingModel> presetAndCircuitGroupings = new();
            if (presetsAndCirGroups != null && presetsAndCirGroups.Count > 0)
                presetAndCircuitGroupings = ConvertToPresetsAndCGModel(presetsAndCirGroups);
            return presetAndCircuitGroupings;
        }
        /// <summary>
        /// Unlike the method above, this returns null when the key is absent, since TryGetValue
        /// sets the out value to its default.
        /// </summary>
        public List<PresetsAndCircuitGroup> GetPresetAndCircuitGroupDTO(string uniqueMechId)
        {
            List<PresetsAndCircuitGroup> presetsAndCirGroups;
            GetPresetsAndCircuitGroups().TryGetValue(uniqueMechId, out presetsAndCirGroups);
            return presetsAndCirGroups;
        }

        /// <summary>
        /// Deletes each array and its data, then removes mechanical data for those mechanical ids
        /// that GetAllUniqueMechIds no longer returns after the deletions. A mechanical id still
        /// used by a remaining array keeps its data.
        /// </summary>
        public void DeleteSystemGroupArrays(List<string> systemGroupArrayIds)
        {
            HashSet<string> uniqueMechanicalIds = new HashSet<string>();
            foreach (string arrayId in systemGroupArrayIds)
            {
                // The mechanical id is read before DeleteArray runs, while the loudspeaker is
                // still present.
                string uniqueMechId = GetUniqueMechIdUsingLoudspeakerId(arrayId);
                LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(arrayId);


                DeleteArray(arrayId);
                DeleteArrayData(arrayId);
                uniqueMechanicalIds.Add(uniqueMechId);


            }
            DeleteMechanicalData(uniqueMechanicalIds.Except(GetAllUniqueMechIds()).ToList());
        }

        /// <summary>
        /// For each mechanical id with at least one acoustic unit, finds the circuit-group entry
        /// for each listed unit id and copies the group id, name and color into it. It then tags
        /// the acoustic unit at the same Position with that circuit id. Mechanical ids with no
        /// acoustic units are skipped entirely.
        /// </summary>
        public void UpdateCircuitGroupInfo(List<CircuitGrouping> circuitGroupings, List<string> uniqueMechanicalIds)
        {
            foreach (string uniqueMechId in uniqueMechanicalIds)
            {
                List<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechId);
                if (unitsRelativeAcoustics.Count > 0)
                {
                    foreach (var circuitGrouping in circuitGroupings)
                    {
                        foreach (string mechUnitId in circuitGrouping.MechanicalUnitIds)
                        {
                            List<AcousticUnitCircuitGroupModel> acoUnitCircuitGroupingInfo;
                            GetCircuitGroupInfo().TryGetValue(uniqueMechId, out acoUnitCircuitGroupingInfo);

                            // This gives null when no entry matches or the uniqueMechId is absent
                            // from GetCircuitGroupInfo, and such unit ids are skipped.
                            AcousticUnitCircuitGroupModel acousticUnit = acoUnitCircuitGroupingInfo?.FirstOrDefault(x => x.AcousticUnitId == mechUnitId);

                            if (acousticUnit != null)
                            {
                                acousticUnit.CircuitId = circuitGrouping.CircuitGroupId;
                                acousticUnit.CircuitName = circuitGrouping.CircuitGroupName;
                                acousticUnit.Color = circuitGrouping.Color;

                                // The circuit entry is linked to its acoustic unit by Position,
                                // not Id. With no unit at that position, only the circuit entry
                                // changes.
                                UnitsRelativeAcoustics unit = unitsRelativeAcoustics.FirstOrDefault(x => x.Position.Equals(acousticUnit.Position));
                                if (unit != null)
                                    unit.Cgroup = acousticUnit.CircuitId;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the generated id of every loudspeaker in the same system group, including the
        /// one passed in.
        /// </summary>
        public List<string> GetAllSameGroupArrayIds(string systemGroupArrayId)
        {
            List<string> groupArrayIds = new List<string>();
            LoudSpeakerDTO loudSpeakerDTO = GetLoudspeaker(systemGroupArrayId);
            SystemGroupDTO systemGroup = GetSystemGroup(loudSpeakerDTO.SystemGroupId);

            return systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Applies the gain to every acoustic unit that shares the named unit's circuit group
        /// (Cgroup), once per given array. Example: if the named unit has Cgroup 2 and four units
        /// have Cgroup 1, 2, 2, 1, the second and third get the value. An array whose mechanical id
        /// lacks unitId is skipped.
        /// </summary>
        public void UpdateCabinetGain(List<string> systemGroupArrayIds, string unitId, double value)
        {
            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                string uniqueMechId = GetUniqueMechIdUsingLoudspeakerId(systemGroupArrayId);
                UnitsRelativeAcoustics acousticUnit = GetUnitWithId(uniqueMechId, unitId);
                if (acousticUnit != null)
                {
                    IEnumerable<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechId).Where(x => x.Cgroup.Equals(acousticUnit.Cgroup));
                    foreach (UnitsRelativeAcoustics unit in unitsRelativeAcoustics)
                    {
                        unit.Gain = value;
                    }
                }
            }
        }

        /// <summary>
        /// Sets gain on the named unit alone, without spreading it to its circuit group.
        /// </summary>
        public void UpdateCabinetGainForMeldavel(string loudSpeakerId, string unitId, double value)
        {
            string uniqueMechId = GetUniqueMechIdUsingLoudspeakerId(loudSpeakerId);
            UnitsRelativeAcoustics acousticUnit = GetUnitWithId(uniqueMechId, unitId);
            if (acousticUnit != null)
            {
                acousticUnit.Gain = value;
            }
        }

        /// <summary>
        /// Overwrites the gain of every acoustic unit under the loudspeaker's mechanical id,
        /// whatever its circuit group.
        /// </summary>
        public void UpdateCabinetGainForAllUnits(string loudSpeakerId, double cabinetGain)
        {
            string uniqueMechId = GetUniqueMechIdUsingLoudspeakerId(loudSpeakerId);
            List<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechId);
            foreach (UnitsRelativeAcoustics unit in unitsRelativeAcoustics)
            {
                unit.Gain = cabinetGain;
            }
        }

        public string GetAmplifierName(string systemGroupArrayId)
        {
            LoudSpeakerDTO loudspeaker = GetLoudspeaker(systemGroupArrayId);
            return loudspeaker.Amplifier;
        }

        /// <summary>
        /// Forwards the list unchanged to AddASC; the next three methods likewise forward to the
        /// matching ASC or GALNELIX helper.
        /// </summary>
        public void AddArraySizeCompensation(List<ArraySizeCompensation> asc)
        {
            AddASC(asc);
        }

        public void AddGalnelixFilters(List<Filter> filters)
        {
            AddGALNELIXFilters(filters);
        }

        public void UpdateArraySizeCompensation(List<ArraySizeCompensation> ascFilters)
        {
            UpdateASC(ascFilters);
        }
        public void UpdateGalnelixFilters(List<Filter> filters)
        {
            UpdateGALNELIXFilters(filters);
        }

        /// <summary>
        /// Both out values are always assigned, each from its own helper keyed by the same array
        /// id.
        /// </summary>
        public bool FetchFilters(string arrayId, out List<Filter> galneLixFilters, out ArraySizeCompensation ascFilter)
        {
            galneLixFilters = GetGALNELIXFiltersForLoudspeaker(arrayId);
            ascFilter = GetASCFiltersForLoudspeaker(arrayId);

            // The result reflects only the GALNELIX filters. ascFilter is returned whether or not it
            // was found.
            return galneLixFilters != null && galneLixFilters.Count > 0;
        }

        /// <summary>
        /// For each product, if the stored preset is not among PossiblePresetsIds, it asks
        /// _predictionAcousticsAPIs for a preset id from the array id, configuration and first
        /// possible preset. It then writes that id to the units and to the stored group. Presets
        /// already allowed stay, and an absent mechanical id changes nothing.
        /// </summary>
        public void UpdatePresetsData(string uniqueMechanicalId, string arrayId, string configuration, string systemGroupArrayId, List<PresetAndCircuitGroupingModel> speakerPresetsAndCG)
        {
            var presetsAndCircuitGroups = GetPresetsAndCircuitGroups();
            List<PresetsAndCircuitGroup> preAndCirGroups;
            if (presetsAndCircuitGroups.TryGetValue(uniqueMechanicalId, out preAndCirGroups))
            {
                foreach (PresetAndCircuitGroupingModel speakerPreset in speakerPresetsAndCG)
                {
                    PresetsAndCircuitGroup presetAndCGGroup = preAndCirGroups.FirstOrDefault(x => x.ProductId.Equals(speakerPreset.ProductId));
                    if (!speakerPreset.PossiblePresetsIds.Contains(presetAndCGGroup.Preset))
                    {
                        string presetId = _predictionAcousticsAPIs.GetSpeakerPresetID(arrayId, configuration, speakerPreset.PossiblePresets.FirstOrDefault());

                        UpdatePresetsInUnitsRelative(speakerPreset.ProductId, uniqueMechanicalId, presetId);
                        presetAndCGGroup.Preset = presetId;
                    }
                }
            }
        }
        /// <summary>
        /// Removes every GALNELIX filter with a nonzero CGId from the list returned for the
        /// loudspeaker, keeping those with CGId 0. No list means nothing is removed.
        /// </summary>
        public void RemoveCGFiltersData(string systemGroupArrayId)
        {
            List<Filter> loudspeakerFilters = GetGALNELIXFiltersForLoudspeaker(systemGroupArrayId);
            if (loudspeakerFilters != null)
                loudspeakerFilters.RemoveAll(x => x.CGId != 0);
        }
        /// <summary>
        /// Sets delay on the one matching unit and does nothing when the id is not found.
        /// </summary>
        public void UpdateCabinetDelay(string loudSpeakerId, string unitRelativeId, double cabinetDelay)
        {
            string uniqueMechId = GetUniqueMechIdUsingLoudspeakerId(loudSpeakerId);
            UnitsRelativeAcoustics acousticUnit = GetUnitWithId(uniqueMechId, unitRelativeId);
            if (acousticUnit != null)
            {
                acousticUnit.Delay = cabinetDelay;
            }
        }

        /// <summary>
        /// Overwrites the delay of every acoustic unit under the loudspeaker's mechanical id.
        /// </summary>
        public void UpdateCabinetDelayForAllUnits(string loudSpeakerId, double cabinetDelay)
        {
            string uniqueMechId = GetUniqueMechIdUsingLoudspeakerId(loudSpeakerId);
            List<UnitsRelativeAcoustics> unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechId);
            foreach (UnitsRelativeAcoustics unit in unitsRelativeAcoustics)
            {
                unit.Delay = cabinetDelay;
            }
        }

        public bool IsMasterBypassEnabled(string loudSpeakerId)
        {
            LoudSpeakerDTO loudSpeak = GetLoudspeaker(loudSpeakerId);
            return loudSpeak.IsMasterBypassEnabled;
        }


        /// <summary>
        /// Writes only the loudspeaker's own flag; other arrays in its group keep their values.
        /// </summary>
        public void UpdateMasterByPassValue(string systemGroupArrayId, bool value)
        {
            LoudSpeakerDTO loudSpeaker = GetLoudspeaker(systemGroupArrayId);
            loudSpeaker.IsMasterBypassEnabled = value;
        }

        public SubWooferOrientation GetMeldavelOrientation(string linkedArrayId)
        {
            var loudspeaker = GetLoudspeaker(linkedArrayId);
            return loudspeaker.Orientation;
        }

        /// <summary>
        /// Reads the orientation of the first array in the group, which must contain at least one
        /// array or the index throws.
        /// </summary>
        public SubWooferOrientation GetMeldavelOrientationUsingGroupId(string systemGroupId)
        {
            var loudspeakers = GetArraysInGroup(systemGroupId);
            return loudspeakers[0].Orientation;
        }

        /// <summary>
        /// Sets the spacing on the group of the first DTO's loudspeaker and passes that group to
        /// the handler for every DTO. All DTOs are therefore treated as one group. Unlike
        /// TransformArrays, it changes no aiming angles or vertical angle, and it returns the
        /// group's id and name.
        /// </summary>
        public KeyValuePair<string, string> UpdateArrayPositions(List<TransformArraysDto> arrayDataDtos, double spacing)
        {
            LoudSpeakerDTO loudspeaker = GetLoudspeaker(arrayDataDtos.FirstOrDefault()?.GeneratedLoudSpeakerId);
            SystemGroupDTO systemGroup = GetSystemGroup(loudspeaker.SystemGroupId);
            systemGroup.LoudSpeakerSpacing = spacing;

            foreach (TransformArraysDto arrayDataDto in arrayDataDtos)
            {
                LoudSpeakerDTO loudspeakerDTO = GetLoudspeaker(arrayDataDto.GeneratedLoudSpeakerId);
                loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = arrayDataDto.LoudSpeakerTopPosX.TruncateValue();
                loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = arrayDataDto.LoudSpeakerTopPosY.TruncateValue();
                loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = arrayDataDto.LoudSpeakerTopPosZ.TruncateValue();
                loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = arrayDataDto.LoudSpeakerBottomPosX.TruncateValue();
                loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = arrayDataDto.LoudSpeakerBottomPosY.TruncateValue();
                loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = arrayDataDto.LoudSpeakerBottomPosZ.TruncateValue();

                HandleLoadArraysPositionsData(arrayDataDto, systemGroup, new List<LoudSpeakerDTO> { loudspeakerDTO });
            }
            return new KeyValuePair<string, string>(systemGroup.SystemGroupId, systemGroup.SystemGroupName);
        }

        public string GetGuidForArray(string id)
        {
            LoudSpeakerDTO loudspeaker = GetLoudspeaker(id);
            return loudspeaker.Guid;
        }
    }
}
