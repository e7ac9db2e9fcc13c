using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SGF;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public partial class SystemGroupsService : IArraySystemsService
    {
        /// <summary>
        /// This method removes the Custom circuit wiring from all cabinets in the curtain
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="unitId"></param>
        /// <param name="isCardiodSelected"></param>
        private void RemoveCGOnSpeakerTypeChange(string uniqueMechanicalId, string unitId, bool isCardiodSelected)
        {
            //GetCurtain ids of same curtain
            var allCabinetsInCurtain = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);
            // First throws when unitId is not among the cabinets of this curtain.
            var circuitGroupId = allCabinetsInCurtain.First(x => x.AcousticUnitId.Equals(unitId)).CircuitId;
            // This list holds every cabinet on the same circuit as unitId, including unitId
            // itself.
            var cabinetId = allCabinetsInCurtain.Where(x => x.CircuitId.Equals(circuitGroupId)).Select(x => x.AcousticUnitId).ToList();

            if (isCardiodSelected)
            {
                var cabinetCardioid = allCabinetsInCurtain.FirstOrDefault(x => x.AcousticUnitId.Equals(unitId));
                // The cabinet directly below the cardioid one is the one at the next position.
                // cabinetCardioid cannot be null here, because First above already found this
                // unit.
                var cabinetBelowCardioid = allCabinetsInCurtain.FirstOrDefault(x => x.Position.Equals(cabinetCardioid.Position + 1));
                if (cabinetBelowCardioid != null)
                {
                    var productIds = allCabinetsInCurtain.Where(x => x.CircuitId.Equals(cabinetBelowCardioid.CircuitId)).Select(x => x.ProductId).ToList();
                    //Find if products are different
                    if (productIds.Distinct().Skip(1).Any())
                    {
                        cabinetId.AddRange(allCabinetsInCurtain.Where(x => x.CircuitId.Equals(cabinetBelowCardioid.CircuitId)).Select(x => x.AcousticUnitId).ToList());
                    }
                }
            }

            // The ids are ordered by their PadNumbers key before removal.
            var cabinetsToBeDeleted = cabinetId.OrderBy(x => Utilities.HelperMethods.PadNumbers(x)).ToList();
            _cabinetSectionCommonService.Remove(uniqueMechanicalId, cabinetsToBeDeleted);
        }

        /// <summary>
        /// Has custom curtain wiring
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <returns></returns>
        public bool HasCustomCircuitGrouping(string uniqueMechanicalId)
        {
            var hasCustomCircuitGrouping = false;
            var circuitGroups = _loudspeakersDataAccess.GetPresetAndCircuitGroup(uniqueMechanicalId);
            foreach (var circuitGroup in circuitGroups)
            {
                // The loop stops at the first Custom entry. An empty list returns false.
                if (Utilities.EnumHelper.GetValueFromDescription<CommonSgfEnums.CGMode>(circuitGroup.CircuitGroup) == CommonSgfEnums.CGMode.Custom)
                {
                    hasCustomCircuitGrouping = true;
                    break;
                }
            }

            return hasCustomCircuitGrouping;
        }

        /// <summary>
        /// This method resets the custom circuit grouping for all curtains in a system group and clears Cardioid GradualLightDistribution
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="systemGroupArrayId"></param>
        public void UpdateCircuitInformationOnGroupingChange(string uniqueMechanicalId, string systemGroupArrayId, List<string> productIds)
        {
            // The productIds parameter is passed through unchanged.
            UpdateCircuitInformationOnCGChange(uniqueMechanicalId, systemGroupArrayId, productIds);
        }

        /// <summary>
        /// Gets System Group Info for SGF 
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="isMeldavel"></param>
        /// <returns></returns>
        public SgfGroupModel GetSystemGroupDetailsForSGF(string systemGroupId, out bool isMeldavel)
        {
            return _loudspeakersDataAccess.GetSystemGroupDetailsForSGF(systemGroupId, out isMeldavel);
        }

        /// <summary>
        /// Whether configuration supports DSP outputs
        /// </summary>
        /// <param name="arrayId"></param>
        /// <returns></returns>
        public bool IsDspSupported(string arrayId)
        {
            var configuration = _loudspeakersDataAccess.GetConfigurationEnum(arrayId);
            return _loudSpeakerRule.IsDspSupported(configuration);
        }

        /// <summary>
        /// Checks if  the given ID is a Meldavel
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        public bool IsMeldavel(string assetId)
        {
            var loudSpeaker = _loudspeakersDataAccess.GetLoudspeaker(assetId);
            // assetId can be either a loudspeaker id or a system group id. When no loudspeaker
            // matches, the id is tried as a group id.
            var systemGroupDTO = loudSpeaker == null
                                                ? _loudspeakersDataAccess.GetSystemGroup(assetId)
                                                : _loudspeakersDataAccess.GetSystemGroup(loudSpeaker.SystemGroupId);
            // Returns false when neither lookup finds a system group.
            return systemGroupDTO != null && (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroupDTO.Configuration));
        }

        /// <summary>
        /// Checks if the given ID is a Pointsource
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        public bool IsPointSource(string assetId)
        {
            var loudSpeaker = _loudspeakersDataAccess.GetLoudspeaker(assetId);
            var systemGroupDTO = loudSpeaker == null
                                                  ? _loudspeakersDataAccess.GetSystemGroup(assetId)
                                                  : _loudspeakersDataAccess.GetSystemGroup(loudSpeaker.SystemGroupId);

            // Uses the same loudspeaker-or-group lookup as IsMeldavel, and returns false when no group
            // is found.
            return systemGroupDTO != null && (_predictionAcousticsAPIs.IsPointSourceSystem(systemGroupDTO.Configuration));
        }

        public bool IsGroundStackArray(string assetId)
        {
            var loudSpeaker = _loudspeakersDataAccess.GetLoudspeaker(assetId);
            var systemGroupDTO = loudSpeaker == null
                                                  ? _loudspeakersDataAccess.GetSystemGroup(assetId)
                                                  : _loudspeakersDataAccess.GetSystemGroup(loudSpeaker.SystemGroupId);

            // Uses the same loudspeaker-or-group lookup as IsMeldavel, and returns false when no group
            // is found.
            return systemGroupDTO != null && (_predictionAcousticsAPIs.IsGroundStackArray(systemGroupDTO.Configuration));
        }

        /// <summary>
        /// Gets system group Id related to the loudspeaker from the DB using position id
        /// </summary>
        /// <param name="positionId"></param>
        /// <returns></returns>
        public string GetMeldavelGroupIdUsingPositionId(string positionId)
        {
            return _loudspeakersDataAccess.GetMeldavelGroupIdUsingPositionId(positionId);
        }

        /// <summary>
        /// Calls Data Access Layer to verify if the system group array ids passed as input arguments are arrays of different systemgroups
        /// </summary>
        /// <param name="args">system group array ids</param>
        /// <returns></returns>
        public bool AreArraysOfDifferentGroup(List<string> args)
        {
            return _loudspeakersDataAccess.AreArraysOfDifferentGroup(args);
        }

        /// <summary>
        /// Calls Data Access Layer to verify if the system group array ids passed as input arguments are arrays of the same systemgroups
        /// </summary>
        /// <param name="args">system group array ids</param>
        /// <returns></returns>
        public bool AreArraysOfSameGroup(List<string> args)
        {
            return _loudspeakersDataAccess.AreArraysOfSameGroup(args);
        }

        /// <summary>
        /// Deletes view points for given system group array ids , if they were stored with Meldavel orientation
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        public void DeleteViewPoints(List<string> systemGroupArrayIds)
        {
            foreach (var systemArrayId in systemGroupArrayIds)
            {
                // Removal is per array id, so ids that are not present do not stop the loop.
                Common.MELDAVEL.ViewPoints.TryRemove(systemArrayId);
            }
        }

        /// <summary>
        /// This method returns external bar count if available else returns internal bar count
        /// </summary>
        /// <param name="acousticUnitId"></param>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        public int GetExtBarCountIfAvailable(string acousticUnitId, string systemGroupArrayId)
        {
            // The array id is resolved to its unique mechanical id first, because the bar count
            // lookup is keyed by that id.
            var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            return _loudspeakersDataAccess.GetExtBarCountIfAvailable(acousticUnitId, uniqueMechanicalId);
        }

        /// <summary>
        /// Clears view points in Common
        /// </summary>
        public void ClearViewPointsForMeldavel()
        {
            Common.MELDAVEL.ViewPoints.Clear();
        }

        /// <summary>
        /// GetUniqueMechanicalIdsOfSystemGroup
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public List<string> GetUniqueMechanicalIdsOfSystemGroup(string systemGroupId)
        {
            return _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
        }

        /// <summary>
        /// Get list of loudspeaker DTOs from the list of ids (which are collected from add arrays in project panel) given as input
        /// </summary>
        /// <param name="systemGroupArrayIds">List of system group array Ids</param>
        public List<LoudSpeakerDTO> GetLoudSpeakerDTOs(List<string> systemGroupArrayIds)
        {
            List<LoudSpeakerDTO> result = new List<LoudSpeakerDTO>();
            foreach (var id in systemGroupArrayIds)
            {
                // The result keeps the input order and count. An id with no loudspeaker adds
                // whatever GetLoudspeaker returns for it, and IsMeldavel treats that result as possibly
                // null.
                result.Add(_loudspeakersDataAccess.GetLoudspeaker(id));
            }
            return result;
        }

        /// <summary>
        /// Get Meldavel orientation using linked array id.
        /// </summary>
        /// <param name="linkedArrayId"></param>
        /// <returns></returns>
        public CommonSgfEnums.SubWooferOrientation GetMeldavelOrientation(string linkedArrayId)
        {
            return _loudspeakersDataAccess.GetMeldavelOrientation(linkedArrayId);
        }

        /// <summary>
        /// Gets Meldavel orientation using system group id.
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public CommonSgfEnums.SubWooferOrientation GetMeldavelOrientationUsingGroupId(string systemGroupId)
        {
            return _loudspeakersDataAccess.GetMeldavelOrientationUsingGroupId(systemGroupId);
        }

        /// <summary>
        /// Return name of system groups and arrays based on ids
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetNameForSystemGroupsAndArrays(IEnumerable<string> ids)
        {
            return _loudspeakersDataAccess.GetNameForSystemGroupsAndArrays(ids);
        }

        /// <summary>
        /// For renaming SystemGroups and/or SystemGroupArrays
        /// </summary>
        /// <param name="renameRequestModels"></param>
        public bool RenameSystemGroupsAndArraysTransaction(IEnumerable<RenameRequestModel> renameRequestModels)
        {
            try
            {
                // A false result from the data layer and a thrown exception both end in a false
                // return.
                if (_loudspeakersDataAccess.RenameSystemGroupsAndArrays(renameRequestModels))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers only see the false result.
                Utilities.PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return false;
        }

        /// <summary>
        /// Gets Arrays in SystemGroups in the order that they are present in Project Panel
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        /// <returns></returns>
        Dictionary<string, List<string>> IArraySystemsService.GetArraysInGroups(List<string> systemGroupArrayIds)
        {
            Dictionary<string, List<string>> groupsWithArrayIds = new Dictionary<string, List<string>>();
            foreach (var id in systemGroupArrayIds)
            {
                // Arrays are grouped by their system group id. Within each group, ids keep the
                // order they had in the input list.
                var systemGroupId = GetSGIdUsingSystemGroupArrayId(id);
                // The first array seen for a group creates that group's list, and later arrays are
                // appended to it.
                if (groupsWithArrayIds.ContainsKey(systemGroupId))
                {
                    groupsWithArrayIds[systemGroupId].Add(id);
                }
                else
                {
                    groupsWithArrayIds.Add(systemGroupId, new List<string>() { id });
                }
            }

            return groupsWithArrayIds;
        }

        /// <summary>
        /// Retrieves the first loudspeaker id in the given group
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public string GetFirstArrayIdInSystemGroup(string systemGroupId)
        {
            return _loudSpeakerRule.GetFirstArrayIdInSystemGroup(systemGroupId);
        }

        /// <summary>
        /// Method for validation of focus position
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <returns></returns>
        public bool IsMethodAuto(string loudSpeakerId)
        {
            return _loudSpeakerRule.IsMethodAuto(loudSpeakerId);
        }

        /// <summary>
        /// Gets the array ids from default group (single arrays of same configuration)
        /// </summary>
        /// <returns></returns>
        public List<string> GetSingleArrayIdsFromVisibleGroups()
        {
            return _loudspeakersDataAccess.GetSingleArrayIdsFromVisibleGroups();
        }

        /// <summary>
        /// Gets the horn orientation of a systemgrouparray
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        public CommonSgfEnums.HornOrientation GetHornOrientation(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetHornOrientation(systemGroupArrayId);
        }

        /// <summary>
        /// Returns the loudspeaker DTO using loudspeaker Id
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        public LoudSpeakerDTO GetLoudspeaker(string loudspeakerId)
        {
            return _loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
        }

        /// <summary>
        /// Returns the speaker model definition using loudspeaker id
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        public ArrayDefinition GetArrayDefinition(string loudspeakerId)
        {
            return _loudspeakersDataAccess.GetArrayDefinition(loudspeakerId);
        }

        /// <summary>
        /// Returns the system group DTO using a loudspeaker id
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        public SystemGroupDTO GetSystemGroupForLoudSpeaker(string loudspeakerId)
        {
            return _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(loudspeakerId);
        }

        /// <summary>
        /// Get PresetsAndCircuitGroup Data Between Given Range
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        public List<PresetsAndCircuitGroup> GetPresetAndCircuitGroupDTOUsingUniqueMechId(string uniqueMechId)
        {
            return _loudspeakersDataAccess.GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechId);
        }

        /// <summary>
        /// Gets the units relative acoustics
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public List<UnitsRelativeAcoustics> GetUnitsRelativeAcoustics(string systemGroupId)
        {
            return _loudspeakersDataAccess.GetUnitsRelativeAcoustics(systemGroupId);
        }

        /// <summary>
        /// Gets units relative mechanical
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public List<UnitsRelativeMechanical> GetUnitsRelativeMechanical(string systemGroupId)
        {
            return _loudspeakersDataAccess.GetUnitsRelativeMechanical(systemGroupId);
        }

        /// <summary>
        /// Removes PresetAndCircuitGroup
        /// </summary>
        /// <param name="systemGroupId"></param>
        public void RemovePresetAndCircuitGroup(string systemGroupId)
        {
            _loudspeakersDataAccess.DeletePresetAndCircuitGroup(systemGroupId);
        }

        /// <summary>
        /// Adds presetsandcircuitgroup
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <param name="presetsAndCircuitGroup"></param>
        public void AddPresetAndCircuitGroup(string uniqueMechId, PresetsAndCircuitGroup presetsAndCircuitGroup)
        {
            _loudspeakersDataAccess.AddPresetAndCircuitGroups(uniqueMechId, presetsAndCircuitGroup);
        }

        /// <summary>
        /// Gets the Acoustics unit list
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        public List<AcousticUnitsInputToME> GetAcousticsUnitInputToME(string uniqueMechId)
        {
            return _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechId);
        }

        /// <summary>
        /// Gets mechanical unit config
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        public List<MechanicalUnitsInputToME> GetMechanicalUnitInputToME(string uniqueMechId)
        {
            return _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechId);
        }

        /// <summary>
        /// Gets unit config based on uniqueMechId and unitId
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public MechanicalUnitsInputToME GetMechanicalUnitInputToME(string uniqueMechId, string unitId)
        {
            return _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechId, unitId);
        }

        /// <summary>
        /// Gets mechanical unit config
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        public List<MechanicalUnitConfig> GetMechanicalUnitConfig(string uniqueMechId)
        {
            return _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechId);
        }

        /// <summary>
        /// Returns the unit config for the unit Id
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <param name="unitId"></param>
        public MechanicalUnitConfig GetMechanicalUnitConfig(string uniqueMechId, string unitId)
        {
            return _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechId, unitId);
        }

        /// <summary>
        /// Mirrors the given system group
        /// </summary>
        /// <param name="srcSystemGroupId"></param>
        /// <param name="axis"></param>
        /// <param name="groupName"></param>
        public SystemGroupDTO MirrorSystemGroupTransaction(string srcSystemGroupId, string axis, out string groupName)
        {

            // The mirror works on a clone of the source group, so every change below lands on the
            // new copy and the source group is only read again later.
            var systemGroup = GetSystemGroupClone(srcSystemGroupId);
            // Set before the try block so the out value is assigned even when mirroring later
            // throws.
            groupName = systemGroup.SystemGroupName;
            try
            {
                // Any axis other than "xy", "yz" or "xz" makes no geometric change, but the group
                // is still duplicated below as an unmirrored copy.
                switch (axis)
                {
                    case "xy":
                        {
                            // Each iteration writes only to its own loudspeaker DTO, so running
                            // them in parallel does not race on shared state.
                            Parallel.ForEach(systemGroup.LoudSpeakerDTO, loudSpeakerDTO =>
                            {
                                // Mirroring across the XY plane negates only the Z coordinates.
                                // Aiming angles and the group orientation are left unchanged.
                                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = -loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
                                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = -loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
                            });
                        }
                        break;
                    case "yz":
                        {
                            // Mirroring across the YZ plane flips X, so the group orientation and
                            // each horizontal aim angle change sign.
                            systemGroup.OrientationAngle = -systemGroup.OrientationAngle;

                            Parallel.ForEach(systemGroup.LoudSpeakerDTO, loudSpeakerDTO =>
                            {
                                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = -loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = -loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
                                loudSpeakerDTO.LoudSpeakerAiming.LoudSpeakerHAngle = -loudSpeakerDTO.LoudSpeakerAiming.LoudSpeakerHAngle;
                            });
                        }
                        break;

                    // Mirroring across the XZ plane flips Y. The group orientation is negated here
                    // as well.
                    case "xz":
                        {
                            systemGroup.OrientationAngle = -systemGroup.OrientationAngle;

                            Parallel.ForEach(systemGroup.LoudSpeakerDTO, loudSpeakerDTO =>
                            {
                                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = -loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
                                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = -loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
                                // The horizontal angle is reflected as 180 minus the angle, then
                                // passed through ComputeAngle. For example, 30 becomes 150 before
                                // that call.
                                loudSpeakerDTO.LoudSpeakerAiming.LoudSpeakerHAngle = ArrayInfoCalc.ComputeAngle(180 - loudSpeakerDTO.LoudSpeakerAiming.LoudSpeakerHAngle);
                            });
                        }
                        break;
                }

                systemGroup.IsDuplicate = true;

                // This snapshot is taken before the unique mechanical ids are replaced in the loop
                // below, so the old entries can still be matched by their old ids.
                var intialMechEntries = systemGroup.MechanicalData.ToList();

                AssignNextAvailableGroupId(systemGroup, string.Empty);
                AddColor(systemGroup);

                systemGroup.IsMute = ButtonState.Off;
                systemGroup.IsSolo = false;

                systemGroup.Guid = Guid.NewGuid().ToString();

                // Computed once from the group configuration and passed to every new mechanical
                // data id.
                var isMELDAVEL = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroup.Configuration);
                var lastArrayName = _loudspeakersDataAccess.GetLastSystemGroupArrayIndex();
                var uniqueMechDataIds = new Dictionary<string, string>();
                foreach (var loudSpeakerDto in systemGroup.LoudSpeakerDTO)
                {
                    // Pre-increment gives the first copied array the next free index. For example,
                    // a last index of 12 yields "a_13", then "a_14".
                    loudSpeakerDto.GeneratedLoudSpeakerId = "a_" + ++lastArrayName;
                    loudSpeakerDto.Guid = Guid.NewGuid().ToString();
                    // The copied arrays take the group's reset state: mute NotSet and solo false.
                    loudSpeakerDto.LoudSpeakerProperties.IsMute = systemGroup.IsMute;
                    loudSpeakerDto.LoudSpeakerProperties.IsSolo = systemGroup.IsSolo;
                    // Cabinet-level mute and solo are cleared so the copy starts with no cabinet
                    // muted or soloed.
                    foreach (var acousticUnitMuteSoloStateModel in loudSpeakerDto.CabinetsMuteSoloStates)
                    {
                        acousticUnitMuteSoloStateModel.IsMute = false;
                        acousticUnitMuteSoloStateModel.IsSolo = false;
                    }
                    // The new id is built from the new group id, so AssignNextAvailableGroupId
                    // must run before this loop.
                    var newMechDataId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(systemGroup.SystemGroupId, loudSpeakerDto.LoudSpeakerAiming.LoudSpeakerRollAngle, loudSpeakerDto.GeneratedLoudSpeakerId, isMELDAVEL);
                    // This maps each old unique mechanical id to the new id of the first
                    // loudspeaker that carried it. Later loudspeakers with the same old id still
                    // get their own new id, but the map is not updated for them.
                    if (!uniqueMechDataIds.ContainsKey(loudSpeakerDto.UniqueMechanicalId))
                    {
                        uniqueMechDataIds.Add(loudSpeakerDto.UniqueMechanicalId, newMechDataId);
                    }

                    loudSpeakerDto.UniqueMechanicalId = newMechDataId;
                    loudSpeakerDto.SystemGroupId = systemGroup.SystemGroupId;
                    UpdateMasterBypassInLocal(loudSpeakerDto.GeneratedLoudSpeakerId, loudSpeakerDto.IsMasterBypassEnabled);
                }

                // Uses the snapshot and the old-to-new id map to rebuild the mechanical data for
                // the copy.
                HandleMechanicalDataRefresh(systemGroup, intialMechEntries, uniqueMechDataIds);

                var arrayIds = systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId);
                // Listeners are notified of the new array ids before the arrays are written to the
                // data store.
                _loadArraysNotifier.Add(arrayIds.ToList());
                _loudspeakersDataAccess.AddSystemGroupArrays(systemGroup.LoudSpeakerDTO, systemGroup.SystemGroupId, systemGroup.NoOfCabinets, systemGroup.Configuration);
                _loudspeakersDataAccess.AddSystem(systemGroup, systemGroup.Configuration, false);
                // The source group is read from the data store, not from the clone, so its stored
                // position properties can be copied onto the new group.
                var srcSystemGroupDto = _loudspeakersDataAccess.GetSystemGroup(srcSystemGroupId);

                _loudSpeakerPositionPropertyService.CopyDataToDuplicatedArray(srcSystemGroupDto, systemGroup.SystemGroupId, true);

                // IsMeldavel looks the id up in the data store, so this check must follow
                // AddSystemGroupArrays and AddSystem. Only the first array is checked, because the
                // configuration is shared by the whole group.
                if (IsMeldavel(arrayIds.FirstOrDefault()))
                {
                    foreach (var loudSpeaker in systemGroup.LoudSpeakerDTO)
                    {
                        // An empty "hAngle" entry is passed as the additional aim point for each
                        // array's mechanical data refresh.
                        var additionalAimPoint = new KeyValuePair<string, string>("hAngle", "");
                        _mechanicsService.FetchAndUpdateMEData((new List<string>() { loudSpeaker.GeneratedLoudSpeakerId }), loudSpeaker.GeneratedLoudSpeakerId, loudSpeaker.UniqueMechanicalId, additionalAimPoint, false, false);
                    }
                    // End positions are updated only after every array's mechanical data has been
                    // refreshed.
                    UpdateEndPositionsForMeldavel(arrayIds.ToList(), systemGroup.LoudSpeakerDTO);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown. The caller then receives the clone in
                // whatever state it had reached.
                Utilities.PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return systemGroup;
        }

        /// <summary>
        /// Check if caster is added
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        public bool IsCasterAdded(string systemGroupId)
        {
            return _loudspeakersDataAccess.IsCasterAdded(systemGroupId);
        }

        /// <summary>
        /// To reset the Pre Solo Mute State of all the arrays in the database
        /// </summary>
        public void ClearPreSoloMuteStateOfArrays()
        {
            _loudspeakersDataAccess.ClearPreSoloMuteState();
        }


        /// <summary>
        /// Updates System group color
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public string UpdateSystemGroupColor(string systemGroupId, string color)
        {
            return _loudspeakersDataAccess.UpdateSystemGroupColor(systemGroupId, color);
        }


        /// <summary>
        /// For Hide(0) or Show(1) Impact Points
        /// </summary>
        /// <param name="showRaysRequestDTO"></param>
        public AcousticHideShowResponse HideShowImpactPointsTransaction(AcousticHideShowRequestDTO showRaysRequestDTO)
        {
            // Stays null when the data layer throws, so callers must handle a null response.
            AcousticHideShowResponse acousticHideShowResponse = null;
            try
            {
                // State selects the action: 0 hides the impact points and 1 shows them.
                acousticHideShowResponse = _loudspeakersDataAccess.HideShowImpactPoints(showRaysRequestDTO.SystemGroupIDs, showRaysRequestDTO.SystemGroupArrayIDs, showRaysRequestDTO.State);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and the method then returns null.
                Utilities.PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return acousticHideShowResponse;
        }

        /// <summary>
        /// Get list of Subwoofer ArrayIds
        /// </summary>
        /// <returns></returns>
        public List<string> GetSubwooferArrayIds(IEnumerable<string> systemGroupArrayIds)
        {
            return _loudspeakersDataAccess.GetSubwooferArrayIds(systemGroupArrayIds);
        }
    }
}
