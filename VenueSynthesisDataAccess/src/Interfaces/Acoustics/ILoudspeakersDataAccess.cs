/*
 * Declares the data-access contract for loudspeaker state: system groups, the arrays inside them,
 * per-cabinet mute and solo state, filters, presets, circuit groups, and per-unit input, output
 * and configuration records. Lookups are keyed by string ids of several kinds: system group id,
 * loudspeaker id, system group array id and unique mechanical id. Many members convert one kind of
 * id into another, so a caller usually resolves the id it holds first and then queries or updates
 * by the result. Group order is held as a LinkedList of ids, separate from the
 * ConcurrentDictionary of groups. Several operations report side results through out parameters.
 */
using System.Collections.Concurrent;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SGF;
using PredictionDTO.Ucf;
using PredictionSystems;
using PredictionSystems.Models;
using Utilities;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics;

/// <summary>
/// Plain and Clone variants exist for groups, arrays and the group-id list, and the names mark
/// which variant is meant as a copy. A caller that wants to change a result without touching stored
/// state should pick the Clone member.
/// </summary>
public interface ILoudspeakersDataAccess
{
    /// <summary>
    /// Array definitions are read and removed by loudspeaker id, but AddArrayDefinition takes only
    /// the object, so the key has to come from the ArrayDefinition itself.
    /// </summary>
    public ArrayDefinition GetArrayDefinition(string loudspeakerId);
    public void RemoveArrayDefinition(string loudspeakerId);
    public void AddArrayDefinition(ArrayDefinition arrayDefinition);
    /// <summary>
    /// The linked list is the ordering of system group ids, and these two members change that order
    /// without touching the group dictionary.
    /// </summary>
    public void AddSystemGroupIdToLinkList(string systemGroupId);
    /// <summary>
    /// MoveSystemGroup returns a bool, so callers must check it rather than assume the group now
    /// sits at newPosition.
    /// </summary>
    public bool MoveSystemGroup(string systemGroupId, int newPosition);

    public LinkedList<string> GetSystemGroupsIdLinkedList();
    /// <summary>
    /// SetSystemGroupsIdLinkedList swaps in a whole ordering at once, while
    /// ClearSystemGroupLinkedList empties it. Adding a group id afterwards goes through
    /// AddSystemGroupIdToLinkList.
    /// </summary>
    public void SetSystemGroupsIdLinkedList(LinkedList<string> systemGroupsIdLinkedList);
    public void ClearSystemGroupLinkedList();
    

    /// <summary>
    /// A ConcurrentDictionary can be enumerated while other threads add or remove entries, so
    /// readers of this map do not need an extra lock to iterate it.
    /// </summary>
    public ConcurrentDictionary<string, SystemGroupDTO> GetSystemGroups();

    /// <summary>
    /// A loudspeaker can be reached either by its own id or by its unique mechanical id.
    /// </summary>
    public LoudSpeakerDTO GetLoudspeaker(string loudspeakerId);
    public LoudSpeakerDTO GetLoudspeakerUsingUniqueMechId(string uniqueMechId);

    public SystemGroupDTO GetSystemGroup(string systemGroupID);
    public SystemGroupDTO GetSystemGroupClone(string systemGroupID);
    public List<SystemGroupDTO> GetAllSystemGroupsClone();

    /// <summary>
    /// This is the only group lookup whose return is annotated nullable, so callers must handle a
    /// null result here.
    /// </summary>
    public SystemGroupDTO? GetSystemGroupForLoudSpeaker(string loudSpeakerID);

    /// <summary>
    /// The group can be fetched by unique mechanical id either as an id string or as the DTO
    /// itself.
    /// </summary>
    public string GetSystemGroupIdUsingUniqueMechId(string uniqueMechId);
    public SystemGroupDTO GetSystemGroupUsingUniqueMechId(string uniqueMechId);



