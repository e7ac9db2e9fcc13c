/*
 * Applies loudspeaker property edits to every loudspeaker in a system group and returns the update
 * result to the caller. UpdateProperty dispatches on the property name. A model change points the
 * group, its mechanical units, acoustics, circuit groups and presets at the product system
 * resolved from the speaker name. A horn orientation change writes the parsed orientation onto
 * each loudspeaker and its array definition. Both paths end in UpdateOffAxisAngle, which picks
 * angles from the array's off-axis set using the orientation and each loudspeaker's roll; the
 * asset id serves throughout as the system group id.
 */
using CommonSgfEnums;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Property;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    public class AESeriesPropertyService : IAESeriesPropertyService, ILoudSpeakerGroupPropertyProcessor
    {
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IMechanicsService _mechanicsService;
        private readonly IArraySystemsService _arraySystemsService;

        public AESeriesPropertyService(ILoudSpeakerRule loudSpeakerRule,
            IPredictionAccousticsAPIs predictionAcousticsAPIs,
            IMechanicsService mechanicsService,
            IArraySystemsService arraySystemsService)
        {
            _loudSpeakerRule = loudSpeakerRule;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _mechanicsService = mechanicsService;
            _arraySystemsService = arraySystemsService;
        }

        /// <summary>
        /// Any property name other than speakerModel or hornOrientation changes nothing here and
        /// only yields the out param from the loudspeaker rule.
        /// </summary>
        public void UpdateProperty(string assetId, KeyValuePair<string, string> property,
            out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            string propertyName = property.Key;
            string propertyValue = property.Value;

            switch (propertyName)
            {
                case "speakerModel":
                    HandleModelUpdate(assetId, propertyValue);
                    break;
                case "hornOrientation":
                    HandleHornOrientationUpdate(assetId, propertyValue);
                    break;
            }

            // Membership is read after the handlers run, and this list replaces whatever
            // ImpactedSystemGroupArrayIds the rule set, so the caller sees every loudspeaker in
            // the group as affected.
            List<string> loudspeakerIdsInSystemGroup = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(assetId);

            _loudSpeakerRule.GetPropertyUpdateOutParam(assetId, property, out loudSpeakerPropertyUpdateOutParam);

            loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds = loudspeakerIdsInSystemGroup;
        }

        private void HandleHornOrientationUpdate(string assetId, string propertyValue)
        {
            List<string> loudspeakerIdsInSystemGroup = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(assetId);

            bool hornOrientationAvailable = Enum.TryParse<HornOrientation>(propertyValue, out HornOrientation hornOrientation);

            // Loudspeakers are processed concurrently, each iteration touching only its own array
            // definition and DTO.
            Parallel.ForEach(loudspeakerIdsInSystemGroup, (loudspeakerId) =>
            {
                var ArrayDefinition = _arraySystemsService.GetArrayDefinition(loudspeakerId);

                if (ArrayDefinition != null && hornOrientationAvailable)
                {
                    ArrayDefinition.HornOrientation = hornOrientation;
                }

                LoudSpeakerDTO loudSpeakerDTO = _arraySystemsService.GetLoudspeaker(loudspeakerId);
                loudSpeakerDTO.HornOrientation = hornOrientation;
            });

            // Passing the raw value on makes the off-axis angles follow the orientation just
            // requested rather than one re-read from the loudspeakers.
            UpdateOffAxisAngle(assetId, propertyValue);
        }

        /// <summary>
        /// With no propertyValue, the orientation comes from a loudspeaker's stored
        /// HornOrientation; the angle set is fetched per loudspeaker from the single array id found
        /// for the group.
        /// </summary>
        private void UpdateOffAxisAngle(string assetId, string propertyValue = null)
        {
            List<string> loudspeakerIdsInSystemGroup = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(assetId);

            string arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupId(assetId);

            foreach (string systemId in loudspeakerIdsInSystemGroup)
            {
                // The ?? assigns the parameter itself, so once it holds a value every later
                // loudspeaker in the loop reuses it.
                propertyValue = propertyValue ?? _arraySystemsService.GetLoudspeaker(systemId).HornOrientation.ToString();
                bool hornOrientationAvailable = Enum.TryParse<HornOrientation>(propertyValue, out HornOrientation hornOrientation);


                var ArrayDefinition = _arraySystemsService.GetArrayDefinition(systemId);
                LoudSpeakerDTO loudSpeakerDTO = _arraySystemsService.GetLoudspeaker(systemId);

                // Only a roll of exactly -90 or 90 counts as rolled; any other roll, such as 45,
                // keeps the normal pairing.
                bool changeRotationAngle = (loudSpeakerDTO.LoudSpeakerAiming.LoudSpeakerRollAngle == -90 || loudSpeakerDTO.LoudSpeakerAiming.LoudSpeakerRollAngle == 90);

                double offaxisAngle = 0;
                double offaxisVAngle = 0;

                var arrayOffAxisAngle = _predictionAcousticsAPIs.GetArrayOffAxisAngles(arrayId);

                // A rolled loudspeaker swaps the pairing: Rotated with roll 90 takes OffAxisAngle,
                // Rotated with roll 0 takes the WhenRolledObs90Deg angles, and any other
                // orientation does the reverse.
                if (hornOrientation == HornOrientation.Rotated)
                {
                    offaxisAngle = changeRotationAngle ? arrayOffAxisAngle.OffAxisAngle : arrayOffAxisAngle.OffAxisAngleWhenRolledObs90Deg;
                    offaxisVAngle = changeRotationAngle ? arrayOffAxisAngle.OffAxisVAngle : arrayOffAxisAngle.OffAxisVAngleWhenRolledObs90Deg;
                }
                else
                {
                    offaxisAngle = changeRotationAngle ? arrayOffAxisAngle.OffAxisAngleWhenRolledObs90Deg : arrayOffAxisAngle.OffAxisAngle;
                    offaxisVAngle = changeRotationAngle ? arrayOffAxisAngle.OffAxisVAngleWhenRolledObs90Deg : arrayOffAxisAngle.OffAxisVAngle;
                }

                loudSpeakerDTO.OffAxisAngle = offaxisAngle;
                loudSpeakerDTO.OffAxisVAngle = offaxisVAngle;

                // The same angles are mirrored onto the array definition when one exists, so both
                // objects agree.
                if (ArrayDefinition != null)
                {
                    ArrayDefinition.OffAxisAngle = offaxisAngle;
                    ArrayDefinition.OffAxisVAngle = offaxisVAngle;
                }
            }
        }

        /// <summary>
        /// propertyValue is a primary speaker name; the product system id resolved from it replaces
        /// the id on the group and on the unit, acoustics and circuit records of each mechanical
        /// unit.
        /// </summary>
        private void HandleModelUpdate(string assetId, string propertyValue)
        {
            string systemId = _predictionAcousticsAPIs.GetArrayIDByPrimarySpeakerName(propertyValue);

            var systemGroup = _arraySystemsService.GetSystemGroup(assetId);
            systemGroup.LoudSpeakerSystemId = systemId;

            List<string> mechanicalIdList = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(assetId);

            foreach (string mechId in mechanicalIdList)
            {
                // modify acousticinfo of unit modifyMEspeaker
                List<PredictionDTO.Mechanics.AcousticUnitsInputToME> acousticUnitsInputToMEList = _arraySystemsService.GetAcousticsUnitInputToME(mechId);

                foreach (var unitInput in acousticUnitsInputToMEList)
                {
                    unitInput.ProductId = systemId;
                }

                // modify acoustics information
                List<PredictionDTO.AcousticsDTO.UnitsRelativeAcoustics> unitRelativeList = _arraySystemsService.GetUnitsRelativeAcoustics(mechId);
                // Presets are requested for the Array configuration, and the entry whose ProductId
                // equals the new system id supplies both the preset and the circuit grouping used
                // below.
                List<PresetAndCircuitGroupingModel> presetAndCircuitGroupingModels = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(systemId, EnumHelper.GetEnumDescription(Configuration.Array), false);

                //modify acoustics info of unit in the system
                PresetAndCircuitGroupingModel? closetResultOfPreset = presetAndCircuitGroupingModels.Find(x => x.ProductId.Equals(systemId));
                foreach (var unitsRelativeAcoustics in unitRelativeList)
                {
                    unitsRelativeAcoustics.LoudSpeakerSystemId = systemId;
                    unitsRelativeAcoustics.ProductId = systemId;
                    unitsRelativeAcoustics.Type = systemId;
                    unitsRelativeAcoustics.Preset = closetResultOfPreset.Preset;
                }

                //modify circuit information
                List<PredictionDTO.AcousticsDTO.AcousticUnitCircuitGroupModel> acousticUnitCircuitGroupModels = _arraySystemsService.GetCircuitGroupInfo(mechId);
                foreach (var circuitGroup in acousticUnitCircuitGroupModels)
                {
                    circuitGroup.ProductId = systemId;
                }
                // The group's stored preset and circuit grouping are cleared before the
                // replacement for this mechanical id is added, and this happens once per
                // mechanical id.
                _arraySystemsService.RemovePresetAndCircuitGroup(systemGroup.SystemGroupId);

                //modify preset and circuit grouping infromation
                PresetsAndCircuitGroup presetsAndCircuitGroup = new PresetsAndCircuitGroup()
                {
                    ProductId = systemId,
                    Preset = closetResultOfPreset.Preset,
                    SpeakerType = propertyValue,
                    UniqueMechanicalId = mechId,
                    CircuitGrouping = closetResultOfPreset.CircuitGroup
                };
                _arraySystemsService.AddPresetAndCircuitGroup(mechId, presetsAndCircuitGroup);

            }
            // Called without a value, so the off-axis angles follow the orientation already stored
            // on the loudspeakers under the new model.
            UpdateOffAxisAngle(systemGroup.SystemGroupId);
        }
    }
}
