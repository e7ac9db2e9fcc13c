/*
 * Exposes the properties of one loudspeaker array and its system group, read from a snapshot that
 * Initialize builds and most getters then use. Initialize resolves the array by its system-group
 * array id, then pulls statistics, frame options, units, circuits and mechanical configs by the
 * unique mechanical id into a Snapshot held in _data. Getters wrapped in Execute return the type's
 * default when _data is null or the lambda throws. The rest read _data directly, so Initialize
 * must have returned true before they are called. A few getters also query the loudspeaker data
 * access or the acoustics API directly.
 */
using CommonSgfEnums;
using Common;
using Infrastructure.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Settings;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.AppData;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers;
public class ArraysInfoDataAccess : IArraysInfoDataAccess
{
    protected readonly IPredictionAccousticsAPIs _predictionAcousticsAPI;
    protected readonly IPredictionData _predictionData;
    /// <summary>
    /// Suffix appended to a product id in GetBoxTypes when the unit is a rear unit, so product "A"
    /// becomes "A_C".
    /// </summary>
    private const string REAR_EXTENSION_CODE = "_C";
    protected ILoudspeakersDataAccess _loudspeakerDataAccess;
    protected IProjectSettingsDataAccess _projectSettingsDataAccess;
    /// <summary>
    /// Null until Initialize succeeds and again after Uninitialize; it is the single shared state
    /// that every getter reads.
    /// </summary>
    protected Snapshot _data;

    public ArraysInfoDataAccess(IPredictionData predictionData, IPredictionAccousticsAPIs predictionAcousticsAPI, ILoudspeakersDataAccess loudspeakerDataAccess, IProjectSettingsDataAccess projectSettingsDataAccess)
    {
        _predictionData = predictionData;
        _predictionAcousticsAPI = predictionAcousticsAPI;
        _loudspeakerDataAccess = loudspeakerDataAccess;
        _projectSettingsDataAccess = projectSettingsDataAccess;
    }

