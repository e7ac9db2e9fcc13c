/*
 * Builds the property panel for a loudspeaker system group and applies edits made to group-level
 * properties. GetPropertyModels clones the "Template" model read at construction, fills values,
 * choices and states from the group, array, mechanics and acoustics services, and removes rows the
 * group does not use, with separate branches for multi-selection, partial refresh, MELDAVEL,
 * point-source and other array groups. UpdatePropertyModel passes array-level keys to the
 * loudspeaker properties handler and runs other keys as transactions; on success
 * PostProcessingUpdatePropertyModel sends refreshed values, responses and events through
 * _solrozoManager and _predictionEvents. Fields such as currentParameterTabShown, SelectedUnit,
 * _isPointSourceSystem, _isSinglePoint, IsSuspendedArray and IsCasterAdded are written by one step
 * and read by later ones, so the order of calls matters.
 */
using Common;
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using PredictionAPI.Controllers;
using PredictionAPIHandler;
using PredictionAPIHandler.Handlers;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionDTO.Property;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using PropertiesEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisDataAccess.Interfaces;
using VenueSynthesisService;
using VenueSynthesisService.Interfaces;
using EnumHelper = Utilities.EnumHelper;
using static PredictionAPI.PropertiesProvider.LoudSpeakerGroupPropertiesHandler;

namespace PredictionAPI.PropertiesProvider
{
    /// <summary>
    /// LoudSpeakerGroupPropertiesHandler class
    /// </summary>
    public class LoudSpeakerGroupPropertiesHandler : ILoudSpeakerGroupPropertiesHandler, IPropertyHandler
    {
        /// <summary>
        /// Represents the service responsible for managing partial properties. This field is read-only and is injected via the constructor.
        /// </summary>
        private readonly IPartialPropertyService _partialPropertyService;

        /// <summary>
        /// Represents the service for accessing loudspeaker array systems.
        /// </summary>
        /// <remarks>
        /// This field is read-only and is initialized through dependency injection.
        /// It provides access to the <see cref="IArraySystemsService"/> interface,
        /// which defines methods for managing loudspeaker array systems.
        /// </remarks>
        private readonly IArraySystemsService _arraySystemsService;

        /// <summary>
        /// The service for managing loudspeaker group properties.
        /// </summary>
        private readonly ILoudSpeakerGroupPropertiesService _loudSpeakerGroupPropertiesService;

        /// <summary>
        /// Represents the service for handling loudspeaker general property operations.
        /// </summary>
        private readonly ILoudSpeakerGeneralPropertyService _loudSpeakerGeneralPropertyService;

        /// <summary>
        /// Represents the app settings service.
        /// </summary>
        private readonly IAppSettingsService _appSettingsService;

        /// <summary>
        /// Represents the default model instance. This is a read-only field.
        /// </summary>
        private readonly PropertyModel _defaultModel;

        /// <summary>
        /// The property system query handler.
        /// </summary>
        private readonly PropertySystemQueryHandler _queryHandler;

        /// <summary>
        /// The solrozo manager.
        /// </summary>
        private readonly ISolrozoManager _solrozoManager;

        /// <summary>
        /// The prediction accoustics APIs instance.
        /// </summary>
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;

        /// <summary>
        /// The prediction events instance.
        /// </summary>
        private readonly IPredictionEvents _predictionEvents;

        /// <summary>
        /// Represents the MELDAVEL properties service.
        /// </summary>
        private readonly IMeldavelPropertiesService _meldavelPropertiesService;

        /// <summary>
        /// Represents the loudspeaker rule.
        /// </summary>
        private readonly ILoudSpeakerRule _loudSpeakerRule;

        /// <summary>
        /// Represents the mechanics service.
        /// </summary>
        private readonly IMechanicsService _mechanicsService;

        /// <summary>
        /// The mechanic property service.
        /// </summary>
        private readonly IMechanicsPropertyService _mechanicsPropertyService;

        /// <summary>
        /// Represents the new array loader service.
        /// </summary>
        private readonly INewArrayLoaderService _newArrayLoaderService;

        /// <summary>
        /// The MELDAVEL mapping service.
        /// </summary>
        private readonly IMeldavelMappingService _meldavelMappingService;

        /// <summary>
        /// The mechanical configuration service.
        /// </summary>
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;

        /// <summary>
        /// The loudspeaker properties service.
        /// </summary>
        private readonly ILoudSpeakerPropertiesService _loudSpeakerPropertiesService;

        /// <summary>
        /// Represents the suspended subwoofer array SCL.
        /// </summary>
        private readonly ISuspendedSubwooferArraySCL _suspendedSubwooferArraySCL;

        /// <summary>
        /// Represents the suspended array SCL.
        /// </summary>
        private readonly ISuspendedArraySCL _suspendedArraySCL;

        /// <summary>
        /// Represents the SPL (Sound Pressure Level) service.
        /// </summary>
        private readonly ISPLService _splService;

        /// <summary>
        /// The ground stack array SCL.
        /// </summary>
        private readonly IGroundStackArraySCL _groundStackArraySCL;

        /// <summary>
        /// The SCL.
        /// </summary>
        private readonly ISCL _scl;

        /// <summary>
        /// The loud speaker properties handler
        /// </summary>
        private readonly ILoudSpeakerPropertiesHandler _loudSpeakerPropertiesHandler;

        /// <summary>
        /// Indicates whether the system is a point source system.
        /// </summary>
        private bool _isPointSourceSystem;

        /// <summary>
        /// Indicates whether the system is a single point.
        /// </summary>
        private bool _isSinglePoint;