    /// <summary>
    /// Both members return the group's arrays as LoudSpeakerDTO lists. The Cloned variant is the
    /// one to use when the caller will modify the entries.
    /// </summary>
    public List<LoudSpeakerDTO> GetArraysInGroup(string groupId);
    public List<LoudSpeakerDTO> GetClonedArraysInGroup(string groupId);
    /// <summary>
    /// DeleteSystemGroup removes one group and returns nothing. DeleteSystem further down takes a
    /// list of ids and returns a list of strings.
    /// </summary>
    void DeleteSystemGroup(string systemGroupId);
    public List<string> GetLoudspeakerIdsInSystemGroup(string systemGroupId);
    public string GetSystemGroupIdByLoudSpeakerId(string loudSpeakerId);
    public List<string> GetAllLoudspeakerIds();

    /// <summary>
    /// The same id yields its configuration either as a raw string or as the Configuration enum.
    /// </summary>
    public string GetConfigurationString(string id);
    public Configuration GetConfigurationEnum(string id);

    /// <summary>
    /// Array ids can be resolved from a system group array id or from a unique mechanical id.
    /// </summary>
    public string GetArrayIdUsingSystemGroupArrayId(string systemGroupArrayId);
    public string GetArrayIdUsingUniqueMechId(string uniqueMechId);

    public List<string> GetAllUniqueMechIds();
    public string GetUniqueMechIdUsingLoudspeakerId(string loudSpeakerId);
    /// <summary>
    /// A single parameter is accepted here as either a system group id or a loudspeaker id.
    /// </summary>
    public SystemGroupDTO GetSystemGroupWithSystemGroupIdOrLoudspeakerId(string id);
    /// <summary>
    /// Argument order matters: units-relative data flows from the source unique mechanical id to
    /// the destination.
    /// </summary>
    public void CopyUnitsRelativeInSystemGroup(string sourceUniqueMechId, string destUniqueMechId);
    
    /// <summary>
    /// isOpenProject defaults to false, so a caller must pass true explicitly to select the other
    /// path.
    /// </summary>
    public void AddSystem(SystemGroupDTO systemGroupDto, string configuration, bool isOpenProject = false);
    List<string> DeleteSystem(List<string> systemGroupIds);


    public void RenameSystemGroupArray(string loudspeakerID, string name);
    public void RenameSystem(string systemGroupId, string name);

    /// <summary>
    /// These take a batch of group ids and return clones or stored DTOs, matching the single-id
    /// GetSystemGroupClone and GetSystemGroup.
    /// </summary>
    public List<SystemGroupDTO> GetSystemGroupsClone(List<string> systemGroupIds);
    public List<SystemGroupDTO> GetSystemGroups(List<string> systemGroupIds);

    /// <summary>
    /// Visibility and mute are applied to a batch of groups from a single ButtonState.
    /// </summary>
    public void ShowHideSystemGroups(List<string> systemGroupIds, ButtonState state);
    public void MuteUnmuteSystemGroups(List<string> systemGroupIds, ButtonState state);
    /// <summary>
    /// Besides its own response, this operation outputs a SoloResponse and per-cabinet responses.
    /// As out parameters, both are always assigned by any implementation that returns normally.
    /// </summary>
    public SystemGroupOperationResponse SystemGroupOperation(SystemGroupOperationRequestDTO systemGroupOperationsRequestDTO, out SoloResponse soloResponse,
        out List<CabinetOperationsResponse> cabinetOperationsResponses);


    /// <summary>
    /// The cabinet-level counterpart returns its per-cabinet responses directly and reports solo
    /// changes through the out parameter.
    /// </summary>
    public List<CabinetOperationsResponse> CabinetsOperation(CabinetOperationsRequestDto cabinetOperationsRequestDto,
        out SoloResponse soloResponse);
    