    /// <summary>
    /// Returns false and leaves _data null when no loudspeaker matches systemGroupArrayId, because
    /// Uninitialize runs first and the snapshot is only built inside the found branch.
    /// </summary>
    public bool Initialize(string uniqueMechanicalId, string systemGroupArrayId)
    {
        Uninitialize();

        var loudspeaker = _loudspeakerDataAccess.GetLoudspeaker(systemGroupArrayId); ;
        if (loudspeaker is not null)
        {
            _data = new();
            _data.Units = _predictionData.Units;
            _data.ArrayStatistics = _loudspeakerDataAccess.GetArrayStatistics(uniqueMechanicalId);
            _data.ArrayFrameOptions = _loudspeakerDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            _data.SystemGroupArrays = _loudspeakerDataAccess.GetLoudspeaker(systemGroupArrayId);
            _data.SystemGroup = _loudspeakerDataAccess.GetSystemGroup(loudspeaker.SystemGroupId);
            // The three unit lists are sorted by the key HelperMethods.PadNumbers derives from
            // each id, so later positional reads see a stable order.
            _data.Speakers = _loudspeakerDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId).OrderBy(d => HelperMethods.PadNumbers(d.Id)).ToList();
            _data.AcousticUnits = _loudspeakerDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId).OrderBy(m => HelperMethods.PadNumbers(m.AcousticUnitId)).ToList();
            _data.CircuitGroupInfos = _loudspeakerDataAccess.GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(m => HelperMethods.PadNumbers(m.AcousticUnitId)).ToList();
            _data.MechanicalUnits = _loudspeakerDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            // Takes the venue name of the first project whose file path and venue name are both
            // non-blank, or an empty string when there is none.
            _data.ProjectName = _predictionData.Projects.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.FilePath) && !string.IsNullOrWhiteSpace(p.VenueName))?.VenueName ?? string.Empty;
            _data.MechanicalUnitConfigs = _loudspeakerDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId);
            _data.ArrayInputsToME = _loudspeakerDataAccess.GetArrayInputsMechanical(uniqueMechanicalId);
        }

        return _data is not null;
    }

    public void Uninitialize()
    {
        _data = null;
    }

    public bool IsImperial()
    {
        // True when any selected unit entry has Id 2; false also when the snapshot is missing, via
        // Execute.
        return Execute(data => data.Units.Any(u => u.IsSelected && u.Id == 2));
    }

    public float GetArrayAttachmentSpan()
    {
        return Execute(data => data.ArrayStatistics?.AttachmentSpan ?? 0);
    }

    public float GetArrayHeight()
    {
        return Execute(data => data.ArrayStatistics?.ArrayHeight ?? 0);
    }

    /// <summary>
    /// The result is the group span: spacing times the gaps between loudspeakers, plus the width
    /// term from GetWidthForLengthProperty. For example, spacing 2.5 with 4 loudspeakers and a
    /// width term of 0.6 gives 2.5 * 3 + 0.6 = 8.1, which is then truncated.
    /// </summary>
    public string GetArrayLength()
    {
        //Only when Layout Method is set to "Auto"
        if (!IsLayoutAuto())
            return string.Empty;

        var groupId = Execute(data => data.SystemGroup.SystemGroupId);
        // Arrays are ordered by the PadNumbers key of their generated id, so First and Last are
        // the two ends of the row.
        var arrays = _loudspeakerDataAccess.GetArraysInGroup(groupId).OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId));

        float widthForLengthProperty = GetWidthForLengthProperty(arrays.FirstOrDefault().UniqueMechanicalId,
                                                                 arrays.LastOrDefault().UniqueMechanicalId);

        var length = _data.SystemGroup.LoudSpeakerSpacing * (_data.SystemGroup.NoOfLoudSpeakers - 1) + widthForLengthProperty;
        var value = DoubleExtensions.TruncateValue(length);

        return ((float)value).ToString();
    }

    /// <summary>
    /// With one array at both ends, the current array's full width is used. Otherwise it adds half
    /// the first array's width and half the last array's width, so widths 0.8 and 0.6 give 0.4 +
    /// 0.3 = 0.7.
    /// </summary>
    private float GetWidthForLengthProperty(string firstArrayIdUniqueMechanicalId, string lastArrayIdUniqueMechanicalId)
    {
        var arrayStatistics = _data.ArrayStatistics;
        if (firstArrayIdUniqueMechanicalId == lastArrayIdUniqueMechanicalId)
        {
            return arrayStatistics.Width;
        }
        else
        {
            var firstArrayStatistics = _loudspeakerDataAccess.GetArrayStatistics(firstArrayIdUniqueMechanicalId);
            var lastArrayStatistics = _loudspeakerDataAccess.GetArrayStatistics(lastArrayIdUniqueMechanicalId);
            return firstArrayStatistics.Width / 2 + lastArrayStatistics.Width / 2;
        }
    }

    public float GetArrayDepth()
    {
        return Execute(data => data.ArrayStatistics?.ArrayDepth ?? 0);
    }

    public float? GetArrayFrontPointLoad()
    {
        return Execute(data => data.ArrayStatistics?.FrontLoad);
    }

    public float? GetArrayRearPointLoad()
    {
        return Execute(data => data.ArrayStatistics?.RearLoad);
    }

    public float GetArrayTotalWeight()
    {
        return Execute(data => data.ArrayStatistics?.TotalWeight ?? 0);
    }

    /// <summary>
    /// A zero limit, whether it comes from the statistics or from Execute failing, falls back to
    /// the system capacity for this group's system and configuration.
    /// </summary>
    public float GetLoadLimit()
    {
        float loadLimit = Execute(data => data.ArrayStatistics?.LoadLimit ?? 0);

        //If array load limit value is not set from the mechanical engine for unloaded arrays - try fetching data from supported file.
        if (loadLimit is 0)
        {
            loadLimit = _predictionAcousticsAPI.GetSystemCapacity(_data.SystemGroup.LoudSpeakerSystemId, _data.SystemGroup.Configuration);
        }

        return loadLimit;
    }

    public float GetCableWeight()
    {
        return Execute(data => data.ArrayFrameOptions?.CableWeight ?? 0);
    }

    public int GetSuspensionMode()
    {
        return Execute(data => data.ArrayFrameOptions?.SuspensionMode ?? 0);
    }

    public int GetSuspensionPointType()
    {
        return Execute(data => (int)(data.ArrayFrameOptions?.SuspensionPoints ?? 0));
    }

    public string GetExtensionBarPosition()
    {
        var result = string.Empty;

        var mechanicalUnitConfig = GetMechanicalUnitConfig();

        if (mechanicalUnitConfig is not null)
        {
            result = mechanicalUnitConfig.ExtBarPosition;
        }

        return result;
    }

    public string GetHornOrientation()
    {
        // Returns the enum member's name as text, or an empty string for Unknown.
        var horizontalPattern = _data.SystemGroupArrays.HornOrientation;

        if (horizontalPattern is HornOrientation.Unknown)
            return string.Empty;

        return Convert.ToString(horizontalPattern);
    }

    /// <summary>
    /// Has three outcomes: empty when no acoustic unit in this array is caster-supported, "Yes"
    /// when the array's product ids include the system's CasterSubwoofer unit, and "No" otherwise.
    /// </summary>
    public string GetCaster()
    {
        var arrayAcousticUnitList = _predictionAcousticsAPI.GetAllAcousticUnitsOfArray(_data.SystemGroup.LoudSpeakerSystemId, _data.SystemGroup.Configuration);
        var selfPowerMechanical = arrayAcousticUnitList.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer));
        var casterSupportedSpeakersIn8100 = arrayAcousticUnitList.Where(x => x.IsCasterSupported).Select(x => x.ProductId).ToList();

        var inArrayExistsInCasterSupportedList = _data.AcousticUnits.Exists(x => casterSupportedSpeakersIn8100.Contains(x.ProductId));

        if (inArrayExistsInCasterSupportedList)
        {
            List<string> productIdsInThisArrayList = _data.AcousticUnits.Select(x => x.ProductId).Distinct().ToList();

            // When the system has no CasterSubwoofer unit, Contains receives null, so the answer
            // is "No" unless some product id in the array is null.
            bool hasCustomCasterConfiguration = productIdsInThisArrayList.Contains(selfPowerMechanical?.ProductId);

            var isCasterSupported = hasCustomCasterConfiguration ? "Yes" : "No";

            return isCasterSupported;
        }

        return string.Empty;
    }

    /// <summary>
    /// A single config is returned as is. With several, the first one with a positive ExtBarCount
    /// wins. An empty list, or one where no config has an extension bar, yields null, and the
    /// callers turn that into an empty or null result.
    /// </summary>
    private MechanicalUnitConfig GetMechanicalUnitConfig()
    {
        MechanicalUnitConfig mechanicalUnitConfig = null;

        if (_data.MechanicalUnitConfigs.Count == 1)
        {
            mechanicalUnitConfig = _data.MechanicalUnitConfigs.FirstOrDefault();
        }
        else
        {
            foreach (var unitConfig in _data.MechanicalUnitConfigs)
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


    /// <summary>
    /// Returns the chosen config's ExtBarOrientation, or null when GetMechanicalUnitConfig finds no
    /// config.
    /// </summary>
    public int? GetExtensionBarLocation()
    {
        int? result = null;

        var mechanicalUnitConfig = GetMechanicalUnitConfig();

        if (mechanicalUnitConfig is not null)
        {
            result = mechanicalUnitConfig.ExtBarOrientation;
        }

        return result;
    }

    public string GetFrameOrientation()
    {
        var result = string.Empty;

        var mechanicalUnitConfig = GetMechanicalUnitConfig();

        if (mechanicalUnitConfig is not null)
        {
            result = mechanicalUnitConfig.FrameOrientationDisplayValue;
        }

        return result;
    }

    public string GetTopFrame()
    {
        return Execute(data => data.ArrayFrameOptions?.ArrayFrameType ?? string.Empty);
    }

    public string GetBottomFrameType()
    {
        return Execute(data => data.ArrayFrameOptions?.PullbackFrame ?? string.Empty);
    }

    public string GetArrayType()
    {
        return _data.SystemGroup.Configuration;
    }

    public string GetGroupName()
    {
        return Execute(data => data.SystemGroup?.SystemGroupName ?? string.Empty);
    }

    /// <summary>
    /// Keeps the speaker order set in Initialize and adds one entry per speaker, so duplicate
    /// product ids stay duplicated.
    /// </summary>
    public List<string> GetBoxTypes()
    {
        List<string> boxTypes = new();
        var speakers = GetSpeakers();
        if (speakers is not null && speakers.Any())
        {
            foreach (var u in speakers)
            {
                // IsRear goes through Convert.ToBoolean, so it is read as a boolean whatever type
                // it is stored as.
                if (Convert.ToBoolean(u.IsRear))
                {
                    boxTypes.Add(u.ProductId + REAR_EXTENSION_CODE);
                }
                else
                {
                    boxTypes.Add(u.ProductId);
                }
            }
        }

        return boxTypes;
    }

    public List<int> GetCircuiting()
    {
        // Only circuits with a non-blank name are kept, and their ids become zero-based, so
        // CircuitId 3 becomes 2.
        return Execute(data => data.CircuitGroupInfos.Where(m => !string.IsNullOrWhiteSpace(m.CircuitName)).Select(m => m.CircuitId - 1).ToList());
    }

    public List<string> GetPinPositions()
    {
        // Sorted by Position, not by the id order used when loading, so the list follows the
        // physical stacking order.
        return Execute(data => data.Speakers.OrderBy(m => m.Position).Select(m => m.PinPosition.ToString()).ToList());
    }

    public string GetFrontAttachmentPoint()
    {
        var mechanicalUnitsInputToME = GetMechanicalUnitConfig();
        // The suspension point comes from the mechanical unit whose id matches the config
        // GetMechanicalUnitConfig chose. It is empty when there is no config or no matching unit.
        var attachmentPoint = mechanicalUnitsInputToME is null ? null : Execute(data => data.MechanicalUnits.FirstOrDefault(m => m.MechanicalUnitId == mechanicalUnitsInputToME.MechanicalUnitId)?.FrontSuspensionPoint);
        return attachmentPoint is null ? string.Empty : Convert.ToString(attachmentPoint);
    }

    public string GetRearAttachmentPoint()
    {
        var mechanicalUnitsInputToME = GetMechanicalUnitConfig();
        var attachmentPoint = mechanicalUnitsInputToME is null ? null : Execute(data => data.MechanicalUnits.FirstOrDefault(m => m.MechanicalUnitId == mechanicalUnitsInputToME.MechanicalUnitId)?.RearSuspensionPoint);
        return attachmentPoint is null ? string.Empty : Convert.ToString(attachmentPoint);
    }

    public string GetProjectName()
    {
        return Execute(data => data.ProjectName);
    }

    public string GetProjectDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// Truncated through DoubleExtensions.TruncateValue before formatting, the same way
    /// GetArrayLength truncates its result.
    /// </summary>
    public string GetSpacing()
    {
        var loudSpeakerSpacing = DoubleExtensions.TruncateValue(_data.SystemGroup.LoudSpeakerSpacing);
        return loudSpeakerSpacing.ToString();
    }

    public string GetSpacingMethod()
    {
        return _data.SystemGroup.SpacingMethod;
    }

    /// <summary>
    /// As in GetArrayLength, this returns empty unless the layout is Auto. The extra length depends
    /// on SpacingMethod: "Center to Center" adds the sum of the left half and right half computed
    /// from the two end arrays. Any other method adds the full width of every array, so three
    /// arrays of width 1 with spacing 2 give 2 * 2 + 3 = 7.
    /// </summary>
    protected string GetMeldavelArrayLength()
    {
        //Only when Layout Method is set to "Auto"
        if (!IsLayoutAuto())
            return string.Empty;

        var groupId = Execute(data => data.SystemGroup.SystemGroupId);
        var arrays = _loudspeakerDataAccess.GetArraysInGroup(groupId).OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId));

        double result;

        if (_data.SystemGroup.SpacingMethod == "Center to Center")
        {
            var getSumOfLeftHalfAndRightHalf = ArrayInfoCalc.GetSumOfLeftHalfAndRightHalf(arrays.FirstOrDefault().GeneratedLoudSpeakerId, arrays.LastOrDefault().GeneratedLoudSpeakerId);
            result = ((_data.SystemGroup.NoOfLoudSpeakers - 1) * _data.SystemGroup.LoudSpeakerSpacing) + getSumOfLeftHalfAndRightHalf;
        }
        else
        {
            float totalWidth = 0;

            foreach (var arrayId in arrays)
            {
                totalWidth += ArrayInfoCalc.GetWidthOfArray(arrayId.GeneratedLoudSpeakerId);
            }

            result = ((_data.SystemGroup.NoOfLoudSpeakers - 1) * _data.SystemGroup.LoudSpeakerSpacing) + totalWidth;
        }
        var value = DoubleExtensions.TruncateValue(result);
        return value.ToString();
    }

    public bool IsLayoutAuto()
    {
        // Compares the stored method text with the description attribute of the Auto enum member,
        // so the two strings must match exactly.
        return _data.SystemGroup.Method == EnumHelper.GetEnumDescription(SystemGroupConstants.Method.Auto);
    }

    private List<UnitsRelativeAcoustics> GetSpeakers()
    {
        return Execute(data => data.Speakers);
    }

    /// <summary>
    /// Catches every exception and returns default(T): 0, false, null, or null for a nullable
    /// float. Callers cannot tell a failure from a real default value.
    /// </summary>
    protected T Execute<T>(Func<Snapshot, T> action)
    {
        try
        {
            return action(_data);
        }
        catch
        {
            return default;
        }
    }

    public string GetSeriesType()
    {
        // Keeps only the first space-separated word of the series name, so "X Series" gives "X".
        var SeriesName = _predictionAcousticsAPI.GetSeriesNameByArrayId(_data.SystemGroup.LoudSpeakerSystemId);
        return SeriesName.Split(' ').FirstOrDefault();
    }

    public double GetMinPullBackLoad()
    {
        // Returns -1 when SuspensionMode is not 2, and the minimum pull-back load from the
        // statistics only when it is 2.
        return _data.ArrayFrameOptions.SuspensionMode == 2 ? _data.ArrayStatistics.MinPullBackLoad : -1;
    }

    public int HasPullBack()
    {
        // Uses the same mode test as GetMinPullBackLoad: -1 when the mode is not 2, otherwise
        // Pullback converted to an integer.
        return _data.ArrayFrameOptions.SuspensionMode == 2 ? Convert.ToInt32(_data.ArrayFrameOptions.Pullback) : -1;
    }

    /// <summary>
    /// Get AZIMUTH value for Horizontal Angle in UI
    /// </summary>
    public double GetHAngleUI(double arrayHAngle)
    {
        SystemGroupDTO systemGroupDTO = _data.SystemGroup;
        // Adds the group's orientation angle to the array angle before wrapping, so an array angle
        // of 170 with an orientation of 30 gives 200, which ComputeAngle turns into -160.
        double azimuthHAngle = ComputeAngle(arrayHAngle + systemGroupDTO.OrientationAngle);
        return azimuthHAngle;
    }

    /// <summary>
    /// Find Angle for the UI Context
    /// </summary>
    private static double ComputeAngle(double angle)
    {
        if (angle > 180)
        {
            angle -= 360;
        }
        else if (angle < -180)
        {
            angle += 360;
        }
        return angle;
    }

    /// <summary>
    /// Holds everything Initialize loads for one array, so repeated getter calls do not query the
    /// data access again.
    /// </summary>
    protected class Snapshot
    {
        public List<Units> Units { get; set; }
        public OtherDetails ArrayStatistics { get; set; }
        public ArrayFrameOptionsDTO ArrayFrameOptions { get; set; }
        public LoudSpeakerDTO SystemGroupArrays { get; set; }
        public SystemGroupDTO SystemGroup { get; set; }
        public List<UnitsRelativeAcoustics> Speakers { get; set; }
        public List<MechanicalUnitsInputToME> MechanicalUnits { get; set; }
        public List<AcousticUnitsInputToME> AcousticUnits { get; set; }
        public List<AcousticUnitCircuitGroupModel> CircuitGroupInfos { get; set; }
        public string ProjectName { get; set; }
        public List<MechanicalUnitConfig> MechanicalUnitConfigs { get; set; }
        public ArrayInputsMechanical ArrayInputsToME { get; set; }
        public List<LoudSpeakerDTO> AllArraysInSystemGroup { get; set; }
    }
}
