/*
 * Applies one amplification property change to a loudspeaker or array asset and reports which
 * arrays it affected. The property can be a preset, a circuit grouping, an amplification mode, or
 * the "MeldavelPreset" key. UpdateProperty first resolves the asset to its system group, the
 * group's acoustic units from the prediction API and its unique mechanical ids. It then dispatches
 * on the property key to a private handler. Most handlers match an acoustic unit's name against
 * the SpeakerType of the preset-and-circuit entries kept for one unique mechanical id, write the
 * value onto that entry, and persist presets and amplification modes through the loudspeaker data
 * access. Preset text is turned into a preset id by the prediction API before it is stored, and
 * the result is built by the loudspeaker rule.
 */
#region Using Directives
using System.Collections.Generic;
using PredictionDTO.Property;
using PredictionDTO.Mechanics;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System.Linq;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using PredictionDTO.ArrayTemplate;
using PredictionSystems.Models;
using Utilities;
using VenueSynthesisService.Interfaces;
#endregion

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    /// <summary>
    /// Represents loud speaker amplification property 
    /// </summary>
    public class LoudSpeakerAmplificationPropertyService : ILoudSpeakerAmplificationPropertyService, ILoudSpeakerGroupPropertyProcessor
    {
        /// <summary>
        /// Used for catalogue lookups: a system's acoustic units, preset lists, preset ids and unit
        /// names.
        /// </summary>
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        /// <summary>
        /// Used for writes of presets and amplification modes into the stored units, keyed by
        /// product id and unique mechanical id.
        /// </summary>
        private readonly ILoudspeakersDataAccess _loudSpeakerDataAccess;
        /// <summary>
        /// Used only at the end of UpdateProperty to build the out parameter.
        /// </summary>
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        /// <summary>
        /// Maps an asset id to the unique mechanical id under which its preset-and-circuit entries
        /// are kept.
        /// </summary>
        private readonly IMechanicsService _mechanicsService;
        /// <summary>
        /// Used for loudspeaker and system group lookups, linked array ids, the units input to ME
        /// and the preset-and-circuit entries.
        /// </summary>
        private readonly IArraySystemsService _arraySystemsService;

        /// <summary>
        /// loud speaker amplification property, returns amplification parameters according to selection.
        /// </summary>
        /// <param name="predictionAcousticsAPIs">predictionAcousticsAPIs interface</param>
        /// <param name="loudSpeakerDataAccess">ILoudspeakersDataAccess interface</param>
        /// <param name="loudSpeakerRule">ILoudSpeakerRule interface</param>
        /// <param name="arraySystemsService">IArraySystemsService interface</param>
        /// <param name="mechanicsService">IMechanicsService interface</param>
        public LoudSpeakerAmplificationPropertyService(IPredictionAccousticsAPIs predictionAcousticsAPIs, ILoudspeakersDataAccess loudSpeakerDataAccess, ILoudSpeakerRule loudSpeakerRule, IArraySystemsService arraySystemsService, IMechanicsService mechanicsService)
        {
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _loudSpeakerDataAccess = loudSpeakerDataAccess;
            _loudSpeakerRule = loudSpeakerRule;
            _arraySystemsService = arraySystemsService;
            _mechanicsService = mechanicsService;
        }

        /// <summary>
        /// update property 
        /// </summary>
        /// <param name="assetId">assetId value</param>
        /// <param name="property">property</param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">loudSpeakerPropertyUpdateOutParam</param>
        public void UpdateProperty(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            List<string> linkedArrayIds;
            List<ArrayAcousticUnit> arrayAcousticUnits = null;
            SystemGroupDTO systemGroup = null;
            List<string> uniqueMechanicalIds = null;

            // MeldavelPreset needs no system group. Ids starting with "a_" are treated as arrays and
            // expanded to the same-group array ids. Any other id is expanded to the loudspeaker
            // ids in its system group. The list must not be empty, because its first entry is read
            // straight away.
            if (property.Key.Equals("MeldavelPreset"))
            {
                linkedArrayIds = assetId.StartsWith("a_") ? _arraySystemsService.GetAllSameGroupArrayIds(assetId) :
                _arraySystemsService.GetLoudspeakerIdsInSystemGroup(assetId);
                assetId = linkedArrayIds[0];
            }
            else
            {
                // When no loudspeaker is found, systemGroup, arrayAcousticUnits and
                // uniqueMechanicalIds stay null. Every handler below except the identical-preset,
                // primary circuit grouping, subwoofer circuit grouping and MeldavelPreset ones
                // reads at least one of them, so those keys need a known loudspeaker.
                LoudSpeakerDTO arrayTemplate = _arraySystemsService.GetLoudspeaker(assetId);
                if (arrayTemplate != null)
                {
                    var systemGroupId = arrayTemplate.SystemGroupId;
                    // The group is fetched as a clone. Its LoudSpeakerSystemId and Configuration
                    // select the acoustic units used by the unit-based handlers.
                    systemGroup = _arraySystemsService.GetSystemGroupClone(systemGroupId);
                    arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);
                    uniqueMechanicalIds = _arraySystemsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
                }

                // These are the arrays reported back as impacted for every key except MeldavelPreset.
                linkedArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(assetId);
            }

            // This is resolved after the MeldavelPreset branch so that it matches the replacement
            // assetId.
            string uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(assetId);

            // An unrecognised key changes nothing, but the out parameter below is still built and
            // returned.
            switch (property.Key)
            {
                case "PrimarySpeakerPreset":
                    // This is the only handler that takes the whole list of unique mechanical ids
                    // in the group, so every mechanical unit of the group gets the preset. The
                    // others work on the single id of assetId.
                    UpdatePrimarySpeakerPreset(uniqueMechanicalIds, property.Value, systemGroup, arrayAcousticUnits);
                    break;
                case "IdenticalPrimarySpeakerPreset":
                    _loudSpeakerDataAccess.UpdateIdenticalPrimarySpeakerPreset(assetId, uniqueMechanicalId, property.Value);
                    break;
                case "PrimarySpeakerCircuitGrouping":
                    _loudSpeakerDataAccess.UpdatePrimarySpeakerCircuitGrouping(assetId, uniqueMechanicalId, property.Value);
                    break;
                case "PrimarySpeakerAmplificationMode":
                    UpdatePrimarySpeakerAmplificationMode(uniqueMechanicalId, property.Value, arrayAcousticUnits);
                    break;
                case "SecondarySpeakerPreset":
                    UpdateSecondarySpeakerPreset(uniqueMechanicalId, property.Value, systemGroup, arrayAcousticUnits);
                    break;
                case "SecondarySpeakerCircuitGrouping":
                    UpdateSecondarySpeakerCircuitGrouping(uniqueMechanicalId, property.Value, arrayAcousticUnits);
                    break;
                case "SecondarySpeakerAmplificationMode":
                    UpdateSecondarySpeakerAmplificationMode(uniqueMechanicalId, property.Value, arrayAcousticUnits);
                    break;
                case "SubwooferSpeakerPreset":
                    UpdateSubwooferPreset(uniqueMechanicalId, property.Value, systemGroup);
                    break;
                case "SubwooferCircuitGrouping":
                    // The asset id is passed along because this handler loads the system group
                    // again from the loudspeaker instead of using the clone above.
                    UpdateSubwooferCircuitGrouping(assetId, uniqueMechanicalId, property.Value);
                    break;
                case "SubwooferAmplificationMode":
                    UpdateSubwooferAmplificationMode(uniqueMechanicalId, property.Value, systemGroup);
                    break;
                case "MeldavelPreset":
                    UpdateMeldavelPreset(linkedArrayIds, property.Value);
                    break;
                default:
                    break;
            }

            // The rule must assign the out parameter first. Its impacted array ids are then
            // replaced with the linked ids gathered above, so the caller sees the same-group
            // arrays.
            _loudSpeakerRule.GetPropertyUpdateOutParam(assetId, property, out loudSpeakerPropertyUpdateOutParam);
            loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds = linkedArrayIds;
        }

        /// <summary>
        /// Applies one preset, chosen by its text, to every linked array. Arrays whose product
        /// offers no matching preset are skipped.
        /// </summary>
        private void UpdateMeldavelPreset(List<string> linkedArrayIds, string propertyValue)
        {
            // The " Hz" suffix is stripped before matching, so "80 Hz" is searched as "80" inside
            // each possible preset name.
            propertyValue = propertyValue.Replace(" Hz", string.Empty);

            foreach (var arrayId in linkedArrayIds)
            {
                var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(arrayId);
                // The product id comes from the first unit input to ME for the array, so that list
                // must not be empty.
                var productId = _arraySystemsService.GetAcousticsUnitInputToME(uniqueMechanicalId)[0].ProductId;

                // Presets are always looked up under the fixed "Distributed Subwoofer Array"
                // configuration, whatever the array's own configuration is. Only the first model
                // of the result is read.
                List<PresetAndCircuitGroupingModel> presetAndCircuitGroupModel = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(productId, "Distributed Subwoofer Array", false);

                List<string> possiblePresets = presetAndCircuitGroupModel[0].PossiblePresets;
                // The first preset name containing the value is chosen. When none contains it,
                // FirstOrDefault yields null, IndexOf returns -1 and the array is left unchanged.
                int presetIndex = possiblePresets.IndexOf(possiblePresets.FirstOrDefault(x => x.Contains(propertyValue)));

                if (presetIndex != -1)
                {
                    // PossiblePresets and PossiblePresetsIds are read as parallel lists, so the
                    // name's index selects its id.
                    string presetId = presetAndCircuitGroupModel[0].PossiblePresetsIds[presetIndex];
                    UpdatePreset(productId, presetId, uniqueMechanicalId);
                }
            }
        }

        /// <summary>
        /// Stores the preset through the data access and also sets it on the first
        /// preset-and-circuit entry of the mechanical id, if there is one.
        /// </summary>
        private void UpdatePreset(string arrayId, string presetId, string uniqueMechanicalId)
        {
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(arrayId, uniqueMechanicalId, presetId);
            PresetsAndCircuitGroup presetAndCircuitGroup = presetAndCircuitGroupDTOList.FirstOrDefault();
            if (presetAndCircuitGroup != null)
            {
                presetAndCircuitGroup.Preset = presetId;
            }
        }

        /// <summary>
        /// Takes one of two paths for each unique mechanical id. A value with a slash sets primary
        /// and QSub presets separately. Otherwise the value is matched against the catalogue
        /// presets and mirrored onto the identical speaker.
        /// </summary>
        private void UpdatePrimarySpeakerPreset(List<string> uniqueMechanicalIds, string propertyValue, SystemGroupDTO systemGroup, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            foreach (string uniqueMechanicalId in uniqueMechanicalIds)
            {
                if (propertyValue.Contains('/'))
                {
                    // For "A/B", "A" goes to the PrimarySpeaker units and "B" to the QSub units.
                    // Any text after a second slash is ignored.
                    var valueOne = propertyValue.Split('/')[0];
                    var valueTwo = propertyValue.Split('/')[1];
                    _loudSpeakerDataAccess.UpdatePresetsBasedOnUnitType(uniqueMechanicalId, systemGroup, arrayAcousticUnits, valueOne, AcousticUnitType.PrimarySpeaker);
                    _loudSpeakerDataAccess.UpdatePresetsBasedOnUnitType(uniqueMechanicalId, systemGroup, arrayAcousticUnits, valueTwo, AcousticUnitType.QSub);
                }

                else
                {
                    // Get Preset and circuit dict for a particular loud speaker id.
                    List<AcousticUnitsInputToME> acousticUnitsList = _arraySystemsService.GetAcousticsUnitInputToME(uniqueMechanicalId);
                    List<ArrayAcousticUnit> acousticalUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);

                    // If any primary speaker unit supports a caster, the preset is shared with the
                    // caster subwoofer by the helper below.
                    if (acousticalUnits.Exists(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker) && x.IsCasterSupported))
                    {
                        UpdatePresetForCasterSubwooferAndPrimarySpeaker(systemGroup, acousticalUnits, uniqueMechanicalId, propertyValue);
                    }

                    else
                    {
                        string configurationName = systemGroup.Configuration;
                        List<PresetAndCircuitGroupingModel> presetAndCircuitGroupModelList = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(systemGroup.LoudSpeakerSystemId, configurationName, false);
                        // The first unit model whose possible presets contain the exact value
                        // decides which speaker the preset belongs to. First throws when no model
                        // lists it.
                        PresetAndCircuitGroupingModel presetOrCircuitGroupModel = presetAndCircuitGroupModelList.First(x => x.PossiblePresets.Contains(propertyValue));
                        string speaker = _predictionAcousticsAPIs.GetAcousticUnitName(systemGroup.LoudSpeakerSystemId, configurationName, presetOrCircuitGroupModel.ProductId);
                        List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
                        // The model's product id is turned into a unit name, and that name must
                        // match the SpeakerType of one of the mechanical id's entries.
                        PresetsAndCircuitGroup presetAndCircuitGroupDto = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(speaker));
                        string presetID = _predictionAcousticsAPIs.GetSpeakerPresetID(systemGroup.LoudSpeakerSystemId, configurationName, propertyValue);
                        presetAndCircuitGroupDto.Preset = presetID;
                        _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(presetAndCircuitGroupDto.ProductId, uniqueMechanicalId, presetAndCircuitGroupDto.Preset);

                        // The position of the value in the chosen model's preset list is passed
                        // on. The identical speaker of the other type can then take the preset at
                        // the same position.
                        int index = presetOrCircuitGroupModel.PossiblePresets.IndexOf(propertyValue);
                        // The mirror target is the opposite type. A primary speaker choice updates
                        // the QSub, and any other choice updates the primary speaker.
                        if (presetOrCircuitGroupModel.AcousticUnitType == AcousticUnitType.PrimarySpeaker)
                        {
                            _loudSpeakerDataAccess.UpdatePresetForIdenticalSpeaker(uniqueMechanicalId, systemGroup, arrayAcousticUnits, presetAndCircuitGroupModelList, index, AcousticUnitType.QSub);
                        }

                        else
                        {
                            _loudSpeakerDataAccess.UpdatePresetForIdenticalSpeaker(uniqueMechanicalId, systemGroup, arrayAcousticUnits, presetAndCircuitGroupModelList, index, AcousticUnitType.PrimarySpeaker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets one preset id on both the primary speaker entry and the caster subwoofer. Both the
        /// name and the preset id are resolved under the HorizontalY configuration, not the group's
        /// own configuration.
        /// </summary>
        private void UpdatePresetForCasterSubwooferAndPrimarySpeaker(SystemGroupDTO systemGroup, List<ArrayAcousticUnit> acousticalUnits, string uniqueMechanicalId, string value)
        {
            string configurationName = EnumHelper.GetEnumDescription(Configuration.HorizontalY);
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            // The first primary speaker unit is read without a null check, so the units must
            // include one. The caster path is only reached when such a unit exists.
            var primary = acousticalUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var speakerName = _predictionAcousticsAPIs.GetAcousticUnitName(systemGroup.LoudSpeakerSystemId, configurationName, primary.ProductId);
            var primarySpeaker = presetAndCircuitGroupDTOList.FirstOrDefault(x => x.SpeakerType.Equals(speakerName));
            string presetID = _predictionAcousticsAPIs.GetSpeakerPresetID(systemGroup.LoudSpeakerSystemId, configurationName, value);
            primarySpeaker.Preset = presetID;

            var casterSubwoofer = acousticalUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer));
            // A missing caster subwoofer entry is tolerated here. The caster subwoofer unit itself
            // must still exist, because its product id is read below.
            PresetsAndCircuitGroup presetAndCircuitGroupForcasterSubwoofer = presetAndCircuitGroupDTOList.FirstOrDefault(x => x.ProductId.Equals(casterSubwoofer.ProductId));
            if (presetAndCircuitGroupForcasterSubwoofer != null)
            {
                presetAndCircuitGroupForcasterSubwoofer.Preset = presetID;
            }

            // Both units are persisted with the same preset id, which was resolved from the
            // primary speaker's value.
            _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(primarySpeaker.ProductId, uniqueMechanicalId, presetID);
            _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(casterSubwoofer.ProductId, uniqueMechanicalId, presetID);
        }

        /// <summary>
        /// Finds the secondary speaker's entry by unit name and looks up the preset id by that
        /// entry's product id under the group's configuration.
        /// </summary>
        private void UpdateSecondarySpeakerPreset(string uniqueMechanicalId, string value, SystemGroupDTO systemGroup, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var secondarySpeakerUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            PresetsAndCircuitGroup secondarySpeaker = presetAndCircuitGroupDTOList.FirstOrDefault(x => x.SpeakerType.Equals(secondarySpeakerUnit.AcousticUnitName));

            string presetID = _predictionAcousticsAPIs.GetSpeakerPresetID(
                secondarySpeaker?.ProductId,
                systemGroup.Configuration,
                value);

            secondarySpeaker.Preset = presetID;
            _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(secondarySpeaker.ProductId, uniqueMechanicalId, presetID);
        }

        /// <summary>
        /// Uses the caster path when CasterSubwooferAvailable holds. Otherwise it sets the preset
        /// on the available subwoofer. When neither applies, nothing is changed.
        /// </summary>
        private void UpdateSubwooferPreset(string uniqueMechanicalId, string value, SystemGroupDTO systemGroup)
        {
            List<AcousticUnitsInputToME> acousticUnits = _arraySystemsService.GetAcousticsUnitInputToME(uniqueMechanicalId);
            List<ArrayAcousticUnit> acousticalUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);
            string subName = GetAvailableSubwooferName(systemGroup, acousticUnits, acousticalUnits);

            if (CasterSubwooferAvailable(acousticUnits, acousticalUnits, subName))
            {
                UpdatePresetForCasterSubwooferAndOriginalSubwoofer(systemGroup.LoudSpeakerSystemId, acousticalUnits, uniqueMechanicalId, value);
            }
            else if (!string.IsNullOrEmpty(subName))
            {
                List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
                var subwoofer = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(subName));

                // Get configuration name for switching configuration
                string configurationName = EnumHelper.GetEnumDescription(Configuration.HorizontalY);
                // The preset id is tried first under HorizontalY and, if that gives null or empty,
                // again under VerticalX. The second result is stored even if it is empty too.
                string presetId = _predictionAcousticsAPIs.GetSpeakerPresetID(subwoofer.ProductId, configurationName, value);
                if (string.IsNullOrEmpty(presetId))
                {
                    configurationName = EnumHelper.GetEnumDescription(Configuration.VerticalX);
                    presetId = _predictionAcousticsAPIs.GetSpeakerPresetID(subwoofer.ProductId, configurationName, value);
                }

                subwoofer.Preset = presetId;
                _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(subwoofer.ProductId, uniqueMechanicalId, presetId);
            }
        }

        /// <summary>
        /// True only when some unit supports a caster and either no regular subwoofer name was
        /// found or the units input to ME include the product of the first caster-supported
        /// Subwoofer unit. For example, caster support with an empty subName gives true, whatever
        /// the ME list holds.
        /// </summary>
        private static bool CasterSubwooferAvailable(List<AcousticUnitsInputToME> acousticUnits, List<ArrayAcousticUnit> acousticalUnits, string subName)
        {
            return acousticalUnits.Exists(x => x.IsCasterSupported) && (string.IsNullOrEmpty(subName) || acousticUnits.Exists(x => x.ProductId.Equals(acousticalUnits.FirstOrDefault(y => y.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && y.IsCasterSupported)?.ProductId)));
        }

        /// <summary>
        /// Resolves one preset id for the caster-supported subwoofer under HorizontalY and applies
        /// it to that subwoofer's entry. The same id goes to the caster subwoofer entry when one
        /// exists. The subwoofer entry must exist, because First throws otherwise.
        /// </summary>
        private void UpdatePresetForCasterSubwooferAndOriginalSubwoofer(string arrayId, List<ArrayAcousticUnit> acousticalUnits, string uniqueMechanicalId, string value)
        {
            string configurationName = EnumHelper.GetEnumDescription(Configuration.HorizontalY);
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            var subwoofer = acousticalUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && x.IsCasterSupported);
            var casterSubwoofer = acousticalUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer));
            var woofer = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(subwoofer.AcousticUnitName));
            var casterSub = presetAndCircuitGroupDTOList.FirstOrDefault(x => x.SpeakerType.Equals(casterSubwoofer.AcousticUnitName));
            string presetID = _predictionAcousticsAPIs.GetSpeakerPresetID(subwoofer.ProductId, configurationName, value);
            woofer.Preset = presetID;
            _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(woofer.ProductId, uniqueMechanicalId, presetID);
            if (casterSub != null)
            {
                casterSub.Preset = presetID;
                _loudSpeakerDataAccess.UpdatePresetsInUnitsRelative(casterSub.ProductId, uniqueMechanicalId, presetID);
            }
        }
        /// <summary>
        /// Sets the amplification mode on the primary speaker's entry and persists it for that
        /// entry's product id. The value is stored as given, with no lookup.
        /// </summary>
        private void UpdatePrimarySpeakerAmplificationMode(string uniqueMechanicalId, string propertyValue, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var primary = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            var primarySpeaker = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(primary.AcousticUnitName));
            primarySpeaker.AmplificationMode = propertyValue;
            _loudSpeakerDataAccess.UpdateAmpModeInUnitsRelative(primarySpeaker.ProductId, uniqueMechanicalId, propertyValue);
        }

        /// <summary>
        /// Same flow as the primary speaker case, but First throws when the units have no secondary
        /// speaker.
        /// </summary>
        private void UpdateSecondarySpeakerAmplificationMode(string uniqueMechanicalId, string value, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var secondaryUnit = arrayAcousticUnits.First(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            var secondarySpeaker = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(secondaryUnit.AcousticUnitName));
            secondarySpeaker.AmplificationMode = value;
            _loudSpeakerDataAccess.UpdateAmpModeInUnitsRelative(secondarySpeaker.ProductId, uniqueMechanicalId, value);
        }

        /// <summary>
        /// The subwoofer is the one named by GetAvailableSubwooferName. When no name is found, the
        /// First lookup throws because no entry has an empty SpeakerType.
        /// </summary>
        private void UpdateSubwooferAmplificationMode(string uniqueMechanicalId, string value, SystemGroupDTO systemGroup)
        {
            List<AcousticUnitsInputToME> acousticUnits = _arraySystemsService.GetAcousticsUnitInputToME(uniqueMechanicalId);
            List<ArrayAcousticUnit> acousticalUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);
            string availableSubName = GetAvailableSubwooferName(systemGroup, acousticUnits, acousticalUnits);
            
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            var subwoofer = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(availableSubName));
            subwoofer.AmplificationMode = value;
            _loudSpeakerDataAccess.UpdateAmpModeInUnitsRelative(subwoofer.ProductId, uniqueMechanicalId, value);
        }

        /// <summary>
        /// Only the CircuitGrouping of the matching entry is set. No data-access write follows,
        /// unlike the preset and amplification mode handlers.
        /// </summary>
        private void UpdateSecondarySpeakerCircuitGrouping(string uniqueMechanicalId, string value, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var secondarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            var secondarySpk = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(secondarySpeaker.AcousticUnitName));
            secondarySpk.CircuitGrouping = value;
        }

        /// <summary>
        /// Loads the system group for the loudspeaker id itself. It then picks the available
        /// subwoofer in the same way as the preset and amplification mode handlers and sets only
        /// that entry's CircuitGrouping.
        /// </summary>
        private void UpdateSubwooferCircuitGrouping(string loudspeakerId, string uniqueMechanicalId, string value)
        {
            SystemGroupDTO systemGroup = _arraySystemsService.GetSystemGroupForLoudSpeaker(loudspeakerId);
            List<AcousticUnitsInputToME> acousticUnits = _arraySystemsService.GetAcousticsUnitInputToME(uniqueMechanicalId);
            List<ArrayAcousticUnit> acousticalUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);
            var subWooferName = GetAvailableSubwooferName(systemGroup, acousticUnits, acousticalUnits);

            List<PresetsAndCircuitGroup> presetAndCircuitGroupDTOList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            var woofer = presetAndCircuitGroupDTOList.First(x => x.SpeakerType.Equals(subWooferName));
            woofer.CircuitGrouping = value;
        }

        /// <summary>
        /// Returns the name of the first Subwoofer-type unit, in catalogue order, whose product id
        /// appears among the units input to ME, or an empty string if none does. For example, with
        /// subwoofers S1 and S2 and only S2's product in the ME list, the result is S2's name.
        /// </summary>
        private string GetAvailableSubwooferName(SystemGroupDTO systemGroup, List<AcousticUnitsInputToME> acousticUnitsList, List<ArrayAcousticUnit> acousticalUnits)
        {
            IEnumerable<ArrayAcousticUnit> subs =
                acousticalUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));

            string subName = string.Empty;
            foreach (var sub in subs)
            {
                AcousticUnitsInputToME acousticUnits =
                    acousticUnitsList.FirstOrDefault(x => x.ProductId.Equals(sub.ProductId));
                if (acousticUnits != null)
                {
                    subName = sub.AcousticUnitName;
                    break;
                }
            }

            return subName;
        }
    }
}
