/*
 * Builds and updates the "Mechanics" property panel for arrays whose ids start with "a_".
 * GetPropertyModels clones the mechanics template loaded at construction and picks a suspended,
 * ground-stack or point-source path from the system group's configuration. Each path fills
 * property values and allowed values from the options the mechanics service returns, and strips
 * any property that has no options. UpdatePropertyModel applies one changed property through the
 * service and, on success, sends out notifications in this order: property recall, array panel
 * info, a partial geometry message, SPL and acoustic events, then a 2D SPL clear. The key lists
 * held as fields decide which of those notifications each property key triggers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using PredictionAPIHandler.Handlers;

using PredictionDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionDTO.Property;

using PredictionMechanicalConfiguration;

using PredictionSystems;
using PredictionSystems.Interfaces;

using PropertiesEngine;

using Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

using VenueSynthesisService.Interfaces;

using CommonSgfEnums;
using static PredictionAPI.Constants;

using ISolrozoManager = Infrastructure.ISolrozoManager;
using PointSource = PredictionSystems.PointSource;
using EnumHelper = Utilities.EnumHelper;

using Infrastructure;
using Infrastructure.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    /// <summary>
    /// Keeps only the shared template, key lists and services as state. Each read works on a fresh
    /// clone, and each update reads current data back from the service.
    /// </summary>
    public class MechanicsPropertiesHandler : IMechanicsPropertiesHandler, IPropertyHandler
    {
        /// <summary>
        /// Keys below are matched against request keys with exact, case-sensitive string
        /// comparison, so "PickPoint" must keep its capital P wherever it appears.
        /// </summary>
        private readonly List<string> pullBackProperty = new List<string>() { "pullBack" };
        /// <summary>
        /// Both keys are dropped when the service offers no pull-back frame options. The one-key
        /// list above is dropped alone when a frame exists but the suspension mode is not
        /// compression.
        /// </summary>
        private readonly List<string> PullBackOptionsProperty = new List<string>() { "pullBackFrame", "pullBack" };
        /// <summary>
        /// Every mechanics key this class fills. It is stripped for configurations that are neither
        /// suspended, ground stack nor point source, and for point sources without array
        /// suspensions.
        /// </summary>
        private readonly List<string> RemoveAllProperty = new List<string>() { "arrayFrameAngle", "addCableWeight", "suspensionMode", "suspensionPoint", "arrayFrameType", "extensionBarLocation", "extensionBarPosition", "pullBackFrame", "pullBack", "frameOrientation", "PickPoint" };
        /// <summary>
        /// Removed for a point source with array suspensions after its general and pull-back keys
        /// are filled. This includes suspensionMode, even when GetGeneralProperties has just filled
        /// it.
        /// </summary>
        private readonly List<string> RemovePropertyForPSWithAF = new List<string>() { "suspensionMode", "extensionBarLocation", "extensionBarPosition", "frameOrientation" };
        private readonly List<string> ArrayFrameAngleProperty = new List<string>() { "arrayFrameAngle" };
        private readonly List<string> CableWeightProperty = new List<string>() { "addCableWeight" };
        private readonly List<string> SuspensionModeProperty = new List<string>() { "suspensionMode" };
        private readonly List<string> SuspensionPointsProperty = new List<string>() { "suspensionPoint" };
        private readonly List<string> ArrayFrameTypeProperty = new List<string>() { "arrayFrameType" };
        private readonly List<string> ExtBarLocationProperty = new List<string>() { "extensionBarLocation" };
        private readonly List<string> ExtBarPositionProperty = new List<string>() { "extensionBarPosition" };
        private readonly List<string> FrameOrientationProperty = new List<string>() { "frameOrientation" };
        private readonly List<string> PickPointProperty = new List<string>() { "PickPoint" };
        /// <summary>
        /// A successful update of any of these keys resends the full property set, as does any key
        /// while the array is in compression mode. PickPoint is caught earlier and sent as a
        /// partial update instead.
        /// </summary>
        private readonly List<string> PropertyListToRecallProperties = new List<string>() { "suspensionMode", "suspensionPoint", "arrayFrameType", "frameOrientation", "extensionBarPosition", "PickPoint", "extensionBarLocation", "addCableWeight" };
        /// <summary>
        /// After an update to any of these keys, or one needing an angle suggestion, the array
        /// panel info is fetched and pushed through SignalR.
        /// </summary>
        private readonly List<string> PropertyListToUpdateArrayPanelInfo = new List<string>() { "arrayFrameAngle", "frameOrientation", "arrayFrameType", "suspensionPoint", "suspensionMode", "extensionBarPosition", "extensionBarLocation", "PickPoint", "addCableWeight" };
        /// <summary>
        /// These keys, or a case needing an angle suggestion, fire the SPL changed event.
        /// extensionBarPosition is absent, so changing it alone fires only the acoustic event
        /// unless the service asks for an angle suggestion.
        /// </summary>
        private readonly List<string> PropertyListToLoadArray = new List<string>() { "arrayFrameAngle", "arrayFrameType", "suspensionMode", "suspensionPoint", "PickPoint", "frameOrientation", "extensionBarLocation", "addCableWeight" };
        /// <summary>
        /// Only arrayFrameAngle skips the 2D SPL clear; every other successfully updated key
        /// triggers it.
        /// </summary>
        private readonly List<string> _propertiesDoesNotNeedAcoustic2dRedraw = new List<string>() { "arrayFrameAngle" };
        /// <summary>
        /// With a high-adjust suspension, a change to any of these keys sets the speaker angle,
        /// frame and V angle flags together in the partial view update.
        /// </summary>
        private readonly List<string> PropertiesRelatedToPickPoint = new List<string>() { "PickPoint", "arrayFrameType", "suspensionPoint", "extensionBarLocation", "extensionBarPosition", "frameOrientation", "addCableWeight" };
        /// <summary>
        /// Mechanics template read once at construction. Reads clone it, and updates only look up
        /// keys and titles in it.
        /// </summary>
        private readonly PropertyModel _defaultModel;
        private readonly ISolrozoManager _solrozoManager;
        private readonly PropertySystemQueryHandler _queryHandler;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IMechanicsPropertyService _mechanicsPropertyService;
        private readonly IMechanicsCommonSignalR _mechanicsCommonSignalR;
        private readonly ISplPersistencyHandler _splPersistencyHandler;
        private readonly IPartialPropertyService _partialPropertyService;

        public MechanicsPropertiesHandler(IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, ISolrozoManager solrozoManager, IPredictionAccousticsAPIs predictionAcousticsAPIs, PropertySystemQueryHandler queryHandler, IPredictionEvents predictionEvents, IMechanicsPropertyService mechanicsPropertyService, IMechanicsCommonSignalR mechanicsCommonSignalR, ISplPersistencyHandler splPersistencyHandler, IPartialPropertyService partialPropertyService)
        {
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Mechanics");
            _solrozoManager = solrozoManager;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _queryHandler = queryHandler;
            _predictionEvents = predictionEvents;
            _mechanicsPropertyService = mechanicsPropertyService;
            _mechanicsCommonSignalR = mechanicsCommonSignalR;
            _splPersistencyHandler = splPersistencyHandler;
            _partialPropertyService = partialPropertyService;
        }

        /// <summary>
        /// The result always holds the "Mechanics" key. Its list stays empty unless the first arg
        /// is an "a_" id that has a mechanical id and frame options, and otherwise holds exactly
        /// one filled model.
        /// </summary>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            var propertyModelResult = new Dictionary<string, List<PropertyModel>>();
            var mechanicsPropertyModel = new List<PropertyModel>();
            propertyModelResult.Add("Mechanics", mechanicsPropertyModel);
            string arrayId = args.FirstOrDefault();
            if (arrayId.StartsWith("a_"))
            {
                // An empty or null mechanical id, or null frame options, leaves the list empty.
                var uniqueMechanicalId = _mechanicsPropertyService.GetUniqueMechanicalId(arrayId);
                if (!string.IsNullOrEmpty(uniqueMechanicalId))
                {
                    var arrayFrameOptionsDTO = _mechanicsPropertyService.GetArrayFrameOptions(uniqueMechanicalId);
                    if (arrayFrameOptionsDTO != null)
                    {
                        // Edits go to the object Clone returns rather than to _defaultModel, which
                        // later calls and UpdatePropertyModel keep using as the template.
                        var clonedModel = (PropertyModel)_defaultModel.Clone();
                        var systemGroup = _mechanicsPropertyService.GetSystemGroup(arrayId);
                        string configurationType = systemGroup.Configuration;

                        // Checked in this order, so the first matching kind wins. A configuration
                        // matching none loses every mechanics key.
                        if (_predictionAcousticsAPIs.IsSuspendedSystem(configurationType))
                        {
                            GetPropertiesForSuspendedArray(clonedModel, arrayFrameOptionsDTO, systemGroup, uniqueMechanicalId);
                        }
                        else if (_predictionAcousticsAPIs.IsGroundStackArray(configurationType))
                        {
                            GetPropertiesForGSArray(clonedModel, arrayFrameOptionsDTO, systemGroup, uniqueMechanicalId);
                        }
                        else if (_predictionAcousticsAPIs.IsPointSourceSystem(configurationType))
                        {
                            GetPropertiesForPointSource(clonedModel, arrayFrameOptionsDTO, systemGroup, uniqueMechanicalId);
                        }
                        else
                        {
                            clonedModel.RemoveProperties(RemoveAllProperty);
                        }

                        // Runs on every branch, so the tooltip text is set even when all mechanics
                        // keys were removed, as long as the section still has the icon.
                        HandleIconTooltip(clonedModel);
                        mechanicsPropertyModel.Add(clonedModel);
                    }
                }
            }
            return propertyModelResult;
        }

        /// <summary>
        /// Chooses the hint for the array-angle info icon by host platform. .NET reports macOS and
        /// Linux as PlatformID.Unix, so both get the Cmd wording and Windows gets Ctrl.
        /// </summary>
        private void HandleIconTooltip(PropertyModel model)
        {
            var generalSection = model.GetCompositeProperty(SUBSECTION1);

            // The model is left unchanged when the section has no icons, or none named for the
            // array-angle info button.
            if (generalSection.PossibleIcons != null)
            {
                var tooltipIconExists = generalSection.PossibleIcons.FirstOrDefault(x => x.IconName.Equals(TOOLTIP_INFO_ICON_FOR_ARRAY_ANGLE_INFO_BUTTON));

                if (tooltipIconExists != null)
                {
                    tooltipIconExists.IconTooltipValue = System.Environment.OSVersion.Platform == PlatformID.Unix ? @"Hold Cmd to increase or decrease by 1&deg" : @"Hold Ctrl to increase or decrease by 1&deg";
                }
            }
        }

        /// <summary>
        /// Ground-stack arrays take their angle from the base plate instead of
        /// GetGeneralProperties. Only the angle, frame orientation, extension-bar and pull-back
        /// keys can survive.
        /// </summary>
        private void GetPropertiesForGSArray(PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            // The service returns allowed values per property key and, through the out parameter,
            // the mechanical unit config; both feed every step below.
            var propertyAndPosibleValues = _mechanicsPropertyService.GetFramePropertyOptionsForGSArray(arrayFrameOptionsDTO, out var mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
            GetGeneralSectionPropertiesForGSArray(clonedModel, uniqueMechanicalId, mechanicalUnitConfig, propertyAndPosibleValues);
            GetArrayFrameProperties(clonedModel, mechanicalUnitConfig, propertyAndPosibleValues);
            GetPullBackProperties(clonedModel, arrayFrameOptionsDTO, propertyAndPosibleValues, false, uniqueMechanicalId);
        }

        /// <summary>
        /// Suspended arrays get the full set: general properties, frame properties, pull-back and
        /// then the A12 override.
        /// </summary>
        private void GetPropertiesForSuspendedArray(PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            var propertyAndPosibleValues = _mechanicsPropertyService.GetFramePropertyOptionsForSuspendedArray(arrayFrameOptionsDTO, out var mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
            // Only GetCableWeight uses this flag, where it switches the cable weight to
            // ConvertKgToPounds and the "lbs" unit.
            bool unitConversionRequired = _mechanicsPropertyService.IsUnitConversionRequired();
            GetGeneralProperties(clonedModel, arrayFrameOptionsDTO, propertyAndPosibleValues, unitConversionRequired, systemGroup.SystemGroupVAngle, systemGroup);
            GetArrayFrameProperties(clonedModel, mechanicalUnitConfig, propertyAndPosibleValues);

            // Unlike the similar check in GetGeneralProperties, this one ignores the frame type. A
            // Single frame with a high-adjust suspension still gets a read-only extension bar
            // position.
            bool isEnableAdjust = arrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.SurfaceMountBackHangHighAdjust
                    || arrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.SoldierMountHighAdjust;

            if (isEnableAdjust)
            {
                var extensionBarPositionProperty = clonedModel.GetProperty("extensionBarPosition");
                // The position property is already gone if the service offered no positions or
                // returned no config.
                if (extensionBarPositionProperty != null)
                {
                    extensionBarPositionProperty.State = "read-only";
                }
            }

            GetPullBackProperties(clonedModel, arrayFrameOptionsDTO, propertyAndPosibleValues, unitConversionRequired, uniqueMechanicalId);
            // Runs last, so its single allowed location replaces the sorted list GetExtBarLocation
            // set. The null-conditional passes null when no config came back, and null never
            // matches "Reversed".
            HandleA12SystemSpecialCase(clonedModel, systemGroup.LoudSpeakerSystemId, mechanicalUnitConfig?.FrameOrientationDisplayValue);
        }

        private void GetPropertiesForPointSource(PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            // Point sources only get mechanics when the system lists at least one array
            // suspension. A null system, a null list or an empty list strips every mechanics key.
            PointSource pointSourceSystem = _predictionAcousticsAPIs.GetPointSourceSystem(systemGroup.LoudSpeakerSystemId);
            if (pointSourceSystem != null && pointSourceSystem.ArraySuspensions != null && pointSourceSystem.ArraySuspensions.Count > 0)
            {
                var propertyAndPossibleValues = _mechanicsPropertyService.GetFramePropertyOptionsForPointSource(arrayFrameOptionsDTO, out var mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
                bool unitConversionRequired = _mechanicsPropertyService.IsUnitConversionRequired();
                GetGeneralProperties(clonedModel, arrayFrameOptionsDTO, propertyAndPossibleValues, unitConversionRequired, systemGroup.SystemGroupVAngle, systemGroup);
                GetPullBackProperties(clonedModel, arrayFrameOptionsDTO, propertyAndPossibleValues, unitConversionRequired, uniqueMechanicalId);
                clonedModel.RemoveProperties(RemovePropertyForPSWithAF);
            }
            else
            {
                clonedModel.RemoveProperties(RemoveAllProperty);
            }
        }

        /// <summary>
        /// The parameter named arrayId receives the loudspeaker system id from the caller.
        /// </summary>
        private void HandleA12SystemSpecialCase(PropertyModel clonedModel, string arrayId, string frameOrientationDisplayValue)
        {
            // Special case for A12 array with Reversed frame orientation.
            if (arrayId == "VTX_A12" && frameOrientationDisplayValue == "Reversed")
            {
                var mechanicalPropertyExtBarLocation = clonedModel.GetProperty("extensionBarLocation");
                // Converts Orientation.Rear to its description and back, then to text, and makes
                // that the only allowed extension-bar location.
                string mechanicalPropertyExtBarLocationAsString = EnumHelper.GetValueFromDescription<Orientation>(EnumHelper.GetEnumDescription<Orientation>(Orientation.Rear)).ToString();
                mechanicalPropertyExtBarLocation.PossibleValues = new string[] { mechanicalPropertyExtBarLocationAsString };
            }
        }

        /// <summary>
        /// Pull-back keys appear only when the service lists at least one pull-back frame option. A
        /// missing key or an empty list removes both pullBackFrame and pullBack.
        /// </summary>
        private void GetPullBackProperties(PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, Dictionary<string, List<string>> propertyAndPosibleValues, bool unitConversionRequired, string uniqueMechanicalId)
        {
            if (propertyAndPosibleValues.TryGetValue("pullBackFrame", out List<string> PullBackFramePossibleValue) && PullBackFramePossibleValue.Count > 0)
            {
                // The frame is filled first. pullBack then stays or goes depending on the
                // suspension mode.
                GetPullbackFrame(clonedModel, arrayFrameOptionsDTO.PullbackFrame, PullBackFramePossibleValue);
                GetPullBack(clonedModel, arrayFrameOptionsDTO, uniqueMechanicalId);
            }
            else
            {
                clonedModel.RemoveProperties(PullBackOptionsProperty);
            }
        }

        /// <summary>
        /// pullBack is kept only in compression mode, where it shows the service's stored flag; any
        /// other mode removes it.
        /// </summary>
        private void GetPullBack(PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, string uniqueMechanicalId)
        {
            if (arrayFrameOptionsDTO.SuspensionMode != (int)ModeType.Compression)
            {
                clonedModel.RemoveProperties(pullBackProperty);
            }
            else
            {
                var property = clonedModel.GetProperty("pullBack");
                var value = _mechanicsPropertyService.GetPullBack(uniqueMechanicalId);
                // Only a true result yields "Yes"; any other result shows "No".
                property.Value = value == true ? "Yes" : "No";
            }
        }

        /// <summary>
        /// Copies the frame value from the options and uses the service's list, in its own order,
        /// as the allowed values.
        /// </summary>
        private static void GetPullbackFrame(PropertyModel clonedModel, string pullbackFrame, List<string> pullBackFramePossibleValue)
        {
            var property = clonedModel.GetProperty("pullBackFrame");
            property.Value = pullbackFrame;
            property.PossibleValues = pullBackFramePossibleValue.ToArray();
        }

        /// <summary>
        /// Without a mechanical unit config there is nothing to show for the extension bar or the
        /// frame orientation, so all three keys are removed.
        /// </summary>
        private void GetArrayFrameProperties(PropertyModel clonedModel, MechanicalUnitConfig mechanicalUnitConfig, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (mechanicalUnitConfig != null)
            {
                GetExtBarLocation(clonedModel, mechanicalUnitConfig.ExtBarOrientation, propertyAndPosibleValues);
                GetExtBarPosition(clonedModel, mechanicalUnitConfig.ExtBarPosition, propertyAndPosibleValues);
                GetFrameOrientation(clonedModel, mechanicalUnitConfig.FrameOrientationDisplayValue, propertyAndPosibleValues);
            }
            else
            {
                clonedModel.RemoveProperties(ExtBarLocationProperty);
                clonedModel.RemoveProperties(ExtBarPositionProperty);
                clonedModel.RemoveProperties(FrameOrientationProperty);
            }
        }

        private void GetFrameOrientation(PropertyModel clonedModel, string frameOrientationvalue, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("frameOrientation", out List<string> frameOrientationPossibleValue) && frameOrientationPossibleValue.Count > 0)
            {
                var frameOrientationProperty = clonedModel.GetProperty("frameOrientation");
                frameOrientationProperty.Value = frameOrientationvalue;
                // Sorted with the default string comparer, character by character, so "10" comes
                // before "9".
                string[] arrayToSort = frameOrientationPossibleValue.ToArray();
                Array.Sort(arrayToSort);
                frameOrientationProperty.PossibleValues = arrayToSort;
            }
            else
            {
                clonedModel.RemoveProperties(FrameOrientationProperty);
            }
        }

        private void GetExtBarLocation(PropertyModel clonedModel, int? extBarLocation, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            // Needs a non-empty option list and a location number. A null location removes the
            // property even when options exist. The number is cast to Orientation, so the value
            // holds an enum rather than a string.
            if (propertyAndPosibleValues.TryGetValue("extensionBarLocation", out List<string> extBarLocationPossibleValue) && extBarLocationPossibleValue.Count > 0 && extBarLocation.HasValue)
            {
                var extBarLocationProperty = clonedModel.GetProperty("extensionBarLocation");
                extBarLocationProperty.Value = (Orientation)extBarLocation.Value;
                string[] arrayToSort = extBarLocationPossibleValue.ToArray();
                Array.Sort(arrayToSort);
                extBarLocationProperty.PossibleValues = arrayToSort;
            }
            else
            {
                clonedModel.RemoveProperties(ExtBarLocationProperty);
            }
        }

        private void GetExtBarPosition(PropertyModel clonedModel, string extBarPosition, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("extensionBarPosition", out List<string> extBarPositionPossibleValue) && extBarPositionPossibleValue.Count > 0)
            {
                var extBarPostionProperty = clonedModel.GetProperty("extensionBarPosition");
                extBarPostionProperty.Value = extBarPosition;
                extBarPostionProperty.PossibleValues = extBarPositionPossibleValue.ToArray();

                // The list is treated as numeric when its first entry is all digits. For options
                // "0","1","2", Min is 0 and Max is 2, read from the first and last entries as
                // listed, so the service's order sets the range. A first entry such as "A" or "-1"
                // switches to the custom string range with auto-correction off.
                if (extBarPositionPossibleValue.FirstOrDefault().All(char.IsDigit))
                {
                    extBarPostionProperty.Min = Convert.ToDouble(extBarPositionPossibleValue.FirstOrDefault());
                    extBarPostionProperty.Max = Convert.ToDouble(extBarPositionPossibleValue.LastOrDefault());
                    extBarPostionProperty.Metadata.VariantType = null;
                    extBarPostionProperty.Metadata.AutoCorrection = true;
                }
                else
                {
                    extBarPostionProperty.Metadata.AutoCorrection = false;
                    extBarPostionProperty.Metadata.VariantType = "custom-range-string";
                }
            }
            else
            {
                clonedModel.RemoveProperties(ExtBarPositionProperty);
            }
        }

        /// <summary>
        /// Fills the keys shared by suspended arrays and point sources. The frame angle is always
        /// set first, then made read-only when a high-adjust suspension is used on a frame type
        /// other than Single.
        /// </summary>
        private void GetGeneralProperties(PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, Dictionary<string, List<string>> propertyAndPosibleValues, bool unitConversionRequired, double systemGroupVAngle, SystemGroupDTO systemGroup)
        {
            GetFrameAngle(clonedModel, systemGroupVAngle);

            // ArrayFrameType is held as text, so the Single member is compared through its
            // description.
            bool isArrayFrameTypeSingle = arrayFrameOptionsDTO.ArrayFrameType == EnumHelper.GetEnumDescription(ArrayFrameType.Single);

            bool isEnableAdjust = (arrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.SurfaceMountBackHangHighAdjust
                || arrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.SoldierMountHighAdjust)
                && !isArrayFrameTypeSingle;

            if (isEnableAdjust)
            {
                var arrayFrameAngleProperty = clonedModel.GetProperty("arrayFrameAngle");
                arrayFrameAngleProperty.State = "read-only";
            }

            // Each of these four calls fills its own key or removes it; none reads what another
            // one set.
            GetCableWeight(clonedModel, arrayFrameOptionsDTO.CableWeight, arrayFrameOptionsDTO.ArrayFrameType, unitConversionRequired);
            GetSuspensionMode(clonedModel, arrayFrameOptionsDTO.SuspensionMode, propertyAndPosibleValues, systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);
            SuspensionPoints(clonedModel, arrayFrameOptionsDTO.SuspensionPoints, arrayFrameOptionsDTO.PickPoint, arrayFrameOptionsDTO.ArrayFrameType, propertyAndPosibleValues);
            GetArrayFrameType(clonedModel, arrayFrameOptionsDTO.ArrayFrameType, propertyAndPosibleValues);
        }

        private void GetArrayFrameType(PropertyModel clonedModel, string arrayFrame, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("arrayFrameType", out List<string> arrayFramePossibleValue) && arrayFramePossibleValue.Count > 0)
            {
                var arrayFrameTypeProperty = clonedModel.GetProperty("arrayFrameType");
                // Allowed values keep the service's order, unlike frame orientation and bar
                // location, which are sorted.
                arrayFrameTypeProperty.PossibleValues = arrayFramePossibleValue.ToArray();
                arrayFrameTypeProperty.Value = arrayFrame;
            }
            else
            {
                clonedModel.RemoveProperties(ArrayFrameTypeProperty);
            }
        }

        /// <summary>
        /// PickPoint is shown only when suspension points have options, the suspension is one of
        /// the two high-adjust types, the frame is not Single and the service lists pick-point
        /// options. Example: SoldierMountHighAdjust on a Single frame keeps suspensionPoint but
        /// drops PickPoint. With no suspension-point options, both keys are removed.
        /// </summary>
        private void SuspensionPoints(PropertyModel clonedModel, ArrayFrameSuspensionType suspensionPoints, string pickPoint, string arrayFrameType, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            bool isSingleFrame = arrayFrameType == EnumHelper.GetEnumDescription(ArrayFrameType.Single);
            bool isAllowPickPoint = suspensionPoints == ArrayFrameSuspensionType.SurfaceMountBackHangHighAdjust || suspensionPoints == ArrayFrameSuspensionType.SoldierMountHighAdjust;
            if (propertyAndPosibleValues.TryGetValue("suspensionPoint", out List<string> suspensionPointsPossibleValue) && suspensionPointsPossibleValue.Count > 0)
            {
                var suspensionPointProperty = clonedModel.GetProperty("suspensionPoint");
                // The value is shown as the enum's description rather than its member name.
                suspensionPointProperty.Value = EnumHelper.GetEnumDescription(suspensionPoints);
                suspensionPointProperty.PossibleValues = suspensionPointsPossibleValue.ToArray();
                if (!isAllowPickPoint || isSingleFrame)
                {
                    clonedModel.RemoveProperties(PickPointProperty);
                }
                else
                {
                    GetPickPoint(clonedModel, pickPoint, propertyAndPosibleValues);
                }
            }
            else
            {
                clonedModel.RemoveProperties(SuspensionPointsProperty);
                clonedModel.RemoveProperties(PickPointProperty);
            }
        }

        private void GetPickPoint(PropertyModel clonedModel, string pickPoint, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("PickPoint", out List<string> pickPointPossibleValue) && pickPointPossibleValue.Count > 0)
            {
                var pickPointProperty = clonedModel.GetProperty("PickPoint");
                pickPointProperty.Value = pickPoint;
                pickPointProperty.PossibleValues = pickPointPossibleValue.ToArray();
            }
            else
            {
                clonedModel.RemoveProperties(PickPointProperty);
            }
        }

        /// <summary>
        /// Shown only when the acoustics API allows it for this system and configuration and
        /// options exist. The int is cast to ModeType, so the value holds an enum.
        /// </summary>
        private void GetSuspensionMode(PropertyModel clonedModel, int suspensionModeValue, Dictionary<string, List<string>> propertyAndPosibleValues, string arrayId, string configuration)
        {
            var isShow = _predictionAcousticsAPIs.IsShowSuspensionMode(arrayId, configuration);
            if (isShow && propertyAndPosibleValues.TryGetValue("suspensionMode", out List<string> suspensionModePossibleValue) && suspensionModePossibleValue.Count > 0)
            {
                var suspensionModeProperty = clonedModel.GetProperty("suspensionMode");
                suspensionModeProperty.Value = (ModeType)suspensionModeValue;
                suspensionModeProperty.PossibleValues = suspensionModePossibleValue.ToArray();
            }
            else
            {
                clonedModel.RemoveProperties(SuspensionModeProperty);
            }
        }

        /// <summary>
        /// Cable weight appears only for frame types the service supports. With conversion, the
        /// value becomes pounds rounded to a whole number, and the template's Min and Max are
        /// converted the same way. Without it, Convert.ToInt32 rounds the float to the nearest
        /// integer with halves going to the even one, so 12.5 shows as 12.
        /// </summary>
        private void GetCableWeight(PropertyModel clonedModel, float cableWeight, string arrayFrameType, bool unitConversionRequired)
        {
            var isCableWeightSupported = _mechanicsPropertyService.IsCableWeightSupported(arrayFrameType);
            if (isCableWeightSupported)
            {
                var cableWeightProperty = clonedModel.GetProperty("addCableWeight");
                cableWeightProperty.Value = unitConversionRequired ? Convert.ToDouble(cableWeight).ConvertKgToPounds().RoundToNearestWholeNumber() : Convert.ToInt32(cableWeight);
                if (unitConversionRequired)
                {
                    cableWeightProperty.Metadata.Unit = "lbs";
                    cableWeightProperty.Min = cableWeightProperty.Min.ConvertKgToPounds().RoundToNearestWholeNumber();
                    cableWeightProperty.Max = cableWeightProperty.Max.ConvertKgToPounds().RoundToNearestWholeNumber();
                }
            }
            else
            {
                clonedModel.RemoveProperties(CableWeightProperty);
            }
        }

        /// <summary>
        /// Rounds the system group's V angle to two places; for example, 7.4567 becomes 7.46.
        /// </summary>
        private void GetFrameAngle(PropertyModel clonedModel, double systemGroupVAngle)
        {
            var arrayFrameAngleProperty = clonedModel.GetProperty("arrayFrameAngle");
            arrayFrameAngleProperty.Value = Math.Round(systemGroupVAngle, 2);
        }

        /// <summary>
        /// The ground-stack angle is the service's base-plate angle, rounded to two places. When a
        /// range comes back, its ends go through TruncateValue into Min and Max with a 0.1 step.
        /// The possible values and variant type are also cleared, so the property becomes a numeric
        /// range. With no range, the template's limits are kept.
        /// </summary>
        private void GetBasePlateAngle(PropertyModel clonedModel, MechanicalUnitConfig mechanicalUnitConfig, string uniqueMechanicalId)
        {
            var basePlateAngle = _mechanicsPropertyService.GetBasePlateAngle(uniqueMechanicalId, mechanicalUnitConfig);
            var range = _mechanicsPropertyService.GetAnglesRangeForGroundStack(mechanicalUnitConfig);
            var arrayFrameAngleProperty = clonedModel.GetProperty("arrayFrameAngle");
            arrayFrameAngleProperty.Value = Math.Round(basePlateAngle, 2);
            if (range != null)
            {
                arrayFrameAngleProperty.Min = range.Item1.TruncateValue();
                arrayFrameAngleProperty.Max = range.Item2.TruncateValue();
                arrayFrameAngleProperty.Metadata.Step = 0.1;
                arrayFrameAngleProperty.PossibleValues = null;
                arrayFrameAngleProperty.Metadata.VariantType = null;
            }
        }

        /// <summary>
        /// The base-plate angle is shown only when both extension-bar keys exist, at least one of
        /// their lists is non-empty and a config exists. Example: location ["A"] with an empty
        /// position list keeps the angle. Two empty lists, or either key missing, removes it.
        /// </summary>
        private void GetGeneralSectionPropertiesForGSArray(PropertyModel clonedModel, string uniqueMechanicalId, MechanicalUnitConfig mechanicalUnitConfig, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            propertyAndPosibleValues.TryGetValue("extensionBarLocation", out List<string> extBarLocationPossibleValue);
            propertyAndPosibleValues.TryGetValue("extensionBarPosition", out List<string> extBarPositionPossibleValue);

            if (extBarLocationPossibleValue != null && extBarPositionPossibleValue != null)
            {
                var isNotNeededBasePlateAngleProperty = extBarLocationPossibleValue.Count == 0 && extBarPositionPossibleValue.Count == 0;
                if (mechanicalUnitConfig != null && !isNotNeededBasePlateAngleProperty)
                {
                    GetBasePlateAngle(clonedModel, mechanicalUnitConfig, uniqueMechanicalId);
                }
                else
                {
                    clonedModel.RemoveProperties(ArrayFrameAngleProperty);
                }
            }
            else
            {
                clonedModel.RemoveProperties(ArrayFrameAngleProperty);
            }

            // These keys never apply to ground-stack arrays, so they are removed whatever the
            // options say.
            clonedModel.RemoveProperties(ArrayFrameTypeProperty);
            clonedModel.RemoveProperties(CableWeightProperty);
            clonedModel.RemoveProperties(SuspensionModeProperty);
            clonedModel.RemoveProperties(SuspensionPointsProperty);
            clonedModel.RemoveProperties(PickPointProperty);
        }

        /// <summary>
        /// Applies the same change to each asset in turn. Each asset runs its own transaction and
        /// sends its own notifications.
        /// </summary>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            foreach (var assetId in assetIds)
            {
                UpdatePropertyModel(assetId, properties, requestId);
            }
        }

        /// <summary>
        /// Only the first entry of properties is applied, and any others are ignored. The key must
        /// exist in the template, the asset id must start with "a_" and the value must be
        /// non-empty. Otherwise nothing is changed and the current properties are resent.
        /// </summary>
        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            var propertyToUpdate = properties.FirstOrDefault();
            _defaultModel.Properties.TryGetValue(propertyToUpdate.Key, out PropertiesEngine.Property property);

            if (property != null && assetId.StartsWith("a_") && !string.IsNullOrEmpty(propertyToUpdate.Value))
            {
                StatusCheck.Status transactionStatus = _mechanicsPropertyService.UpdatePropertyTransaction(assetId, propertyToUpdate);

                if (StatusCheck.IsSuccess(transactionStatus))
                {
                    // The impacted ids are those the service reports for the asset's system group.
                    // They are shared by the array messages, the SPL event and the 2D clear that
                    // follow.
                    SendNewPropertiesToFE(assetId, propertyToUpdate, requestId);
                    var impactedArrayIds = _mechanicsPropertyService.GetSystemGroupArrayIds(assetId);
                    SendSystemGroupArrayResponseToFE(assetId, propertyToUpdate, impactedArrayIds);
                    LoadArrayAndAcousticsSnapshot(assetId, propertyToUpdate, property.Title, impactedArrayIds);
                    Handle2dSplPersistency(impactedArrayIds, propertyToUpdate.Key);
                }
                else
                {
                    // A failed transaction still resends the full properties for the asset after
                    // logging.
                    PredictionLogger.Error($"Mechanics property {properties.FirstOrDefault().Key} update is failed");
                    SendPropertiesToFE(assetId, requestId);
                }
            }
            else
            {
                SendPropertiesToFE(assetId, requestId);
            }
        }

        /// <summary>
        /// The undo/redo action name is computed first and sent with the acoustic event, which
        /// fires after every successful update. The SPL event with UpdateLocalDto fires only for
        /// load-array keys, or when an angle suggestion is needed.
        /// </summary>
        private void LoadArrayAndAcousticsSnapshot(string assetId, KeyValuePair<string, string> property, string propertyTitle, List<string> impactedArrayIds)
        {
            var changedMechanicalProperty = _mechanicsPropertyService.GetUndoRedoActionName(assetId, property, propertyTitle);

            if (PropertyListToLoadArray.Contains(property.Key) || _mechanicsPropertyService.IsAngleSuggestionNeededFromME(property, assetId))
            {
                _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs() { SystemGroupArrayIds = impactedArrayIds, UpdateLocalDto = true });
            }

            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(changedMechanicalProperty));
        }

        /// <summary>
        /// PickPoint gets a partial message with the new angle and bar position. Listed keys, or
        /// any key while the array is in compression mode, resend everything. Otherwise nothing is
        /// sent here; arrayFrameAngle outside compression mode is one such case.
        /// </summary>
        private void SendNewPropertiesToFE(string assetId, KeyValuePair<string, string> property, string requestId)
        {
            if (property.Key == "PickPoint")
            {
                SendPartialProperties(assetId, property.Key, requestId);
            }
            else if (PropertyListToRecallProperties.Contains(property.Key) || ModeType.Compression == _mechanicsPropertyService.GetSuspensionMode(assetId))
            {
                SendPropertiesToFE(assetId, requestId);
            }
        }

        private void SendPropertiesToFE(string assetId, string requestId)
        {
            _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs() { AssetIds = new List<string> { assetId }, RequestId = requestId });
        }

        /// <summary>
        /// Panel info goes out before the partial geometry message.
        /// </summary>
        private void SendSystemGroupArrayResponseToFE(string assetId, KeyValuePair<string, string> property, List<string> impactedArrayIds)
        {
            SendArrayPanelInfoToFE(assetId, property);
            SendModifiedArrayResponseToFE(assetId, property, impactedArrayIds);
        }

        private void SendModifiedArrayResponseToFE(string assetId, KeyValuePair<string, string> property, List<string> impactedArrayIds)
        {
            // The message carries the data of all impacted arrays, plus flags telling which parts
            // of the view changed.
            var partialViewUpdateDTO = GetPartialViewUpdateDTO(property, assetId);
            var arrayDataInfo = _mechanicsPropertyService.GetArraysData(impactedArrayIds);
            var responseDTO = new SystemGroupArrayResponseDTO(arrayDataInfo, "prediction.geometry.partialviewupdate", "SUCCESS", "", partialViewUpdateDTO, false);
            _solrozoManager.SendMessageAsync(responseDTO);
        }

        /// <summary>
        /// Branches are tried in order, and only the first match sets flags. Example: with a
        /// high-adjust suspension, addCableWeight hits the pick-point branch and sets the speaker
        /// angle, frame and V angle flags but not CableWeightChanged; without it, the cable weight
        /// branch runs. A key matching nothing else sets BasePlateChanged for ground-stack arrays
        /// and FrameChanged otherwise.
        /// </summary>
        private PartialViewUpdateDTO GetPartialViewUpdateDTO(KeyValuePair<string, string> property, string assetId)
        {
            var uniqueArrayId = _mechanicsPropertyService.GetUniqueMechanicalId(assetId);
            var ArrayFrameOptionsDTO = _mechanicsPropertyService.GetArrayFrameOptions(uniqueArrayId);
            // The result is true for either adjust suspension type when options exist,
            // and false when options are null.
            bool isEnableAdjust = ArrayFrameOptionsDTO != null && (ArrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.SurfaceMountBackHangHighAdjust
                || ArrayFrameOptionsDTO.SuspensionPoints == ArrayFrameSuspensionType.SoldierMountHighAdjust);
            var partialViewUpdateDTO = new PartialViewUpdateDTO();
            if (property.Key == "arrayFrameAngle" || property.Key == "arrayFrameType")
            {
                partialViewUpdateDTO.SpeakerAngleChanged = true;
            }
            else if (_mechanicsPropertyService.IsAngleSuggestionNeededFromME(property, assetId) || property.Key == "suspensionMode")
            {
                partialViewUpdateDTO.SpeakerAngleChanged = true;
                partialViewUpdateDTO.FrameChanged = true;
            }
            else if (isEnableAdjust && PropertiesRelatedToPickPoint.Contains(property.Key))
            {
                partialViewUpdateDTO.SpeakerAngleChanged = true;
                partialViewUpdateDTO.FrameChanged = true;
                partialViewUpdateDTO.VAngleChanged = true;
            }
            else if (property.Key == "addCableWeight")
            {
                partialViewUpdateDTO.CableWeightChanged = true;
            }
            else if (_mechanicsPropertyService.IsGsArray(assetId))
            {
                partialViewUpdateDTO.BasePlateChanged = true;
            }
            else
            {
                partialViewUpdateDTO.FrameChanged = true;
            }

            return partialViewUpdateDTO;
        }

        /// <summary>
        /// Skipped when the key is not listed and no angle suggestion is needed, or when the
        /// service returns no panel info.
        /// </summary>
        private void SendArrayPanelInfoToFE(string assetId, KeyValuePair<string, string> property)
        {
            if (PropertyListToUpdateArrayPanelInfo.Contains(property.Key) || _mechanicsPropertyService.IsAngleSuggestionNeededFromME(property, assetId))
            {
                var arrayPanelInfo = _mechanicsPropertyService.GetArrayPanelInfo(assetId);

                if (arrayPanelInfo != null)
                {
                    _mechanicsCommonSignalR.SendArrayPanelInfoToFE(arrayPanelInfo);
                }
            }
        }

        private void Handle2dSplPersistency(List<string> impactedArrayIds, string propertyKey)
        {
            // If the property changed is other than arrayFrameAngle then only
            // clear 2D persisted data so SPL results can be regenerated.
            if (!_propertiesDoesNotNeedAcoustic2dRedraw.Contains(propertyKey))
            {
                _splPersistencyHandler.SendClear2dSplToFEIfNeeded();
            }
        }

        /// <summary>
        /// Only PickPoint produces entries: the array's V angle and the config's extension-bar
        /// position. Any other key returns an empty dictionary.
        /// </summary>
        public Dictionary<string, object> GetProperties(string assetId, string propertyKey)
        {
            var properties = new Dictionary<string, object>();

            if (propertyKey == "PickPoint")
            {
                var vangle = _partialPropertyService.GetVAngleForArray(assetId);
                // Replace turns the key into arrayFrameAngle here and into extensionBarPosition
                // below, giving the two dictionary keys.
                propertyKey = propertyKey.Replace("PickPoint",
                    "arrayFrameAngle");
                properties.Add(propertyKey, vangle);
                var mechanicalUnitConfig = _mechanicsPropertyService.GetMechanicalUnitConfig(assetId);
                var extbarposition = mechanicalUnitConfig.ExtBarPosition;
                propertyKey= propertyKey.Replace("arrayFrameAngle",
                    "extensionBarPosition");
                properties.Add(propertyKey, extbarposition);
            }
            return properties;
        }

        /// <summary>
        /// Sends nothing when GetProperties returns no entries, which is true for any key but
        /// PickPoint. The DTO is serialised into a JSON string inside the message, with requestId
        /// beside it.
        /// </summary>
        private void SendPartialProperties(string assetId, string propertyKey, string requestId)
        {
            var serializerSettings = GetSerializerSettingsForProperties();
            var properties = GetProperties(assetId, propertyKey);
            if (properties.Any())
            {
                var partialPropertyDTO = new PartialPropertyDTO()
                {
                    AssetId = assetId,
                    Properties = properties
                };

                var responseDTO = new PropertiesDTO(
                    new PropertiesWithRequest()
                    {
                        Properties = JsonConvert.SerializeObject(partialPropertyDTO, serializerSettings),
                        RequestId = requestId
                    },
                    "prediction.geometry.partialpropertyrecallwithoutrequestid", 
                    "SUCCESS", "");
                _solrozoManager.SendMessageAsync(responseDTO);
            }
        }

        /// <summary>
        /// Camel-case naming turns DTO members such as AssetId into assetId. By default this
        /// strategy leaves dictionary keys as they are, so property keys keep their own spelling.
        /// Output is indented, and each call builds new settings.
        /// </summary>
        private static JsonSerializerSettings GetSerializerSettingsForProperties()
        {
            var contractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            };

            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };
            return serializerSettings;
        }
    }
}
