using CommonSgfEnums;
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionAPIHandler.Handlers;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionSnapshots;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    public class MechanicsPropertiesHandler : IMechanicsPropertiesHandler, PropertiesEngine.IPropertyHandler
    {
        private List<string> pullBackProperty = new() { "pullBack" };
        private List<string> PullBackOptionsProperty = new() { "pullBackFrame", "pullBack" };
        private List<string> RemoveAllProperty = new() { "arrayFrameAngle", "addCableWeight", "suspensionMode", "suspensionPoint", "arrayFrameType", "extensionBarLocation", "extensionBarPosition", "pullBackFrame", "pullBack", "frameOrientation" };
        private List<string> RemovePropertyForPSWithAF = new() { "suspensionMode", "extensionBarLocation", "extensionBarPosition", "frameOrientation" };
        private List<string> ArrayFrameAngleProperty = new() { "arrayFrameAngle" };
        private List<string> CableWeightProperty = new() { "addCableWeight" };
        private List<string> SuspensionModeProperty = new() { "suspensionMode" };
        private List<string> SuspensionPointsProperty = new() { "suspensionPoint" };
        private List<string> ArrayFrameTypeProperty = new() { "arrayFrameType" };
        private List<string> ExtBarLocationProperty = new() { "extensionBarLocation" };
        private List<string> ExtBarPositionProperty = new() { "extensionBarPosition" };
        private List<string> FrameOrientationProperty = new() { "frameOrientation" };
        private List<string> PropertyListToRecallProperties = new() { "suspensionMode", "suspensionPoint", "arrayFrameType", "frameOrientation" };
        private List<string> PropertyListToUpdateArrayPanelInfo = new() { "arrayFrameAngle", "frameOrientation", "arrayFrameType", "suspensionPoint", "suspensionMode" };
        private List<string> PropertyListToLoadArray = new() { "arrayFrameAngle", "arrayFrameType", "suspensionMode", "suspensionPoint" };
        private readonly List<string> _propertiesDoesNotNeedAcoustic2dRedraw = new() { "arrayFrameAngle", "addCableWeight" };

        private readonly PropertiesEngine.PropertyModel _defaultModel;
        private readonly ISolrozoManager _solrozoManager;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly PropertiesEngine.PropertySystemQueryHandler _queryHandler;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IMechanicsPropertyService _mechanicsPropertyService;
        private readonly IMechanicsCommonSignalR _mechanicsCommonSignalR;
        private readonly ISplPersistencyHandler _splPersistencyHandler;

        public MechanicsPropertiesHandler(PropertiesEngine.IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor, ISolrozoManager solrozoManager, IPredictionAccousticsAPIs predictionAcousticsAPIs,
            PropertiesEngine.PropertySystemQueryHandler queryHandler, IPredictionEvents predictionEvents, IMechanicsPropertyService mechanicsPropertyService,
            IMechanicsCommonSignalR mechanicsCommonSignalR, ISplPersistencyHandler splPersistencyHandler)
        {
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Mechanics");
            _solrozoManager = solrozoManager;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _queryHandler = queryHandler;
            _predictionEvents = predictionEvents;
            _mechanicsPropertyService = mechanicsPropertyService;
            _mechanicsCommonSignalR = mechanicsCommonSignalR;
            _splPersistencyHandler = splPersistencyHandler;
        }

        public Dictionary<string, List<PropertiesEngine.PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            var result = new Dictionary<string, List<PropertiesEngine.PropertyModel>>();
            var models = new List<PropertiesEngine.PropertyModel>();
            result.Add("Mechanics", models);
            var arg = args.FirstOrDefault();
            // Only asset ids with the "a_" prefix get a panel. The first arg is used without a
            // null check, so an empty args list throws here instead of returning an empty result.
            if (arg.StartsWith("a_"))
            {
                var uniqueMechanicalId = _mechanicsPropertyService.GetUniqueMechanicalId(arg);
                if (!string.IsNullOrEmpty(uniqueMechanicalId))
                {
                    var arrayFrameOptionsDTO = _mechanicsPropertyService.GetArrayFrameOptions(uniqueMechanicalId);

                    if (arrayFrameOptionsDTO is not null)
                    {
                        // The shared default model is cloned so that removing or filling
                        // properties for one array never changes the template used by later
                        // requests.
                        var clonedModel = (PropertiesEngine.PropertyModel)_defaultModel.Clone();
                        var systemGroup = _mechanicsPropertyService.GetSystemGroup(arg);
                        var mechanicalSuspensionModel = systemGroup.Configuration;
                        // The checks run in this order, and the first match decides the panel. A
                        // configuration that matches none of them gets every mechanics property
                        // removed.
                        if (_predictionAcousticsAPIs.IsSuspendedSystem(mechanicalSuspensionModel))
                        {
                            GetPropertiesForSuspendedArray(clonedModel, arrayFrameOptionsDTO, systemGroup, uniqueMechanicalId);
                        }
                        else if (_predictionAcousticsAPIs.IsGroundStackArray(mechanicalSuspensionModel))
                        {
                            GetPropertiesForGSArray(clonedModel, arrayFrameOptionsDTO, systemGroup, uniqueMechanicalId);
                        }
                        else if (_predictionAcousticsAPIs.IsPointSourceSystem(mechanicalSuspensionModel))
                        {
                            GetPropertiesForPointSource(clonedModel, arrayFrameOptionsDTO, systemGroup, uniqueMechanicalId);
                        }
                        else
                        {
                            clonedModel.RemoveProperties(RemoveAllProperty);
                        }

                        HandleIconTooltip(clonedModel);
                        models.Add(clonedModel);
                    }
                }
            }
            // "Mechanics" is always present in the result. Its list is empty when the id is not an
            // array, has no mechanical id, or has no frame options.
            return result;
        }

        private void HandleIconTooltip(PropertiesEngine.PropertyModel model)
        {
            // First() throws when the icon is absent, so the "Mechanics" metadata must always
            // contain this icon in "subsection1".
            var propertySection = model.GetCompositeProperty("subsection1");
            var property = propertySection.PossibleIcons.First(x => x.IconName.Equals("toolTipInfoIconforArrayAngleInfoButton"));
            // PlatformID.Unix is used as the test for the Cmd modifier, and every other platform
            // gets Ctrl.
            property.IconTooltipValue = Environment.OSVersion.Platform == PlatformID.Unix ? "Hold Cmd to increase or decrease by 1&deg" : "Hold Ctrl to increase or decrease by 1&deg";
        }

        /// <summary>
        /// A ground stack has no frame type, cable weight, suspension mode or suspension point. Its
        /// frame angle is the base plate angle rather than the group's vertical angle.
        /// </summary>
        private void GetPropertiesForGSArray(PropertiesEngine.PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {

            var propertiesForGS = _mechanicsPropertyService.GetFramePropertyOptionsForGSArray(arrayFrameOptionsDTO, out var mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
            GetGeneralSectionPropertiesForGSArray(clonedModel, uniqueMechanicalId, mechanicalUnitConfig, propertiesForGS);
            GetArrayFrameProperties(clonedModel, mechanicalUnitConfig, propertiesForGS);
            // Ground stacks always pass false, so pull-back values there are never converted to
            // pounds.
            GetPullBackProperties(clonedModel, arrayFrameOptionsDTO, propertiesForGS, false, uniqueMechanicalId);
        }

        private void GetPropertiesForSuspendedArray(PropertiesEngine.PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {

            var propertiesForSuspendedArray = _mechanicsPropertyService.GetFramePropertyOptionsForSuspendedArray(arrayFrameOptionsDTO, out var mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
            bool unitConversionRequired = _mechanicsPropertyService.IsUnitConversionRequired();
            GetGeneralProperties(clonedModel, arrayFrameOptionsDTO, propertiesForSuspendedArray, unitConversionRequired, systemGroup.SystemGroupVAngle, systemGroup);

            GetArrayFrameProperties(clonedModel, mechanicalUnitConfig, propertiesForSuspendedArray);
            GetPullBackProperties(clonedModel, arrayFrameOptionsDTO, propertiesForSuspendedArray, unitConversionRequired, uniqueMechanicalId);
            // This runs after GetArrayFrameProperties, so it overrides the extension bar choices
            // filled in there. It is a no-op when the bar location was removed.
            HandleA12SystemSpecialCase(clonedModel, systemGroup.LoudSpeakerSystemId, mechanicalUnitConfig?.FrameOrientationDisplayValue);
        }

        private void GetPropertiesForPointSource(PropertiesEngine.PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, SystemGroupDTO systemGroup, string uniqueMechanicalId)
        {
            var pointsource = _predictionAcousticsAPIs.GetPointSourceSystem(systemGroup.LoudSpeakerSystemId);
            // A point source without suspensions has no mechanics to edit, so the whole section is
            // removed.
            if (pointsource is not null && pointsource.ArraySuspensions is not null && pointsource.ArraySuspensions.Count > 0)
            {
                var propertyandPosibleValues = _mechanicsPropertyService.GetFramePropertyOptionsForPointSource(arrayFrameOptionsDTO, out var mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
                bool unitConversionRequired = _mechanicsPropertyService.IsUnitConversionRequired();
                GetGeneralProperties(clonedModel, arrayFrameOptionsDTO, propertyandPosibleValues, unitConversionRequired, systemGroup.SystemGroupVAngle, systemGroup);
                GetPullBackProperties(clonedModel, arrayFrameOptionsDTO, propertyandPosibleValues, unitConversionRequired, uniqueMechanicalId);
                // Point sources share the general and pull-back builders with suspended arrays.
                // The suspension mode, extension bar and orientation entries those builders may
                // set are then stripped afterwards.
                clonedModel.RemoveProperties(RemovePropertyForPSWithAF);
            }
            else
            {
                clonedModel.RemoveProperties(RemoveAllProperty);
            }
        }

        private void HandleA12SystemSpecialCase(PropertiesEngine.PropertyModel clonedModel, string arrayId, string frameOrientationDisplayValue)
        {
            // The comparison is an exact, case-sensitive string match. In this case the extension
            // bar location is limited to the single Forward value.
            if (arrayId == "VTX_A12" && frameOrientationDisplayValue == "Reversed")
            {
                var extBarLocationProperty = clonedModel.GetProperty("extensionBarLocation");
                // Converting Forward to its description and back yields the enum member name that
                // ToString() gives, which is the form the possible values use.
                string extBarLocationID = Utilities.EnumHelper.GetValueFromDescription<Orientation>(Utilities.EnumHelper.GetEnumDescription(Orientation.Forward)).ToString();
                extBarLocationProperty.PossibleValues = [extBarLocationID];
            }
        }

        private void GetPullBackProperties(PropertiesEngine.PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, Dictionary<string, List<string>> propertyAndPosibleValues, bool unitConversionRequired, string uniqueMechanicalId)
        {

            // A missing or empty "pullBackFrame" list removes both the frame choice and the
            // pull-back toggle.
            if (propertyAndPosibleValues.TryGetValue("pullBackFrame", out var pullBackFramePossibleValue) && pullBackFramePossibleValue.Count > 0)
            {
                GetPullbackFrame(clonedModel, arrayFrameOptionsDTO.PullbackFrame, pullBackFramePossibleValue);
                GetPullBack(clonedModel, arrayFrameOptionsDTO, uniqueMechanicalId);
            }
            else
            {
                clonedModel.RemoveProperties(PullBackOptionsProperty);
            }
        }

        private void GetPullBack(PropertiesEngine.PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, string uniqueMechanicalId)
        {
            // The pull-back toggle exists only in REC_OUT suspension mode. The frame choice stays
            // visible in every mode.
            if (arrayFrameOptionsDTO.SuspensionMode != (int)ModeType.REC_OUT)
            {
                clonedModel.RemoveProperties(pullBackProperty);
                return;
            }
            var pullBackModelProperty = clonedModel.GetProperty("pullBack");
            var propBackValue = _mechanicsPropertyService.GetPullBack(uniqueMechanicalId);
            // The front end takes the pull-back flag as the strings "Yes" and "No".
            pullBackModelProperty.Value = propBackValue ? "Yes" : "No";
        }

        private static void GetPullbackFrame(PropertiesEngine.PropertyModel clonedModel, string pullbackFrame, List<string> pullBackFramePossibleValue)
        {
            var pullBackFrameProperty = clonedModel.GetProperty("pullBackFrame");
            pullBackFrameProperty.Value = pullbackFrame;
            pullBackFrameProperty.PossibleValues = pullBackFramePossibleValue.ToArray();
        }

        private void GetArrayFrameProperties(PropertiesEngine.PropertyModel clonedModel, MechanicalUnitConfig mechanicalUnitConfig, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            // Without a unit config, all three frame-level properties are dropped, even when the
            // service returned options for them.
            if (mechanicalUnitConfig is not null)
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

        private void GetFrameOrientation(PropertiesEngine.PropertyModel clonedModel, string frameOrientationvalue, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("frameOrientation", out var frmoeOrentPosibleValue) && frmoeOrentPosibleValue.Count > 0)
            {
                var frameOrientationProperty = clonedModel.GetProperty("frameOrientation");
                frameOrientationProperty.Value = frameOrientationvalue;
                // The choices are sorted by ordinal string order on a copy, so the service's list
                // is left as it was.
                var sortedArray = frmoeOrentPosibleValue.ToArray();
                Array.Sort(sortedArray);
                frameOrientationProperty.PossibleValues = sortedArray;
            }
            else
            {
                clonedModel.RemoveProperties(FrameOrientationProperty);
            }
        }
        private void GetExtBarLocation(PropertiesEngine.PropertyModel clonedModel, int? extBarLocation, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            // A null stored location removes the property even when options exist, because the
            // enum value cannot be shown.
            if (propertyAndPosibleValues.TryGetValue("extensionBarLocation", out var extEnsPosibleValue) && extEnsPosibleValue.Count > 0 && extBarLocation is not null)
            {
                var extensionBarLocationProperty = clonedModel.GetProperty("extensionBarLocation");
                extensionBarLocationProperty.Value = (Orientation)extBarLocation.Value;
                var sortedArray = extEnsPosibleValue.ToArray();
                Array.Sort(sortedArray);
                extensionBarLocationProperty.PossibleValues = sortedArray;
            }
            else
            {
                clonedModel.RemoveProperties(ExtBarLocationProperty);
            }
        }

        private void GetExtBarPosition(PropertiesEngine.PropertyModel clonedModel, string extBarPosition, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("extensionBarPosition", out var extenPosibleValue) && extenPosibleValue.Count > 0)
            {
                var extensionBarPositionProperty = clonedModel.GetProperty("extensionBarPosition");
                extensionBarPositionProperty.Value = extBarPosition;
                extensionBarPositionProperty.PossibleValues = extenPosibleValue.ToArray();

                if (extenPosibleValue.FirstOrDefault().All(char.IsDigit))
                {
                    extensionBarPositionProperty.Min = Convert.ToDouble(extenPosibleValue.FirstOrDefault());
                    extensionBarPositionProperty.Max = Convert.ToDouble(extenPosibleValue.LastOrDefault());
                    extensionBarPositionProperty.Metadata.VariantType = null;
                    extensionBarPositionProperty.Metadata.AutoCorrection = true;
                }
                else
                {
                    // Non-numeric positions are shown as a custom range of strings without
                    // auto-correction.
                    extensionBarPositionProperty.Metadata.AutoCorrection = false;
                    extensionBarPositionProperty.Metadata.VariantType = "custom-range-string";
                }
            }
            else
            {
                clonedModel.RemoveProperties(ExtBarPositionProperty);
            }
        }

        private void GetGeneralProperties(PropertiesEngine.PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptionsDTO, Dictionary<string, List<string>> propertyAndPosibleValues,
            bool unitConversionRequired, double systemGroupVAngle, SystemGroupDTO systemGroup)
        {
            // The frame angle is always shown for suspended arrays and point sources. It comes
            // from the group's vertical angle, rounded to 2 decimals, for example 3.14159 → 3.14.
            GetFrameAngle(clonedModel, systemGroupVAngle);
            GetCableWeight(clonedModel, arrayFrameOptionsDTO.CableWeight, arrayFrameOptionsDTO.ArrayFrameType, unitConversionRequired);
            // Suspension mode also needs IsShowSuspensionMode to be true for this system and
            // configuration. Having option values is not enough.
            GetSuspensionMode(clonedModel, arrayFrameOptionsDTO.SuspensionMode, propertyAndPosibleValues, systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);
            SuspensionPoints(clonedModel, arrayFrameOptionsDTO.SuspensionPoints, propertyAndPosibleValues);
            GetArrayFrameType(clonedModel, arrayFrameOptionsDTO.ArrayFrameType, propertyAndPosibleValues);
        }

        private void GetArrayFrameType(PropertiesEngine.PropertyModel clonedModel, string arrayFrame, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("arrayFrameType", out var arrayFramePosibleValue) && arrayFramePosibleValue.Count > 0)
            {
                var arrayFrameTypeProperty = clonedModel.GetProperty("arrayFrameType");
                arrayFrameTypeProperty.PossibleValues = arrayFramePosibleValue.ToArray();
                // PossibleValues is set before Value here, while most other builders set Value
                // first.
                arrayFrameTypeProperty.Value = arrayFrame;
            }
            else
            {
                clonedModel.RemoveProperties(ArrayFrameTypeProperty);
            }
        }

        private void SuspensionPoints(PropertiesEngine.PropertyModel clonedModel, ArrayFrameSuspensionType suspensionPoints, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            if (propertyAndPosibleValues.TryGetValue("suspensionPoint", out var suspensionPointPosibleValue) && suspensionPointPosibleValue.Count > 0)
            {
                var suspensionPointProperty = clonedModel.GetProperty("suspensionPoint");
                // The property shows the enum's description text, not its member name, so the
                // possible values must use the same descriptions.
                suspensionPointProperty.Value = PredictionSystems.EnumHelper.GetEnumDescription(suspensionPoints);
                suspensionPointProperty.PossibleValues = suspensionPointPosibleValue.ToArray();
            }
            else
            {
                clonedModel.RemoveProperties(SuspensionPointsProperty);
            }
        }

        private void GetSuspensionMode(PropertiesEngine.PropertyModel clonedModel, int suspensionModeValue, Dictionary<string, List<string>> propertyAndPosibleValues, string arrayId, string configuration)
        {

            bool isShowSuspensionModeProperty = _predictionAcousticsAPIs.IsShowSuspensionMode(arrayId, configuration);
            if (isShowSuspensionModeProperty && propertyAndPosibleValues.TryGetValue("suspensionMode", out var suspensionPosibleValues) && suspensionPosibleValues.Count > 0)
            {
                var suspensionProperty = clonedModel.GetProperty("suspensionMode");
                // The mode is stored as the ModeType enum, so ModeType must define the integer
                // from the DTO.
                suspensionProperty.Value = (ModeType)suspensionModeValue;
                suspensionProperty.PossibleValues = suspensionPosibleValues.ToArray();
            }
            else
            {
                clonedModel.RemoveProperties(SuspensionModeProperty);
            }
        }

        private void GetCableWeight(PropertiesEngine.PropertyModel clonedModel, float cableWeight, string arrayFrameType, bool unitConversionRequired)
        {
            var cableWeightConditionToshow = _mechanicsPropertyService.IsCableWeightSupported(arrayFrameType);
            if (cableWeightConditionToshow)
            {
                var cableWeightProperty = clonedModel.GetProperty("addCableWeight");
                // The value is converted to pounds first and then rounded to an int, so only whole
                // numbers are shown. Without conversion the float is rounded to an int as
                // kilograms.
                cableWeightProperty.Value = unitConversionRequired ? Convert.ToInt32(Utilities.DoubleExtensions.ConvertKgToPounds(Convert.ToDouble(cableWeight))) : Convert.ToInt32(cableWeight);
                if (unitConversionRequired)
                {
                    cableWeightProperty.Metadata.Unit = "lbs";
                    // Min and Max in the metadata are taken to be kilograms. They are converted
                    // and then truncated so the limits match the lbs unit.
                    cableWeightProperty.Min = cableWeightProperty.Min.ConvertKgToPounds().TruncateValue();
                    cableWeightProperty.Max = cableWeightProperty.Max.ConvertKgToPounds().TruncateValue();
                }
            }
            else
            {
                clonedModel.RemoveProperties(CableWeightProperty);
            }
        }

        private void GetFrameAngle(PropertiesEngine.PropertyModel clonedModel, double systemGroupVAngle)
        {
            var frameAngleProperty = clonedModel.GetProperty("arrayFrameAngle");
            // Values are rounded to 2 decimals before display, for example 12.345 → 12.34 or 12.35
            // by the default rounding of Math.Round.
            frameAngleProperty.Value = Math.Round(systemGroupVAngle, 2);
        }

        private void GetBasePlateAngle(PropertiesEngine.PropertyModel clonedModel, MechanicalUnitConfig mechanicalUnitConfig, string Id)
        {
            var basePlate = _mechanicsPropertyService.GetBasePlateAngle(Id, mechanicalUnitConfig);
            var angleRange = _mechanicsPropertyService.GetAnglesRangeForGroundStack(mechanicalUnitConfig);
            var frameAngleProperty = clonedModel.GetProperty("arrayFrameAngle");
            frameAngleProperty.Value = Math.Round(basePlate, 2);
            // When a range exists, the angle becomes a free numeric input with a 0.1 step, so the
            // discrete value list and variant are cleared. With no range, the metadata defaults
            // are kept.
            if (angleRange is not null)
            {
                frameAngleProperty.Min = angleRange.Item1.TruncateValue();
                frameAngleProperty.Max = angleRange.Item2.TruncateValue();
                frameAngleProperty.Metadata.Step = 0.1;
                frameAngleProperty.PossibleValues = null;
                frameAngleProperty.Metadata.VariantType = null;
            }
        }

        private void GetGeneralSectionPropertiesForGSArray(PropertiesEngine.PropertyModel clonedModel, string Id, MechanicalUnitConfig mechanicalUnitConfig, Dictionary<string, List<string>> propertyAndPosibleValues)
        {
            propertyAndPosibleValues.TryGetValue("extensionBarLocation", out var extEnsPosibleValue);
            propertyAndPosibleValues.TryGetValue("extensionBarPosition", out var extenPosibleValue);
            // The base plate angle is shown only when both extension bar lists exist and at least
            // one of them has entries.
            if (extEnsPosibleValue is not null && extenPosibleValue is not null)
            {
                bool isExtBarLocationAndPositionEmpty = extEnsPosibleValue.Count == 0 && extenPosibleValue.Count == 0;
                if (mechanicalUnitConfig is not null && !isExtBarLocationAndPositionEmpty)
                {
                    GetBasePlateAngle(clonedModel, mechanicalUnitConfig, Id);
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
            // These properties never apply to ground stacks, so they are removed whatever the
            // extension bar state.
            clonedModel.RemoveProperties(ArrayFrameTypeProperty);
            clonedModel.RemoveProperties(CableWeightProperty);
            clonedModel.RemoveProperties(SuspensionModeProperty);
            clonedModel.RemoveProperties(SuspensionPointsProperty);
        }

        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            foreach (var assetId in assetIds)
            {
                UpdatePropertyModel(assetId, properties, requestId);
            }
        }

        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            // Only the first entry of the dictionary is applied. Other entries are ignored, and an
            // empty dictionary gives a default pair whose null key makes TryGetValue throw.
            var property = properties.FirstOrDefault();
            _defaultModel.Properties.TryGetValue(property.Key, out var propertyMetaData);
            // Unknown keys, non-array ids and empty values are not applied. The front end still
            // gets the current properties back, so it resets its edit.
            if (propertyMetaData is not null && assetId.StartsWith("a_") && !string.IsNullOrEmpty(property.Value))
            {
                var status = _mechanicsPropertyService.UpdatePropertyTransaction(assetId, property);
                if (StatusCheck.IsSuccess(status))
                {
                    // The order matters. The panel is refreshed first, then the array view, then
                    // the SPL and acoustic events, and last the 2D SPL clear, all after the
                    // transaction has committed.
                    SendNewPropertiesToFE(assetId, property, requestId);
                    List<string> impactedArrayIds = _mechanicsPropertyService.GetSystemGroupArrayIds(assetId);
                    SendSystemGroupArrayResponseToFE(assetId, property, impactedArrayIds);
                    LoadArrayAndAcousticsSnapshot(assetId, property, propertyMetaData.Title, impactedArrayIds);
                    Handle2dSplPersistency(impactedArrayIds, property.Key);
                }
                else
                {
                    Utilities.PredictionLogger.Error("Mechanics property " + properties.FirstOrDefault().Key + " update is failed");
                    // On failure the stored properties are resent, so the front end drops the
                    // rejected value.
                    SendPropertiesToFE(assetId, requestId);
                }
            }
            else
            {
                SendPropertiesToFE(assetId, requestId);
            }
        }

        private void LoadArrayAndAcousticsSnapshot(string assetId, KeyValuePair<string, string> property, string propertyTitle, List<string> impactedArrayIds)
        {
            string message = _mechanicsPropertyService.GetUndoRedoActionName(assetId, property, propertyTitle);
            // Angle-affecting keys, or a change that needs an angle suggestion, reload the arrays
            // through the SPL event. The acoustic change event, which carries the undo/redo name,
            // fires on every successful edit.
            if (PropertyListToLoadArray.Contains(property.Key) || _mechanicsPropertyService.IsAngleSuggestionNeededFromME(property, assetId))
            {
                _predictionEvents.FireSPLChangedEvent(this, new Infrastructure.SPLEventArgs() { SystemGroupArrayIds = impactedArrayIds, UpdateLocalDto = true });
            }
            _predictionEvents.FireAcousticChangedEvent(this, new PredictionAPIHandler.Handlers.UserActionEventArgs(message));
        }

        private void SendNewPropertiesToFE(string assetId, KeyValuePair<string, string> property, string requestId)
        {
            // A full panel resend is needed when the edit can change which properties are shown.
            // In REC_OUT mode every edit triggers one, because pull-back depends on that mode.
            if (PropertyListToRecallProperties.Contains(property.Key) || ModeType.REC_OUT == _mechanicsPropertyService.GetSuspensionMode(assetId))
            {
                SendPropertiesToFE(assetId, requestId);
            }
        }

        private void SendPropertiesToFE(string assetId, string requestId)
        {
            _predictionEvents.FirePropertiesChangedEvent(this, new Infrastructure.PropertiesEventArgs() { AssetIds = new List<string>() { assetId }, RequestId = requestId });
        }

        private void SendSystemGroupArrayResponseToFE(string assetId, KeyValuePair<string, string> property, List<string> impactedArrayIds)
        {
            SendArrayPanelInfoToFE(assetId, property);
            SendModifiedArrayResponseToFE(assetId, property, impactedArrayIds);
        }

        private void SendModifiedArrayResponseToFE(string assetId, KeyValuePair<string, string> property, List<string> impactedArrayIds)
        {
            var partialViewUpdateDTO = GetPartialViewUpdateDTO(property, assetId);
            ArrayDataInfo arrayResult = _mechanicsPropertyService.GetArraysData(impactedArrayIds);
            var systemGroupArrayResponse = new SystemGroupArrayResponseDTO(arrayResult, "prediction.geometry.partialviewupdate", "SUCCESS", string.Empty, partialViewUpdateDTO, false);
            _solrozoManager.SendMessageAsync(systemGroupArrayResponse);
        }
        private PredictionDTO.ArrayTemplate.PartialViewUpdateDTO GetPartialViewUpdateDTO(KeyValuePair<string, string> property, string assetId)
        {
            var partialViewUpdateDTO = new PredictionDTO.ArrayTemplate.PartialViewUpdateDTO();
            // The branches are exclusive and their order sets priority. For example, a ground
            // stack edit of suspensionMode reports only BasePlateChanged, because the ground stack
            // check comes first.
            if (property.Key == "arrayFrameAngle")
            {
                partialViewUpdateDTO.SpeakerAngleChanged = true;
            }
            else if (_mechanicsPropertyService.IsAngleSuggestionNeededFromME(property, assetId))
            {
                partialViewUpdateDTO.SpeakerAngleChanged = true;
                partialViewUpdateDTO.FrameChanged = true;
            }
            else if (property.Key == "addCableWeight")
            {
                partialViewUpdateDTO.CableWeightChanged = true;
            }
            else if (_mechanicsPropertyService.IsGsArray(assetId))
            {
                partialViewUpdateDTO.BasePlateChanged = true;
            }
            else if (property.Key == "suspensionMode")
            {
                partialViewUpdateDTO.SpeakerAngleChanged = true;
                partialViewUpdateDTO.FrameChanged = true;
            }
            else
            {
                partialViewUpdateDTO.FrameChanged = true;
            }

            return partialViewUpdateDTO;
        }

        private void SendArrayPanelInfoToFE(string assetId, KeyValuePair<string, string> property)
        {
            // Only edits that change geometry or the suspension setup refresh the array panel
            // info. A null info sends nothing.
            if (PropertyListToUpdateArrayPanelInfo.Contains(property.Key) || _mechanicsPropertyService.IsAngleSuggestionNeededFromME(property, assetId))
            {
                var arrayPanelInfo = _mechanicsPropertyService.GetArrayPanelInfo(assetId);
                if (arrayPanelInfo is not null)
                {
                    _mechanicsCommonSignalR.SendArrayPanelInfoToFE(arrayPanelInfo);
                }
            }
        }

        private void Handle2dSplPersistency(List<string> impactedArrayIds, string propertyKey)
        {
            // Frame angle and cable weight edits keep the current 2D SPL view. Every other
            // successful edit asks for it to be cleared when needed.
            if (!_propertiesDoesNotNeedAcoustic2dRedraw.Contains(propertyKey))
            {
                _splPersistencyHandler.SendClear2dSplToFEIfNeeded();
            }
        }
    }
}