        /// <summary>
        /// Gets or sets a value indicating whether the system is a suspended array.
        /// </summary>
        private bool IsSuspendedArray { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the caster has been added.
        /// </summary>
        private bool IsCasterAdded { get; set; }

        /// <summary>
        /// Gets or sets the unit of measurement for the selected value.
        /// </summary>
        /// <value>
        /// The unit of measurement as a string.
        /// </value>
        public string SelectedUnit { get; set; }

        /// <summary>
        /// Represents a constant for the "dspSection" string.
        /// </summary>
        private const string DSP_SECTION = "dspSection";

        /// <summary>
        /// Represents the default circuit color class.
        /// </summary>
        private const string DEFAULT_CIRCUIT_COLOR_CLASS = "defaultCircuitColor";

        /// <summary>
        /// Represents the Z-bottom key.
        /// </summary>
        private const string ZBOTTOM = "Zb";

        /// <summary>
        /// Z-axis reference position of the 'Z' for top position.
        /// </summary>
        private const string ZTOP = "Z";

        /// <summary>
        /// holds the current tab selected for parameters
        /// </summary>
        private string currentParameterTabShown = "Position";

        /// <summary>
        /// The selected unit with bracket.
        /// </summary>
        private string selectedUnitWithBracket = string.Empty;

        /// <summary>
        /// Represents the list of position-related sub-section properties.
        /// </summary>
        private readonly List<string> PositionSubSectionProperties = new List<string>
        {
            "speakerIndexLabelPosition",
            "posX",
            "posY",
            "posZ",
            "plusMinusIndexLabelPosition",
            "posXPlusMinus",
            "posYPlusMinus",
            "posZPlusMinus"
        };

        /// <summary>
        /// Represents a list of aiming sub-section properties.
        /// </summary>
        private readonly List<string> AimingSubSectionProperties = new List<string>
        {
            "speakerIndexLabelAiming",
            "hAngle",
            "vAngle",
            "rAngle",
            "plusMinusIndexLabelAiming",
            "hAnglePlusMinus",
            "vAnglePlusMinus",
            "rAnglePlusMinus",
            "PickPoint",
            "pickPointDummyPlusMinus"
        };

        /// <summary>
        /// A list of properties related to the DSP sub-section.
        /// </summary>
        private readonly List<string> DSPSubSectionProperties = new List<string>
        {
            "emptyLabelDsp",
            "dspLabelGain",
            "dspLabelDelay",
            "speakerIndexLabelGainDelay",
            "gain",
            "delay",
            "plusMinusIndexLabelDSP",
            "gainPlusMinus",
            "delayPlusMinus"
        };

        /// <summary>
        /// The list of properties that need to be removed when the method is set to "manual".
        /// </summary>
        private readonly List<string> MethodManualRemoveProperties = new List<string>
        {
            "SpacingMethod",
            "spacingProperty",
            "length",
            "groupPositionLabel",
            "groupPositionX",
            "groupPositionY",
            "groupPositionZ"
        };

        /// <summary>
        /// A list of properties that are common for single selected loudspeaker and SystemGroup.
        /// </summary>
        private readonly List<string> SingleSelectedProperties = new List<string>
        {
            "systemGroupNameLabel",
            "systemGroupName",
            "systemType",
            "totalArrays",
            "systemGroupColor",
            "hiddenLabel",
            "symmetryState",
            "axisAlignmentTabSwitch",
            "methodTabSwitch",
            "spacingProperty",
            "length",
            "groupPositionX",
            "groupPositionY",
            "groupPositionZ",
            "parameterTabSwitch",
            "speakerIndexLabelPosition",
            "posX",
            "posY",
            "posZ",
            "speakerIndexLabelAiming",
            "hAngle",
            "vAngle",
            "rAngle",
            "emptyLabelDsp",
            "dspLabelGain",
            "dspLabelDelay",
            "speakerIndexLabelGainDelay",
            "gain",
            "delay",
            "plusMinusIndexLabelPosition",
            "posXPlusMinus",
            "posYPlusMinus",
            "posZPlusMinus",
            "plusMinusIndexLabelAiming",
            "hAnglePlusMinus",
            "vAnglePlusMinus",
            "rAnglePlusMinus",
            "plusMinusIndexLabelDSP",
            "gainPlusMinus",
            "delayPlusMinus",
            "Amplifier",
            "PrimarySpeakerPreset",
            "SubwooferSpeakerPreset",
            "SecondarySpeakerPreset",
            "PrimarySpeakerCircuitGrouping",
            "SubwooferCircuitGrouping",
            "SecondarySpeakerCircuitGrouping",
            "SecondarySpeakerAmplificationMode",
            "PrimarySpeakerAmplificationMode",
            "SubwooferAmplificationMode"
        };

        /// <summary>
        /// Represents the list of properties that are not partial loading.
        /// </summary>
        private readonly List<string> NonPartialProperties = new List<string>
        {
            "MultipleLabel",
            "systemGroupNameLabel",
            "systemGroupName",
            "systemType",
            "totalArrays",
            "systemGroupColor",
            "hiddenLabel",
            "symmetryState",
            "methodTabSwitch",
            "parameterTabSwitch",
            "plusMinusIndexLabelPosition",
            "posXPlusMinus",
            "posYPlusMinus",
            "posZPlusMinus",
            "plusMinusIndexLabelAiming",
            "hAnglePlusMinus",
            "vAnglePlusMinus",
            "rAnglePlusMinus",
            "plusMinusIndexLabelDSP",
            "gainPlusMinus",
            "delayPlusMinus",
            "Amplifier",
            "PrimarySpeakerPreset",
            "SubwooferSpeakerPreset",
            "SecondarySpeakerPreset",
            "PrimarySpeakerCircuitGrouping",
            "SubwooferCircuitGrouping",
            "SecondarySpeakerCircuitGrouping",
            "SecondarySpeakerAmplificationMode",
            "PrimarySpeakerAmplificationMode",
            "SubwooferAmplificationMode"
        };

        /// <summary>
        /// The list of properties that are updated in partial view.
        /// </summary>
        private readonly HashSet<string> PartialProperties = new HashSet<string>
        {
            "axisAlignmentTabSwitch",
            "spacingProperty",
            "length",
            "groupPositionX",
            "groupPositionY",
            "groupPositionZ",
            "posX",
            "posY",
            "posZ",
            "hAngle",
            "vAngle",
            "rAngle",
            "PickPoint"
        };

        /// <summary>
        /// Represents a list of gain and delay values for an array.
        /// </summary>
        private readonly List<string> ArrayGainDelay = new List<string>
        {
            "gain",
            "delay"
        };

        /// <summary>
        /// Represents a list of position tab dependent properties.
        /// </summary>
        private readonly List<string> PositionTabDependentProperties = new List<string>
        {
            "spacingProperty",
            "length",
            "groupPositionX",
            "groupPositionY",
            "groupPositionZ"
        };

        /// <summary>
        /// Represents a list of properties for single array removal.
        /// </summary>
        private readonly List<string> SingleArrayRemoveProperties = new List<string>
        {
            "symmetryState",
            "spacingProperty",
            "length",
            "groupPositionX",
            "groupPositionY",
            "groupPositionZ",
            "methodTabSwitch"
        };

        /// <summary>
        /// Represents the boundary plane row.
        /// </summary>
        private readonly List<string> BoundaryPlaneRow = new List<string>
        {
            "boundaryPlanePosition",
            "offset"
        };

        /// <summary>
        /// The cabinet section for a loudspeaker.
        /// </summary>
        private readonly List<string> CabinetSection = new List<string>
        {
            "bullet",
            "colorBar",
            "hiddenLabel",
            "hiddenColorBar",
            "hiddenBullet",
            "cabinetLabelModel",
            "cabinetLabelAngle",
            "cabinetLabelGain",
            "cabinetIndexLabel",
            "SpeakerType",
            "SpeakerAngle",
            "CabinetGain"
        };

        /// <summary>
        /// List of properties for Distributed Subwoofer (MELDAVEL).
        /// </summary>
        private readonly List<string> MeldavelProperties = new List<string>
        {
            "SpacingMethod",
            "MeldavelAmplifier",
            "MeldavelPreset",
            "GroupGain",
            "GroupDelay",
            "MeldavelOrientation",
            "AllowMixedSubwoofers",
            "SubwooferType",
            "PositionOrientation",
            "totalCabinets",
            "emptyLabelsubwooferHeader",
            "subwooferLabelDirection",
            "subwooferLabelGain",
            "subwooferLabelDelay",
            "bulletSubwoofer",
            "SubwooferIndexLabel",
            "CabinetDirection",
            "MeldavelCabinetGain",
            "CabinetDelay"
        };

        /// <summary>
        /// Represents a list of RAngle properties.
        /// </summary>
        private readonly List<string> RAngleProperties = new List<string>
        {
            "rAnglePlusMinus",
            "rAngle"
        };

        /// <summary>
        /// Represents a list of VAngle properties.
        /// </summary>
        private readonly List<string> VAngleProperties = new List<string>
        {
            "vAnglePlusMinus",
            "vAngle"
        };

        /// <summary>
        /// List of pick point properties.
        /// </summary>
        private readonly List<string> PickPointProperty = new List<string>
        {
            "PickPoint",
            "pickPointDummyPlusMinus"
        };

        /// <summary>
        /// List of properties that corresponds to point source.
        /// </summary>
        private readonly List<string> NonPointSourceProperties = new List<string>
        {
            "totalCabinets",
            "hiddenBullet",
            "hiddenColorBar",
            "hiddenLabel",
            "cabinetLabelModel",
            "cabinetLabelAngle",
            "cabinetLabelGain",
            "bullet",
            "colorBar",
            "cabinetIndexLabel",
            "SpeakerType",
            "SpeakerAngle",
            "CabinetGain",
            "SecondarySpeakerPreset",
            "SubwooferSpeakerPreset",
            "PrimarySpeakerCircuitGrouping",
            "SecondarySpeakerCircuitGrouping",
            "SubwooferCircuitGrouping",
            "PrimarySpeakerAmplificationMode",
            "SecondarySpeakerAmplificationMode",
            "SubwooferAmplificationMode"
        };

        /// <summary>
        /// Represents the primary speaker section properties.
        /// </summary>
        private readonly List<string> PrimarySpeakerSection = new List<string>
        {
            "Amplifier",
            "PrimarySpeakerPreset",
            "PrimarySpeakerCircuitGrouping",
            "PrimarySpeakerAmplificationMode"
        };

        /// <summary>
        /// The secondary speaker section.
        /// </summary>
        private readonly List<string> SecondarySpeakerSection = new List<string>
        {
            "SecondarySpeakerPreset",
            "SecondarySpeakerCircuitGrouping",
            "SecondarySpeakerAmplificationMode"
        };

        /// <summary>
        /// Represents the list of properties for the subwoofer section.
        /// </summary>
        private readonly List<string> SubwooferSection = new List<string>
        {
            "SubwooferSpeakerPreset",
            "SubwooferCircuitGrouping",
            "SubwooferAmplificationMode"
        };

        /// <summary>
        /// Represents the model property for the speaker.
        /// </summary>
        private readonly List<string> ModelProperty = new List<string>() { "speakerModel" };

        /// <summary>
        /// HornProperty of the speaker
        /// </summary>
        private readonly List<string> HornProperty = new List<string>() { "hornOrientation" };

        /// <summary>
        /// LoudSpeakerGroupPropertiesHandler Constructor
        /// </summary>
        public LoudSpeakerGroupPropertiesHandler(IPartialPropertyService partialPropertyService,
            IArraySystemsService arraySystemsService, IAssetPropertyMetadataProcessor assetPropertyMetadataProcessor,
            ILoudSpeakerGroupPropertiesService loudSpeakerGroupPropertiesService, IAppSettingsService appSettingsService,
             PropertySystemQueryHandler queryHandler, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents,
            IPredictionAccousticsAPIs predictionAcousticsAPIs, IMeldavelPropertiesService meldavelPropertiesService,
            ILoudSpeakerRule loudSpeakerRule, IMechanicsService mechanicsService, INewArrayLoaderService newArrayLoaderService, 
            IMeldavelMappingService meldavelMappingService, IMechanicalConfigurationService mechanicalConfigurationService, 
            ILoudSpeakerPropertiesService loudSpeakerPropertiesService,
            ISuspendedSubwooferArraySCL suspendedSubwooferArraySCL, ISuspendedArraySCL suspendedArraySCL,
            ISPLService splService, IGroundStackArraySCL groundStackArraySCL, ISCL scl,
            ILoudSpeakerPropertiesHandler loudSpeakerPropertiesHandler, ILoudSpeakerGeneralPropertyService loudSpeakerGeneralPropertyService,
            IMechanicsPropertyService mechanicsPropertyService)
        {
            // The constructor only stores the injected services. The one call it makes is the
            // template lookup below, so building a handler does no group or array work.
            _partialPropertyService = partialPropertyService;
            _arraySystemsService = arraySystemsService;
            _loudSpeakerGroupPropertiesService = loudSpeakerGroupPropertiesService;
            _appSettingsService = appSettingsService;
            // The "Template" model is fetched once per handler instance. GetPropertyModels starts
            // each group's panel from a Clone() of it. UpdatePropertyModel checks incoming keys
            // against its Properties dictionary, so a key missing from the template is ignored
            // unless it starts with "a_".
            _defaultModel = assetPropertyMetadataProcessor.GetProperty("Template");
            _queryHandler = queryHandler;
            _solrozoManager = solrozoManager;
            _predictionEvents = predictionEvents;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _meldavelPropertiesService = meldavelPropertiesService;
            _loudSpeakerRule = loudSpeakerRule;
            _mechanicsService = mechanicsService;
            _mechanicsPropertyService = mechanicsPropertyService;
            _newArrayLoaderService = newArrayLoaderService;
            _meldavelMappingService = meldavelMappingService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _loudSpeakerPropertiesService = loudSpeakerPropertiesService;
            _suspendedSubwooferArraySCL = suspendedSubwooferArraySCL;
            _suspendedArraySCL = suspendedArraySCL;
            _splService = splService;
            _groundStackArraySCL = groundStackArraySCL;
            _scl = scl;
            _loudSpeakerPropertiesHandler = loudSpeakerPropertiesHandler;
            _loudSpeakerGeneralPropertyService = loudSpeakerGeneralPropertyService;
        }

        /// <summary>
        /// Updates the property model.
        /// </summary>
        /// <param name="assetId">The asset id.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="requestId">The requestId.</param>
        public void UpdatePropertyModel(string assetId, Dictionary<string, string> properties, string requestId)
        {
            // The group id is resolved before the array-level check, although only the group path
            // uses it. Ids starting with "sg_" are taken as group ids; any other id is looked up
            // as the id of an array inside a group.
            var systemGroupId = GetSystemGroupIdIfRequired(assetId);

            // Only the first entry of the dictionary is examined, here and in the lines below.
            // Further entries in the same call are not read, so a request carrying several
            // properties applies just one of them.
            if (IsArrayLevelProperty(properties.FirstOrDefault().Key))
            {
                // Boundary-plane, amplification-section and per-cabinet keys are handled by the
                // array-level handler. Returning here skips this class's transaction and all of
                // its post-processing, including the front-end refresh and the SPL and load
                // events.
                _loudSpeakerPropertiesHandler.UpdatePropertyModel(assetId, properties, requestId);
                return;
            }

            var property = properties.FirstOrDefault();

            // A key outside the template that does not start with "a_" falls out of this if. No
            // transaction runs and no message reaches the front end.
            if (_defaultModel.Properties.TryGetValue(property.Key, out var currentProperty) || property.Key.StartsWith("a_"))
            {
                if (property.Key.Equals("parameterTabSwitch"))
                {
                    // The tab value can arrive with the unit or degree suffix that
                    // UpdateParameterSectionLabelPropertyUnit appended, for example "Aiming
                    // (&deg;)"; keeping the first word stores "Aiming". The tab is kept in a
                    // field, so it decides which parameter rows the next GetPropertyModels call on
                    // this instance builds.
                    currentParameterTabShown = property.Value.Split(' ')[0];
                    // No transaction runs for a tab switch. The key "parameterTabSwitch" is in
                    // neither PartialProperties nor the gain and delay lists, so
                    // SendPropertiesToFE fires the properties-changed event for the asset, and the
                    // panel is then built with the new tab.
                    SendPropertiesToFE(property, assetId, requestId, "parameterTabSwitch");
                    return;
                }

                // EndsWith matches the plain "PickPoint" key and array-prefixed keys such as
                // "<arrayId> PickPoint". In both cases the value is written under the plain key to
                // the first array of the group only, through the mechanics property service rather
                // than the group service.
                if (property.Key.EndsWith("PickPoint"))
                {
                    var arrayId = _loudSpeakerRule.GetFirstArrayIdInSystemGroup(systemGroupId);
                    var updateProperty = new KeyValuePair<string, string>("PickPoint", property.Value);
                    var status = _mechanicsPropertyService.UpdatePropertyTransaction(arrayId, updateProperty);

                    // When this transaction does not succeed, the branch ends without
                    // post-processing and without a failure message to the front end.
                    if (status.IsSuccess())
                    {
                        LoudSpeakerPropertyUpdateOutParam param;
                        // The out param is built by the rule object from the asset and property.
                        // Its impacted ids are then widened to every loudspeaker in the group, so
                        // the SPL, load and response steps in PostProcessingUpdatePropertyModel
                        // cover all arrays that share the pick point.
                        _loudSpeakerRule.GetPropertyUpdateOutParam(assetId, property, out param);
                        var changedSystemGroupArrays = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(systemGroupId);
                        param.ImpactedSystemGroupArrayIds = changedSystemGroupArrays;
                        PostProcessingUpdatePropertyModel(assetId, requestId, param, property, systemGroupId);
                        return;
                    }
                }
                else
                {
                    // All other template keys go through the group service transaction. On success
                    // its out param carries the fields that drive every step of
                    // PostProcessingUpdatePropertyModel: IsSplRequired, IsLoadArrayRequired,
                    // IsPropertyRefreshRequired, EventType, PropertyKey and
                    // ImpactedSystemGroupArrayIds.
                    var status = _loudSpeakerGroupPropertiesService.PropertyChangedTransaction(systemGroupId, property, out var param);
                    if (status.IsSuccess())
                    {
                        PostProcessingUpdatePropertyModel(assetId, requestId, param, property, systemGroupId);
                        // Called after post-processing, so the hide-loader message for a cabinet
                        // or array count change goes out after the responses and events that the
                        // change triggered.
                        HideLoaderIfRequired(property.Key);
                    }
                    else
                    {
                        PredictionLogger.Error($"System group level property {property.Key} update is failed");
                        // Sent even on failure, with the default empty key. That key reaches the
                        // properties-changed event branch of SendPropertiesToFE, so the front end
                        // is sent the stored values again.
                        SendPropertiesToFE(property, assetId, requestId);

                        // A failed count change gets its own handling: the hide-loader message
                        // plus a notification text. The return skips the generic failure message
                        // below. Contains also matches position-prefixed MELDAVEL keys such as
                        // "<positionId> totalCabinets".
                        if (property.Key.Contains("totalCabinets") || property.Key.Equals("totalArrays"))
                        {
                            HideLoaderStateDTO hideDTO = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS", "");
                            _solrozoManager.SendMessageAsync(hideDTO);
                            SendErrorSignalRToFE("Mixed Array should have atleast one speaker");
                            return;
                        }

                        // Every other failed group-level change ends with the generic
                        // operation-failed message.
                        var failureMessage = "Last operation failed. ";
                        FEResponseDTO errorDTO = new FEResponseDTO("prediction.geometry.predictionoperationfailed", "FAILURE", failureMessage);
                        _solrozoManager.SendMessageAsync(errorDTO);

                    }

                }
            }
        }

        /// <summary>
        /// Uses the same key test as the failure path in UpdatePropertyModel. A key containing
        /// "totalCabinets", or equal to "totalArrays", sends the hide-loader message; any other key
        /// sends nothing.
        /// </summary>
        private void HideLoaderIfRequired(string key)
        {
            if (key.Contains("totalCabinets") || key.Equals("totalArrays"))
            {
                HideLoaderStateDTO hideDTO = new HideLoaderStateDTO(true, "prediction.geometry.hideloader", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(hideDTO);
            }
        }

        /// <summary>
        /// Sends the given text as a notification message with FAILURE status. The mixed-array
        /// count failure in UpdatePropertyModel uses it.
        /// </summary>
        private void SendErrorSignalRToFE(string message)
        {
            FEResponseDTO messageDTO = new FEResponseDTO("prediction.geometry.notificationmsg", "FAILURE", message);
            _solrozoManager.SendMessageAsync(messageDTO);
        }

        /// <summary>
        /// Determines whether the given key represents an array-level property.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True if the key represents an array-level property, otherwise false.</returns>
        private bool IsArrayLevelProperty(string key)
        {
            // A key is array-level when it belongs to the boundary-plane row or to the primary,
            // secondary or subwoofer amplification section, or when it has the cabinet-row form
            // "<unitId> <name>" with a CabinetSection name after the first space. Example:
            // "<unitId> CabinetGain" splits to "CabinetGain" and returns true. "<arrayId> posX"
            // returns false because posX is not a cabinet name.
            return BoundaryPlaneRow.Contains(key)
                || PrimarySpeakerSection.Contains(key) || SecondarySpeakerSection.Contains(key) || SubwooferSection.Contains(key)
                || (key.Contains(' ') && CabinetSection.Contains(key.Split(' ')[1]));
        }

        /// <summary>
        /// The update property model.
        /// </summary>
        /// <param name="assetIds">The loudspeaker group assets.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="requestId">The requestId.</param>
        public void UpdatePropertyModels(List<string> assetIds, Dictionary<string, string> properties, string requestId)
        {
            // Multi-selection edits go through the first asset id only. The remaining ids are not
            // read, and the group transaction then acts on that asset's whole group.
            UpdatePropertyModel(assetIds.FirstOrDefault(), properties, requestId);
        }

        /// <summary>
        /// Get Property Models
        /// </summary>
        /// <param name="args">The args.</param>
        /// <param name="isPartial">if set to <c>true</c> [is partial].</param>
        /// <returns>The property model</returns>
        public Dictionary<string, List<PropertyModel>> GetPropertyModels(List<string> args, bool isPartial = false)
        {
            // The unit is read again on every call and kept in fields. SelectedUnit is compared
            // with "ft" by the spacing, length, position and offset helpers.
            // selectedUnitWithBracket becomes the tab suffix; for example "ft" gives " (ft)".
            SelectedUnit = _appSettingsService.GetSelectedUnit();
            selectedUnitWithBracket = " (" + SelectedUnit.ToLower() + ")";
            var models = new Dictionary<string, List<PropertyModel>>();
            List<PropertyModel> propertyModels = new List<PropertyModel>();
            // The result always has the single key "Template". The list behind it receives one
            // model for each argument that resolves to a group, in argument order.
            models.Add("Template", propertyModels);
            // The flag is passed to the data services, which return values in the user's unit. The
            // helpers below then convert only the template Min and Max limits.
            var isUnitConversionRequired = _appSettingsService.UnitConversionRequired();

            foreach (var arg in args)
            {
                // An argument may be a group id or an array id, and both resolve to a group id. An
                // argument whose lookup returns null or empty adds no model to the result.
                var systemGroupId = GetSystemGroupIdIfRequired(arg);

                if (!string.IsNullOrEmpty(systemGroupId))
                {
                    List<LoudSpeakerDTO> systemGroupArraysData = new List<LoudSpeakerDTO>();
                    // Returns the group-level model, and through the out list one DTO per array in
                    // the group. The index of each DTO is later matched to the index of a
                    // parameter row in GetLoudSpeakerPositions.
                    var groupPropertyModel = _loudSpeakerGroupPropertiesService.GetSystemGroupArrayDetails(systemGroupId, isUnitConversionRequired, out systemGroupArraysData);

                    PropertyModel clonedModel = (PropertyModel)_defaultModel.Clone();
                    // These three flags come from the group's configuration string.
                    // _isPointSourceSystem and IsSuspendedArray are fields read later by
                    // GetArraysCount, GetAmplificationAndCabinetSection, GetCabinetSection,
                    // GetSpeakerAngle and GetLoudSpeakerPositions, so with several arguments they
                    // hold the values of the group being built at that moment.
                    _isPointSourceSystem = _predictionAcousticsAPIs.IsPointSourceSystem(groupPropertyModel.Configuration);
                    IsSuspendedArray = _predictionAcousticsAPIs.IsSuspendedSystem(groupPropertyModel.Configuration);
                    var isMeldavel = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(groupPropertyModel.Configuration);

                    // With several assets selected, the per-group fields and MELDAVEL fields are
                    // removed so that only properties shared by the selection remain.
                    if (args.Count > 1)
                    {
                        SingleSelectedProperties.AddRange(MeldavelProperties);
                        clonedModel.RemoveProperties(SingleSelectedProperties);
                    }
                    else if (isPartial)
                    {
                        // A partial refresh keeps only rows that change with layout and parameter
                        // edits. The group-wide rows in NonPartialProperties are removed; then
                        // spacing, length, group position and the current tab's parameter rows are
                        // filled. Amplification, cabinet, caster, boundary and model rows are not
                        // touched in this branch.
                        clonedModel.RemoveProperties(NonPartialProperties);

                        // GetSpacing must run before GetLength. The length limits are derived from
                        // the spacing row's Min and Max after GetSpacing has converted them to
                        // feet.
                        GetSpacing(clonedModel, groupPropertyModel);

                        GetLength(clonedModel, groupPropertyModel, systemGroupArraysData);

                        // Group position is filled only for the Auto method. For Manual, the full
                        // build removes the group position rows through
                        // MethodManualRemoveProperties.
                        if (groupPropertyModel.Method.Equals(SystemGroupConstants.Method.Auto.GetEnumDescription()))
                        {
                            GetGroupPosition(clonedModel, groupPropertyModel);
                        }

                        // With isPartial true, the Aiming tab skips its layout change and its
                        // roll-angle removal, so those parts keep their template form.
                        GetParametersSectionProperties(isMeldavel, clonedModel, groupPropertyModel, systemGroupArraysData, true);

                        // Appends the unit or degree suffix to the tab value after
                        // GetParametersSectionProperties has written it.
                        UpdateParameterSectionLabelPropertyUnit(clonedModel);
                    }
                    else if (groupPropertyModel != null)
                    {
                        // In the full build, the data of the group's first array stands for the
                        // whole group. The mechanical id, the mechanical and acoustic units, the
                        // frame options, the boundary, the offset, and the amplification and
                        // cabinet rows all come from that one array.
                        var systemGroupArrayId = _loudSpeakerRule.GetFirstArrayIdInSystemGroup(systemGroupId);
                        SystemGroupArraysPropertyModel systemGroupArraysPropertyModel = _arraySystemsService.GetSystemGroupArrayProperties(systemGroupArrayId, isUnitConversionRequired);
                        var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
                        // mechanicalUnits and acousticUnits together set the size of the cabinet
                        // list in GetAmplificationAndCabinetSection. acousticUnits also decides
                        // the caster row and whether each speaker settings section is kept.
                        var mechanicalUnits = _mechanicalConfigurationService.GetUpdatableMechanicalUnits(uniqueMechanicalId, groupPropertyModel.Configuration);
                        var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
                        // MELDAVEL groups have no array frame. A null frame turns off both the pick
                        // point and the single-point handling below.
                        var arrayFrameOptions = !isMeldavel ? _mechanicsPropertyService.GetArrayFrameOptions(uniqueMechanicalId) : null;
                        // _isSinglePoint is true only for a CrateHanging or ConductorCrateHanging
                        // suspension whose frame type is not Travel; a null frame gives false. It
                        // is kept in a field because GetParametersSectionProperties picks the
                        // aiming row layout from it, and GetLoudSpeakerPositions disables vAngle
                        // with it.
                        bool frameTypeIsTravel = arrayFrameOptions?.ArrayFrameType == ArrayFrameType.Travel.GetEnumDescription();
                        _isSinglePoint = ((arrayFrameOptions != null && arrayFrameOptions.SuspensionPoints == ArrayFrameSuspensionType.CrateHanging) ||
                            (arrayFrameOptions != null && arrayFrameOptions.SuspensionPoints == ArrayFrameSuspensionType.ConductorCrateHanging)) && !frameTypeIsTravel;

                        if (!isMeldavel)
                        {
                            // Keeps or removes the pick point column. It applies the same
                            // single-point test as the line above, so the column stays only when
                            // _isSinglePoint is also true and the frame reports pick point
                            // options.
                            GetPickPointInAcousticsPanel(clonedModel, arrayFrameOptions, systemGroupArrayId, uniqueMechanicalId);
                        }
                        else
                        {
                            clonedModel.RemoveProperties(PickPointProperty);
                        }

                        // MultipleLabel is kept only in the multi-selection branch, which does not
                        // list it for removal. The partial branch removes it through
                        // NonPartialProperties, and the full build removes it here.
                        clonedModel.RemoveProperties(new List<string>() { "MultipleLabel" });

                        // MaxArrayCount becomes the Max of totalArrays in
                        // GetGeneralSectionProperties. MaxCabinetCount becomes the Max of
                        // totalCabinetsGroupLevel for groups that are neither point-source nor
                        // MELDAVEL.
                        var cabinetCounts = _predictionAcousticsAPIs.GetDefaultAndMaxArrayCabinetCount(groupPropertyModel.ArrayId, groupPropertyModel.Configuration);

                        GetGeneralSectionProperties(clonedModel, groupPropertyModel, cabinetCounts.MaxArrayCount);

                        // Layout rows are filled in the same order as in the partial branch:
                        // orientation angle, method, spacing, length, group position and its
                        // title.
                        GetLayoutSectionProperties(clonedModel, groupPropertyModel, systemGroupArraysData);

                        // Runs after _isSinglePoint is set above, because the Aiming tab layout
                        // and the vAngle states read that field.
                        GetParametersSectionProperties(isMeldavel, clonedModel, groupPropertyModel, systemGroupArraysData);

                        // GetCaster must come before GetAmplificationAndCabinetSection. It sets
                        // IsCasterAdded and may remove the rearCaster row, and GetCabinetSection
                        // includes caster units only when IsCasterAdded is true and the rearCaster
                        // row still exists.
                        GetCaster(clonedModel, groupPropertyModel, systemGroupId, acousticUnits, uniqueMechanicalId);

                        if (isMeldavel)
                        {
                            // MELDAVEL groups get their own general, preset and per-position
                            // subwoofer rows, filled before the cabinet and amplification rows are
                            // removed below.
                            GetMeldavelProperties(systemGroupId, systemGroupArraysData, groupPropertyModel, clonedModel);

                            // For MELDAVEL the cabinet list and all three amplification sections are
                            // removed together. The MELDAVEL subwoofer section replaces them.
                            CabinetSection.AddRange(PrimarySpeakerSection);
                            CabinetSection.AddRange(SecondarySpeakerSection);
                            CabinetSection.AddRange(SubwooferSection);
                            clonedModel.RemoveProperties(CabinetSection);
                        }
                        else
                        {
                            // Groups other than MELDAVEL drop every MELDAVEL-only row, including
                            // SpacingMethod and the per-position subwoofer rows.
                            clonedModel.RemoveProperties(MeldavelProperties);

                            if (_isPointSourceSystem)
                            {
                                // Point-source groups show no group-level cabinet count. The
                                // amplification step below also removes their per-cabinet rows.
                                clonedModel.RemoveProperties(new List<string>() { "totalCabinetsGroupLevel" });
                            }
                            else
                            {
                                GetTotalCabinets(clonedModel, systemGroupArraysPropertyModel, cabinetCounts.MaxCabinetCount);
                            }

                            // The argument as passed in, a group id or an array id, is handed on
                            // for the headroom lookup in GetCabinetSection.
                            GetAmplificationAndCabinetSection(arg, systemGroupArrayId, systemGroupArraysPropertyModel, mechanicalUnits, acousticUnits, clonedModel);
                        }

                        // The boundary choices are narrowed for MELDAVEL, and the value is taken
                        // from the first array's data.
                        GetBoundaryPlane(clonedModel, systemGroupArraysPropertyModel, isMeldavel);

                        GetOffset(clonedModel, systemGroupArraysPropertyModel);

                        // With a single array, the symmetry, spacing, length and group position
                        // values and the method switch are removed. This runs after they were
                        // filled above, so the removal is final.
                        if (groupPropertyModel.NoOfArrays == 1)
                        {
                            clonedModel.RemoveProperties(SingleArrayRemoveProperties);
                        }

                        // Manual layout removes the spacing method, spacing, length, and the group
                        // position label and values, leaving the per-array rows of the parameter
                        // section.
                        if (groupPropertyModel.Method.Equals(SystemGroupConstants.Method.Manual.GetEnumDescription()))
                        {
                            clonedModel.RemoveProperties(MethodManualRemoveProperties);
                        }

                        // Runs after GetParametersSectionProperties has written the tab name, so
                        // the suffix is appended to the current tab.
                        UpdateParameterSectionLabelPropertyUnit(clonedModel);

                        // DSP rows are hidden, not removed, when the rule reports no DSP support
                        // for the configuration.
                        GetDspSection(clonedModel, groupPropertyModel.Configuration);

                        // An empty dictionary of supported models removes the speakerModel row.
                        // Otherwise its values become the choices, and the primary speaker name
                        // becomes the current value.
                        var supportedModels = _predictionAcousticsAPIs.GetSupportedModels(groupPropertyModel.ArrayId, groupPropertyModel.Configuration);

                        if (supportedModels.Count > 0)
                        {
                            var modelName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(groupPropertyModel.ArrayId);
                            GetSupportedSpeakerModel(clonedModel, supportedModels, modelName);
                        }
                        else
                        {
                            clonedModel.RemoveProperties(ModelProperty);
                        }

                        // The horn row is shown only when the array definition gives a known horn
                        // orientation. The value itself is read for the first array from the array
                        // systems service.
                        if (_predictionAcousticsAPIs.GetHornOrientation(groupPropertyModel.ArrayId, groupPropertyModel.Configuration) != CommonSgfEnums.HornOrientation.Unknown)
                        {
                            GetHornOrientation(clonedModel, systemGroupArrayId);
                        }
                        else
                        {
                            clonedModel.RemoveProperties(HornProperty);
                        }
                    }

                    // A model is added for every resolved group, whichever branch ran, so
                    // multi-selection and partial models appear in the same list.
                    propertyModels.Add(clonedModel);
                }
            }

            return models;
        }

        /// <summary>
        /// Gets the supported speaker model.
        /// </summary>
        /// <param name="model">The property model.</param>
        /// <param name="supportedModels">The supported models.</param>
        /// <param name="modelName">Name of the model.</param>
        private void GetSupportedSpeakerModel(PropertyModel model, Dictionary<string, string> supportedModels, string modelName)
        {
            // Only the dictionary values are offered as choices; the keys are not used. The
            // current value is the primary speaker name, and it is not checked against those
            // values.
            var speakerModelProperty = model.GetProperty("speakerModel");
            speakerModelProperty.Value = modelName;
            speakerModelProperty.PossibleValues = supportedModels.Values.ToArray();
        }

        /// <summary>
        /// Gets the horn orientation.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="systemGroupArrayId">The system group array id.</param>
        private void GetHornOrientation(PropertyModel model, string systemGroupArrayId)
        {
            // The first array's horn orientation is sent as the name of its enum value through
            // ToString.
            var hornOrientation = _arraySystemsService.GetHornOrientation(systemGroupArrayId);
            var hornProperty = model.GetProperty("hornOrientation");
            hornProperty.Value = hornOrientation.ToString();
        }

        /// <summary>
        /// Gets the pick point.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="arrayFrameOptions">The ArrayFrameOptionsDTO.</param>
        /// <param name="systemGroupArrayId">The system group array id.</param>
        /// <param name="uniqueMechanicalId">The unique mechanical id.</param>
        private void GetPickPointInAcousticsPanel(PropertyModel clonedModel, ArrayFrameOptionsDTO arrayFrameOptions, string systemGroupArrayId, string uniqueMechanicalId)
        {
            // The column is removed unless the frame exists, hangs from a CrateHanging or
            // ConductorCrateHanging suspension and is not a Travel frame. A null frame removes it
            // through the first test.
            var isTravelFrame = arrayFrameOptions?.ArrayFrameType == ArrayFrameType.Travel.GetEnumDescription();
            bool isSinglePoint = (arrayFrameOptions != null && arrayFrameOptions.SuspensionPoints == ArrayFrameSuspensionType.CrateHanging) ||
            (arrayFrameOptions != null && arrayFrameOptions.SuspensionPoints == ArrayFrameSuspensionType.ConductorCrateHanging);
            if ((arrayFrameOptions == null || !isSinglePoint) || isTravelFrame)
            {
                RemovePickPointColumnFromModel(clonedModel);
                return;
            }

            // Point-source groups and suspended arrays ask for frame options through separate
            // service methods. The unit configuration returned through out is not used in this
            // method.
            SystemGroupDTO systemGroup = _mechanicsPropertyService.GetSystemGroup(systemGroupArrayId);

            Dictionary<string, List<string>> validFramePropertyOptions;
            MechanicalUnitConfig? mechanicalUnitConfig;

            if (_isPointSourceSystem)
            {
                validFramePropertyOptions = _mechanicsPropertyService.GetFramePropertyOptionsForPointSource(arrayFrameOptions, out mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
            }
            else
            {
                validFramePropertyOptions = _mechanicsPropertyService.GetFramePropertyOptionsForSuspendedArray(arrayFrameOptions, out mechanicalUnitConfig, systemGroup, uniqueMechanicalId);
            }

            // The column stays only when the options include a non-empty PickPoint list. The
            // frame's stored pick point becomes the value and that list becomes the choices.
            if (validFramePropertyOptions.TryGetValue("PickPoint", out List<string>? values) && values.Count > 0)
            {
                Property pickPointProperty = clonedModel.GetProperty("PickPoint");
                pickPointProperty.Value = arrayFrameOptions.PickPoint;
                pickPointProperty.PossibleValues = values.ToArray();

                // While the pick point column is shown, the vAnglePlusMinus entry of the
                // plus-minus row is set to hidden rather than removed.
                Property? dummyAngleProperty = clonedModel.GetProperty("vAnglePlusMinus");
                if (dummyAngleProperty != null)
                {
                    dummyAngleProperty.State = "hidden";
                }  
            }
            else
            {
                RemovePickPointColumnFromModel(clonedModel);
            }
        }

        /// <summary>
        /// Removes the pick point column from model.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        private void RemovePickPointColumnFromModel(PropertyModel clonedModel)
        {
            // Removes PickPoint and pickPointDummyPlusMinus, then gives both aiming rows the
            // layout string that GetParametersSectionProperties uses for single-point frames. When
            // that later step's layout condition holds on the Aiming tab, it overwrites this
            // layout. The null checks cover templates where a row is already gone.
            clonedModel.RemoveProperties(PickPointProperty);
            CompositeProperty aimingRow = clonedModel.GetCompositeProperty("aimingRow");
            if (aimingRow != null)
            {
                aimingRow.Layout = "layout-0.6-3.13-3.13-3.13";
            }
            var aimingPlusMinusRow = clonedModel.GetCompositeProperty("aimingplusminusRow");
            if (aimingPlusMinusRow != null)
            {
                aimingPlusMinusRow.Layout = "layout-0.6-3.13-3.13-3.13";
            }
        }

        /// <summary>
        /// Gets the system group identifier if required.
        /// </summary>
        /// <param name="assetId">The asset id.</param>
        /// <returns>The system group id</returns>
        private string GetSystemGroupIdIfRequired(string assetId)
        {
            var systemGroupId = String.Empty;

            // Ids starting with "sg_" are already group ids. Anything else is treated as an array
            // id and mapped to its group by the array systems service, whose result is returned as
            // is.
            if (assetId.StartsWith("sg_"))
            {
                systemGroupId = assetId;
            }
            else
            {
                systemGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
            }

            return systemGroupId;
        }

        /// <summary>
        /// Gets the DSP section.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="config">The system group array configuration.</param>
        private void GetDspSection(PropertyModel model, string config)
        {
            var dspSection = model.GetCompositeProperty(DSP_SECTION);
            if (dspSection != null)
            {
                // The configuration description is turned back into the Configuration enum before
                // the rule is asked. The row is set to "enabled" or "hidden" but never removed,
                // and a template without dspSection is left unchanged.
                dspSection.State = _loudSpeakerRule.IsDspSupported(EnumHelper.GetValueFromDescription<Configuration>(config)) ? "enabled" : "hidden";
            }
        }

        /// <summary>
        /// Gets the boundary plane.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="systemGroupArraysPropertyModel">Represents the system group arrays property model.</param>
        /// <param name="isMeldavel">if set to <c>true</c> [is MELDAVEL].</param>
        private void GetBoundaryPlane(PropertyModel model, SystemGroupArraysPropertyModel systemGroupArraysPropertyModel, bool isMeldavel)
        {
            var boundaryPlane = model.GetProperty("boundaryPlanePosition");

            if (isMeldavel)
            {
                // MELDAVEL groups can only sit on a boundary below them or on none. The other boundary
                // choices are filtered out of the template list.
                var boundaryValuesForMeldavel = new List<string> { "Below", "None" };
                // For MELDAVEL the template's choices are filtered in place: only "Below" and
                // "None" remain, in template order. Other configurations keep every template
                // choice.
                boundaryPlane.PossibleValues = ((object[])boundaryPlane.PossibleValues)
                    .Where(x => boundaryValuesForMeldavel.Contains(x as string))
                    .ToArray();
            }

            // For every configuration the current value comes from the first array's data, and it
            // is not checked against the filtered choices.
            boundaryPlane.Value = systemGroupArraysPropertyModel.ArrayDataInfo.Boundary;
        }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="systemGroupArraysPropertyModel">The system groups property model.</param>
        private void GetOffset(PropertyModel model, SystemGroupArraysPropertyModel systemGroupArraysPropertyModel)
        {
            var offsetValue = model.GetProperty("offset");
            // The value is truncated as read; it was fetched with the unit conversion flag. The
            // template Min and Max are in meters and are converted to feet below only when the
            // unit is "ft".
            offsetValue.Value = DoubleExtensions.TruncateValue(systemGroupArraysPropertyModel.ArrayDataInfo.Offset);
            offsetValue.Metadata.Unit = this.SelectedUnit;

            if (this.SelectedUnit.Equals("ft"))
            {
                offsetValue.Min = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(offsetValue.Min));
                offsetValue.Max = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(offsetValue.Max));
            }
        }

        /// <summary>
        /// Gets the caster.
        /// </summary>
        /// <param name="model">The property model.</param>
        /// <param name="groupPropertyModel">The group property model.</param>
        /// <param name="systemGroupId">The system group ID.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="uniqueMechanicalId">The unique mechanical ID.</param>
        private void GetCaster(PropertyModel model, SystemGroupPropertiesModel groupPropertyModel, string systemGroupId, List<AcousticUnitModel> acousticUnits, string uniqueMechanicalId)
        {
            // arrayAcousticUnits describes the array's product definition, and acousticUnits the
            // units actually in the group. arrayCasterSpeakers holds the product ids typed
            // CasterSubwoofer, and casterSupportedSpeakers those flagged IsCasterSupported.
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(groupPropertyModel.ArrayId, groupPropertyModel.Configuration);
            var arrayCasterSpeakers = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer)).Select(x => x.ProductId).ToList();
            var casterSupportedSpeakers = arrayAcousticUnits.Where(x => x.IsCasterSupported).Select(x => x.ProductId).ToList();

