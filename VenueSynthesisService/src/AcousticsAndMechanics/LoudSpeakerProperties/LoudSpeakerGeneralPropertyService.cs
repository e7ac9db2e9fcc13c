/*
 * Applies edits to the general properties of loudspeaker system groups and their arrays, and adds
 * or deletes arrays inside a group. UpdateProperty chooses a handler by property key. The handler
 * writes through the data-access and array-system services, then the loudspeaker rule builds the
 * result, and the distinct ids of the arrays touched are attached to it. Count changes and
 * deletions follow one sequence: zero the group's orientation angle, add or remove arrays,
 * re-place them through the position service according to symmetry and the Auto or other method,
 * restore the angle, then update count, method and symmetry on the SystemGroupDTO. New arrays are
 * clones of the last array in sorted order and get fresh "a_" ids from a running index. For
 * distributed-subwoofer systems they also get copies of that array's amplification and ME records.
 * A rear-caster change rewrites product ids across the mechanical records of each mechanical id in
 * the group.
 */
using CommonSgfEnums;
using Common;
using Common.MELDAVEL;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Property;
using PredictionMechanicalConfiguration;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    /// <summary>
    /// Defines the <see cref="LoudSpeakerGeneralPropertyService" />
    /// </summary>
    public class LoudSpeakerGeneralPropertyService : ILoudSpeakerGeneralPropertyService, ILoudSpeakerGroupPropertyProcessor
    {
        #region Private fields
        /// <summary>
        /// Data-access layer for group and array records: names, boundary plane position and
        /// offset, the rear caster flag, and the amplification, ME input, ME output and circuit
        /// group records that are read and copied when arrays are cloned.
        /// </summary>
        private readonly ILoudspeakerGeneralDataAccess _loudSpeakerGeneralDataAccess;
        /// <summary>
        /// Builds the outgoing property-update result, and answers configuration rules: whether a
        /// configuration uses the top position and whether it supports DSP.
        /// </summary>
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly IArraySystemsService _arraySystemsService;
        /// <summary>
        /// Reads system groups and their arrays; the SystemGroupDTO returned by GetSystemGroup is
        /// the object whose count, method, symmetry, mute and hide fields the handlers below change
        /// directly.
        /// </summary>
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        /// <summary>
        /// Places and re-places arrays after a count change or deletion, copies data to symmetrical
        /// arrays, copies rigging data and removes mechanical data no longer needed.
        /// </summary>
        private readonly ILoudSpeakerPositionPropertyService _loudSpeakerPositionPropertyService;
        private readonly ISPLvsDistanceService _sPLvsDistanceService;
        private readonly IProbesService _probesService;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IMechanicsService _mechanicsService;
        /// <summary>
        /// Used to set a group's orientation angle to zero before arrays are added or removed, and
        /// to apply the saved angle again afterwards.
        /// </summary>
        private readonly ILoudSpeakerOrientationPropertyService _loudSpeakerOrientationPropertyService;
        #endregion Private fields

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LoudSpeakerGeneralPropertyService"/> class.
        /// </summary>
        /// <param name="loudSpeakerGeneralDataAccess">The loudSpeakerGeneralDataAccess<see cref="ILoudspeakerGeneralDataAccess"/></param>
        /// <param name="loudSpeakerRule">The loudSpeakerRule<see cref="ILoudSpeakerRule"/></param>
        /// <param name="arraySystemsService">The arraySystemsService<see cref="IArraySystemsService"/></param>
        /// <param name="loudspeakersDataAccess">The loudspeakersDataAccess<see cref="ILoudspeakersDataAccess"/></param>
        /// <param name="loudSpeakerPositionPropertyService">The loudSpeakerPositionPropertyService<see cref="ILoudSpeakerPositionPropertyService"/></param>
        /// <param name="sPLvsDistanceService">The sPLvsDistanceService<see cref="ISPLvsDistanceService"/></param>
        /// <param name="probesService">The probesService<see cref="IProbesService"/></param>
        /// <param name="predictionAcousticsAPIs">The predictionAcousticsAPIs<see cref="IPredictionAccousticsAPIs"/></param>
        /// <param name="appSettingsService">The appSettingsService<see cref="IAppSettingsService"/></param>
        /// <param name="mechanicsService">The mechanicsService<see cref="IMechanicsService"/></param>
        /// <param name="loudSpeakerOrientationPropertyService">The loudSpeakerOrientationPropertyService<see cref="ILoudSpeakerOrientationPropertyService"/></param>
        public LoudSpeakerGeneralPropertyService(ILoudspeakerGeneralDataAccess loudSpeakerGeneralDataAccess, ILoudSpeakerRule loudSpeakerRule, IArraySystemsService arraySystemsService, ILoudspeakersDataAccess loudspeakersDataAccess, ILoudSpeakerPositionPropertyService loudSpeakerPositionPropertyService, ISPLvsDistanceService sPLvsDistanceService, IProbesService probesService, IPredictionAccousticsAPIs predictionAcousticsAPIs, IAppSettingsService appSettingsService, IMechanicsService mechanicsService, ILoudSpeakerOrientationPropertyService loudSpeakerOrientationPropertyService)
        {
            // Each dependency is stored as given; none is checked for null, so a missing
            // dependency shows up only when a method that uses it runs.
            _loudSpeakerGeneralDataAccess = loudSpeakerGeneralDataAccess;
            _loudSpeakerRule = loudSpeakerRule;
            _arraySystemsService = arraySystemsService;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _loudSpeakerPositionPropertyService = loudSpeakerPositionPropertyService;
            _sPLvsDistanceService = sPLvsDistanceService;
            _probesService = probesService;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _appSettingsService = appSettingsService;
            _mechanicsService = mechanicsService;
            _loudSpeakerOrientationPropertyService = loudSpeakerOrientationPropertyService;
        }
        #endregion Constructor

        /// <summary>
        /// Updates the property value
        /// </summary>
        /// <param name="assetId">The assetId<see cref="string"/></param>
        /// <param name="property">The property<see cref="KeyValuePair{string, string}"/></param>
        /// <param name="loudSpeakerPropertyUpdateOutParam">The loudSpeakerPropertyUpdateOutParam<see cref="LoudSpeakerPropertyUpdateOutParam"/></param>
        public void UpdateProperty(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Stays empty for keys whose handler reports no arrays; the totalArrays handler fills
            // this same list, while the other handlers replace it with the list they return.
            List<string> impactedSystemGroupArrayIds = new List<string>();
            bool isArrayAdded = false;
            // Ids that begin with "sg_" are already system group ids and are used as they are; any
            // other id is taken as an array id and resolved to its group, so "sg_3" stays "sg_3"
            // while an array id is looked up.
            string systemGroupId = assetId.StartsWith("sg_") ? assetId : _arraySystemsService.GetSGIdUsingSystemGroupArrayId(assetId);
            // A key not listed changes no data and falls through to building the result, with an
            // empty impacted list and IsArrayAdded false.
            switch (property.Key)
            {
                case "systemGroupName" :
                    UpdateSystemGroupName(systemGroupId, property.Value);
                    break;
                // The array name is written against assetId itself, not against the resolved group
                // id.
                case "arrayName" :
                    UpdateArrayName(assetId, property.Value);
                    break;
                // Position and offset changes apply to every array that shares a group with
                // assetId, and all of those ids are returned as impacted.
                case "boundaryPlanePosition" :
                    impactedSystemGroupArrayIds = HandleBoundaryPlanePositionChange(assetId, property.Value);
                    break;
                case "offset" :
                    impactedSystemGroupArrayIds = HandleBoundaryPlaneOffsetChange(assetId, property.Value);
                    break;
                // Only this path sets isArrayAdded, which is true when the requested count is
                // above the group's stored count.
                case "totalArrays" :
                    HandleArrayCountChange(systemGroupId, property.Value, impactedSystemGroupArrayIds, out isArrayAdded);
                    break;
                case "rearCaster" :
                    impactedSystemGroupArrayIds = HandleRearCasterChange(systemGroupId, property.Value);
                    break;
            }

            // The rule creates the result for this asset and property. The two assignments below
            // run afterwards, so they replace whatever the rule put in ImpactedSystemGroupArrayIds
            // and IsArrayAdded.
            _loudSpeakerRule.GetPropertyUpdateOutParam(assetId, property, out loudSpeakerPropertyUpdateOutParam);

            // Handlers can report an array more than once, for example the symmetry path adds ids
            // from both the copy step and the re-placement step. Distinct drops the repeats and
            // keeps the first-seen order.
            loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds = impactedSystemGroupArrayIds.Distinct().ToList();
            loudSpeakerPropertyUpdateOutParam.IsArrayAdded = isArrayAdded;
        }

        /// <summary>
        /// The HandleRearCasterChange
        /// </summary>
        /// <param name="systemGroupId">The systemGroupId<see cref="string"/></param>
        /// <param name="value">The value<see cref="string"/></param>
        /// <returns>The <see cref="List{string}"/></returns>
        private List<string> HandleRearCasterChange(string systemGroupId, string value)
        {
            // The group's loudspeaker ids are read before anything changes and are returned whole,
            // so the caller refreshes every array in the group.
            List<string> uniqueMechanicalIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(systemGroupId);
            // Only the exact, case-sensitive text "Yes" adds the rear caster; any other value,
            // such as "yes" or an empty string, is treated as removal.
            bool isRearCasterAdded = value.Equals("Yes");
            // The flag is stored first; the product ids on the group's mechanical records are then
            // switched to match it.
            _loudSpeakerGeneralDataAccess.UpdateRearCastor(systemGroupId, isRearCasterAdded);
            HandleSystemIdUpdate(systemGroupId, isRearCasterAdded);
            return uniqueMechanicalIds;
        }

        /// <summary>
        /// System Product Ids will be updated based on the isRearCasterAdded
        /// </summary>
        /// <param name="assetId">The assetId<see cref="string"/></param>
        /// <param name="isRearCasterAdded">The isRearCasterAdded<see cref="bool"/></param>
        private void HandleSystemIdUpdate(string assetId, bool isRearCasterAdded)
        {
            // The group's system id and configuration select the full set of acoustic units for
            // the array. The acoustic units of the group's first mechanical id show which
            // subwoofer product the group uses now.
            SystemGroupDTO systemGroup = _arraySystemsService.GetSystemGroup(assetId);
            List<string> mechanicalIds = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(assetId);
            List<AcousticUnitsInputToME> acousticUnits = _arraySystemsService.GetAcousticsUnitInputToME(mechanicalIds.FirstOrDefault());
            List<ArrayAcousticUnit> units = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration).ToList();
            // Pruning must run before the target product is chosen on the next line. It narrows
            // the list to one subwoofer and its caster variant, so FirstOrDefault picks the
            // variant that matches the group's current product rather than the first suitable unit
            // in list order.
            HandlePossibleValuesForGSIfSubwooferAvailable(units, acousticUnits, isRearCasterAdded);
            // When adding, the target is the first CasterSubwoofer unit; when removing, it is the
            // first caster-supported unit that is not a CasterSubwoofer. The matching unit must
            // exist, or the null-forgiving access throws. Example: with the list pruned to
            // Subwoofer "S" and CasterSubwoofer "S_RC", adding yields "S_RC", and removing yields
            // "S" if "S" is caster-supported.
            string subwooferProductId = isRearCasterAdded ? units.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer))!.ProductId : units.FirstOrDefault(x => x.IsCasterSupported && !x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer))!.ProductId;

            // Units having caster support
            List<string>? productIdsWithOutSubwoofer = units.Where(x => x.IsCasterSupported).Select(x => x.ProductId).ToList();

            // Each mechanical id of the group is handled in turn. The edits below change the
            // objects returned by the array systems service in place; this method makes no
            // separate save call for them.
            foreach (string uniqueMechanicalId in mechanicalIds)
            {
                // units Having Caster Support
                List<AcousticUnitsInputToME> acousticUnitsHavingCaster = _arraySystemsService.GetAcousticsUnitInputToME(uniqueMechanicalId);
                foreach (AcousticUnitsInputToME mechanicalUnit in acousticUnitsHavingCaster)
                {
                    if (productIdsWithOutSubwoofer!.Contains(mechanicalUnit.ProductId))
                    {
                        mechanicalUnit.ProductId = subwooferProductId;
                    }
                }

                // Acoustic Units
                _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);

                // Mechanical units
                List<MechanicalUnitsInputToME> mechanicalUnits = _arraySystemsService.GetMechanicalUnitInputToME(uniqueMechanicalId);
                foreach (MechanicalUnitsInputToME mechanicalUnit in mechanicalUnits)
                {
                    // Mechanical units are matched on their parent product id, not their own, so
                    // only units whose parent is a caster-supported product are re-pointed.
                    if (productIdsWithOutSubwoofer!.Contains(mechanicalUnit.ParentProductId))
                    {
                        mechanicalUnit.ParentProductId = subwooferProductId;
                    }
                }

                // Units Relative Acoustics
                List<UnitsRelativeAcoustics> unitsRelativeAcoustics = _arraySystemsService.GetUnitsRelativeAcoustics(uniqueMechanicalId);
                foreach (UnitsRelativeAcoustics unit in unitsRelativeAcoustics)
                {
                    // For relative-acoustics records the system id, product id and type are all
                    // set to the target product id.
                    if (productIdsWithOutSubwoofer!.Contains(unit.ProductId))
                    {
                        unit.LoudSpeakerSystemId = subwooferProductId;
                        unit.ProductId = subwooferProductId;
                        unit.Type = subwooferProductId;
                    }
                }

                // Circuit Group Info
                List<AcousticUnitCircuitGroupModel> circuitGroupInfo = _arraySystemsService.GetCircuitGroupInfo(uniqueMechanicalId);
                foreach (AcousticUnitCircuitGroupModel circuitGroup in circuitGroupInfo)
                {
                    // Circuit group entries are matched and re-pointed by product id, like the
                    // acoustic units above.
                    if (productIdsWithOutSubwoofer!.Contains(circuitGroup.ProductId))
                    {
                        circuitGroup.ProductId = subwooferProductId;
                    }
                }

                // Presets and Circuit group
                List<PresetAndCircuitGroupingModel> presetCircuitGrouping = _arraySystemsService.GetPresetAndCircuitGroup(uniqueMechanicalId);
                // Only adding a rear caster creates a new preset and circuit-group entry; removal
                // leaves the existing entries unchanged.
                if (isRearCasterAdded)
                {
                    // The source entry belongs to the caster-supported unit that is not a
                    // CasterSubwoofer. Its preset and circuit grouping are copied into a new entry
                    // for the target product, and the caster unit's name becomes the speaker type.
                    // This mechanical id's list must contain that source entry, or reading Preset
                    // throws.
                    ArrayAcousticUnit subwooferUnit = units.FirstOrDefault(x => !x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer) && x.IsCasterSupported)!;
                    ArrayAcousticUnit rsubUnit = units.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer))!;
                    PresetAndCircuitGroupingModel presetAndCircuitGroupingModel = presetCircuitGrouping.FirstOrDefault(x => x.ProductId.Equals(subwooferUnit.ProductId))!;
                    PresetsAndCircuitGroup presetsAndCircuitGroup = new PresetsAndCircuitGroup()
                    {
                        ProductId = subwooferProductId,
                        Preset = presetAndCircuitGroupingModel.Preset,
                        SpeakerType = rsubUnit?.AcousticUnitName,
                        UniqueMechanicalId = uniqueMechanicalId,
                        CircuitGrouping = presetAndCircuitGroupingModel.CircuitGroup
                    };
                    _arraySystemsService.AddPresetAndCircuitGroup(uniqueMechanicalId, presetsAndCircuitGroup);
                }
            }
        }

        /// <summary>
        /// This update the acoustic possible values of GS1 property based on the subwoofer conditions
        /// </summary>
        /// <param name="units">The units<see cref="List{ArrayAcousticUnit}"/></param>
        /// <param name="acousticUnits">The acousticUnits<see cref="List{AcousticUnitsInputToME}"/></param>
        /// <param name="isRearCasterAdded">The isRearCasterAdded<see cref="bool"/></param>
        private static void HandlePossibleValuesForGSIfSubwooferAvailable(List<ArrayAcousticUnit> units, List<AcousticUnitsInputToME> acousticUnits, bool isRearCasterAdded)
        {
            // When adding, it looks for the plain Subwoofer the group uses now; when removing, for
            // the CasterSubwoofer it uses now. Either lookup returns an empty string if no such
            // unit appears among the group's acoustic units.
            string availableSubwooferId = isRearCasterAdded ? GetAvailableSubwoofer(units, acousticUnits) : GetAvailableCasterSubwoofer(units, acousticUnits);

            // With no match the list stays whole, and the caller then takes the first suitable
            // unit of the full list.
            if (!string.IsNullOrEmpty(availableSubwooferId))
            {
                if (isRearCasterAdded)
                {
                    // Adding keeps only the matched Subwoofer and the CasterSubwoofer whose id is
                    // that id plus "_RC"; a match "S" keeps "S" and "S_RC". Units of other types
                    // are not touched.
                    units.RemoveAll(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && x.ProductId != availableSubwooferId);
                    units.RemoveAll(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer) && x.ProductId != availableSubwooferId + "_RC");
                }
                else
                {
                    // Removing keeps only the matched CasterSubwoofer and the Subwoofer whose id
                    // is the match with its last three characters cut off, so "S_RC" keeps "S_RC"
                    // and "S". The range needs an id at least three characters long; a shorter one
                    // throws.
                    units.RemoveAll(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer) && x.ProductId != availableSubwooferId);
                    units.RemoveAll(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && x.ProductId != availableSubwooferId[..^"_RC".Length]); // Remove '_RC'
                }
            }
        }

        /// <summary>
        /// The GetAvailableSubwoofer
        /// </summary>
        /// <param name="units">The units<see cref="List{ArrayAcousticUnit}"/></param>
        /// <param name="acousticUnits">The acousticUnits<see cref="List{AcousticUnitsInputToME}"/></param>
        /// <returns>The <see cref="string"/></returns>
        private static string GetAvailableSubwoofer(List<ArrayAcousticUnit> units, List<AcousticUnitsInputToME> acousticUnits)
        {
            // Walks the Subwoofer units in list order and returns the first whose product id
            // appears among the given acoustic units. For example, units "S1" and "S2" with only
            // "S2" present return "S2". Returns string.Empty when none matches or there is no
            // Subwoofer unit.
            List<ArrayAcousticUnit>? subwooferUnits = units.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).ToList();
            string availableSubwoofer = string.Empty;
            foreach (ArrayAcousticUnit? sub in subwooferUnits)
            {
                AcousticUnitsInputToME? subwoofer = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(sub.ProductId));
                if (subwoofer != null)
                {
                    availableSubwoofer = sub.ProductId;
                    break;
                }
            }

            return availableSubwoofer;
        }

        /// <summary>
        /// The GetAvailableCasterSubwoofer
        /// </summary>
        /// <param name="units">The units<see cref="List{ArrayAcousticUnit}"/></param>
        /// <param name="acousticUnits">The acousticUnits<see cref="List{AcousticUnitsInputToME}"/></param>
        /// <returns>The <see cref="string"/></returns>
        private static string GetAvailableCasterSubwoofer(List<ArrayAcousticUnit> units, List<AcousticUnitsInputToME> acousticUnits)
        {
            // Same search as GetAvailableSubwoofer, over CasterSubwoofer units: the first in list
            // order that the group uses wins, and string.Empty means none.
            List<ArrayAcousticUnit>? subwooferRearCastorUnits = units.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer)).ToList();
            string availableSubwoofer = string.Empty;
            foreach (ArrayAcousticUnit? sub in subwooferRearCastorUnits)
            {
                AcousticUnitsInputToME? subwoofer = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(sub.ProductId));
                if (subwoofer != null)
                {
                    availableSubwoofer = sub.ProductId;
                    break;
                }
            }

            return availableSubwoofer;
        }

        /// <summary>
        /// Determine, if the provided subwoofer ID represents a rear caster subwoofer based on whether it ends with "_RC".
        /// </summary>
        /// <param name="availableSubwooferId">The availableSubwooferId<see cref="string"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private static bool IsRearCaster(string availableSubwooferId)
        {
            return availableSubwooferId.EndsWith("_RC");
        }

        /// <summary>
        /// The UpdateSystemGroupName
        /// </summary>
        /// <param name="systemGroupId">The systemGroupId<see cref="string"/></param>
        /// <param name="propertyValue">The propertyValue<see cref="string"/></param>
        private void UpdateSystemGroupName(string systemGroupId, string propertyValue)
        {
            // A direct write; UpdateProperty supplies the group id, resolved from an array id when
            // needed.
            _loudSpeakerGeneralDataAccess.UpdateSystemGroupName(systemGroupId, propertyValue);
        }

        /// <summary>
        /// The UpdateArrayName
        /// </summary>
        /// <param name="assetId">The assetId<see cref="string"/></param>
        /// <param name="propertyValue">The propertyValue<see cref="string"/></param>
        private void UpdateArrayName(string assetId, string propertyValue)
        {
            // A direct write keyed by the id the caller sent, with no resolution to a group.
            _loudSpeakerGeneralDataAccess.UpdateArrayName(assetId, propertyValue);
        }

        /// <summary>
        /// The HandleBoundaryPlanePositionChange
        /// </summary>
        /// <param name="assetId">The assetId<see cref="string"/></param>
        /// <param name="propertyValue">The propertyValue<see cref="string"/></param>
        /// <returns>The <see cref="List{string}"/></returns>
        private List<string> HandleBoundaryPlanePositionChange(string assetId, string propertyValue)
        {
            // Every array in assetId's group gets the same position, and the ids are returned so
            // the caller refreshes all of them.
            List<string> systemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(assetId);

            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                _loudSpeakerGeneralDataAccess.UpdateBoundaryPlanePosition(systemGroupArrayId, propertyValue);
                // The exact, case-sensitive value "None" also resets each array's offset to
                // LoudSpeakerConstants.DEFAULT_OFFSET; any other position keeps the stored offset.
                if (propertyValue.Equals("None"))
                {
                    _loudSpeakerGeneralDataAccess.UpdateBoundaryPlaneOffset(systemGroupArrayId, LoudSpeakerConstants.DEFAULT_OFFSET);
                }
            }

            return systemGroupArrayIds;
        }

        /// <summary>
        /// The HandleBoundaryPlaneOffsetChange
        /// </summary>
        /// <param name="assetId">The assetId<see cref="string"/></param>
        /// <param name="propertyValue">The propertyValue<see cref="string"/></param>
        /// <returns>The <see cref="List{string}"/></returns>
        private List<string> HandleBoundaryPlaneOffsetChange(string assetId, string propertyValue)
        {
            double offsetDistance = _appSettingsService.UnitConversionRequired() ? Convert.ToDouble(propertyValue).ConvertFeetToMeters() : Convert.ToDouble(propertyValue);
            List<string> systemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(assetId);

            // The same offset is written to every array of the group, and all of their ids are
            // returned.
            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                _loudSpeakerGeneralDataAccess.UpdateBoundaryPlaneOffset(systemGroupArrayId, offsetDistance);
            }

            return systemGroupArrayIds;
        }

        /// <summary>
        /// The HandleArrayCountChange
        /// </summary>
        /// <param name="systemGroupId">The systemGroupId<see cref="string"/></param>
        /// <param name="propertyValue">The propertyValue<see cref="string"/></param>
        /// <param name="impactedSystemGroupArrayIds">The impactedSystemGroupArrayIds<see cref="List{string}"/></param>
        /// <param name="isArrayAdded">The isArrayAdded<see cref="bool"/></param>
        private void HandleArrayCountChange(string systemGroupId, string propertyValue, List<string> impactedSystemGroupArrayIds, out bool isArrayAdded)
        {
            // The group must exist; with the null-forgiving read a missing group throws on the
            // next line. Its arrays are ordered by GeneratedLoudSpeakerId through PadNumbers, and
            // that order decides which arrays survive a removal and which one is cloned for an
            // addition.
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId)!;
            List<LoudSpeakerDTO> systemGroupArrays = systemGroup.LoudSpeakerDTO.OrderBy(x => x.GeneratedLoudSpeakerId.PadNumbers()).ToList();
            // Convert.ToInt32 throws on text that is not an integer. A count equal to the stored
            // one takes the removal path, where the loop finds nothing past that count when the
            // stored count matches the list.
            int newArrayCount = Convert.ToInt32(propertyValue);
            // Compared with the stored count before it is updated below: 3 stored and "5"
            // requested gives true; "3" or "2" gives false.
            isArrayAdded = newArrayCount > systemGroup.NoOfLoudSpeakers;
            // The configuration text is turned into its enum through its description before the
            // rule is asked about top position.
            bool useTopPosition = _loudSpeakerRule.UseTopPosition(systemGroup.Configuration.GetValueFromDescription<Configuration>());
            int orientationAngle = systemGroup.OrientationAngle;
            // A zero angle needs no reset, so both orientation calls are skipped.
            bool isOrientationAngleApplied = orientationAngle != 0;

            // The count change runs with the angle at zero, and the saved angle is applied again
            // at the end to whatever arrays then exist, new ones included.
            if (isOrientationAngleApplied)
            {
                // Set orientation angle to '0' when array number is changed
                _loudSpeakerOrientationPropertyService.HandleOrientationAngleChange(systemGroup.SystemGroupId, Convert.ToString(0));
            }

            // With symmetry on, data is copied to symmetrical arrays before re-placing. With
            // symmetry off, arrays are only added or removed and then placed or reported.
            if (systemGroup.SymmetryState)
            {
                HandleArrayCountChangeWhenInsideOut(newArrayCount, isArrayAdded, systemGroupArrays, systemGroup, impactedSystemGroupArrayIds, useTopPosition);
            }
            else
            {
                HandleArrayCountChangeWhenSymmetryOFF(impactedSystemGroupArrayIds, systemGroupArrays, systemGroup, newArrayCount, isArrayAdded, useTopPosition);
            }

            // Update Array count to systemGroup and "Method" property to manual if arrayCount == 1
            systemGroup.NoOfLoudSpeakers = newArrayCount;
            // Set after the handlers ran, like the count above, so the handlers saw the old
            // values; AddArrays relies on the old count to know how many arrays to create. A
            // single array forces Manual, and the next line turns symmetry off for a count of one.
            systemGroup.Method = newArrayCount == 1 ? SystemGroupConstants.Method.Manual.GetEnumDescription() : systemGroup.Method;
            systemGroup.SymmetryState = systemGroup.NoOfLoudSpeakers != 1 && systemGroup.SymmetryState;

            // Reapply the orientation angle after the array number is changed
            if (isOrientationAngleApplied)
            {
                // Applies the original angle again, now that the arrays have their new count and
                // positions.
                _loudSpeakerOrientationPropertyService.HandleOrientationAngleChange(systemGroup.SystemGroupId, Convert.ToString(orientationAngle));
            }
        }

        /// <summary>
        /// The DeleteArrays
        /// </summary>
        /// <param name="systemGroupArrayIds">The systemGroupArrayIds<see cref="List{string}"/></param>
        /// <returns>The <see cref="List{string}"/></returns>
        public List<string> DeleteArrays(List<string> systemGroupArrayIds)
        {
            // The requested ids are grouped by their system group, so each group is processed once
            // with all of the arrays to delete from it.
            Dictionary<string, List<string>> systemGroupArrays = _arraySystemsService.GetArraysInGroups(systemGroupArrayIds);
            List<string> impactedSystemGroupArrayIds = new List<string>();

            foreach (KeyValuePair<string, List<string>> systemGroupArray in systemGroupArrays)
            {
                SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupArray.Key)!;
                bool useTopPosition = _loudSpeakerRule.UseTopPosition(systemGroup.Configuration.GetValueFromDescription<Configuration>());
                // Passed to the handlers as their impacted list; they fill it with ids of arrays
                // whose data or position changed, and the arrays found through it decide the
                // group's mute and hide states.
                List<string> systemGroupArrayIdsNotDeleted = new List<string>();
                int orientationAngle = systemGroup.OrientationAngle;
                bool isOrientationAngleApplied = orientationAngle != 0;

                if (isOrientationAngleApplied)
                {
                    // Set orientation angle to '0' when array number is changed
                    _loudSpeakerOrientationPropertyService.HandleOrientationAngleChange(systemGroup.SystemGroupId, Convert.ToString(0));
                }

                if (systemGroup.SymmetryState)
                {
                    HandleArrayDeletionWhenInsideOut(systemGroupArray.Value, systemGroup, systemGroupArrayIdsNotDeleted, useTopPosition);
                }
                else
                {
                    HandleArrayDeletionWhenSymmetryOFF(systemGroupArray.Value, systemGroup, systemGroupArrayIdsNotDeleted, useTopPosition);
                }

                // Reapply the orientation angle after the array number is changed
                if (isOrientationAngleApplied)
                {
                    _loudSpeakerOrientationPropertyService.HandleOrientationAngleChange(systemGroup.SystemGroupId, Convert.ToString(orientationAngle));
                }

                // If this yields no arrays, First() in the mute and hide helpers throws
                // InvalidOperationException.
                IEnumerable<LoudSpeakerDTO> systemGroupArraysNotDeleted = _loudSpeakerPositionPropertyService.GetSystemGroupArrays(systemGroupArrayIdsNotDeleted);
                systemGroup.IsMute = GetMuteStateOfGroup(systemGroupArraysNotDeleted);
                systemGroup.IsHidden = GetHideStateOfGroupOnDeletingArrays(systemGroupArraysNotDeleted);

                // Update Array count to systemGroup and "Method" property to manual if arrayCount == 1
                systemGroup.NoOfLoudSpeakers -= systemGroupArray.Value.Count;
                // The count drops by the number deleted from this group: 4 arrays with 3 deleted
                // leaves 1, which forces Manual, and the next line turns symmetry off.
                systemGroup.Method = systemGroup.NoOfLoudSpeakers == 1 ? SystemGroupConstants.Method.Manual.GetEnumDescription() : systemGroup.Method;
                systemGroup.SymmetryState = systemGroup.NoOfLoudSpeakers != 1 && systemGroup.SymmetryState;
                // Ids can repeat within and across groups; this list is returned without removing
                // duplicates.
                impactedSystemGroupArrayIds.AddRange(systemGroupArrayIdsNotDeleted);
            }

            return impactedSystemGroupArrayIds;
        }

        /// <summary>
        /// The HandleArrayCountChangeWhenInsideOut
        /// </summary>
        /// <param name="newArrayCount">The newArrayCount<see cref="int"/></param>
        /// <param name="isArrayAdded">The isArrayAdded<see cref="bool"/></param>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="List{LoudSpeakerDTO}"/></param>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        /// <param name="impactedSystemGroupArrayIds">The impactedSystemGroupArrayIds<see cref="List{string}"/></param>
        /// <param name="useTopPosition">The useTopPosition<see cref="bool"/></param>
        private void HandleArrayCountChangeWhenInsideOut(int newArrayCount, bool isArrayAdded, List<LoudSpeakerDTO> systemGroupArrays, SystemGroupDTO systemGroup, List<string> impactedSystemGroupArrayIds, bool useTopPosition)
        {
            // Mechanical ids are captured before any change, so the cleanup at the end works on
            // the ids that existed before arrays were added or removed.
            List<string> mechanicalIds = _arraySystemsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroup.SystemGroupId);

            // Add or remove arrays using method 'Manual'
            HandleArrayCountChangeWithSymmetryOffManual(newArrayCount, isArrayAdded, systemGroupArrays, systemGroup, impactedSystemGroupArrayIds);

            // The copy runs after the add or remove, so the symmetrical arrays get data for the
            // new set; the ids it touches go into the impacted list.
            _loudSpeakerPositionPropertyService.CopyDataToSymmetricalArray(systemGroup, impactedSystemGroupArrayIds);

            List<string> symmetricalArraysPositionChanged;
            // The Auto method applies the original group centre position; any other method uses
            // the manual symmetric layout. Both return the ids of the arrays they changed.
            if (systemGroup.Method == SystemGroupConstants.Method.Auto.GetEnumDescription())
            {
                symmetricalArraysPositionChanged = _loudSpeakerPositionPropertyService.ApplyOriginalGroupCenterPosition(systemGroup, useTopPosition);
            }
            else
            {
                symmetricalArraysPositionChanged = _loudSpeakerPositionPropertyService.HandleSymmetryOnAndLayoutManual(systemGroup, useTopPosition);
            }

            // Cleanup runs last, after placement, using the ids captured at the start.
            _loudSpeakerPositionPropertyService.DeleteRedundantMechanicalData(mechanicalIds, systemGroup.SystemGroupId, false);
            impactedSystemGroupArrayIds.AddRange(symmetricalArraysPositionChanged);
        }

        /// <summary>
        /// The HandleArrayDeletionWhenInsideOut
        /// </summary>
        /// <param name="systemGroupArrayIds">The systemGroupArrayIds<see cref="List{string}"/></param>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        /// <param name="impactedSystemGroupArrayIds">The impactedSystemGroupArrayIds<see cref="List{string}"/></param>
        /// <param name="useTopPosition">The useTopPosition<see cref="bool"/></param>
        private void HandleArrayDeletionWhenInsideOut(List<string> systemGroupArrayIds, SystemGroupDTO systemGroup, List<string> impactedSystemGroupArrayIds, bool useTopPosition)
        {
            List<string> mechanicalIds = _arraySystemsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroup.SystemGroupId);
            // Deletion comes before the symmetric copy, so the copy and the placement see only the
            // remaining arrays.
            DeleteArraysData(systemGroup.SystemGroupId, systemGroupArrayIds);
            _loudSpeakerPositionPropertyService.CopyDataToSymmetricalArray(systemGroup, impactedSystemGroupArrayIds);

            List<string> symmetricalArraysPositionChanged = new List<string>();
            if (systemGroup.Method == SystemGroupConstants.Method.Auto.GetEnumDescription())
            {
                // The deletion path uses the OnDeletion variant of the centre-position step,
                // whereas the count-change path uses the plain one.
                symmetricalArraysPositionChanged = _loudSpeakerPositionPropertyService.ApplyOriginalGroupCenterPositionOnDeletion(systemGroup, useTopPosition);
            }
            else
            {
                symmetricalArraysPositionChanged = _loudSpeakerPositionPropertyService.HandleSymmetryOnAndLayoutManual(systemGroup, useTopPosition);
            }

            _loudSpeakerPositionPropertyService.DeleteRedundantMechanicalData(mechanicalIds, systemGroup.SystemGroupId, false);
            impactedSystemGroupArrayIds.AddRange(symmetricalArraysPositionChanged);
        }

        /// <summary>
        /// The HandleArrayCountChangeWhenSymmetryOFF
        /// </summary>
        /// <param name="impactedSystemGroupArrayIds">The impactedSystemGroupArrayIds<see cref="List{string}"/></param>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="List{LoudSpeakerDTO}"/></param>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        /// <param name="newArrayCount">The newArrayCount<see cref="int"/></param>
        /// <param name="isArrayAdded">The isArrayAdded<see cref="bool"/></param>
        /// <param name="useTopPosition">The useTopPosition<see cref="bool"/></param>
        private void HandleArrayCountChangeWhenSymmetryOFF(List<string> impactedSystemGroupArrayIds, List<LoudSpeakerDTO> systemGroupArrays, SystemGroupDTO systemGroup, int newArrayCount, bool isArrayAdded, bool useTopPosition)
        {
            // Add or remove arrays using method 'Manual'
            HandleArrayCountChangeWithSymmetryOffManual(newArrayCount, isArrayAdded, systemGroupArrays, systemGroup, impactedSystemGroupArrayIds);

            // In Auto the group is re-placed and the changed ids are reported. Otherwise nothing
            // is moved, and every array id still in the group is reported as impacted.
            if (systemGroup.Method == SystemGroupConstants.Method.Auto.GetEnumDescription())
            {
                List<string>? symmetricalArraysPositionChanged = _loudSpeakerPositionPropertyService.ApplyOriginalGroupCenterPosition(systemGroup, useTopPosition);
                impactedSystemGroupArrayIds.AddRange(symmetricalArraysPositionChanged);
            }
            else
            {
                IEnumerable<string>? symmetricalArrayIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.SystemGroupId);
                impactedSystemGroupArrayIds.AddRange(symmetricalArrayIds.ToList());
            }
        }

        /// <summary>
        /// The HandleArrayDeletionWhenSymmetryOFF
        /// </summary>
        /// <param name="systemGroupArrayIds">The systemGroupArrayIds<see cref="List{string}"/></param>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        /// <param name="impactedSystemGroupArrayIds">The impactedSystemGroupArrayIds<see cref="List{string}"/></param>
        /// <param name="useTopPosition">The useTopPosition<see cref="bool"/></param>
        private void HandleArrayDeletionWhenSymmetryOFF(List<string> systemGroupArrayIds, SystemGroupDTO systemGroup, List<string> impactedSystemGroupArrayIds, bool useTopPosition)
        {
            // Arrays are deleted first; then the same Auto-or-other split as for a count change
            // decides what is reported.
            DeleteArraysData(systemGroup.SystemGroupId, systemGroupArrayIds);
            if (systemGroup.Method == SystemGroupConstants.Method.Auto.GetEnumDescription())
            {
                List<string> symmetricalArraysPositionChanged = _loudSpeakerPositionPropertyService.ApplyOriginalGroupCenterPositionOnDeletion(systemGroup, useTopPosition);
                impactedSystemGroupArrayIds.AddRange(symmetricalArraysPositionChanged);
            }
            else
            {
                IEnumerable<string>? symmetricalArrayIds = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.SystemGroupId);
                impactedSystemGroupArrayIds.AddRange(symmetricalArrayIds.ToList());
            }
        }

        /// <summary>
        /// This function adds or removes the arrays when number of arrays is changed
        /// </summary>
        /// <param name="newArrayCount">The newArrayCount<see cref="int"/></param>
        /// <param name="isArrayAdded">The isArrayAdded<see cref="bool"/></param>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="List{LoudSpeakerDTO}"/></param>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        /// <param name="impactedSystemGroupArrayIds">The impactedSystemGroupArrayIds<see cref="List{string}"/></param>
        private void HandleArrayCountChangeWithSymmetryOffManual(int newArrayCount, bool isArrayAdded, List<LoudSpeakerDTO> systemGroupArrays, SystemGroupDTO systemGroup, List<string> impactedSystemGroupArrayIds)
        {
            // Chooses between adding and removing; both symmetry handlers call this before their
            // own placement steps.
            if (isArrayAdded)
            {
                AddArrays(newArrayCount, systemGroupArrays, systemGroup, impactedSystemGroupArrayIds);
            }
            else
            {
                RemoveArrays(newArrayCount, systemGroupArrays, systemGroup);
            }
        }

        /// <summary>
        /// The AddArrays
        /// </summary>
        /// <param name="newArrayCount">The newArrayCount<see cref="int"/></param>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="List{LoudSpeakerDTO}"/></param>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        /// <param name="impactedSystemGroupArrayIds">The impactedSystemGroupArrayIds<see cref="List{string}"/></param>
        private void AddArrays(int newArrayCount, List<LoudSpeakerDTO> systemGroupArrays, SystemGroupDTO systemGroup, List<string> impactedSystemGroupArrayIds)
        {
            // New arrays always start unmuted, so the group is Off only if every existing array is
            // Off; otherwise it is Mixed. Existing [On, On] plus a new Off array gives Mixed, not
            // On.
            systemGroup.IsMute = IsAllArraysInGroupUnMuted(systemGroupArrays) ? ButtonState.Off : ButtonState.Mixed;
            // When the group itself is not solo, the first array found with solo set has it
            // cleared; only that first array is changed.
            if (!systemGroup.IsSolo)
            {
                // Reset the solo state of the array when the group is not solo
                LoudSpeakerDTO? groupWithSoloState = systemGroupArrays.FirstOrDefault(x => x.LoudSpeakerProperties.IsSolo);
                if (groupWithSoloState != null)
                {
                    groupWithSoloState.LoudSpeakerProperties.IsSolo = false;
                }
            }

            // The last array in sorted order is the template for every new array. The group needs
            // at least one array, because reading UniqueMechanicalId from a null template throws.
            LoudSpeakerDTO? lastAddedArrayForCloning = systemGroupArrays.LastOrDefault();
            string? uniqueMechanicalId = lastAddedArrayForCloning.UniqueMechanicalId;
            // Distributed-subwoofer systems name new arrays with the prefix "Position" and copy
            // the template's amplification and ME data; other systems use the system's display
            // name as the prefix.
            bool isMeldavel = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroup.Configuration);
            string speakerNamePrefix = isMeldavel ? "Position" : _predictionAcousticsAPIs.GetDisplayNameBySystemId(systemGroup.LoudSpeakerSystemId);
            // The index is read once and incremented before each use: with a last index of 12, two
            // new arrays get "a_13" and "a_14".
            int lastSystemGroupArrayIndex = _loudspeakersDataAccess.GetLastSystemGroupArrayIndex();

            // For MELDAVEL, copy the amplification and mechanical data of the last array
            List<PresetsAndCircuitGroup>? presetAndCGMtoAdd = null;
            List<AcousticUnitCircuitGroupModel>? circuitGroupInfoToAdd = null;
            MeInputModel? meInputsToAdd = null;
            MeOutputModel? meOutputsToAdd = null;
            // These records are read once from the template's mechanical id and attached to each
            // new array in the loop.
            if (isMeldavel)
            {
                presetAndCGMtoAdd = _loudSpeakerGeneralDataAccess.GetPresetAndCg(uniqueMechanicalId);
                meInputsToAdd = _loudSpeakerGeneralDataAccess.GetMeInputs(uniqueMechanicalId);
                meOutputsToAdd = _loudSpeakerGeneralDataAccess.GetMeOputputs(uniqueMechanicalId);
                circuitGroupInfoToAdd = _loudSpeakerGeneralDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);
            }

            // Compares the group's axis text with the XAxis description; the result decides
            // whether new arrays are offset along X or along Y.
            bool isXAxisAlignment = systemGroup.AxisAlignment.Equals(Utilities.EnumHelper.GetEnumDescription(SystemGroupConstants.SymmetryAxis.XAxis));
            bool isDspSupported = _loudSpeakerRule.IsDspSupported(systemGroup.Configuration.GetValueFromDescription<Configuration>());
            AmplificationType amplifier = lastAddedArrayForCloning.Amplifier.GetValueFromDescription<AmplificationType>();
            // Only the exact text "Edge to Edge" selects spread spacing, which adds the template
            // array's width at each step.
            bool isSpreadMethod = systemGroup.SpacingMethod.Equals("Edge to Edge");

            // newArrayCount - previously existed arrays count
            for (int arrayCount = 1; arrayCount <= newArrayCount - systemGroup.NoOfLoudSpeakers; arrayCount++)
            {
                // The offset grows with the step k. With spacing 2 and width 0.5, k = 2 gives 2*2
                // + 2*0.5 = 5 in spread mode and 2*2 = 4 otherwise. The loop runs once per added
                // array, so 3 stored and 5 requested gives k = 1 and 2. It reads the stored count,
                // which is updated only after this method returns.
                double newSpacing = 0d;
                if (isSpreadMethod)
                {
                    newSpacing = systemGroup.LoudSpeakerSpacing * arrayCount + (arrayCount * ArrayInfoCalc.GetWidthOfArray(lastAddedArrayForCloning.GeneratedLoudSpeakerId));
                }
                else
                {
                    newSpacing = systemGroup.LoudSpeakerSpacing * arrayCount;
                }

                string newSystemGroupArrayId = "a_" + (++lastSystemGroupArrayIndex);
                // The template's mechanical error entries are copied to the new id before the
                // array is built.
                GlobalErrorTray.CopyAndUpdateMechanicalErrorTray(lastAddedArrayForCloning.GeneratedLoudSpeakerId, newSystemGroupArrayId);
                // The offset is applied from the template's own position, so each new array sits k
                // steps from the template, not from the array added before it.
                LoudSpeakerDTO newArrayData = GetNewArrayData(systemGroup, isXAxisAlignment, lastAddedArrayForCloning, speakerNamePrefix, arrayCount, newSpacing, newSystemGroupArrayId, isMeldavel);
                // The new array is appended to the group object, so the placement steps that
                // follow in the caller include it.
                systemGroup.LoudSpeakerDTO.Add(newArrayData);
                _arraySystemsService.UpdateMasterBypassInLocal(newArrayData.GeneratedLoudSpeakerId, newArrayData.IsMasterBypassEnabled);

                // Cabinet mute and solo states are stored only when the clone has at least one.
                if (newArrayData.CabinetsMuteSoloStates != null && newArrayData.CabinetsMuteSoloStates.Count > 0)
                {
                    _loudspeakersDataAccess.AddCabinetsMuteSoloState(newArrayData.GeneratedLoudSpeakerId, newArrayData.CabinetsMuteSoloStates);
                }

                // Distributed-subwoofer arrays also receive the template's view points and copies
                // of its amplification, ME input, ME output and circuit group records under the
                // new mechanical id.
                if (isMeldavel)
                {
                    ViewPoints.CloneViewPointsFromArrayId(lastAddedArrayForCloning.GeneratedLoudSpeakerId, newSystemGroupArrayId);
                    _loudSpeakerGeneralDataAccess.AddAmplificationSection(presetAndCGMtoAdd, newArrayData.UniqueMechanicalId);
                    AddMeInputs(meInputsToAdd, newSystemGroupArrayId, newArrayData.UniqueMechanicalId);
                    AddMeOutputs(meOutputsToAdd, newArrayData.UniqueMechanicalId);
                    _loudSpeakerGeneralDataAccess.AddCircuitGroupInfo(circuitGroupInfoToAdd, newArrayData.UniqueMechanicalId);
                }

                // Filter data is added only when the configuration supports DSP, using the
                // template's amplifier type.
                AddGALNELIXFiltersDataForNewArray(isDspSupported, amplifier, newSystemGroupArrayId);
                // A default SPL vs distance setting and a default average probe are fetched on
                // each pass and stamped with the new array's id before they are saved.
                SPLvsDistanceSettingsDTO lastAddedArraySPLvsDistanceSettings = _sPLvsDistanceService.GetDefaultFrequenciesData();
                AddSplvsDistanceSettings(lastAddedArraySPLvsDistanceSettings, newSystemGroupArrayId);

                MarkersDTO lastAddedArrayProbes = _probesService.GetDefaultAverageProbe();
                AddAverageProbe(lastAddedArrayProbes, newSystemGroupArrayId);
                // Every created id is reported so the caller refreshes it.
                impactedSystemGroupArrayIds.Add(newSystemGroupArrayId);
            }
        }

        /// <summary>
        /// The add the default value to the added array
        /// </summary>
        /// <param name="lastAddedArrayProbes">The lastAddedArrayProbes<see cref="MarkersDTO"/></param>
        /// <param name="newSystemGroupArrayId">The newSystemGroupArrayId<see cref="string"/></param>
        private void AddAverageProbe(MarkersDTO lastAddedArrayProbes, string newSystemGroupArrayId)
        {
            // The given probe object's array id is overwritten before it goes to the probes
            // service, so the object passed in is changed.
            lastAddedArrayProbes.SystemGroupArrayID = newSystemGroupArrayId;
            _probesService.AddAverageProbe(lastAddedArrayProbes);
        }

        /// <summary>
        /// The add the default SPLvsD settings to the added array
        /// </summary>
        /// <param name="lastAddedArraySPLvsDistanceSettings">The lastAddedArraySPLvsDistanceSettings<see cref="SPLvsDistanceSettingsDTO"/></param>
        /// <param name="newSystemGroupArrayId">The newSystemGroupArrayId<see cref="string"/></param>
        private void AddSplvsDistanceSettings(SPLvsDistanceSettingsDTO lastAddedArraySPLvsDistanceSettings, string newSystemGroupArrayId)
        {
            // The given settings object's array id is overwritten before it is saved, in the same
            // way as the probe.
            lastAddedArraySPLvsDistanceSettings.SystemGroupArrayId = newSystemGroupArrayId;
            _sPLvsDistanceService.SetSplvsDistanceSettings(lastAddedArraySPLvsDistanceSettings);
        }

        /// <summary>
        /// The AddMeOutputs
        /// </summary>
        /// <param name="meOutputModel">The meOutputModel<see cref="MeOutputModel?"/></param>
        /// <param name="newArrayUniqueMechId">The newArrayUniqueMechId<see cref="string"/></param>
        private void AddMeOutputs(MeOutputModel? meOutputModel, string newArrayUniqueMechId)
        {
            // A null model, which occurs when the template had no ME outputs, adds nothing.
            if (meOutputModel != null)
            {
                _loudSpeakerGeneralDataAccess.AddArrayStatistics(meOutputModel.ArrayStatistics, newArrayUniqueMechId);
                _loudSpeakerGeneralDataAccess.AddUnitsRelative(meOutputModel.UnitsRelative, newArrayUniqueMechId);
                _loudSpeakerGeneralDataAccess.AddUnitsRelativeMechanical(meOutputModel.UnitsRelativeMechanical, newArrayUniqueMechId);
                _loudSpeakerGeneralDataAccess.AddFrameUnitsOutput(meOutputModel.FrameUnitsOutput, newArrayUniqueMechId);
                // Rigging data is copied from the template's mechanical id, read from its array
                // statistics, to the new mechanical id.
                _loudSpeakerPositionPropertyService.CopyAndUpdateRiggingData(meOutputModel.ArrayStatistics.UniqueMechanicalId, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// The AddMeInputs
        /// </summary>
        /// <param name="meInputModel">The meInputModel<see cref="MeInputModel?"/></param>
        /// <param name="newSystemGroupArrayId">The newSystemGroupArrayId<see cref="string"/></param>
        /// <param name="newArrayUniqueMechId">The newArrayUniqueMechId<see cref="string"/></param>
        private void AddMeInputs(MeInputModel? meInputModel, string newSystemGroupArrayId, string newArrayUniqueMechId)
        {
            // A null model adds nothing. The frame and mechanical input records go under the new
            // mechanical id, and the array inputs also take the new array id.
            if (meInputModel != null)
            {
                _loudSpeakerGeneralDataAccess.AddAcousticUnitsInputToME(meInputModel.AcousticUnitsInputs, newArrayUniqueMechId);
                _loudSpeakerGeneralDataAccess.AddMechanicalUnitsInputToME(meInputModel.MechanicalUnitsInputs, newArrayUniqueMechId);
                _loudSpeakerGeneralDataAccess.AddMechanicalUnitConfig(meInputModel.MechanicalUnitConfigs, newArrayUniqueMechId);
                _loudSpeakerGeneralDataAccess.AddArrayFrameOptions(meInputModel.FrameOptions, newArrayUniqueMechId);
                _loudSpeakerGeneralDataAccess.AddArrayInputsMechanical(meInputModel.ArrayInputsMechanical, newSystemGroupArrayId, newArrayUniqueMechId);
            }
        }

        /// <summary>
        /// The AddGALNELIXFiltersDataForNewArray
        /// </summary>
        /// <param name="isDspSupported">The isDspSupported<see cref="bool"/></param>
        /// <param name="amplifier">The amplifier<see cref="AmplificationType"/></param>
        /// <param name="newSystemGroupArrayId">The newSystemGroupArrayId<see cref="string"/></param>
        private void AddGALNELIXFiltersDataForNewArray(bool isDspSupported, AmplificationType amplifier, string newSystemGroupArrayId)
        {
            // Without DSP support no filter data is created for the new array.
            if (isDspSupported)
            {
                _arraySystemsService.AddGALNELIXFiltersDataForNewArray(new List<string> { newSystemGroupArrayId }, amplifier);
            }
        }

        /// <summary>
        /// The GetNewArrayData
        /// </summary>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        /// <param name="isXAxisAlignment">The isXAxisAlignment<see cref="bool"/></param>
        /// <param name="lastAddedArrayForCloning">The lastAddedArrayForCloning<see cref="LoudSpeakerDTO"/></param>
        /// <param name="speakerNameSuffix">The speakerNameSuffix<see cref="string"/></param>
        /// <param name="index">The index<see cref="int"/></param>
        /// <param name="newSpacing">The newSpacing<see cref="double"/></param>
        /// <param name="newSystemGroupArrayId">The newSystemGroupArrayId<see cref="string"/></param>
        /// <param name="isMeldavel">The isMeldavel<see cref="bool"/></param>
        /// <returns>The <see cref="LoudSpeakerDTO"/></returns>
        private LoudSpeakerDTO GetNewArrayData(SystemGroupDTO systemGroup, bool isXAxisAlignment, LoudSpeakerDTO lastAddedArrayForCloning, string speakerNameSuffix, int index, double newSpacing, string newSystemGroupArrayId, bool isMeldavel)
        {
            // The clone keeps every template value not set below, and gets a new id, position,
            // name, mechanical id, Guid and reset mute, hide and cabinet states.
            LoudSpeakerDTO newArrayData = (LoudSpeakerDTO)lastAddedArrayForCloning.Clone();
            newArrayData.GeneratedLoudSpeakerId = newSystemGroupArrayId;
            // Position counts on from the template: template position 3 and index 2 give 5. The
            // name is the prefix, a space and that number, such as "Position 5".
            newArrayData.Position = lastAddedArrayForCloning.Position + index;
            newArrayData.SystemGroupLoudSpeakerName = speakerNameSuffix + " " + newArrayData.Position.ToString();
            // The mechanical id is built from the group id, the clone's roll angle, the new array
            // id and the distributed-subwoofer flag.
            newArrayData.UniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(systemGroup.SystemGroupId, newArrayData.LoudSpeakerAiming.LoudSpeakerRollAngle, newSystemGroupArrayId, isMeldavel);
            // X alignment moves both top and bottom points toward negative X; otherwise both move
            // toward positive Y, each by the full offset for this index.
            if (isXAxisAlignment)
            {
                newArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX -= newSpacing;
                newArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX -= newSpacing;
            }
            else
            {
                newArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY += newSpacing;
                newArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY += newSpacing;
            }

            // Only a group hide state of On hides the new array; Off or Mixed leaves it visible.
            newArrayData.LoudSpeakerProperties.IsHidden = systemGroup.IsHidden == ButtonState.On;
            newArrayData.LoudSpeakerProperties.IsMute = ButtonState.Off;
            if (newArrayData.CabinetsMuteSoloStates != null)
            {
                // Each cabinet starts unmuted and not solo, and is re-pointed to the new array id.
                foreach (AcousticUnitMuteSoloStateModel cabinet in newArrayData.CabinetsMuteSoloStates)
                {
                    cabinet.IsMute = false;
                    cabinet.IsSolo = false;
                    cabinet.LoudSpeakerId = newSystemGroupArrayId;
                }
            }

            // Non-MELDAVEL arrays start with zero gain and delay and an unlocked delay. MELDAVEL arrays keep
            // the source values.
            if (!isMeldavel)
            {
                newArrayData.InputGain = 0;
                newArrayData.Delay = 0d;
                newArrayData.LockDelay = false;
            }

            // A new Guid, so the clone does not share the template's Guid.
            newArrayData.Guid = Guid.NewGuid().ToString();

            return newArrayData;
        }

        /// <summary>
        /// The RemoveArrays
        /// </summary>
        /// <param name="newArrayCount">The newArrayCount<see cref="int"/></param>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="List{LoudSpeakerDTO}"/></param>
        /// <param name="systemGroup">The systemGroup<see cref="SystemGroupDTO"/></param>
        private void RemoveArrays(int newArrayCount, List<LoudSpeakerDTO> systemGroupArrays, SystemGroupDTO systemGroup)
        {
            // A HashSet, so a mechanical id shared by several removed arrays is listed only once.
            HashSet<string> mechanicalIdsToDelete = new HashSet<string>();
            List<string> deletedArrayIds = new List<string>();
            // The first newArrayCount arrays in the caller's sorted order are kept. A mechanical
            // id is deleted only when no kept array uses it: if a kept and a removed array both
            // use M1, M1 stays, while a removed array alone on M2 sends M2 for deletion.
            List<string>? mechanicalIdsToRetain = systemGroupArrays.Where(x => systemGroupArrays.IndexOf(x) < newArrayCount).Select(x => x.UniqueMechanicalId).Distinct().ToList();
            for (int index = newArrayCount; index < systemGroupArrays.Count; index++)
            {
                LoudSpeakerDTO systemGroupArray = systemGroupArrays[index];
                if (!mechanicalIdsToRetain!.Contains(systemGroupArray.UniqueMechanicalId))
                {
                    mechanicalIdsToDelete.Add(systemGroupArray.UniqueMechanicalId);
                }

                // Arrays are deleted one at a time; the local collection and view points are then
                // cleared for all removed ids together.
                _arraySystemsService.DeleteArrayData(systemGroupArray);
                deletedArrayIds.Add(systemGroupArray.GeneratedLoudSpeakerId);
            }

            _arraySystemsService.DeleteArrayIdsInLocalArrayDTOCollection(deletedArrayIds);
            _arraySystemsService.DeleteViewPoints(deletedArrayIds);

            // Delete mechanical data
            if (mechanicalIdsToDelete.Count > 0)
            {
                // Mechanical data and frame details are cleared only for ids that no kept array
                // references.
                _arraySystemsService.DeleteMechanicalData(mechanicalIdsToDelete.ToList());

                // delete frame details and reference frame details
                _arraySystemsService.ClearFrameDetailsME(mechanicalIdsToDelete.ToList());
            }

            // The remaining arrays decide the group's mute and hide states. With a new count of
            // zero nothing remains, and First() in the helpers throws.
            IEnumerable<LoudSpeakerDTO> systemGroupArraysNotDeleted = systemGroupArrays.Where(x => !deletedArrayIds.Contains(x.GeneratedLoudSpeakerId));
            systemGroup.IsMute = GetMuteStateOfGroup(systemGroupArraysNotDeleted);
            systemGroup.IsHidden = GetHideStateOfGroupOnDeletingArrays(systemGroupArraysNotDeleted);
        }

        /// <summary>
        /// Get the mute state of the sytem group as per the mute state of the arrays inside it
        /// </summary>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="IEnumerable{LoudSpeakerDTO}"/></param>
        /// <returns>The <see cref="ButtonState"/></returns>
        private ButtonState GetMuteStateOfGroup(IEnumerable<LoudSpeakerDTO> systemGroupArrays)
        {
            // Mixed if any array differs from the first; otherwise On if all are On; otherwise
            // Off. [On, On] gives On, [On, Off] gives Mixed, and [Mixed, Mixed] gives Off because
            // the arrays agree but are not On.
            ButtonState groupMuteState = ButtonState.Off;
            if (IsArraysInGroupHaveMixedMuteState(systemGroupArrays))
            {
                groupMuteState = ButtonState.Mixed;
            }
            else if (IsAllArraysInGroupMuted(systemGroupArrays))
            {
                groupMuteState = ButtonState.On;
            }

            return groupMuteState;
        }

        /// <summary>
        /// The IsArraysInGroupHaveMixedMuteState
        /// </summary>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="IEnumerable{LoudSpeakerDTO}"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool IsArraysInGroupHaveMixedMuteState(IEnumerable<LoudSpeakerDTO> systemGroupArrays)
        {
            // Throws InvalidOperationException on an empty sequence. The sequence is enumerated
            // twice, so a lazy query is evaluated twice.
            ButtonState firstArrayMuteState = systemGroupArrays.First().LoudSpeakerProperties.IsMute;
            return systemGroupArrays.Any(systemGroupArray => systemGroupArray.LoudSpeakerProperties.IsMute != firstArrayMuteState);
        }

        /// <summary>
        /// The IsAllArraysInGroupMuted
        /// </summary>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="IEnumerable{LoudSpeakerDTO}"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool IsAllArraysInGroupMuted(IEnumerable<LoudSpeakerDTO> systemGroupArrays)
        {
            // All returns true for an empty sequence, but GetMuteStateOfGroup calls the mixed
            // check first, which throws on empty.
            return systemGroupArrays.All(systemGroupArray => systemGroupArray.LoudSpeakerProperties.IsMute == ButtonState.On);
        }

        /// <summary>
        /// The IsAllArraysInGroupUnMuted
        /// </summary>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="IEnumerable{LoudSpeakerDTO}"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool IsAllArraysInGroupUnMuted(IEnumerable<LoudSpeakerDTO> systemGroupArrays)
        {
            // True for an empty sequence, which in AddArrays sets Off before the missing template
            // fails.
            return systemGroupArrays.All(systemGroupArray => systemGroupArray.LoudSpeakerProperties.IsMute == ButtonState.Off);
        }

        /// <summary>
        /// The GetHideStateOfGroupOnDeletingArrays
        /// </summary>
        /// <param name="systemGroupArraysNotDeleted">The systemGroupArraysNotDeleted<see cref="IEnumerable{LoudSpeakerDTO}"/></param>
        /// <returns>The <see cref="ButtonState"/></returns>
        private ButtonState GetHideStateOfGroupOnDeletingArrays(IEnumerable<LoudSpeakerDTO> systemGroupArraysNotDeleted)
        {
            // Uses the same order as the mute state, on booleans: [true, true] gives On, [true,
            // false] gives Mixed, and [false, false] gives Off.
            ButtonState groupHideState = ButtonState.Off;
            if (IsArraysInGroupHaveMixedHideState(systemGroupArraysNotDeleted))
            {
                groupHideState = ButtonState.Mixed;
            }
            else if (IsAllArraysInGroupHidden(systemGroupArraysNotDeleted))
            {
                groupHideState = ButtonState.On;
            }

            return groupHideState;
        }

        /// <summary>
        /// The IsArraysInGroupHaveMixedHideState
        /// </summary>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="IEnumerable{LoudSpeakerDTO}"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool IsArraysInGroupHaveMixedHideState(IEnumerable<LoudSpeakerDTO> systemGroupArrays)
        {
            // Throws InvalidOperationException on an empty sequence, so at least one array must
            // remain.
            bool firstArrayHideState = systemGroupArrays.First().LoudSpeakerProperties.IsHidden;
            return systemGroupArrays.Any(systemGroupArray => systemGroupArray.LoudSpeakerProperties.IsHidden != firstArrayHideState);
        }

        /// <summary>
        /// The IsAllArraysInGroupHidden
        /// </summary>
        /// <param name="systemGroupArrays">The systemGroupArrays<see cref="IEnumerable{LoudSpeakerDTO}"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool IsAllArraysInGroupHidden(IEnumerable<LoudSpeakerDTO> systemGroupArrays)
        {
            // All returns true for an empty sequence.
            return systemGroupArrays.All(systemGroupArray => systemGroupArray.LoudSpeakerProperties.IsHidden);
        }

        /// <summary>
        /// The DeleteArraysData
        /// </summary>
        /// <param name="systemGroupId">The systemGroupId<see cref="string"/></param>
        /// <param name="systemGroupArrayIds">The systemGroupArrayIds<see cref="List{string}"/></param>
        private void DeleteArraysData(string systemGroupId, List<string> systemGroupArrayIds)
        {
            HashSet<string> mechanicalIdsToDelete = new HashSet<string>();
            List<LoudSpeakerDTO> systemGroupArrays = _loudspeakersDataAccess.GetArraysInGroup(systemGroupId);
            // Mechanical ids used by any array that stays in the group are retained; ids used only
            // by deleted arrays are removed in one batch at the end.
            List<string> mechanicalIdsToRetain = systemGroupArrays.Where(x => !systemGroupArrayIds.Contains(x.GeneratedLoudSpeakerId)).Select(x => x.UniqueMechanicalId).Distinct().ToList();
            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                // Each id must appear in the group exactly once: SingleOrDefault throws on
                // duplicates, and a missing id gives null, which fails on the next line.
                LoudSpeakerDTO systemGroupArray = systemGroupArrays.SingleOrDefault(x => x.GeneratedLoudSpeakerId.Equals(systemGroupArrayId))!;
                if (!mechanicalIdsToRetain.Contains(systemGroupArray.UniqueMechanicalId))
                {
                    mechanicalIdsToDelete.Add(systemGroupArray.UniqueMechanicalId);
                }

                _arraySystemsService.DeleteArrayData(systemGroupArray);
            }

            // UpdateMechanicalArrayId is called for every retained mechanical id, whether or not
            // any of its arrays were deleted.
            foreach (string uniqueMechanicalId in mechanicalIdsToRetain)
            {
                _loudSpeakerPositionPropertyService.UpdateMechanicalArrayId(uniqueMechanicalId);
            }

            // Local collection and view point entries are removed for the whole batch after the
            // per-array deletes.
            _arraySystemsService.DeleteArrayIdsInLocalArrayDTOCollection(systemGroupArrayIds);
            _arraySystemsService.DeleteViewPoints(systemGroupArrayIds);

            // Delete mechanical data
            if (mechanicalIdsToDelete.Count > 0)
            {
                // Mechanical data and frame details are cleared only for ids that no remaining
                // array references.
                _arraySystemsService.DeleteMechanicalData(mechanicalIdsToDelete.ToList());

                // delete frame details and reference frame details
                _arraySystemsService.ClearFrameDetailsME(mechanicalIdsToDelete.ToList());
            }
        }

        /// <summary>
        /// The IsResetSoloRequiredOnAddArray
        /// </summary>
        /// <param name="systemGroupId">The systemGroupId<see cref="string"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public bool IsResetSoloRequiredOnAddArray(string systemGroupId)
        {
            // A solo group id is looked up first; only when there is none does the group of a solo
            // array stand in for it.
            string? soloSGId = _loudspeakersDataAccess.GetSoloSystemGroupId();
            if (string.IsNullOrEmpty(soloSGId))
            {
                string? soloSGAId = _loudspeakersDataAccess.GetSoloSystemGroupArrayId();
                if (!string.IsNullOrEmpty(soloSGAId))
                {
                    soloSGId = _loudspeakersDataAccess.GetSystemGroupIdByLoudSpeakerId(soloSGAId);
                }
            }

            // True only when some solo exists and it belongs to another group. A solo array in
            // "sg_2" with target "sg_5" gives true; a solo in the same group, or no solo at all,
            // gives false.
            bool isResetSoloRequired = !string.IsNullOrEmpty(soloSGId) && soloSGId != systemGroupId;
            return isResetSoloRequired;
        }
    }
}
