/*
 * Fills the editable Property for one row of a ground-stacked array. It covers the row's angle
 * choices and, depending on the row kind, its baseplate or speaker-type choices, plus whether the
 * control is enabled or read-only. Callers pass the whole ordered list of AcousticUnitModel rows
 * and an index. The helpers read index+1 as the unit below and index-1 and index-2 as the units
 * above, so list order drives every decision. Rows with UnitType 1 get baseplate names, and
 * UnitType 2 rows are the ones filtered as cabinets. Catalogue data comes from the four injected
 * services, and results are written into the passed Property instead of being returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PropertiesEngine;
using PredictionSystems;
using VenueSynthesisService.Interfaces;
using PredictionDTO.Mechanics;
using Utilities;
using VenueSynthesisService.Models;
using PredictionSystems.Interfaces;
using PredictionDTO;

namespace PredictionAPI.PropertiesProvider
{
    /// <summary>
    /// Keeps no state between calls apart from the injected services, so each call depends only on
    /// its arguments and what the services return.
    /// </summary>
    public class GroundStackArraySCL : IGroundStackArraySCL
    {
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        private readonly IMechanicsService _mechanicsService;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        public GroundStackArraySCL(

                IArraySystemsService arraySystemsService,
                IMechanicalConfigurationService mechanicalConfigurationService,
                IMechanicsService mechanicsService,
                IPredictionAccousticsAPIs predictionAcousticsAPIs)
        {
            _arraySystemsService = arraySystemsService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _mechanicsService = mechanicsService;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
        }

        /// <summary>
        /// Sets the cabinet's angle Value, Min, Max and PossibleValues in place. A continuous range
        /// from the array systems service takes precedence over a discrete list of speaker angles.
        /// </summary>
        public void GetCabinetAnglesForGroudStackArray(List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits
            , string systemGroupArrayId, Property arrayCabinetProperty)
        {
            // A unit whose next row is a baseplate is pinned to the fixed label "BP" and made
            // read-only, and the range and list branches below are blocked by the isAttachedToBP
            // checks.
            var isAttachedToBP = IsUnitAttachedToBP(acousticUnits[index], acousticUnits);
            if (isAttachedToBP)
            {
                arrayCabinetProperty.Value = "BP";
                arrayCabinetProperty.State = Convert.ToString(ControlState.ReadOnly);
                arrayCabinetProperty.Metadata.VariantType = "custom-range-string";
            }
            else
            {
                arrayCabinetProperty.Value = acousticUnits[index].AngleLabel;
            }
            // A null range means the product has no continuous angle range for this array, which
            // sends control to the discrete-angle branch.
            var anglesRange = _arraySystemsService.GetAnglesRangeForGroundStack(acousticUnits[index].ProductId, systemGroupArrayId, acousticUnits[index].AcousticUnitId);
            if (anglesRange != null && !isAttachedToBP)
            {
                arrayCabinetProperty.Min = anglesRange.Item1.TruncateValue();
                arrayCabinetProperty.Max = anglesRange.Item2.TruncateValue();
                // Builds every 0.1 step from Min to Max inclusive. For example, Min 0 and Max 1.5
                // give Round(15)+1 = 16 values, 0.0 through 1.5, each rounded to one decimal to
                // absorb floating-point drift from i * 0.1.
                arrayCabinetProperty.PossibleValues = Enumerable.Range(0, (int)Math.Round((arrayCabinetProperty.Max - arrayCabinetProperty.Min) / 0.1) + 1)
                    .Select(i => Math.Round((arrayCabinetProperty.Min + i * 0.1), 1))
                    .Cast<object>()
                    .ToArray();
                arrayCabinetProperty.DecimalDigits = 1;
            }
            else
            {
                //Check for available list angle
                var possibleAnglesForSpeaker = _arraySystemsService.GetPossibleAnglesForSpeaker(acousticUnits[index].ProductId);
                // Min and Max come from the unsorted list, while PossibleValues is sorted
                // ascending so the choices display in order.
                if (possibleAnglesForSpeaker.Any() && !isAttachedToBP)
                {
                    arrayCabinetProperty.Min = possibleAnglesForSpeaker.Min();
                    arrayCabinetProperty.Max = possibleAnglesForSpeaker.Max();
                    arrayCabinetProperty.PossibleValues = possibleAnglesForSpeaker.OrderBy(x => x)
                        .Cast<object>()
                        .ToArray();
                }
                // Runs in the BP case as well, so State is set again here from whatever
                // PossibleValues currently holds; a single choice yields ReadOnly, more than one
                // yields Enable.
                arrayCabinetProperty.State = (arrayCabinetProperty.PossibleValues as object[]).Count() > 1 ? Convert.ToString(ControlState.Enable) : Convert.ToString(ControlState.ReadOnly);
            }
        }

        /// <summary>
        /// Sets the display name and choice list for one row. Baseplate rows (UnitType 1) go to the
        /// baseplate path and every other row goes to the speaker-type path. cabinetNumberGS is a
        /// caller-owned counter passed by ref and advanced only for baseplates.
        /// </summary>
        public void GetSpeakerTypesForGroundStackArray(string uniqueMechanicalId, string systemGroupArrayId, List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits,
            string firstPrimaryMechanicalUnitId, string lastPrimaryMechanicalUnitId, IEnumerable<IGrouping<int, AcousticUnitModel>> subwooferGroups,
            IEnumerable<IGrouping<int, AcousticUnitModel>> casterSubwooferGroups,
            IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> secondarySpeakerGroups,
            Property arrayCabinetProperty, ref int cabinetNumberGS, string arrayId, string lastAcousticUnitId, bool isCasterAdded)
        {
            // True when this unit is the first member of any subwoofer group or caster-subwoofer
            // group.
            var allowSpeakerChange = IsSpeakerChangeAllowedForGroundStack(acousticUnits, index, subwooferGroups, casterSubwooferGroups);

            if (acousticUnits[index].UnitType.Equals(1))
            {
                var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
                arrayCabinetProperty.Value = _mechanicsService.GetBasePlateName(configuration, arrayId,
                    uniqueMechanicalId, acousticUnits[index].AcousticUnitId, out _);
                // The increment happens only on the baseplate path, so the caller's counter counts
                // baseplate rows processed across successive calls.
                cabinetNumberGS++;

                HandlePossibleValuesForBaseplate(uniqueMechanicalId, arrayId, acousticUnits[index].ProductId, acousticUnits[index].AcousticUnitId, arrayCabinetProperty, arrayAcousticUnits);
            }
            else
            {
                arrayCabinetProperty.Value = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(acousticUnits[index].ProductId);

                // Orientation 0 marks a rear-facing cabinet, and the suffix matches the " - REAR"
                // names added to the choice lists further down.
                if (acousticUnits[index].Orientation.Equals(0))
                {
                    arrayCabinetProperty.Value += " - REAR";
                }
                HandlePossibleValuesForSpeakerTypesGroundStack(arrayId, acousticUnits, index, firstPrimaryMechanicalUnitId, lastPrimaryMechanicalUnitId, arrayCabinetProperty, allowSpeakerChange, arrayAcousticUnits, lastAcousticUnitId, primarySpeakerGroups, secondarySpeakerGroups, systemGroupArrayId, isCasterAdded);
            }

        }

        /// <summary>
        /// Chooses baseplate options. When the ground-stack definition lists dependent baseplates
        /// and this unit is the matching dependent, the dependent names are used; otherwise the
        /// generic list for the parent speaker is used. With no parent product the choice is locked
        /// to the current value.
        /// </summary>
        private void HandlePossibleValuesForBaseplate(string uniqueMechanicalId, string arrayId, string productId, string mechUnitId, Property arrayCabinetProperty, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            // An empty or null parent product id means the mechanical configuration has no parent
            // for this baseplate, so the else branch keeps only the current name.
            var groundStackParentProductId = _mechanicalConfigurationService.GetParentProductId(uniqueMechanicalId, productId);
            if (!string.IsNullOrEmpty(groundStackParentProductId))
            {
                var uniqueAcousticUnitType = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
                var groundStack = _predictionAcousticsAPIs.GetGroundStackArray(arrayId, EnumHelper.GetEnumDescription(Configuration.GroundStackArray), uniqueAcousticUnitType);
                
                if (groundStack.DependentBasePlates != null)
                {
                    var dependentBasePlates = groundStack.DependentBasePlates;
                    var speaker = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(arrayId);

                    var mechanicalUnits = _mechanicalConfigurationService.GetMechanicalUnits(uniqueMechanicalId);
                    MechanicalUnitModel mechanicalUnit = mechanicalUnits.FirstOrDefault(x => x.UniqueMechanicalId.Equals(uniqueMechanicalId) && x.ParentProductId.Equals(arrayId));

                    var dependentArrayId = _predictionAcousticsAPIs.GetArrayIDByPrimarySpeakerName(dependentBasePlates.Dependents.Keys.FirstOrDefault());
                    MechanicalUnitModel dependentMechanicalUnit = mechanicalUnits.FirstOrDefault(x => x.UniqueMechanicalId.Equals(uniqueMechanicalId) && x.ParentProductId.Equals(dependentArrayId));

                    // All three must hold: the dependent definition is for this speaker, its
                    // baseplate is this array's baseplate, and the unit being edited is the
                    // dependent's mechanical unit.
                    if (dependentBasePlates.Speaker.Equals(speaker) && dependentBasePlates.BasePlateID.Equals(mechanicalUnit.ProductId) && mechUnitId.Equals(dependentMechanicalUnit.MechanicalUnitId))
                    {
                        // Each pass overwrites PossibleValues, so the result is the baseplate
                        // names of the last key in Dependents.
                        foreach (var dependents in dependentBasePlates.Dependents)
                        {
                            arrayCabinetProperty.PossibleValues = dependentBasePlates.Dependents[dependents.Key].Values.Select(x => x.BasePlateName).ToArray();
                        }
                    }
                    else
                    {
                        UpdatePossibleValuesForBaseplate(arrayCabinetProperty, groundStackParentProductId, groundStack);
                        return;
                    }                   
                }
                else
                {
                    UpdatePossibleValuesForBaseplate(arrayCabinetProperty, groundStackParentProductId, groundStack);
                    return;
                }
            }
            else
            {
                // Locks the list to a single entry, the name already set on Value by the caller.
                arrayCabinetProperty.PossibleValues = new []{ Convert.ToString(arrayCabinetProperty.Value) };
            }
        }

        /// <summary>
        /// Resolves the speaker name for speakerId and lists that speaker's baseplate names from
        /// the ground-stack definition. If the name belongs to a caster subwoofer, the first
        /// Subwoofer-type unit's name is used instead.
        /// </summary>
        private void UpdatePossibleValuesForBaseplate(Property arrayCabinetProperty, string speakerId, GroundStackArray groundStackArray)
        {
            var speaker = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(speakerId);

            // FirstOrDefault on a dictionary yields a default KeyValuePair when nothing matches,
            // so the null Key check below is the "not found" test.
            var castSubwoofer = groundStackArray.AcousticUnits.FirstOrDefault(x => x.Value.IsCasterSupported && x.Value.CasterSubwoofer.AcousticUnitName.Equals(speaker));

            if (castSubwoofer.Key != null)
            {
                speaker = groundStackArray.AcousticUnits.FirstOrDefault(x => x.Value.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).Value.AcousticUnitName;
            }

            // The baseplate lookup always uses the possibly substituted name, so a caster
            // subwoofer shows the plain subwoofer's baseplates.
            var baseplates = groundStackArray.GetBasePlates(speaker);
            arrayCabinetProperty.PossibleValues = baseplates.Select(x => x.BasePlateName).ToArray();
        }

        /// <summary>
        /// Either group kind is enough; the current unit only needs to lead one subwoofer group or
        /// one caster-subwoofer group.
        /// </summary>
        private bool IsSpeakerChangeAllowedForGroundStack(List<AcousticUnitModel> acousticUnits,
            int index, IEnumerable<IGrouping<int, AcousticUnitModel>> subwooferGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> casterSubwooferGroups)
        {
            var currentAcousticUnitId = acousticUnits[index].AcousticUnitId;
            return IsSpeakerChangeAllowed(subwooferGroups, currentAcousticUnitId) || IsSpeakerChangeAllowed(casterSubwooferGroups, currentAcousticUnitId);
        }

        private bool IsSpeakerChangeAllowed(IEnumerable<IGrouping<int, AcousticUnitModel>> groups,
            string acousticUnitId)
        {
            // Only the first member of each group counts, so later units in the same group return
            // false.
            return groups.Any(group => group.FirstOrDefault()?.AcousticUnitId == acousticUnitId);
        }

        /// <summary>
        /// Builds the speaker-type choices for a cabinet row, then applies two overrides: a lock
        /// when the unit below is a rear-facing cabinet, and a final State that enables only the
        /// first unit of its circuit.
        /// </summary>
        private void HandlePossibleValuesForSpeakerTypesGroundStack(string arrayId, List<AcousticUnitModel> acousticUnits, int index, string firstPrimaryMechanicalUnitId, 
            string lastPrimaryMechanicalUnitId, Property arrayCabinetProperty, bool allowSpeakerChange, List<ArrayAcousticUnit> arrayAcousticUnits, 
            string lastAcousticUnitId, IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> secondarySpeakerGroups, string systemGroupArrayId
            , bool isCasterAdded)
        {
            // Works on a copy of the list so the adds and RemoveAll calls below do not change the
            // caller's arrayAcousticUnits.
            List<ArrayAcousticUnit> packedMech = arrayAcousticUnits.ToList();

            // The single | means both sides are always evaluated, and since | binds tighter than
            // &&, this reads as ("last primary unit" OR "speaker change allowed") AND "not the
            // first primary unit".
            if (lastPrimaryMechanicalUnitId.Equals(acousticUnits[index].AcousticUnitId)
                    | allowSpeakerChange && !firstPrimaryMechanicalUnitId.Equals(acousticUnits[index].AcousticUnitId))
            {
                // Subwoofer and caster-subwoofer entries together form the pool of candidate
                // product ids used for the cardioid and rear checks.
                var subWoofers = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) || x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer)).ToList();
                var subWooferProductIds = subWoofers.Count > 0
                            ? subWoofers.Select(x => x.ProductId).ToList()
                            : new List<string>();

                var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
                string availableSubwooferId;
                // Also outputs the first subwoofer product id from the pool that actually appears
                // in the stack; IsRearAllowed uses it.
                var isCardioidAllowed = IsCardioidAllowed(acousticUnits, index, subWooferProductIds, out availableSubwooferId);

                bool rearAllowed =
                         _predictionAcousticsAPIs.IsRearAllowed(arrayId, configuration, availableSubwooferId);

                // Rows other than the last acoustic unit have their subwoofer options trimmed to
                // the one present in the stack. The last row can instead gain a rear entry through
                // ShowCardioidAtBottom.
                if (acousticUnits[index].AcousticUnitId != lastAcousticUnitId)
                {
                    HandlePossibleValuesForGSIfSubwooferAvailable(packedMech, acousticUnits);
                }
                else
                if (rearAllowed)
                {
                    ShowCardioidAtBottom(acousticUnits, index, packedMech, subWooferProductIds, subWoofers);
                }
                // Adds a "<subwoofer> - REAR" option whose ProductId is the unit above this one.
                // Its type depends on whether a caster is fitted, which decides whether the caster
                // filter below keeps it.
                if (rearAllowed && isCardioidAllowed)
                {
                    var cardioidSpeakerType = isCasterAdded
                        ? AcousticUnitType.CasterSubwoofer
                        : AcousticUnitType.Subwoofer;
                    var cardioiName = subWoofers
                                          .FirstOrDefault(x => x.ProductId.Equals(availableSubwooferId))
                                          .AcousticUnitName +
                                      " - REAR";
                    packedMech.Add(new ArrayAcousticUnit
                    {
                        AcousticUnitName = cardioiName,
                        AcousticUnitType = cardioidSpeakerType,
                        ProductId = acousticUnits[index - 1].ProductId
                    });
                }
                // With a caster fitted, plain Subwoofer entries are dropped and only the
                // caster-subwoofer entry matching the present rear-caster id survives. Without a
                // caster, every remaining entry is offered.
                var availableRearCasterSubwooferId = GetAvailableRearCasterSubwooferId(packedMech, acousticUnits);
                arrayCabinetProperty.PossibleValues =
                    isCasterAdded ?
                         packedMech.Where(x => x.AcousticUnitType != AcousticUnitType.Subwoofer && !(x.AcousticUnitType == AcousticUnitType.CasterSubwoofer && x.ProductId != availableRearCasterSubwooferId)).Select(x => x.AcousticUnitName).ToArray()
                         : packedMech.Select(x => x.AcousticUnitName).ToArray();

            }
            else
            {
                // primarySpeaker is the primary group keyed by this unit's circuit;
                // secondarySpeaker is the first unit of the first secondary group, if any.
                var primarySpeaker = primarySpeakerGroups.FirstOrDefault(x => x.Key.Equals(acousticUnits[index].CircuitId));
                var secondarySpeaker = secondarySpeakerGroups.FirstOrDefault()?.FirstOrDefault();

                // && binds tighter than ||, so the test is (first unit of its circuit's primary
                // group) OR (the first secondary speaker). Such units may switch among
                // non-subwoofer types.
                if (primarySpeaker != null && acousticUnits[index].AcousticUnitId.Equals(primarySpeaker.FirstOrDefault().AcousticUnitId) || (secondarySpeaker != null && acousticUnits[index].AcousticUnitId.Equals(secondarySpeaker.AcousticUnitId)))
                {
                    arrayCabinetProperty.PossibleValues = packedMech.Where(x => !x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && !x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer)).Select(x => x.AcousticUnitName).ToArray();
                }
                else
                {
                    arrayCabinetProperty.PossibleValues = new []{ Convert.ToString(arrayCabinetProperty.Value) };
                }
            }
            // The bounds check keeps index+1 valid for the last row.
            if (index < acousticUnits.Count - 1)
            {
                //NOTE: HandlePossibleValue
                if (acousticUnits[index + 1].Orientation.Equals(0)
                    && acousticUnits[index + 1].UnitType == 2)
                {
                    // When the unit below is a rear-facing cabinet (Orientation 0, UnitType 2),
                    // this row is locked to its current name, replacing any list built above.
                    arrayCabinetProperty.PossibleValues = new []{ Convert.ToString(arrayCabinetProperty.Value) };
                }
            }
            //Control State
            EnableFirstUnitOfCircuitGroup(acousticUnits, index, arrayCabinetProperty);
        }

        /// <summary>
        /// Returns true when the current cabinet sits directly above the first present subwoofer
        /// among UnitType 2 rows and is not the second of those rows.
        /// </summary>
        private static bool IsCardioidAllowed(List<AcousticUnitModel> acousticUnits, int index,
            List<string> subWooferProductIds,
            out string availableSubwooferId)
        {
            availableSubwooferId = string.Empty;
            foreach (var subwooferId in subWooferProductIds)
            {
                // Takes the first id in pool order whose product appears anywhere in the stack;
                // availableSubwooferId stays empty if none match.
                var mechanicalUnit = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(subwooferId));

                if (mechanicalUnit != null)
                {
                    availableSubwooferId = mechanicalUnit.ProductId;
                    break;
                }
            }
            return IsCurrentCabinetAboveSubwoofer(acousticUnits[index], acousticUnits, availableSubwooferId) && !IsSecondLastAcousticUnitForGS(acousticUnits[index], acousticUnits);
        }

        /// <summary>
        /// Looks only at UnitType 2 rows, so baseplates between units do not affect the check. For
        /// example, with cabinets [A, B, Sub] and current B, index 1 &lt; 2 and the next item is
        /// Sub, so this returns true.
        /// </summary>
        private static bool IsCurrentCabinetAboveSubwoofer(AcousticUnitModel acousticUnitModel, List<AcousticUnitModel> acousticUnits, string subId)
        {
            List<AcousticUnitModel> currentArrayMechanicalUnits =
                        acousticUnits.Where(x => x.UnitType.Equals(2)).ToList();
            var currIdx = currentArrayMechanicalUnits.IndexOf(acousticUnitModel);

            return currIdx < currentArrayMechanicalUnits.Count - 1 && currentArrayMechanicalUnits[currIdx + 1].ProductId.Equals(subId);
        }

        /// <summary>
        /// Returns true only when the unit is at position 1 in the UnitType 2 list, and needs at
        /// least two such rows.
        /// </summary>
        private static bool IsSecondLastAcousticUnitForGS(AcousticUnitModel acousticUnitModel, List<AcousticUnitModel> acousticUnits)
        {
            List<AcousticUnitModel> currentArrayMechanicalUnits =
                        acousticUnits.Where(x => x.UnitType.Equals(2)).ToList();

            return currentArrayMechanicalUnits.Count > 1 && acousticUnitModel.AcousticUnitId.Equals(currentArrayMechanicalUnits[1].AcousticUnitId);
        }

        /// <summary>
        /// Adds a rear subwoofer option for a row in the last two positions of the stack (index
        /// &gt; Count-3). The unit above must be a subwoofer and the unit two above must be the
        /// same product.
        /// </summary>
        private static void ShowCardioidAtBottom(List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> units, 
            List<string> subWooferProductIds, List<ArrayAcousticUnit> subWoofers)
        {
            string availableSubId;
            // With Count 5, only indexes 3 and 4 pass the first check. The order of the &&
            // operands matters because the out value is read only after IsBelowCabinetSubwoofer
            // succeeds.
            if (index > acousticUnits.Count - 3
                && IsBelowCabinetSubwoofer(acousticUnits, index, subWooferProductIds, out availableSubId)
                && acousticUnits[index - 2].ProductId.Equals(availableSubId))
            {
                var cardioiName = subWoofers.FirstOrDefault(x => x.ProductId.Equals(availableSubId)).AcousticUnitName + " - REAR";

                // Unlike the cardioid entry in the caller, this one is always typed Subwoofer.
                units.Add(new ArrayAcousticUnit
                {
                    AcousticUnitName = cardioiName,
                    AcousticUnitType = AcousticUnitType.Subwoofer,
                    ProductId = acousticUnits[index - 1].ProductId
                });
            }
        }

        /// <summary>
        /// Reports whether the unit at index-1 is one of the subwoofer products and returns that
        /// id. The caller must guarantee index &gt;= 1.
        /// </summary>
        private static bool IsBelowCabinetSubwoofer(List<AcousticUnitModel> acousticUnits, int index,
            List<string> subwooferIds, out string availableSubwooferId)
        {
            var isBelowSubwoofer = false;
            availableSubwooferId = string.Empty;
            foreach (var subwooferId in subwooferIds)
            {
                if (subwooferId.Equals(acousticUnits[index - 1].ProductId))
                {
                    isBelowSubwoofer = true;
                    availableSubwooferId = subwooferId;
                    break;
                }
            }

            return isBelowSubwoofer;
        }

        /// <summary>
        /// Trims the option list in place to the subwoofer actually present in the stack.
        /// Caster-subwoofer options are trimmed too only when that id is a rear-caster id.
        /// </summary>
        private static void HandlePossibleValuesForGSIfSubwooferAvailable(List<ArrayAcousticUnit> units, List<AcousticUnitModel> acousticUnits)
        {
            var availableSubwooferId = GetAvailableSubwoofer(units, acousticUnits);
            if (!string.IsNullOrEmpty(availableSubwooferId))
            {
                // Only Subwoofer-typed entries with a different product are removed here, so
                // caster-subwoofer entries survive unless the next check also applies.
                units.RemoveAll(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && x.ProductId != availableSubwooferId);
                if (IsRearCaster(availableSubwooferId))
                {
                    units.RemoveAll(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer) && x.ProductId != availableSubwooferId);
                }
            }
        }

        /// <summary>
        /// Scans subwoofer and caster-subwoofer options in list order and returns the first whose
        /// product id occurs in the stack, or an empty string when none do.
        /// </summary>
        private static string GetAvailableSubwoofer(List<ArrayAcousticUnit> units,
            List<AcousticUnitModel> acousticUnits)
        {
            var subWoofers = units.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) || x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer)).ToList();
            var availableSubwooferId = string.Empty;
            foreach (var sub in subWoofers)
            {
                var mechanicalUnit = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(sub.ProductId));

                if (mechanicalUnit != null)
                {
                    availableSubwooferId = sub.ProductId;
                    break;
                }
            }
            return availableSubwooferId;
        }

        /// <summary>
        /// Classification rests only on the "_RC" suffix of the product id.
        /// </summary>
        private static bool IsRearCaster(string availableSubwooferId)
        {
            return availableSubwooferId.EndsWith("_RC");
        }

        /// <summary>
        /// Returns the present subwoofer id only if it is a rear-caster id, and an empty string
        /// otherwise.
        /// </summary>
        private string GetAvailableRearCasterSubwooferId(List<ArrayAcousticUnit> units,
            List<AcousticUnitModel> acousticUnits)
        {
            var availableSubwooferId = GetAvailableSubwoofer(units, acousticUnits);

            return IsRearCaster(availableSubwooferId) ? availableSubwooferId : string.Empty;
        }

        /// <summary>
        /// IndexOf uses the list's equality comparison to locate the unit, and the index found is
        /// then used for the neighbour check.
        /// </summary>
        private static bool IsUnitAttachedToBP(AcousticUnitModel acousticUnit, List<AcousticUnitModel> acousticUnits)
        {
            var indexOfCurrentUnit = acousticUnits.IndexOf(acousticUnit);
            // The last-unit test comes first and short-circuits, so HasBasePlateBelowIt never
            // reads past the end of the list.
            return IsNotLastUnitInArray(acousticUnits, indexOfCurrentUnit)
                   && HasBasePlateBelowIt(acousticUnits, indexOfCurrentUnit);
        }

        /// <summary>
        /// UnitType 1 on the next row marks a baseplate directly below.
        /// </summary>
        private static bool HasBasePlateBelowIt(List<AcousticUnitModel> acousticUnits, int indexOfCurrentUnit)
        {
            return acousticUnits[indexOfCurrentUnit + 1].UnitType.Equals(1);
        }

        private static bool IsNotLastUnitInArray(List<AcousticUnitModel> acousticUnits, int indexOfCurrentUnit)
        {
            return indexOfCurrentUnit < acousticUnits.Count - 1;
        }

        /// <summary>
        /// Enables the control only for the earliest row in list order that shares this unit's
        /// CircuitId; every later row in the circuit becomes read-only.
        /// </summary>
        private static void EnableFirstUnitOfCircuitGroup(List<AcousticUnitModel> acousticUnits, int index,
            Property arrayCabinetProperty)
        {
            // Re-finds the unit by id, so if ids repeat, the first row with that id is the one
            // compared.
            var currentAcousticUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnits[index].AcousticUnitId));
            var firstUnitOfCuircuitGroup =  acousticUnits.FirstOrDefault(x => x.CircuitId.Equals(currentAcousticUnit.CircuitId));
            // Example: rows with circuits [1, 1, 2]; index 1 finds row 0 first for circuit 1 and
            // gets ReadOnly, while index 2 is first for circuit 2 and gets Enable.
            arrayCabinetProperty.State = firstUnitOfCuircuitGroup.AcousticUnitId.Equals(currentAcousticUnit.AcousticUnitId) 
                ? Convert.ToString(ControlState.Enable) : Convert.ToString(ControlState.ReadOnly);
        }
    }
}
