/*
 * Acts as the in-memory store for loudspeaker system groups, their arrays, the per-array
 * definitions and the user-facing group order, all kept in one shared IAcousticsAndMechanicsData
 * object. Lookups work by system group id, by generated loudspeaker id or by unique mechanical id,
 * and most of them walk every group's LoudSpeakerDTO list linearly. AddSystem is the entry point
 * for a new or loaded group: it records the group's order, pushes its unit, statistics, frame and
 * pick-point data into the related stores, restores cabinet states and only then stores the DTO.
 * Ids beginning with "sg_" are treated as system group ids and anything else as a loudspeaker id,
 * which decides both the lookup path and the log level on a miss.
 */
#region Using Directives
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;
using Infrastructure;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems;
using PredictionSystems.Interfaces;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using PredictionAdapter;
#endregion

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
    {
        #region private constants
        private const string POSITION = "1P1_";
        private const string ONGROUND = "_Z0";
        private const string ROW = "R";
        private const string COLUMN = "C";
        #endregion

        #region Private Member variables

        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IProbesDataAccess _probesDataAccess;
        private readonly IAutoSplayDataAccess _autoSplayDataAccess;
        private readonly ISplodDataAccess _splodDataAccess;
        /// <summary>
        /// Every collection this code reads or writes lives on this shared object, so any other
        /// holder of the same instance sees these changes immediately.
        /// </summary>
        private readonly IAcousticsAndMechanicsData _acousticsAndMechanicsData;
        #endregion

        #region ArrayDefinition dictionary
        private void ClearArrayDefinitionData()
        {
            _acousticsAndMechanicsData.ArrayDefinition.Clear();
        }

        /// <summary>
        /// A miss is logged at Information level only and the out variable's default, null, is
        /// returned, so callers must null-check the result, as UpdateArrayVAngle does.
        /// </summary>
        public ArrayDefinition GetArrayDefinition(string loudspeakerId)
        {
            ArrayDefinition arrayDefinition;
            if (!_acousticsAndMechanicsData.ArrayDefinition.TryGetValue(loudspeakerId, out arrayDefinition))
            {
                PredictionLogger.Information("There might be an error: ArrayDefinition not found for loudspeakerId: " + loudspeakerId);
            }
            return arrayDefinition;
        }

        public void RemoveArrayDefinition(string loudspeakerId)
        {
            // Removing an id that is not present does nothing; the removed value is discarded.
            _acousticsAndMechanicsData.ArrayDefinition.Remove(loudspeakerId, out _);
        }

        public void AddArrayDefinition(ArrayDefinition arrayDefinition)
        {
            // The indexer inserts or replaces, so adding a definition whose Id already exists
            // overwrites the earlier one instead of throwing.
            _acousticsAndMechanicsData.ArrayDefinition[arrayDefinition.Id] = arrayDefinition;
        }

        #endregion ArrayDefinition dictionary

        #region _masterBypassCollection

        private void ClearMasterBypassValueFromLocal()
        {
            _acousticsAndMechanicsData._masterBypassCollection.Clear();
        }

        #endregion _masterBypassCollection

        /// <summary>
        ///     Constructor dependencies Injected in constructor and assigned.
        /// </summary>
        /// <param name="predictionAcousticsAPIs"></param>
        /// <param name="probesDataAccess"></param>
        /// <param name="autoSplayDataAccess"></param>
        /// <param name="splodDataAccess"></param>
        /// <param name="acousticsAndMechanicsData"></param>
        public LoudspeakersDataAccess(IPredictionAccousticsAPIs predictionAcousticsAPIs, IProbesDataAccess probesDataAccess, IAutoSplayDataAccess autoSplayDataAccess, ISplodDataAccess splodDataAccess, IAcousticsAndMechanicsData acousticsAndMechanicsData)
        {
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _probesDataAccess = probesDataAccess;
            _splodDataAccess = splodDataAccess;
            _autoSplayDataAccess = autoSplayDataAccess;
            _acousticsAndMechanicsData = acousticsAndMechanicsData;
        }

        /// <summary>
        /// Held on this instance, unlike the collections, which live on the shared data object.
        /// </summary>
        private PreSoloMuteModel _preSoloMuteState = new PreSoloMuteModel();

        #region SystemGroupsDataAccess

        private void ClearSystemGroups()
        {
            // Clears only the group dictionary; the separate order list in SystemGroupIdLinkedList
            // is untouched and has its own ClearSystemGroupLinkedList.
            _acousticsAndMechanicsData.SystemGroups.Clear();
        }

        public void AddSystemGroupIdToLinkList(string systemGroupId)
        {
            // AddLast does not check for an existing entry, so calling this twice with one id
            // leaves that id in the order list twice.
            _acousticsAndMechanicsData.SystemGroupIdLinkedList.AddLast(systemGroupId);
        }

        /// <summary>
        /// Takes the id out of the order list and reinserts it so it ends at zero-based index
        /// newPosition. Example with A,B,C,D and moving D to 2: removal gives A,B,C, the walk
        /// starts at A, steps once to B while newPosition drops from 2 to 1, and AddAfter(B) gives
        /// A,B,D,C. A position past the end, or a negative one that never reaches 1, stops at the
        /// last node and appends.
        /// </summary>
        public bool MoveSystemGroup(string systemGroupId, int newPosition)
        {
            var result = _acousticsAndMechanicsData.SystemGroupIdLinkedList.Remove(systemGroupId);

            if (!result)
            {
                // An id not in the list is reported as false and the list is left as it was.
                return false;
            }

            if (newPosition == 0 || _acousticsAndMechanicsData.SystemGroupIdLinkedList.Count == 0)
            {
                _acousticsAndMechanicsData.SystemGroupIdLinkedList.AddFirst(systemGroupId);
            }
            else
            {
                var currentNode = _acousticsAndMechanicsData.SystemGroupIdLinkedList.First;
                while (newPosition != 1 && currentNode!.Next != null)
                {
                    currentNode = currentNode.Next;
                    newPosition--;
                }
                // An empty list is handled above with AddFirst, so First is never null here.
                _acousticsAndMechanicsData.SystemGroupIdLinkedList.AddAfter(currentNode!, systemGroupId);
            }

            return true;
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it change the stored order.
        /// </summary>
        public LinkedList<string> GetSystemGroupsIdLinkedList()
        {
            return _acousticsAndMechanicsData.SystemGroupIdLinkedList;
        }

        public void SetSystemGroupsIdLinkedList(LinkedList<string> systemGroupsIdLinkedList)
        {
            // Replaces the list reference itself; any earlier reference held by a caller no longer
            // affects the stored order.
            _acousticsAndMechanicsData.SystemGroupIdLinkedList = systemGroupsIdLinkedList;
        }

        public void ClearSystemGroupLinkedList()
        {
            _acousticsAndMechanicsData.SystemGroupIdLinkedList.Clear();
        }

        public ConcurrentDictionary<string, SystemGroupDTO> GetSystemGroups()
        {
            // Returns the live dictionary; the lookups below all enumerate it directly.
            return _acousticsAndMechanicsData.SystemGroups;
        }
        public void DeleteSystemGroup(string systemGroupId)
        {
            // Removes only the dictionary entry; the id stays in SystemGroupIdLinkedList unless
            // removed from there too.
            _acousticsAndMechanicsData.SystemGroups.Remove(systemGroupId, out _);
        }

        /// <summary>
        /// Scans the groups in dictionary enumeration order and returns the first speaker whose
        /// generated id matches, or null if none does.
        /// </summary>
        public LoudSpeakerDTO GetLoudspeaker(string loudspeakerId)
        {
            LoudSpeakerDTO loudSpeaker = null;

            foreach (var systemGroup in GetSystemGroups().Values)
            {
                loudSpeaker = systemGroup.LoudSpeakerDTO.FirstOrDefault(x => x.GeneratedLoudSpeakerId.Equals(loudspeakerId));

                if (loudSpeaker != null)
                    break;
            }
            return loudSpeaker;
        }

        /// <summary>
        /// The id must exist in some group: the match is dereferenced for Clone without a null
        /// check, so the caller receives a copy that it can change without altering the stored DTO.
        /// </summary>
        private LoudSpeakerDTO GetLoudspeakerClone(string loudspeakerId)
        {
            LoudSpeakerDTO loudSpeaker = null;

            foreach (var systemGroup in GetSystemGroups().Values)
            {
                loudSpeaker = systemGroup.LoudSpeakerDTO.FirstOrDefault(x => x.GeneratedLoudSpeakerId.Equals(loudspeakerId));

                if (loudSpeaker != null)
                    break;
            }
            return (LoudSpeakerDTO)loudSpeaker!.Clone();
        }

        /// <summary>
        /// The break leaves only the inner loop, so scanning continues over later groups, and if
        /// several groups held the same mechanical id the last one enumerated would win. The result
        /// is null when there is no match.
        /// </summary>
        public LoudSpeakerDTO GetLoudspeakerUsingUniqueMechId(string uniqueMechId)
        {
            LoudSpeakerDTO loudSpeaker = null;

            foreach (var systemGroup in _acousticsAndMechanicsData.SystemGroups.Values)
            {
                foreach (var speaker in systemGroup.LoudSpeakerDTO)
                {
                    if (speaker.UniqueMechanicalId.Equals(uniqueMechId))
                    {
                        loudSpeaker = speaker;
                        break;
                    }
                }
            }
            return loudSpeaker;
        }

        /// <summary>
        /// PLINQ without AsOrdered, so the order of the ids is not tied to dictionary or group
        /// order.
        /// </summary>
        public List<string> GetAllLoudspeakerIds()
        {
            return GetSystemGroups()
                .Values
                .AsParallel()
                .SelectMany(sg => sg.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId))
                .ToList();
        }

        public SystemGroupDTO GetSystemGroup(string systemGroupID)
        {
            SystemGroupDTO systemGroup;

            if (!_acousticsAndMechanicsData.SystemGroups.TryGetValue(systemGroupID, out systemGroup))
            {
                // A miss on an "sg_" id is logged as an error, while any other id, for example a
                // loudspeaker id passed through a shared path, only logs at Information level;
                // both cases return null.
                if (systemGroupID.StartsWith("sg_"))
                {
                    PredictionLogger.Error("System Group not found with ID: " + systemGroupID);
                }
                else
                {
                    PredictionLogger.Information("System Group not found with ID: " + systemGroupID);
                }
            }

            return systemGroup;
        }

        /// <summary>
        /// Uses the same lookup and logging as GetSystemGroup, but returns a Clone so callers can
        /// edit it without touching the stored group.
        /// </summary>
        public SystemGroupDTO GetSystemGroupClone(string systemGroupID)
        {
            SystemGroupDTO systemGroup;

            if (!_acousticsAndMechanicsData.SystemGroups.TryGetValue(systemGroupID, out systemGroup))
            {
                if (systemGroupID.StartsWith("sg_"))
                {
                    PredictionLogger.Error("System Group not found with ID: " + systemGroupID);
                }
                else
                {
                    PredictionLogger.Information("System Group not found with ID: " + systemGroupID);
                }
            }

            // A missing id returns null, as GetSystemGroup does.
            return (SystemGroupDTO)systemGroup?.Clone();
        }

        /// <summary>
        /// Clones run in parallel into a ConcurrentBag, so the returned list has no defined order
        /// and does not follow SystemGroupIdLinkedList.
        /// </summary>
        public List<SystemGroupDTO> GetAllSystemGroupsClone()
        {
            var systemGroupsCloneBag = new ConcurrentBag<SystemGroupDTO>();
            Parallel.ForEach(_acousticsAndMechanicsData.SystemGroups.Values, systemGroup =>
            {
                systemGroupsCloneBag.Add((SystemGroupDTO)systemGroup.Clone());
            });
            return systemGroupsCloneBag.ToList();
        }

        /// <summary>
        ///     Added restoration of cabinet mute/solo states from SystemGroupDTO
        ///     for array presets and project loading.
        /// </summary>
        /// <param name="systemGroupDto">System Group DTO with preserved states.</param>
        /// <param name="isOpenProject">Whether this is called during project loading.</param>
        public void AddSystem(SystemGroupDTO systemGroupDto, string configuration, bool isOpenProject = false)
        {
            // Order matters: the id is appended to the order list first, then each helper updates
            // its own store from the DTO, default presets are added only for newly created groups,
            // and cabinet states are restored before the DTO is written into SystemGroups last.
            AddSystemGroupIdToLinkList(systemGroupDto.SystemGroupId);
            UpdateSystemGroupPosition(systemGroupDto);
            if (isOpenProject)
            {
                // Only on project load is the loudspeaker information refreshed, and on the same
                // flag default presets are skipped, so values saved in the project are kept.
                UpdateLoudspeakerInfo(systemGroupDto);
            }
            AddUnitsRelativeData(systemGroupDto, isOpenProject);
            AddMechanicalOutputData(systemGroupDto);

            if (!isOpenProject)
            {
                AddDefaultSpeakerPresetsForArrays(systemGroupDto);
            }

            // Restore cabinet mute/solo states if preserved in DTO
            RestoreCabinetStatesFromDTO(systemGroupDto);

            // The indexer replaces any group already stored under this id rather than failing.
            GetSystemGroups()[systemGroupDto.SystemGroupId] = systemGroupDto;
        }

        /// <summary>
        ///     Restores cabinet mute/solo states from the preserved DTO.
        /// </summary>
        /// <param name="systemGroupDto">System Group DTO containing preserved states.</param>
        private void RestoreCabinetStatesFromDTO(SystemGroupDTO systemGroupDto)
        {
            // Speakers whose CabinetsMuteSoloStates is null or empty are skipped, so only states
            // saved with the DTO are re-applied.
            foreach (var loudspeakerDto in systemGroupDto.LoudSpeakerDTO)
            {
                if (loudspeakerDto.CabinetsMuteSoloStates != null &&
                    loudspeakerDto.CabinetsMuteSoloStates.Count > 0)
                {
                    AddCabinetsMuteSoloState(
                        loudspeakerDto.GeneratedLoudSpeakerId,
                        loudspeakerDto.CabinetsMuteSoloStates);
                }
            }
        }

        /// <summary>
        /// The subwoofer and distributed-subwoofer checks depend only on the group's Configuration,
        /// so they are worked out once and reused for every MechanicalData entry, whose key is the
        /// unique mechanical id.
        /// </summary>
        private void AddUnitsRelativeData(SystemGroupDTO systemGroupDto, bool isOpenProject)
        {
            bool isSubwooferSystem = _predictionAcousticsAPIs.IsSubwooferSystem(systemGroupDto.Configuration);
            bool isDistributedSubwooferSystem = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroupDto.Configuration);
            foreach (var item in systemGroupDto.MechanicalData)
            {
                AddSystemGroupArraysUnitRelative(item.Value.UnitsRelativeDTO, isOpenProject, isSubwooferSystem, isDistributedSubwooferSystem, item.Key);
            }
        }

        /// <summary>
        /// Each MechanicalData entry is keyed by unique mechanical id. The id is stamped on its
        /// OtherDetails before the statistics are stored, and the frame points, ME suggestions and
        /// pick-point data follow for the same entry.
        /// </summary>
        private void AddMechanicalOutputData(SystemGroupDTO systemGroupDto)
        {
            foreach (var item in systemGroupDto.MechanicalData)
            {
                UpdateArrayStatistics(item.Key, item.Value.OtherDetails);
                AddArrayStatistics(item.Value.OtherDetails, item.Key);
                AddFramePoints(item.Key, item.Value.LoudSpeakerFrames);
                UpdateMESuggestionsOnAddSystemGroup(item.Key, item.Value, systemGroupDto);
                HandlePickpointDataUpdate(item.Key, item.Value, systemGroupDto);
            }
        }

        private void HandlePickpointDataUpdate(string uniqueMechanicalId, MechanicalData mechanicalData, SystemGroupDTO systemGroupDto)
        {
            // Distributed subwoofer and ground-stack configurations skip all pick-point and
            // V-angle handling.
            bool isGroundStackArray = _predictionAcousticsAPIs.IsGroundStackArray(systemGroupDto.Configuration);
            bool isDistributedSubwooferSystem = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroupDto.Configuration);
            if (!isDistributedSubwooferSystem && !isGroundStackArray)
            {
                // The first unit whose UnitType is Mechanical is taken as the frame; for suspended
                // types a group with no such unit leaves frameData null before its angle is read.
                var frameData = mechanicalData.UnitsRelativeDTO.FirstOrDefault(x => x.UnitType.Equals((int)UnitType.Mechanical));
                var suspensionType = GetDefaultSuspensionType(systemGroupDto.Configuration, systemGroupDto.LoudSpeakerSystemId);
                // Only BarWithBumpers and BarWithMotors count as suspended; the two helpers below
                // repeat this test and return early otherwise, so for other types only the calls
                // themselves run.
                bool isSuspended = suspensionType is ArrayFrameSuspensionType.BarWithBumpers or ArrayFrameSuspensionType.BarWithMotors;
                if (isSuspended)
                {
                    systemGroupDto.SystemGroupVAngle = frameData.UnitRelativeVAngle;
                }
                // The pick point is computed before the stored ExtBarPosition is overwritten on
                // the next line, so its fallback uses the value held before this ME output is
                // applied.
                UpdatePickPointFromMEOutput(uniqueMechanicalId, mechanicalData.OtherDetails, suspensionType);
                UpdateExtBarPositionFromMEOutput(uniqueMechanicalId, mechanicalData.OtherDetails, suspensionType);
            }
        }


        /// <summary>
        /// Checks suspended systems first and point sources second; any other configuration yields
        /// Unknown, which is not a suspended type, so pick-point handling does nothing for it.
        /// </summary>
        private ArrayFrameSuspensionType GetDefaultSuspensionType(string configuration, string loudSpeakerSystemId)
        {
            if (_predictionAcousticsAPIs.IsSuspendedSystem(configuration))
            {
                SuspendedArray suspendedArray = _predictionAcousticsAPIs.GetDefaultSuspendedArray(loudSpeakerSystemId, configuration);
                return suspendedArray.DefaultSuspensionType;
            }
            if (_predictionAcousticsAPIs.IsPointSourceSystem(configuration))
            {
                PointSource pointSource = _predictionAcousticsAPIs.GetPointSourceSystem(loudSpeakerSystemId);
                return pointSource.DefaultSuspensionType;
            }
            return ArrayFrameSuspensionType.Unknown;
        }

        private static void UpdateArrayStatistics(string uniqueMechanicalId, OtherDetails otherDetails)
        {
            // Stamps the mechanical id on the details so they carry their key when stored by
            // AddArrayStatistics.
            otherDetails.UniqueMechanicalId = uniqueMechanicalId;
        }

        /// <summary>
        /// Writes the same vertical angle to the group and to the array definition of each
        /// loudspeaker in it; loudspeakers with no definition are skipped.
        /// </summary>
        private void UpdateArrayVAngle(string systemGroupId, double vAngle)
        {
            var systemGroup = GetSystemGroup(systemGroupId);
            if (systemGroup != null)
            {
                systemGroup.SystemGroupVAngle = vAngle;
            }
            var ids = GetLoudspeakerIdsInSystemGroup(systemGroupId);
            foreach (var id in ids)
            {
                var arrayDefinition = GetArrayDefinition(id);
                if (arrayDefinition != null)
                {
                    arrayDefinition.VAngle = vAngle;
                }
            }
        }

        private void UpdateArrayFrameOptionsTable(string uniqueMechanicalId, string propertyKey, string propertyValue)
        {
            var arrayFrameOptions = GetArrayFrameOptions(uniqueMechanicalId);
            if (arrayFrameOptions != null)
            {
                // Only the PickPoint property is handled; nameof yields "PickPoint", matching the
                // literal passed by UpdatePickPointFromMEOutput, and any other key is ignored.
                if (propertyKey == nameof(arrayFrameOptions.PickPoint))
                {
                    arrayFrameOptions.PickPoint = propertyValue;
                }
            }
        }

        /// <summary>
        /// With exactly one unit config that config is returned; otherwise the first config with
        /// ExtBarCount above zero is returned, and null if none qualifies, including when the list
        /// is empty.
        /// </summary>
        private MechanicalUnitConfig GetMechanicalUnitWithArrayFrame(string uniqueMechanicalId)
        {
            MechanicalUnitConfig mechanicalUnitConfig = null;
            var mechanicalUnitConfigList = GetMechanicalUnitConfig(uniqueMechanicalId);
            if (mechanicalUnitConfigList.Count == 1)
            {
                mechanicalUnitConfig = mechanicalUnitConfigList.FirstOrDefault();
            }
            else
            {
                foreach (var unitConfig in mechanicalUnitConfigList)
                {
                    if (unitConfig.ExtBarCount > 0)
                    {
                        mechanicalUnitConfig = unitConfig;
                        break;
                    }
                }
            }
            return mechanicalUnitConfig;
        }

        private void UpdatePickPointFromMEOutput(string uniqueMechanicalId, OtherDetails otherDetails, ArrayFrameSuspensionType suspensionType)
        {
            if (otherDetails == null)
            {
                return;
            }

            bool isSuspendedSystem = suspensionType is ArrayFrameSuspensionType.BarWithBumpers or ArrayFrameSuspensionType.BarWithMotors;
            if (!isSuspendedSystem)
            {
                return;
            }

            // A null rigging angle label becomes an empty string, so the pick point can still be
            // built from the extension bar position alone.
            var angleString = otherDetails.AngleLabelsForRiggingString ?? string.Empty;
            var mechanicalUnitWithArrayFrame = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
            var extBarPosition = mechanicalUnitWithArrayFrame?.ExtBarPosition ?? string.Empty;
            var pickPointvalue = GetPickPoint(otherDetails, angleString, extBarPosition);
            UpdateArrayFrameOptionsTable(uniqueMechanicalId, "PickPoint", pickPointvalue);
        }

        /// <summary>
        /// Builds the pick point as the angle label plus an extension bar position, preferring the
        /// ME output value over the stored one. A position is used only if it holds a non-digit
        /// character. For example, with label "5", position "B" gives "5B", while position "3" is
        /// ignored and the result is "5".
        /// </summary>
        private static string GetPickPoint(OtherDetails otherDetails, string angleLabel, string extBarPosition)
        {
            if (!string.IsNullOrEmpty(otherDetails.ext_bar_position))
            {
                if (!otherDetails.ext_bar_position.All(char.IsDigit))
                {
                    return angleLabel + otherDetails.ext_bar_position;
                }
            }
            if (!string.IsNullOrEmpty(extBarPosition))
            {
                if (!extBarPosition.All(char.IsDigit))
                {
                    return angleLabel + extBarPosition;
                }
            }
            // Neither position qualified, either being empty or all digits, so only the angle
            // label is returned.
            return angleLabel;
        }

        private void UpdateExtBarPositionFromMEOutput(string uniqueMechanicalId, OtherDetails otherDetails, ArrayFrameSuspensionType suspensionType)
        {
            if (otherDetails == null)
            {
                return;
            }

            bool isSuspendedSystem = suspensionType is ArrayFrameSuspensionType.BarWithBumpers or ArrayFrameSuspensionType.BarWithMotors;
            if (!isSuspendedSystem)
            {
                return;
            }

            // Unlike GetPickPoint, any non-empty ME value is copied here, including one made only
            // of digits.
            if (!string.IsNullOrEmpty(otherDetails.ext_bar_position))
            {
                var mechanicalUnitWithArrayFrame = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
                if (mechanicalUnitWithArrayFrame != null)
                {
                    mechanicalUnitWithArrayFrame.ExtBarPosition = otherDetails.ext_bar_position;
                }
            }
        }
        #endregion

        #region LoudspeakersDataAccess
        /// <summary>
        /// The group must exist: GetSystemGroup returns null on a miss and its LoudSpeakerDTO is
        /// read without a check.
        /// </summary>
        public List<string> GetLoudspeakerIdsInSystemGroup(string systemGroupId)
        {
            var systemGroup = GetSystemGroup(systemGroupId);
            return systemGroup.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        public string GetConfigurationString(string id)
        {
            //Id can either be a systemGroupId or a loudSpeakerId (speaker if you change the config)
            //IMP NOTE - if its a speaker we need to check the parent systemGrp and not ink directly from the speaker, as the Configuration is set at the Group Level
            if (id.StartsWith("sg_"))
            {
                SystemGroupDTO systemGrp = GetSystemGroup(id);
                string config = systemGrp.Configuration;
                return config;
            }
            else
            {
                LoudSpeakerDTO loudSpeaker = GetLoudspeaker(id);
                SystemGroupDTO systemGrp = GetSystemGroup(loudSpeaker.SystemGroupId);
                string config = systemGrp.Configuration;
                return config;
            }
        }

        /// <summary>
        /// Same routing as GetConfigurationString, then the stored string is turned into the
        /// Configuration value whose description matches it.
        /// </summary>
        public Configuration GetConfigurationEnum(string id)
        {
            //Id can either be a systemGroupId or a loudSpeakerId (speaker if you change the config)
            //IMP NOTE - if its a speaker we need to check the parent systemGrp and not ink directly from the speaker, as the Configuration is set at the Group Level
            if (id.StartsWith("sg_"))
            {
                SystemGroupDTO systemGrp = GetSystemGroup(id);
                Configuration config = EnumHelper.GetValueFromDescription<Configuration>(systemGrp.Configuration);
                return config;
            }
            else
            {
                LoudSpeakerDTO loudSpeaker = GetLoudspeaker(id);
                SystemGroupDTO systemGrp = GetSystemGroup(loudSpeaker.SystemGroupId);
                Configuration config = EnumHelper.GetValueFromDescription<Configuration>(systemGrp.Configuration);
                return config;
            }
        }

        /// <summary>
        /// Maps a generated loudspeaker id to its group's LoudSpeakerSystemId; both the speaker and
        /// its group must exist.
        /// </summary>
        public string GetArrayIdUsingSystemGroupArrayId(string systemGroupArrayId)
        {
            LoudSpeakerDTO result = GetLoudspeaker(systemGroupArrayId);
            SystemGroupDTO systemGrp = GetSystemGroup(result.SystemGroupId);
            return systemGrp.LoudSpeakerSystemId;
        }

        /// <summary>
        /// Returns an empty string when no speaker matches; as the break exits only the inner loop,
        /// a later group with the same mechanical id would override an earlier match.
        /// </summary>
        public string GetArrayIdUsingUniqueMechId(string uniqueMechId)
        {
            var arrayId = string.Empty;
            foreach (var systemGroup in _acousticsAndMechanicsData.SystemGroups.Values)
            {
                foreach (var speaker in systemGroup.LoudSpeakerDTO)
                {
                    if (speaker.UniqueMechanicalId.Equals(uniqueMechId))
                    {
                        arrayId = systemGroup.LoudSpeakerSystemId;
                        break;
                    }
                }
            }
            return arrayId;
        }

        /// <summary>
        /// Unordered PLINQ result with one entry per speaker, so a mechanical id shared by several
        /// speakers appears more than once.
        /// </summary>
        public List<string> GetAllUniqueMechIds()
        {
            return GetSystemGroups()
                .Values
                .AsParallel()
                .SelectMany(sg => sg.LoudSpeakerDTO.Select(x => x.UniqueMechanicalId))
                .ToList();
        }

        /// <summary>
        /// Returns null rather than throwing when the loudspeaker is not found.
        /// </summary>
        public string GetUniqueMechIdUsingLoudspeakerId(string loudSpeakerId)
        {
            var loudSpeaker = GetLoudspeaker(loudSpeakerId);
            return loudSpeaker?.UniqueMechanicalId;
        }

        /// <summary>
        /// Returns the stored group's own list, so changes to it change the model; the group must
        /// exist.
        /// </summary>
        public List<LoudSpeakerDTO> GetArraysInGroup(string groupId)
        {
            var systemGroup = GetSystemGroup(groupId);
            return systemGroup.LoudSpeakerDTO;
        }

        /// <summary>
        /// The list comes from a Clone of the group rather than the stored one; a missing group id
        /// still yields null from the clone lookup before LoudSpeakerDTO is read.
        /// </summary>
        public List<LoudSpeakerDTO> GetClonedArraysInGroup(string groupId)
        {
            var systemGroup = GetSystemGroupClone(groupId);
            return systemGroup.LoudSpeakerDTO;
        }

        public SystemGroupDTO GetSystemGroupForLoudSpeaker(string loudSpeakerID)
        {
            SystemGroupDTO systemGroup = null;

            // Stops at the first group in enumeration order that contains the generated id.
            foreach (var eachSysGrp in GetSystemGroups().Values)
            {
                var result = eachSysGrp.LoudSpeakerDTO.FirstOrDefault(x => x.GeneratedLoudSpeakerId.Equals(loudSpeakerID));

                if (result != null)
                {
                    systemGroup = eachSysGrp;
                    break;
                }
            }

            if (systemGroup == null)
            {
                // Unlike a failed GetSystemGroup call on a non-"sg_" id, a failure here is always
                // logged as an error.
                PredictionLogger.Error("System Group not found for Loudspeaker with ID: " + loudSpeakerID);
            }
            return systemGroup;
        }

        public SystemGroupDTO GetSystemGroupWithSystemGroupIdOrLoudspeakerId(string id)
        {
            SystemGroupDTO systemGroup = null;
            // The "sg_" prefix routes to the direct dictionary lookup; any other id is searched
            // for as a loudspeaker, so both miss cases return null with their own logging.
            if (id.StartsWith("sg_"))
            {
                systemGroup = GetSystemGroup(id);
            }
            else
            {
                systemGroup = GetSystemGroupForLoudSpeaker(id);
            }
            return systemGroup;
        }

        public string GetSystemGroupIdByLoudSpeakerId(string loudSpeakerId)
        {
            // Null when the loudspeaker is in no group.
            return GetSystemGroupForLoudSpeaker(loudSpeakerId)?.SystemGroupId;
        }

        public string GetSystemGroupIdUsingUniqueMechId(string uniqueMechId)
        {
            var sysGroupId = string.Empty;
            foreach (var systemGroup in _acousticsAndMechanicsData.SystemGroups.Values)
            {
                foreach (var speaker in systemGroup.LoudSpeakerDTO)
                {
                    if (speaker.UniqueMechanicalId.Equals(uniqueMechId))
                    {
                        // Returns the speaker's own SystemGroupId, not the dictionary key of the
                        // group it was found in, and an empty string when nothing matches.
                        sysGroupId = speaker.SystemGroupId;
                        break;
                    }
                }
            }
            return sysGroupId;
        }

        public SystemGroupDTO GetSystemGroupUsingUniqueMechId(string uniqueMechId)
        {
            var sysGroupid = GetSystemGroupIdUsingUniqueMechId(uniqueMechId);
            // On a miss the error is logged and the lookup still runs with the empty id; that id
            // lacks the "sg_" prefix, so a further miss is logged at Information level and null is
            // returned.
            if (sysGroupid.Equals(string.Empty))
            {
                PredictionLogger.Error("System Group not found for MechanicalID: " + uniqueMechId);
            }

            return GetSystemGroup(sysGroupid);
        }

        public void CopyUnitsRelativeInSystemGroup(string sourceUniqueMechId, string destUniqueMechId)
        {
        }
        #endregion
    }
}