    public bool SystemGroupCollapseExpand(SystemGroupCollapseExpandRequestDTO systemGroupCollapseExpandRequestDTO);
    /// <summary>
    /// The array's name is handed back through the out parameter, so callers need not look it up
    /// after collapsing or expanding.
    /// </summary>
    public void ArrayCollapseExpand(ArrayCollapseExpandRequestDto arrayCollapseExpandRequestDto, out string arrayName);
    /// <summary>
    /// Soloing at array or group level takes a bool state and reports affected cabinets through the
    /// out list, beside the returned SoloResponse.
    /// </summary>
    public SoloResponse SoloArray(string systemGroupArrayId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses);
    public SoloResponse SoloGroup(string systemGroupId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses);

    /// <summary>
    /// Rays can be toggled for whole groups and individual arrays in one call. The result type is
    /// shared with HideShowImpactPoints.
    /// </summary>
    public AcousticHideShowResponse SetRays(List<string> systemGroupIds, List<string> systemGroupArrayIds, bool state);

    /// <summary>
    /// isConversionRequired is passed through to the implementation, which decides whether the
    /// returned properties need converting.
    /// </summary>
    SystemGroupArraysPropertyModel GetSystemGroupArrayProperties(string uniqueMechanicalId, string systemGroupArrayId, bool isConversionRequired);
    string GetSGIdUsingSystemGroupArrayId(string systemGroupArrayId);

    /// <summary>
    /// TransformArrays takes a batch of transform DTOs and returns a list of string ids.
    /// </summary>
    List<string> TransformArrays(List<TransformArraysDto> arrayDataDtos);

