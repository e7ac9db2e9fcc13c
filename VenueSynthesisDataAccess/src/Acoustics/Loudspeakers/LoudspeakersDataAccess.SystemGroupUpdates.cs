using CommonSgfEnums;
using PredictionAdapter;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.RequestsDTO;
using Utilities;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
    {
        /// <summary>
        /// Updates the Mechanical Engineering suggestions when adding a system group.
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique identifier of the mechanical component.</param>
        /// <param name="mechanicalData">The mechanical data of the system group.</param>
        /// <param name="systemGroupDto">The system group DTO.</param>
        private void UpdateMESuggestionsOnAddSystemGroup(string uniqueMechanicalId, MechanicalData mechanicalData, SystemGroupDTO systemGroupDto)
        {
            var mechanicalUnits = GetMechanicalUnitInputToME(uniqueMechanicalId);
            if (mechanicalUnits.Any())
            {
                // Access the cabinet unit, chosen in the same way as GetFrontPoint and GetRearPoint
                var cabinetMechanicalUnit = mechanicalUnits.FirstOrDefault(x => x.UnitType.Equals(1) && x.ParentProductId == null) ?? mechanicalUnits.First();
                cabinetMechanicalUnit.FrontSuspensionPoint = mechanicalData.LoudSpeakerFrames.FrontPoint;
                cabinetMechanicalUnit.RearSuspensionPoint = mechanicalData.LoudSpeakerFrames.RearPoint;
                if (mechanicalData.OtherDetails != null)
                {
                    // The preferred angle is written to both the unit's label and the group's
                    // vertical angle. When it has no value, both keep what they had before.
                    if (mechanicalData.OtherDetails.PreferredSuspensionAngle.HasValue)
                    {
                        double preferredSiwsSuspensionAngle = Convert.ToDouble(mechanicalData.OtherDetails.PreferredSuspensionAngle);
                        cabinetMechanicalUnit.AngleLabel = preferredSiwsSuspensionAngle;
                        systemGroupDto.SystemGroupVAngle = preferredSiwsSuspensionAngle;
                    }
                }
            }
        }

        /// <summary>
        /// Adds default speaker presets for a system group.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        private void AddDefaultSpeakerPresetsForArrays(SystemGroupDTO systemGroupDto)
        {
            // When the query returns nothing, the existing presets stay untouched. Otherwise each
            // mechanical id gets its own new list, which replaces any earlier entry.
            var presetsAndCircuitGroupingList = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(systemGroupDto.LoudSpeakerSystemId, systemGroupDto.Configuration, false);
            if (presetsAndCircuitGroupingList.Count > 0)
            {
                foreach (var appliedMechanicals in systemGroupDto.MechanicalData)
                {
                    var presetsAndCircuitGroups = new List<PresetsAndCircuitGroup>();
                    foreach (var presetsAndCircuitGrouping in presetsAndCircuitGroupingList)
                    {
                        var presetsAndCircuitGroup = new PresetsAndCircuitGroup()
                        {
                            ProductId = presetsAndCircuitGrouping.ProductId,
                            UniqueMechanicalId = appliedMechanicals.Key,
                            SpeakerType = presetsAndCircuitGrouping.SpeakerName,
                            Preset = presetsAndCircuitGrouping.Preset,
                            CircuitGrouping = presetsAndCircuitGrouping.CircuitGroup,
                            AmplificationMode = presetsAndCircuitGrouping.AmplificationMode
                        };

                        presetsAndCircuitGroups.Add(presetsAndCircuitGroup);
                    }

                    GetPresetsAndCircuitGroups()[appliedMechanicals.Key] = presetsAndCircuitGroups;
                }
            }
        }

        /// <summary>
        /// Adds frame points.
        /// </summary>
        /// <param name="loudSpeakerFrames">The loudspeaker frames.</param>
        private void AddFramePoints(string uniqueMechanicalId, LoudSpeakerFrames loudSpeakerFrames)
        {
            AddFrameUnitsOutput(loudSpeakerFrames.FrameUnits, uniqueMechanicalId);
        }

        /// <summary>
        /// Updates the system group position.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        private void UpdateSystemGroupPosition(SystemGroupDTO systemGroupDto)
        {
            var centrePositions = CalculateCentrePositions(systemGroupDto);
            systemGroupDto.CenterPositions = centrePositions;
            // A group with exactly one loudspeaker always ends up non-symmetric. Any other count
            // keeps the symmetry it already had.
            systemGroupDto.SymmetryState = systemGroupDto.NoOfLoudSpeakers != 1 && systemGroupDto.SymmetryState;
        }

        /// <summary>
        /// Updates the loudspeaker information.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        private void UpdateLoudspeakerInfo(SystemGroupDTO systemGroupDto)
        {
            foreach (var appliedMechanicals in systemGroupDto.LoudSpeakerDTO)
            {
                // Every array in the group gets the same patches flag, because it depends only on
                // the group's configuration.
                appliedMechanicals.IsPatchesNeeded = GetIsSplPatchesNeeded(systemGroupDto.Configuration);
                // This copies each array's master bypass value into the shared collection, which
                // is keyed by array id.
                UpdateMasterBypassInLocal(appliedMechanicals.GeneratedLoudSpeakerId, appliedMechanicals.IsMasterBypassEnabled);
            }
        }

        /// <summary>
        /// Updates the master bypass in local.
        /// </summary>
        /// <param name="arrayId">The ID of the array.</param>
        /// <param name="val">The bypass value.</param>
        private void UpdateMasterBypassInLocal(string arrayId, bool val)
        {
            // Overwrites any earlier value, so the last call for an array id wins.
            _acousticsAndMechanicsData._masterBypassCollection.AddOrUpdate(arrayId, val, (key, value) => val);
        }

        /// <summary>
        /// Gets whether SPL patches are needed based on the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>True if SPL patches are needed; otherwise, false.</returns>
        public bool GetIsSplPatchesNeeded(string configuration)
        {
            var patchesNeeded = true;
            // The match is exact and case-sensitive. Only these two subwoofer configurations turn
            // patches off.
            if (configuration == "Suspended Subwoofer Array" || configuration == "Distributed Subwoofer Array")
            {
                patchesNeeded = false;
            }
            return patchesNeeded;
        }

        /// <summary>
        /// Adds the unit relatives of system group arrays.
        /// </summary>
        private void AddSystemGroupArraysUnitRelative(List<UnitRelativeResponseDTO> unitRelativeResponseDTOs, bool isOpenProjectCase, bool isSubwoofer, bool isMeldavel, string uniqueMechanicalId)
        {
            SubwooferUnitsRelativeParams subwooferUnitsRelativeParams = new SubwooferUnitsRelativeParams();
            subwooferUnitsRelativeParams.CurrentUnitRelativeInPosition = 0;
            // The total counts every acoustic unit (type 2) in the list. Each descriptor then
            // reads "n of total", for example 2 of 3.
            subwooferUnitsRelativeParams.TotalUnitRelativesInPosition = unitRelativeResponseDTOs.Count(x => x.UnitType == 2);

            // This data is needed, because URel Id is no more hard-coded.
            int unitRelativeCount = 1;
            int mechanicalUnitRelativeCount = 1;
            int position = 1;

            foreach (var unitRelative in unitRelativeResponseDTOs)
            {
                if (unitRelative.UnitType.Equals(2)) // Acoustics UnitRelative
                {
                    // This is incremented before use, so the first acoustic unit is 1 of the total
                    // and not 0.
                    subwooferUnitsRelativeParams.CurrentUnitRelativeInPosition++;
                    // An opened project keeps the ids it was saved with. A new group numbers them
                    // uRel_1, uRel_2 and so on, in list order.
                    unitRelative.UnitRelativeId = isOpenProjectCase ? unitRelative.UnitRelativeId : "uRel_" + unitRelativeCount.ToString();
                    UpdateUnitRelativeData(unitRelative, position, isSubwoofer, isMeldavel, subwooferUnitsRelativeParams);

                    PredictionSystems.ArrayOffAxisAngles arrayOffAxisAngles = _predictionAcousticsAPIs.GetArrayOffAxisAngles(unitRelative.ProductId);
                    AddUnitsRelativeAcoustics(uniqueMechanicalId,
                        AcousticsModelConverter.ConvertToUnitsRelativeAcousticModel(uniqueMechanicalId, unitRelative, position, unitRelative.UnitRelativeId, isSubwoofer, isMeldavel, subwooferUnitsRelativeParams, arrayOffAxisAngles));
                    
                    unitRelativeCount++;
                    position++;
                }
                else if (unitRelative.UnitType.Equals(1)) // Mechanical UnitRelative
                {
                    unitRelative.Position = position;
                    // Mechanical ids are always renumbered from uRelM_1, even when a project is
                    // opened, and they have their own counter.
                    unitRelative.UnitRelativeId = "uRelM_" + mechanicalUnitRelativeCount.ToString();
                    AddUnitsRelativeMechanical(uniqueMechanicalId, AcousticsModelConverter.ConvertToUnitsRelativeMechanicalModel(uniqueMechanicalId, unitRelative, position, "uRelM_" + mechanicalUnitRelativeCount.ToString()));
                    mechanicalUnitRelativeCount++;
                }
            }
        }

        /// <summary>
        /// Updates the unit relative data.
        /// </summary>
        /// <param name="unitRelative">The unit relative DTO.</param>
        /// <param name="position">The position.</param>
        /// <param name="isSubwoofer">True if the loudspeaker is a subwoofer; otherwise, false.</param>
        /// <param name="isMeldavel">True if the loudspeaker is an ortho basspack; otherwise, false.</param>
        /// <param name="meldavelUnitsRelativeParams">The SubwooferUnitsRelativeParams</param>
        private static void UpdateUnitRelativeData(UnitRelativeResponseDTO unitRelative, int position, bool isSubwoofer, bool isMeldavel, SubwooferUnitsRelativeParams meldavelUnitsRelativeParams)
        {
            // Subwoofers get a positional ABC descriptor built from the counters in the params;
            // every other unit gets the fixed "1U1".
            unitRelative.Abc = isSubwoofer ? GetABCDescriptor(meldavelUnitsRelativeParams, isMeldavel) : "1U1";
            // An Orientation of 0 means a horizontal angle of 0, and any other value turns the
            // unit round to 180.
            unitRelative.HAngle = unitRelative.Orientation.Equals(0) ? 0 : 180;
            unitRelative.Position = position;
        }

        /// <summary>
        /// Retrieves the ABC descriptor based on the provided MELDAVEL units relative parameters.
        /// </summary>
        /// <param name="meldavelUnitsRelativeParams">The SubwooferUnitsRelativeParams.</param>
        /// <param name="isMeldavel"></param>
        /// <returns>The ABC descriptor.</returns>
        private static string GetABCDescriptor(SubwooferUnitsRelativeParams meldavelUnitsRelativeParams, bool isMeldavel)
        {
            string abcValue;
            string orientation;

            // Forward Orientation - Point to Center of Array
            // Backward Orientation - Point to Center of Array, represented as 'C'. 
            orientation = meldavelUnitsRelativeParams.PositionOrientation == SubWooferOrientation.Row ? "R" : "C";

            // There are 3 factors that will determine the X Coordinate. e.g. 1 of 3, 1 of 13 etc.
            // These three factors has to be represented in this fashion: 
            // <First Factor><Orientation as Alphabet><Second Factor>

            // Here _0_0 will represents Y, Z - 0
            abcValue = $"{POSITION}{meldavelUnitsRelativeParams.CurrentUnitRelativeInPosition}{orientation}{meldavelUnitsRelativeParams.TotalUnitRelativesInPosition}_0_0";
            // The on-ground suffix goes after the Y and Z part, so it is always the last part of
            // the descriptor.
            if (isMeldavel)
            {
                abcValue += ONGROUND;
            }

            return abcValue;
        }

        /// <summary>
        /// Calculates the center positions of the array.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        /// <returns>The center positions of the array.</returns>
        public ArrayCenterPositions CalculateCentrePositions(SystemGroupDTO systemGroupDto)
        {
            // Each coordinate is the plain average of the arrays' top and bottom absolute
            // positions. Two arrays with top X at 2 and 6 give TopX 4.
            double cumulativePositionTopX = 0.0, cumulativePositionTopY = 0.0, cumulativePositionTopZ = 0.0,
                cumulativePositionBottomX = 0.0, cumulativePositionBottomY = 0.0, cumulativePositionBottomZ = 0.0;

            var totalArrays = systemGroupDto.LoudSpeakerDTO.Count;

            foreach (var item in systemGroupDto.LoudSpeakerDTO)
            {
                cumulativePositionTopX += item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                cumulativePositionTopY += item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
                cumulativePositionTopZ += item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;

                cumulativePositionBottomX += item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                cumulativePositionBottomY += item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                cumulativePositionBottomZ += item.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
            }

            // These are double divisions. A group with no loudspeakers gives NaN for every
            // coordinate and throws no exception.
            var arrayCenterPositions = new ArrayCenterPositions()
            {
                TopX = cumulativePositionTopX / totalArrays,
                TopY = cumulativePositionTopY / totalArrays,
                TopZ = cumulativePositionTopZ / totalArrays,
                BottomX = cumulativePositionBottomX / totalArrays,
                BottomY = cumulativePositionBottomY / totalArrays,
                BottomZ = cumulativePositionBottomZ / totalArrays
            };

            return arrayCenterPositions;
        }

        /// <summary>
        /// Deletes a system group.
        /// </summary>
        /// <param name="systemGroupIds">The system group ID.</param>
        /// <returns>The unique mechanical ID of the deleted system group.</returns>
        public List<string> DeleteSystem(List<string> systemGroupIds)
        {
            // This set grows across all the requested groups. Each DeleteMechanicalData call gets
            // every mechanical id collected so far, and the return value is the union of them all.
            var deletedUniqueMechanicalIds = new HashSet<string>();
            var associatedUniqueMechanicalIds = new List<string>();
            foreach (var systemGroupId in systemGroupIds)
            {
                var generatedLoudSpeakerIds = new List<string>();
                var systemGroup = GetSystemGroup(systemGroupId);

                foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                {
                    deletedUniqueMechanicalIds.Add(loudSpeaker.UniqueMechanicalId);
                    generatedLoudSpeakerIds.Add(loudSpeaker.GeneratedLoudSpeakerId);
                }

                // The group is removed from the dictionary and from the linked id list before its
                // array data is deleted.
                GetSystemGroups().TryRemove(systemGroupId, out var _);
                _acousticsAndMechanicsData.SystemGroupIdLinkedList.Remove(systemGroupId);

                foreach (var loudSpeakerId in generatedLoudSpeakerIds)
                {
                    DeleteArrayData(loudSpeakerId);
                }

                // We are calling this to check if no other systemgroups are associated to same mechanical data
                associatedUniqueMechanicalIds = deletedUniqueMechanicalIds.ToList();
                DeleteMechanicalData(associatedUniqueMechanicalIds);
                DeletePreSoloMuteState(systemGroupId, generatedLoudSpeakerIds);
            }

            return associatedUniqueMechanicalIds;
        }

        /// <summary>
        /// Renames a system group.
        /// </summary>
        /// <param name="systemGroupId">The system group ID.</param>
        /// <param name="name">The new name.</param>
        public void RenameSystem(string systemGroupId, string name)
        {
            var systemGroup = GetSystemGroup(systemGroupId);
            systemGroup.SystemGroupName = name;
        }

        /// <summary>
        /// Renames system groups and arrays.
        /// </summary>
        /// <param name="renameRequestModels">The rename request model.</param>
        public bool RenameSystemGroupsAndArrays(IEnumerable<RenameRequestModel> renameRequestModels)
        {
            if (renameRequestModels != null && renameRequestModels.Any())
            {
                var systemGroup = new Dictionary<string, string>();
                var systemGroupIds = new List<string>();
                var loudSpeakers = new Dictionary<string, string>();
                var loudSpeakerIds = new List<string>();
                foreach (var renameRequestModel in renameRequestModels)
                {
                    // The "sg_" prefix alone decides whether an id names a group; every other id
                    // is treated as a loudspeaker id. If an id appears twice, the last name given
                    // wins.
                    if (renameRequestModel.Id.StartsWith("sg_"))
                    {
                        systemGroup[renameRequestModel.Id] = renameRequestModel.Name;
                        systemGroupIds.Add(renameRequestModel.Id);
                    }
                    else
                    {
                        loudSpeakers[renameRequestModel.Id] = renameRequestModel.Name;
                        loudSpeakerIds.Add(renameRequestModel.Id);
                    }
                }

                if (systemGroupIds.Any())
                {
                    foreach (var systemGroupId in systemGroupIds)
                    {
                        var systemGroupDto = GetSystemGroup(systemGroupId);
                        systemGroupDto.SystemGroupName = systemGroup[systemGroupId];
                    }
                }

                if (loudSpeakerIds.Any())
                {
                    // Loudspeaker ids are searched across all groups, because a request does not
                    // say which group an array belongs to.
                    var systemGroupDtos = GetSystemGroups().Values;
                    foreach (var systemGroupDTO in systemGroupDtos)
                    {
                        foreach (var loudSpeakerDto in systemGroupDTO.LoudSpeakerDTO)
                        {
                            if (loudSpeakerIds.Contains(loudSpeakerDto.GeneratedLoudSpeakerId))
                            {
                                loudSpeakerDto.SystemGroupLoudSpeakerName = loudSpeakers[loudSpeakerDto.GeneratedLoudSpeakerId];
                            }
                        }
                    }
                }

                // This returns true for any non-empty request, even when no id matched anything.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Retrieves clones of system groups based on their IDs.
        /// </summary>
        /// <param name="systemGroupIds">The IDs of the system groups.</param>
        /// <returns>The list of cloned system groups.</returns>
        public List<SystemGroupDTO> GetSystemGroupsClone(List<string> systemGroupIds)
        {
            var systemGroups = new List<SystemGroupDTO>();

            // A single id or an empty list needs no ordering.
            if (systemGroupIds.Count > 1)
            {
                // Here we are pading the leading zeroes to the numerical component occurred in the string by length of 20. 
                // This helps to normalize and compare all the available system Groups effectively.
                systemGroupIds = systemGroupIds.OrderBy(x => HelperMethods.PadNumbers(x)).ToList();
            }

            foreach (var id in systemGroupIds)
            {
                var systemGroup = GetSystemGroupClone(id);
                // ConvertToSystemGroupDTO returns the same instance it is given. The array sort
                // below therefore also applies to the entry already added, and MechanicalData on
                // that instance is replaced.
                systemGroups.Add(ConvertToSystemGroupDTO(systemGroup));

                // Sorting of SystemGroups is done in above step, Now sorting Arrays of that System group.
                systemGroup.LoudSpeakerDTO = systemGroup.LoudSpeakerDTO.OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId)).ToList();
            }

            // An empty id list means every group is returned, ordered by padded group id.
            if (systemGroupIds.Count == 0)
            {
                // If system group id is not there, then all system group should be retrieved.
                var systemGroupDtos = GetAllSystemGroupsClone().OrderBy(x => HelperMethods.PadNumbers(x.SystemGroupId));
                foreach (var systemGroup in systemGroupDtos)
                {
                    systemGroups.Add(ConvertToSystemGroupDTO(systemGroup));

                    // Sorting of SystemGroups is done in above step, Now sorting Arrays of that System group.
                    systemGroup.LoudSpeakerDTO = systemGroup.LoudSpeakerDTO.OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId)).ToList();
                }
            }

            return systemGroups;
        }

        /// <summary>
        /// Retrieves system groups based on their IDs.
        /// </summary>
        /// <param name="systemGroupIds">The IDs of the system groups.</param>
        /// <returns>The list of system groups.</returns>
        public List<SystemGroupDTO> GetSystemGroups(List<string> systemGroupIds)
        {
            var systemGroups = new List<SystemGroupDTO>();

            if (systemGroupIds.Count > 1)
            {
                // Here we are pading the leading zeroes to the numerical component occurred in the string by length of 20. 
                // This helps to normalize and compare all the available system Groups effectively.
                systemGroupIds = systemGroupIds.OrderBy(x => HelperMethods.PadNumbers(x)).ToList();
            }

            foreach (var id in systemGroupIds)
            {
                var systemGroup = GetSystemGroup(id);
                // Here the stored group is used, not a clone, so the conversion and the array sort
                // below change the stored data itself.
                systemGroups.Add(ConvertToSystemGroupDTO(systemGroup));

                // Sorting of SystemGroups is done in above step, Now sorting Arrays of that System group.
                systemGroup.LoudSpeakerDTO = systemGroup.LoudSpeakerDTO.OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId)).ToList();
            }

            // An empty id list means all groups are returned. They come from clones, so the stored
            // groups are not changed on this path.
            if (systemGroupIds.Count == 0)
            {
                // If system group id is not there, then all system group should be retrieved.
                var systemGroupDtos = GetAllSystemGroupsClone().OrderBy(x => HelperMethods.PadNumbers(x.SystemGroupId));
                foreach (var systemGroup in systemGroupDtos)
                {
                    systemGroups.Add(ConvertToSystemGroupDTO(systemGroup));

                    // Sorting of SystemGroups is done in above step, Now sorting Arrays of that System group.
                    systemGroup.LoudSpeakerDTO = systemGroup.LoudSpeakerDTO.OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId)).ToList();
                }
            }

            return systemGroups;
        }

        /// <summary>
        /// Converts a SystemGroupDTO to a modified SystemGroupDTO with additional mechanical data.
        /// </summary>
        /// <param name="systemGroup">The original SystemGroupDTO to be converted.</param>
        /// <returns>A modified SystemGroupDTO with additional mechanical data.</returns>
        private SystemGroupDTO ConvertToSystemGroupDTO(SystemGroupDTO systemGroup)
        {
            // Several arrays can share one mechanical id. The set makes sure each mechanical id is
            // converted only once.
            var uniqueMechanicalIds = new HashSet<string>();
            foreach (var loudspeaker in systemGroup.LoudSpeakerDTO)
            {
                uniqueMechanicalIds.Add(loudspeaker.UniqueMechanicalId);
            }

            var mechanicalData = new Dictionary<string, MechanicalData>();
            var mechanicalError = new Dictionary<string, (ArrayFrameOptionsDTO, OtherDetails)>();

            foreach (var uniqueMechanicalId in uniqueMechanicalIds)
            {
                var unitsRelativeAcoustics = GetUnitsRelativeAcoustics(uniqueMechanicalId).OrderBy(x => x.Position).ToList();
                var unitsRelativeMechanics = GetUnitsRelativeMechanical(uniqueMechanicalId);
                if (unitsRelativeMechanics != null)
                {
                    unitsRelativeMechanics = unitsRelativeMechanics.OrderBy(x => x.Position).ToList();
                }

                var arrayStatistics = GetArrayStatistics(uniqueMechanicalId);

                var mechanicalUnitOutputs = GetFrameUnitsMEOutput(uniqueMechanicalId);
                var arrayFrameOptions = GetArrayFrameOptions(uniqueMechanicalId);
                // The stored suspension mode is cast directly to ModeType, so both enums must keep
                // the same numeric values.
                var md = AcousticsModelConverter.ConvertToMechanicalDataDTO(unitsRelativeAcoustics, unitsRelativeMechanics, arrayStatistics, mechanicalUnitOutputs, GetFrontPoint(uniqueMechanicalId), GetRearPoint(uniqueMechanicalId), (ModeType)arrayFrameOptions.SuspensionMode);

                if (!mechanicalData.ContainsKey(uniqueMechanicalId))
                {
                    mechanicalData.Add(uniqueMechanicalId, md);
                    mechanicalError.Add(uniqueMechanicalId, (arrayFrameOptions, arrayStatistics));
                }
            }

            systemGroup.MechanicalData = mechanicalData;

            foreach (var uniqueMechanicalId in uniqueMechanicalIds)
            {
                if (mechanicalError.TryGetValue(uniqueMechanicalId, out var mechanicalTuple) && mechanicalData.TryGetValue(uniqueMechanicalId, out var mechanicalDataDto))
                {
                    var isSuspendedArray = mechanicalTuple.Item1.SuspensionPoints == PredictionSystems.ArrayFrameSuspensionType.SinglePoint;
                    var isRc500Compatible = mechanicalTuple.Item1.IsRC500Compatible;

                    // The weight check runs only for suspended, RC500-compatible arrays that have
                    // statistics. The limit is strict, so a total weight of exactly 500 fails.
                    if (isSuspendedArray && isRc500Compatible && mechanicalTuple.Item2 != null && mechanicalDataDto.OtherDetails != null)
                    {
                        mechanicalDataDto.OtherDetails.WithinWeightLimit = mechanicalTuple.Item2.TotalWeight < 500;
                        mechanicalDataDto.OtherDetails.IsRC500Compatible = isRc500Compatible;
                    }
                    else if (mechanicalDataDto.OtherDetails != null)
                    {
                        mechanicalDataDto.OtherDetails.IsRC500Compatible = isRc500Compatible;
                    }
                }
            }

            return systemGroup;
        }

        /// <summary>
        /// Gets the front point of the array based on the unique mechanical ID.
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical ID.</param>
        /// <returns>The front point of the array, or null if not found.</returns>
        private int? GetFrontPoint(string uniqueMechanicalId)
        {
            var frontPoint = (int?)null;
            var mechanicalUnits = GetMechanicalUnitInputToME(uniqueMechanicalId);
            // The cabinet is the first mechanical unit (type 1) with no parent product. If there
            // is none, the result is null.
            var cabinetMechanicalUnit = mechanicalUnits.FirstOrDefault(x => x.UnitType.Equals(1) && x.ParentProductId == null);
            if (cabinetMechanicalUnit != null)
            {
                frontPoint = cabinetMechanicalUnit.FrontSuspensionPoint;
            }

            return frontPoint;
        }

        /// <summary>
        /// Gets the rear point of the array based on the unique mechanical ID.
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical ID.</param>
        /// <returns>The rear point of the array, or null if not found.</returns>
        private int? GetRearPoint(string uniqueMechanicalId)
        {
            var rearPoint = (int?)null;
            var mechanicalUnits = GetMechanicalUnitInputToME(uniqueMechanicalId);
            // Uses the same cabinet selection as GetFrontPoint, so the front and rear points
            // always come from the same unit.
            var cabinetMechanicalUnit = mechanicalUnits.FirstOrDefault(x => x.UnitType.Equals(1) && x.ParentProductId == null);
            if (cabinetMechanicalUnit != null)
            {
                rearPoint = cabinetMechanicalUnit.RearSuspensionPoint;
            }

            return rearPoint;
        }

        /// <summary>
        /// Adds a system group with arrays.
        /// </summary>
        /// <param name="arrays">The list of loudspeaker DTOs.</param>
        /// <param name="systemGroupId">The system group ID.</param>
        /// <param name="noOfCabinets">The number of cabinets.</param>
        /// <param name="configuration">The configuration.</param>
        public void AddSystemGroupArrays(
            List<LoudSpeakerDTO> arrays,
            string systemGroupId,
            int noOfCabinets,
            string configuration)
        {
            foreach (var array in arrays)
            {
                // The patches flag depends only on the configuration, so every array in the call
                // gets the same value.
                array.IsPatchesNeeded = GetIsSplPatchesNeeded(configuration);
            }
        }

        /// <summary>
        /// Shows or hides multiple system groups.
        /// </summary>
        /// <param name="systemGroupIds">The IDs of the system groups.</param>
        /// <param name="state">The state to set (Show or Hide).</param>
        public void ShowHideSystemGroups(List<string> systemGroupIds, ButtonState state)
        {
            // Each id is written on its own thread. A duplicate id only writes the same state
            // again.
            _ = Parallel.ForEach(systemGroupIds, systemGroupId =>
              {
                  var systemGroupDto = GetSystemGroup(systemGroupId);
                  systemGroupDto.IsHidden = state;
              });
        }

        public void MuteUnmuteSystemGroups(List<string> systemGroupIds, ButtonState state)
        {
            _ = Parallel.ForEach(systemGroupIds, systemGroupId =>
            {
                MuteUnmuteSystemGroup(systemGroupId, state);
            });
        }

        /// <summary>
        /// Mutes or unmutes a system group.
        /// </summary>
        /// <param name="systemGroupId">The ID of the system group.</param>
        /// <param name="state">The state to set (Mute or Unmute).</param>
        private void MuteUnmuteSystemGroup(string systemGroupId, ButtonState state)
        {
            var systemGroupDto = GetSystemGroup(systemGroupId);
            systemGroupDto.IsMute = state;
        }

        /// <summary>
        /// Shows or hides multiple system group arrays.
        /// </summary>
        /// <param name="systemGroupArrayIds">The IDs of the system group arrays.</param>
        /// <param name="state">The state to set (true to show, false to hide).</param>
        private void ShowHideSystemGroupArrays(List<string> systemGroupArrayIds, bool state)
        {
            // Runs in parallel, in the same way as the group-level show and hide.
            _ = Parallel.ForEach(systemGroupArrayIds, systemGroupArrayId =>
            {
                var speakerDto = GetLoudspeaker(systemGroupArrayId);
                speakerDto.LoudSpeakerProperties.IsHidden = state;
            });
        }

        /// <summary>
        /// Mutes or unmutes multiple system group arrays.
        /// </summary>
        /// <param name="systemGroupArrayIds">The IDs of the system group arrays.</param>
        /// <param name="state">The state to set (true to mute, false to unmute).</param>
        private void MuteUnmuteSystemGroupArrays(List<string> systemGroupArrayIds, bool state)
        {
            // This runs in sequence. Each array's own mute flag is set before its cabinets are
            // updated.
            var buttonState = state ? ButtonState.On : ButtonState.Off;
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                MuteUnmuteSystemGroupArray(systemGroupArrayId, buttonState);
                UpdateCabinetsMuteState(systemGroupArrayId, state);
            }
        }

        /// <summary>
        /// Mutes or unmutes a system group array.
        /// </summary>
        /// <param name="systemGroupArrayId">The ID of the system group array.</param>
        /// <param name="state">The state to set (mute or unmute).</param>
        private void MuteUnmuteSystemGroupArray(string systemGroupArrayId, ButtonState state)
        {
            var speakerDto = GetLoudspeaker(systemGroupArrayId);
            speakerDto.LoudSpeakerProperties.IsMute = state;
        }
    }
}
