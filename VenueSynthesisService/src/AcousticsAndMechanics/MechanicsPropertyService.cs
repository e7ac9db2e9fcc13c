/*
 * Applies a single edited mechanical property of a loudspeaker array and builds the lists of
 * allowed values shown for those properties. UpdatePropertyTransaction resolves the asset's unique
 * mechanical id and sends the property to a key-specific handler. Handlers write frame options and
 * mechanical unit configs through the mechanics service and data access, usually recomputing
 * dependent defaults from the array frame. The transaction then refreshes ME data for every
 * mechanical id in the asset's system group. Most handlers branch on the group's configuration
 * (suspended, point source or other), and the read-side methods build option dictionaries for
 * suspended, point-source and ground-stack arrays.
 */
using Utilities;
using System.Collections.Generic;
using System.Reflection;
using System;
using VenueSynthesisService.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using PredictionDTO.Mechanics;
using PredictionSystems.Interfaces;
using PredictionDTO.ArrayTemplate;
using PredictionSystems;
using PredictionDTO;
using static PredictionSystems.ArrayFrame;
using CommonSgfEnums;
using static Utilities.StatusCheck;
using PredictionDTO.FEResponse;
using System.Linq;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Stateless apart from its injected collaborators, so each call reads the current stored state
    /// and writes it back; no values are cached between calls.
    /// </summary>
    public class MechanicsPropertyService : IMechanicsPropertyService
    {
        /// <summary>
        /// Main collaborator for mechanical state: resolves unique mechanical ids, performs bulk
        /// writes of frame options and unit configs, and updates ME inputs and data.
        /// </summary>
        private readonly IMechanicsService _mechanicsService;
        private readonly IAppSettingsService _appSettingsService;
        /// <summary>
        /// Direct table access, used where a single frame-option column is written or where stored
        /// frame options are read before they change.
        /// </summary>
        private readonly IMechanicsDataAccess _mechanicsDataAccess;
        /// <summary>
        /// Classifies a configuration as suspended or point source and supplies point-source
        /// systems, suspension-mode lists and suspension-point lists.
        /// </summary>
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly ILoudSpeakerPositionPropertyService _loudSpeakerPositionPropertyService;
        private readonly ILoudSpeakerCabinetsPropertyService _loudSpeakerCabinetsPropertyService;
        /// <summary>
        /// Resolves a system group from either a system group id or a loudspeaker id, and lists the
        /// loudspeakers in a group.
        /// </summary>
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        public MechanicsPropertyService(IMechanicsService mechanicsService, IAppSettingsService appSettingsService, IMechanicsDataAccess mechanicsDataAccess, IPredictionAccousticsAPIs predictionAccousticsAPIs, IArraySystemsService arraySystemsService, ILoudSpeakerPositionPropertyService loudSpeakerPositionPropertyService, ILoudSpeakerCabinetsPropertyService loudSpeakerCabinetsPropertyService, ILoudspeakersDataAccess acousticsDataAccess)
        {
            _mechanicsService = mechanicsService;
            _appSettingsService = appSettingsService;
            _mechanicsDataAccess = mechanicsDataAccess;
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
            _arraySystemsService = arraySystemsService;
            _loudSpeakerPositionPropertyService = loudSpeakerPositionPropertyService;
            _loudSpeakerCabinetsPropertyService = loudSpeakerCabinetsPropertyService;
            _loudspeakersDataAccess = acousticsDataAccess;
        }
        /// <summary>
        /// Returns Success only if the property handler and the ME refresh loop finish without
        /// throwing and the tracked ME status is a success; any exception is logged and Failure is
        /// returned. The property is written first and ME data is refreshed afterwards, so
        /// FetchAndUpdateMEData and ShouldSetAnglesUpdated see the new stored values.
        /// </summary>
        public Status UpdatePropertyTransaction(string assetId, KeyValuePair<string, string> property)
        {
            Status status = Status.Failure;
            try
            {
                string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);
                // Passed by ref because the suspension-point and frame-type handlers may
                // re-resolve the mechanical id for point-source systems.
                UpdateProperty(assetId, property, ref uniqueMechanicalId);
                string systemGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
                // Collected into a HashSet so each mechanical id in the group is refreshed once
                // even if the service returns it more than once.
                HashSet<string> allMechanicalIdsInSystemGroup = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId).ToHashSet();

                // Starts as Success, so a group with no mechanical ids still gives an overall
                // Success.
                Status trackMEUpdate = Status.Success;
                foreach (string mechanicalId in allMechanicalIdsInSystemGroup)
                {
                    // First() throws when a mechanical id has no loudspeakers; the exception is
                    // caught below and the method returns Failure.
                    IEnumerable<string> loudspeakerIds = _mechanicsDataAccess.GetLoudspeakerIdsWithSameUniqueMechId(mechanicalId);
                    // Evaluated per mechanical id, because the decision depends on that id's
                    // stored suspension points.
                    bool setAnglesUpdated = ShouldSetAnglesUpdated(property, mechanicalId);
                    trackMEUpdate = _mechanicsService.FetchAndUpdateMEData(loudspeakerIds, loudspeakerIds.First(), mechanicalId, property, setAnglesUpdated);
                }
                if (trackMEUpdate.IsSuccess())
                {
                    status = Status.Success;
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return status;
        }
        /// <summary>
        /// Routes by exact, case-sensitive property key; an unknown key changes nothing here, but
        /// the transaction still refreshes ME data for the group.
        /// </summary>
        private void UpdateProperty(string assetId, KeyValuePair<string, string> property, ref string uniqueMechanicalId)
        {
            switch (property.Key)
            {
                case "arrayFrameAngle":
                    OnFrameAngleChange(assetId, property.Value);
                    break;
                case "addCableWeight":
                    OnCableWeightChange(uniqueMechanicalId, property);
                    break;
                case "suspensionMode":
                    OnSuspensionModeChange(assetId, uniqueMechanicalId, property);
                    break;
                case "suspensionPoint":
                    OnSuspenstionPointChange(assetId, ref uniqueMechanicalId, property);
                    break;
                case "arrayFrameType":
                    OnFrameTypeChange(assetId, ref uniqueMechanicalId, property);
                    break;
                case "extensionBarLocation":
                    OnExtBarLocationChange(uniqueMechanicalId, property);
                    break;
                case "extensionBarPosition":
                    OnExtBarPositionChange(uniqueMechanicalId, property);
                    break;
                case "frameOrientation":
                    OnFrameOrientationChange(uniqueMechanicalId, property);
                    break;
                case "pullBackFrame":
                    OnPullbackFrameChange(uniqueMechanicalId, property);
                    break;
                case "pullBack":
                    OnPullbackChange(uniqueMechanicalId, property);
                    break;
                case "PickPoint":
                    OnPickPointChange(uniqueMechanicalId, property);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stores the pick point and, when its label ends in a letter, copies that letter in upper
        /// case as the extension bar position. For example "3b" stores "3b" and sets position "B",
        /// while "3" only stores the value. This reverses the label-plus-position combination built
        /// by GetPickPointValues.
        /// </summary>
        private void OnPickPointChange(string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            _mechanicsDataAccess.UpdateArrayFrameOptionsTable(uniqueMechanicalId, property.Key, property.Value);
            string pickPoint = property.Value;
            if (!string.IsNullOrEmpty(pickPoint))
            {
                char lastChar = pickPoint[^1];
                if (char.IsLetter(lastChar))
                {
                    string extBarPosition = lastChar.ToString().ToUpper();
                    _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, new Dictionary<string, string>
                    {
                        { "extensionBarPosition", extBarPosition }
                    });
                }
            }
        }
        /// <summary>
        /// Stores the pull-back choice first, then recomputes the default suspension points so they
        /// match it.
        /// </summary>
        private void OnPullbackChange(string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            _mechanicsService.UpdatePullBackInArrayFrameOptions(uniqueMechanicalId, property.Value);
            _mechanicsService.UpdateDefaultSuspensionPoints(uniqueMechanicalId);
        }
        /// <summary>
        /// Suspended and point-source systems treat the frame angle as the vertical angle of the
        /// group. Any other configuration writes it as the base plate angle of the mechanical unit
        /// that carries the array frame.
        /// </summary>
        private void OnFrameAngleChange(string assetId, string propertyValue)
        {
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(assetId);
            if (_predictionAcousticsAPIs.IsSuspendedSystem(systemGroup.Configuration) || _predictionAcousticsAPIs.IsPointSourceSystem(systemGroup.Configuration))
            {
                _loudSpeakerPositionPropertyService.HandleVAngleChange(systemGroup.SystemGroupId, assetId, propertyValue);
            }
            else
            {
                string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);
                MechanicalUnitConfig? mechanicalUnitConfig = _mechanicsService.GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
                if (mechanicalUnitConfig != null)
                {
                    _loudSpeakerCabinetsPropertyService.UpdateBasePlateAngle(Convert.ToDouble(propertyValue), uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId);
                }
            }
        }
        /// <summary>
        /// Converts the entered weight from pounds to kilograms when the app setting asks for unit
        /// conversion, and stores it unchanged otherwise. A non-numeric value throws only when
        /// conversion is on.
        /// </summary>
        private void OnCableWeightChange(string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            string value = _appSettingsService.UnitConversionRequired() ? DoubleExtensions.ConvertPoundsToKg(Convert.ToDouble(property.Value)).TruncateValue().ToString() : property.Value;
            _mechanicsDataAccess.UpdateArrayFrameOptionsTable(uniqueMechanicalId, property.Key, value);
        }
        /// <summary>
        /// Only suspended systems react. The new mode selects a SuspendedArray, and its default
        /// suspension type and default frame cascade into every dependent frame option and ME
        /// config. Finally pull-back is reset to "No".
        /// </summary>
        private void OnSuspensionModeChange(string assetId, string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            Dictionary<string, string> propertyUpdate = new Dictionary<string, string>();
            Dictionary<string, string> propertyUpdateMEConfig = new Dictionary<string, string>();
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(assetId);
            string configuration = systemGroup.Configuration;
            if (_predictionAcousticsAPIs.IsSuspendedSystem(configuration))
            {
                // The value must be a ModeType member name; Enum.Parse throws ArgumentException
                // otherwise, and the transaction then returns Failure.
                SuspendedArray suspendedArray = _mechanicsService.GetSuspendedArray(uniqueMechanicalId, systemGroup.LoudSpeakerSystemId, configuration, (int)(ModeType)Enum.Parse(typeof(ModeType), property.Value));
                ArrayFrameSuspensionType suspensionPoint = suspendedArray.DefaultSuspensionType;
                propertyUpdate.Add(property.Key, property.Value);
                // Stores the enum name of the default suspension type. The incoming
                // suspension-point value, by contrast, arrives as a description (see
                // OnSuspenstionPointChange).
                propertyUpdate.Add("suspensionPoint", suspensionPoint.ToString());
                string arrayFrameType = suspendedArray.GetDefaultArrayFrameName(suspensionPoint);
                propertyUpdate.Add("arrayFrameType", arrayFrameType);
                // Adds the frame's default extension bar and orientation values, bar count and
                // bottom-frame data to the two dictionaries. The keys added here must not already
                // be present, because Dictionary.Add throws on a duplicate key.
                GetFrameOptions(propertyUpdate, propertyUpdateMEConfig, suspendedArray, suspensionPoint, arrayFrameType, out string arrayFrameId, out bool hasPullBack, out int? frameBarCount);
                // Frame options are written before unit configs and ME input, so the later calls
                // see the new frame.
                _mechanicsService.BulkUpdateArrayFrameOptions(uniqueMechanicalId, propertyUpdate);
                _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
                _mechanicsService.UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, hasPullBack);
                _mechanicsService.UpdateMechanicalInputToMe(uniqueMechanicalId, suspensionPoint, arrayFrameId, frameBarCount);
                _mechanicsService.UpdatePullBackInArrayFrameOptions(uniqueMechanicalId, "No");
            }
        }
        /// <summary>
        /// The incoming value is a suspension-point description and is converted to the enum, then
        /// stored as its name. The frame type is reset to the default for that suspension point and
        /// its options follow. The suspension mode is kept from the stored options.
        /// </summary>
        private void OnSuspenstionPointChange(string assetId, ref string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            Dictionary<string, string> propertyUpdate = new Dictionary<string, string>();
            Dictionary<string, string> propertyUpdateMEConfig = new Dictionary<string, string>();
            ArrayFrameOptionsDTO arrayFrameOptions = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(assetId);
            string configuration = systemGroup.Configuration;
            if (_predictionAcousticsAPIs.IsSuspendedSystem(configuration))
            {
                // Reuses the stored suspension mode, so only the suspension point and frame
                // change.
                SuspendedArray suspendedArray = _mechanicsService.GetSuspendedArray(uniqueMechanicalId, systemGroup.LoudSpeakerSystemId, configuration, arrayFrameOptions.SuspensionMode);
                ArrayFrameSuspensionType suspensionPoints = Utilities.EnumHelper.GetValueFromDescription<ArrayFrameSuspensionType>(property.Value);
                propertyUpdate.Add(property.Key, suspensionPoints.ToString());
                string arrayFrameType = suspendedArray.GetDefaultArrayFrameName(suspensionPoints);
                propertyUpdate.Add("arrayFrameType", arrayFrameType);
                GetFrameOptions(propertyUpdate, propertyUpdateMEConfig, suspendedArray, suspensionPoints, arrayFrameType, out string arrayFrameId, out bool hasPullBack, out int? frameBarCount);
                _mechanicsService.BulkUpdateArrayFrameOptions(uniqueMechanicalId, propertyUpdate);
                _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
                _mechanicsService.UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, hasPullBack);
                _mechanicsService.UpdateMechanicalInputToMe(uniqueMechanicalId, suspensionPoints, arrayFrameId, frameBarCount);
            }
            else
            {
                // Point-source systems have no stored ME config defaults here, so
                // propertyUpdateMEConfig is written empty.
                if (_predictionAcousticsAPIs.IsPointSourceSystem(configuration))
                {
                    PointSource pointSource = _predictionAcousticsAPIs.GetPointSourceSystem(systemGroup.LoudSpeakerSystemId);
                    ArrayFrameSuspensionType suspensionPoints = Utilities.EnumHelper.GetValueFromDescription<ArrayFrameSuspensionType>(property.Value);
                    propertyUpdate.Add(property.Key, suspensionPoints.ToString());
                    string arrayFrameType = pointSource.GetDefaultArrayFrameName(suspensionPoints);
                    propertyUpdate.Add("arrayFrameType", arrayFrameType);
                    GetFrameOptionsForPointSource(propertyUpdate, pointSource, suspensionPoints, arrayFrameType, out string arrayFrameId, out bool hasPullBack, out int? frameBarCount);
                    List<string> loudspeakerIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.SystemGroupId);
                    // Each loudspeaker in the group gets its rotation angle reset to "0" before
                    // the new frame is stored.
                    foreach (string loudspeakerId in loudspeakerIds)
                    {
                        _loudSpeakerPositionPropertyService.HandleRAngleChange(systemGroup.SystemGroupId, loudspeakerId, "0");
                    }
                    // Re-resolved after the rotation reset, and written back through ref, so the
                    // writes below and the caller use the id the asset resolves to at this point.
                    uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);
                    _mechanicsService.BulkUpdateArrayFrameOptions(uniqueMechanicalId, propertyUpdate);
                    _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
                    _mechanicsService.UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, hasPullBack);
                    _mechanicsService.UpdateMechanicalInputToMe(uniqueMechanicalId, suspensionPoints, arrayFrameId, frameBarCount);
                }
            }
        }

        /// <summary>
        /// Keeps the stored suspension mode and suspension point and replaces only the frame type.
        /// Every frame-dependent default is then recomputed, cable weight is zeroed when the new
        /// frame cannot carry it, and pull-back is reset to "No".
        /// </summary>
        private void OnFrameTypeChange(string assetId, ref string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            Dictionary<string, string> propertyUpdate = new Dictionary<string, string>();
            Dictionary<string, string> propertyUpdateMEConfig = new Dictionary<string, string>();
            ArrayFrameOptionsDTO arrayFrameOptions = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(assetId);
            string configuration = systemGroup.Configuration;
            if (_predictionAcousticsAPIs.IsSuspendedSystem(configuration))
            {
                SuspendedArray suspendedArray = _mechanicsService.GetSuspendedArray(uniqueMechanicalId, systemGroup.LoudSpeakerSystemId, configuration, arrayFrameOptions.SuspensionMode);
                string arrayFrameTypeStr = property.Value;
                propertyUpdate.Add(property.Key, arrayFrameTypeStr);
                // The null-forgiving operator asserts that the stored options already hold a
                // suspension point.
                ArrayFrameSuspensionType suspensionPoint = arrayFrameOptions.SuspensionPoints!;
                GetFrameOptions(propertyUpdate, propertyUpdateMEConfig, suspendedArray, suspensionPoint, arrayFrameTypeStr, out string arrayFrameId, out bool hasPullBack, out int? frameBarCount);
                // The frame type is already in propertyUpdate, so addCableWeight goes into the
                // same bulk write. Existing cable weight is left alone when the frame supports it.
                if (!IsCableWeightSupported(property.Value))
                {
                    propertyUpdate.Add("addCableWeight", (0).ToString());
                }
                _mechanicsService.BulkUpdateArrayFrameOptions(uniqueMechanicalId, propertyUpdate);
                _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
                _mechanicsService.UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, hasPullBack);
                _mechanicsService.UpdateMechanicalInputToMe(uniqueMechanicalId, suspensionPoint, arrayFrameId, frameBarCount);
                _mechanicsService.UpdatePullBackInArrayFrameOptions(uniqueMechanicalId, "No");
            }
            else
            {
                // Mirrors the suspended branch for point sources, and also resets each
                // loudspeaker's rotation angle and re-resolves the mechanical id as the
                // suspension-point handler does.
                if (_predictionAcousticsAPIs.IsPointSourceSystem(configuration))
                {
                    PointSource pointSource = _predictionAcousticsAPIs.GetPointSourceSystem(systemGroup.LoudSpeakerSystemId);
                    string arrayFrameTypeStr = property.Value;
                    propertyUpdate.Add(property.Key, arrayFrameTypeStr);
                    ArrayFrameSuspensionType suspensionPoint = arrayFrameOptions.SuspensionPoints!;
                    GetFrameOptionsForPointSource(propertyUpdate, pointSource, suspensionPoint, arrayFrameTypeStr, out string arrayFrameId, out bool hasPullBack, out int? frameBarCount);
                    if (!IsCableWeightSupported(arrayFrameTypeStr))
                    {
                        propertyUpdate.Add("addCableWeight", (0).ToString());
                    }
                    List<string> loudspeakerIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.SystemGroupId);
                    foreach (string loudspeakerId in loudspeakerIds)
                    {
                        _loudSpeakerPositionPropertyService.HandleRAngleChange(systemGroup.SystemGroupId, loudspeakerId, "0");
                    }
                    uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);
                    _mechanicsService.BulkUpdateArrayFrameOptions(uniqueMechanicalId, propertyUpdate);
                    _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
                    _mechanicsService.UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, hasPullBack);
                    _mechanicsService.UpdateMechanicalInputToMe(uniqueMechanicalId, suspensionPoint, arrayFrameId, frameBarCount);
                    _mechanicsService.UpdatePullBackInArrayFrameOptions(uniqueMechanicalId, "No");
                }
            }
        }
        /// <summary>
        /// After the extension bar location is stored, the default suspension points are recomputed
        /// because they depend on it.
        /// </summary>
        private void OnExtBarLocationChange(string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            Dictionary<string, string> propertyUpdateMEConfig = new Dictionary<string, string>();
            propertyUpdateMEConfig.Add(property.Key, property.Value);
            _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
            _mechanicsService.UpdateDefaultSuspensionPoints(uniqueMechanicalId);
        }
        /// <summary>
        /// Only the position is stored. Unlike a location or orientation change, the default
        /// suspension points are not recomputed.
        /// </summary>
        private void OnExtBarPositionChange(string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            Dictionary<string, string> propertyUpdateMEConfig = new Dictionary<string, string>();
            propertyUpdateMEConfig.Add(property.Key, property.Value);
            _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
        }
        /// <summary>
        /// The orientation and any location derived from it go into one bulk write, and the default
        /// suspension points are recalculated after it.
        /// </summary>
        private void OnFrameOrientationChange(string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            Dictionary<string, string> propertyUpdateMEConfig = new Dictionary<string, string>();
            propertyUpdateMEConfig.Add(property.Key, property.Value);
            HandleA12SystemSpecialCase(uniqueMechanicalId, property.Value, propertyUpdateMEConfig);
            _mechanicsService.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, propertyUpdateMEConfig);
            _mechanicsService.UpdateDefaultSuspensionPoints(uniqueMechanicalId);
        }
        /// <summary>
        /// A pull-back frame other than the no-extensions frame turns the has-pull-back flag on.
        /// The suspension defaults are then recomputed, and the pull-back choice is reset to "No".
        /// </summary>
        private void OnPullbackFrameChange(string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            _mechanicsDataAccess.UpdateArrayFrameOptionsTable(uniqueMechanicalId, property.Key, property.Value);
            // Compared against the enum description, so the stored value must match that text
            // exactly to count as no pull-back.
            bool hasPullBack = !property.Value.Equals(Utilities.EnumHelper.GetEnumDescription(ArrayFrameType.NoExtensions));
            _mechanicsService.UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, hasPullBack);
            _mechanicsService.UpdateDefaultSuspensionPoints(uniqueMechanicalId);
            _mechanicsService.UpdatePullBackInArrayFrameOptions(uniqueMechanicalId, "No");
        }
        /// <summary>
        /// Looks up the frame for the given suspension point and frame name, and fills in its
        /// defaults. Extension bar location, extension bar position, orientation and bar count go
        /// to the ME config dictionary; pull-back frame and compatibility flag go to the
        /// frame-option dictionary. It also returns the frame id, the bottom-frame flag and the
        /// frame bar count for the ME input update.
        /// </summary>
        private void GetFrameOptions(Dictionary<string, string> propertyUpdate, Dictionary<string, string> propertyUpdateMEConfig, SuspendedArray suspendedArray, ArrayFrameSuspensionType suspensionPoint, string arrayFrameType, out string arrayFrameId, out bool hasPullBack, out int? frameBarCount)
        {
            ArrayFrame arrayFrame = suspendedArray.GetArrayFrame(suspensionPoint, arrayFrameType);
            string extBarLocation = suspendedArray.GetArrayFramePropertyDefault(arrayFrame, ArrayFrameOptionType.ExtensionBarLocation);
            propertyUpdateMEConfig.Add("extensionBarLocation", extBarLocation);
            string extBarPosition = suspendedArray.GetArrayFramePropertyDefault(arrayFrame, ArrayFrameOptionType.ExtensionBarPosition);
            propertyUpdateMEConfig.Add("extensionBarPosition", extBarPosition);
            string pullBackFrame = suspendedArray.GetArrayFramePropertyDefault(arrayFrame, ArrayFrameOptionType.BottomFrameType);
            propertyUpdate.Add("pullBackFrame", pullBackFrame);
            string frameOrientation = suspendedArray.GetArrayFramePropertyDefault(arrayFrame, ArrayFrameOptionType.ArrayFrameOrientation);
            propertyUpdateMEConfig.Add("frameOrientation", frameOrientation);
            arrayFrameId = arrayFrame.ArrayFrameID;
            propertyUpdateMEConfig.Add("extBarCount", arrayFrame.ExtBarCount.ToString());
            hasPullBack = suspendedArray.HasBottomFrame(arrayFrame);
            frameBarCount = arrayFrame.FrameBarCount;
            propertyUpdate.Add("isRC500Compatible", arrayFrame.RC500Compatible.ToString());
        }
        /// <summary>
        /// Point-source variant: only pull-back frame and compatibility flag are added to the frame
        /// options, and the ME config dictionary is not touched.
        /// </summary>
        private void GetFrameOptionsForPointSource(Dictionary<string, string> propertyUpdate, PointSource pointSource, ArrayFrameSuspensionType suspensionPoint, string arrayFrameType, out string arrayFrameId, out bool hasPullBack, out int? frameBarCount)
        {
            ArrayFrame arrayFrame = pointSource.GetArrayFrame(suspensionPoint, arrayFrameType);
            string pullBackFrame = pointSource.GetArrayFramePropertyDefault(arrayFrame, ArrayFrameOptionType.BottomFrameType);
            propertyUpdate.Add("pullBackFrame", pullBackFrame);
            arrayFrameId = arrayFrame.ArrayFrameID;
            hasPullBack = pointSource.HasBottomFrame(arrayFrame);
            hasPullBack = false;
            frameBarCount = arrayFrame.FrameBarCount;
            propertyUpdate.Add("isRC500Compatible", arrayFrame.RC500Compatible.ToString());
        }
        /// <summary>
        /// For one specific array id, the frame orientation also sets the extension bar location:
        /// exactly "Reversed" maps to Orientation.Reversed, and every other value maps to Normal.
        /// The location is added to the same dictionary as the orientation so both go out in a
        /// single bulk write.
        /// </summary>
        private void HandleA12SystemSpecialCase(string uniqueMechanicalId, string value, Dictionary<string, string> propertyUpdateMEConfig)
        {
            string arrayId = _mechanicsDataAccess.GetArrayId(uniqueMechanicalId);
            if (arrayId == "VTX_A12")
            {
                Orientation extBarOrientation = value == "Reversed"
                    ? Orientation.Reversed
                    : Orientation.Normal;
                propertyUpdateMEConfig.Add("extensionBarLocation", extBarOrientation.ToString());
            }
        }
        /// <summary>
        /// Resolves the asset's mechanical id and asks the mechanics service whether this property
        /// change needs an angle suggestion from ME.
        /// </summary>
        public bool IsAngleSuggestionNeededFromME(KeyValuePair<string, string> property, string assetId)
        {
            string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);
            return _mechanicsService.IsAngleSuggestionNeededFromME(property, uniqueMechanicalId);
        }

        public ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds)
        {
            return _arraySystemsService.GetArraysData(systemGroupArrayIds);
        }
        /// <summary>
        /// Builds an undo/redo label; for example array name "Main L", title "Frame Type" and value
        /// "X" give "Main L Frame Type changed: X".
        /// </summary>
        public string GetUndoRedoActionName(string assetId, KeyValuePair<string, string> property, string propertyTitle)
        {
            return _arraySystemsService.GetArrayNameFromId(assetId) + " " + propertyTitle + " changed: " + property.Value;
        }
        /// <summary>
        /// Returns an empty dictionary when the stored suspension point and frame type match no
        /// frame, yet mechanicalUnitConfig is still set. Keys are the enum descriptions of
        /// ArrayFrameOptionType members. A pick-point list is added only for TopFrontOnly or
        /// TopOnly suspension.
        /// </summary>
        public Dictionary<string, List<string>> GetFramePropertyOptionsForSuspendedArray(ArrayFrameOptionsDTO arrayFrameOptionsDTO, out MechanicalUnitConfig mechanicalUnitConfig, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            Dictionary<string, List<string>> propertyOptions = new Dictionary<string, List<string>>();
            mechanicalUnitConfig = _mechanicsService.GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
            string configuration = systemGroup.Configuration;
            SuspendedArray suspendedArray = _mechanicsService.GetSuspendedArray(uniqueMechanicalId, systemGroup.LoudSpeakerSystemId, configuration, arrayFrameOptionsDTO.SuspensionMode);
            ArrayFrame? arrayFrame = suspendedArray.GetArrayFrame(arrayFrameOptionsDTO.SuspensionPoints, arrayFrameOptionsDTO.ArrayFrameType);
            if (arrayFrame != null)
            {
                // Held in a variable because the same list is both offered as options and used to
                // build the pick-point labels.
                List<string> extensionBarPositions = suspendedArray.GetArrayFramePropertyOptions(arrayFrame, ArrayFrameOptionType.ExtensionBarPosition);
                propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.ArrayFrameType), suspendedArray.GetArrayFramesName(arrayFrameOptionsDTO.SuspensionPoints));
                propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.ExtensionBarLocation), suspendedArray.GetArrayFramePropertyOptions(arrayFrame, ArrayFrameOptionType.ExtensionBarLocation));
                propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.ExtensionBarPosition), extensionBarPositions);
                propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.BottomFrameType), suspendedArray.GetArrayFramePropertyOptions(arrayFrame, ArrayFrameOptionType.BottomFrameType));
                propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.ArrayFrameOrientation), suspendedArray.GetArrayFramePropertyOptions(arrayFrame, ArrayFrameOptionType.ArrayFrameOrientation));
                propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.SuspensionMode), _predictionAcousticsAPIs.GetSuspensionModeType(systemGroup.LoudSpeakerSystemId, configuration));
                propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.SuspensionPoint), _predictionAcousticsAPIs.GetSuspensionPoints((suspendedArray.ArraySuspensions)));
                bool hasPickPoint = (arrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.TopFrontOnly || arrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.TopOnly);
                if (hasPickPoint)
                {
                    FrameDetailsME frameDetailsME = _mechanicsService.GetFrameDetailsME(uniqueMechanicalId);
                    bool isEBValueReversed = _predictionAcousticsAPIs.IsEBValuesReversedInPickPoint(systemGroup.LoudSpeakerSystemId);
                    // The unit's extension bar orientation, combined with the system's reversed
                    // flag, decides the letter order in the pick-point labels.
                    int? extBarLocation = mechanicalUnitConfig?.ExtBarOrientation;
                    propertyOptions.Add(Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.PickPoint), GetPickPointValues(frameDetailsME, extensionBarPositions, isEBValueReversed, extBarLocation));
                }
            }
            return propertyOptions;
        }

        public MechanicalUnitConfig GetMechanicalUnitConfig(string loudspeakerId)
        {
            string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(loudspeakerId);
            return _mechanicsService.GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
        }

        /// <summary>
        /// Collects distinct non-empty labels from all rigging points, ordered numerically, with
        /// non-numeric labels placed last and kept in their first-seen order. When the extension
        /// bar positions are letters, each label is combined with every position. For labels
        /// "1","2","10" and positions ["A","B"] the result is "1B","1A","2B","2A","10B","10A", or
        /// "1A","1B",… when both reversal conditions hold.
        /// </summary>
        private List<string> GetPickPointValues(FrameDetailsME frameDetailsME, List<string> extBarPositionOptions, bool isEBValueReversed = false, int? extBarLocation = default)
        {
            List<string> pickPointValues = new List<string>();

            if (frameDetailsME?.RiggingPoints != null && frameDetailsME.RiggingPoints.Any())
            {
                pickPointValues = frameDetailsME.RiggingPoints
                    .SelectMany(rp => rp.Points ?? new List<LabeledPoint>())
                    .Select(p => p.Label)
                    .Where(l => !string.IsNullOrEmpty(l))
                    .Distinct()
                    .OrderBy(l => int.TryParse(l, out int val) ? val : int.MaxValue)
                    .ToList();
            }

            // Only the first option is checked; positions count as characters when it contains any
            // non-digit. An empty or null list keeps plain labels.
            bool isExtBarPositionDefinedAsCharacters = extBarPositionOptions != null
                && extBarPositionOptions.Count > 0
                && !extBarPositionOptions[0].All(char.IsDigit);

            if (isExtBarPositionDefinedAsCharacters && pickPointValues.Count > 0)
            {
                // Reversed only when a location value is present and equals Orientation.Reversed;
                // a null location counts as not inverted.
                bool isExtBarLocationInverted = extBarLocation.HasValue && extBarLocation.Value == (int)Orientation.Reversed;

                if (isEBValueReversed && isExtBarLocationInverted)
                {
                    return pickPointValues.SelectMany(rp => extBarPositionOptions.Select(ep => rp + ep)).ToList();
                }
                else
                {
                    // The default order walks the positions in reverse.
                    return pickPointValues.SelectMany(rp => extBarPositionOptions.AsEnumerable().Reverse().Select(ep => rp + ep)).ToList();
                }
            }

            // Plain labels are returned when the positions are numeric or absent, and also when no
            // labels were found.
            return pickPointValues;
        }

        /// <summary>
        /// Point-source option lists use literal property keys rather than enum descriptions, and
        /// pick points are built without extension bar positions, so they stay plain labels.
        /// </summary>
        public Dictionary<string, List<string>> GetFramePropertyOptionsForPointSource(ArrayFrameOptionsDTO frameOptionsDTO, out MechanicalUnitConfig mechanicalUnitConfig, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            Dictionary<string, List<string>> propertyOptions = new Dictionary<string, List<string>>();
            mechanicalUnitConfig = _mechanicsService.GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
            PointSource pointSource = _predictionAcousticsAPIs.GetPointSourceSystem(systemGroup.LoudSpeakerSystemId);
            ArrayFrame? arrayFrame = pointSource.GetArrayFrame(frameOptionsDTO.SuspensionPoints, frameOptionsDTO.ArrayFrameType);
            if (arrayFrame != null)
            {
                propertyOptions.Add("arrayFrameType", pointSource.GetArrayFramesName(frameOptionsDTO.SuspensionPoints));
                propertyOptions.Add("pullBackFrame", pointSource.GetArrayFramePropertyOptions(arrayFrame, ArrayFrameOptionType.BottomFrameType));
                propertyOptions.Add("frameOrientation", pointSource.GetArrayFramePropertyOptions(arrayFrame, ArrayFrameOptionType.ArrayFrameOrientation));
                propertyOptions.Add("suspensionPoint", _predictionAcousticsAPIs.GetSuspensionPoints((pointSource.ArraySuspensions)));
                bool hasPickPoint = (frameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.TopFrontOnly || frameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.TopOnly);
                if (hasPickPoint)
                {
                    FrameDetailsME frameDetailsME = _mechanicsService.GetFrameDetailsME(uniqueMechanicalId);
                    propertyOptions.Add("PickPoint", GetPickPointValues(frameDetailsME, new List<string>()));
                }
            }
            return propertyOptions;
        }
        /// <summary>
        /// Ground-stack arrays offer only extension bar and orientation options, read from the base
        /// plate; without a base plate the dictionary is empty.
        /// </summary>
        public Dictionary<string, List<string>> GetFramePropertyOptionsForGSArray(ArrayFrameOptionsDTO arrayFrameOptionsDTO, out MechanicalUnitConfig mechanicalUnitConfig, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            Dictionary<string, List<string>> propertyOptions = new Dictionary<string, List<string>>();
            mechanicalUnitConfig = _mechanicsService.GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
            string configuration = systemGroup.Configuration;
            GroundStackArray groundStackArray = _mechanicsService.GetGroundStackArray(uniqueMechanicalId, systemGroup.LoudSpeakerSystemId, configuration);
            BasePlate? basePlate = _mechanicsService.GetBasePlate(uniqueMechanicalId, systemGroup.Configuration, systemGroup.LoudSpeakerSystemId, groundStackArray, mechanicalUnitConfig);
            if (basePlate != null)
            {
                propertyOptions.Add("extensionBarLocation", groundStackArray.GetArrayFramePropertyOptions(basePlate, ArrayFrameOptionType.ExtensionBarLocation));
                propertyOptions.Add("extensionBarPosition", groundStackArray.GetArrayFramePropertyOptions(basePlate, ArrayFrameOptionType.ExtensionBarPosition));
                propertyOptions.Add("frameOrientation", groundStackArray.GetArrayFramePropertyOptions(basePlate, ArrayFrameOptionType.ArrayFrameOrientation));
            }
            return propertyOptions;
        }
        /// <summary>
        /// False when the frame text equals the no-extensions description or contains the
        /// standard-frame description anywhere, so any frame name containing that text also counts
        /// as unsupported.
        /// </summary>
        public bool IsCableWeightSupported(string arrayFrame)
        {
            return !(arrayFrame == Utilities.EnumHelper.GetEnumDescription(ArrayFrameType.NoExtensions)) && !(arrayFrame.Contains(Utilities.EnumHelper.GetEnumDescription(ArrayFrameType.Standard)));
        }
        public bool IsUnitConversionRequired()
        {
            return _appSettingsService.UnitConversionRequired();
        }
        /// <summary>
        /// Returns 0 when there is no unit config or no ME input for it; otherwise the stored angle
        /// label, narrowed to float.
        /// </summary>
        public float GetBasePlateAngle(string uniqueMechanicalId, MechanicalUnitConfig? mechanicalUnitConfig)
        {
            float angle = 0;
            if (mechanicalUnitConfig != null)
            {
                MechanicalUnitsInputToME? angleInput = _arraySystemsService.GetMechanicalUnitInputToME(uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId);
                if (angleInput != null)
                {
                    angle = (float)angleInput.AngleLabel;
                }
            }
            return angle;
        }

        public Tuple<float, float> GetAnglesRangeForGroundStack(MechanicalUnitConfig mechanicalUnitConfig)
        {

            return _mechanicsService.GetAnglesRangeForGroundStack(mechanicalUnitConfig);
        }
        public ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechanicalId)
        {
            return _mechanicsService.GetArrayFrameOptions(uniqueMechanicalId);
        }
        public ArrayPanelInfo GetArrayPanelInfo(string assetId)
        {
            return _mechanicsService.GetArrayPanelInformation(assetId);
        }
        public SystemGroupDTO GetSystemGroup(string assetId)
        {
            return _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(assetId);
        }
        /// <summary>
        /// The stored suspension mode is an integer and is cast straight to ModeType without a
        /// range check.
        /// </summary>
        public ModeType GetSuspensionMode(string assetId)
        {
            string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);
            return (ModeType)_mechanicsService.GetArrayFrameOptions(uniqueMechanicalId).SuspensionMode;
        }
        public string GetUniqueMechanicalId(string generatedLoudSpeakerId)
        {
            return _mechanicsService.GetUniqueMechanicalId(generatedLoudSpeakerId);
        }
        public List<string> GetSystemGroupArrayIds(string assetId)
        {
            return _arraySystemsService.GetAllSameGroupArrayIds(assetId);
        }
        public bool IsGsArray(string assetId)
        {
            return _arraySystemsService.IsGroundStackArray(assetId);
        }
        public bool GetPullBack(string uniqueMechanicalId)
        {
            return _mechanicsDataAccess.GetPullBack(uniqueMechanicalId);
        }
        public OtherDetails GetArrayStatistics(string uniqueMechanicalId)
        {
            return _mechanicsDataAccess.GetArrayStatistics(uniqueMechanicalId);
        }
        /// <summary>
        /// True only for a frame-type change when the stored options use TopFrontOnly or TopOnly
        /// suspension. Because it runs after the property is written, it reads the updated options;
        /// null options give false.
        /// </summary>
        private bool ShouldSetAnglesUpdated(KeyValuePair<string, string> property, string uniqueMechanicalId)
        {
            if (property.Key == Utilities.EnumHelper.GetEnumDescription(ArrayFrameOptionType.ArrayFrameType))
            {
                ArrayFrameOptionsDTO arrayFrameOptions = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
                if (arrayFrameOptions != null && (arrayFrameOptions.SuspensionPoints == ArrayFrameSuspensionType.TopFrontOnly || arrayFrameOptions.SuspensionPoints == ArrayFrameSuspensionType.TopOnly))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