    string GetArrayNameFromId(string systemGroupArrayId);
    string GetSystemGroupNameFromId(string systemGroupId);
    /// <summary>
    /// ArrayDataInfo is assembled for a batch of system group array ids in a single call.
    /// </summary>
    ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds);
    void DeleteSystemGroupArrays(List<string> systemGroupArrayIds);
    List<string> GetAllSameGroupArrayIds(string systemGroupArrayId);



    /// <summary>
    /// UpdateCenterPositions works from a group id, whereas CalculateCentrePositions further down
    /// computes ArrayCenterPositions from a SystemGroupDTO passed in directly.
    /// </summary>
    void UpdateCenterPositions(string systemGroupId);
    /// <summary>
    /// One unit's cabinet gain is set across several arrays at once. The next two members address a
    /// single loudspeaker, for one unit or for all units.
    /// </summary>
    void UpdateCabinetGain(List<string> systemGroupArrayIds, string unitId, double value);
    void UpdateCabinetGainForMeldavel(string loudSpeakerId, string unitId, double value);
    void UpdateCabinetGainForAllUnits(string loudSpeakerId, double cabinetGain);
    /// <summary>
    /// Arrays are attached to an existing group together with a cabinet count and a configuration
    /// string.
    /// </summary>
    void AddSystemGroupArrays(List<LoudSpeakerDTO> arrays, string systemGroupId, int noOfCabinets, string configuration);

    void RemoveCGFiltersData(string systemGroupArrayId);

    public bool IsArrayMutedOrHidden(string systemGroupArrayId);
    public bool IsArrayMuted(string systemGroupArrayId);
    public List<string> GetAllSystemGroupArrayIds();

    string GetAmplifierName(string systemGroupArrayId);
    /// <summary>
    /// Along with the SGF group model, the out bool reports the Meldavel case, so callers can
    /// branch on it without a second lookup.
    /// </summary>
    public SgfGroupModel GetSystemGroupDetailsForSGF(string systemGroupId, out bool isMeldavel);
    /// <summary>
    /// These add and update members take the same parameter types as AddASC, AddGALNELIXFilters,
    /// UpdateASC and UpdateGALNELIXFilters lower down.
    /// </summary>
    void AddArraySizeCompensation(List<ArraySizeCompensation> asc);
    void AddGalnelixFilters(List<Filter> filters);

    /// <summary>
    /// Preset data for an array is addressed by unique mechanical id, array id, configuration and
    /// system group array id together.
    /// </summary>
    void UpdatePresetsData(string uniqueMechanicalId, string arrayId, string configuration,
        string systemGroupArrayId, List<PresetAndCircuitGroupingModel> speakerPresetsAndCG);
    void UpdateGalnelixFilters(List<Filter> filters);
    void UpdateArraySizeCompensation(List<ArraySizeCompensation> ascFilters);
    string GetGuidForArray(string id);
    /// <summary>
    /// The bool result comes with both filter outputs, and as out parameters they are always
    /// assigned by an implementation, whatever the bool says.
    /// </summary>
    bool FetchFilters(string arrayId, out List<Filter> galneLixFilters, out ArraySizeCompensation ascFilter);
    bool GetIsSplPatchesNeeded(string configuration);
    void DeleteArrayData(string systemGroupArrayId);
    void DeleteMechanicalData(List<string> deletedUniqueMechId);

    /// <summary>
    /// Cabinet delay follows the gain pattern: one unit by relative id, or every unit of a
    /// loudspeaker.
    /// </summary>
    void UpdateCabinetDelay(string loudSpeakerId, string unitRelativeId, double cabinetDelay);

    void UpdateCabinetDelayForAllUnits(string loudSpeakerId, double cabinetDelay);

    string GetMeldavelGroupIdUsingPositionId(string positionId);
    bool AreArraysOfDifferentGroup(List<string> args);
    bool AreArraysOfSameGroup(List<string> args);
    ArrayCenterPositions CalculateCentrePositions(SystemGroupDTO systemGroupDto);

    List<string> GetAllSystemGroupIds();

    string GetAxisAlignment(string systemGroupArrayId);

    /// <summary>
    /// An int count is returned for an acoustic unit within a mechanical array.
    /// </summary>
    int GetExtBarCountIfAvailable(string acousticUnitId, string uniqueMechanicalId);

    SystemGroupConstants.Method GetLayoutMethod(string systemGroupId);
    bool IsMasterBypassEnabled(string loudSpeakerId);
    /// <summary>
    /// Master bypass is read by loudspeaker id but written by system group array id.
    /// </summary>
    void UpdateMasterByPassValue(string systemGroupArrayId,bool value);
    /// <summary>
    /// Orientation can be read from a linked array id or from a group id, and both return the same
    /// enum.
    /// </summary>
    CommonSgfEnums.SubWooferOrientation GetMeldavelOrientation(string linkedArrayId);
    CommonSgfEnums.SubWooferOrientation GetMeldavelOrientationUsingGroupId(string systemGroupId);

    public LinkedList<string> GetSystemGroupsIdLinkedListClone();
    /// <summary>
    /// These filters take any IEnumerable of array ids and return the subset matching a mute or
    /// visibility rule.
    /// </summary>
    List<string> GetArrayIdsForCoverage(IEnumerable<string> systemGroupArrayIds);
    List<string> GetUnmutedAndUnhiddenArrayIds(IEnumerable<string> systemGroupArrayIds);
    /// <summary>
    /// Unlike its neighbours, GetUnhiddenArrayIds returns an IEnumerable rather than a List, so
    /// callers should not rely on list members or on a single enumeration.
    /// </summary>
    public IEnumerable<string> GetUnhiddenArrayIds(IEnumerable<string> systemGroupArrayIds);
    /// <summary>
    /// Renames of groups and arrays are batched, and the bool result reports the outcome.
    /// GetNameForSystemGroupsAndArrays returns names keyed by the ids passed in.
    /// </summary>
    public bool RenameSystemGroupsAndArrays(IEnumerable<RenameRequestModel> renameRequestModels);
    public Dictionary<string, string> GetNameForSystemGroupsAndArrays(IEnumerable<string> ids);
    public List<string> GetRayIdsForCurrentCircuit(string uniqueMechId, string circuitName);
    /// <summary>
    /// Array positions are recomputed from the transform DTOs with the given spacing, and a single
    /// string pair is returned.
    /// </summary>
    public KeyValuePair<string, string> UpdateArrayPositions(List<TransformArraysDto> arrayDataDtos, double spacing);
    public List<string> GetMutedOrHiddenArrayIds(IEnumerable<string> systemGroupArrayIds);
    public List<string> GetHiddenArrayIds(IEnumerable<string> systemGroupArrayIds);
    public List<string> GetAllArrayIdsWithSameUniqueMechId(string uniqueMechanicaId);

    /// <summary>
    /// Unsolo members receive the SoloResponse to work with. The getters expose the current soloed
    /// group, array and cabinet, the last as a named tuple.
    /// </summary>
    public void UnsoloGroup(string systemGroupId,SoloResponse soloResponse);
    public string GetSoloSystemGroupId();
    public string GetSoloSystemGroupArrayId();
    public void UnsoloArray(string systemGroupArrayId,SoloResponse soloResponse);
    public (string speakerId, string cabinetId) GetSoloedCabinetInfo();
    public ButtonState GetGroupMuteStateFromArrays(string systemGroupId);
    public CommonSgfEnums.HornOrientation GetHornOrientation(string systemGroupArrayId);
    public void SetIsOffAxisEnabled(string systemGroupArrayId,bool isOffAxisEnabled);
    public void SetIsOffAxisPositive(string systemGroupArrayId,bool isOffAxisPositive);
    public void SetOffAxisAngle(string systemGroupArrayId,double offAxisAngle);
    public List<double> GetArrayTopPositions(string systemGroupArrayId);
    public List<double> GetArrayBottomPositions(string systemGroupArrayId);
    public List<string> GetSingleArrayIdsFromVisibleGroups();
    /// <summary>
    /// The dictionary maps group ids to a bool flag.
    /// </summary>
    public  System.Collections.Generic.Dictionary<string,bool> GetValidSystemGroupIdsForEase();
    public bool IsAnySystemGroupVisible();
    public string GetArrayIdUsingSystemGroupId(string systemGroupId);
    public CommonSgfEnums.ArrayType GetArrayType(string uniqueMechanicalId);

    /// <summary>
    /// The highest group index and array index currently in use are returned as ints.
    /// </summary>
    public int GetLastSystemGroupIndex();
    public int GetLastSystemGroupArrayIndex();
    public bool IsCasterAdded(string systemGroupId);
    public void ClearPreSoloMuteState();
    ButtonState GetArrayMuteStateFromCabinets(string loudSpeakerId);
    /// <summary>
    /// UpdateSystemGroupColor returns a string after setting the group colour.
    /// </summary>
    public string UpdateSystemGroupColor(string systemGroupId, string color);
    public AcousticHideShowResponse HideShowImpactPoints(List<string> systemGroupIds, List<string> systemGroupArrayIds, bool state);
    public List<string> GetSubwooferArrayIds(IEnumerable<string> systemGroupArrayIds);
    public int GetGroupRotationAngleUsingArrayId(string arrayId);
    public void AddASC(List<ArraySizeCompensation> arraySizeCompensations);
    public void RemoveASC(string loudspeakerId);
    public void AddGALNELIXFilters(List<Filter> filters);
    public void RemoveGALNELIXFilters(string loudspeakerId);
    public List<Filter> GetGALNELIXFiltersForLoudspeaker(string loudspeakerId);
    public ArraySizeCompensation GetASCFiltersForLoudspeaker(string loudspeakerId);
    public void UpdateGALNELIXFilters(List<Filter> updatedGalnelixFilters);
    public void UpdateASC(List<ArraySizeCompensation> updatedAscFilters);
    /// <summary>
    /// From here on, per-array mechanical records are stored by unique mechanical id with Add, Get
    /// and Remove members. The single-item overloads take no id, so each item must carry its own
    /// key.
    /// </summary>
    public void AddArrayInputsMechanical(ArrayInputsMechanical arrayInputs, string uniqueMechId);
    public void RemoveArrayInputsMechanical(string uniqueMechId);
    public ArrayInputsMechanical GetArrayInputsMechanical(string uniqueMechId);
    public void AddAcousticsUnitInputToME(List<AcousticUnitsInputToME> acousticUnitsInputToME, string uniqueMechId);
    public void AddAcousticUnitInputToME(AcousticUnitsInputToME acousticUnitsInputToME);
    public void RemoveAcousticsUnitInputToME(string uniqueMechId);
    public void RemoveAcousticsUnitsInputToME(List<AcousticUnitsInputToME> acousticUnitsInputToME);
    public List<AcousticUnitsInputToME> GetAcousticsUnitInputToME(string uniqueMechId);
    /// <summary>
    /// These two lookups have identical signatures, (uniqueMechId, unitId), and are told apart only
    /// by name.
    /// </summary>
    public AcousticUnitsInputToME GetAcousticUnitInputToME(string uniqueMechId, string unitId);
    public AcousticUnitsInputToME GetAcousticUnitWithProductId(string uniqueMechId, string unitId);
    /// <summary>
    /// Mechanical unit inputs follow the acoustic pattern: a list plus an id, or a single
    /// self-keyed item. Removal is by id or by a list of records.
    /// </summary>
    public void AddMechanicalUnitInputToME(List<MechanicalUnitsInputToME> mechanicalUnitsInputToME,
        string uniqueMechId);

    public void AddMechanicalUnitInputToME(MechanicalUnitsInputToME mechanicalUnitInputToME);
    public void RemoveMechanicalUnitInputToME(string uniqueMechId);
    public void RemoveMechanicalUnitsInputToME(List<MechanicalUnitsInputToME> mechUnits);
    public List<MechanicalUnitsInputToME> GetMechanicalUnitInputToME(string uniqueMechId);
    public MechanicalUnitsInputToME GetMechanicalUnitInputToME(string uniqueMechId, string unitId);
    /// <summary>
    /// Unit configs also come in list, single-item and per-unit lookup forms, and are removed
    /// either by id or by the records themselves.
    /// </summary>
    public void AddMechanicalUnitConfig(List<MechanicalUnitConfig> mechanicalUnitsConfig, string uniqueMechId);
    public void AddMechanicalUnitConfig(MechanicalUnitConfig mechanicalUnitConfig);
    public List<MechanicalUnitConfig> GetMechanicalUnitConfig(string uniqueMechId);
    public MechanicalUnitConfig GetMechanicalUnitConfig(string uniqueMechId, string unitId);
    public void RemoveMechanicalUnitConfig(string uniqueMechId);
    public void RemoveMechanicalUnitConfig(List<MechanicalUnitConfig> mechanicalUnitConfigs);
    /// <summary>
    /// The parameterless overload returns all frame options, while the keyed overload returns one
    /// array's options.
    /// </summary>
    public IEnumerable<ArrayFrameOptionsDTO> GetArrayFrameOptions();
    public ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechId);
    public void AddArrayFrameOptions(ArrayFrameOptionsDTO arrayFrameOptions, string uniqueMechId);
    public void RemoveArrayFrameOptions(string uniqueMechId);
    public OtherDetails GetArrayStatistics(string uniqueMechId);
    public void AddArrayStatistics(OtherDetails arrayStatistics, string uniqueMechId);
    public void RemoveArrayStatistics(string uniqueMechId);
    public List<MechanicalUnitOutput> GetFrameUnitsMEOutput(string uniqueMechId);
    public void AddFrameUnitsOutput(List<MechanicalUnitOutput> frameUnits, string uniqueMechId);
    public void RemoveFrameUnitsMEOutput(string uniqueMechId);
    /// <summary>
    /// Presets and circuit groups are exposed as whole concurrent maps keyed by unique mechanical
    /// id, besides per-id getters and removers.
    /// </summary>
    public ConcurrentDictionary<string, List<PresetsAndCircuitGroup>> GetPresetsAndCircuitGroups();
    public List<PresetsAndCircuitGroup> GetPresetsAndCircuitGroupsUsingUniqueMechId(string uniqueMechId);
    public void RemovePresetAndCircuitGroupUsingUniqueMechId(string uniqueMechId);
    public ConcurrentDictionary<string, List<AcousticUnitCircuitGroupModel>> GetCircuitGroupInfo();
    /// <summary>
    /// AddPresetsAndCircuitGroups and AddPresetAndCircuitGroups differ in element type
    /// (PresetsAndCircuitGroup versus PresetAndCircuitGroupingModel). The id-taking overloads at
    /// this point and further down share one signature.
    /// </summary>
    public void AddPresetsAndCircuitGroups(List<PresetsAndCircuitGroup> presetAndCgs);
    public List<AcousticUnitCircuitGroupModel> GetCircuitGroupInfo(string uniqueMechId);
    public void AddCircuitGroupInfo(AcousticUnitCircuitGroupModel circuitGroup);
    public void AddCircuitGroupInfo(string uniqueMechId, List<AcousticUnitCircuitGroupModel> circuitGroups);
    public void DeletePresetAndCircuitGroup(string uniqueMechId);
    public void RemoveCircuitGroupInfo(string uniqueMechanicalId);
    public void RemoveCircuitGroupInfoForUnits(string uniqueMechanicalId,
        List<AcousticUnitCircuitGroupModel> circuitGroupInfos);

    public void AddPresetsAndCircuitGroups(string uniqueMechId, PresetsAndCircuitGroup presetsAndCircuitGroup);
    public void UpdatePresetsInUnitsRelative(string productId, string uniqueMechanicalId, string presetId);
    /// <summary>
    /// Preset updates by unit type take the group, the array's acoustic units, the primary speaker
    /// preset and an AcousticUnitType together.
    /// </summary>
    public void UpdatePresetsBasedOnUnitType(string uniqueMechanicalId, SystemGroupDTO systemGroup,
        List<ArrayAcousticUnit> arayAcousticUnits, string primarySpeakerPreset,
        AcousticUnitType acousticUnitType);

    /// <summary>
    /// selectedIndex picks an entry within speakerPresetsAndCG for the identical-speaker update.
    /// </summary>
    public void UpdatePresetForIdenticalSpeaker(string uniqueMechanicalId, SystemGroupDTO systemGroup,
        List<ArrayAcousticUnit> arayAcousticUnits, List<PresetAndCircuitGroupingModel> speakerPresetsAndCG,
        int selectedIndex, AcousticUnitType acousticUnitType);
    public void UpdateAmpModeInUnitsRelative(string productId, string uniqueMechanicalId, string ampMode);
    public void UpdatePrimarySpeakerCircuitGrouping(string loudspeakerId, string uniqueMechanicalId,
        string propertyValue);
    public void UpdateIdenticalPrimarySpeakerPreset(string loudspeakerId, string uniqueMechanicalId, string value);
    public List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(string uniqueMechId);
    public List<PresetAndCircuitGroupingModel> GetAllPresetsAndCircuitGroup();
    public void AddPresetAndCircuitGroups(List<PresetAndCircuitGroupingModel> presetAndCircuitGroup);
    public void AddPresetAndCircuitGroups(string uniqueMechId,PresetsAndCircuitGroup presetsAndCircuitGroup);
    public List<AcousticUnitCircuitGroupModel> GetAllAcousticUnitsCircuitGroups();
    public void UpdateAcousticUnitCircuitGroup(List<AcousticUnitCircuitGroupModel> acousticUnitCircuitGroup);
    public void UpdateCircuitGroupInfo(List<CircuitGrouping> circuitGroupings, List<string> uniqueMechanicalIds);
    /// <summary>
    /// Circuits come back through the out list, with the bool as the call's result.
    /// isGroundStackArray is passed in rather than looked up.
    /// </summary>
    bool GetCircuitInfo(string uniqueMechanicalId, bool isGroundStackArray, out List<CircuitInfo> circuits);
    /// <summary>
    /// Add records a list of cabinet ids against a unique mechanical id.
    /// </summary>
    public void Add(string uniqueMechanicalId, List<string> cabinetIds);
    public void UpdateCircuitGroupingInPresetsAndCircuitGroup(string uniqueMechanicalId, string productId);
    CommonSgfEnums.CGMode GetCircuitGroupOptionFromDB(string uniqueMechanicalId, string productId);
    string GetProductId(string uniqueMechanicalId, string cabinetId);
    void ReArrangeCircuitGroupIds(string uniqueMechanicalId);
    /// <summary>
    /// A circuit group is identified here by an int cgId within the given array.
    /// </summary>
    bool CheckIfGivenCircuitIdHasGalnelixFilters(string systemGroupArrayId, int cgId);
    /// <summary>
    /// The clone helper works on a list the caller supplies rather than reading stored data.
    /// </summary>
    public List<AcousticUnitCircuitGroupModel> GetCloneOfCircuitGroupInfos(
        List<AcousticUnitCircuitGroupModel> circuitGroupInfos);
    /// <summary>
    /// ClearAcoustics takes no arguments, so it acts on everything this store holds for acoustics.
    /// </summary>
    public void ClearAcoustics();
    /// <summary>
    /// Units-relative data is kept in two parallel maps, acoustic and mechanical, keyed by unique
    /// mechanical id, with matching get, add and remove members.
    /// </summary>
    public ConcurrentDictionary<string, List<UnitsRelativeAcoustics>> GetUnitsRelativeAcoustics();
    public List<UnitsRelativeAcoustics> GetUnitsRelativeAcoustics(string uniqueMechId);
    public ConcurrentDictionary<string, List<UnitsRelativeMechanical>> GetUnitsRelativeMechanical();
    public List<UnitsRelativeMechanical> GetUnitsRelativeMechanical(string uniqueMechId);
    public void AddUnitsRelativeAcoustics(string uniqueMechId, UnitsRelativeAcoustics unit);
    public void AddUnitsRelativeAcoustics(string uniqueMechId, List<UnitsRelativeAcoustics> units);
    public void AddUnitsRelativeMechanical(string uniqueMechId, UnitsRelativeMechanical unit);
    public void AddUnitsRelativeMechanical(string uniqueMechId, List<UnitsRelativeMechanical> units);
    public void RemoveUnitsRelativeAcoustics(string uniqueMechId);
    public void RemoveUnitsRelativeMechanical(string uniqueMechId);
    /// <summary>
    /// Cabinet data is returned either for acoustic cabinets only or for all cabinets of an array.
    /// </summary>
    public List<UnitRelativeResponseDTO> GetAcousticCabinetsData(string uniqueMechanicalId);
    public List<UnitRelativeResponseDTO> GetAllCabinetsData(string uniqueMechanicalId);
    /// <summary>
    /// Cabinet mute and solo state is keyed by loudspeaker id, not by unique mechanical id like the
    /// records above.
    /// </summary>
    public void AddCabinetsMuteSoloState(string loudSpeakerId,
        List<AcousticUnitMuteSoloStateModel> units);
    public void RemoveCabinetsMuteSoloState(string loudSpeakerId);
    /// <summary>
    /// Mute can be set for listed units to one value, per unit from a map, or for every cabinet of
    /// the loudspeaker with one bool.
    /// </summary>
    public void UpdateCabinetsMuteState(string loudSpeakerId,List<string> acousticUnitIds,bool muteState);
    public void UpdateCabinetsMuteState(string loudSpeakerId,Dictionary<string,bool> cabinetMuteStates);
    public void UpdateCabinetsMuteState(string loudSpeakerId, bool state);
    public List<AcousticUnitMuteSoloStateModel> GetCabinetsMuteSoloState(string loudSpeakerId);
    public string GetSoloedCabinetAcousticUnitId(string loudSpeakerId);
    /// <summary>
    /// Solo state and display name are changed for one acoustic unit at a time.
    /// </summary>
    public void UpdateCabinetsSoloState(string loudSpeakerId, string acousticUnitId, bool soloState);
    public void UpdateCabinetDisplayName(string loudSpeakerId, string acousticUnitId, string displayName);
}
