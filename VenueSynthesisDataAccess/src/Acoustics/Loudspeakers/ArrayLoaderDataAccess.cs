/*
 * Bridges the loudspeaker repository and an in-memory cache of per-array ACE DTOs held in the
 * shared acoustics-and-mechanics data object. Read paths walk the visible system groups and build
 * filter models from stored ASC and GALNELIX filter rows, regrouping flat rows into circuit groups
 * by circuit id and filter name. Write paths go the other way: UpdateArraysData turns DTOs into
 * ArrayDefinition rows, SaveFiltersData flattens filter models back into named rows, and the many
 * Update* methods patch cached DTOs in place by array id. EnrichLocalArrayDtoWithAceOutput stores
 * ACE output, derives each array's headroom tooltip and limit flag, and then recomputes one flag
 * per system group. A per-array master bypass map, where a missing entry reads as false, turns off
 * every filter in the models or cached DTOs it is checked against.
 */
using System.Collections.Concurrent;
using CommonSgfEnums;
using Infrastructure;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Ucf;
using PredictionSystems;
using Utilities;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers;

/// <summary>
/// Adds objects to and retrieves objects from repository.
/// </summary>
public class ArrayLoaderDataAccess(
    ILoudspeakersDataAccess acousticsDataAccess,
    IAcousticsAndMechanicsData acousticsAndMechanicsData,
    ILoudspeakerPartialPropertyData loudspeakerPartialPropertyData,
    ILoudspeakerGenericDataAccess loudSpeakerGenericData) : IArrayLoaderDataAccess
{
    /// <summary>
    /// Holds the shared local stores this class reads and writes directly: the array DTO cache, the
    /// array and system group limit states, and the master bypass map. The other three dependencies
    /// are only called through.
    /// </summary>
    private readonly IAcousticsAndMechanicsData _acousticsAndMechanicsData = acousticsAndMechanicsData;
    private readonly ILoudspeakersDataAccess _loudspeakersDataAccess = acousticsDataAccess;
    private readonly ILoudspeakerPartialPropertyData _loudspeakerPartialPropertyData = loudspeakerPartialPropertyData;
    private readonly ILoudspeakerGenericDataAccess _loudSpeakerGenericData = loudSpeakerGenericData;
    /// <summary>
    /// Static, so handlers subscribed here hear removals made through any instance; it is raised
    /// with a null sender and an ArrayDeletedEventArgs that carries the removed ids, or no ids when
    /// everything is cleared.
    /// </summary>
    public static event EventHandler ArrayRemoved;


    /// <summary>
    /// Gets the arrays from visible system groups.
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, IEnumerable<string>> GetArraysFromVisibleSystemGroups()
    {
        Dictionary<string, IEnumerable<string>> arrayIds = new();

        // Groups are ordered by HelperMethods.PadNumbers of their key, and ids within a group are
        // ordered the same way below, so the result follows that sort order and not the store's
        // enumeration order.
        var systemGroups = _loudspeakersDataAccess.GetSystemGroups().OrderBy(x => HelperMethods.PadNumbers(x.Key));

        foreach (var systemGroup in systemGroups)
        {
            // Only a group whose IsHidden is exactly ButtonState.On is skipped; any other state
            // counts as visible.
            if (systemGroup.Value.IsHidden != ButtonState.On)
            {
                var ids = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.Key).OrderBy(x => HelperMethods.PadNumbers(x)).ToList();
                // A visible group with no loudspeakers still gets an entry, holding an empty list.
                arrayIds.Add(systemGroup.Key, ids);
            }
        }
        return arrayIds;
    }

    /// <summary>
    /// Gets the valid visible system group ids for ease.
    /// </summary>
    /// <returns></returns>
    public Dictionary<string, bool> GetValidVisibleSystemGroupIdsForEase()
    {
        Dictionary<string, bool> systemGroupSymmetry = new();

        var systemGroups = _loudspeakersDataAccess.GetSystemGroups().OrderBy(x => HelperMethods.PadNumbers(x.Key));

        // Keeps a group only if it is visible, its Configuration string differs from the
        // description text of DistributedSubwooferArray, and its LoudSpeakerSystemId is neither of
        // the two listed ids. The value stored for each kept group is its SymmetryState.
        var validVisibleSystemGroups = systemGroups.Where(x => x.Value.IsHidden != ButtonState.On
            && x.Value.Configuration != EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray)
            && x.Value.LoudSpeakerSystemId != "VTX_F12" && x.Value.LoudSpeakerSystemId != "VTX_F15");

        foreach (var validVisibleSystemGroup in validVisibleSystemGroups)
        {
            systemGroupSymmetry.Add(validVisibleSystemGroup.Key, validVisibleSystemGroup.Value.SymmetryState);
        }
        return systemGroupSymmetry;
    }

    /// <summary>
    /// Gets the array ids from visible system groups.
    /// </summary>
    /// <returns></returns>
    public List<string> GetArrayIdsFromVisibleSystemGroups()
    {
        // Uses the same traversal and ordering as GetArraysFromVisibleSystemGroups, but flattens
        // the ids into one list: all ids of the first visible group in sorted order, then those of
        // the next group, and so on.
        List<string>? arrayIdWithSgsArray = new();
        var systemGroups = _loudspeakersDataAccess.GetSystemGroups().OrderBy(x => HelperMethods.PadNumbers(x.Key));
        foreach (var systemGroup in systemGroups)
        {
            if (systemGroup.Value.IsHidden != ButtonState.On)
            {
                var ids = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.Key).OrderBy(x => HelperMethods.PadNumbers(x)).ToList();
                arrayIdWithSgsArray.AddRange(ids);
            }
        }
        return arrayIdWithSgsArray;
    }

    /// <summary>
    /// Gets the filters data.
    /// </summary>
    /// <param name="arrayId">The array identifier.</param>
    /// <returns></returns>
    public FiltersArrayModel GetFiltersData(string arrayId)
    {
        FiltersArrayModel arrayFilter = new()
        {
            SystemGroupArrayId = arrayId
        };

        // The ASC and the aac filter are placed in the model as returned by the data access; only
        // the circuit groups are newly built, by ConvertToUCFCircuitGroup.
        var asc = GetArraySizeCompensation(arrayId);
        var lac = GetAtmosphericAbsorptionCompensation(arrayId);

        arrayFilter.Filters.ArraySizeCompensation = asc;
        arrayFilter.Filters.AtmosphericAbsorptionCompensation = lac;

        var filters = GetUserFilters(arrayId);
        arrayFilter.Filters.CircuitGroup = ConvertToUCFCircuitGroup(filters);

        return arrayFilter;
    }

    /// <summary>
    /// Gets the filters data.
    /// </summary>
    /// <param name="arrayId">The array identifier.</param>
    /// <returns></returns>
    public FiltersArrayModel GetFiltersDataClone(string arrayId)
    {
        FiltersArrayModel arrayFilter = new()
        {
            SystemGroupArrayId = arrayId
        };

        // Unlike GetFiltersData, the ASC, the aac filter and each user filter row pass through
        // Clone before use; a null ASC or aac filter stays null.
        var asc = GetArraySizeCompensationClone(arrayId);
        var lac = GetAtmosphericAbsorptionCompensationClone(arrayId);

        arrayFilter.Filters.ArraySizeCompensation = asc;
        arrayFilter.Filters.AtmosphericAbsorptionCompensation = lac;

        var filters = GetUserFiltersClone(arrayId);
        arrayFilter.Filters.CircuitGroup = ConvertToUCFCircuitGroup(filters);

        return arrayFilter;
    }

    /// <summary>
    /// Builds the model through GetFiltersData and, when the array's master bypass is set, turns
    /// off every filter in the returned model. A missing bypass entry reads as false, so such an
    /// array keeps its stored enabled flags.
    /// </summary>
    public FiltersArrayModel ConsiderMasterBypassAndGetFiltersData(string arrayId)
    {
        FiltersArrayModel arrayFilter = GetFiltersData(arrayId);
        if (GetMasterBypassValueFromLocal(arrayId))
        {
            DisableFilters(arrayFilter);
        }

        return arrayFilter;
    }

    /// <summary>
    /// Sets IsEnabled to false on the ASC, the aac filter, and each circuit's throw-distance filter
    /// and user filters. Both compensation objects are dereferenced unconditionally, so they must
    /// be present in the model.
    /// </summary>
    private static void DisableFilters(FiltersArrayModel arrayFilter)
    {
        arrayFilter.Filters.ArraySizeCompensation.IsEnabled = false;
        arrayFilter.Filters.AtmosphericAbsorptionCompensation.IsEnabled = false;
        foreach (var circuit in arrayFilter.Filters.CircuitGroup)
        {
            circuit.ThrowDistanceCompensation.IsEnabled = false;
            foreach (var userFilter in circuit.User)
            {
                userFilter.IsEnabled = false;
            }
        }
    }

    /// <summary>
    /// Gets the filters data for all arrays.
    /// </summary>
    /// <returns></returns>
    public List<FiltersArrayModel> GetFiltersDataForAllArrays()
    {
        // get loudspeaker ids
        var loudspeakerIds = _loudspeakersDataAccess.GetAllLoudspeakerIds();

        var filtersBag = new ConcurrentBag<FiltersArrayModel>();
        // Ids are processed concurrently and collected in a ConcurrentBag, so the order of the
        // returned list does not follow the order of loudspeakerIds. There is one model per id.
        Parallel.ForEach(loudspeakerIds, id =>
        {
            filtersBag.Add(GetFiltersData(id));
        });

        return filtersBag.ToList();
    }

    /// <summary>
    /// Converts to ucf circuit group.
    /// </summary>
    /// <param name="filters">The filters.</param>
    private List<CircuitGroup> ConvertToUCFCircuitGroup(List<Filter> filters)
    {
        List<CircuitGroup> circuits = new();

        // Each distinct CGId becomes one circuit group, in ascending order. For example, rows with
        // CGId 2, 1 and 2 give circuits "1" and "2".
        var circuitIds = filters.Select(x => x.CGId).Distinct().OrderBy(x => x).ToList();

        foreach (var circuitId in circuitIds)
        {
            // The row named "tdc" in a circuit supplies both the circuit's name and its
            // throw-distance filter. Rows whose name starts with "uf" become the circuit's user
            // filters, in the order they appear in the input list.
            var tdc = filters.FirstOrDefault(x => x.CGId.Equals(circuitId) && x.FilterName.Equals("tdc"));

            circuits.Add(new CircuitGroup
            {
                Id = Convert.ToString(circuitId),
                Name = tdc.CGName,
                ThrowDistanceCompensation = new Filter
                {
                    IsEnabled = Convert.ToBoolean(tdc.IsEnabled),
                    Type = tdc.Type,
                    Frequency = tdc.Frequency,
                    Gain = tdc.Gain,
                    QOrSlope = tdc.QOrSlope
                },
                User = ConvertToUserFilters(filters.Where(x => x.CGId.Equals(circuitId) && x.FilterName.StartsWith("uf")).ToList())
            });
        }
        return circuits;
    }

    /// <summary>
    /// Converts to user filters.
    /// </summary>
    /// <param name="filters">The filters.</param>
    private List<PredictionDTO.Ucf.Filter> ConvertToUserFilters(List<Filter> filters)
    {
        List<PredictionDTO.Ucf.Filter> userFilters = new();
        // Copies only the enabled flag, type, frequency, gain and Q or slope; the row's name,
        // circuit id and array id are not carried into the DTO filter.
        foreach (var filter in filters)
        {
            userFilters.Add(new PredictionDTO.Ucf.Filter
            {
                IsEnabled = Convert.ToBoolean(filter.IsEnabled),
                Type = filter.Type,
                Frequency = filter.Frequency,
                Gain = filter.Gain,
                QOrSlope = filter.QOrSlope
            });
        }

        return userFilters;
    }

    /// <summary>
    /// Returns every cached array DTO, in the cache's enumeration order.
    /// </summary>
    public NewAceArraysDto GetArraysDataFromLocal()
    {
        var newAceArraysDto = new NewAceArraysDto()
        {
            Arrays = _acousticsAndMechanicsData._arrayDTOCollection.Values.ToList()
        };
        return newAceArraysDto;
    }

    public NewAceArraysDto GetArraysDataFromLocal(IEnumerable<string> arrayIds)
    {
        List<NewACEArrayDTO> newAceArrayDtos = new ();
        // Ids that are not in the cache are skipped silently. The result follows the order of
        // arrayIds, and an id given twice appears twice.
        foreach (var id in arrayIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.ContainsKey(id))
            {
                newAceArrayDtos.Add(_acousticsAndMechanicsData._arrayDTOCollection[id]);
            }
        }

        var newAceArrayDto = new NewAceArraysDto()
        {
            Arrays = newAceArrayDtos
        };
        return newAceArrayDto;
    }

    public NewAceArraysDto GetArraysDataFromLocalWithMasterBypassCheck(IEnumerable<string> arrayIds)
    {
        NewAceArraysDto newAceArraysDto = new ();
        foreach (var id in arrayIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.ContainsKey(id))
            {
                // When the bypass is set, the filters are turned off in the cached DTO itself, so
                // the change persists in the cache and not only in the returned copy.
                if (GetMasterBypassValueFromLocal(id))
                {
                    DisableFiltersInLocalArrayDTOCollection(new List<string> { id });
                }

                newAceArraysDto.Arrays.Add(_acousticsAndMechanicsData._arrayDTOCollection[id]);
            }
        }

        // The caller receives the result of Clone on the assembled DTO rather than the assembled
        // object.
        var clonedAceArrayDto = (NewAceArraysDto)newAceArraysDto.Clone();
        return clonedAceArrayDto;
    }

    /// <summary>
    /// Updates the arrays data.
    /// </summary>
    /// <param name="arraysDTO">The arrays dto.</param>
    /// <param name="isFullUpdateRequired">Indicates whether to full update or partial update.</param>
    public void UpdateArraysData(NewAceArraysDto arraysDTO, bool isFullUpdateRequired)
    {
        // Each DTO is converted to an ArrayDefinition before storing. With isFullUpdateRequired
        // false and a stored definition present, only its ACE output geometry is refreshed; see
        // RemoveAndAdd.
        foreach (var arrayDTO in arraysDTO.Arrays)
        {
            var arrayDBModel = ConvertToArraysDBModel(arrayDTO);
            RemoveAndAdd(arrayDTO.Id, arrayDBModel, isFullUpdateRequired);
        }
    }

    /// <summary>
    /// Recomputes a group's limit flag as true when any loudspeaker in the group has a tracked
    /// array limit state with IsLimitIndicationOn set. It reads _arrayLimitState, so it must run
    /// after those states are tracked.
    /// </summary>
    private void SetLimitIndicationOnSystemGroup(IEnumerable<string> systemGroupArrayIds)
    {
        var updatedLoudspeakers = new List<string>();
        foreach (var id in systemGroupArrayIds)
        {
            // Once a group is processed, all of its loudspeakers are added to updatedLoudspeakers,
            // so other ids from the same group are skipped. For example, with ids A1 and A2 both
            // in group G, A1 computes G's flag and A2 is passed over.
            if (!updatedLoudspeakers.Contains(id))
            {
                var systemGroupId = _loudspeakersDataAccess.GetSystemGroupIdByLoudSpeakerId(id);
                // An id whose system group can no longer be found is logged and skipped, and it
                // leaves no group entry.
                if (string.IsNullOrEmpty(systemGroupId))
                {
                    PredictionLogger.Error($"Skipping limit indication for array {id} - system group no longer exists");
                    continue;
                }
                var loudspeakerIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId);

                bool isLimitIndicationOn = false;
                foreach (var loudspeakerId in loudspeakerIds)
                {
                    // A loudspeaker with no tracked limit state counts as not limited.
                    if (_acousticsAndMechanicsData._arrayLimitState.TryGetValue(loudspeakerId, out var arrayLimitState) && arrayLimitState.IsLimitIndicationOn)
                    {
                        isLimitIndicationOn = true;
                        break;
                    }
                }

                // Inserts the group's flag on first sight and overwrites it afterwards, so the
                // stored value always reflects the latest recomputation.
                if (!_acousticsAndMechanicsData._systemGroupLimitState.ContainsKey(systemGroupId))
                {
                    _acousticsAndMechanicsData._systemGroupLimitState.Add(systemGroupId, isLimitIndicationOn);
                }
                else
                {
                    _acousticsAndMechanicsData._systemGroupLimitState[systemGroupId] = isLimitIndicationOn;
                }

                updatedLoudspeakers.AddRange(loudspeakerIds);
            }
        }
    }

    /// <summary>
    /// Removes the and add.
    /// </summary>
    /// <param name="systemGroupArrayId">The array id.</param>
    /// <param name="arrayDBModel">The array database model.</param>
    /// <param name="isFullUpdateRequired">Indicates whether to full update or partial update.</param>
    private void RemoveAndAdd(string systemGroupArrayId, ArrayDefinition arrayDBModel, bool isFullUpdateRequired)
    {
        var array = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);

        // A full rebuild happens when it is requested or when no definition is stored yet. In that
        // case the old definition is removed and the converted one is added, with all of its
        // fields.
        if (isFullUpdateRequired || array == null)
        {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(systemGroupArrayId);

            // Stores the horizontal angle relative to the system group's orientation. For example,
            // an HAngle of 30 in a group oriented at 10 is stored as 20. The partial path below
            // never touches HAngle.
            arrayDBModel.HAngle -= systemGroup.OrientationAngle;

            if (array != null)
            {
                _loudspeakersDataAccess.RemoveArrayDefinition(systemGroupArrayId);
            }
            _loudspeakersDataAccess.AddArrayDefinition(arrayDBModel);
        }
        else
        {
            // The partial path keeps the stored input fields, such as position, angles, gain and
            // delay, and copies only the ACE output geometry onto the stored definition.
            UpdateArrayDefinitionWithAceOutput(array, arrayDBModel);
        }
    }

    /// <summary>
    /// Copies horn orientation, the aim, left and top vectors, the absolute and relative mean
    /// positions, and the three boundary strings from the converted model onto the existing
    /// definition, which is modified in place.
    /// </summary>
    private void UpdateArrayDefinitionWithAceOutput(ArrayDefinition arrayDefinition, ArrayDefinition arrayDBModel)
    {
        arrayDefinition.HornOrientation = arrayDBModel.HornOrientation;
        arrayDefinition.AimX = arrayDBModel.AimX;
        arrayDefinition.AimY = arrayDBModel.AimY;
        arrayDefinition.AimZ = arrayDBModel.AimZ;

        arrayDefinition.LeftX = arrayDBModel.LeftX;
        arrayDefinition.LeftY = arrayDBModel.LeftY;
        arrayDefinition.LeftZ = arrayDBModel.LeftZ;

        arrayDefinition.TopX = arrayDBModel.TopX;
        arrayDefinition.TopY = arrayDBModel.TopY;
        arrayDefinition.TopZ = arrayDBModel.TopZ;

        arrayDefinition.MeanPosX = arrayDBModel.MeanPosX;
        arrayDefinition.MeanPosY = arrayDBModel.MeanPosY;
        arrayDefinition.MeanPosZ = arrayDBModel.MeanPosZ;

        arrayDefinition.MeanRelPosX = arrayDBModel.MeanRelPosX;
        arrayDefinition.MeanRelPosY = arrayDBModel.MeanRelPosY;
        arrayDefinition.MeanRelPosZ = arrayDBModel.MeanRelPosZ;

        arrayDefinition.Boundary3Dxx = arrayDBModel.Boundary3Dxx;
        arrayDefinition.Boundary3Dyy = arrayDBModel.Boundary3Dyy;
        arrayDefinition.Boundary3Dzz = arrayDBModel.Boundary3Dzz;

    }

    /// <summary>
    /// The limit indication is on when any tooltip entry built for this output carries the
    /// "warning-bullet" icon class. Entries built here get their class from
    /// GetCabinetHeadroomIconColor only when headroom is applicable; otherwise they get
    /// "normal-bullet".
    /// </summary>
    private ArrayLimitIndication GetArrayLimitState(List<NewUnitsAceOutput> newUnitsAceOutput, string systemGroupArrayId)
    {
        // Whether the array is Meldavel decides whether headroom applies, and it also shapes how
        // each headroom value is formatted for the tooltip.
        var isMeldavel = _loudSpeakerGenericData.IsMeldavel(systemGroupArrayId);
        var isHeadroomApplicable = _loudspeakerPartialPropertyData.IsHeadroomApplicable(isMeldavel);

        var headroomTooltip = GetArrayHeadroomTooltip(newUnitsAceOutput, isMeldavel, isHeadroomApplicable);

        var isLimitIndicationOn = headroomTooltip.TooltipsData.Any(x => x.IconClass == "warning-bullet") ? true : false;

        ArrayLimitIndication arrayLimitIndication = new()
        {
            IsLimitIndicationOn = isLimitIndicationOn,
            Tooltip = headroomTooltip
        };
        return arrayLimitIndication;
    }

    private LimitIndicationTooltip GetArrayHeadroomTooltip(List<NewUnitsAceOutput> newUnitsAceOutput, bool isMeldavel, bool isHeadroomApplicable)
    {
        LimitIndicationTooltip limitIndicationTooltip = new LimitIndicationTooltip()
        {
            Heading = new TooltipData { Tooltip = "Headroom (dB) <br>" }
        };

        // Units are split by IsSubwoofer. A single group produces only subwoofer lines or only
        // speaker lines. With both kinds present, the subwoofer line comes first, followed by one
        // line per speaker channel.
        var groupedOutput = newUnitsAceOutput.GroupBy(x => x.IsSubwoofer);

        if (groupedOutput.Count() == 1)
        {
            var subwoofer = groupedOutput.First().Key;
            if (subwoofer)
            {
                AddSubwooferTooltip(newUnitsAceOutput, limitIndicationTooltip, isMeldavel, isHeadroomApplicable);
            }
            else
            {
                AddSpeakerTooltip(newUnitsAceOutput, limitIndicationTooltip, isMeldavel, isHeadroomApplicable);
            }
        }
        else
        {
            AddSubwooferTooltip(newUnitsAceOutput, limitIndicationTooltip, isMeldavel, isHeadroomApplicable);
            AddSpeakerTooltip(newUnitsAceOutput, limitIndicationTooltip, isMeldavel, isHeadroomApplicable);
        }

        return limitIndicationTooltip;
    }

    private void AddSpeakerTooltip(List<NewUnitsAceOutput> newUnitsAceOutput, LimitIndicationTooltip indicationTooltip, bool isMeldavel, bool isHeadroomApplicable)
    {
        // Collects every channel name used by any non-subwoofer unit, then reports the lowest
        // headroom for each channel across the units that carry it.
        var units = newUnitsAceOutput.Where(x => !x.IsSubwoofer);
        var channels = new HashSet<string>();
        foreach (var unit in units)
        {
            foreach (var value in unit.HeadroomValues)
            {
                channels.Add(value.Key);
            }
        }

        foreach (var channel in channels)
        {
            var filteredUnits = units.Where(x => x.HeadroomValues.ContainsKey(channel));
            // For example, unit A with LF -2.34 and HF 1.0, plus unit B with LF -1.0, gives LF
            // -2.3 and HF 1.0, each rounded to one decimal.
            var headroomValue = Math.Round(filteredUnits.Select(x => x.HeadroomValues[channel]).Min(), 1);

            // When headroom is not applicable, the value shows as "NA" and the icon class stays
            // "normal-bullet", whatever the numbers are.
            string tooltipHeadroomValue = isHeadroomApplicable ?
                _loudspeakerPartialPropertyData.GetTooltipHeadroomValue(headroomValue, isMeldavel) : "NA";

            indicationTooltip.TooltipsData.Add(new TooltipData
            {
                IconClass = isHeadroomApplicable ?
                    _loudspeakerPartialPropertyData.GetCabinetHeadroomIconColor(tooltipHeadroomValue) :
                    "normal-bullet",
                Tooltip = $"{channel}: {tooltipHeadroomValue}"
            });
        }
    }

    private void AddSubwooferTooltip(List<NewUnitsAceOutput> newUnitsAceOutput, LimitIndicationTooltip indicationTooltip, bool isMeldavel, bool isHeadroomApplicable)
    {
        // Subwoofers are summarised in a single "SUB" line, using the lowest "SUB" headroom across
        // all subwoofer units, rounded to one decimal. Every subwoofer unit is read with the "SUB"
        // key.
        var minHeadroomWithMeldavel = Math.Round(newUnitsAceOutput.Where(x => x.IsSubwoofer).Select(x => x.HeadroomValues["SUB"]).Min(), 1);
        var tooltipHeadroomWithMeldavel = isHeadroomApplicable ? _loudspeakerPartialPropertyData.GetTooltipHeadroomValue(minHeadroomWithMeldavel, isMeldavel) : "NA";
        var iconColor = isHeadroomApplicable ? _loudspeakerPartialPropertyData.GetCabinetHeadroomIconColor(tooltipHeadroomWithMeldavel) : "normal-bullet";
        indicationTooltip.TooltipsData.Add(new TooltipData
        {
            IconClass = iconColor,
            Tooltip = $"SUB: {tooltipHeadroomWithMeldavel}"
        });
    }

    /// <summary>
    /// Inserts or overwrites the tracked indication for the array, so the latest ACE output always
    /// replaces any earlier state.
    /// </summary>
    private void TrackArrayLimitState(string systemGroupArrayId, ArrayLimitIndication arrayLimitIndication)
    {
        if (!_acousticsAndMechanicsData._arrayLimitState.ContainsKey(systemGroupArrayId))
        {
            _acousticsAndMechanicsData._arrayLimitState.Add(systemGroupArrayId, arrayLimitIndication);
        }
        else
        {
            _acousticsAndMechanicsData._arrayLimitState[systemGroupArrayId] = arrayLimitIndication;
        }
    }

    private ArrayDefinition ConvertToArraysDBModel(NewACEArrayDTO arrayDto)
    {
        // Mixes sources: position, angles, gain, delay, patch and directivity settings come from
        // AceInput, while only the three boundary lists come from AceOutput, flattened into
        // strings.
        return new ArrayDefinition
        {
            Id = arrayDto.Id,
            PosX = arrayDto.AceInput.PosX,
            PosY = arrayDto.AceInput.PosY,
            PosZ = arrayDto.AceInput.PosZ,
            HAngle = arrayDto.AceInput.HAngle,
            VAngle = arrayDto.AceInput.VAngle,
            RollAngle = arrayDto.AceInput.RollAngle,
            Boundary = arrayDto.AceInput.Boundary,
            BoundaryOffset = arrayDto.AceInput.BoundaryOffset,
            InputGain = arrayDto.AceInput.InputGain,
            Predelay = arrayDto.AceInput.Predelay,
            LockPredelay = arrayDto.AceInput.LockPredelay,
            DirectivityMethod = arrayDto.AceInput.DirectivityMethod,
            IsPatchesNeeded = arrayDto.AceInput.IsPatchesNeeded,
            Boundary3Dxx = GetStringValue(arrayDto.AceOutput.Boundary3Dxx),
            Boundary3Dyy = GetStringValue(arrayDto.AceOutput.Boundary3Dyy),
            Boundary3Dzz = GetStringValue(arrayDto.AceOutput.Boundary3Dzz),
            HornOrientation = arrayDto.AceInput.HornOrientation,
            OffAxisAngle = arrayDto.AceInput.OffAxis,
            OffAxisVAngle = arrayDto.AceInput.OffAxisV
        };
    }

    private string GetStringValue(List<double> values)
    {
        // Joins the values with commas and no spaces; for example, 1.5, 2 and 3 become "1.5,2,3".
        // An empty list gives an empty string.
        return string.Join(",", values);
    }

    /// <summary>
    /// Gets the limit indication.
    /// </summary>
    /// <param name="systemGroupArrayIds">The impacted array ids.</param>
    public SystemGroupLimitIndicationDTO GetSystemGroupLimitIndication(IEnumerable<string> systemGroupArrayIds)
    {
        Dictionary<string, ArrayLimitIndication> limitIndications = new();
        Dictionary<string, bool> systemGroupLimitIndications = new();
        HashSet<string> processedSystemGroupIds = new HashSet<string>();

        // Only ids with a tracked array limit state are reported. Each of their system groups is
        // looked up once, and a group is included only if it has a stored group state.
        foreach (var id in systemGroupArrayIds)
        {
            if (_acousticsAndMechanicsData._arrayLimitState.TryGetValue(id, out var arrayLimitState))
            {
                limitIndications[id] = arrayLimitState;
                var systemGroupId = _loudspeakersDataAccess.GetSystemGroupIdByLoudSpeakerId(id);
                if (!processedSystemGroupIds.Contains(systemGroupId))
                {
                    if (_acousticsAndMechanicsData._systemGroupLimitState.TryGetValue(systemGroupId, out var systemGroupLimitindication))
                    {
                        systemGroupLimitIndications[systemGroupId] = systemGroupLimitindication;
                    }
                    processedSystemGroupIds.Add(systemGroupId);
                }

            }
        }

        return new SystemGroupLimitIndicationDTO()
        {
            ArrayLimitState = limitIndications,
            SystemGroupLimitState = systemGroupLimitIndications
        };
    }

    /// <summary>
    /// Gets the name of the system group array.
    /// </summary>
    /// <param name="arrayId">The array identifier.</param>
    /// <returns></returns>
    public string GetSystemGroupArrayName(string arrayId)
    {
        // Returns null when no loudspeaker is found for the id.
        return _loudspeakersDataAccess.GetLoudspeaker(arrayId)?.SystemGroupLoudSpeakerName;
    }

    /// <summary>
    /// Gets the type of the array.
    /// </summary>
    /// <param name="uniqueMechanicalId">The unique mechanical id.</param>
    /// <returns></returns>
    public ArrayType GetArrayType(string uniqueMechanicalId)
    {
        var arrayInputsMechanical = _loudspeakersDataAccess.GetArrayInputsMechanical(uniqueMechanicalId);
        // Casts the stored numeric ArrayType of the mechanical inputs straight to the enum, so it
        // relies on the stored number matching an enum member.
        return (ArrayType)arrayInputsMechanical.ArrayType;
    }

    /// <summary>
    /// Empties the DTO cache and both limit-state stores, then signals a removal with no specific
    /// ids. The master bypass map is left as it is.
    /// </summary>
    public void ClearLocalArrayDTOCollection()
    {
        _acousticsAndMechanicsData._arrayDTOCollection.Clear();
        _acousticsAndMechanicsData._arrayLimitState.Clear();
        _acousticsAndMechanicsData._systemGroupLimitState.Clear();
        ArrayRemoved?.Invoke(null, new ArrayDeletedEventArgs());
    }

    public void DeleteArrayIdsInLocalArrayDTOCollection(List<string> arrayIds)
    {
        foreach (var arrayId in arrayIds)
        {
            // Only the DTO cache is pruned; tracked array and system group limit states for these
            // ids remain. The event is raised with the full id list, including ids that were not
            // cached.
            if (_acousticsAndMechanicsData._arrayDTOCollection.ContainsKey(arrayId))
            {
                _acousticsAndMechanicsData._arrayDTOCollection.Remove(arrayId);
            }
        }
        ArrayRemoved?.Invoke(null, new ArrayDeletedEventArgs(arrayIds));
    }
    /// <summary>
    /// Inserts or replaces each DTO by its Id, so the cache ends up holding the passed objects
    /// themselves.
    /// </summary>
    public void UpdateLocalArrayDTOCollection(NewAceArraysDto arraysDTO)
    {
        foreach (var arrayDTO in arraysDTO.Arrays)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.ContainsKey(arrayDTO.Id))
            {
                _acousticsAndMechanicsData._arrayDTOCollection[arrayDTO.Id] = arrayDTO;
            }
            else
            {
                _acousticsAndMechanicsData._arrayDTOCollection.Add(arrayDTO.Id, arrayDTO);
            }
        }
    }

    /// <summary>
    /// The order matters: each cached DTO first receives its ACE output, then its limit state is
    /// computed and tracked, and only after that are the group flags recomputed from those states.
    /// Outputs for ids that are not cached are not stored and get no limit state.
    /// </summary>
    public void EnrichLocalArrayDtoWithAceOutput(IEnumerable<NewLoadArraysAceOutput> loadArraysAceOutput)
    {
        foreach (var arrayAceOutput in loadArraysAceOutput)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.ContainsKey(arrayAceOutput.Id))
            {
                _acousticsAndMechanicsData._arrayDTOCollection[arrayAceOutput.Id].AceOutput = arrayAceOutput;
                var limitState = GetArrayLimitState(arrayAceOutput.UnitsAce, arrayAceOutput.Id);
                TrackArrayLimitState(arrayAceOutput.Id, limitState);
            }
        }
        // Group recomputation is passed every output id, cached or not, so a group is refreshed
        // from whatever limit states its members already have.
        SetLimitIndicationOnSystemGroup(loadArraysAceOutput.Select(x => x.Id));
    }

    /// <summary>
    /// This method and the two below set one input value on every listed array that is in the
    /// cache. Ids that are not cached are ignored.
    /// </summary>
    public void UpdateDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double delay)
    {
        foreach (var systemGroupArrayId in systemGroupArrayIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(systemGroupArrayId, out var arrayDTO))
            {
                arrayDTO.AceInput.Predelay = delay;
            }
        }
    }

    public void UpdateGainInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double gain)
    {
        foreach (var systemGroupArrayId in systemGroupArrayIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(systemGroupArrayId, out var arrayDTO))
            {
                arrayDTO.AceInput.InputGain = gain;
            }
        }
    }

    public void UpdateLockDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, bool isDelayLocked)
    {
        foreach (var systemGroupArrayId in systemGroupArrayIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(systemGroupArrayId, out var arrayDTO))
            {
                arrayDTO.AceInput.LockPredelay = isDelayLocked;
            }
        }
    }

    /// <summary>
    /// Gets the array size compensation.
    /// </summary>
    /// <param name="id">The SystemGroupArrayId</param>
    public ArraySizeCompensation GetArraySizeCompensation(string id)
    {
        var asc = _loudspeakersDataAccess.GetASCFiltersForLoudspeaker(id);
        return asc;
    }

    /// <summary>
    /// Clones the ASC returned for the loudspeaker; a null result stays null.
    /// </summary>
    private ArraySizeCompensation GetArraySizeCompensationClone(string id)
    {
        var asc = _loudspeakersDataAccess.GetASCFiltersForLoudspeaker(id);
        return (ArraySizeCompensation)asc?.Clone();
    }

    /// <summary>
    /// Gets the atmospheric absorption compensation (LAC).
    /// </summary>
    /// <param name="id">The identifier.</param>
    public Filter? GetAtmosphericAbsorptionCompensation(string id)
    {
        // Picks the first row named "aac" from the array's GALNELIX filters. It returns null when
        // there are no rows or no row has that name.
        var atmosphericAbsorptionCompensations = _loudspeakersDataAccess.GetGALNELIXFiltersForLoudspeaker(id);
        Filter lac = null;
        if (atmosphericAbsorptionCompensations != null)
        {
            lac = atmosphericAbsorptionCompensations.FirstOrDefault(x => x.FilterName == "aac");
        }

        return lac;
    }

    /// <summary>
    /// Same lookup as GetAtmosphericAbsorptionCompensation, but returns a clone of the row found,
    /// or null.
    /// </summary>
    private Filter GetAtmosphericAbsorptionCompensationClone(string id)
    {
        var atmosphericAbsorptionCompensations = _loudspeakersDataAccess.GetGALNELIXFiltersForLoudspeaker(id);
        Filter lac = null;
        if (atmosphericAbsorptionCompensations != null)
        {
            lac = atmosphericAbsorptionCompensations.FirstOrDefault(x => x.FilterName == "aac");
        }

        return (Filter)lac?.Clone();
    }

    /// <summary>
    /// Returns every GALNELIX row except the "aac" one, meaning the "tdc" and "uf" rows that
    /// ConvertToUCFCircuitGroup regroups. It returns an empty list when there are no rows.
    /// </summary>
    public List<Filter>? GetUserFilters(string id)
    {
        List<Filter> userFilters = new();
        var filters = _loudspeakersDataAccess.GetGALNELIXFiltersForLoudspeaker(id);
        if (filters != null)
        {
            userFilters = filters.Where(x => !x.FilterName.Equals("aac")).ToList();
        }

        return userFilters;
    }

    private List<Filter>? GetUserFiltersClone(string id)
    {
        List<Filter> userFilters = new();
        var filters = _loudspeakersDataAccess.GetGALNELIXFiltersForLoudspeaker(id);
        if (filters != null)
        {
            userFilters = filters.Where(x => !x.FilterName.Equals("aac")).ToList();
        }

        // Each row is cloned, so edits to the returned list are made on copies.
        return userFilters.Select(x => (Filter)x?.Clone()).ToList();
    }

    /// <summary>
    /// Flattens each model back into stored rows. The ASC and the aac filter are stamped with the
    /// model's array id before they are saved, and each circuit's throw-distance filter is saved as
    /// "tdc".
    /// </summary>
    public void SaveFiltersData(List<FiltersArrayModel> filtersData)
    {
        foreach (var filter in filtersData)
        {
            if (filter.Filters.ArraySizeCompensation != null)
            {
                filter.Filters.ArraySizeCompensation.SystemGroupArrayId = filter.SystemGroupArrayId;
                _loudspeakersDataAccess.AddASC(new List<ArraySizeCompensation> { filter.Filters.ArraySizeCompensation });
            }

            if (filter.Filters.AtmosphericAbsorptionCompensation != null)
            {
                filter.Filters.AtmosphericAbsorptionCompensation.SystemGroupArrayId = filter.SystemGroupArrayId;
                // The aac row is saved with a null circuit id, which Convert.ToInt32 turns into 0,
                // and with an empty circuit name.
                _loudspeakersDataAccess.AddGALNELIXFilters(new List<Filter>
                {
                    ConvertToUserFiltersDBModel(filter.Filters.AtmosphericAbsorptionCompensation,
                    null,
                    string.Empty,
                    filter.SystemGroupArrayId,
                    "aac")
                });
            }

            foreach (var circuitGroup in filter.Filters.CircuitGroup)
            {
                _loudspeakersDataAccess.AddGALNELIXFilters(new List<Filter>
                {
                    ConvertToUserFiltersDBModel(circuitGroup.ThrowDistanceCompensation,
                    circuitGroup.Id,
                    circuitGroup.Name,
                    filter.SystemGroupArrayId,
                    "tdc")
                });

                // User filters are named by position within their circuit, as "uf1", "uf2" and so
                // on, which is the naming ConvertToUCFCircuitGroup and
                // UpdateFiltersInLocalArrayDTOCollection look for.
                int count = 1;

                foreach (var user in circuitGroup.User)
                {
                    _loudspeakersDataAccess.AddGALNELIXFilters(new List<Filter>
                    {
                    ConvertToUserFiltersDBModel(user,
                    circuitGroup.Id,
                    circuitGroup.Name,
                    filter.SystemGroupArrayId,
                    $"uf{count}")
                    });
                    count++;
                }
            }
        }
    }

    /// <summary>
    /// Builds a stored row from a DTO filter. The circuit id string is parsed with Convert.ToInt32,
    /// so it must be numeric or null.
    /// </summary>
    private Filter ConvertToUserFiltersDBModel(PredictionDTO.Ucf.Filter user, string cgId, string cgName, string systemGroupArrayId, string name)
    {
        var filters = new Filter()
        {
            SystemGroupArrayId = systemGroupArrayId,
            FilterName = name,
            IsEnabled = user.IsEnabled,
            CGId = Convert.ToInt32(cgId),
            CGName = cgName,
            Type = user.Type,
            Frequency = user.Frequency,
            Gain = user.Gain,
            QOrSlope = user.QOrSlope
        };

        return filters;
    }

    /// <summary>
    /// Looks up the loudspeaker, which must exist, and maps its Amplifier description text to the
    /// matching AmplificationType.
    /// </summary>
    public AmplificationType GetAmplificationType(string id)
    {
        return _loudspeakersDataAccess.GetLoudspeaker(id).Amplifier.GetValueFromDescription<AmplificationType>();
    }

    /// <summary>
    /// Each row replaces a filter in its cached array's UCF filters, chosen by FilterName. Rows for
    /// arrays that are not cached are skipped.
    /// </summary>
    public void UpdateFiltersInLocalArrayDTOCollection(List<Filter> galnelixFilters)
    {
        foreach (var galnelix in galnelixFilters)
        {
            NewACEArrayDTO arrayDTO;
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(galnelix.SystemGroupArrayId, out arrayDTO))
            {
                switch (galnelix.FilterName)
                {
                    case "aac":
                        {
                            arrayDTO.AceInput.UcfFilters.AtmosphericAbsorptionCompensation = galnelix;
                            break;
                        }

                    // The circuit is matched by comparing its Id string with CGId.ToString().
                    // Single requires exactly one such circuit in the cached DTO.
                    case "tdc":
                        {
                            arrayDTO.AceInput.UcfFilters.CircuitGroup
                                .Single(x => x.Id.Equals(galnelix.CGId.ToString())).ThrowDistanceCompensation = galnelix;
                            break;
                        }

                    // "uf1" and "uf2" write to user slots 0 and 1, which must already exist. Any
                    // other filter name matches no case and leaves the DTO unchanged.
                    case "uf1":
                        {
                            arrayDTO.AceInput.UcfFilters.CircuitGroup
                                .Single(x => x.Id.Equals(galnelix.CGId.ToString())).User[0] = galnelix;
                            break;
                        }

                    case "uf2":
                        {
                            arrayDTO.AceInput.UcfFilters.CircuitGroup
                                .Single(x => x.Id.Equals(galnelix.CGId.ToString())).User[1] = galnelix;
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Copies only DbValue and IsEnabled into the existing cached ASC object, so every other field
    /// and the object itself are kept.
    /// </summary>
    public void UpdateFiltersInLocalArrayDTOCollection(List<ArraySizeCompensation> ascFilters)
    {
        // update asc dto
        foreach (var asc in ascFilters)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(asc.SystemGroupArrayId, out var arrayDTO))
            {
                arrayDTO.AceInput.UcfFilters.ArraySizeCompensation.DbValue = asc.DbValue;
                arrayDTO.AceInput.UcfFilters.ArraySizeCompensation.IsEnabled = asc.IsEnabled;
            }
        }
    }

    /// <summary>
    /// Replaces the whole cache with the given arrays, keyed by Id. Limit states and master bypass
    /// values are not touched.
    /// </summary>
    public void ResetLocalArrayDTOOnUndoRedo(NewAceArraysDto arraysDTO)
    {
        _acousticsAndMechanicsData._arrayDTOCollection.Clear();
        arraysDTO.Arrays.ForEach(array => _acousticsAndMechanicsData._arrayDTOCollection.Add(array.Id, array));
    }

    /// <summary>
    /// For each linked array, the circuit group of the named unit is found, and the gain is written
    /// to every unit in that group. For example, with U1 and U2 in circuit 1 and U3 in circuit 2,
    /// passing U1 sets the gain of U1 and U2 and leaves U3 unchanged.
    /// </summary>
    public void UpdateCabinetGainInLocalArrayDTOCollection(List<string> linkedLoudspeakerIds, string unitId, double value)
    {
        foreach (string loudspeaker in linkedLoudspeakerIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(loudspeaker, out var arrayDto))
            {
                // Uses First, so every linked array in the cache must contain a unit with this id.
                var selectedUnit = arrayDto.AceInput.UnitsRelatives.First(x => x.Id.Equals(unitId));
                if (selectedUnit is not null)
                {
                    var circuitId = selectedUnit.Cgroup;
                    var circuitUnits = arrayDto.AceInput.UnitsRelatives.Where(x => x.Cgroup.Equals(circuitId));
                    foreach (var unit in circuitUnits)
                    {
                        unit.Gain = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes the gain of the matching unit only, with no spreading to its circuit group; a
    /// missing unit or array leaves the cache unchanged.
    /// </summary>
    public void UpdateCabinetGainForMeldavelInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetGain)
    {
        if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(loudspeakerId, out var arrayDto))
        {
            var unit = arrayDto.AceInput.UnitsRelatives.FirstOrDefault(x => x.Id.Equals(unitId));
            if (unit is not null)
            {
                unit.Gain = cabinetGain;
            }
        }
    }

    /// <summary>
    /// Sets the same gain on every unit of one cached array, whatever its circuit group.
    /// </summary>
    public void UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetGain)
    {
        if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(loudspeakerId, out var arrayDto))
        {
            foreach (var unit in arrayDto.AceInput.UnitsRelatives)
            {
                unit.Gain = cabinetGain;
            }
        }
    }

    /// <summary>
    /// Maps each unit id to its circuit group number. Duplicate unit ids would make Dictionary.Add
    /// throw.
    /// </summary>
    public Dictionary<string, int> GetCgroups(string uniqueMechanicalId)
    {
        var cgroups = new Dictionary<string, int>();
        var unitsRelativeAcoustic = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId);
        foreach (var unit in unitsRelativeAcoustic)
        {
            cgroups.Add(unit.Id, unit.Cgroup);
        }
        return cgroups;
    }

    /// <summary>
    /// Sets the delay on one unit only. The unit is looked up with First, so it must exist in a
    /// cached array.
    /// </summary>
    public void UpdateCabinetDelayInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetDelay)
    {
        if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(loudspeakerId, out var arrayDto))
        {
            var unit = arrayDto.AceInput.UnitsRelatives.First(x => x.Id.Equals(unitId));
            if (unit is not null)
            {
                unit.Delay = cabinetDelay;
            }
        }
    }

    public void UpdateCabinetDelayForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetDelay)
    {
        if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(loudspeakerId, out var arrayDto))
        {
            foreach (var unit in arrayDto.AceInput.UnitsRelatives)
            {
                unit.Delay = cabinetDelay;
            }
        }
    }

    public void UpdateCabinetDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, List<double> delays)
    {
        // Pairs ids and delays by position: every unit of the array at index i gets delays[i]. The
        // delays list must therefore be at least as long as the id list.
        for (int i = 0; i < systemGroupArrayIds.Count; i++)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(systemGroupArrayIds[i], out var arrayDto))
            {
                foreach (var unit in arrayDto.AceInput.UnitsRelatives)
                {
                    unit.Delay = delays[i];
                }
            }
        }
    }

    /// <summary>
    /// Converts the stored Orientation to a string with Convert.ToString.
    /// </summary>
    public string GetPositionOrientation(string id)
    {
        // The loudspeaker must exist, because GetLoudspeaker's result is dereferenced without a
        // check.
        return Convert.ToString(_loudspeakersDataAccess.GetLoudspeaker(id).Orientation);
    }

    public int GetNoOfSpeakers(string id)
    {
        return _loudspeakersDataAccess.GetLoudspeaker(id).NoOfCabinets;
    }

    /// <summary>
    /// Restores each cached unit's circuit group, delay and gain from the stored unit acoustics of
    /// the array's mechanical definition, matching units by id. Every cached unit must have a
    /// stored counterpart.
    /// </summary>
    public void UpdateCGInLocalArrayDTOCollection(List<string> linkedArrayIds)
    {
        foreach (var arrayId in linkedArrayIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(arrayId, out var arrayDto))
            {
                string uniqueMechanicalId = _loudspeakersDataAccess.GetLoudspeaker(arrayId).UniqueMechanicalId;
                var unitsRelativeAcoustic = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId);

                foreach (var unit in arrayDto.AceInput.UnitsRelatives)
                {
                    var unitRelative = unitsRelativeAcoustic.Find(x => x.Id == unit.Id);
                    unit.Cgroup = unitRelative.Cgroup;
                    unit.Delay = unitRelative.Delay;
                    unit.Gain = unitRelative.Gain;
                }
            }
        }
    }
    public void UpdatePositionInLocalArrayDTOCollection(LoudSpeakerDTO systemGroupArray, bool useTopPosition)
    {
        // The array must already be in the cache, because the indexer is used without a check.
        var systemGroupArrayToUpdate = _acousticsAndMechanicsData._arrayDTOCollection[systemGroupArray.GeneratedLoudSpeakerId];

        // Chooses between the stored top and bottom absolute positions; only PosX, PosY and PosZ
        // of the ACE input are changed.
        if (useTopPosition)
        {
            systemGroupArrayToUpdate.AceInput.PosX = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
            systemGroupArrayToUpdate.AceInput.PosY = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
            systemGroupArrayToUpdate.AceInput.PosZ = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
        }
        else
        {
            systemGroupArrayToUpdate.AceInput.PosX = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
            systemGroupArrayToUpdate.AceInput.PosY = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
            systemGroupArrayToUpdate.AceInput.PosZ = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
        }
    }

    /// <summary>
    /// Returns one entry per unit of the cached ACE output, keyed by unit id, with each headroom
    /// value rounded to one decimal. An array that is not cached gives an empty dictionary.
    /// </summary>
    public Dictionary<string, HeadroomModel> GetLimitIndicationDetails(string systemGroupArrayId)
    {
        Dictionary<string, HeadroomModel> headrooms = new Dictionary<string, HeadroomModel>();

        if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(systemGroupArrayId, out var arrayDTO))
        {
            var newUnitsAceOutput = arrayDTO.AceOutput.UnitsAce;

            foreach (var unitAce in newUnitsAceOutput)
            {
                headrooms.Add(unitAce.Id, new HeadroomModel
                {
                    UnitAceId = unitAce.Id,
                    HeadroomValues = unitAce.HeadroomValues.ToDictionary(x => x.Key, x => Math.Round(x.Value, 1)),
                    IsSubwoofer = unitAce.IsSubwoofer
                });
            }
        }

        return headrooms;
    }

    /// <summary>
    /// Does the same as DisableFilters, but on the cached DTO's UCF filters, so the change stays in
    /// the cache. Ids that are not cached are skipped.
    /// </summary>
    private void DisableFiltersInLocalArrayDTOCollection(List<string> impactedArrayIds)
    {
        foreach (var id in impactedArrayIds)
        {
            if (_acousticsAndMechanicsData._arrayDTOCollection.TryGetValue(id, out var arrayDTO))
            {
                arrayDTO.AceInput.UcfFilters.ArraySizeCompensation.IsEnabled = false;

                arrayDTO.AceInput.UcfFilters.AtmosphericAbsorptionCompensation.IsEnabled = false;
                foreach (var circuit in arrayDTO.AceInput.UcfFilters.CircuitGroup)
                {
                    circuit.ThrowDistanceCompensation.IsEnabled = false;
                    foreach (var userFilter in circuit.User)
                    {
                        userFilter.IsEnabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A missing entry leaves the out value at its default, so arrays with no stored bypass read as
    /// false.
    /// </summary>
    public bool GetMasterBypassValueFromLocal(string arrayId)
    {
        _acousticsAndMechanicsData._masterBypassCollection.TryGetValue(arrayId, out bool masterBypassValue);
        return masterBypassValue;
    }

    public bool UpdateMasterBypassInLocal(string arrayId, bool val)
    {
        // Stores the value whether or not the key exists, and returns the value now stored, which
        // is val.
        return _acousticsAndMechanicsData._masterBypassCollection.AddOrUpdate(arrayId, val, (key, value) => val);
    }

    /// <summary>
    /// Returns true only when an entry existed and was removed.
    /// </summary>
    public bool RemoveMasterBypassValueFromLocal(string arrayId)
    {
        return _acousticsAndMechanicsData._masterBypassCollection.TryRemove(arrayId, out var masterBypassValue);
    }

    public void RemoveMasterBypassValueFromLocal(List<string> arrayIds)
    {
        foreach (var arrayId in arrayIds)
        {
            _acousticsAndMechanicsData._masterBypassCollection.TryRemove(arrayId, out var masterBypassValue);
        }
    }

    /// <summary>
    /// Empties the bypass map only; cached DTOs whose filters were already turned off stay turned
    /// off.
    /// </summary>
    public void ClearMasterBypassValueFromLocal()
    {
        _acousticsAndMechanicsData._masterBypassCollection.Clear();
    }

    /// <summary>
    /// If the source array has no entry, false is stored for the linked array, so it always ends up
    /// with an explicit entry.
    /// </summary>
    public void CopyMasterBypassValueInLocal(string systemGroupArrayId, string linkedSystemGroupArrayId)
    {
        _acousticsAndMechanicsData._masterBypassCollection.TryGetValue(systemGroupArrayId, out var masterBypass);
        UpdateMasterBypassInLocal(linkedSystemGroupArrayId, masterBypass);
    }

    /// <summary>
    /// Passes the unique mechanical id straight through to the loudspeaker data access.
    /// </summary>
    public List<PresetsAndCircuitGroup> GetPresetAndCircuitGroupUsingUniqueMechId(string uniqueMechanicalId)
    {
        return _loudspeakersDataAccess.GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
    }
}
