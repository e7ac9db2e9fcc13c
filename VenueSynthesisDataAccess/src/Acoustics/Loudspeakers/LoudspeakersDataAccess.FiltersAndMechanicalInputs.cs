/*
 * Reads and edits loudspeaker and system-group state: hidden, solo and visible lookups, id
 * numbering, impact-point visibility, and keyed stores of array-size compensation, per-array
 * filters and mechanical input data. Most lookups resolve groups and arrays through
 * GetSystemGroups, GetSystemGroup and GetLoudspeaker. Filter and input stores are dictionaries on
 * _acousticsAndMechanicsData, keyed by array id or by unique mechanical id. Add methods either
 * overwrite the entry for a key or append to its existing list, and Remove methods delete by key.
 * Get methods log a missing key and return null, except the mechanical unit input lookup, which
 * returns an empty list.
 */
using CommonSgfEnums;
using PredictionAdapter;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Ucf;
using PredictionSystems;
using Utilities;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using static Utilities.SystemGroupConstants;

// ReSharper disable InconsistentNaming

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers;

public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
{
    /// <summary>
    /// Resolves each id to its loudspeaker and keeps those flagged hidden, returning their
    /// GeneratedLoudSpeakerId. Every id must resolve, because the properties are read without a
    /// null check.
    /// </summary>
    public List<string> GetHiddenArrayIds(IEnumerable<string> systemGroupArrayIds)
    {
        var loudSpeakers = new List<LoudSpeakerDTO>();
        foreach (var arrayId in systemGroupArrayIds)
        {
            var loudSpeaker = GetLoudspeaker(arrayId);
            loudSpeakers.Add(loudSpeaker);
        }

        return loudSpeakers.Where(x => x.LoudSpeakerProperties.IsHidden).Select(x => x.GeneratedLoudSpeakerId).ToList();
    }

    /// <summary>
    /// Complement of GetHiddenArrayIds with the same resolution rules; the result is already a
    /// materialized list.
    /// </summary>
    public IEnumerable<string> GetUnhiddenArrayIds(IEnumerable<string> systemGroupArrayIds)
    {
        var loudSpeakers = new List<LoudSpeakerDTO>();
        foreach (var arrayId in systemGroupArrayIds)
        {
            var loudSpeaker = GetLoudspeaker(arrayId);
            loudSpeakers.Add(loudSpeaker);
        }

        return loudSpeakers.Where(x => !x.LoudSpeakerProperties.IsHidden).Select(x => x.GeneratedLoudSpeakerId).ToList();
    }

    /// <summary>
    /// Unit ids are matched to the circuit by a case-sensitive ordinal Equals, then renamed to ray
    /// ids, so "acousticunit_3" becomes "uRel_3". Ids without that prefix pass through unchanged.
    /// </summary>
    public List<string> GetRayIdsForCurrentCircuit(string uniqueMechId, string circuitName)
    {
        var acousticUnitCircuitGroups = GetCircuitGroupInfo(uniqueMechId);
        var unitIds = acousticUnitCircuitGroups.Where(x => x.CircuitName.Equals(circuitName))
            .Select(x => x.AcousticUnitId);
        var rayIds = new List<string>();

        // mdc are "acousticunit_" in now. With new engine rays names are "uRel_".
        foreach (var unitId in unitIds)
        {
            rayIds.Add(unitId.Replace("acousticunit_",
                "uRel_"));
        }

        return rayIds;
    }
    
    /// <summary>
    /// Scans groups in dictionary order and returns the array ids of the first group holding any
    /// loudspeaker with this mechanical id. The scan stops there, and the list is empty when no
    /// group matches.
    /// </summary>
    public List<string> GetAllArrayIdsWithSameUniqueMechId(string uniqueMechanicaId)
    {
        var arrayIds = new List<string>();
        var systemGroupDictionaryValues = GetSystemGroups().Values;
        foreach (var systemGroup in systemGroupDictionaryValues)
        {
            var loudSpeakerDTOs =
                systemGroup.LoudSpeakerDTO.Where(x => x.UniqueMechanicalId.Equals(uniqueMechanicaId));
            if (loudSpeakerDTOs.Any())
            {
                arrayIds = loudSpeakerDTOs
                    .Select(x => x.GeneratedLoudSpeakerId).ToList();
                break;
            }
        }

        return arrayIds;
    }

    public Method GetLayoutMethod(string systemGroupId)
    {
        var systemGroup = GetSystemGroup(systemGroupId);
        // A missing or unparsable Method string leaves layoutMethod at default(Method), the enum
        // value 0, with no error raised.
        Enum.TryParse(systemGroup.Method, out Method layoutMethod);
        return layoutMethod;
    }

    public string GetSoloSystemGroupId()
    {
        // When no group is solo, FirstOrDefault yields a default key/value pair, so the returned
        // Key is null.
        return GetSystemGroups().FirstOrDefault(x => x.Value.IsSolo).Key;
    }

    /// <summary>
    /// Returns the first solo loudspeaker found in group dictionary order, or an empty string when
    /// none is solo.
    /// </summary>
    public string GetSoloSystemGroupArrayId()
    {
        var soloGeneratedLoudspeakerId = string.Empty;
        var systemGroupDictionaryValues = GetSystemGroups().Values;
        foreach (var systemGroup in systemGroupDictionaryValues)
        {
            var loudSpeaker = systemGroup.LoudSpeakerDTO.FirstOrDefault(x => x.LoudSpeakerProperties.IsSolo);
            if (loudSpeaker != null)
            {
                soloGeneratedLoudspeakerId = loudSpeaker.GeneratedLoudSpeakerId;
                break;
            }
        }

        return soloGeneratedLoudspeakerId;
    }

    /// <summary>
    /// Walks groups in linked-list order and takes the first loudspeaker of each visible group as
    /// its representative id. Every listed id must be a key in the group dictionary, or the indexer
    /// throws. Each visible group must also hold at least one loudspeaker, or index 0 throws.
    /// </summary>
    public List<string> GetSingleArrayIdsFromVisibleGroups()
    {
        var rayIds = new List<string>();
        var systemGroupLinkedList = _acousticsAndMechanicsData.SystemGroupIdLinkedList;
        var systemGroups = GetSystemGroups();
        foreach (var systemGroupProductId in systemGroupLinkedList)
        {
            var systemGroup = systemGroups[systemGroupProductId];
            // Only ButtonState.On counts as hidden; any other state is treated as visible.
            if (systemGroup.IsHidden != ButtonState.On)
            {
                var generatedLoudspeakerId = systemGroup.LoudSpeakerDTO[0].GeneratedLoudSpeakerId;
                rayIds.Add(generatedLoudspeakerId);
            }
        }

        return rayIds;
    }

    public HornOrientation GetHornOrientation(string systemGroupArrayId)
    {
        // Falls back to Normal when no loudspeaker exists for the id.
        var hornOrientation = HornOrientation.Normal; //Default value
        var loudSpeaker = GetLoudspeaker(systemGroupArrayId);
        if (loudSpeaker != null)
        {
            hornOrientation = loudSpeaker.HornOrientation;
        }

        return hornOrientation;
    }

    /// <summary>
    /// Maps each eligible group id to its SymmetryState. Groups configured as distributed subwoofer
    /// arrays, matched by enum description string, are left out, as are groups using the two listed
    /// system ids.
    /// </summary>
    public Dictionary<string, bool> GetValidSystemGroupIdsForEase()
    {
        var systemGroupDictionary = new Dictionary<string, bool>();
        var systemGroupDictionaryFilteredKeys =
            GetSystemGroups().Where(x =>
                x.Value.Configuration != Configuration.DistributedSubwooferArray.GetEnumDescription()
                && x.Value.LoudSpeakerSystemId != "VTX_F12"
                && x.Value.LoudSpeakerSystemId != "VTX_F15");
        foreach (var systemGroup in systemGroupDictionaryFilteredKeys)
        {
            systemGroupDictionary.Add(systemGroup.Key, systemGroup.Value.SymmetryState);
        }

        return systemGroupDictionary;
    }

    public bool IsAnySystemGroupVisible()
    {
        var systemGroupDictionaryValues = GetSystemGroups();
        // False when there are no groups at all, or when every group is hidden with
        // ButtonState.On.
        return systemGroupDictionaryValues.Any(x => x.Value.IsHidden != ButtonState.On);
    }

    public ArrayType GetArrayType(string uniqueMechanicalId)
    {
        // GetArrayInputsMechanical returns null for an unknown id, so the id must already have
        // mechanical inputs stored before this cast runs.
        var arrayInputsMechanical = GetArrayInputsMechanical(uniqueMechanicalId);
        return (ArrayType)arrayInputsMechanical.ArrayType;
    }

    public string GetArrayIdUsingSystemGroupId(string systemGroupId)
    {
        var arrayInputsMechanical = GetSystemGroup(systemGroupId);
        // Returns the group's LoudSpeakerSystemId, not a generated array id.
        return arrayInputsMechanical.LoudSpeakerSystemId;
    }

    public LinkedList<string> GetSystemGroupsIdLinkedListClone()
    {
        // Returns a copy, so callers can reorder or edit it without changing the stored group
        // order.
        return new LinkedList<string>(_acousticsAndMechanicsData.SystemGroupIdLinkedList);
    }

    public int GetLastSystemGroupIndex()
    {
        // Numeric suffix of the highest system group id, or 0 when no groups exist.
        var dictionary = GetSystemGroups().Keys;
        var idNumbers = dictionary.ToArray();
        return GetLastId(idNumbers);
    }

    public int GetLastSystemGroupArrayIndex()
    {
        // Same calculation over all loudspeaker ids.
        var dictionary = GetAllLoudspeakerIds();
        var productIdNumbers = dictionary.ToArray();
        return GetLastId(productIdNumbers);
    }

    /// <summary>
    /// Sorts ids by their PadNumbers key, takes the last, and parses the text after the first
    /// underscore. For example, "sg_10" yields "10" and so 10. Only the second segment is read, so
    /// "a_b_3" parses "b" and returns 0, and an id without an underscore throws.
    /// </summary>
    private int GetLastId(string[] dbContentList)
    {
        if (dbContentList.Length != 0)
        {
            var lastSgId = dbContentList.OrderBy(x => x.PadNumbers()).Last();
            var lastSgIdString = lastSgId.Split('_')[1];
            int.TryParse(lastSgIdString, out int lastSgIdInt);
            return lastSgIdInt;
        }

        return 0;
    }

    public bool IsCasterAdded(string systemGroupId)
    {
        var systemGroup = GetSystemGroup(systemGroupId);
        return systemGroup.IsCasterAdded;
    }

    /// <summary>
    /// Empties all three pre-solo snapshots: arrays, groups and cabinets.
    /// </summary>
    public void ClearPreSoloMuteState()
    {
        _preSoloMuteState.ArraysState.Clear();
        _preSoloMuteState.GroupsState.Clear();
        _preSoloMuteState.CabinetState.Clear();
    }

    /// <summary>
    /// Sets the colour on the group object in place and returns the group's name, or an empty
    /// string when the group is not found.
    /// </summary>
    public string UpdateSystemGroupColor(string systemGroupId, string color)
    {
        string systemGroupName = string.Empty;
        var systemGroupDTO = GetSystemGroup(systemGroupId);
        if (systemGroupDTO != null)
        {
            systemGroupDTO.Color = color;
            systemGroupName = systemGroupDTO.SystemGroupName;
        }

        return systemGroupName;
    }

    /// <summary>
    /// Either argument may be omitted. The group entry and the listed array entries are removed
    /// independently, and CabinetState is left untouched.
    /// </summary>
    private void DeletePreSoloMuteState(string? systemGroupId = null, IEnumerable<string>? loudspeakerIds = null)
    {
        if (!string.IsNullOrEmpty(systemGroupId))
        {
            _preSoloMuteState.GroupsState.Remove(systemGroupId);
        }

        if (loudspeakerIds != null)
        {
            foreach (var generatedLoudspeakerId in loudspeakerIds)
            {
                _preSoloMuteState.ArraysState.Remove(generatedLoudspeakerId);
            }
        }
    }

    /// <summary>
    /// Sets ShowImpactPoints on the targeted arrays and reports each array's new state in the
    /// response. When both lists are empty, every system group is targeted. Groups are handled
    /// first, then any arrays that remain in the array list.
    /// </summary>
    public AcousticHideShowResponse HideShowImpactPoints(List<string> systemGroupIds,
        List<string> systemGroupArrayIds,
        bool state)
    {
        var response = new AcousticHideShowResponse();
        if (systemGroupIds.Count == 0 && systemGroupArrayIds.Count == 0)
        {
            systemGroupIds = GetSystemGroups().Keys.ToList();
        }

        if (systemGroupIds.Count > 0)
        {
            foreach (var systemGroupId in systemGroupIds)
            {
                // Every array in a targeted group takes the same state, whether or not it was also
                // listed on its own.
                var arrayIdsInGroup = GetLoudspeakerIdsInSystemGroup(systemGroupId);
                ShowHideImpactPointsInSystemGroupArrays(arrayIdsInGroup, state);
                foreach (var arrayId in arrayIdsInGroup)
                {
                    response.ArraysState.Add(arrayId, state);
                }

                //remove the arrays of that group if it's already selected in the array list
                if (systemGroupArrayIds.Count > 0)
                {
                    // Removes arrays already covered by this group from the caller's list, so the
                    // second pass does not add them to the response twice. This edits the
                    // passed-in list.
                    systemGroupArrayIds.RemoveAll(x => arrayIdsInGroup.Contains(x));
                }
            }
        }

        if (systemGroupArrayIds.Count > 0)
        {
            ShowHideImpactPointsInSystemGroupArrays(systemGroupArrayIds, state);
            foreach (var arrayId in systemGroupArrayIds)
            {
                response.ArraysState.Add(arrayId, state);
            }
        }

        return response;
    }

    /// <summary>
    /// Each id must resolve to a loudspeaker; the flag is set on that object directly.
    /// </summary>
    private void ShowHideImpactPointsInSystemGroupArrays(List<string> arrayIds, bool state)
    {
        foreach (var arrayId in arrayIds)
        {
            var loudSpeaker = GetLoudspeaker(arrayId);
            loudSpeaker.ShowImpactPoints = state;
        }
    }

    /// <summary>
    /// Keeps the input ids whose owning group is configured as a suspended or distributed subwoofer
    /// array, compared by enum description string.
    /// </summary>
    public List<string> GetSubwooferArrayIds(IEnumerable<string> systemGroupArrayIds)
    {
        var subwooferArrayIds = new List<string>();
        var loudSpeakers = new List<LoudSpeakerDTO>();
        foreach (var arrayId in systemGroupArrayIds)
        {
            var loudSpeaker = GetLoudspeaker(arrayId);
            var systemGroup = GetSystemGroup(loudSpeaker.SystemGroupId);

            if (systemGroup.Configuration == Configuration.SuspendedSubwooferArray.GetEnumDescription()
                || systemGroup.Configuration == Configuration.DistributedSubwooferArray.GetEnumDescription())
            {
                subwooferArrayIds.Add(arrayId);
            }
        }

        return subwooferArrayIds;
    }

    /// <summary>
    /// Returns the rotation of the group that owns this array rather than any per-array value.
    /// </summary>
    public int GetGroupRotationAngleUsingArrayId(string arrayId)
    {
        var systemGroup = GetSystemGroupForLoudSpeaker(arrayId);
        return systemGroup.OrientationAngle;
    }

    /// <summary>
    /// Drops both filter stores together: array-size compensation and the per-array filter lists.
    /// </summary>
    private void ClearGalnelixData()
    {
        _acousticsAndMechanicsData.ArraySizeCompensation.Clear();
        _acousticsAndMechanicsData.GALNELIXFilters.Clear();
    }

    /// <summary>
    /// Upserts by SystemGroupArrayId, so when two items share an id the later one wins.
    /// </summary>
    public void AddASC(List<ArraySizeCompensation> arraySizeCompensations)
    {
        foreach (var arraySizeCompensation in arraySizeCompensations)
        {
            _acousticsAndMechanicsData.ArraySizeCompensation[arraySizeCompensation.SystemGroupArrayId] =
                arraySizeCompensation;
        }
    }

    public void RemoveASC(string loudspeakerId)
    {
        _acousticsAndMechanicsData.ArraySizeCompensation.Remove(loudspeakerId, out _);
    }

    /// <summary>
    /// Appends each filter to its array's list, creating the list on first use. Duplicate filters
    /// are kept.
    /// </summary>
    public void AddGALNELIXFilters(List<Filter> filters)
    {
        foreach (var filter in filters)
        {
            if (_acousticsAndMechanicsData.GALNELIXFilters.TryGetValue(filter.SystemGroupArrayId, out var galnelixFilter))
            {
                _acousticsAndMechanicsData.GALNELIXFilters[filter.SystemGroupArrayId].Add(filter);
            }
            else
            {
                _acousticsAndMechanicsData.GALNELIXFilters[filter.SystemGroupArrayId] = new List<Filter> { filter };
            }
        }
    }

    public void RemoveGALNELIXFilters(string loudspeakerId)
    {
        _acousticsAndMechanicsData.GALNELIXFilters.Remove(loudspeakerId, out _);
    }

    /// <summary>
    /// Returns null and logs at information level when the array has no filter list.
    /// </summary>
    public List<Filter>? GetGALNELIXFiltersForLoudspeaker(string loudspeakerId)
    {
        List<Filter>? filters;
        if (!_acousticsAndMechanicsData.GALNELIXFilters.TryGetValue(loudspeakerId, out filters))
        {
            PredictionLogger.Information("There might be an error : GALNELIXFilters not found for loudspeakerId: " +
                                         loudspeakerId);
        }

        return filters;
    }

    /// <summary>
    /// Returns null for an unknown array, without logging.
    /// </summary>
    public ArraySizeCompensation? GetASCFiltersForLoudspeaker(string loudspeakerId)
    {
        _acousticsAndMechanicsData.ArraySizeCompensation.TryGetValue(loudspeakerId!, out var arraySizeCompensation);
        return arraySizeCompensation;
    }

    /// <summary>
    /// Each incoming filter replaces the stored one with the same CGId and FilterName, and the
    /// replacement moves to the end of the list. The array's list must already exist and contain a
    /// match, or First throws.
    /// </summary>
    public void UpdateGALNELIXFilters(List<Filter> updatedGalnelixFilters)
    {
        foreach (var filter in updatedGalnelixFilters)
        {
            _acousticsAndMechanicsData.GALNELIXFilters.TryGetValue(filter.SystemGroupArrayId, out var galnelixFilterList);
            var galnelixFilter = galnelixFilterList.First(x => x.CGId == filter.CGId && x.FilterName.Equals(filter.FilterName));
            galnelixFilterList.Remove(galnelixFilter);
            galnelixFilterList.Add(filter);
        }
    }

    /// <summary>
    /// Whole-entry upsert, the same as AddASC.
    /// </summary>
    public void UpdateASC(List<ArraySizeCompensation> updatedAscFilters)
    {
        foreach (var arraySizeCompensations in updatedAscFilters)
        {
            _acousticsAndMechanicsData.ArraySizeCompensation[arraySizeCompensations.SystemGroupArrayId] =
                arraySizeCompensations;
        }
    }

    /// <summary>
    /// Clears all four mechanical input stores together.
    /// </summary>
    private void ClearMeInputsData()
    {
        _acousticsAndMechanicsData.ArrayInputsMechanical.Clear();
        _acousticsAndMechanicsData.AcousticsUnitInputToME.Clear();
        _acousticsAndMechanicsData.MechanicalUnitInputToME.Clear();
        _acousticsAndMechanicsData.MechanicalUnitConfig.Clear();
    }

    /// <summary>
    /// Replaces any inputs already stored under this mechanical id.
    /// </summary>
    public void AddArrayInputsMechanical(ArrayInputsMechanical arrayInputs, string uniqueMechId)
    {
        _acousticsAndMechanicsData.ArrayInputsMechanical[uniqueMechId] = arrayInputs;
    }

    public void RemoveArrayInputsMechanical(string uniqueMechId)
    {
        _acousticsAndMechanicsData.ArrayInputsMechanical.TryRemove(uniqueMechId, out var _);
    }

    /// <summary>
    /// Logs an error and returns null when the id is unknown, even though the declared return type
    /// is not nullable.
    /// </summary>
    public ArrayInputsMechanical GetArrayInputsMechanical(string uniqueMechId)
    {
        ArrayInputsMechanical? arrayInputsMechanical;
        if (!_acousticsAndMechanicsData.ArrayInputsMechanical.TryGetValue(uniqueMechId, out arrayInputsMechanical))
        {
            PredictionLogger.Error("ArrayInputsMechanical not found for uniqueMechId: " + uniqueMechId);
        }

        return arrayInputsMechanical;
    }

    /// <summary>
    /// Replaces the whole list for the mechanical id rather than merging into it.
    /// </summary>
    public void AddAcousticsUnitInputToME(List<AcousticUnitsInputToME> acousticUnitsInputToME,
        string uniqueMechId)
    {
        _acousticsAndMechanicsData.AcousticsUnitInputToME[uniqueMechId] = acousticUnitsInputToME;
    }

    /// <summary>
    /// Appends to the list for the unit's own UniqueMechanicalId, or starts a one-element list
    /// under that key.
    /// </summary>
    public void AddAcousticUnitInputToME(AcousticUnitsInputToME acousticUnitsInputToME)
    {
        if (_acousticsAndMechanicsData.AcousticsUnitInputToME.TryGetValue(
                acousticUnitsInputToME.UniqueMechanicalId,
                out var acousticUnits))
        {
            acousticUnits.Add(acousticUnitsInputToME);
        }
        else
        {
            _acousticsAndMechanicsData.AcousticsUnitInputToME[
                    acousticUnitsInputToME
                        .UniqueMechanicalId] = //We need to maintain the same format of uniqueMechId as in GetAcousticsUnitInputToME
                [acousticUnitsInputToME];
        }
    }

    /// <summary>
    /// Null when either the mechanical id or the unit id is unknown. Unit ids are compared with
    /// case-sensitive Equals.
    /// </summary>
    public AcousticUnitsInputToME? GetAcousticUnitInputToME(string uniqueMechId, string unitId)
    {
        AcousticUnitsInputToME? acousticUnitInputToME = null;
        var acousticUnitsInputToME = GetAcousticsUnitInputToME(uniqueMechId);

        if (acousticUnitsInputToME != null)
        {
            acousticUnitInputToME = acousticUnitsInputToME.FirstOrDefault(x => x.AcousticUnitId.Equals(unitId));
        }

        return acousticUnitInputToME;
    }

    /// <summary>
    /// Same lookup as GetAcousticUnitInputToME, but it matches on ProductId and returns the first
    /// hit.
    /// </summary>
    public AcousticUnitsInputToME? GetAcousticUnitWithProductId(string uniqueMechId, string productId)
    {
        AcousticUnitsInputToME? acousticUnitInputToME = null;
        var acousticUnitsInputToME = GetAcousticsUnitInputToME(uniqueMechId);

        if (acousticUnitsInputToME != null)
        {
            acousticUnitInputToME = acousticUnitsInputToME.FirstOrDefault(x => x.ProductId.Equals(productId));
        }

        return acousticUnitInputToME;
    }

    /// <summary>
    /// All units are assumed to share the mechanical id of the first one. An empty list throws on
    /// index 0, and removal uses the element type's equality.
    /// </summary>
    public void RemoveAcousticsUnitsInputToME(List<AcousticUnitsInputToME> acousticUnits)
    {
        var acousticsUnitInputToME = GetAcousticsUnitInputToME(acousticUnits[0].UniqueMechanicalId);
        foreach (var acousticUnitInputToME in acousticUnits)
        {
            acousticsUnitInputToME.Remove(acousticUnitInputToME);
        }
    }

    /// <summary>
    /// Drops the whole list stored for the mechanical id.
    /// </summary>
    public void RemoveAcousticsUnitInputToME(string uniqueMechId)
    {
        _acousticsAndMechanicsData.AcousticsUnitInputToME.TryRemove(uniqueMechId, out var _);
    }

    public List<AcousticUnitsInputToME>? GetAcousticsUnitInputToME(string uniqueMechId)
    {
        List<AcousticUnitsInputToME>? acousticsUnitInputToME;
        if (!_acousticsAndMechanicsData.AcousticsUnitInputToME.TryGetValue(uniqueMechId,
                out acousticsUnitInputToME))
        {
            PredictionLogger.Error("AcousticUnitsInputToME not found for uniqueMechId: " +
                                   uniqueMechId);
        }

        return acousticsUnitInputToME;
    }

    /// <summary>
    /// Replaces the whole list for the mechanical id.
    /// </summary>
    public void AddMechanicalUnitInputToME(List<MechanicalUnitsInputToME> mechanicalUnitsInputToME, string uniqueMechId)
    {
        _acousticsAndMechanicsData.MechanicalUnitInputToME[uniqueMechId] = mechanicalUnitsInputToME;
    }

    /// <summary>
    /// Appends to the unit's own mechanical id list, or creates a one-element list under that key.
    /// </summary>
    public void AddMechanicalUnitInputToME(MechanicalUnitsInputToME mechanicalUnitInputToME)
    {
        if (_acousticsAndMechanicsData.MechanicalUnitInputToME.TryGetValue(
                mechanicalUnitInputToME.UniqueMechanicalId, out var mechanicalUnits))
        {
            mechanicalUnits.Add(mechanicalUnitInputToME);
        }
        else
        {
            _acousticsAndMechanicsData.MechanicalUnitInputToME[
                    mechanicalUnitInputToME.UniqueMechanicalId] = //We need to maintain the same format of uniqueMechId as in GetMechanicalUnitInputToME
                [mechanicalUnitInputToME];
        }
    }

    public void RemoveMechanicalUnitInputToME(string uniqueMechId)
    {
        _acousticsAndMechanicsData.MechanicalUnitInputToME.TryRemove(uniqueMechId, out var _);
    }

    /// <summary>
    /// Uses the first unit's mechanical id for all units. When that id is unknown, the lookup
    /// returns a new empty list, so the removals have no effect.
    /// </summary>
    public void RemoveMechanicalUnitsInputToME(List<MechanicalUnitsInputToME> mechUnits)
    {
        var mechanicalUnitsInputToME = GetMechanicalUnitInputToME(mechUnits[0].UniqueMechanicalId);
        foreach (var mechanicalUnitsInput in mechUnits)
        {
            mechanicalUnitsInputToME.Remove(mechanicalUnitsInput);
        }
    }

    /// <summary>
    /// When the id is unknown, logs at information level and returns a new empty list that is not
    /// stored. Items added to that list are not kept.
    /// </summary>
    public List<MechanicalUnitsInputToME>? GetMechanicalUnitInputToME(string uniqueMechId)
    {
        List<MechanicalUnitsInputToME>? mechanicalUnitsInputToMe;
        if (!_acousticsAndMechanicsData.MechanicalUnitInputToME.TryGetValue(uniqueMechId,
                out mechanicalUnitsInputToMe))
        {
            PredictionLogger.Information("There might be an error : MechanicalUnitsInputToME not found for uniqueMechId: " +
                                         uniqueMechId);
            mechanicalUnitsInputToMe = new List<MechanicalUnitsInputToME>();
        }

        return mechanicalUnitsInputToMe;
    }

    /// <summary>
    /// Safe against a missing id, because the list lookup never returns null. Returns the first
    /// unit whose id matches exactly.
    /// </summary>
    public MechanicalUnitsInputToME? GetMechanicalUnitInputToME(string uniqueMechId, string unitId)
    {
        var mechanicalUnitsInputTome = GetMechanicalUnitInputToME(uniqueMechId);
        return mechanicalUnitsInputTome.FirstOrDefault(x => x.MechanicalUnitId.Equals(unitId));
    }

    /// <summary>
    /// Replaces any unit configuration already stored under this mechanical id.
    /// </summary>
    public void AddMechanicalUnitConfig(List<MechanicalUnitConfig> mechanicalUnitsConfig, string uniqueMechId)
    {
        _acousticsAndMechanicsData.MechanicalUnitConfig[uniqueMechId] = mechanicalUnitsConfig;
    }
}