            // The rearCaster row is shown only when at least one unit in the group is a
            // caster-supporting product. Its value is "Yes" when a caster subwoofer product is
            // also among the group's units, otherwise "No".
            if (acousticUnits.Exists(x => casterSupportedSpeakers.Contains(x.ProductId)))
            {
                var commonAcousticUnits = acousticUnits.Select(x => x.ProductId).Distinct().ToList();
                var isFound = commonAcousticUnits.Exists(x => arrayCasterSpeakers.Contains(x));
                var value = "No";
                // IsCasterAdded is set again whenever the row is shown. When the row is removed
                // below, the field keeps its previous value, and GetCabinetSection therefore also
                // requires the rearCaster row to exist before it uses the field.
                IsCasterAdded = false;

                if (isFound)
                {
                    IsCasterAdded = true;
                    value = "Yes";
                }

                var rearCaster = model.GetProperty("rearCaster");
                rearCaster.Value = value;
                return;
            }

            model.RemoveProperties(new List<string>() { "rearCaster" });
        }

        /// <summary>
        /// Gets the amplification and cabinet section.
        /// </summary>
        /// <param name="asseId">The Asset.</param>
        /// <param name="systemGroupArrayId">The system group id.</param>
        /// <param name="systemGroupArraysPropertyModel">The system group arrays property model.</param>
        /// <param name="mechanicalUnits">The mechanical units.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="clonedModel">The cloned model.</param>
        private void GetAmplificationAndCabinetSection(string asseId, string systemGroupArrayId, SystemGroupArraysPropertyModel systemGroupArraysPropertyModel, List<MechanicalUnitModel> mechanicalUnits,
            List<AcousticUnitModel> acousticUnits, PropertyModel clonedModel)
        {
            // Point-source groups get no cabinet list. The cabinet rows, every circuit grouping
            // and amplification mode row, and the secondary and subwoofer presets are removed;
            // only the amplifier and the primary preset are filled.
            if (_isPointSourceSystem)
            {
                clonedModel.RemoveProperties(NonPointSourceProperties);
                GetAmplificationSectionForPointSource(clonedModel, systemGroupArraysPropertyModel);
                return;
            }

            // Each out flag is true when that section's circuit grouping has exactly one choice.
            // GetCabinetSection uses the flags to make cabinet rows of that speaker type
            // unselectable.
            GetAmplificationSection(clonedModel, systemGroupArraysPropertyModel, acousticUnits, out var isCircuitGroupingNotAllowedForPrimary, out var isCircuitGroupingNotAllowedForSubs, out var isCircuitGroupingNotAllowedForSecondary);

            if (acousticUnits.Count > 0)
            {
                // The subsection is grown by the acoustic plus mechanical unit count minus one;
                // for example 6 acoustic and 2 mechanical units add 7 children. GetCabinetSection
                // walks the children after the first and indexes acousticUnits in the same order,
                // treating ids that start with "mechunit_" as mechanical rows. With no acoustic
                // units nothing is added or filled.
                clonedModel.AddChildrenToCompositeProperty("cabinetsSubsection", (acousticUnits.Count + mechanicalUnits.Count) - 1);
                GetCabinetSection(asseId, clonedModel, acousticUnits, mechanicalUnits, EnumHelper.GetEnumDescription(systemGroupArraysPropertyModel.Config), systemGroupArraysPropertyModel.ArrayId, systemGroupArrayId,
                                  isCircuitGroupingNotAllowedForPrimary, isCircuitGroupingNotAllowedForSubs, isCircuitGroupingNotAllowedForSecondary);
            }
        }

