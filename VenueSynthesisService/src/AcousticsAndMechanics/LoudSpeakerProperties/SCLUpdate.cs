/*
 * Applies a loudspeaker choice made for one cabinet of an array and carries it to neighbouring
 * cabinets, mechanical units, make type, presets and circuit groups. There are separate entry
 * points for suspended arrays, suspended subwoofers and ground stacks. Each entry point turns the
 * chosen name into a product id, its allowed angles and the array's catalogue of acoustic units
 * through GetDataForSpeakerTypeChange. It then writes cabinet type, orientation and angle through
 * the mechanical configuration service before running the follow-up handlers. No state is kept
 * between calls beyond the injected services, so every handler re-reads what it needs, and each
 * entry point returns the ids of the system group arrays in the same group.
 */
using Microsoft.Extensions.DependencyInjection;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems;
using PredictionSystems.Models;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    /// <summary>
    /// Implements ISCLUpdate. The three HandleSpeakerTypeChanges methods and IsTopBox are public;
    /// every other member is a step called from them.
    /// </summary>
    public class SCLUpdate : ISCLUpdate
    {
        /// <summary>
        /// _arraySystemsService gives system-group lookups: array id, configuration, allowed
        /// angles, linked ids and the presets update. _mechanicalConfigurationService reads and
        /// writes the placed cabinets and mechanical units. _mechanicsService resolves unique unit
        /// types, frame options, ground stack data and baseplate option changes.
        /// </summary>
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        private readonly IMechanicsService _mechanicsService;
        /// <summary>
        /// Catalogue-side queries: product id by speaker name and the reverse, catalogue units of
        /// an array, preset defaults, hardware lists, downfill and ground stack definitions.
        /// </summary>
        private readonly PredictionSystems.Interfaces.IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        /// <summary>
        /// Source of the stored preset and circuit group entries keyed by unique mechanical id, of
        /// an array id lookup, and of the system group record read in
        /// UpdateCircuitGroupingToDefault.
        /// </summary>
        private readonly ILoudspeakersDataAccess _acousticsDataAccess;
        
        public SCLUpdate(
            IArraySystemsService arraySystemsService,
            IMechanicalConfigurationService mechanicalConfigurationService,
            IMechanicsService mechanicsService,
            PredictionSystems.Interfaces.IPredictionAccousticsAPIs predictionAccousticsAPIs,
            ILoudspeakersDataAccess acousticsDataAccess)
        {
            _arraySystemsService = arraySystemsService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _mechanicsService = mechanicsService;
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
            _acousticsDataAccess = acousticsDataAccess;
        }

        /// <summary>
        /// Handles a new loudspeaker chosen for cabinet acousticUnitId in a suspended array. value
        /// is the chosen display name and may carry a " - REAR" suffix for a rear-facing cabinet;
        /// uniqueMechanicalId selects the stored mechanical configuration. The changed cabinet is
        /// written first, then the cabinets after it, then mechanical units, make type, presets and
        /// the RC500 flag, each step reading the state left by the step before.
        /// </summary>
        public List<string> HandleSpeakerTypeChangesForSuspended(string acousticUnitId, string value, string systemGroupArrayId, string uniqueMechanicalId, string configuration)
        {
            // The rear marker is tested on the raw name and then cut off, because the catalogue
            // lookup in GetDataForSpeakerTypeChange works on the plain speaker name.
            bool isRear = value.Contains(" - REAR");
            if (isRear) 
            {
                HandleCardioidName(ref value);
            }

            GetDataForSpeakerTypeChange(value, systemGroupArrayId, out string speakerArrayId, out IList<double> possibleAngles,
                out List<ArrayAcousticUnit> arrayAcousticUnits, out List<string> linkedSystemGroupArrayIds);
            // Captured before any write so that HandleArrayFrameMakeType can compare the unit
            // types present before and after this update.
            var existingUniqueAcousticUnits = _mechanicalConfigurationService.GetExistingUniqueAcousticUnits(uniqueMechanicalId);
            // Read before UpdateCabinetSpeakerType overwrites the product; null when no cabinet
            // has this id, in which case IsSubwooferProduct gives false.
            var beforeChangeProductId = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId).FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnitId))?.ProductId;
            var wasSubwoofer = IsSubwooferProduct(beforeChangeProductId, arrayAcousticUnits);
            _mechanicalConfigurationService.UpdateCabinetSpeakerType(acousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
            // Re-read after the type change so the updated cabinet carries its new product id.
            // This snapshot is also handed to the helpers below, so later writes in this method
            // are not reflected in it.
            var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
            var updatedAcousticUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnitId));
            // A top box is the first cabinet in the list whose product is the primary or identical
            // primary speaker; only that cabinet has its angle forced to 0.
            if (IsTopBox(updatedAcousticUnit, acousticUnits, arrayAcousticUnits))
            {
                _mechanicalConfigurationService.UpdateCabinetAngles(acousticUnitId, 0.0, uniqueMechanicalId);
            }

            // A rear choice makes a cardioid pair: the changed cabinet turns to orientation 0 with
            // angle 0, and the cabinet right after it gets the same product facing forward
            // (orientation 1) with angle 0.
            if (isRear)
            {
                _mechanicalConfigurationService.UpdateOrientation(acousticUnitId, uniqueMechanicalId, 0);
                _mechanicalConfigurationService.UpdateCabinetAngles(acousticUnitId, 0.0, uniqueMechanicalId);
                // SkipWhile keeps the changed cabinet and everything after it, and Skip(1) then
                // drops the changed cabinet itself. If the id is not in the list the sequence is
                // already empty and nothing in the pairing runs.
                var filteredAcousticUnits = acousticUnits.SkipWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
                filteredAcousticUnits = filteredAcousticUnits.Any() ? filteredAcousticUnits.Skip(1) : filteredAcousticUnits;
                if (filteredAcousticUnits.Any())
                {
                    var newAcousticUnit = filteredAcousticUnits.FirstOrDefault();
                    var newAcousticUnitId = newAcousticUnit?.AcousticUnitId;
                    _mechanicalConfigurationService.UpdateCabinetSpeakerType(newAcousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
                    _mechanicalConfigurationService.UpdateOrientation(newAcousticUnitId, uniqueMechanicalId, 1);
                    _mechanicalConfigurationService.UpdateCabinetAngles(newAcousticUnitId, 0.0, uniqueMechanicalId);
                    // When the catalogue has a secondary speaker and the cabinet two places after
                    // the changed one holds it, that cabinet is switched back to the primary
                    // speaker's product.
                    var secondarySpeakerId = GetSecondarySpeakerId(arrayAcousticUnits);
                    if (!string.IsNullOrEmpty(secondarySpeakerId))
                    {
                        var secondUnitUsingSkip = filteredAcousticUnits.Skip(1).FirstOrDefault();
                        if (secondUnitUsingSkip != null && secondUnitUsingSkip.ProductId.Equals(secondarySpeakerId))
                        {
                            // The catalogue's first PrimarySpeaker entry supplies the product; the
                            // variable acousticUnitType holds that product id.
                            var acousticUnitType = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker)).ProductId;
                            _mechanicalConfigurationService.UpdateCabinetSpeakerType(secondUnitUsingSkip.AcousticUnitId, acousticUnitType, possibleAngles, uniqueMechanicalId);
                        }
                    }
                    else
                    {
                        // With no secondary speaker in the catalogue, the cabinet two places after
                        // the changed one only has its angle reset to 0; if there is no such
                        // cabinet a null id is passed.
                        _mechanicalConfigurationService.UpdateCabinetAngles(filteredAcousticUnits.Skip(1).FirstOrDefault()?.AcousticUnitId, 0.0, uniqueMechanicalId);
                    }
                }
            }
            else
            {
                // A front-facing choice sets orientation 1 and lets
                // HandleBelowSpeakersForSuspended adjust the cabinets after this one according to
                // the kind of unit chosen.
                _mechanicalConfigurationService.UpdateOrientation(acousticUnitId, uniqueMechanicalId, 1);
                HandleBelowSpeakersForSuspended(acousticUnitId, possibleAngles, speakerArrayId, arrayAcousticUnits, acousticUnits, uniqueMechanicalId, wasSubwoofer);
            }
            // The follow-up steps run after all cabinet writes, in this order: downfill unit for a
            // secondary speaker, make type and circuit grouping, a stored preset for a newly used
            // product, preset recomputation, and the RC500 flag.
            HandleMechanicalUnitsAdditionForSuspended(uniqueMechanicalId, arrayAcousticUnits, systemGroupArrayId);
            HandleArrayFrameMakeType(uniqueMechanicalId, systemGroupArrayId, arrayAcousticUnits, existingUniqueAcousticUnits);
            
            AddPresetAndCircuitGroupForNewSpeakerIfRequired(arrayAcousticUnits, uniqueMechanicalId, systemGroupArrayId, speakerArrayId, configuration);
            HandlePresetsData(uniqueMechanicalId, systemGroupArrayId, arrayAcousticUnits);
            HandleRCCompatibilityUpdate(uniqueMechanicalId, systemGroupArrayId, configuration);
            return linkedSystemGroupArrayIds;
        }
        
        /// <summary>
        /// Recomputes whether the current suspended frame is RC500 compatible and stores the flag
        /// as "True" or "False" under the key isRC500Compatible. It returns without writing when
        /// there are no frame options or no suspended array for the stored suspension mode. A frame
        /// not found for the stored suspension points and frame type counts as not compatible.
        /// </summary>
        private void HandleRCCompatibilityUpdate(string uniqueMechanicalId, string systemGroupArrayId, string configuration)
        {
            var arrayFrameOptionsDto = _mechanicsService.GetArrayFrameOptions(uniqueMechanicalId);
            if (arrayFrameOptionsDto == null)
            {
                return;
            }

            var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            var suspendedArray = _mechanicsService.GetSuspendedArray(uniqueMechanicalId, arrayId, configuration, arrayFrameOptionsDto.SuspensionMode);
            if (suspendedArray == null)
            {
                return;
            }
            
            var arrayFrame = suspendedArray.GetArrayFrame(arrayFrameOptionsDto.SuspensionPoints, arrayFrameOptionsDto.ArrayFrameType);
            var isRC500Compatible = arrayFrame?.RC500Compatible ?? false;
            _mechanicsService.BulkUpdateArrayFrameOptions(uniqueMechanicalId, new Dictionary<string, string>
            {
                { "isRC500Compatible", isRC500Compatible.ToString() }
            });
        }
        
        /// <summary>
        /// Adds a preset and circuit group entry for productId when none is stored yet for this
        /// unique mechanical id. An identical subwoofer copies its values from the entry already
        /// stored for the array's subwoofer. Any other product takes the catalogue default computed
        /// for all units of the array.
        /// </summary>
        private void AddPresetAndCircuitGroupForNewSpeakerIfRequired(List<ArrayAcousticUnit> arrayAcousticUnits, string uniqueMechanicalId, 
            string systemGroupArrayId, string productId, string configuration)
        {
            var previousPresetsAndCircuitGroups = _acousticsDataAccess.GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
            // Exists matches on product id only, so a product already in use in this configuration
            // gets no second entry.
            var isPresent = previousPresetsAndCircuitGroups.Exists(x => x.ProductId.Equals(productId));
            if (!isPresent)
            {
                var arrayId = _acousticsDataAccess.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
                var presetsAndCircuitGroupingModel = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(arrayId, 
                    configuration, false);
                
                PresetAndCircuitGroupingModel presetAndCircuitGroupingModel;
                // Null when productId is not in the catalogue; the comparison below is then not
                // true and the else branch is used.
                var arrayAcousticUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(productId));
                if (arrayAcousticUnit?.AcousticUnitType.Equals(AcousticUnitType.IdenticalSubwoofer) == true)
                {
                    // An identical subwoofer follows the preset and circuit group of the subwoofer
                    var subwoofer = arrayAcousticUnits
                        .FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
                    // If the catalogue has no subwoofer, or the subwoofer has no stored entry, the
                    // new model still gets the speaker name but a null preset, circuit group and
                    // amplification mode.
                    var groupPresetAndCircuit = previousPresetsAndCircuitGroups.FirstOrDefault(x => 
                        x.ProductId.Equals(subwoofer?.ProductId));
                    presetAndCircuitGroupingModel = new PresetAndCircuitGroupingModel
                    {
                        SpeakerName = arrayAcousticUnit?.AcousticUnitName,
                        Preset = groupPresetAndCircuit?.Preset,
                        CircuitGroup = groupPresetAndCircuit?.CircuitGrouping,
                        AmplificationMode = groupPresetAndCircuit?.AmplificationMode
                    };
                }
                else
                {
                    // First throws InvalidOperationException when the catalogue defaults have no
                    // entry for productId.
                    presetAndCircuitGroupingModel = presetsAndCircuitGroupingModel.First(x => 
                        x.ProductId.Equals(productId));
                }

                if (presetAndCircuitGroupingModel != null)
                {
                    var presetsAndCircuitGroup = new PresetsAndCircuitGroup
                    {
                        ProductId = productId,
                        UniqueMechanicalId = uniqueMechanicalId,
                        SpeakerType = presetAndCircuitGroupingModel.SpeakerName,
                        Preset = presetAndCircuitGroupingModel.Preset,
                        CircuitGrouping = presetAndCircuitGroupingModel.CircuitGroup,
                        AmplificationMode = presetAndCircuitGroupingModel.AmplificationMode
                    };
                    // The new entry is appended to the list obtained from
                    // GetPresetsAndCircuitGroupsUsingUniqueMechId.
                    previousPresetsAndCircuitGroups.Add(presetsAndCircuitGroup);
                }
            }
        }

        /// <summary>
        /// Resolves what each entry point needs from the chosen name: the product id
        /// (speakerArrayId), the angles that product allows, the array's catalogue of acoustic
        /// units for the group's configuration, and the ids of arrays in the same group.
        /// primarySpeakerId here is the array id of the system group array, not the product being
        /// chosen.
        /// </summary>
        private void GetDataForSpeakerTypeChange(string value, string systemGroupArrayId, out string speakerArrayId,
            out IList<double> possibleAngles, out List<ArrayAcousticUnit> arrayAcousticUnits, out List<string> linkedSystemGroupArrayIds)
        {
            speakerArrayId = _predictionAcousticsAPIs.GetArrayIDByPrimarySpeakerName(value);
            possibleAngles = _arraySystemsService.GetPossibleAnglesForSpeaker(speakerArrayId);
            var primarySpeakerId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(primarySpeakerId, configuration);
            linkedSystemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
        }

        /// <summary>
        /// Adjusts the cabinets after the changed one for a front-facing suspended choice; unit is
        /// the catalogue entry of the chosen product, or null if the product is not in the
        /// catalogue. The first branch wins when the array has both a primary and an identical
        /// primary speaker and the choice is not a subwoofer. Otherwise a primary speaker, a
        /// secondary speaker and all remaining choices each have their own branch.
        /// </summary>
        private void HandleBelowSpeakersForSuspended(string acousticUnitId, IList<double> possibleAngles, string speakerArrayId, List<ArrayAcousticUnit> arrayAcousticUnits, List<AcousticUnitModel> acousticUnits, string uniqueMechanicalId, bool wasSubwoofer)
        {
            var unit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(speakerArrayId));
            var primarySpeakerOnFilter = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var identicalPrimarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            // In this branch every cabinet on the same circuit takes the new product first, and
            // only then are the subwoofers after the changed cabinet converted.
            if(unit != null && unit.AcousticUnitType != AcousticUnitType.Subwoofer && primarySpeakerOnFilter != null && identicalPrimarySpeaker != null)
            {
                HandleIdenticalPrimarySpeakerUpdateForSuspended(uniqueMechanicalId, acousticUnitId, speakerArrayId, acousticUnits, possibleAngles, arrayAcousticUnits);
                RemoveSubwoofersBelowIdenticalPrimarySpeakerForSuspended(acousticUnitId, possibleAngles, speakerArrayId, arrayAcousticUnits, acousticUnits, uniqueMechanicalId, wasSubwoofer);
            }
            else if(unit?.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker) == true)
            {
                // A primary speaker in an array without an identical primary speaker: the
                // subwoofers right after the changed cabinet are converted up to the first other
                // cabinet.
                RemoveSubwoofersBelowSpeakersForSuspended(acousticUnitId, possibleAngles, speakerArrayId, arrayAcousticUnits, acousticUnits,
                    uniqueMechanicalId);
            }
            else if (unit?.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker) == true)
            {
                // A secondary speaker is applied to every cabinet after the changed one, whatever
                // each held before.
                var updatedUnitsToShipping = acousticUnits.SkipWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
                updatedUnitsToShipping = updatedUnitsToShipping.Any() ? updatedUnitsToShipping.Skip(1) : updatedUnitsToShipping;
                foreach (var secondarySpeaker in updatedUnitsToShipping)
                {
                    _mechanicalConfigurationService.UpdateCabinetSpeakerType(secondarySpeaker.AcousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
                }
            }
            else
            {
                // Remaining choices, such as a subwoofer or a product not in the catalogue. The
                // cabinet right after the changed one is turned back to the primary speaker if it
                // holds the secondary speaker; otherwise only its angle is reset to 0.
                var updatedUnitsToShipping = acousticUnits.SkipWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
                updatedUnitsToShipping = updatedUnitsToShipping.Any() ? updatedUnitsToShipping.Skip(1) : updatedUnitsToShipping;
                var secondarySpeakerId = GetSecondarySpeakerId(arrayAcousticUnits);
                if (!string.IsNullOrEmpty(secondarySpeakerId))
                {
                    var secondUnitUsingSkip = updatedUnitsToShipping.FirstOrDefault();
                    if (secondUnitUsingSkip != null && secondUnitUsingSkip.ProductId.Equals(secondarySpeakerId))
                    {
                        // primarySpeakerOnFilter is the catalogue's primary speaker, and
                        // secondarySpeakerId is non-empty only when the catalogue has a secondary
                        // speaker.
                        _mechanicalConfigurationService.UpdateCabinetSpeakerType(secondUnitUsingSkip.AcousticUnitId, primarySpeakerOnFilter.ProductId, possibleAngles, uniqueMechanicalId);
                    }
                }
                else
                {
                    // With no cabinet after the changed one, a null id is passed.
                    _mechanicalConfigurationService.UpdateCabinetAngles(updatedUnitsToShipping.FirstOrDefault()?.AcousticUnitId, 0.0, uniqueMechanicalId);
                }
            }
        }

        /// <summary>
        /// Walks the cabinets after the changed one and converts each subwoofer or identical
        /// subwoofer to the new product facing forward. It stops at the first other cabinet after
        /// setting that cabinet's angle to the first allowed angle, which is 0 when the list is
        /// empty. Example: [changed, S1, S2, P, S3] converts S1 and S2, sets P's angle, and leaves
        /// S3 untouched.
        /// </summary>
        private void RemoveSubwoofersBelowSpeakersForSuspended(string acousticUnitId, IList<double> possibleAngles, string speakerArrayId, List<ArrayAcousticUnit> arrayAcousticUnits, List<AcousticUnitModel> acousticUnits, string uniqueMechanicalId)
        {
            var updatedUnitsToShipping = acousticUnits.SkipWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
            updatedUnitsToShipping = updatedUnitsToShipping.Any() ? updatedUnitsToShipping.Skip(1) : updatedUnitsToShipping;
            var subwooferProductIds = arrayAcousticUnits
                .Where(x => x.AcousticUnitType == AcousticUnitType.Subwoofer || x.AcousticUnitType == AcousticUnitType.IdenticalSubwoofer)
                .Select(x => x.ProductId).ToHashSet();
            foreach (var unitModel in updatedUnitsToShipping)
            {
                // Membership is by product id against the catalogue's Subwoofer and
                // IdenticalSubwoofer entries; with none in the catalogue, the first cabinet after
                // the changed one ends the loop.
                if (subwooferProductIds.Count > 0 && subwooferProductIds.Contains(unitModel.ProductId))
                {
                    _mechanicalConfigurationService.UpdateCabinetSpeakerType(unitModel.AcousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
                    _mechanicalConfigurationService.UpdateOrientation(unitModel.AcousticUnitId, uniqueMechanicalId, orientation: 1);
                }
                else
                {
                    _mechanicalConfigurationService.UpdateCabinetAngles(unitModel.AcousticUnitId, possibleAngles.FirstOrDefault(), uniqueMechanicalId);
                    return;
                }
            }
        }

        /// <summary>
        /// Same walk as RemoveSubwoofersBelowSpeakersForSuspended, except for the first
        /// non-subwoofer cabinet. That cabinet gets the first allowed angle only when a subwoofer
        /// was converted in this loop or the changed cabinet held a Subwoofer product before the
        /// change. Example: [changed, P] with wasSubwoofer false returns with P unchanged; with
        /// wasSubwoofer true, P gets the angle.
        /// </summary>
        private void RemoveSubwoofersBelowIdenticalPrimarySpeakerForSuspended(string acousticUnitId, IList<double> possibleAngles, string speakerArrayId, List<ArrayAcousticUnit> arrayAcousticUnits, List<AcousticUnitModel> acousticUnits, string uniqueMechanicalId, bool wasSubwoofer)
        {
            var updatedUnitsToShipping = acousticUnits.SkipWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
            updatedUnitsToShipping = updatedUnitsToShipping.Any() ? updatedUnitsToShipping.Skip(1) : updatedUnitsToShipping;
            var subwooferProductIds = arrayAcousticUnits
                .Where(x => x.AcousticUnitType == AcousticUnitType.Subwoofer || x.AcousticUnitType == AcousticUnitType.IdenticalSubwoofer)
                .Select(x => x.ProductId).ToHashSet();
            // Set once any subwoofer has been converted, so the cabinet that ends the run is
            // re-angled.
            var isSubwoofer = false;
            foreach (var unitModel in updatedUnitsToShipping)
            {
                if (subwooferProductIds.Count > 0 && subwooferProductIds.Contains(unitModel.ProductId))
                {
                    _mechanicalConfigurationService.UpdateCabinetSpeakerType(unitModel.AcousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
                    _mechanicalConfigurationService.UpdateOrientation(unitModel.AcousticUnitId, uniqueMechanicalId, orientation: 1);
                    isSubwoofer = true;
                }
                else if (isSubwoofer ||  wasSubwoofer)
                {
                    _mechanicalConfigurationService.UpdateCabinetAngles(unitModel.AcousticUnitId, possibleAngles.FirstOrDefault(), uniqueMechanicalId);
                    return;
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Gives the new product to every cabinet sharing the changed cabinet's CircuitId, the
        /// changed one included. A cabinet whose predecessor in the list holds a Subwoofer product
        /// gets angle 0. The predecessor's product is read from the snapshot taken before these
        /// writes.
        /// </summary>
        private void HandleIdenticalPrimarySpeakerUpdateForSuspended(string uniqueMechanicalId, string acousticUnitId, string speakerArrayId, List<AcousticUnitModel> acousticUnits, IList<double> possibleAngles, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var updatedUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnitId));
            var updatedUnitsToShipping = acousticUnits.Where(x => x.CircuitId.Equals(updatedUnit.CircuitId)).ToList();
            foreach (var primarySpeaker in updatedUnitsToShipping)
            {
                _mechanicalConfigurationService.UpdateCabinetSpeakerType(primarySpeaker.AcousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
                var index = acousticUnits.IndexOf(primarySpeaker);
                // index > 0 guards the first cabinet, which has no predecessor.
                if (index > 0 && IsBelowSubwoofer(acousticUnits[index - 1].ProductId, arrayAcousticUnits))
                {
                    _mechanicalConfigurationService.UpdateCabinetAngles(primarySpeaker.AcousticUnitId, 0.0, uniqueMechanicalId);
                }
            }
        }

        /// <summary>
        /// Named wrapper that applies IsSubwooferProduct to the cabinet just before another one in
        /// the list.
        /// </summary>
        private static bool IsBelowSubwoofer(string productId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            return IsSubwooferProduct(productId, arrayAcousticUnits);
        }

        /// <summary>
        /// True only when the product's catalogue entry is of type Subwoofer; an
        /// IdenticalSubwoofer, an unknown product or a null id give false.
        /// </summary>
        private static bool IsSubwooferProduct(string productId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var acousticUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(productId));
            return acousticUnit?.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) == true;
        }

        /// <summary>
        /// Rebuilds preset and circuit grouping data for the array from the unit types reported for
        /// this configuration and hands the result to UpdatePresetsData. It is called after the
        /// cabinet writes and after AddPresetAndCircuitGroupForNewSpeakerIfRequired.
        /// </summary>
        private void HandlePresetsData(string uniqueMechanicalId, string systemGroupArrayId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            var existingUniqueAcousticUnits = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
            var presetAndCircuitGroupingModels = _predictionAcousticsAPIs.GetPresetsForCurrentArray(arrayId, configuration, null, existingUniqueAcousticUnits, false);
            _arraySystemsService.UpdatePresetsData(uniqueMechanicalId, arrayId, configuration, systemGroupArrayId, presetAndCircuitGroupingModels);
        }
        
        /// <summary>
        /// Keeps the downfill mechanical unit in step with the secondary speaker in a suspended
        /// array; arrays whose catalogue has no secondary speaker are left untouched. The baseplate
        /// id is the first key of the dictionary returned by GetDownfill for the "Suspended Array"
        /// mode. If a cabinet with the secondary product is placed, the unit is added or updated at
        /// that cabinet's position; if none is placed, the unit with that baseplate id is removed.
        /// </summary>
        private void HandleMechanicalUnitsAdditionForSuspended(string uniqueMechanicalId, List<ArrayAcousticUnit> arrayAcousticUnits, string systemGroupArrayId)
        {
            var secondarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            if (secondarySpeaker != null)
            {
                var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
                // The first placed cabinet with the secondary product decides the position.
                var acousticUnit = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(secondarySpeaker.ProductId));
                var primarySpeakerArrayId =
                    _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
                var reversedParentDictionary = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
                var baseplateDictionary = _predictionAcousticsAPIs.GetDownfill(primarySpeakerArrayId,
                    "Suspended Array", reversedParentDictionary, secondarySpeaker.ProductId);
                // Null when GetDownfill returns an empty dictionary.
                var baseplateId = baseplateDictionary.Keys.FirstOrDefault();
                if (acousticUnit != null)
                {
                    _mechanicalConfigurationService.AddOrUpdateMechanicalUnit(
                        uniqueMechanicalId, baseplateId, secondarySpeaker.ProductId, acousticUnit.Position, out _);
                }
                else
                {
                    _mechanicalConfigurationService.RemoveMechanicalUnit(uniqueMechanicalId, new List<string> { baseplateId });
                }
            }
        }

        /// <summary>
        /// Keeps the text before the first " - " separator; a name without the separator stays as
        /// it is. Example: "Name - REAR" becomes "Name".
        /// </summary>
        private void HandleCardioidName(ref string value)
        {
            var tempProductId = value.Split(" - ");
            value = tempProductId[0];
        }

        /// <summary>
        /// Lets the mechanics service react to a change of make type by passing the unit types
        /// present now along with those present before the change. When the dictionary of unit
        /// types has exactly one entry, the circuit grouping of the secondary speaker and subwoofer
        /// entries is reset to the catalogue defaults.
        /// </summary>
        private void HandleArrayFrameMakeType(string uniqueMechanicalId, string systemGroupArrayId,
            List<ArrayAcousticUnit> arrayAcousticUnits, IEnumerable<string> existingUniqueAcousticUnits)
        {
            var arrayMakeTypeDict = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
            _mechanicsService.HandleMakeTypeChange(uniqueMechanicalId, systemGroupArrayId, arrayMakeTypeDict, existingUniqueAcousticUnits);
            if (arrayMakeTypeDict.Count == 1)
            {
                UpdateCircuitGroupingToDefault(uniqueMechanicalId, systemGroupArrayId, arrayAcousticUnits);
            }
        }
        
        /// <summary>
        /// True when mechanicalUnitModel is the first cabinet in acousticUnits whose product is the
        /// catalogue's primary or identical primary speaker. Example: with cabinets [P, P, Sub] and
        /// P the primary speaker, only the first P is the top box. First throws when the catalogue
        /// has no primary speaker.
        /// </summary>
        public bool IsTopBox(AcousticUnitModel mechanicalUnitModel, List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var primarySpeakerUnit = arrayAcousticUnits.First(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var identicalPrimarySpeakerUnit = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            var topBoxProductIds = new HashSet<string> {primarySpeakerUnit.ProductId};
            if (identicalPrimarySpeakerUnit != null)
            {
                topBoxProductIds.Add(identicalPrimarySpeakerUnit.ProductId);
            }
            
            var acousticUnitModel = acousticUnits.FirstOrDefault(x => topBoxProductIds.Contains(x.ProductId));
            return acousticUnitModel != null && acousticUnitModel.AcousticUnitId.Equals(mechanicalUnitModel.AcousticUnitId);
        }

        /// <summary>
        /// Copies the catalogue default circuit group onto the entries of the secondary speaker and
        /// of every Subwoofer product in the list from
        /// GetPresetAndCircuitGroupDTOUsingUniqueMechId. The defaults come from the system group's
        /// loudspeaker system id and configuration, and entries for other products are left as they
        /// are. First throws if a matching default has no entry in that list.
        /// </summary>
        private void UpdateCircuitGroupingToDefault(string uniqueMechanicalId, string systemGroupArrayId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var systemGroup = _acousticsDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayId);
            var presetsAndCircuitGroupingModel = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration, false);
            var secondarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            var subwooferProductIds = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer))?.Select(y => y.ProductId).ToList();
            var presetAndCircuitGroupingList = _arraySystemsService.GetPresetAndCircuitGroupDTOUsingUniqueMechId(uniqueMechanicalId);
            foreach (var item in presetsAndCircuitGroupingModel)
            {
                if (secondarySpeaker != null && item.ProductId == secondarySpeaker.ProductId)
                {
                    var selectedUnit = presetAndCircuitGroupingList.First(x => x.ProductId.Equals(secondarySpeaker.ProductId));
                    selectedUnit.CircuitGrouping = item.CircuitGroup;
                }
                if (subwooferProductIds != null && subwooferProductIds.Contains(item.ProductId))
                {
                    var selectedUnit = presetAndCircuitGroupingList.First(x => x.ProductId.Equals(item.ProductId));
                    selectedUnit.CircuitGrouping = item.CircuitGroup;
                }
            }
        }

        /// <summary>
        /// Returns the catalogue's secondary speaker product id, or an empty string when there is
        /// none; callers test the result with IsNullOrEmpty.
        /// </summary>
        private static string GetSecondarySpeakerId(List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var secondarySpeakerId = string.Empty;
            var secondarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            if (secondarySpeaker != null)
            {
                secondarySpeakerId = secondarySpeaker?.ProductId;
            }

            return secondarySpeakerId;
        }

        /// <summary>
        /// Handles a new choice on a suspended subwoofer cabinet; only orientation and angles are
        /// written, and the cabinet's product is not changed here. A rear choice turns the cabinet
        /// to orientation 0 with angle 0 and resets the angle of the cabinet right after it. A
        /// front choice sets orientation 1.
        /// </summary>
        public List<string> HandleSpeakerTypeChangesForSuspendedSubwoofer(string acousticUnitId, string value, string systemGroupArrayId, string uniqueMechanicalId,
            string configuration)
        {
            bool isRear = value.Contains(" - REAR");
            if (isRear) 
            {
                HandleCardioidName(ref value);
            }
            GetDataForSpeakerTypeChange(value, systemGroupArrayId, out string speakerArrayId, out IList<double> possibleAngles,
                out List<ArrayAcousticUnit> arrayAcousticUnits, out List<string> linkedSystemGroupArrayIds);
            
            if (isRear)
            {
                _mechanicalConfigurationService.UpdateOrientation(acousticUnitId, uniqueMechanicalId, 0);
                _mechanicalConfigurationService.UpdateCabinetAngles(acousticUnitId, 0.0, uniqueMechanicalId);
                // Read after the two writes above and used only to find the cabinet after the
                // changed one.
                var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
                var filteredAcousticUnits = acousticUnits.SkipWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
                filteredAcousticUnits = filteredAcousticUnits.Any() ? filteredAcousticUnits.Skip(1) : filteredAcousticUnits;
                if (filteredAcousticUnits.Any())
                {
                    _mechanicalConfigurationService.UpdateCabinetAngles(filteredAcousticUnits.FirstOrDefault().AcousticUnitId, 0.0, uniqueMechanicalId);
                }
            }
            else
            {
                _mechanicalConfigurationService.UpdateOrientation(acousticUnitId, uniqueMechanicalId, 1);
            }
            return linkedSystemGroupArrayIds;
        }

        /// <summary>
        /// Handles a change in a ground stack. Ids starting with "acousticunit_" are cabinets and
        /// take the cabinet path; any other id is treated as a mechanical unit whose option was
        /// changed, with value as the chosen option name. Both paths return the linked system group
        /// array ids.
        /// </summary>
        public List<string> HandleSpeakerTypeChangesForGroundStacked(string acousticUnitId, string value, string systemGroupArrayId, string uniqueMechanicalId,
            string configuration)
        {
            List<string> linkedSystemGroupArrayIds;
            // Captured before the cabinet write so that HandleArrayFrameMakeType can compare
            // before and after; it is read on both paths but used only by the cabinet path.
            var existingUniqueAcousticUnits = _mechanicalConfigurationService.GetExistingUniqueAcousticUnits(uniqueMechanicalId);
            if (acousticUnitId.StartsWith("acousticunit_"))
            {
                bool isRear = value.Contains(" - REAR");
                if (isRear)
                {
                    HandleCardioidName(ref value);
                }

                GetDataForSpeakerTypeChange(value, systemGroupArrayId, out string speakerArrayId, out IList<double> possibleAngles,
                    out List<ArrayAcousticUnit> arrayAcousticUnits, out linkedSystemGroupArrayIds);
                
                // Unlike the suspended path, the stored preset entry is added before the
                // orientation and neighbour updates.
                _mechanicalConfigurationService.UpdateCabinetSpeakerType(acousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
                var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
                AddPresetAndCircuitGroupForNewSpeakerIfRequired(arrayAcousticUnits, uniqueMechanicalId, systemGroupArrayId, speakerArrayId, configuration);
                
                // Rear choice: the changed cabinet faces backward, and its partner is chosen from
                // the cabinets before it in the list.
                if (isRear)
                {
                    _mechanicalConfigurationService.UpdateOrientation(acousticUnitId, uniqueMechanicalId, 0);
                    var filteredAcousticUnits = acousticUnits.TakeWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
                    // For a ground stack the list runs upward from the ground, so the units before
                    // the changed one sit below it. When the last of those has UnitType 1, that
                    // last element is dropped, and the partner is then taken with
                    // LastOrDefault.
                    filteredAcousticUnits = filteredAcousticUnits.Any() ? filteredAcousticUnits.Last().UnitType == 1 ? filteredAcousticUnits.SkipLast(1) : filteredAcousticUnits : filteredAcousticUnits;

                    // Example: [A, B with UnitType 1, changed] pairs with A, while [A, B of
                    // another type, changed] pairs with B. With no cabinet before the changed one,
                    // a null id is passed to the three updates.
                    var belowSpeaker = filteredAcousticUnits.LastOrDefault()?.AcousticUnitId;
                    _mechanicalConfigurationService.UpdateCabinetSpeakerType(belowSpeaker, speakerArrayId, possibleAngles, uniqueMechanicalId);
                    _mechanicalConfigurationService.UpdateOrientation(belowSpeaker,  uniqueMechanicalId, 1);
                    _mechanicalConfigurationService.UpdateCabinetAngles(belowSpeaker,  0.0, uniqueMechanicalId);
                }
                else
                {
                    // Front choice: orientation 1, then neighbouring subwoofers are reconciled,
                    // and HandleCardioidAtGround may turn the last cabinet forward.
                    _mechanicalConfigurationService.UpdateOrientation(acousticUnitId, uniqueMechanicalId, 1);
                    HandleAboveSpeakersForGroundStacked(acousticUnitId, possibleAngles, speakerArrayId, arrayAcousticUnits, acousticUnits, uniqueMechanicalId);
                    HandleCardioidAtGround(acousticUnitId, uniqueMechanicalId, arrayAcousticUnits);
                }

                // Without shared baseplates, the primary baseplate is repositioned and
                // revalidated, and subwoofer hardware is added or removed. With shared baseplates,
                // only the parent of the shared unit is reassigned.
                if (!AreBaseplatesShared(systemGroupArrayId))
                {
                    UpdatePrimaryMechanicalUnitPosition(uniqueMechanicalId, systemGroupArrayId, arrayAcousticUnits, configuration);
                    HandleMechanicalUnitsAdditionForGS(uniqueMechanicalId, arrayAcousticUnits, systemGroupArrayId);
                }
                else
                {
                    HandleSharedBasePlate(uniqueMechanicalId, arrayAcousticUnits);
                }

                HandleArrayFrameMakeType(uniqueMechanicalId, systemGroupArrayId, arrayAcousticUnits, existingUniqueAcousticUnits);
            }
            else
            {
                // Mechanical unit path: acousticUnitId is compared against MechanicalUnitId.
                linkedSystemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
                var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
                var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
                var allMechanicalUnits = _mechanicalConfigurationService.GetMechanicalUnits(uniqueMechanicalId);
                var updatedMechanicalUnit = allMechanicalUnits.FirstOrDefault(x => x.MechanicalUnitId.Equals(acousticUnitId));
                
                // Can proceed further only if the updated mechUnit is of aux array
                if (updatedMechanicalUnit != null && !string.IsNullOrEmpty(updatedMechanicalUnit.ParentProductId))
                {
                    // The hardware list is built for the speaker named by the unit's parent
                    // product, within this array and configuration.
                    var parentDictionary = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
                    var speakerName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(updatedMechanicalUnit.ParentProductId);
                    var hardwareNames = _predictionAcousticsAPIs.GetHardwares(arrayId, configuration, parentDictionary, speakerName);
                    // The chosen option name is looked up among the hardware names; a name not in
                    // HardwareCollection leaves the unit type unchanged.
                    if (hardwareNames.HardwareCollection.TryGetValue(value, out var hardwareId))
                    {
                        _mechanicalConfigurationService.UpdateMechanicalUnitType(uniqueMechanicalId, 
                            updatedMechanicalUnit.ParentProductId, hardwareId);
                    }
                }
                
                // Runs for every mechanical unit on this path, whether or not it belongs to an
                // auxiliary array.
                _mechanicsService.HandleBasePlateOptionChange(uniqueMechanicalId, systemGroupArrayId, acousticUnitId, value);
                
                // After the option change, baseplates that depend on the array's baseplate are
                // brought in line.
                UpdateDependentBaseplate(uniqueMechanicalId, systemGroupArrayId, arrayAcousticUnits, arrayId, configuration);
            }

            return linkedSystemGroupArrayIds;
        }

        /// <summary>
        /// With shared baseplates, the shared mechanical unit is attached to the placed subwoofer
        /// cabinet's product when one exists, otherwise to the primary speaker's. First throws when
        /// the catalogue has no Subwoofer entry, or when neither a subwoofer cabinet nor a primary
        /// speaker cabinet is placed.
        /// </summary>
        private void HandleSharedBasePlate(string uniqueMechanicalId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
            var subwoofer = arrayAcousticUnits.First(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
            var subwooferUnit = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(subwoofer.ProductId));

            if (subwooferUnit != null)
            {
                _mechanicalConfigurationService.UpdateMechanicalUnitParent(uniqueMechanicalId, subwooferUnit.ProductId);
            }
            else
            {
                var primarySpeaker = arrayAcousticUnits.First(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
                var primarySpeakerUnit = acousticUnits.First(x => x.ProductId.Equals(primarySpeaker.ProductId));
                _mechanicalConfigurationService.UpdateMechanicalUnitParent(uniqueMechanicalId, primarySpeakerUnit.ProductId);
            }
        }

        /// <summary>
        /// Moves the array's primary mechanical unit, the one whose ParentProductId is the array
        /// id, to one past the highest position of the last placed primary and identical primary
        /// cabinets. It then checks that the unit's baseplate is still allowed. Example: the last
        /// primary at 4 and the last identical primary at 6 give position 7; with neither placed,
        /// the position is left alone.
        /// </summary>
        private void UpdatePrimaryMechanicalUnitPosition(string uniqueMechanicalId, string systemGroupArrayId,
            List<ArrayAcousticUnit> arrayAcousticUnits, string configuration)
        {
            var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            // SingleOrDefault throws when the catalogue has more than one entry of a type.
            var primarySpeaker = arrayAcousticUnits.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var identicalPrimarySpeaker = arrayAcousticUnits.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
            var mechUnits = _mechanicalConfigurationService.GetMechanicalUnits(uniqueMechanicalId);
            var primaryMechUnit = mechUnits.First(x => x.ParentProductId.Equals(arrayId));
            AcousticUnitModel primarySpeakerAcousticUnit = null;
            if (primarySpeaker != null)
            {
                primarySpeakerAcousticUnit =
                    acousticUnits.LastOrDefault(x => x.ProductId.Equals(primarySpeaker.ProductId));
            }

            AcousticUnitModel identicalPrimarySpeakerAcousticUnit = null;
            if (identicalPrimarySpeaker != null)
            {
                identicalPrimarySpeakerAcousticUnit =
                    acousticUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
            }

            var primarySpeakerPositions = new List<int>();
            if (primarySpeakerAcousticUnit != null)
            {
                primarySpeakerPositions.Add(primarySpeakerAcousticUnit.Position);
            }

            if (identicalPrimarySpeakerAcousticUnit != null)
            {
                primarySpeakerPositions.Add(identicalPrimarySpeakerAcousticUnit.Position);
            }

            // Always to be kept in the top
            if (primarySpeakerPositions.Count > 0)
            {
                _mechanicalConfigurationService.UpdatePrimaryMechanicalUnitPosition(primaryMechUnit.ProductId,
                    uniqueMechanicalId, primarySpeakerPositions.Max() + 1);
            }

            var reversedParentDictionary = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
            var groundStackArray = _predictionAcousticsAPIs.GetGroundStackArray(arrayId, configuration, reversedParentDictionary);
            var minSpeakerArrayId = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(arrayId);
            // Allowed baseplates come from the ground stack definition for the unit types now
            // reported, keyed by the primary speaker name that minSpeakerArrayId holds.
            var basePlates = groundStackArray.GetBasePlates(minSpeakerArrayId);
            var baseplate = basePlates.FirstOrDefault(x => x.BasePlateID.Equals(primaryMechUnit.ProductId));
            // A baseplate not in the allowed list is replaced by the first allowed one, and its
            // config is removed and added again under the id returned by UpdateMechanicalUnitType.
            if (baseplate == null)
            {
                var first = basePlates.FirstOrDefault();
                var basePlateID = first.BasePlateID;
                var mechUnitId = _mechanicalConfigurationService.UpdateMechanicalUnitType(uniqueMechanicalId, primaryMechUnit.ParentProductId, basePlateID);
                _mechanicalConfigurationService.RemoveMechanicalUnitConfig(uniqueMechanicalId, mechUnitId);
                _mechanicalConfigurationService.AddMechanicalUnitConfig(groundStackArray, uniqueMechanicalId, first.BasePlateName, primaryMechUnit.ParentProductId, arrayId, configuration, mechUnitId);
            }
            else
            {
                var makeType = _predictionAcousticsAPIs.GetArrayMakeType(reversedParentDictionary.Keys.ToList());
                // to retain the default one, if make type changes
                if (makeType.Equals(ArrayMakeType.US))
                {
                    // if not the default base plate
                    var defaultBasePlate = groundStackArray.DefaultBasePlates.Values.FirstOrDefault();
                    // defaultBasePlate is a pair: its Value is the baseplate id compared with the
                    // unit's product, and its Key is the name passed to AddMechanicalUnitConfig.
                    if (!defaultBasePlate.Value.Equals(primaryMechUnit.ProductId))
                    {
                        var basePlateId = groundStackArray.DefaultBasePlates.Values.FirstOrDefault().Value;
                        var mechUnitId = _mechanicalConfigurationService.UpdateMechanicalUnitType(uniqueMechanicalId, primaryMechUnit.ParentProductId, basePlateId);
                        _mechanicalConfigurationService.RemoveMechanicalUnitConfig(uniqueMechanicalId, mechUnitId);
                        _mechanicalConfigurationService.AddMechanicalUnitConfig(groundStackArray, uniqueMechanicalId, defaultBasePlate.Key, primaryMechUnit.ParentProductId, arrayId, configuration, mechUnitId);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the catalogue whether this array and configuration share baseplates between units.
        /// </summary>
        private bool AreBaseplatesShared(string systemGroupArrayId)
        {
            var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            return _predictionAcousticsAPIs.AreBaseplatesShared(arrayId, configuration);
        }

        /// <summary>
        /// Reconciles subwoofer hardware in a ground stack in two passes. The first pass removes
        /// the mechanical unit of every Subwoofer or IdenticalSubwoofer product that has no
        /// cabinet. The second adds or updates the default hardware for each product that has one,
        /// at that cabinet's position plus one, and adds its config only when the unit is newly
        /// created.
        /// </summary>
        private void HandleMechanicalUnitsAdditionForGS(string uniqueMechanicalId, List<ArrayAcousticUnit> arrayAcousticUnits, string systemGroupArrayId)
        {
            // GetAllUnits also takes the system group array id; the first unit found for each
            // product decides the position.
            var acousticUnits = _mechanicalConfigurationService.GetAllUnits(uniqueMechanicalId, systemGroupArrayId);
            var subwoofers = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) 
                                                             || x.AcousticUnitType.Equals(AcousticUnitType.IdenticalSubwoofer)).ToList();
            foreach (var subwoofer in subwoofers)
            {
                var acousticUnit = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(subwoofer.ProductId));
                if (acousticUnit == null)
                {
                    _mechanicalConfigurationService.RemoveMechanicalUnit(uniqueMechanicalId, subwoofer.ProductId);
                }
            }

            foreach (var subwoofer in subwoofers)
            {
                var acousticUnit = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(subwoofer.ProductId));
                var existingUniqueAcousticUnits = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
                var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
                var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
                var hardwareNames = _predictionAcousticsAPIs.GetHardwares(arrayId, configuration, existingUniqueAcousticUnits,
                    subwoofer.AcousticUnitName);
                if (acousticUnit != null)
                {
                    // A null DefaultHardware key skips the product, so no hardware is added for
                    // it.
                    if (hardwareNames.DefaultHardware.Key != null)
                    {
                        var mechanicalUnitId = _mechanicalConfigurationService.AddOrUpdateMechanicalUnit(
                            uniqueMechanicalId, hardwareNames.DefaultHardware.Value, acousticUnit.ProductId, acousticUnit.Position + 1, out var isNewUnitAdded);
                        // isNewUnitAdded keeps a second config from being added for a unit that
                        // already existed.
                        if (isNewUnitAdded)
                        {
                            HandleConfigAdditionForNewUnit(uniqueMechanicalId, systemGroupArrayId, acousticUnit, hardwareNames, mechanicalUnitId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the config for a newly created subwoofer mechanical unit, using the default
        /// hardware name and the ground stack definition from the mechanics service.
        /// </summary>
        private void HandleConfigAdditionForNewUnit(string uniqueMechanicalId, string systemGroupArrayId,
            AcousticUnitModel subwooferCabinet, HardwareNames basePlates, string mechanicalUnitId)
        {
            var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            var groundStackArray = _mechanicsService.GetGroundStackArray(uniqueMechanicalId, arrayId, configuration);
            _mechanicalConfigurationService.AddMechanicalUnitConfig(groundStackArray, uniqueMechanicalId,
                basePlates.DefaultHardware.Key, subwooferCabinet.ProductId, arrayId, configuration, mechanicalUnitId);
        }

        /// <summary>
        /// Re-reads the cabinets after the earlier writes of this call. Example: with five cabinets
        /// and the changed one at index 2, cabinets 3 and 4 are checked, and cabinet 4 goes from
        /// orientation 0 to 1.
        /// </summary>
        private void HandleCardioidAtGround(string acousticUnitId, string uniqueMechanicalId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
            var selectedUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnitId));
            var index = acousticUnits.IndexOf(selectedUnit);
            // if the selected unit is at second position from the last and last two cabs are subwoofer.
            // then default the last cab to frontfire
            if (index == acousticUnits.Count - 3)
            {
                var subwooferProductIds = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).Select(x => x.ProductId).ToHashSet();
                if (subwooferProductIds.Contains(acousticUnits[index + 1].ProductId) && subwooferProductIds.Contains(acousticUnits[index + 2].ProductId))
                {
                    if (acousticUnits[index + 2].Orientation.Equals(0))
                        _mechanicalConfigurationService.UpdateOrientation(acousticUnits[index + 2].AcousticUnitId, uniqueMechanicalId, orientation: 1);
                }
            }
        }

        /// <summary>
        /// Reconciles subwoofers before the changed cabinet in a ground stack after a front-facing
        /// choice. When the array has both primary and identical primary speakers and the choice is
        /// not a subwoofer, only a primary or identical primary choice leads on, to
        /// HandleIdenticalPrimarySpeakerUpdateForGS. Otherwise subwoofers before the changed
        /// cabinet are converted to the primary speaker when the choice is a primary or identical
        /// primary speaker. The same happens when the choice is a subwoofer while another Subwoofer
        /// product still has a cabinet.
        /// </summary>
        private void HandleAboveSpeakersForGroundStacked(string acousticUnitId, IList<double> possibleAngles, string speakerArrayId, List<ArrayAcousticUnit> arrayAcousticUnits,
            List<AcousticUnitModel> acousticUnits, string uniqueMechanicalId)
        {
            var primarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var identicalPrimarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            var unit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(speakerArrayId));
            if (unit != null && primarySpeaker != null && identicalPrimarySpeaker != null && unit.AcousticUnitType != AcousticUnitType.Subwoofer)
            {
                var primarySpeakerProductIds = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker)
                                                                        || x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker)).ToList();
                // A choice that is neither primary nor identical primary does nothing in this
                // branch.
                var belowPrimarySpeaker = primarySpeakerProductIds.FirstOrDefault(x => x.ProductId.Equals(unit.ProductId));
                if (belowPrimarySpeaker != null)
                {
                    HandleIdenticalPrimarySpeakerUpdateForGS(uniqueMechanicalId, acousticUnitId, speakerArrayId, acousticUnits, possibleAngles, arrayAcousticUnits);
                }
            }
            else 
            {
                // proceed only If user changes the loudspeaker to be Primary Speaker or Idential Primary Speaker
                //OR in case of subwoofer, if any loudspeaker remains above and no suitable subwoofer is selected
                var isNewSubCabinetAvailable = CheckIfAnotherSubwooferAvailable(arrayAcousticUnits, acousticUnits, unit);
                if ((unit?.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker) == true ||
                     unit?.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker) == true)
                    || isNewSubCabinetAvailable)
                {
                    // The catalogue's primary speaker supplies the product and angles given to the
                    // converted subwoofers.
                    RemoveSubwoofersAboveSpeakerForGS(acousticUnitId, arrayAcousticUnits, acousticUnits, uniqueMechanicalId, primarySpeaker.ProductId);
                }
            }
        }

        /// <summary>
        /// True only when unit is of type Subwoofer and some other Subwoofer product in the
        /// catalogue has at least one placed cabinet; IdenticalSubwoofer entries are not counted.
        /// Example: choosing S1 while a cabinet holds S2 gives true.
        /// </summary>
        private static bool CheckIfAnotherSubwooferAvailable(List<ArrayAcousticUnit> arrayAcousticUnits, 
            List<AcousticUnitModel> acousticUnits, ArrayAcousticUnit unit)
        {
            var isNewSubCabinetAvailable = false;
            if (unit.AcousticUnitType.Equals(AcousticUnitType.Subwoofer))
            {
                var subwoofers = arrayAcousticUnits.Where(x => 
                    x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)
                    && !x.ProductId.Equals(unit.ProductId));
                if (subwoofers.Any())
                {
                    foreach (var sub in subwoofers)
                    {
                        var subCabinet = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(sub.ProductId));
                        if (subCabinet != null)
                        {
                            isNewSubCabinetAvailable = true;
                            break;
                        }
                    }
                }
            }

            return isNewSubCabinetAvailable;
        }

        /// <summary>
        /// Gives every cabinet on the changed cabinet's circuit the new product facing forward, and
        /// converts the subwoofers before each of them to the new product as well. All lookups use
        /// the snapshot taken before these writes, and First throws when the id is not in the list.
        /// </summary>
        private void HandleIdenticalPrimarySpeakerUpdateForGS(string uniqueMechanicalId, string acousticUnitId, string speakerArrayId, List<AcousticUnitModel> acousticUnits, IList<double> possibleAngles, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var updatedUnit = acousticUnits.First(x => x.AcousticUnitId.Equals(acousticUnitId));
            var updatedUnitsToShipping = acousticUnits.Where(x => x.CircuitId.Equals(updatedUnit.CircuitId)).ToList();
            foreach (var primarySpeaker in updatedUnitsToShipping)
            {
                _mechanicalConfigurationService.UpdateCabinetSpeakerType(primarySpeaker.AcousticUnitId, speakerArrayId, possibleAngles, uniqueMechanicalId);
                _mechanicalConfigurationService.UpdateOrientation(primarySpeaker.AcousticUnitId, uniqueMechanicalId, orientation: 1);
                RemoveSubwoofersAboveSpeakerForGS(primarySpeaker.AcousticUnitId, arrayAcousticUnits, acousticUnits, uniqueMechanicalId, speakerArrayId);
            }
        }

        /// <summary>
        /// Walks the cabinets before acousticUnitId from nearest to farthest and converts each
        /// subwoofer to primarySpeakerProductId, with that product's angles and orientation 1. It
        /// stops at the first other cabinet. Example: [S1, X, S2, S3, changed] converts S3 and S2
        /// and leaves S1. If the id is absent, TakeWhile yields every cabinet and the walk starts
        /// at the last one.
        /// </summary>
        private void RemoveSubwoofersAboveSpeakerForGS(string acousticUnitId, List<ArrayAcousticUnit> arrayAcousticUnits, List<AcousticUnitModel> acousticUnits, string uniqueMechanicalId, string primarySpeakerProductId)
        {
            var updatedAcousticUnits = acousticUnits.TakeWhile(x => !x.AcousticUnitId.Equals(acousticUnitId));
            // Angles are looked up for the product being applied, which may differ from the
            // product chosen on the changed cabinet.
            var angles = _arraySystemsService.GetPossibleAnglesForSpeaker(primarySpeakerProductId);
            var subwooferProductIds = arrayAcousticUnits
                .Where(x => x.AcousticUnitType == AcousticUnitType.Subwoofer || x.AcousticUnitType == AcousticUnitType.IdenticalSubwoofer)
                .Select(x => x.ProductId).ToHashSet();
            foreach (var unitModel in updatedAcousticUnits.Reverse())
            {
                if (subwooferProductIds.Count > 0 && subwooferProductIds.Contains(unitModel.ProductId))
                {
                    // this line is to update the loudspeaker above cabinet with the selected loudspeaker as
                    // default create/default may not change supported angles again.
                    _mechanicalConfigurationService.UpdateCabinetSpeakerType(unitModel.AcousticUnitId, primarySpeakerProductId, angles, uniqueMechanicalId);
                    _mechanicalConfigurationService.UpdateOrientation(unitModel.AcousticUnitId, uniqueMechanicalId, orientation: 1);
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Brings baseplates that depend on the array's baseplate in line after a baseplate option
        /// change, when the ground stack definition has dependent baseplates. If the definition's
        /// speaker is this array's primary speaker and the array's unit holds the dependent
        /// baseplate, each dependent entry's first baseplate is applied to the unit parented to the
        /// default speaker. Otherwise the default speaker's unit is reset to its default hardware
        /// when its current product is not among the allowed hardware.
        /// </summary>
        private void UpdateDependentBaseplate(string uniqueMechanicalId, string systemGroupArrayId,
            List<ArrayAcousticUnit> arrayAcousticUnits, string arrayId, string configuration)
        {
            // default, without manual fine tune
            var existingUniqueAcousticUnits = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
            var groundStackArray = _predictionAcousticsAPIs.GetGroundStackArray(arrayId, configuration, existingUniqueAcousticUnits);

            if (groundStackArray.DependentBasePlates != null)
            {
                var speakerName = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(arrayId);
                var dependentBaseplate = groundStackArray.DependentBasePlates;
                
                var mechanicalUnits = _arraySystemsService.GetMechanicalUnitInputToME(uniqueMechanicalId);
                // The array's own mechanical unit is the one whose ParentProductId is the array
                // id; First throws if there is none.
                var mechanicalUnit = mechanicalUnits.First(x => x.ParentProductId.Equals(arrayId));
                // No need to check down fill if array baseplate is manual and independent of loudspeaker selection.
                if (dependentBaseplate.Speaker.Equals(speakerName) && dependentBaseplate.BasePlateID.Equals(mechanicalUnit.ProductId))
                {
                    // The default speaker is the first key of DefaultBasePlates, turned from a
                    // name into an id.
                    var speakerId = _predictionAcousticsAPIs.GetArrayIDByPrimarySpeakerName(dependentBaseplate.DefaultBasePlates.Keys.FirstOrDefault());
                    foreach (var dependentBaseplateKey in dependentBaseplate.Dependents)
                    {
                        var belowBaseplate = dependentBaseplate.Dependents[dependentBaseplateKey.Key];
                        var belowBaseplateValue = belowBaseplate.Values.FirstOrDefault();
                        var basePlateProductId = belowBaseplateValue.BasePlateID;
                        var basePlateName = belowBaseplateValue.BasePlateName;
                        var mechanicalUnitModel = mechanicalUnits.FirstOrDefault(x => x.ParentProductId.Equals(speakerId));
                        // The unit is changed only while it holds the dependent baseplate id; the
                        // option change is then reported under the id returned by
                        // UpdateMechanicalUnitType.
                        if (mechanicalUnitModel != null && mechanicalUnitModel.ProductId.Equals(dependentBaseplate.BasePlateID))
                        {
                            var mechUnitId = _mechanicalConfigurationService.UpdateMechanicalUnitType(uniqueMechanicalId, speakerId, basePlateProductId);
                            _mechanicsService.HandleBasePlateOptionChange(uniqueMechanicalId, systemGroupArrayId, mechUnitId, basePlateName);
                        }
                    }
                }
                else
                {
                    // Reached when the definition's speaker differs or the array's unit holds
                    // another baseplate; the default speaker's unit is checked against the
                    // hardware allowed for that speaker.
                    var primarySpeaker = dependentBaseplate.DefaultBasePlates.Keys.FirstOrDefault();
                    var speakerId = _predictionAcousticsAPIs.GetArrayIDByPrimarySpeakerName(primarySpeaker);
                    mechanicalUnit = mechanicalUnits.First(x => x.ParentProductId.Equals(speakerId));
                    var hardware = groundStackArray.GetHardwareNames(primarySpeaker);
                    // Contains on Values compares product ids, and a match leaves the unit as it
                    // is. The reset uses the default hardware's id for the type and its name for
                    // the option change.
                    if (!hardware.HardwareCollection.Values.Contains(mechanicalUnit.ProductId))
                    {
                        _mechanicalConfigurationService.UpdateMechanicalUnitType(uniqueMechanicalId, speakerId, hardware.DefaultHardware.Value);
                        _mechanicsService.HandleBasePlateOptionChange(uniqueMechanicalId, systemGroupArrayId, mechanicalUnit.MechanicalUnitId, hardware.DefaultHardware.Key);
                        
                    }
                }
            }
        }
    }
}