        /// <summary>
        /// Gets the cabinet section.
        /// </summary>
        /// <param name="asseId">The Asset.</param>
        /// <param name="model">The model.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="mechanicalUnits">The mechanical units.</param>
        /// <param name="configuration">The Configuration.</param>
        /// <param name="arrayId">The ArrayId.</param>
        /// <param name="systemGroupArrayId">The system group ID for the array .</param>
        /// <param name="isCircuitGroupingNotAllowedForPrimary">If set to <c>true</c> [is circuit grouping not allowed for primary].</param>
        /// <param name="isCircuitGroupingNotAllowedForSubs">If set to <c>true</c> [is circuit grouping not allowed for subs].</param>
        /// <param name="isCircuitGroupingNotAllowedForSecondary">If set to <c>true</c> [is circuit grouping not allowed for secondary].</param>
        private void GetCabinetSection(string asseId, PropertyModel model, List<AcousticUnitModel> acousticUnits, List<MechanicalUnitModel> mechanicalUnits, string configuration, string arrayId, string systemGroupArrayId,
            bool isCircuitGroupingNotAllowedForPrimary, bool isCircuitGroupingNotAllowedForSubs,bool isCircuitGroupingNotAllowedForSecondary)
        {
            Property cabinetLabelGain = model.GetProperty("cabinetLabelGain");
            // The unit suffix is appended to the gain column header taken from the template.
            cabinetLabelGain.Metadata.LabelValue += " (dB)";
            var compositeProperty = model.GetCompositeProperty("cabinetsSubsection");
            var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            // Suspended arrays read relative-response data for acoustic cabinets only, and other
            // arrays for all cabinets. The list is used only by GetCabinetGain.
            var unitRelativeResponseDTOs = IsSuspendedArray ? _arraySystemsService.GetAcousticCabinetsData(uniqueMechanicalId) :
                _arraySystemsService.GetAllCabinetsData(uniqueMechanicalId);

            // cabinetIndexSuspendedArray indexes acousticUnits in every configuration.
            // cabinetNumberSA counts up from 1 for the labels of suspended arrays, and
            // cabinetNumberGS counts down from the unit count for the others. Example with four
            // units and no UnitType 1 entry: suspended labels are 1, 2, 3, 4; other labels are 4,
            // 3, 2, 1.
            var cabinetIndexSuspendedArray = 0;
            int cabinetNumberGS = acousticUnits.Count;
            int cabinetNumberSA = 1;

            var rearCasterProperty = model.GetProperty("rearCaster");
            // Caster units are included in the array definition only when GetCaster found a caster
            // and the rearCaster row was kept.
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration, IsCasterAdded && rearCasterProperty != null);
            var primarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var identicalPrimarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            // Produces the first and last primary unit ids that the speaker type helpers use for
            // the per-cabinet type rows.
            _scl.GetPreRequisitesForSCL(acousticUnits, primarySpeaker, identicalPrimarySpeaker, out var firstPrimaryAcousticUnitId, out var lastPrimaryAcousticUnitId);
            var lastAcousticUnitId = acousticUnits.LastOrDefault().AcousticUnitId;
            var subwooferGroups = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).ToList();
            var subIds = new List<IGrouping<int, AcousticUnitModel>>();
            // Only the first subwoofer product in the definition that has units in the group is
            // grouped by circuit id; later subwoofer products are not grouped. The caster loop
            // below does the same for caster subwoofers.
            foreach (var sub in subwooferGroups)
            {
                subIds = acousticUnits.Where(x => x.ProductId.Equals(sub.ProductId)).GroupBy(x => x.CircuitId).ToList();
                if (subIds.Count > 0)
                {
                    break;
                }
            }

            var casterSubwooferGroups = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer)).ToList();
            var casterSubwooferIds = new List<IGrouping<int, AcousticUnitModel>>();
            foreach (var sub in casterSubwooferGroups)
            {
                casterSubwooferIds = acousticUnits.Where(x => x.ProductId.Equals(sub.ProductId)).GroupBy(x => x.CircuitId).ToList();
                if (casterSubwooferIds.Count > 0)
                {
                    break;
                }
            }

            var secondarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            // The primary groups take both the primary and the identical primary product, grouped
            // by circuit id, and are empty when the definition has neither. The secondary groups
            // are built the same way from the secondary product.
            IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups = primarySpeaker == null && identicalPrimarySpeaker == null ?
                new List<IGrouping<int, AcousticUnitModel>>() : acousticUnits.Where(x => x.ProductId.Equals(primarySpeaker?.ProductId) || x.ProductId.Equals(identicalPrimarySpeaker?.ProductId)).GroupBy(x => x.CircuitId);
            IEnumerable<IGrouping<int, AcousticUnitModel>> secondarySpeakerGroups = secondarySpeaker == null ? new List<IGrouping<int, AcousticUnitModel>>() : acousticUnits.Where(x => x.ProductId.Equals(secondarySpeaker.ProductId)).GroupBy(x => x.CircuitId);
            _loudSpeakerPropertiesService.AddMechanicalUnitsForCabinetSection(acousticUnits, mechanicalUnits,arrayAcousticUnits,arrayId, IsSuspendedArray);
            // Headroom data is fetched once for the asset and looked up per cabinet by its
            // "u_<number>" key in HandleLimitIndication. The applicability flag is asked for with
            // false here and with true in the MELDAVEL path.
            var headroomData = _newArrayLoaderService.GetLimitIndicationDetails(asseId);
            bool isHeadroomApplicable = _partialPropertyService.IsHeadroomApplicable(false);

            // The first child is skipped. Each later child is paired with acousticUnits at the
            // running index, so the child order has to follow acousticUnits. A child missing from
            // the model still advances all three counters at the bottom of the loop.
            foreach (var cabinetKeyName in compositeProperty.CompositePropertyChildren.Skip(1))
            {
                model.CompositePropertyChildren.TryGetValue(cabinetKeyName, out var propertyValue);

                if (propertyValue != null)
                {
                    // The row takes the unit id as both its name and its id.
                    propertyValue.Name = acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId;
                    propertyValue.Id = acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId;

                    // currentUnit is the first unit carrying the same id as the indexed unit. It
                    // supplies the colour, circuit, product and orientation used below.
                    var currentUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId));

                    // The metadata is replaced, not merged. Hover is always on, and selection is
                    // off for every UnitType 1 entry and for units whose speaker type allows only
                    // one circuit grouping.
                    var isCircuitGroupingNotAllowed = IsCircuitGroupingNotAllowedForUnit(currentUnit, arrayAcousticUnits, isCircuitGroupingNotAllowedForPrimary, isCircuitGroupingNotAllowedForSubs, isCircuitGroupingNotAllowedForSecondary);
                    propertyValue.Metadata = new Metadata
                    {
                        Hover = true,
                        Selectable = !isCircuitGroupingNotAllowed
                    };

                    var hiddenColorBarValue = currentUnit != null ? currentUnit.Color : string.Empty;
                    // SameGroupIds lists the units on the same circuit. MappableIds lists the
                    // units with the same product and orientation as this one.
                    propertyValue.Metadata.SameGroupIds = acousticUnits.Where(x => x.CircuitId.Equals(currentUnit.CircuitId)).Select(x => x.AcousticUnitId).ToArray();
                    propertyValue.Metadata.MappableIds = acousticUnits.Where(x => x.ProductId.Equals(currentUnit.ProductId) && x.Orientation.Equals(currentUnit.Orientation)).Select(x => x.AcousticUnitId).ToArray();
                    var propertySet = new HashSet<string>();
                    var lastCabinetLimitIndicationTooltip = string.Empty;

                    // Each child key is a template key. It is re-keyed as "<unitId> <name>", added
                    // to the model, and the template key is removed. The cabinet index label is
                    // re-keyed "cabinetIndexLabel<k>" with k starting at 1. The new keys are
                    // collected in propertySet and replace the row's list after the loop.
                    foreach (var property in propertyValue.Properties)
                    {
                        model.Properties.TryGetValue(property, out var cabinetObject);

                        if (cabinetObject != null && cabinetObject.Name.Equals("cabinetIndexLabel"))
                        {
                            cabinetObject.Id = "cabinetIndexLabel" + (cabinetIndexSuspendedArray + 1);
                            cabinetObject.Name = "cabinetIndexLabel" + (cabinetIndexSuspendedArray + 1);
                            propertySet.Add(cabinetObject.Id);
                            model.Properties.Add(cabinetObject.Id, cabinetObject);
                            model.Properties.Remove(property);
                            // The label shows cabinetNumberSA for suspended arrays and
                            // cabinetNumberGS otherwise. A UnitType 1 entry is labelled "DF" or
                            // "BP" instead, and cabinetNumberSA steps back so the next cabinet
                            // reuses the number. Example: units [UnitType 1, other, other] in a
                            // suspended array are labelled DF, 1, 2.
                            var result = (IsSuspendedArray) ? Convert.ToString(cabinetNumberSA) : Convert.ToString(cabinetNumberGS);
                            cabinetObject.Metadata.LabelValue = result;

                            if (acousticUnits[cabinetIndexSuspendedArray].UnitType.Equals(1))
                            {
                                cabinetNumberSA--;
                                cabinetObject.Metadata.LabelValue = IsSuspendedArray ? "DF" : "BP";
                            }
                        }
                        else if (cabinetObject != null)
                        {
                            // Every other column of the row is re-keyed "<unitId> <name>", and the
                            // switch below fills it by its template name.
                            cabinetObject.Id = acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId + " " + cabinetObject.Name;
                            var cabinetObjectName = cabinetObject.Name;
                            cabinetObject.Name = acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId + " " + cabinetObject.Name;
                            propertySet.Add(cabinetObject.Id);
                            model.Properties.Add(cabinetObject.Id, cabinetObject);
                            model.Properties.Remove(property);

                            switch (cabinetObjectName)
                            {
                                case "SpeakerType":
                                    // Only the speaker type column returns a count. The ground
                                    // stack helper may change cabinetNumberGS through ref, and the
                                    // returned value replaces the loop counter before it is
                                    // decremented at the end of the row.
                                    cabinetNumberGS = GetSpeakerTypeForCabinet(acousticUnits, configuration, arrayId, systemGroupArrayId, uniqueMechanicalId, cabinetIndexSuspendedArray,
                                                                             cabinetNumberGS, rearCasterProperty, arrayAcousticUnits, firstPrimaryAcousticUnitId,
                                                                               lastPrimaryAcousticUnitId, lastAcousticUnitId, subIds, casterSubwooferIds,
                                                                               primarySpeakerGroups, secondarySpeakerGroups,cabinetObject);
                                    break;
                                case "SpeakerAngle":
                                    // Angles are written by the helper for the configuration,
                                    // chosen in GetSpeakerAngle.
                                    GetSpeakerAngle(acousticUnits, configuration, systemGroupArrayId, cabinetIndexSuspendedArray, arrayAcousticUnits, cabinetObject);
                                    break;
                                case "CabinetGain":
                                    // Gain uses the relative-response list chosen above by
                                    // IsSuspendedArray.
                                    GetCabinetGain(acousticUnits, unitRelativeResponseDTOs, cabinetIndexSuspendedArray, cabinetObject);
                                    break;
                                case "bullet":
                                    // The returned tooltip is kept in
                                    // lastCabinetLimitIndicationTooltip, which starts empty for
                                    // every new row.
                                    lastCabinetLimitIndicationTooltip = GetLimitIndicationBulletValue(acousticUnits, cabinetIndexSuspendedArray, headroomData, isHeadroomApplicable, lastCabinetLimitIndicationTooltip, cabinetObject);
                                    break;
                                case "colorBar":
                                    // Mechanical rows keep the template colour bar. continue moves
                                    // to the next property of the same row, and the row itself was
                                    // still re-keyed above.
                                    if (acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId.StartsWith("mechunit_"))
                                    {
                                        continue;
                                    }
                                    cabinetObject.Value = hiddenColorBarValue;
                                    // The cabinet's circuit colour becomes the value. The colour
                                    // "#181C21" also switches the class to the default circuit
                                    // colour class; any other colour keeps the template class.
                                    cabinetObject.Class = hiddenColorBarValue == "#181C21" ? DEFAULT_CIRCUIT_COLOR_CLASS : cabinetObject.Class;
                                    break;
                            }
                        }
                    }

                    // The row's key list is replaced with the renamed keys in the order they were
                    // added. The template keys no longer exist in the model at this point.
                    propertyValue.Properties.Clear();
                    // Update the cabinetIndexLabel Properties
                    foreach (var item in propertySet)
                    {
                        propertyValue.Properties.Add(item);
                    }
                }

                // All three counters move once per child, including children not found in the
                // model, which keeps the index aligned with acousticUnits.
                cabinetIndexSuspendedArray++;
                cabinetNumberSA++;
                cabinetNumberGS--;
            }
        }

        /// <summary>
        /// Gets the limit indication bullet value.
        /// </summary>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="cabinetIndexSuspendedArray">The cabinet index suspended array.</param>
        /// <param name="headroomData">The headroom data.</param>
        /// <param name="isHeadroomApplicable">If set to <c>true</c> [is headroom applicable].</param>
        /// <param name="limitIndicationTooltip">The limit indication tooltip.</param>
        /// <param name="arrayCabinetProperty">The array cabinet property.</param>
        /// <returns>The limit indication tooltip.</returns>
        private string GetLimitIndicationBulletValue(List<AcousticUnitModel> acousticUnits, int cabinetIndexSuspendedArray, Dictionary<string, HeadroomModel> headroomData, bool isHeadroomApplicable, string limitIndicationTooltip, Property arrayCabinetProperty)
        {
            // Mechanical rows get the single value "#181C21" as both value and only choice, and no
            // tooltip. The incoming tooltip argument is then returned unchanged.
            if (acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId.StartsWith("mechunit_"))
            {
                var value = "#181C21";
                arrayCabinetProperty.Value = value;
                List<string> values = new List<string>() { value };
                arrayCabinetProperty.PossibleValues = values.ToArray();
            }
            else
            {
                // Other rows get their bullet class and tooltip from the headroom data, and the
                // tooltip built there is returned to the caller.
                HandleLimitIndication(acousticUnits, headroomData, cabinetIndexSuspendedArray, arrayCabinetProperty, out limitIndicationTooltip, isHeadroomApplicable);
            }
            return limitIndicationTooltip;
        }

        /// <summary>
        /// Gets the cabinet gain.
        /// </summary>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="unitRelativeResponseDTOs">The unit relative response DTOs.</param>
        /// <param name="cabinetIndexSuspendedArray">The cabinet index suspended array.</param>
        /// <param name="arrayCabinetProperty">The array cabinet property.</param>
        private void GetCabinetGain(List<AcousticUnitModel> acousticUnits, List<UnitRelativeResponseDTO> unitRelativeResponseDTOs, int cabinetIndexSuspendedArray, Property arrayCabinetProperty)
        {
            // UnitType 1 entries only get a visible gain control and no value. Other units take
            // both the value and the visibility from the loudspeaker properties service.
            if (acousticUnits[cabinetIndexSuspendedArray].UnitType.Equals(1))
            {
                arrayCabinetProperty.Metadata.ControlVisibility = true;
                return;
            }

            var loudSpeakerProperty = _loudSpeakerPropertiesService.GetCabinetGain(acousticUnits, unitRelativeResponseDTOs, cabinetIndexSuspendedArray);
            arrayCabinetProperty.Value = loudSpeakerProperty.Value;
            arrayCabinetProperty.Metadata.ControlVisibility = loudSpeakerProperty.ControlVisibility;
        }

        /// <summary>
        /// Gets the speaker angle.
        /// </summary>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="systemGroupArrayId">The system group event identifier.</param>
        /// <param name="cabinetIndexSuspendedArray">The cabinet index suspended array.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="arrayCabinetProperty">The array cabinet property.</param>
        private void GetSpeakerAngle(List<AcousticUnitModel> acousticUnits, string configuration, string systemGroupArrayId, int cabinetIndexSuspendedArray, List<ArrayAcousticUnit> arrayAcousticUnits, Property arrayCabinetProperty)
        {
            // The suspended subwoofer configuration is tested first, then IsSuspendedArray; every
            // other configuration goes to the ground stack helper. Each helper writes into the
            // given cabinet property.
            if (configuration.Equals(Configuration.SuspendedSubwooferArray.GetEnumDescription()))
            {
                _suspendedSubwooferArraySCL.GetCabinetAnglesForSuspendedSubArray(acousticUnits, cabinetIndexSuspendedArray, arrayAcousticUnits, arrayCabinetProperty);
            }
            else if (IsSuspendedArray)
            {
                _suspendedArraySCL.GetCabinetAnglesForSuspendedArray(acousticUnits, cabinetIndexSuspendedArray, arrayAcousticUnits, systemGroupArrayId, arrayCabinetProperty);
            }
            else
            {
                _groundStackArraySCL.GetCabinetAnglesForGroudStackArray(acousticUnits, cabinetIndexSuspendedArray, arrayAcousticUnits, systemGroupArrayId, arrayCabinetProperty);
            }
        }

        /// <summary>
        /// Gets the type of the speaker for cabinet.
        /// </summary>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="arrayId">The array id.</param>
        /// <param name="systemGroupArrayId">The system group array id.</param>
        /// <param name="uniqueMechanicalId">The unique mechanical id.</param>
        /// <param name="cabinetIndexSuspendedArray">The cabinet index suspended array.</param>
        /// <param name="cabinetNumberGS">The cabinet number GS.</param>
        /// <param name="rearCasterProperty">The rear caster property.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="firstPrimaryAcousticUnitId">The first primary acoustic unit id.</param>
        /// <param name="lastPrimaryAcousticUnitId">The last primary acoustic unit id.</param>
        /// <param name="lastAcousticUnitId">The last acoustic unit id.</param>
        /// <param name="subwooferGroups">The subwoofer groups.</param>
        /// <param name="casterSubwooferGroups">The caster subwoofer groups.</param>
        /// <param name="primarySpeakerGroups">The primary speaker groups.</param>
        /// <param name="secondarySpeakerGroups">The secondary speaker groups.</param>
        /// <param name="arrayCabinetProperty">The array cabinet property.</param>
        /// <returns>The integer.</returns>
        private int GetSpeakerTypeForCabinet(List<AcousticUnitModel> acousticUnits, string configuration, string arrayId, string systemGroupArrayId, string uniqueMechanicalId, int cabinetIndexSuspendedArray, int cabinetNumberGS, Property rearCasterProperty, List<ArrayAcousticUnit> arrayAcousticUnits,
            string firstPrimaryAcousticUnitId, string lastPrimaryAcousticUnitId, string lastAcousticUnitId, List<IGrouping<int, AcousticUnitModel>> subwooferGroups, List<IGrouping<int, AcousticUnitModel>> casterSubwooferGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> secondarySpeakerGroups, Property arrayCabinetProperty)
        {
            // Uses the same dispatch order as GetSpeakerAngle. Only the ground stack helper
            // receives cabinetNumberGS by ref, so the other branches return the count unchanged.
            if (configuration.Equals(Configuration.SuspendedSubwooferArray.GetEnumDescription()))
            {
                _suspendedSubwooferArraySCL.GetSpeakerTypesForSuspendedSubArray(arrayId, systemGroupArrayId, acousticUnits,
                    cabinetIndexSuspendedArray, arrayAcousticUnits, firstPrimaryAcousticUnitId, arrayCabinetProperty, primarySpeakerGroups, casterSubwooferGroups);
            }
            else if (IsSuspendedArray)
            {
                _suspendedArraySCL.GetSpeakerTypesForSuspendedArray(uniqueMechanicalId, systemGroupArrayId, acousticUnits, cabinetIndexSuspendedArray, arrayAcousticUnits, firstPrimaryAcousticUnitId, lastPrimaryAcousticUnitId, subwooferGroups, casterSubwooferGroups, primarySpeakerGroups, secondarySpeakerGroups, arrayCabinetProperty, arrayId, IsCasterAdded && rearCasterProperty != null);
            }
            else
            {
                _groundStackArraySCL.GetSpeakerTypesForGroundStackArray(uniqueMechanicalId, systemGroupArrayId, acousticUnits, cabinetIndexSuspendedArray, arrayAcousticUnits, firstPrimaryAcousticUnitId, lastPrimaryAcousticUnitId, subwooferGroups, casterSubwooferGroups, primarySpeakerGroups, secondarySpeakerGroups, arrayCabinetProperty, ref cabinetNumberGS, arrayId, lastAcousticUnitId, IsCasterAdded && rearCasterProperty != null);
            }
            return cabinetNumberGS;
        }

        /// <summary>
        /// Handle limit indication.
        /// </summary>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="headroomData">The headroom for each unit.</param>
        /// <param name="cabinetIndexSuspendedArray">The index suspenedd array.</param>
        /// <param name="cabinetObject">The cabinet object.</param>
        /// <param name="limitIndicationTooltip">The limit indication tooltip.</param>
        /// <param name="isHeadroomApplicable">indicates whether headroom is applicable</param>
        private void HandleLimitIndication(List<AcousticUnitModel> acousticUnits, Dictionary<string, HeadroomModel> headroomData, int cabinetIndexSuspendedArray, Property cabinetObject, out string limitIndicationTooltip, bool isHeadroomApplicable)
        {
            string limitIndicationClass = "normal-bullet";
            limitIndicationTooltip = String.Empty;
            var tooltipType = string.Empty;
            // The part after the first underscore is parsed as a number to drop leading zeros: an
            // id "<prefix>_007" becomes "u_7", the key form of the headroom dictionary. A part
            // that is not a number makes Convert.ToInt32 throw.
            var unitId = "u_" + Convert.ToInt32((acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId.Split('_')[1])).ToString();

            // With headroom data, the class is warning-bullet when any tooltip entry carries that
            // icon class, and the tooltip is the serialised JSON. Without data, a fixed hint text
            // is used and the tooltip type stays empty.
            if (headroomData.TryGetValue(unitId, out var value))
            {
                var cabinetData = _partialPropertyService.GetHeadroomTooltip(value, false, isHeadroomApplicable);
                limitIndicationClass = cabinetData.TooltipsData.Any(x => x.IconClass == "warning-bullet") ? "warning-bullet" : "normal-bullet";
                limitIndicationTooltip = JsonConvert.SerializeObject(cabinetData);
                tooltipType = "json";
            }
            else
            {
                limitIndicationTooltip = "Select Array to view Headroom info";
            }

            // The single-item choice list holds the computed bullet class, so the bullet cannot be
            // switched to another state.
            List<string> stateValues = new List<string>() { limitIndicationClass };
            cabinetObject.PossibleValues = stateValues.ToArray();
            // The template tooltip id is prefixed with the unit id, so each cabinet row gets its
            // own tooltip id.
            cabinetObject.Metadata.IconTooltipId = acousticUnits[cabinetIndexSuspendedArray].AcousticUnitId + cabinetObject.Metadata.IconTooltipId;
            cabinetObject.Metadata.IconTooltipValue = limitIndicationTooltip;
            cabinetObject.Metadata.IconTooltipValueType = tooltipType;
            cabinetObject.Metadata.IconClass = limitIndicationClass;
        }

        /// <summary>
        /// Gets the amplification section.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="isCircuitGroupingNotAllowedForPrimary">if set to <c>true</c> [is circuit grouping not allowed for primary].</param>
        /// <param name="isCircuitGroupingNotAllowedForSubs">if set to <c>true</c> [is circuit grouping not allowed for subs].</param>
        /// <param name="isCircuitGroupingNotAllowedForSecondary">If set to <c>true</c> [is circuit grouping not allowed for secondary].</param>
        private void GetAmplificationSection(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, List<AcousticUnitModel> acousticUnits,
            out bool isCircuitGroupingNotAllowedForPrimary, out bool isCircuitGroupingNotAllowedForSubs, out bool isCircuitGroupingNotAllowedForSecondary)
        {
            // Fills the sections in a fixed order: amplifier, primary, subwoofer, secondary, then
            // titles. Each section helper removes its rows when the group has no units of that
            // speaker type, and returns its circuit grouping flag.
            isCircuitGroupingNotAllowedForPrimary = false;
            GetAmplifier(clonedModel, systemGroupArrayProperties);
            var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroupArrayProperties.ArrayId, EnumHelper.GetEnumDescription(systemGroupArrayProperties.Config));
            GetPrimarySpeakerSettingsSection(clonedModel, systemGroupArrayProperties, acousticUnits, arrayAcousticUnits, out isCircuitGroupingNotAllowedForPrimary);
            GetSubwooferSettingsSection(clonedModel, systemGroupArrayProperties, acousticUnits, arrayAcousticUnits, out isCircuitGroupingNotAllowedForSubs);
            GetSecondarySpeakerSettingsSection(clonedModel, systemGroupArrayProperties, acousticUnits, arrayAcousticUnits, out isCircuitGroupingNotAllowedForSecondary);
            UpdateSettingsSectionTitle(arrayAcousticUnits, clonedModel, acousticUnits);
        }

        /// <summary>
        /// Gets the primary speaker settings section.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="isCircuitGroupingNotAllowed">If set to <c>true</c> [is circuit grouping not allowed].</param>
        private void GetPrimarySpeakerSettingsSection(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits, out bool isCircuitGroupingNotAllowed)
        {
            isCircuitGroupingNotAllowed = false;
            // When the group holds primary units, the preset list comes from the PrimarySpeaker
            // entry; otherwise from the IdenticalPrimarySpeaker entry. The mixed flag is true only
            // when both kinds are present.
            var isIdenticalPrimarySpeakerAvailable = IsIdenticalPrimarySpeakerAvailable(acousticUnits, arrayAcousticUnits);
            var isPrimarySpeakerAvailable = IsPrimarySpeakerAvailable(acousticUnits, arrayAcousticUnits, systemGroupArrayProperties.Config);
            var speakerPresets = new List<PresetAndCircuitGroupingModel>();

            if (isPrimarySpeakerAvailable)
            {
                GetSpeakerPresets(out speakerPresets, clonedModel, systemGroupArrayProperties, "PrimarySpeakerPreset", AcousticUnitType.PrimarySpeaker, arrayAcousticUnits, isPrimarySpeakerAvailable & isIdenticalPrimarySpeakerAvailable);
            }
            else
            {
                GetSpeakerPresets(out speakerPresets, clonedModel, systemGroupArrayProperties, "PrimarySpeakerPreset", AcousticUnitType.IdenticalPrimarySpeaker, arrayAcousticUnits, isPrimarySpeakerAvailable & isIdenticalPrimarySpeakerAvailable);
            }

            // Circuit grouping is resolved from the presets just loaded. The amplification mode
            // always looks up the PrimarySpeaker entry, even when only identical primary units are
            // present.
            GetCircuitGroupingForPrimarySpeaker(clonedModel, systemGroupArrayProperties, speakerPresets, out isCircuitGroupingNotAllowed);
            GetAmplificationMode(clonedModel, systemGroupArrayProperties, "PrimarySpeakerAmplificationMode", AcousticUnitType.PrimarySpeaker, arrayAcousticUnits);
        }

        /// <summary>
        /// Gets the amplification mode for primary, secondary and subwoofer settings.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="acousticUnitType">The acoustic unit type.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="availableSubId">The available sub id.</param>
        private void GetAmplificationMode(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, string propertyName, AcousticUnitType acousticUnitType, List<ArrayAcousticUnit> arrayAcousticUnits, string availableSubId = "")
        {
            var amplificationModeProperty = clonedModel.GetProperty(propertyName);
            // First throws when the definition has no unit of the type. A non-empty availableSubId
            // switches the lookup to that product; this is how the subwoofer section uses the
            // product picked by IsSubwooferAvailable or IsCasterSubwooferAvailable.
            var arrayUnit = arrayAcousticUnits.First(x => x.AcousticUnitType.Equals(acousticUnitType));

            if (!string.IsNullOrEmpty(availableSubId))
            {
                arrayUnit = arrayAcousticUnits.First(x => x.ProductId.Equals(availableSubId));
            }

            var speakerName = arrayUnit.AcousticUnitName;
            // FirstOrDefault() returns null when no entry matches the speaker name, and the else
            // branch then removes the property.
            var selectedValue = systemGroupArrayProperties.PresetAndCircuitGroupingModel.FirstOrDefault(x => x.SpeakerName.Equals(speakerName));

            if (selectedValue != null)
            {
                amplificationModeProperty.Value = selectedValue.AmplificationMode;
                // The choices come from the array's preset data for the same speaker name. A null
                // stored mode removes the row even when choices exist.
                var presetAndCircuitGrouping = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(systemGroupArrayProperties.ArrayId, EnumHelper.GetEnumDescription(systemGroupArrayProperties.Config), false);
                var presetAndCircuitGroupingModel = presetAndCircuitGrouping.First(x => x.SpeakerName.Equals(speakerName));
                amplificationModeProperty.PossibleValues = presetAndCircuitGroupingModel.PossibleAmplificationModes.ToArray();

                if (amplificationModeProperty.Value == null)
                {
                    clonedModel.RemoveProperties(new List<string>() { propertyName });
                }
            }
            else
            {
                clonedModel.RemoveProperties(new List<string>() { propertyName });
            }
        }

        /// <summary>
        /// Gets the circuit grouping for primary speaker.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="speakerPresetsAndCG">The speaker presets and CG.</param>
        /// <param name="isCircuitGroupingNotAllowed">If set to <c>true</c> [is circuit grouping not allowed].</param>
        private void GetCircuitGroupingForPrimarySpeaker(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, List<PresetAndCircuitGroupingModel> speakerPresetsAndCG, out bool isCircuitGroupingNotAllowed)
        {
            var circuitGroupProperty = clonedModel.GetProperty("PrimarySpeakerCircuitGrouping");
            var selectedValue = string.Empty;
            var speakerName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(systemGroupArrayProperties.ArrayId);
            // The preset entry is matched by ProductId equal to the array id, not by speaker name.
            // When none matches, the template's choices stay. The stored circuit group, or empty
            // when none is stored, becomes the value.
            var currentlyLoadedModel = speakerPresetsAndCG.FirstOrDefault(x => x.ProductId.Equals(systemGroupArrayProperties.ArrayId));
            var selectedValueModel = systemGroupArrayProperties.PresetAndCircuitGroupingModel.FirstOrDefault(x => x.SpeakerName.Equals(speakerName));

            if (selectedValueModel != null)
            {
                selectedValue = selectedValueModel.CircuitGroup;
            }

            circuitGroupProperty.Value = selectedValue;

            if (currentlyLoadedModel != null)
            {
                circuitGroupProperty.PossibleValues = currentlyLoadedModel.PossibleCircuitGrouping.ToArray();
            }

            // Exactly one choice disables the row and sets the flag that makes primary cabinet
            // rows unselectable. Two or more choices enable it.
            isCircuitGroupingNotAllowed = ((object[])circuitGroupProperty.PossibleValues).Count() == 1;
            circuitGroupProperty.State = isCircuitGroupingNotAllowed ? nameof(ControlState.Disabled) : nameof(ControlState.Enabled);
        }

        /// <summary>
        /// Gets the speaker presets.
        /// </summary>
        /// <param name="speakerPresetsAndCG">The speaker presets.</param>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="acousticUnitType">The speaker.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="isMixedWithIdenticalSpeaker">if set to <c>true</c>[is mixed with identical speaker].</param>
        /// <param name="availableSubId">The available sub id.</param>
        private void GetSpeakerPresets(out List<PresetAndCircuitGroupingModel> speakerPresetsAndCG, PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, string propertyName, AcousticUnitType acousticUnitType, List<ArrayAcousticUnit> arrayAcousticUnits, bool isMixedWithIdenticalSpeaker = false, string availableSubId = "")
        {
            // The unique unit types of the mechanical configuration, keyed by type name, tell the
            // acoustics API which speakers to return presets for.
            var uniqueAcousticUnitType =  _mechanicsService.GetUniqueAcousticUnitType(systemGroupArrayProperties.UniqueMechanicalId, arrayAcousticUnits);

            // For suspended subwoofer caster subs are primary speakers
            if (systemGroupArrayProperties.Config.Equals(Configuration.SuspendedSubwooferArray))
            {
                // For the suspended subwoofer configuration, a caster subwoofer entry is replaced
                // by a PrimarySpeaker entry that carries the definition's primary unit name, so
                // the preset list is requested under that name.
                if (uniqueAcousticUnitType.TryGetValue(AcousticUnitType.CasterSubwoofer.ToString(), out var casterUnit))
                {
                    uniqueAcousticUnitType.Remove(AcousticUnitType.CasterSubwoofer.ToString());
                    var primaryUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker)).AcousticUnitName;
                    uniqueAcousticUnitType.Add(AcousticUnitType.PrimarySpeaker.ToString(), primaryUnit);
                }
            }

            speakerPresetsAndCG = _predictionAcousticsAPIs.GetPresetsForCurrentArray(systemGroupArrayProperties.ArrayId, EnumHelper.GetEnumDescription(systemGroupArrayProperties.Config), null, uniqueAcousticUnitType, isMixedWithIdenticalSpeaker: isMixedWithIdenticalSpeaker);

            var presetProperty = clonedModel.GetProperty(propertyName);
            var arrayUnit = arrayAcousticUnits.First(x => x.AcousticUnitType.Equals(acousticUnitType));

            if (!string.IsNullOrEmpty(availableSubId))
            {
                arrayUnit = arrayAcousticUnits.First(x => x.ProductId.Equals(availableSubId));
            }

            var speakerName = arrayUnit.AcousticUnitName;
            // The speaker is chosen by type or by availableSubId, and First throws if the returned
            // presets lack that speaker name. The choices are the speaker's possible presets. The
            // value is the display name of the stored preset, or of an empty preset when nothing
            // is stored.
            var currentlyLoadedModel = speakerPresetsAndCG.First(x => x.SpeakerName.Equals(speakerName));
            presetProperty.PossibleValues = currentlyLoadedModel.PossiblePresets.ToArray();
            var selectedValue = string.Empty;
            var selectedValueModel = systemGroupArrayProperties.PresetAndCircuitGroupingModel.FirstOrDefault(x => x.SpeakerName.Equals(speakerName));

            if (selectedValueModel != null)
            {
                selectedValue = selectedValueModel.Preset;
            }

            var speakerPresetName = _predictionAcousticsAPIs.GetSpeakerPresetDisplayName(systemGroupArrayProperties.ArrayId, EnumHelper.GetEnumDescription(systemGroupArrayProperties.Config), selectedValue, isMixedWithIdenticalSpeaker);
            presetProperty.Value = speakerPresetName;
        }

        /// <summary>
        /// Determines if the array has a single unit of primary speaker.
        /// </summary>
        /// <param name="acousticUnits">The current acoustic units used for cabinets.</param>
        /// <param name="arrayAcousticUnits">All the acoustic units of the array.</param>
        /// <param name="config">The current array configuration type.</param>
        /// <returns>
        /// True if there is any primary speaker otherwise false.
        /// </returns>
        private bool IsPrimarySpeakerAvailable(List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits, Configuration config)
        {
            // A suspended subwoofer array will have caster subs in place of primary
            if (config.Equals(Configuration.SuspendedSubwooferArray))
            { 
                return true; 
            }

            // For other configurations, primary speakers count as available when at least one
            // group unit has the definition's primary product id. A definition with no primary
            // entry gives false.
            var primarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var primarySpeakerList = new List<AcousticUnitModel>(); 

            if (primarySpeaker != null)
            {
                primarySpeakerList = acousticUnits.Where(x => x.ProductId.Equals(primarySpeaker.ProductId)).ToList();
            }

            return primarySpeakerList.Count > 0;
        }

        /// <summary>
        /// Determines if the array has a single unit of identical primary speaker.
        /// </summary>
        /// <param name="acousticUnits">The current acoustic units used for cabinets.</param>
        /// <param name="arrayAcousticUnits">All the acoustic units of the array.</param>
        /// <returns>
        /// True if there is any primary speaker otherwise false.
        /// </returns>
        private bool IsIdenticalPrimarySpeakerAvailable(List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            // Uses the same test as IsPrimarySpeakerAvailable for the identical primary product,
            // without the configuration shortcut.
            var identicalPrimarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            var identicalPrimarySpeakerList = new List<AcousticUnitModel>();
            
            if (identicalPrimarySpeaker != null)
            {
                identicalPrimarySpeakerList = acousticUnits.Where(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId)).ToList();
            }

            return identicalPrimarySpeakerList.Count > 0;
        }

        /// <summary>
        /// Determines if the array has a single unit of secondary speaker.
        /// </summary>
        /// <param name="acousticUnits">The current acoustic units used for cabinets.</param>
        /// <param name="arrayAcousticUnits">All the acoustic units of the array.</param>
        /// <returns>
        /// True if there is any secondary speaker otherwise false.
        /// </returns>
        private bool IsSecondarySpeakerAvailable(List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            // Uses the same test for the secondary product. A false result removes the secondary
            // settings section.
            var secondarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            var secondarySpeakerList = new List<AcousticUnitModel>();
            
            if (secondarySpeaker != null)
            {
                secondarySpeakerList = acousticUnits.Where(x => x.ProductId.Equals(secondarySpeaker.ProductId)).ToList();
            }

            return secondarySpeakerList.Count > 0;
        }

        /// <summary>
        /// Determines if the array has a single unit of subwoofer speaker.
        /// </summary>
        /// <param name="acousticUnits">The current acoustic units used for cabinets.</param>
        /// <param name="arrayAcousticUnits">All the acoustic units of the array.</param>
        /// <param name="availableSubwooferProductId">The available subwoofer product id.</param>
        /// <returns>
        /// True if there is any subwoofer speaker otherwise false.
        /// </returns>
        private bool IsSubwooferAvailable(List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits, out string availableSubwooferProductId)
        {
            // Returns the first subwoofer product, in definition order, that has at least one unit
            // in the group. The out id stays empty when none has.
            var subwooferSpeakers = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
            availableSubwooferProductId = string.Empty;

            foreach (var sub in subwooferSpeakers)
            {
                var subList = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(sub.ProductId));

                if (subList != null)
                {
                    availableSubwooferProductId = subList.ProductId;
                    break;
                }
            }

            return !string.IsNullOrEmpty(availableSubwooferProductId);
        }

        /// <summary>
        /// Determines if the array has a single unit of caster subwoofer speaker.
        /// </summary>
        /// <param name="acousticUnits">The current acoustic units used for cabinets.</param>
        /// <param name="arrayAcousticUnits">All the acoustic units of the array.</param>
        /// <param name="availableSubwooferProductId">The available subwoofer product id.</param>
        /// <returns>
        /// True if there is any subwoofer speaker otherwise false.
        /// </returns>
        private bool IsCasterSubwooferAvailable(List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits, out string availableSubwooferProductId)
        {
            // Checks for caster subwoofer units in the group, but the id it returns belongs to the
            // first Subwoofer-type entry flagged IsCasterSupported, not to the caster product.
            // Example: the group holds caster units and the definition lists a caster-supported
            // subwoofer S, so the out id is S's product id. Without caster units the id stays
            // empty.
            var subwooferSpeakers = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
            var casterSubwoofer = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer));

            availableSubwooferProductId = string.Empty;

            var subList = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(casterSubwoofer?.ProductId));

            if (subList != null)
            {
                if (subwooferSpeakers.Any()) {
                    availableSubwooferProductId = subwooferSpeakers.FirstOrDefault(x => x.IsCasterSupported).ProductId;
                }
            }

            return !string.IsNullOrEmpty(availableSubwooferProductId);
        }

        /// <summary>
        /// Gets the subwoofer settings section.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="isCircuitGroupingNotAllowed">If set to <c>true</c> [is circuit grouping not allowed].</param>
        private void GetSubwooferSettingsSection(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits, out bool isCircuitGroupingNotAllowed)
        {
            isCircuitGroupingNotAllowed = false;
            var isSubwooferAvailable = IsSubwooferAvailable(acousticUnits, arrayAcousticUnits, out var availableSubId);
            var isCasterSubwooferAvailable = IsCasterSubwooferAvailable(acousticUnits, arrayAcousticUnits, out var availableCasterSubId);

            // A regular subwoofer takes precedence over the caster path. Only when neither exists
            // is the whole subwoofer section removed, and the flag then stays false.
            if (!isSubwooferAvailable)
            {
                if (!isCasterSubwooferAvailable)
                {
                    clonedModel.RemoveProperties(SubwooferSection);
                }
                else
                {
                    // In the caster case the section is filled for the caster-supported subwoofer
                    // product, so presets, grouping and mode are those of that product.
                    GetSubwooferSettings(clonedModel, systemGroupArrayProperties, arrayAcousticUnits, availableCasterSubId, out isCircuitGroupingNotAllowed);
                }
            }
            else
            {
                GetSubwooferSettings(clonedModel, systemGroupArrayProperties, arrayAcousticUnits, availableSubId, out isCircuitGroupingNotAllowed);
            }
        }

        /// <summary>
        /// Gets the subwoofer settings.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="availableSubwooferProductId">The available subwoofer product id.</param>
        /// <param name="isCircuitGroupingNotAllowed">If set to <c>true</c> [is circuit grouping not allowed].</param>
        private void GetSubwooferSettings(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, List<ArrayAcousticUnit> arrayAcousticUnits, string availableSubwooferProductId, out bool isCircuitGroupingNotAllowed)
        {
            // All three subwoofer rows use the same product id, so the preset, the circuit
            // grouping and the mode refer to one speaker.
            GetSpeakerPresets(out var speakerPresetsAndCG, clonedModel, systemGroupArrayProperties, "SubwooferSpeakerPreset", AcousticUnitType.Subwoofer, arrayAcousticUnits, false, availableSubwooferProductId);
            GetCircuitGrouping(speakerPresetsAndCG, clonedModel, systemGroupArrayProperties, "SubwooferCircuitGrouping", AcousticUnitType.Subwoofer, arrayAcousticUnits, out isCircuitGroupingNotAllowed, availableSubwooferProductId);
            GetAmplificationMode(clonedModel, systemGroupArrayProperties, "SubwooferAmplificationMode", AcousticUnitType.Subwoofer, arrayAcousticUnits, availableSubwooferProductId);
        }

        /// <summary>
        /// Gets the circuit grouping.
        /// </summary>
        /// <param name="speakerPresetsAndCG">The speaker presets and cg.</param>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="acousticUnitType">The acoustic unit type.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="isCircuitGroupingNotAllowed">If set to <c>true</c> [is circuit grouping not allowed].</param>
        /// <param name="availableSubId">The available sub id.</param>
        private void GetCircuitGrouping(List<PresetAndCircuitGroupingModel> speakerPresetsAndCG, PropertyModel clonedModel,
            SystemGroupArraysPropertyModel systemGroupArrayProperties, string propertyName, AcousticUnitType acousticUnitType,
            List<ArrayAcousticUnit> arrayAcousticUnits, out bool isCircuitGroupingNotAllowed, string availableSubId = "")
        {
            var circuitGroupingProperty = clonedModel.GetProperty(propertyName);
            // Unlike the preset and mode helpers, these lookups use FirstOrDefault. The stored
            // circuit group and the choice list are matched to the chosen unit's name and product
            // id.
            var arrayUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(acousticUnitType));

            if (!string.IsNullOrEmpty(availableSubId))
            {
                arrayUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(availableSubId));
            }

            var selectedValue = string.Empty;
            var selectedValueModel = systemGroupArrayProperties.PresetAndCircuitGroupingModel.FirstOrDefault(x => x.SpeakerName.Equals(arrayUnit.AcousticUnitName));

            if (selectedValueModel != null)
            {
                selectedValue = selectedValueModel.CircuitGroup;
            }

            circuitGroupingProperty.Value = selectedValue;
            var currentylLoadedModel = speakerPresetsAndCG.FirstOrDefault(x => x.ProductId.Equals(arrayUnit.ProductId));

            if (currentylLoadedModel != null)
            {
                circuitGroupingProperty.PossibleValues = currentylLoadedModel.PossibleCircuitGrouping.ToArray();
            }

            // Exactly one choice disables the row and raises the flag used for cabinet
            // selectability. When no preset entry matched, the count is taken from the template
            // choices.
            isCircuitGroupingNotAllowed = ((object[])circuitGroupingProperty.PossibleValues).Count() == 1;
            circuitGroupingProperty.State = isCircuitGroupingNotAllowed ? nameof(ControlState.Disabled) : nameof(ControlState.Enabled);
        }

        /// <summary>
        /// Updates the settings section title.
        /// </summary>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        private void UpdateSettingsSectionTitle(List<ArrayAcousticUnit> arrayAcousticUnits, PropertyModel clonedModel, List<AcousticUnitModel> acousticUnits)
        {
            // Each settings section is titled with the array name looked up by its speaker name,
            // and a missing speaker keeps the template title. The subwoofer title uses the same
            // regular-then-caster choice as GetSubwooferSettingsSection.
            var primaryUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var primaryCompositeProperty = clonedModel.GetCompositeProperty("PrimarySpeaker Settings");
            primaryCompositeProperty.Title = primaryUnit != null ? _predictionAcousticsAPIs.GetArrayNameByPrimarySpeakerName(primaryUnit.AcousticUnitName) : primaryCompositeProperty.Title;
            var secondaryUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            var secondaryCompositeProperty = clonedModel.GetCompositeProperty("SecondarySpeaker Settings");
            secondaryCompositeProperty.Title = secondaryUnit != null ? _predictionAcousticsAPIs.GetArrayNameByPrimarySpeakerName(secondaryUnit.AcousticUnitName) : secondaryCompositeProperty.Title;
            IsSubwooferAvailable(acousticUnits, arrayAcousticUnits, out var availableSubId);

            if (string.IsNullOrEmpty(availableSubId))
            {
                IsCasterSubwooferAvailable(acousticUnits, arrayAcousticUnits, out availableSubId);
            }

            var subwooferUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(availableSubId));
            var subwooferCompositeProperty = clonedModel.GetCompositeProperty("Subwoofer Settings");
            subwooferCompositeProperty.Title = subwooferUnit != null ? _predictionAcousticsAPIs.GetArrayNameByPrimarySpeakerName(subwooferUnit.AcousticUnitName) : subwooferCompositeProperty.Title;
        }

        /// <summary>
        /// Gets the amplification section for point source.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        private void GetAmplificationSectionForPointSource(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties)
        {
            // Point sources get only the amplifier and primary preset rows filled. Their circuit
            // grouping and mode rows were removed by the caller.
            GetAmplifier(clonedModel, systemGroupArrayProperties);
            GetSpeakerPresetsForPointSource(clonedModel, systemGroupArrayProperties, "PrimarySpeakerPreset");
        }

        /// <summary>
        /// Gets the speaker presets for point source.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="propertyName">Name of the property.</param>
        private void GetSpeakerPresetsForPointSource(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, string propertyName)
        {
            // No unit types are passed, and the first returned entry's speaker name is taken as
            // the point-source speaker. The preset value, the choices and the section title all
            // use that name.
            var speakerPresetsAndCG = _predictionAcousticsAPIs.GetPresetsForCurrentArray(systemGroupArrayProperties.ArrayId, EnumHelper.GetEnumDescription(systemGroupArrayProperties.Config), null, null);
            var presetProperty = clonedModel.GetProperty(propertyName);
            var speakerName = speakerPresetsAndCG[0].SpeakerName;
            var currentylLoadedModel = speakerPresetsAndCG.First(x => x.SpeakerName.Equals(speakerName));
            presetProperty.PossibleValues = currentylLoadedModel.PossiblePresets.ToArray();
            var selectedValue = string.Empty;
            var selectedValueModel = systemGroupArrayProperties.PresetAndCircuitGroupingModel.FirstOrDefault(x => x.SpeakerName.Equals(speakerName));

            if (selectedValueModel != null)
            {
                selectedValue = selectedValueModel.Preset;
            }

            var speakerPresetName = _predictionAcousticsAPIs.GetSpeakerPresetDisplayName(systemGroupArrayProperties.ArrayId, EnumHelper.GetEnumDescription(systemGroupArrayProperties.Config), selectedValue, false);
            presetProperty.Value = speakerPresetName;
            UpdateSettingsSectionTitleForPointSource(clonedModel, speakerName);
        }

        /// <summary>
        /// Gets the secondary speaker settings section.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        /// <param name="acousticUnits">The acoustic units.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="isCircuitGroupingNotAllowed">if set to <c>true</c> [is circuit grouping not allowed].</param>
        private void GetSecondarySpeakerSettingsSection(PropertyModel clonedModel, SystemGroupArraysPropertyModel systemGroupArrayProperties, List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits, out bool isCircuitGroupingNotAllowed)
        {
            isCircuitGroupingNotAllowed = false;
            // When the group has no secondary units, the three secondary rows are removed and the
            // flag stays false.
            var isSecondaryAvailable = IsSecondarySpeakerAvailable(acousticUnits, arrayAcousticUnits);

            if (!isSecondaryAvailable)
            {
                clonedModel.RemoveProperties(SecondarySpeakerSection);
                return;
            }

            GetSpeakerPresets(out var speakerPresetsAndCG, clonedModel, systemGroupArrayProperties, "SecondarySpeakerPreset", AcousticUnitType.SecondarySpeaker, arrayAcousticUnits);
            GetCircuitGrouping(speakerPresetsAndCG, clonedModel, systemGroupArrayProperties, "SecondarySpeakerCircuitGrouping", AcousticUnitType.SecondarySpeaker, arrayAcousticUnits, out isCircuitGroupingNotAllowed);
            GetAmplificationMode(clonedModel, systemGroupArrayProperties, "SecondarySpeakerAmplificationMode", AcousticUnitType.SecondarySpeaker, arrayAcousticUnits);
        }

        /// <summary>
        /// Gets the is circuit grouping not allowed for unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="arrayAcousticUnits">The array acoustic units.</param>
        /// <param name="isCircuitGroupingNotAllowedForPrimary">if set to <c>true</c> [is circuit grouping not allowed for primary].</param>
        /// <param name="isCircuitGroupingNotAllowedForSubs">if set to <c>true</c> [is circuit grouping not allowed for subs].</param>
        /// <param name="isCircuitGroupingNotAllowedForSecondary">if set to <c>true</c> [is circuit grouping not allowed for secondary].</param>
        /// <returns>
        /// True when the parameter is not allowed for the unit.
        /// </returns>
        private bool IsCircuitGroupingNotAllowedForUnit(AcousticUnitModel? unit, List<ArrayAcousticUnit> arrayAcousticUnits, bool isCircuitGroupingNotAllowedForPrimary, bool isCircuitGroupingNotAllowedForSubs, bool isCircuitGroupingNotAllowedForSecondary)
        {
            // A null unit stays selectable, a UnitType 1 entry is never selectable, and a unit
            // whose product is missing from the definition stays selectable. Otherwise the flag
            // for the unit's speaker type decides: identical primary shares the primary flag, and
            // caster subwoofers share the subwoofer flag.
            if (unit == null)
            {
                return false;
            }
            if (unit.UnitType.Equals(1))
            {
                return true;
            }

            var arrayUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(unit.ProductId));

            if (arrayUnit == null)
            {
                return false;
            }

            switch (arrayUnit.AcousticUnitType)
            {
                case AcousticUnitType.PrimarySpeaker:
                case AcousticUnitType.IdenticalPrimarySpeaker:
                    return isCircuitGroupingNotAllowedForPrimary;
                case AcousticUnitType.Subwoofer:
                case AcousticUnitType.CasterSubwoofer:
                    return isCircuitGroupingNotAllowedForSubs;
                case AcousticUnitType.SecondarySpeaker:
                    return isCircuitGroupingNotAllowedForSecondary;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Updates the settings section title for point source.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="acousticUnitName">Name of the acoustic unit.</param>
        private void UpdateSettingsSectionTitleForPointSource(PropertyModel clonedModel, string acousticUnitName)
        {
            // The point-source section title is the array name looked up by the speaker name.
            var primaryCompositeProperty = clonedModel.GetCompositeProperty("PrimarySpeaker Settings");
            primaryCompositeProperty.Title = _predictionAcousticsAPIs.GetArrayNameByPrimarySpeakerName(acousticUnitName);
        }

        /// <summary>
        /// Gets the MELDAVEL properties.
        /// </summary>
        /// <param name="systemGroupId">The system group id.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        /// <param name="clonedModel">The cloned model.</param>
        private void GetMeldavelProperties(string systemGroupId, List<LoudSpeakerDTO> systemGroupArraysData, SystemGroupPropertiesModel systemGroupProperties, PropertyModel clonedModel)
        {
            // The order matters for key names. GetSubwooferSectionForMeldavel re-keys template
            // rows with position ids, so rows filled before it keep their template keys.
            // systemType is dropped. The cabinet data is read once and shared by the preset and
            // subwoofer steps.
            clonedModel.RemoveProperties(new List<string>() { "systemType" });
            // DSP Tab is not supported for MELDAVEL system group
            RemoveDspTab(clonedModel);
            UpdateTitleForTotalArrays(clonedModel);
            GetSpacingMethod(clonedModel, systemGroupProperties);
            GetTotalCabinets(clonedModel, systemGroupArraysData);
            GetGroupGainAndDelay(clonedModel, systemGroupArraysData);
            GetAmplifier(clonedModel, systemGroupArraysData);
            var meldavelCabinetsData = _meldavelPropertiesService.GetCabinetsData(systemGroupId);
            GetPreset(clonedModel, systemGroupArraysData, systemGroupProperties, meldavelCabinetsData);
            GetGroupOrientation(clonedModel, systemGroupProperties);
            GetAllowMixedSubWoofers(clonedModel, systemGroupProperties);
            GetSubwooferSectionForMeldavel(clonedModel, meldavelCabinetsData, systemGroupProperties.ArrayId, systemGroupProperties.Configuration);
        }

        /// <summary>
        /// Gets the spacing method.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetSpacingMethod(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var spacingMethodProperty = clonedModel.GetProperty("SpacingMethod");
            // The spacing method is taken from the group properties as stored; its choices stay
            // those of the template.
            spacingMethodProperty.Value = systemGroupProperties.SpacingMethod;
        }

        /// <summary>
        /// Gets the preset.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        /// <param name="meldavelCabinetsData">The MELDAVEL cabinets data.</param>
        private void GetPreset(PropertyModel clonedModel, List<LoudSpeakerDTO> systemGroupArraysData, SystemGroupPropertiesModel systemGroupProperties, List<MeldavelPropertiesModel> meldavelCabinetsData)
        {
            // Preset choices are built from the presets of every subwoofer type found in the first
            // entry's cabinet data: one lookup per cabinet-data key, using the type of that key's
            // first cabinet.
            var series = _predictionAcousticsAPIs.GetSeriesNameByArrayId(systemGroupProperties.ArrayId);
            var presetsAndCircuitGroupings = new List<PresetAndCircuitGroupingModel>();

            foreach (var subwooferCabinets in meldavelCabinetsData[0].CabinetsData)
            {
                var subProductId = subwooferCabinets.Value[0].SubwooferType;
                presetsAndCircuitGroupings.AddRange(_predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(subProductId, EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray), false));
            }

            // For the series named in this condition, each preset of the first type keeps the text
            // after its first space; for example "X 120" gives "120". The other types are not
            // consulted.
            if (series.Equals("VRX900 Series"))
            {
                var presets = new List<string>();

                foreach (var preset in presetsAndCircuitGroupings[0].PossiblePresets)
                {
                    presets.Add(preset.Substring(preset.IndexOf(' ') + 1));
                }

                GetPreset(clonedModel, systemGroupArraysData, presets);
            }
            else
            {
                // For other series the choices are the last words common to the presets of every
                // type: endings {100, 120} and {120, 140} leave {120}. An empty intersection
                // leaves no choices. The extra braces only limit the scope of temp.
                var common = new List<string>();
                {
                    var temp = new List<string>();

                    foreach (var preset in presetsAndCircuitGroupings[0].PossiblePresets)
                    {
                        common.Add(preset.Split(' ').LastOrDefault());
                    }

                    for (int i = 1; i < presetsAndCircuitGroupings.Count; i++)
                    {
                        temp.Clear();

                        foreach (var preset in presetsAndCircuitGroupings[i].PossiblePresets)
                        {
                            // temp is cleared for each type, so each intersection uses only the
                            // endings of the current type.
                            temp.Add(preset.Split(' ').LastOrDefault());
                        }

                        common = common.Intersect(temp).ToList();
                    }

                    GetPreset(clonedModel, systemGroupArraysData, common);
                }
            }
        }

        /// <summary>
        /// Gets the preset.
        /// </summary>
        /// <param name="clonedModel">Cloned model</param>
        /// <param name="systemGroupArraysData">The system groups array data.</param>
        /// <param name="presetsValues">The common presets.</param>
        private void GetPreset(PropertyModel clonedModel, List<LoudSpeakerDTO> systemGroupArraysData, List<string> presetsValues)
        {
            // " Hz" is appended to every choice. The current value is built from the first array's
            // first cabinet preset: the text after the first underscore, with remaining
            // underscores turned into spaces, plus " Hz". For example "P_120" gives "120 Hz".
            var commonPresets = presetsValues.Select(x => x + " " + "Hz").ToList();
            var presetProperty = clonedModel.GetProperty("MeldavelPreset");
            var unitRelativeResponses = _arraySystemsService.GetAcousticCabinetsData(systemGroupArraysData[0].UniqueMechanicalId);
            var presetValue = unitRelativeResponses[0].Preset;
            presetProperty.Value = presetValue.Substring(presetValue.IndexOf('_') + 1).Replace('_', ' ') + " Hz";
            presetProperty.PossibleValues = commonPresets.ToArray();
        }

        /// <summary>
        /// Gets the amplifier.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArraysData">The system groups array data.</param>
        private void GetAmplifier(PropertyModel clonedModel, List<LoudSpeakerDTO> systemGroupArraysData)
        {
            // The MELDAVEL amplifier is read from the first array of the group only.
            var amplifier = clonedModel.GetProperty("MeldavelAmplifier");
            amplifier.Value = systemGroupArraysData[0].Amplifier;
        }

        /// <summary>
        /// Gets the amplifier.
        /// </summary>
        /// <param name="model">The property model.</param>
        /// <param name="systemGroupArrayProperties">The system group array properties.</param>
        private void GetAmplifier(PropertyModel model, SystemGroupArraysPropertyModel systemGroupArrayProperties)
        {
            // The amplifier is shown read-only, with the first array's amplifier as its value.
            var amplifier = model.GetProperty("Amplifier");
            amplifier.Value = systemGroupArrayProperties.Amplifier;
            amplifier.ReadOnly = true;
        }

        /// <summary>
        /// Updates the title for total arrays.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        private void UpdateTitleForTotalArrays(PropertyModel clonedModel)
        {
            var totalArraysProperty = clonedModel.GetProperty("totalArrays");
            // MELDAVEL groups label the array count as a number of positions.
            totalArraysProperty.Title = "Number of Positions";
        }

        /// <summary>
        /// Removes the DSP tab.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        private void RemoveDspTab(PropertyModel clonedModel)
        {
            var tabItems = clonedModel.GetProperty("parameterTabSwitch");
            // SkipLast(1) drops the final choice of the template's tab list. The removal therefore
            // depends on the DSP tab being the last entry there.
            tabItems.PossibleValues = ((object[])tabItems.PossibleValues).SkipLast(1).ToArray();
        }

        /// <summary>
        /// Gets the total cabinets.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="arrayPropertyModel">The array property model.</param>
        /// <param name="maxCabinetCount">The maximum cabinet count.</param>
        private void GetTotalCabinets(PropertyModel clonedModel, SystemGroupArraysPropertyModel arrayPropertyModel, int maxCabinetCount)
        {
            // Max limits the group cabinet count to the array's maximum, and the value is the
            // first array's cabinet count.
            var totalCabinetsGroupLevel = clonedModel.GetProperty("totalCabinetsGroupLevel");
            totalCabinetsGroupLevel.Max = maxCabinetCount;
            totalCabinetsGroupLevel.Value = arrayPropertyModel.Cabinets;
        }

        /// <summary>
        /// Gets the total cabinets for MELDAVEL.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        private void GetTotalCabinets(PropertyModel clonedModel, List<LoudSpeakerDTO> systemGroupArraysData)
        {
            var totalCabinetsGroupLevel = clonedModel.GetProperty("totalCabinetsGroupLevel");

            // A common count is shown as a number. Differing counts show the text "Multiple" and
            // switch the control type to text. Example: [4, 4] gives 4, and [4, 6] gives
            // "Multiple".
            if (systemGroupArraysData.Select(x => x.NoOfCabinets).Distinct().Count() == 1)
            {
                totalCabinetsGroupLevel.Value = systemGroupArraysData[0].NoOfCabinets;
            }
            else
            {
                totalCabinetsGroupLevel.Value = "Multiple";
                totalCabinetsGroupLevel.Metadata.Type = "text";
            }
        }

        /// <summary>
        /// Gets the group orientation.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetGroupOrientation(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var meldavelOrientation = clonedModel.GetProperty("MeldavelOrientation");
            meldavelOrientation.Value = systemGroupProperties.Orientation;
        }

        /// <summary>
        /// Gets the allow mixed subwoofers.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetAllowMixedSubWoofers(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var allowMixedSubwoofersMeldavel = clonedModel.GetProperty("AllowMixedSubwoofers");
            // The value is the negation of AllowMixedProductTypes, written as "True" or "False".
            // The control is enabled only when the acoustics API allows mixing for the array and
            // the group has more than one array.
            allowMixedSubwoofersMeldavel.Value = Convert.ToString(!systemGroupProperties.AllowMixedProductTypes);
            var items = _predictionAcousticsAPIs.IsMixAllowedForMeldavel(systemGroupProperties.ArrayId) && systemGroupProperties.NoOfArrays > 1 ? Convert.ToString(ControlState.Enabled) : Convert.ToString(ControlState.Disabled);
            allowMixedSubwoofersMeldavel.State = items;
        }


        /// <summary>
        /// Gets the group gain and delay.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        private void GetGroupGainAndDelay(PropertyModel clonedModel, List<LoudSpeakerDTO> systemGroupArraysData)
        {
            var groupGain = clonedModel.GetProperty("GroupGain");
            // Group gain and delay are taken from the first array.
            groupGain.Value = systemGroupArraysData[0].InputGain;
            var groupDelay = clonedModel.GetProperty("GroupDelay");
            groupDelay.Value = systemGroupArraysData[0].Delay;
        }

        /// <summary>
        /// Gets the subwoofer properties for MELDAVEL.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="meldavelPropertiesModel">The MELDAVEL properties.</param>
        /// <param name="arrayId">The Array id.</param>
        /// <param name="configuration">The Configuration</param>
        private void GetSubwooferSectionForMeldavel(PropertyModel clonedModel, List<MeldavelPropertiesModel> meldavelPropertiesModel, string arrayId, string configuration)
        {
            // Unit suffixes are appended to the gain and delay column headers; a missing header is
            // skipped.
            var subLabelGain = clonedModel.GetProperty("subwooferLabelGain");
            if (subLabelGain != null)
            {
                subLabelGain.Metadata.LabelValue += " (dB)";
            }
            var subLabelDelay = clonedModel.GetProperty("subwooferLabelDelay");
            if (subLabelDelay != null)
            {
                subLabelDelay.Metadata.LabelValue += " (ms)";
            }
            // The first position reuses the template rows, each re-keyed "<positionId> <name>"
            // with its row reference updated. Extra positions are added later by
            // AddCompositeProperty under their own ids. Per-cabinet rows are keyed
            // "<positionId>,<unitId> <name>".
            var positionId = meldavelPropertiesModel[0].PositionId;

            UpdateIdForProperty("SubwooferType", "rowSubwooferType", clonedModel, positionId);
            // The subwoofer type choices are the MELDAVEL primary unit names of the array. The
            // value is the name for the first cabinet's type. Both are left as in the template
            // when the position has no cabinet data.
            if (meldavelPropertiesModel[0].CabinetsData.TryGetValue(positionId, out var subCabinetData))
            {
                var subType = clonedModel.GetProperty($"{positionId} SubwooferType");
                var primarySpeakerName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(subCabinetData[0].SubwooferType);
                subType.Value = primarySpeakerName;
                subType.PossibleValues = _predictionAcousticsAPIs.GetMeldavelPrimaryAcousticUnitNames(arrayId).ToArray();
            }

            UpdateIdForProperty("PositionOrientation", "row2Subwoofer", clonedModel, positionId);
            var positionOrientation = clonedModel.GetProperty($"{positionId} PositionOrientation");
            positionOrientation.Value = meldavelPropertiesModel[0].PositionOrientation;
            // Only the first position's orientation choices are set here, to Column and Row.
            positionOrientation.PossibleValues = new object[] { CommonSgfEnums.SubWooferOrientation.Column.ToString(), CommonSgfEnums.SubWooferOrientation.Row.ToString() };

            UpdateIdForProperty("totalCabinets", "row2Subwoofer", clonedModel, positionId);
            var totalCabinets = clonedModel.GetProperty($"{positionId} totalCabinets");
            // The first position's cabinet count is set, while its Max keeps the template value.
            totalCabinets.Value = meldavelPropertiesModel[0].NoOfCabinets;

            UpdateIdForProperty("emptyLabelsubwooferHeader", "rowSubCabinetSubSectionLabels", clonedModel, positionId);
            UpdateIdForProperty("subwooferLabelDirection", "rowSubCabinetSubSectionLabels", clonedModel, positionId);
            UpdateIdForProperty("subwooferLabelGain", "rowSubCabinetSubSectionLabels", clonedModel, positionId);
            UpdateIdForProperty("subwooferLabelDelay", "rowSubCabinetSubSectionLabels", clonedModel, positionId);

            UpdateIdForProperty("bulletSubwoofer", "rowSubwooferCabinetsType", clonedModel, positionId);
            UpdateIdForProperty("SubwooferIndexLabel", "rowSubwooferCabinetsType", clonedModel, positionId);
            UpdateIdForProperty("CabinetDirection", "rowSubwooferCabinetsType", clonedModel, positionId);
            UpdateIdForProperty("MeldavelCabinetGain", "rowSubwooferCabinetsType", clonedModel, positionId);
            UpdateIdForProperty("CabinetDelay", "rowSubwooferCabinetsType", clonedModel, positionId);

            // One composite child is added for each extra position, named by the position ids
            // after the first. The loop below fills those positions starting from index 1.
            clonedModel.AddCompositeProperty("sectionsubwoofers", (meldavelPropertiesModel.Count - 1), meldavelPropertiesModel.Skip(1).Select(x => x.PositionId).ToList());

            for (int i = 1; i < meldavelPropertiesModel.Count; i++)
            {
                var subType = clonedModel.GetProperty($"{meldavelPropertiesModel[i].PositionId} SubwooferType");
                
                if (meldavelPropertiesModel[i].CabinetsData.TryGetValue(meldavelPropertiesModel[i].PositionId, out var positionCabinetData))
                {
                    subType.Value = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(positionCabinetData[0].SubwooferType);
                }

                subType.PossibleValues = _predictionAcousticsAPIs.GetMeldavelPrimaryAcousticUnitNames(arrayId).ToArray();

                var positionOrientationProperty = clonedModel.GetProperty($"{meldavelPropertiesModel[i].PositionId} PositionOrientation");
                positionOrientationProperty.Value = meldavelPropertiesModel[i].PositionOrientation;

                var totalCabinetsProperty = clonedModel.GetProperty($"{meldavelPropertiesModel[i].PositionId} totalCabinets");
                totalCabinetsProperty.Value = meldavelPropertiesModel[i].NoOfCabinets;
                // The cabinet Max is set for extra positions only, from the default and maximum
                // counts of the position's first subwoofer type. The first position keeps the
                // template Max.
                var defaultMaxCabinets = _predictionAcousticsAPIs.GetDefaultAndMaxArrayCabinetCount(positionCabinetData[0].SubwooferType, configuration);
                totalCabinetsProperty.Max = defaultMaxCabinets.MaxCabinetCount;
            }

            var compositePropertyId = $"{positionId} subsectionsubwoofers";

            // The first position's composite rows are renamed only after the extra positions were
            // added, and each renamed row is re-linked to its parent. The last three calls use the
            // subsection id renamed by the first call.
            UpdateIdForCompositeProperty("sectionsubwoofers", "subsectionsubwoofers", clonedModel, positionId);
            UpdateIdForCompositeProperty(compositePropertyId, "rowSubwooferType", clonedModel, positionId);
            UpdateIdForCompositeProperty(compositePropertyId, "row2Subwoofer", clonedModel, positionId);
            UpdateIdForCompositeProperty(compositePropertyId, "rowSubwooferCabinetsType", clonedModel, positionId);

            // Resetting the picker makes each build hand out colours from the start of its
            // sequence, so a position keeps its colour across refreshes as long as the position
            // order stays the same.
            MeldavelPropertiesColorPicker.ResetColorPicker();

            for (int i = 0; i < meldavelPropertiesModel.Count; i++)
            {
                // Cabinet rows are added to every position's subsection, the first one included,
                // from that position's own cabinet data.
                clonedModel.AddCabinetsToSubsection($"{meldavelPropertiesModel[i].PositionId} subsectionsubwoofers", $"{meldavelPropertiesModel[i].PositionId} rowSubwooferCabinetsType", meldavelPropertiesModel[i]);
                var subSection = clonedModel.GetCompositeProperty($"{meldavelPropertiesModel[i].PositionId} subsectionsubwoofers");
                subSection.Metadata.Color = MeldavelPropertiesColorPicker.GetNextColor();
            }

            var positionsCount = meldavelPropertiesModel.Count;

            // Asked with true here, unlike the false used for array cabinets in GetCabinetSection.
            bool isHeadroomApplicable = _partialPropertyService.IsHeadroomApplicable(true);

            for (int position = 0; position < positionsCount; position++)
            {
                var cabinetsInPosition = meldavelPropertiesModel[position].CabinetsData[meldavelPropertiesModel[position].PositionId];
                int cabinetCount = cabinetsInPosition.Count;
                // Headroom data is fetched per position id, and each cabinet is looked up in it by
                // unit number.
                var headroomData = _newArrayLoaderService.GetLimitIndicationDetails(meldavelPropertiesModel[position].PositionId);

                var subType = cabinetsInPosition[0].SubwooferType;
                // The front or rear direction is editable only when the position's first subwoofer
                // type allows rear. The state is shared by all cabinets of the position.
                var directionState = _predictionAcousticsAPIs.IsRearAllowed(subType, configuration, subType) ? Convert.ToString(ControlState.Enabled) : Convert.ToString(ControlState.Disabled);

                foreach (var cabinet in cabinetsInPosition)
                {
                    // Keys follow the per-cabinet form "<positionId>,<unitId> <name>".
                    // GetPartialProperties splits the comma part of such keys to find the unit id.
                    var keyName = $"{meldavelPropertiesModel[position].PositionId},{cabinet.SubwooferUnitId} ";
                    var bulletSubwoofer = clonedModel.GetProperty($"{keyName}bulletSubwoofer");
                    var arrayCabinetProperty = bulletSubwoofer;
                    MeldavelLimitIndication(arrayCabinetProperty, meldavelPropertiesModel[position].PositionId, headroomData, cabinet.SubwooferUnitId, isHeadroomApplicable);

                    var subwooferIndexLabel = clonedModel.GetProperty($"{keyName}SubwooferIndexLabel");
                    // Labels count down: three cabinets are labelled 3, 2, 1 in list order.
                    subwooferIndexLabel.Metadata.LabelValue = cabinetCount.ToString();

                    var subwooferCabinetPosition = clonedModel.GetProperty($"{keyName}CabinetDirection");
                    // Direction is shown as "R" for rear cabinets and "F" otherwise.
                    subwooferCabinetPosition.Value = cabinet.IsRear ? "R" : "F";
                    subwooferCabinetPosition.State = directionState;

                    var subwooferCabinetGain = clonedModel.GetProperty($"{keyName}MeldavelCabinetGain");
                    subwooferCabinetGain.Value = cabinet.Gain;
                    // Gain and delay use the same countdown value, so only the last cabinet of the
                    // position, the one labelled 1, is enabled, except in the single-position Row
                    // case.
                    UpdateGainDelayControlState(cabinetCount, subwooferCabinetGain, meldavelPropertiesModel[position].PositionOrientation, positionsCount);

                    var subwooferCabinetDelay = clonedModel.GetProperty($"{keyName}CabinetDelay");
                    subwooferCabinetDelay.Value = cabinet.Delay;
                    UpdateGainDelayControlState(cabinetCount, subwooferCabinetDelay, meldavelPropertiesModel[position].PositionOrientation, positionsCount);

                    cabinetCount--;
                }
            }
        }

        /// <summary>
        /// Displays the control based on delay position.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="property">The  property.</param>
        /// <param name="positionOrientation">Indicates the subwoofer orientation.</param>
        /// <param name="noOfPositions">Total Positions of an array.</param>
        private static void UpdateGainDelayControlState(int index, Property property, CommonSgfEnums.SubWooferOrientation positionOrientation, int noOfPositions)
        {
            // Only index 1 is enabled. Example with three cabinets: indices 3, 2, 1 give disabled,
            // disabled, enabled. A group with a single position in Row orientation enables every
            // cabinet.
            property.State = index == 1 ? Convert.ToString(ControlState.Enabled) : Convert.ToString(ControlState.Disabled);

            if (noOfPositions == 1 && positionOrientation.Equals(CommonSgfEnums.SubWooferOrientation.Row))
            {
                property.State = Convert.ToString(ControlState.Enabled);
            }
        }

        /// <summary>
        /// Meldavel Limit indication.
        /// </summary>
        /// <param name="cabinetObject">The cabinet object.</param>
        /// <param name="positionId">The position id.</param>
        /// <param name="positionHeadroom">The headroom data of the position.</param>
        /// <param name="subwooferUnitId">The unit relative id.</param>
        /// <param name="isHeadroomApplicable">The headroom applicable property.</param>
        private void MeldavelLimitIndication(Property cabinetObject, string positionId, Dictionary<string, HeadroomModel> positionHeadroom, string subwooferUnitId, bool isHeadroomApplicable)
        {
            // The tooltip id prefix is "<positionId>_<unitId>_". The headroom key uses the number
            // after the unit id's first underscore, so "<prefix>_007" becomes "u_7"; a part that
            // is not a number throws.
            var key = $"{positionId}" + "_" + $"{subwooferUnitId}" + "_";
            var limitIndicationClass = "normal-bullet";
            var limitIndicationTooltip = string.Empty;
            var unitId = "u_" + Convert.ToInt32((subwooferUnitId.Split('_')[1])).ToString();

            // With no headroom entry, the class stays normal-bullet and the tooltip stays empty.
            if (positionHeadroom.TryGetValue(unitId, out var value))
            {
                var cabinetData = _partialPropertyService.GetHeadroomTooltip(value, true, isHeadroomApplicable);
                limitIndicationClass = cabinetData.TooltipsData.Any(x => x.IconClass == "warning-bullet") ? "warning-bullet" : "normal-bullet";
                limitIndicationTooltip = JsonConvert.SerializeObject(cabinetData);
            }

            List<string> stateValues = new List<string>() { limitIndicationClass };
            cabinetObject.PossibleValues = stateValues.ToArray();
            cabinetObject.Metadata.IconTooltipId = key + cabinetObject.Metadata.IconTooltipId;
            cabinetObject.Metadata.IconTooltipValue = limitIndicationTooltip;
            // The value type is "json" even when no headroom data was found and the tooltip is
            // empty.
            cabinetObject.Metadata.IconTooltipValueType = "json";
            cabinetObject.Metadata.IconClass = limitIndicationClass;
        }

        /// <summary>
        /// Updates the identifier for property.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        /// <param name="rowId">The row id.</param>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="positionId">The position id.</param>
        private static void UpdateIdForProperty(string propertyId, string rowId, PropertyModel clonedModel, string positionId)
        {
            // Moves one template row to the key "<positionId> <propertyId>". The property gets the
            // new id and name, the old key is removed by id, the new key is added, and the parent
            // row's list swaps the old key for the new one. The template key no longer exists
            // afterwards.
            var subtypeObject = clonedModel.GetProperty(propertyId);
            subtypeObject.Id = positionId + " " + propertyId;
            subtypeObject.Name = positionId + " " + propertyId;
            clonedModel.RemovePropertiesById(new List<string> { propertyId });
            clonedModel.Properties.Add(subtypeObject.Id, subtypeObject);

            var rowObject = clonedModel.GetCompositeProperty(rowId);
            rowObject.Properties.Remove(propertyId);
            rowObject.Properties.Add(subtypeObject.Id);
        }

        /// <summary>
        /// Updates the identifier for composite for property.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="propertyId">The property id.</param>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="positionId">The position id.</param>
        private static void UpdateIdForCompositeProperty(string parentId, string propertyId, PropertyModel clonedModel, string positionId)
        {
            // Renames a composite row to "<positionId> <propertyId>" and lets the model re-link it
            // under parentId.
            var compositeProperty = clonedModel.GetCompositeProperty(propertyId);
            var id = positionId + " " + propertyId;
            compositeProperty.Id = id;
            compositeProperty.Name = id;
            clonedModel.UpdateParent(parentId, propertyId, compositeProperty);
        }

        /// <summary>
        /// Gets the general section properties.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system groups data.</param>
        /// <param name="maxArrayCount">The maximum array count.</param>
        private void GetGeneralSectionProperties(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties, int maxArrayCount)
        {
            // Fills name, system type, array count with its maximum, and symmetry state, each from
            // the group properties.
            GetGroupName(clonedModel, systemGroupProperties);
            GetSystemType(clonedModel, systemGroupProperties);
            GetArraysCount(clonedModel, systemGroupProperties, maxArrayCount);
            GetSymetryState(clonedModel, systemGroupProperties);
        }

        /// <summary>
        /// Gets the layout section properties.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system groups data.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        private void GetLayoutSectionProperties(PropertyModel clonedModel, PredictionDTO.ArrayTemplate.SystemGroupPropertiesModel systemGroupProperties, List<LoudSpeakerDTO> systemGroupArraysData)
        {
            // Full-build layout order: orientation angle, method, spacing, length, group position
            // and title. GetSpacing still runs before GetLength, because the length limits use the
            // converted spacing limits.
            GetOrientationAngle(clonedModel, systemGroupProperties);
            GetLayoutMethod(clonedModel, systemGroupProperties);
            GetSpacing(clonedModel, systemGroupProperties);
            GetLength(clonedModel, systemGroupProperties, systemGroupArraysData);
            GetGroupPosition(clonedModel, systemGroupProperties);
            GetGroupPositionTitle(clonedModel, systemGroupProperties);
        }

        /// <summary>
        /// Gets the orientation angle.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetOrientationAngle(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var orientationAngle = clonedModel.GetProperty("OrientationAngle");
            // The orientation angle is taken as stored, without truncation or unit change.
            orientationAngle.Value = systemGroupProperties.OrientationAngle;
        }

        /// <summary>
        /// Get Group Position Title.
        /// </summary>
        /// <param name="model">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetGroupPositionTitle(PropertyModel model, PredictionDTO.ArrayTemplate.SystemGroupPropertiesModel systemGroupProperties)
        {
            var groupPositionSubsection = model.GetCompositeProperty("GroupPositionSubsection");
            // The top-position rule picks the title suffix and whether the subsection header is
            // clickable. Bottom-position configurations get " (Bottom)" and a header that cannot
            // be clicked.
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroupProperties.Configuration));
            string title = useTopPosition ? GetTitleForSuspendedArrays() : " (Bottom)";
            groupPositionSubsection.Title += title;
            groupPositionSubsection.Metadata.Clickable = useTopPosition;
        }

        private string GetTitleForSuspendedArrays()
        {
            // With Z bottom shown, the suffix says that X and Y are top values and Z is a bottom
            // value, matching what GetGroupPosition writes.
            bool showZbottom = _appSettingsService.GetShowZBottomForArrays();
            if (!showZbottom)
            {
                return " (Top)";
            }
            return " (X, Y Top / Z Bottom)";
        }
        /// <summary>
        /// Gets the parameters section properties.
        /// </summary>
        /// <param name="isMeldavel">if set to <c>true</c> [is Distributed Subwoofer Array].</param>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        /// <param name="isPartial">if set to <c>true</c> [is partial].</param>
        private void GetParametersSectionProperties(bool isMeldavel, PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties, List<LoudSpeakerDTO> systemGroupArraysData, bool isPartial = false)
        {
            // MELDAVEL has no DSP tab, so a DSP selection is taken back to Position.
            if (isMeldavel && currentParameterTabShown == "DSP")
            {
                currentParameterTabShown = "Position";
            }

            // The tab value is written before the per-tab rows, and
            // UpdateParameterSectionLabelPropertyUnit later appends the unit to it.
            GetParameterTabSwitch(clonedModel);

            // Each tab removes the other two tabs' rows, grows its subsection by NoOfArrays minus
            // one rows, then fills the rows. A tab name other than the three known ones removes
            // nothing and fills nothing.
            if (currentParameterTabShown == "Position")
            {
                clonedModel.RemoveProperties(AimingSubSectionProperties);
                clonedModel.RemoveProperties(DSPSubSectionProperties);
                if (systemGroupProperties.NoOfArrays > 1)
                {
                    clonedModel.AddPropertyChildren("positionSubSection", systemGroupProperties.NoOfArrays - 1);
                }
                GetLoudSpeakerPositions(systemGroupProperties, clonedModel, systemGroupArraysData, "positionSubSection", "speakerIndexLabelPosition");
            }
            else if (currentParameterTabShown == "Aiming")
            {
                clonedModel.RemoveProperties(PositionSubSectionProperties);
                clonedModel.RemoveProperties(DSPSubSectionProperties);

                if (!isPartial)
                {
                    // The aiming layout and the roll-angle removal apply to groups that are not
                    // point-source, and to point sources with an array frame and frame units. The
                    // layout is the single-point string when _isSinglePoint is set, otherwise the
                    // other string.
                    if (!_isPointSourceSystem || (systemGroupProperties.IsPointSourceWithAF && systemGroupProperties.FrameUnitsCount > 0))
                    {
                        var layout = _isSinglePoint ? "layout-0.6-3.13-3.13-3.13" : "layout-0.6-4.7-4.7";
                        var aimingRow = clonedModel.GetCompositeProperty("aimingRow");
                        aimingRow.Layout = layout;

                        var aimingPlusMinusRow = clonedModel.GetCompositeProperty("aimingplusminusRow");
                        if (aimingPlusMinusRow != null)
                        {
                            aimingPlusMinusRow.Layout = layout;
                        }
                        clonedModel.RemoveProperties(RAngleProperties);
                    }
                }
                // Configurations without vertical angle support lose both vAngle rows on this tab.
                if (!_loudSpeakerRule.IsVAngleSupportedSystem(EnumHelper.GetValueFromDescription<Configuration>(systemGroupProperties.Configuration)))
                {
                    clonedModel.RemoveProperties(VAngleProperties);
                }
                if (systemGroupProperties.NoOfArrays > 1)
                {
                    clonedModel.AddPropertyChildren("aimingSubSection", systemGroupProperties.NoOfArrays - 1);
                }
                GetLoudSpeakerPositions(systemGroupProperties, clonedModel, systemGroupArraysData, "aimingSubSection", "speakerIndexLabelAiming");
            }
            else if (currentParameterTabShown == "DSP")
            {
                clonedModel.RemoveProperties(PositionSubSectionProperties);
                clonedModel.RemoveProperties(AimingSubSectionProperties);
                if (systemGroupProperties.NoOfArrays > 1)
                {
                    // The DSP subsection is grown with AddChildrenToCompositeProperty, and
                    // GetLoudSpeakerPositions skips its first child. Position and Aiming use
                    // AddPropertyChildren, and none of their children is skipped.
                    clonedModel.AddChildrenToCompositeProperty("dspSubSection", systemGroupProperties.NoOfArrays - 1);
                }
                GetLoudSpeakerPositions(systemGroupProperties, clonedModel, systemGroupArraysData, "dspSubSection", "speakerIndexLabelGainDelay");
            }
        }

        /// <summary>
        /// Gets the loud speaker positions.
        /// </summary>
        /// <param name="systemGroupProperties">The system group properties.</param>
        /// <param name="model">The cloned model.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        /// <param name="subSection">The subSection.</param>
        /// <param name="speakerIndexLabelProperty">The speaker index label property.</param>
        private void GetLoudSpeakerPositions(SystemGroupPropertiesModel systemGroupProperties, PropertyModel model, List<LoudSpeakerDTO> systemGroupArraysData, string subSection, string speakerIndexLabelProperty)
        {
            // Rows are matched to arrays by position: the n-th row handled gets
            // systemGroupArraysData[n]. The top-position rule is read once for all rows.
            var compositeProperty = model.GetCompositeProperty(subSection);
            var systemGroupArrayIndex = 0;
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroupProperties.Configuration));

            foreach (string? loudSpeakerId in compositeProperty.CompositePropertyChildren)
            {
                // For the DSP subsection, the first child is not an array row and does not advance
                // the array index.
                if (subSection.Equals("dspSubSection") && loudSpeakerId.Equals(compositeProperty.CompositePropertyChildren.FirstOrDefault()))
                {
                    continue;
                }

                model.CompositePropertyChildren.TryGetValue(loudSpeakerId, out var loudSpeakerObject);

                if (loudSpeakerObject != null)
                {
                    HashSet<string> forIndexLabel = new HashSet<string>();
                    // The row is named after the generated loudspeaker id and gets its linked and
                    // mappable array ids. Its state, hover and selection follow whether the
                    // service allows updates of this array for this subsection.
                    loudSpeakerObject.Name = systemGroupArraysData[systemGroupArrayIndex].GeneratedLoudSpeakerId;
                    UpdateMappableIds(loudSpeakerObject, systemGroupArraysData[systemGroupArrayIndex].GeneratedLoudSpeakerId);

                    bool arrayUpdateAllowed = _loudSpeakerGroupPropertiesService.IsArrayUpdateAllowed(subSection, systemGroupArraysData[systemGroupArrayIndex].GeneratedLoudSpeakerId);
                    UpdateRowState(arrayUpdateAllowed, loudSpeakerObject);

                    foreach (string? property in loudSpeakerObject.Properties)
                    {
                        model.Properties.TryGetValue(property, out var itemObject);

                        // The index label is re-keyed to the label name plus the 1-based array
                        // number, and it shows that number. Every other property is re-keyed
                        // "<loudspeakerId> <name>". The new keys are collected and replace the
                        // row's list at the end.
                        if (itemObject != null && itemObject.Name.Equals(speakerIndexLabelProperty))
                        {
                            itemObject.Id = $"{speakerIndexLabelProperty}" + (systemGroupArrayIndex + 1);
                            itemObject.Name = $"{speakerIndexLabelProperty}" + (systemGroupArrayIndex + 1);
                            forIndexLabel.Add(itemObject.Id);
                            model.Properties.Add(itemObject.Id, itemObject);
                            model.Properties.Remove(property);
                            var indexLabel = (systemGroupArrayIndex + 1).ToString();
                            itemObject.Metadata.LabelValue = indexLabel;
                        }
                        else if (itemObject != null)
                        {
                            var systemGroupArrayData = systemGroupArraysData[systemGroupArrayIndex];
                            itemObject.Id = systemGroupArrayData.GeneratedLoudSpeakerId + " " + itemObject.Name;
                            itemObject.Name = itemObject.Id;
                            forIndexLabel.Add(itemObject.Id);
                            model.Properties.Add(itemObject.Id, itemObject);
                            model.Properties.Remove(property);

                            // Position limits in the template are in meters. With "ft", the X, Y
                            // and Z limits are converted on every row.
                            if (SelectedUnit.Equals("ft"))
                            {
                                if (itemObject.PlaceHolder.Equals("X") || itemObject.PlaceHolder.Equals("Y") || itemObject.PlaceHolder.Equals("Z"))
                                {
                                    itemObject.Min = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(itemObject.Min));
                                    itemObject.Max = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(itemObject.Max));
                                }
                            }

                            switch (itemObject.PlaceHolder)
                            {
                                case "X":
                                    // X and Y use top coordinates for top-position configurations
                                    // and bottom coordinates otherwise.
                                    itemObject.Value = useTopPosition ? DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX)
                                                        : DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX);
                                    break;

                                case "Y":
                                    itemObject.Value = useTopPosition ? DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY)
                                                        : DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY);
                                    break;

                                case "Z":
                                    // Z shows the top value only for top-position configurations
                                    // with Z bottom not shown, and the bottom value in all other
                                    // cases. The placeholder becomes "Zb" only when a top-position
                                    // configuration shows Z bottom.
                                    var showZbottom = _appSettingsService.GetShowZBottomForArrays();
                                    itemObject.Value = useTopPosition && !showZbottom ? DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ)
                                                       : DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ);
                                    itemObject.PlaceHolder = useTopPosition && showZbottom ? ZBOTTOM : ZTOP;
                                    break;

                                case "H":
                                    // The horizontal angle is each array's own value, truncated.
                                    itemObject.Value = DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerAiming.LoudSpeakerHAngle);
                                    break;

                                // When the configuration supports it, every row gets the group's
                                // single vertical angle rather than a value for each array.
                                case "V":
                                    if (!_loudSpeakerRule.IsVAngleSupportedSystem(EnumHelper.GetValueFromDescription<Configuration>(systemGroupProperties.Configuration)))
                                    {
                                        break;
                                    }
                                    itemObject.Value = DoubleExtensions.TruncateValue(systemGroupProperties.VAngle);
                                    break;

                                // Roll angle is filled only for point sources; other groups keep
                                // the template value.
                                case "R":
                                    if (!_isPointSourceSystem)
                                    {
                                        break;
                                    }
                                    itemObject.Value = DoubleExtensions.TruncateValue(systemGroupArrayData.LoudSpeakerAiming.LoudSpeakerRollAngle);
                                    break;

                                // Gain and delay clear their placeholder after setting the value.
                                case "G":
                                    itemObject.Value = systemGroupArrayData.InputGain;
                                    itemObject.PlaceHolder = "";
                                    break;

                                case "D":
                                    itemObject.Value = systemGroupArrayData.Delay;
                                    itemObject.PlaceHolder = "";
                                    break;
                            }

                            // PickPoint rows take each array's own frame pick point when the frame
                            // has one.
                            if (itemObject.Name.EndsWith("PickPoint"))
                            {
                                var systemGroupArrayId = systemGroupArrayData.GeneratedLoudSpeakerId;
                                string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
                                ArrayFrameOptionsDTO arrayFrameOptions = _mechanicsPropertyService.GetArrayFrameOptions(uniqueMechanicalId);

                                if (arrayFrameOptions != null && !string.IsNullOrEmpty(arrayFrameOptions.PickPoint))
                                {
                                    itemObject.Value = arrayFrameOptions.PickPoint;
                                }
                            }

                            // A row disabled in the template stays disabled; the others follow the
                            // array update permission.
                            itemObject.State = itemObject.State != ControlState.Disabled.ToString() ? GetState(arrayUpdateAllowed) : ControlState.Disabled.ToString();

                            // vAngle is editable on the first array row only, since all rows show
                            // the group value, and it is not editable for single-point frames.
                            // PickPoint is editable on the first row only.
                            if (itemObject.Name.EndsWith("vAngle") && systemGroupArrayIndex > 0)
                            {
                                itemObject.State = ControlState.Disabled.ToString();
                            }
                            if (itemObject.Name.EndsWith("vAngle") && _isSinglePoint)
                            {
                                itemObject.State = ControlState.Disabled.ToString();
                            }
                            if (itemObject.Name.EndsWith("PickPoint") && systemGroupArrayIndex > 0)
                            {
                                itemObject.State = ControlState.Disabled.ToString();
                            }
                        }
                    }
                    loudSpeakerObject.Properties.Clear();
                    // Update the indexLabel to LoudSpeaker
                    foreach (var item in forIndexLabel)
                    {
                        loudSpeakerObject.Properties.Add(item);
                    }
                }
                // The array index advances for every child except the skipped DSP header, even
                // when the child is missing.
                systemGroupArrayIndex++;
            }

            // Update all the plusminus rows to disable state and hover false
            UpdatePlusMinusRowStateToDisabled(model);
        }

        private static string GetState(bool arrayUpdateAllowed)
        {
            return arrayUpdateAllowed ? Convert.ToString(ControlState.Enabled) : Convert.ToString(ControlState.Disabled);
        }

        /// <summary>
        /// Updates the mappable Ids.
        /// </summary>
        /// <param name="itemObject">The array model.</param>
        /// <param name="systemGroupArrayId">The system group array id.</param>
        private void UpdateMappableIds(CompositeProperty itemObject, string systemGroupArrayId)
        {
            // SameGroupIds lists the arrays linked by symmetry, and MappableIds lists all arrays
            // of the group.
            var linkedArrayIds = _loudSpeakerGroupPropertiesService.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
            itemObject.Metadata.SameGroupIds = linkedArrayIds.ToArray();
            var allArrayIds = _loudSpeakerGroupPropertiesService.GetAllArrayIdsInSystemGroup(systemGroupArrayId);
            itemObject.Metadata.MappableIds = allArrayIds.ToArray();
        }

        /// <summary>
        /// Updates plus minus row state to disabled.
        /// </summary>
        /// <param name="model">The cloned model.</param>
        private void UpdatePlusMinusRowStateToDisabled(PropertyModel model)
        {
            // Every child row of the three plus-minus subsections is disabled, with hover and
            // selection off, whichever tab is shown.
            var plusMinusRows = new List<string>
            {
                "positionPlusMinusSubSection",
                "aimingPlusMinusSubSection",
                "dspPlusMinusSubSection"
            };

            foreach (var plusMinusRow in plusMinusRows)
            {
                var row = model.GetCompositeProperty(plusMinusRow);

                foreach (string? childRow in row.CompositePropertyChildren)
                {
                    model.CompositePropertyChildren.TryGetValue(childRow, out var rowProperty);
                    rowProperty.State = Convert.ToString(ControlState.Disabled);
                    rowProperty.Metadata.Hover = false;
                    rowProperty.Metadata.Selectable = rowProperty.Metadata.Hover;
                }
            }
        }

        /// <summary>
        /// Updates the row state.
        /// </summary>
        /// <param name="arrayUpdateAllowed">if set to <c>true</c> [array update allowed].</param>
        /// <param name="itemObject">The item object.</param>
        private void UpdateRowState(bool arrayUpdateAllowed, CompositeProperty itemObject)
        {
            // Row state, hover and selection all follow the one permission flag.
            itemObject.State = arrayUpdateAllowed ? Convert.ToString(ControlState.Enabled) : Convert.ToString(ControlState.Disabled);
            itemObject.Metadata.Hover = arrayUpdateAllowed;
            itemObject.Metadata.Selectable = arrayUpdateAllowed;
        }

        /// <summary>
        /// Gets the group name.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetGroupName(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var systemGroupName = clonedModel.GetProperty("systemGroupName");
            systemGroupName.Value = systemGroupProperties.SystemGroupName;
        }

        /// <summary>
        /// Gets the type of the system.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system groups properties.</param>
        private void GetSystemType(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var systemType = clonedModel.GetProperty("systemType");
            systemType.Value = systemGroupProperties.SystemType;
            // The system type is shown read-only.
            systemType.ReadOnly = true;
        }

        /// <summary>
        /// Gets the arrays count.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        /// <param name="maxArrayCount">The max array count.</param>
        private void GetArraysCount(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties, int maxArrayCount)
        {
            var totalArraysCount = clonedModel.GetProperty("totalArrays");
            // The array count is enabled, with the maximum passed in from the acoustics API; point
            // sources relabel it as total speakers.
            totalArraysCount.Value = systemGroupProperties.NoOfArrays;
            totalArraysCount.State = "enabled";
            totalArraysCount.Max = maxArrayCount;

            if (_isPointSourceSystem)
            {
                totalArraysCount.Title = "Total Speakers";
            }
        }

        /// <summary>
        /// Gets the symmetry state.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetSymetryState(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var symmetryItems = clonedModel.GetProperty("symmetryState");

            // A set symmetry flag shows the InsideOut description, otherwise Off; no other state
            // is produced.
            if (systemGroupProperties.SystemGroupPosition.SymmetryState)
            {
                symmetryItems.Value = EnumHelper.GetEnumDescription<SystemGroupConstants.SystemGroupSymmetryState>(SystemGroupConstants.SystemGroupSymmetryState.InsideOut);
                return;
            }

            symmetryItems.Value = EnumHelper.GetEnumDescription<SystemGroupConstants.SystemGroupSymmetryState>(SystemGroupConstants.SystemGroupSymmetryState.Off);
        }

        /// <summary>
        /// Gets the layout method.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetLayoutMethod(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var method = clonedModel.GetProperty("methodTabSwitch");
            method.Value = systemGroupProperties.Method;
        }

        /// <summary>
        /// Gets the spacing.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetSpacing(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var spacing = clonedModel.GetProperty("spacingProperty");
            // The spacing value is truncated as delivered by the service. Only the template
            // limits, which are in meters, are converted when the unit is "ft". GetLength reads
            // these converted limits.
            spacing.Value = DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArraySpacing);
            spacing.Metadata.Unit = SelectedUnit;

            if (SelectedUnit.Equals("ft"))
            {
                spacing.Min = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(spacing.Min));
                spacing.Max = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(spacing.Max));
            }
        }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        /// <param name="systemGroupArraysData">The system group arrays data.</param>
        private void GetLength(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties, List<LoudSpeakerDTO> systemGroupArraysData)
        {
            var length = clonedModel.GetProperty("length");
            length.Metadata.Unit = SelectedUnit;
            var spacing = clonedModel.GetProperty("spacingProperty");

            // Center to Center: length = spacing × (arrays − 1) + one width from the mechanics
            // service. Example in meters: spacing 2, four arrays and width 0.5 give 2 × 3 + 0.5 =
            // 6.5. Other methods add the sum of every array's width instead of a single width.
            if (systemGroupProperties.SpacingMethod == "Center to Center")
            {
                var width = _mechanicsService.GetWidthForLengthProperty(systemGroupArraysData);
                if (SelectedUnit.Equals("ft"))
                {
                    // In feet, the spacing value is in feet. It is converted to meters, added to
                    // the width in meters, truncated, then converted back to feet and truncated
                    // again. The limits use the spacing limits, already in feet, plus the width in
                    // feet.
                    double total = DoubleExtensions.ConvertFeetToMeters(systemGroupProperties.SystemGroupPosition.ArraySpacing) * (systemGroupProperties.NoOfArrays - 1) + width;
                    length.Value = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(DoubleExtensions.TruncateValue(total)));
                    double widthInFeet = DoubleExtensions.ConvertMetersToFeet(width);
                    length.Min = DoubleExtensions.TruncateValue((spacing.Min * (systemGroupProperties.NoOfArrays - 1)) + widthInFeet);
                    length.Max = DoubleExtensions.TruncateValue((spacing.Max * (systemGroupProperties.NoOfArrays - 1)) + widthInFeet);
                }
                else
                {
                    length.Value = DoubleExtensions.TruncateValue((systemGroupProperties.SystemGroupPosition.ArraySpacing * (systemGroupProperties.NoOfArrays - 1)) + width);
                    length.Min = DoubleExtensions.TruncateValue((spacing.Min * (systemGroupProperties.NoOfArrays - 1)) + width);
                    length.Max = DoubleExtensions.TruncateValue((spacing.Max * (systemGroupProperties.NoOfArrays - 1)) + width);
                }
            }
            else
            {
                // Each array's width comes from ArrayInfoCalc by its generated id and is summed in
                // meters; the feet and meter branches below mirror the Center to Center ones.
                double cumulativeWidth = 0;
                foreach (var widthFetch in systemGroupArraysData)
                {
                    cumulativeWidth += ArrayInfoCalc.GetWidthOfArray(widthFetch.GeneratedLoudSpeakerId);
                }

                if (SelectedUnit.Equals("ft"))
                {
                    double total = (DoubleExtensions.ConvertFeetToMeters(systemGroupProperties.SystemGroupPosition.ArraySpacing) * (systemGroupProperties.NoOfArrays - 1)) + cumulativeWidth;
                    length.Value = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(DoubleExtensions.TruncateValue(total)));
                    double cumulativeWidthFeet = DoubleExtensions.ConvertMetersToFeet(cumulativeWidth);
                    length.Min = DoubleExtensions.TruncateValue((spacing.Min * (systemGroupProperties.NoOfArrays - 1)) + cumulativeWidthFeet);
                    length.Max = DoubleExtensions.TruncateValue((spacing.Max * (systemGroupProperties.NoOfArrays - 1)) + cumulativeWidthFeet);
                }
                else
                {
                    length.Value = DoubleExtensions.TruncateValue((systemGroupProperties.SystemGroupPosition.ArraySpacing * (systemGroupProperties.NoOfArrays - 1)) + cumulativeWidth);
                    length.Min = DoubleExtensions.TruncateValue((spacing.Min * (systemGroupProperties.NoOfArrays - 1)) + cumulativeWidth);
                    length.Max = DoubleExtensions.TruncateValue((spacing.Max * (systemGroupProperties.NoOfArrays - 1)) + cumulativeWidth);
                }
            }
        }

        /// <summary>
        /// Gets the group position.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        /// <param name="systemGroupProperties">The system group properties.</param>
        private void GetGroupPosition(PropertyModel clonedModel, SystemGroupPropertiesModel systemGroupProperties)
        {
            var positionX = clonedModel.GetProperty("groupPositionX");
            positionX.Metadata.Unit = SelectedUnit;
            var positionY = clonedModel.GetProperty("groupPositionY");
            positionY.Metadata.Unit = SelectedUnit;
            var positionZ = clonedModel.GetProperty("groupPositionZ");
            positionZ.Metadata.Unit = SelectedUnit;
            bool showBottomZ = _appSettingsService.GetShowZBottomForArrays();
            // Top-position configurations show top X and Y, and top Z unless Z bottom is shown; in
            // that case Z holds the bottom value with the placeholder "Zb". Other configurations
            // show the bottom centre values.
            if (_loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroupProperties.Configuration)))
            {
                positionX.Value = DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArrayCenterPositions.TopX);
                positionY.Value = DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArrayCenterPositions.TopY);
                positionZ.Value = showBottomZ ? DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArrayCenterPositions.BottomZ) : DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArrayCenterPositions.TopZ);
                positionZ.PlaceHolder = showBottomZ ? ZBOTTOM : ZTOP;
            }
            else
            {
                positionX.Value = DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArrayCenterPositions.BottomX);
                positionY.Value = DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArrayCenterPositions.BottomY);
                positionZ.Value = DoubleExtensions.TruncateValue(systemGroupProperties.SystemGroupPosition.ArrayCenterPositions.BottomZ);
            }
            // Only the template limits are converted for feet; the values are used as read.
            if (SelectedUnit.Equals("ft"))
            {
                positionX.Min = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(positionX.Min));
                positionX.Max = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(positionX.Max));
                positionY.Min = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(positionY.Min));
                positionY.Max = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(positionY.Max));
                positionZ.Min = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(positionZ.Min));
                positionZ.Max = DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(positionZ.Max));
            }
        }

        /// <summary>
        /// Gets the parameter tab switch.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        private void GetParameterTabSwitch(PropertyModel clonedModel)
        {
            var parameterTabSwitch = clonedModel.GetProperty("parameterTabSwitch");

            // The stored tab name is written without a unit suffix. A template without the tab
            // switch is left unchanged.
            if (parameterTabSwitch != null)
            {
                parameterTabSwitch.Value = currentParameterTabShown;
            }
        }

        /// <summary>
        /// Sends the properties to fe conditionally.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        /// <param name="requestId">The requestId.</param>
        private void SendPropertiesToFEConditionally(KeyValuePair<string, string> property, string assetId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, string requestId)
        {
            // Sends nothing unless the update flagged a property refresh. The flagged key, not the
            // edited one, decides how SendPropertiesToFE sends.
            if (loudSpeakerPropertyUpdateOutParam.IsPropertyRefreshRequired)
            {
                SendPropertiesToFE(property, assetId, requestId, loudSpeakerPropertyUpdateOutParam.PropertyKey, loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired);
            }
        }

        /// <summary>
        /// Sends the properties to fe.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="requestId">The requestId.</param>
        /// <param name="key">The key.</param>
        /// <param name="resetDelayRequired">if set to <c>true</c> [reset delay required].</param>
        private void SendPropertiesToFE(KeyValuePair<string, string> property, string assetId, string requestId, string key = "", bool resetDelayRequired = false)
        {
            // Keys in PartialProperties get a partial update. The inner test passes every key
            // except groupPositionX, groupPositionY and groupPositionZ while a tab other than
            // Position is shown, so those three keys send nothing in that case.
            if (PartialProperties.Contains(key))
            {
                // Send partial properties info
                if (((PositionTabDependentProperties.Contains(key)) && (currentParameterTabShown).Equals("Position")) ||
                    (!PositionTabDependentProperties.Contains(key) || key.Equals("spacingProperty") || key.Equals("length")))
                {
                    JsonSerializerSettings serializerSetting = GetSerializerSettingsForProperties();
                    var partialPropertyKeys = new List<string>() { "vAngle", "rAngle", "hAngle", "SpacingMethod", "PickPoint" };

                    // Angle and pick point keys take the per-array path of SendPartialProperties.
                    // Other partial keys read the partial property model from the query handler
                    // and keep only the entries chosen by IsPartialProperty.
                    if (partialPropertyKeys.Contains(key))
                    {
                        SendPartialProperties(property, assetId, requestId, key, serializerSetting);
                    }
                    else
                    {
                        var partialPropertyModel = _queryHandler.GetPartialPropertyModel(new List<string>() { assetId });
                        PartialPropertyDTO partialPropertyDTO = new PartialPropertyDTO();
                        GetPartialProperties(partialPropertyModel, partialPropertyDTO, key);
                        // MELDAVEL gain and delay rows are added when the update reset the delays.
                        if (resetDelayRequired)
                        {
                            AddMeldavelCabinetDelayAndGainProperties(assetId, partialPropertyDTO.Properties);
                        }
                        if (partialPropertyDTO.Properties.Count > 0)
                        {
                            // The count check runs before the edited key is removed, and the DTO
                            // is sent with the asset id and request id under the partial recall
                            // message type.
                            partialPropertyDTO.Properties.Remove(property.Key);
                            partialPropertyDTO.AssetId = assetId;
                            PropertiesDTO propertiesDTO = new PropertiesDTO(new PropertiesWithRequest() { Properties = JsonConvert.SerializeObject(partialPropertyDTO, serializerSetting), RequestId = requestId },
                                                                "prediction.geometry.partialpropertyrecall", "SUCCESS", "");
                            _solrozoManager.SendMessageAsync(propertiesDTO);
                        }
                    }
                }
            }
            else
            {
                // Outside the partial set, MELDAVEL cabinet gain, delay and direction keys and
                // array gain and delay keys are sent per array. Any other key fires the
                // properties-changed event for the asset.
                if (key.Equals("MeldavelCabinetGain") || key.Equals("CabinetDelay") ||
                    key.Equals("CabinetDirection") || ArrayGainDelay.Contains(key))
                {
                    JsonSerializerSettings serializerSetting = GetSerializerSettingsForProperties();
                    SendPartialProperties(property, assetId, requestId, key, serializerSetting);
                }
                else
                {
                    _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs { AssetIds = new List<string>() { assetId }, RequestId = requestId });
                }
            }
        }

        /// <summary>
        /// Sends the partial properties.
        /// </summary>
        /// <param name="property">The Property.</param>
        /// <param name="assetId">The asset id.</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="key">The key</param>
        /// <param name="serializerSetting">The serializer setting.</param>
        private void SendPartialProperties(KeyValuePair<string, string> property, string assetId, string requestId, string key, JsonSerializerSettings serializerSetting)
        {
            // The query handler receives the edited key, not the flagged one. For direction and
            // angle keys the MELDAVEL gain and delay rows are appended, and that helper does
            // nothing for other asset types. Nothing is sent when the collection is empty.
            var gainOrder = _queryHandler.GetPartialProperties(new List<string>() { assetId }, property.Key);
            var cabinetDelayGain = new List<string>()
                {
                    "CabinetDirection",
                    "vAngle",
                    "rAngle",
                    "hAngle"
                };

            if (cabinetDelayGain.Contains(key))
            {
                AddMeldavelCabinetDelayAndGainProperties(assetId, gainOrder);
            }

            if (gainOrder.Any())
            {
                PartialPropertyDTO partialPropertyDTO = new PartialPropertyDTO() { AssetId = assetId, Properties = gainOrder };
                PropertiesDTO propertiesDTO = new PropertiesDTO(new PropertiesWithRequest() { Properties = JsonConvert.SerializeObject(partialPropertyDTO, serializerSetting), RequestId = requestId },
                                            "prediction.geometry.partialpropertyrecallwithoutrequestid", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(propertiesDTO);
            }
        }

        /// <summary>
        /// Adds the MELDAVEL cabinet delay and gain properties.
        /// </summary>
        /// <param name="assetId">The asset id.</param>
        /// <param name="properties">The properties.</param>
        private void AddMeldavelCabinetDelayAndGainProperties(string assetId, Dictionary<string, object> properties)
        {
            // Only MELDAVEL assets add rows, and the service fills the dictionary for every
            // loudspeaker of the group.
            if (_arraySystemsService.IsMeldavel(assetId))
            {
                var systemGroupId = assetId.StartsWith("sg_") ? assetId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
                var systemGroupArrayIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(systemGroupId);
                _meldavelPropertiesService.AddDelayAndGainPropertiesForMeldavel(systemGroupArrayIds, properties);
            }
        }

        /// <summary>
        /// Gets the serializer settings for properties.
        /// </summary>
        /// <returns>The JSON serializer</returns>
        private static JsonSerializerSettings GetSerializerSettingsForProperties()
        {
            // Gives camelCase property names and indented output; both partial message types use
            // it.
            var contractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
            {
                NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
            };

            JsonSerializerSettings jsonSerializerSetting = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };
            return jsonSerializerSetting;
        }

        /// <summary>
        /// Gets the partial properties.
        /// </summary>
        /// <param name="assetIds">The asset ids.</param>
        /// <param name="propertyKey">The property key.</param>
        /// <returns>The Partial Property</returns>
        public Dictionary<string, object> GetPartialProperties(List<string> assetIds, string propertyKey)
        {
            Dictionary<string, object> partialProperties = new Dictionary<string, object>();
            string arrayId = string.Empty;
            string unitId = string.Empty;

            // Keys are "<arrayId> <prop>" or, for MELDAVEL cabinets, "<arrayId>,<unitId> <prop>". A key
            // with no space throws at the split below.
            if (propertyKey.Contains(","))
            {
                // arrayId is the text before the comma, and unitId the text between the comma and
                // the first space, so "<arrayId>,<unitId> CabinetDelay" yields both. Without a
                // comma, arrayId is the first word.
                arrayId = propertyKey.Split(",")[0];
                unitId = propertyKey.Split(",")[1].Split(' ')[0];
            }
            else
            {
                arrayId = propertyKey.Split(' ')[0];
            }

            // changedPropertyKey is the second word, the property name, and it selects both the
            // array list and the switch case below.
            var changedPropertyKey = propertyKey.Split(' ')[1];

            // vAngle edits fan out to every array of the same group; other edits go to the arrays
            // linked by symmetry. The edited array is then removed from that list.
            List<string> systemGroupArrayIds = changedPropertyKey.Equals("vAngle") ?
                _arraySystemsService.GetAllSameGroupArrayIds(arrayId) :
                _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(arrayId);
            systemGroupArrayIds.Remove(arrayId);

            // AutoSplay is reported for the edited array alone. PickPoint is reported for every
            // array of the group, the edited one included, because the list is rebuilt after the
            // removal.
            if (changedPropertyKey.Equals("AutoSplay"))
            {
                systemGroupArrayIds = new List<string>() { arrayId };
            }
            else if (changedPropertyKey.Equals("PickPoint"))
            {
                systemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(arrayId);
            }

            // MELDAVEL cabinet gain and delay are handled by their own helper. Everything else
            // loops over the arrays and adds one entry per array, keyed by replacing the edited
            // array id: "A1 hAngle" becomes "A2 hAngle" for a linked array A2.
            if (changedPropertyKey.Equals("MeldavelCabinetGain") || changedPropertyKey.Equals("CabinetDelay"))
            {
                AddMeldavelCabinetGainAndDelayProperties(partialProperties, propertyKey, changedPropertyKey, systemGroupArrayIds, arrayId, unitId);
            }
            else
            {
                foreach (var systemGroupArrayId in systemGroupArrayIds)
                {
                    var mechanicalUnitId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);

                    switch (changedPropertyKey)
                    {
                        case "CabinetDirection":
                            // The matching unit on each linked array comes from the symmetry rule.
                            // propertyKey itself is rewritten with that unit id, so the next
                            // array's replacement starts from the rewritten key.
                            var subwooferUnitId = _loudSpeakerRule.GetSymmetricalUnitRelativeForMeldavel(mechanicalUnitId, unitId);
                            var subwooferOrientation = _partialPropertyService.GetOrientationForUnit(mechanicalUnitId, subwooferUnitId);
                            propertyKey = propertyKey.Replace(unitId, subwooferUnitId);
                            partialProperties.Add(propertyKey.Replace(arrayId, systemGroupArrayId), subwooferOrientation);
                            break;
                        case "gain":
                            var gain = _partialPropertyService.GetGainForArray(systemGroupArrayId);
                            partialProperties.Add(propertyKey.Replace(arrayId, systemGroupArrayId), gain);

                            break;
                        case "delay":
                            var delay = _partialPropertyService.GetDelayForArray(systemGroupArrayId);
                            partialProperties.Add(propertyKey.Replace(arrayId, systemGroupArrayId), delay);
                            break;
                        case "AutoSplay":
                            // AutoSplay lets the service add the angle entries for the array
                            // directly into the dictionary.
                            _partialPropertyService.GetAnglesForArray(systemGroupArrayId, mechanicalUnitId, partialProperties);
                            break;
                        case "PickPoint":
                            // A pick point change reports the recalculated vAngle under the vAngle
                            // key, the group Z bottom when it is shown, and the frame's pick point
                            // when one is present.
                            var updatedVangle = _partialPropertyService.GetVAngleForArray(systemGroupArrayId);
                            string vAngleProperty = propertyKey.Replace("PickPoint", "vAngle");
                            partialProperties.Add(vAngleProperty.Replace(arrayId, systemGroupArrayId), updatedVangle);
                            AddBottomZIfRequired(partialProperties, systemGroupArrayId);

                            ArrayFrameOptionsDTO arrayFrameOptions = _mechanicsPropertyService.GetArrayFrameOptions(mechanicalUnitId);
                            if (arrayFrameOptions != null && !string.IsNullOrEmpty(arrayFrameOptions.PickPoint))
                            {
                                var pickPointProperty = propertyKey.Replace(arrayId, systemGroupArrayId);
                                partialProperties.Add(pickPointProperty, arrayFrameOptions.PickPoint);
                            }
                            
                            break;
                        case "vAngle":
                            var vAngle = _partialPropertyService.GetVAngleForArray(systemGroupArrayId);
                            partialProperties.Add(propertyKey.Replace(arrayId, systemGroupArrayId), vAngle);
                            // vAngle also refreshes the group Z bottom value when Z bottom is
                            // shown.
                            AddBottomZIfRequired(partialProperties, systemGroupArrayId);
                            break;
                        case "rAngle":
                            var rAngle = _partialPropertyService.GetRAngleForArray(systemGroupArrayId);
                            partialProperties.Add(propertyKey.Replace(arrayId, systemGroupArrayId), rAngle);
                            break;
                        case "hAngle":
                            var hAngle = _partialPropertyService.GetHAngleForArray(systemGroupArrayId);
                            partialProperties.Add(propertyKey.Replace(arrayId, systemGroupArrayId), hAngle);
                            break;
                    }
                }
            }

            return partialProperties;
        }

        private void AddBottomZIfRequired(Dictionary<string, object> properties, string systemGroupArrayId)
        {
            // Z bottom is added only for top-position configurations with Z bottom shown. It is
            // written with the indexer under "groupPositionZ", so calls for several arrays
            // overwrite one entry instead of failing on a duplicate key. The value is converted to
            // feet when unit conversion is required.
            bool showBottomZ = _appSettingsService.GetShowZBottomForArrays();
            var config = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            Configuration configuration = EnumHelper.GetValueFromDescription<Configuration>(config);
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(configuration);
            if (useTopPosition && showBottomZ)
            {
                bool isUnitConversionRequired = _appSettingsService.UnitConversionRequired();
                var groupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
                var zbottom = _partialPropertyService.GetZBottomForGroup(groupId);
                zbottom = isUnitConversionRequired ? DoubleExtensions.TruncateValue(DoubleExtensions.ConvertMetersToFeet(zbottom)) : zbottom;
                properties["groupPositionZ"] = zbottom;
            }
        }

        /// <summary>
        /// Adds the MELDAVEL cabinet gain and delay properties.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <param name="propertyKey">The property key.</param>
        /// <param name="propertyType">Type of the property.</param>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <param name="loudspeakerId">The loudspeaker id.</param>
        /// <param name="unitId">The unit id.</param>
        private void AddMeldavelCabinetGainAndDelayProperties(Dictionary<string, object> properties,
            string propertyKey, string propertyType,
            List<string> systemGroupArrayIds,
            string loudspeakerId,
            string unitId)
        {
            // Edits fan out only when the group has more than one array or the orientation is
            // Column; otherwise the dictionary is left untouched.
            switch (propertyType)
            {
                case "MeldavelCabinetGain":
                    List<string> arrayIds = _arraySystemsService.GetAllSameGroupArrayIds(loudspeakerId);
                    CommonSgfEnums.SubWooferOrientation orientation = _arraySystemsService.GetMeldavelOrientation(loudspeakerId);
                    if (arrayIds.Count > 1 || orientation.Equals(CommonSgfEnums.SubWooferOrientation.Column))
                    {
                        var lastPropKey = propertyKey;
                        var mechanicalId = _mechanicsService.GetUniqueMechanicalId(loudspeakerId);
                        // The edited unit's gain is copied to every acoustic unit of the edited
                        // array, then of every other listed array. Keys are built by replacing the
                        // previous unit id with the next. Example: "A,u1 MeldavelCabinetGain" with
                        // units u1 and u2 adds "A,u1 …" and "A,u2 …", then "B,u1 …" and "B,u2 …"
                        // for array B; finally the edited key "A,u1 …" is removed.
                        var gain = _partialPropertyService.GetGainForUnit(mechanicalId, unitId);
                        var unitRelativeAcoustics = _mechanicsService.GetUnitRelativesAcoustics(mechanicalId);

                        foreach (var unitRelativeAcoustic in unitRelativeAcoustics)
                        {
                            propertyKey = propertyKey.Replace(unitId, unitRelativeAcoustic.Id);
                            unitId = unitRelativeAcoustic.Id;
                            properties.Add(propertyKey, gain);
                        }
                        foreach (var systemGroupArrayId in systemGroupArrayIds)
                        {
                            foreach (var unitRelativeAcoustic in unitRelativeAcoustics)
                            {
                                propertyKey = propertyKey.Replace(unitId, unitRelativeAcoustic.Id);
                                var updatedkey = propertyKey.Replace(loudspeakerId, systemGroupArrayId);
                                unitId = unitRelativeAcoustic.Id;
                                properties.Add(updatedkey, gain);
                            }
                        }
                        properties.Remove(lastPropKey);
                    }
                    break;
                case "CabinetDelay":
                    List<string> allsSameGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(loudspeakerId);
                    CommonSgfEnums.SubWooferOrientation meldavelOrientation = _arraySystemsService.GetMeldavelOrientation(loudspeakerId);
                    if (allsSameGroupArrayIds.Count > 1 || meldavelOrientation.Equals(CommonSgfEnums.SubWooferOrientation.Column))
                    {
                        var lastPropKey = propertyKey;
                        var mechanicalId = _mechanicsService.GetUniqueMechanicalId(loudspeakerId);
                        // Delay follows the same fan-out and key rewriting as gain, with the
                        // edited unit's delay copied to every unit.
                        var delay = _partialPropertyService.GetDelayForUnit(mechanicalId, unitId);
                        var unitRelativeAcoustics = _mechanicsService.GetUnitRelativesAcoustics(mechanicalId);

                        foreach (var unitRelativeAcoustic in unitRelativeAcoustics)
                        {
                            propertyKey = propertyKey.Replace(unitId, unitRelativeAcoustic.Id);
                            unitId = unitRelativeAcoustic.Id;
                            properties.Add(propertyKey, delay);
                        }
                        foreach (var systemGroupArrayId in systemGroupArrayIds)
                        {
                            foreach (var unitRelativeAcoustic in unitRelativeAcoustics)
                            {
                                propertyKey = propertyKey.Replace(unitId, unitRelativeAcoustic.Id);
                                var updatedkey = propertyKey.Replace(loudspeakerId, systemGroupArrayId);
                                unitId = unitRelativeAcoustic.Id;
                                properties.Add(updatedkey, delay);
                            }
                        }
                        properties.Remove(lastPropKey);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gets the partial properties..
        /// </summary>
        /// <param name="propertyModels">The property models.</param>
        /// <param name="partialPropertyDTO">The partial property dto.</param>
        /// <param name="changedPropertyKey">The changed property key.</param>
        private static void GetPartialProperties(Dictionary<string, Property> propertyModels, PartialPropertyDTO partialPropertyDTO, string changedPropertyKey)
        {
            // Copies the value of every key that IsPartialProperty selects; the indexer overwrites
            // an existing entry.
            foreach (var (key, value) in propertyModels)
            {
                if (IsPartialProperty(key, changedPropertyKey))
                {
                    partialPropertyDTO.Properties[key] = value.Value;
                }
            }
        }

        /// <summary>
        /// Determines whether the property needs to be sent in partial view
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="changedPropertyKey">The changed property key.</param>
        /// <returns>
        ///   <c>true</c> if key starts with a_ or changedPropertyKey in Spacing or Lenght and key refers opposite key.
        /// </returns>
        private static bool IsPartialProperty(string key, string changedPropertyKey)
        {
            // Keys starting with "a_" are always included. Spacing and length each pull in the
            // other, and the axis alignment switch pulls in the X and Y group positions; other
            // changed keys add nothing more.
            if (key.StartsWith("a_"))
            {
                return true;
            }

            return changedPropertyKey switch
            {
                "spacingProperty" => key.StartsWith("length"),
                "length" => key.StartsWith("spacingProperty"),
                "axisAlignmentTabSwitch" => key.StartsWith("groupPositionX") || key.StartsWith("groupPositionY"),
                _ => false
            };
        }

        /// <summary>
        /// Updates the parameter section label property unit.
        /// </summary>
        /// <param name="clonedModel">The cloned model.</param>
        private void UpdateParameterSectionLabelPropertyUnit(PropertyModel clonedModel)
        {
            // On the DSP tab, the gain and delay column labels get their units.
            if (currentParameterTabShown == "DSP")
            {
                var gainLabelObject = clonedModel.GetProperty("dspLabelGain");
                gainLabelObject.Metadata.LabelValue += " (dB)";
                var delayLabelObject = clonedModel.GetProperty("dspLabelDelay");
                delayLabelObject.Metadata.LabelValue += " (ms)";
            }
            else
            {
                // On other tabs the tab value gets the unit bracket for Position or " (&deg;)" for
                // any other tab. The first tab choice is rebuilt from its first word plus the unit
                // bracket, so repeated calls give, for example, "Position (ft)" instead of
                // stacking suffixes.
                var tabSelectionProperty = clonedModel.GetProperty("parameterTabSwitch");

                if (tabSelectionProperty != null)
                {
                    if (currentParameterTabShown == "Position")
                    {
                        tabSelectionProperty.Value = tabSelectionProperty.Value?.ToString() + selectedUnitWithBracket;
                    }
                    else
                    {
                        tabSelectionProperty.Value = tabSelectionProperty.Value?.ToString() + " (&deg;)";
                    }
                    ((object[])tabSelectionProperty.PossibleValues)[0] = ((object[])tabSelectionProperty.PossibleValues)[0].ToString().Split(' ')[0] + selectedUnitWithBracket;
                }
            }
        }

        /// <summary>
        /// Posts the processing update property model.
        /// </summary>
        /// <param name="assetId">The asset identifier.</param>
        /// <param name="requestId">The requestId.</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        /// <param name="property">The property.</param>
        /// <param name="systemGroupId">The system group identifier.</param>
        private void PostProcessingUpdatePropertyModel(string assetId, string requestId, PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, KeyValuePair<string, string> property, string systemGroupId)
        {
            // Nothing happens for a null out param. The steps run in a fixed order: asset id
            // refresh, MELDAVEL reset, property refresh, SPL and boundary clearing, group or array
            // response, solo resets, circuit grouping event, load or SPL event, and probe removal.
            if (loudSpeakerPropertyUpdateOutParam != null)
            {
                // The asset id may change when the array count changed, and every later step uses
                // the returned id.
                assetId = _loudSpeakerGroupPropertiesService.GetAssetIdOnArrayCountChange(assetId, loudSpeakerPropertyUpdateOutParam, systemGroupId);
                List<string> meldavelLoudspeakerIds = null;

                // For MELDAVEL changes that need SPL, the whole group is recalculated. Gain and delay
                // are reset when the orientation or direction change asks for it.
                if (_arraySystemsService.IsMeldavel(assetId) && loudSpeakerPropertyUpdateOutParam.IsSplRequired &&
                    loudSpeakerPropertyUpdateOutParam.PropertyKey != "CabinetDelay" &&
                    loudSpeakerPropertyUpdateOutParam.PropertyKey != "MeldavelCabinetGain")
                {
                    // MELDAVEL changes that need SPL, other than cabinet gain and delay, collect
                    // every loudspeaker id of the group. That list replaces the impacted ids in
                    // the array response and in the SPL event.
                    var groupId = assetId.StartsWith("sg_") ? assetId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);

                    meldavelLoudspeakerIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(groupId);

                    // When a reset is required, the mapping service resets the delays and returns
                    // the ids to use, and every cabinet gain of those arrays is set to 0.
                    if (IsDelayResetRequired(loudSpeakerPropertyUpdateOutParam.IsDelayResetRequired, loudSpeakerPropertyUpdateOutParam.PropertyKey, meldavelLoudspeakerIds.Count, assetId))
                    {
                        meldavelLoudspeakerIds = _meldavelMappingService.ResetDelayAndGetAllArrayIds(groupId);
                        ResetGainForMeldavel(meldavelLoudspeakerIds);
                    }
                }

                // The property refresh is sent before SPL is cleared and before the load events
                // below.
                SendPropertiesToFEConditionally(property, assetId, loudSpeakerPropertyUpdateOutParam, requestId);

                ClearQuickSplAndBoundaryPlanes(loudSpeakerPropertyUpdateOutParam);

                SendSystemGroupResponseToFE(assetId, loudSpeakerPropertyUpdateOutParam, meldavelLoudspeakerIds);

                // Cabinet solo is reset only when the group solo was not. Both resets apply only
                // to an arrayCount event that added an array.
                var isSoloReset = ResetSoloOnSystemGroupOrArrayAndSendToFE(assetId, loudSpeakerPropertyUpdateOutParam);

                if (!isSoloReset)
                {
                    ResetCabinetSoloOnArrayAddAndSendToFE(assetId, loudSpeakerPropertyUpdateOutParam);
                }

                // Cabinet count changes fire the circuit grouping event for the impacted arrays.
                if (loudSpeakerPropertyUpdateOutParam.PropertyKey.Contains("totalCabinets"))
                {
                    _predictionEvents.FireCircuitGroupingChangedEvent(this, new CircuitChangedEventArgs() { SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds });
                }

                // Probes are removed after the load or SPL event has been fired.
                CallLoadArrays(meldavelLoudspeakerIds, loudSpeakerPropertyUpdateOutParam, requestId);
                RemoveProbes(loudSpeakerPropertyUpdateOutParam);
            }
        }

        /// <summary>
        /// Determines whether [is delay reset required] [the delay required] [the specified property key].
        /// </summary>
        /// <param name="delayResetRequired">if set to <c>true</c> [delay reset required].</param>
        /// <param name="propertyKey">The property key.</param>
        /// <param name="arraysCount">The arrays count.</param>
        /// <param name="assetId">The system group id.</param>
        /// <returns>
        ///   <c>true</c> if [is delay reset required] [the specified property key]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsDelayResetRequired(bool delayResetRequired, string propertyKey, int arraysCount, string assetId)
        {
            bool isReset = false;
            // The variable holds the group id of the asset and is used for the orientation lookup
            // below.
            var systemGroupArrayId = assetId.StartsWith("sg_") ? assetId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);

            // Orientation changes with a single array always reset. CabinetDirection resets with a
            // single array in Row orientation. Any other case returns the flag from the update,
            // and that flag is or-ed into every result.
            if (propertyKey.Equals("PositionOrientation") || propertyKey.Equals("MeldavelOrientation"))
            {
                if (arraysCount == 1)
                {
                    isReset = true;
                    return isReset | delayResetRequired;
                }
            }

            if (propertyKey.Equals("CabinetDirection") && arraysCount == 1)
            {
                if (_arraySystemsService.GetMeldavelOrientationUsingGroupId(systemGroupArrayId).Equals(CommonSgfEnums.SubWooferOrientation.Row))
                {
                    isReset = true;
                }
            }

            return isReset | delayResetRequired;
        }

        /// <summary>
        /// Resets the gain for MELDAVEL.
        /// </summary>
        /// <param name="meldavelSystemGroupArrayIds">The meldavel system group event ids.</param>
        private void ResetGainForMeldavel(List<string> meldavelSystemGroupArrayIds)
        {
            // The gain of every unit in the listed arrays is set to 0 in one transaction.
            _arraySystemsService.UpdateCabinetGainForAllUnitsTransaction(meldavelSystemGroupArrayIds, 0);
        }

        /// <summary>
        /// Clears the quick spl and boundary planes.
        /// </summary>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        private void ClearQuickSplAndBoundaryPlanes(PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Quick SPL and boundary planes are cleared for the impacted arrays only when SPL is
            // recalculated.
            if (loudSpeakerPropertyUpdateOutParam.IsSplRequired)
            {
                ArrayChangedEventArgs eventArgs = new ArrayChangedEventArgs { SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds };
                _predictionEvents.FireClearQuickSpl(this, eventArgs);
                _predictionEvents.FireClearBoundaryPlanes(this, eventArgs);
            }
        }

        /// <summary>
        /// Sends the system group response to fe.
        /// </summary>
        /// <param name="assetId">The asset identifier.</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        /// <param name="meldavelLoudspeakerIds">The MELDAVEL loudspeaker ids.</param>
        private void SendSystemGroupResponseToFE(string assetId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, List<string> meldavelLoudspeakerIds)
        {
            // A group change sends the group response. Otherwise an array response goes out only
            // when the update named an event type, and nothing is sent when both are absent.
            if (loudSpeakerPropertyUpdateOutParam.IsSystemGroupChanged)
            {
                SystemGroupResponseDTO(assetId, loudSpeakerPropertyUpdateOutParam);
            }
            else if (!string.IsNullOrEmpty(loudSpeakerPropertyUpdateOutParam.EventType))
            {
                SystemGroupArrayResponseDTO(assetId, loudSpeakerPropertyUpdateOutParam, meldavelLoudspeakerIds);
            }
        }

        /// <summary>
        /// Removes the probes from the array.
        /// </summary>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        private void RemoveProbes(PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Probes are removed only when the acoustic 2D data asks for it.
            if (loudSpeakerPropertyUpdateOutParam.Acoustic2DData == PredictionDTO.AcousticsDTO.Acoustic2DData.RemoveProbes)
            {
                _loudSpeakerGroupPropertiesService.RemoveProbesTransaction(loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds);
            }
        }

        /// <summary>
        /// Calls the load arrays with the given parameter.
        /// </summary>
        /// <param name="meldavelSystemGroupArrayIds">The MELDAVEL system group event ids.</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        /// <param name="requestId">The requestId.</param>
        private void CallLoadArrays(List<string>? meldavelSystemGroupArrayIds, PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, string requestId)
        {
            // SPL takes precedence over a plain array load, and either takes precedence over the
            // acoustic-changed event, so exactly one of the three fires. The SPL event uses the
            // MELDAVEL id list when one was collected.
            if (loudSpeakerPropertyUpdateOutParam.IsSplRequired)
            {
                var eventArgs = new SPLEventArgs
                {
                    Acoustic2DData = loudSpeakerPropertyUpdateOutParam.Acoustic2DData,
                    PropertyRequestId = requestId,
                    SystemGroupArrayIds = meldavelSystemGroupArrayIds ?? loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds,
                    UndoRedoActionName = loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo,
                    UpdateLocalDto = true
                };

                _predictionEvents.FireSPLChangedEvent(this, eventArgs);
            }
            else if (loudSpeakerPropertyUpdateOutParam.IsLoadArrayRequired)
            {
                // The load event does not reload properties and carries the undo and redo action
                // name from the update.
                _predictionEvents.FireInitiateLoadArrayEvent(this, new LoadArraysRequestEventArgs
                {
                    ReloadProperties = false,
                    SystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds,
                    UndoRedoActionName = loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo

                });
            }
            else
            {
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(loudSpeakerPropertyUpdateOutParam.UserActionNameForUndoRedo));
            }
        }

        /// <summary>
        /// System Group Response dto.
        /// </summary>
        /// <param name="assetId">The specified asset identifier.</param>
        /// <param name="outParam">The specified output parameter.</param>
        private void SystemGroupResponseDTO(string assetId, PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam outParam)
        {
            // The group DTO is looked up from the asset id. The event type, the partial view
            // update and the off-axis flag come from the out param.
            var systemGroupDTO = _loudSpeakerGroupPropertiesService.GetSystemGroups(assetId);
            var systemGroupResponseDTO = new PredictionDTO.FEResponse.SystemGroupResponseDTO(systemGroupDTO, outParam.EventType, "SUCCESS", "", outParam.partialViewUpdateDTO, outParam.IsRefreshOffAxis);
            _solrozoManager.SendMessageAsync(systemGroupResponseDTO);
        }

        /// <summary>
        /// System Group Array Response dto.
        /// </summary>
        /// <param name="loudspeakerGroupId">The specified array identifier.</param>
        /// <param name="outParam">The specified output parameter.</param>
        /// <param name="meldavelLoudspeakerIds">The MELDAVEL loudspeaker ids.</param>
        private void SystemGroupArrayResponseDTO(string loudspeakerGroupId, PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam outParam, List<string> meldavelLoudspeakerIds)
        {
            // The MELDAVEL id list, when present, replaces the impacted ids, and a view point
            // message may follow for MELDAVEL groups.
            List<string> loudspeakerIds = meldavelLoudspeakerIds ?? outParam.ImpactedSystemGroupArrayIds;
            var arrayDataInfo = _loudSpeakerGroupPropertiesService.GetArraysData(loudspeakerIds);
            var systemGroupArrayResponseDTO = new PredictionDTO.FEResponse.SystemGroupArrayResponseDTO(arrayDataInfo, outParam.EventType, "SUCCESS", "", outParam.partialViewUpdateDTO, outParam.IsRefreshOffAxis);
            _solrozoManager.SendMessageAsync(systemGroupArrayResponseDTO);
            SendSignalRForMELDAVELViewPoints(loudspeakerGroupId, outParam);
        }

        /// <summary>
        /// Send Signal RFor MELDAVEL View Points.
        /// </summary>
        /// <param name="loudspeakerGroupId">The system group id.</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The update out parameter.</param>
        private void SendSignalRForMELDAVELViewPoints(string loudspeakerGroupId, PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Sent only for distributed subwoofer configurations whose update changed view points.
            // The message carries the group id and its view points from a clone of the group.
            var configuration = _arraySystemsService.GetConfiguration(loudspeakerGroupId);

            if (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration) && loudSpeakerPropertyUpdateOutParam.ViewPointsChanged)
            {
                loudspeakerGroupId = loudspeakerGroupId.StartsWith("sg_") ? loudspeakerGroupId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(loudspeakerGroupId);
                var systemGroupDTO = _arraySystemsService.GetSystemGroupClone(loudspeakerGroupId);
                ViewPointInfo viewPointInfo = new ViewPointInfo { LoudspeakerGroupId = loudspeakerGroupId, ViewPoints = systemGroupDTO.ViewPoints };
                var response = new ViewPointsResponseDTO(viewPointInfo, "prediction.geometry.updatedswviewpoints", "SUCCESS", "");
                _solrozoManager.SendMessageAsync(response);
            }
        }

        /// <summary>
        /// Resets the solo on system group or array and sends the response to frontend.
        /// </summary>
        /// <param name="assetId">The system group or array identifier.</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        /// <returns>True if solo is reset.</returns>
        private bool ResetSoloOnSystemGroupOrArrayAndSendToFE(string assetId, PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            var isSoloReset = false;

            // Only an arrayCount event that added an array can reset solo, and only when the
            // general property service asks for it for the group.
            if (loudSpeakerPropertyUpdateOutParam.EventType == "prediction.geometry.arrayCount" && loudSpeakerPropertyUpdateOutParam.IsArrayAdded)
            {
                var systemGroupId = assetId.StartsWith("sg_") ? assetId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
                isSoloReset = _loudSpeakerGeneralPropertyService.IsResetSoloRequiredOnAddArray(systemGroupId);

                if (isSoloReset)
                {
                    var soloDto = new PredictionDTO.AcousticsDTO.SoloResponse();
                    _arraySystemsService.ResetSoloOnSystemGroupOrArray(soloDto);
                    var message = new PredictionDTO.FEResponse.SoloResponseDTO(soloDto, "prediction.geometry.sologroup", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(message);
                }
            }

            return isSoloReset;
        }

        /// <summary>
        /// Resets the cabinet solo on array add and sends the response to frontend.
        /// </summary>
        /// <param name="assetId">The system group or array identifier.</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loud speaker property update out param.</param>
        private void ResetCabinetSoloOnArrayAddAndSendToFE(string assetId, PredictionDTO.Property.LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Uses the same arrayCount-and-added test as the group solo reset. A null response
            // from the service sends nothing.
            if (loudSpeakerPropertyUpdateOutParam.EventType == "prediction.geometry.arrayCount" && loudSpeakerPropertyUpdateOutParam.IsArrayAdded)
            {
                var cabinetOperationsResponse = _arraySystemsService.ResetCabinetSolo();

                if (cabinetOperationsResponse != null)
                {
                    var message = new PredictionDTO.FEResponse.CabinetOperationResponseDto(new List<PredictionDTO.AcousticsDTO.CabinetOperationsResponse>() { cabinetOperationsResponse }, "prediction.geometry.cabinetsmutesolostatechange",
                        "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(message);
                }
            }
        }
    }
}
