/*
 * Fills in the property control for one cabinet position in a suspended loudspeaker array: either
 * its angle cell or its speaker-type cell. Both public methods take the ordered list of units in
 * the array and the index of the unit being edited. They change the passed Property in place,
 * setting Value, State, Min, Max and PossibleValues. Catalogue, configuration, pin-position,
 * rear-permission and name lookups go to the three injected services. Everything else is decided
 * by inspecting the unit at index and its neighbour at index - 1, and later writes to State
 * replace earlier ones.
 */
using PropertiesEngine;
using PredictionDTO.Mechanics;
using PredictionSystems;
using VenueSynthesisService.Interfaces;
using PredictionSystems.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    public class SuspendedArraySCL : ISuspendedArraySCL
    {
        /// <summary>
        /// Supplies possible angles, array ids and configuration strings keyed by the system group
        /// array id.
        /// </summary>
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMechanicsService _mechanicsService;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;

        public SuspendedArraySCL(IArraySystemsService arraySystemsService, IPredictionAccousticsAPIs predictionAcousticsAPIs, IMechanicsService mechanicsService)
        {
            _arraySystemsService = arraySystemsService;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _mechanicsService = mechanicsService;
        }

        /// <summary>
        /// Example: index 0 becomes "AF" and index 3 after a mechanical unit at index 2 becomes
        /// "DF", both with the custom-range-string variant. A rear unit, or a unit right after one,
        /// gets 0. Other units take their AngleLabel. The index must be valid for acousticUnits.
        /// </summary>
        public void GetCabinetAnglesForSuspendedArray(List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, string systemGroupArrayId, Property arrayCabinetProperty)
        {
            var isMechanical = false;
            var isCardioid = false;
            // Because index != 0 is checked first, IsAttachedtoMechanicalUnit and
            // IsCardioidOrPartOfCardioid never read acousticUnits[-1].
            if (index != 0 && !IsAttachedtoMechanicalUnit(acousticUnits, index))
            {
                isCardioid = IsCardioidOrPartOfCardioid(acousticUnits, index);
                if (isCardioid)
                {
                    arrayCabinetProperty.Value = 0;
                }
                else
                {
                    arrayCabinetProperty.Value = acousticUnits[index].AngleLabel!;
                    // The first unit whose product matches the array's downfill or center speaker
                    // counts as mechanical, so the first clause of the range test below skips it.
                    isMechanical = IsTopBox(acousticUnits[index], acousticUnits, arrayAcousticUnits);
                    if (isMechanical)
                    {
                        // This Disable is only provisional, because the last line of the method
                        // recomputes State from PossibleValues.
                        arrayCabinetProperty.State = Convert.ToString(ControlState.Disable);
                    }
                }
            }
            else
            {
                isMechanical = true;
                arrayCabinetProperty.Value = index == 0 ? "AF" : "DF";
                arrayCabinetProperty.Metadata.VariantType = "custom-range-string";
                arrayCabinetProperty.State = Convert.ToString(ControlState.Disable);
            }

            var angles = _arraySystemsService.GetPossibleAnglesForSpeaker(acousticUnits[index].ProductId);            

            var downfill = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Speaker));
            var center = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CenterSpeaker));

            var id = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);

            var isPinLocationAvailable = _predictionAcousticsAPIs.IsConfigurablePinPosition(id, configuration);

            // A unit directly below a catalogue subwoofer, on an array without configurable pin
            // position, is left without an angle range.
            var isRearAvailable = index != 0 && IsBelowSubwoofer(acousticUnits[index - 1].ProductId, arrayAcousticUnits) && !isPinLocationAvailable;            

            // The range is applied in three cases. The first is a non-mechanical unit with angles.
            // The second is an array that has both a downfill and a center speaker, where this
            // cell is not an AF/DF cell. The third is a configurable pin position with angles,
            // where this cell is not an AF/DF cell. The inner check still needs angles, so the
            // second case with no angles changes nothing.
            if ((angles.Any() && !isMechanical) || (downfill != null && center != null && !arrayCabinetProperty.Metadata.VariantType.Equals("custom-range-string")) || (angles.Any() && !arrayCabinetProperty.Metadata.VariantType.Equals("custom-range-string") && isPinLocationAvailable))
            {
                if (!isCardioid && !isRearAvailable && angles.Any())
                {
                    arrayCabinetProperty.Min = angles.Min();
                    arrayCabinetProperty.Max = angles.Max();
                    arrayCabinetProperty.PossibleValues = angles.Cast<object>().ToArray();
                }
            }
            // Example: angles {0, 1, 2} leave three possible values and give Enable. If
            // PossibleValues was not set above, its existing content decides the state.
            arrayCabinetProperty.State = arrayCabinetProperty.PossibleValues.Count() > 1 ? Convert.ToString(ControlState.Enable) : Convert.ToString(ControlState.Disable);
        }

        private bool IsAttachedtoMechanicalUnit(List<AcousticUnitModel> acousticUnits, int index)
        {
            // The caller must ensure index >= 1.
            return acousticUnits[index - 1].UnitType.Equals(UnitType.Mechanical);
        }

        private static bool IsBelowSubwoofer(string productId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var subWoofer = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(productId));
            // Returns false when the product id is not in the array catalogue, or when its first
            // catalogue entry is not a subwoofer.
            return subWoofer?.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) ?? false; ;
        }

        /// <summary>
        /// A mechanical unit only gets a downfill name as Value and returns early, leaving
        /// PossibleValues and State untouched. Every other unit gets its primary speaker name, with
        /// a " - REAR" suffix when rear-oriented, followed by its selectable names and enable
        /// state.
        /// </summary>
        public void GetSpeakerTypesForSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits,
            string firstPrimaryMechanicalUnitId, string lastPrimaryMechanicalUnitId, IEnumerable<IGrouping<Int32, AcousticUnitModel>> subwooferGroups, IEnumerable<IGrouping<Int32, AcousticUnitModel>> casterSubwooferGroups,
            IEnumerable<IGrouping<Int32, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<Int32, AcousticUnitModel>> secondarySpeakerGroups, Property arrayCabinetProperty, string arrayId, bool isCasterAdded)
        {
            if (IsMechanicalUnit(acousticUnits, index))
            {
                var acousticUnitType = _mechanicsService.GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
                var speakerName = _predictionAcousticsAPIs.GetDownfillName(arrayId, "Suspended Array", acousticUnitType, acousticUnits[index].ProductId);
                arrayCabinetProperty.Value = speakerName;                
                return;
            }

            // This is true when the unit is the first member of any subwoofer group or caster
            // subwoofer group.
            var allowSpeakerChange = IsSpeakerChangeAllowedForSuspendedArray(acousticUnits, index, subwooferGroups, casterSubwooferGroups);
            arrayCabinetProperty.Value = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(acousticUnits[index].ProductId);
            
            if (acousticUnits[index].Orientation.Equals(Orientation.Rear))
            {
                arrayCabinetProperty.Value += " - REAR";
            }           
            HandlePossibleValuesForSpeakerTypesSuspended(arrayId, systemGroupArrayId, acousticUnits, index, firstPrimaryMechanicalUnitId, lastPrimaryMechanicalUnitId, arrayCabinetProperty, allowSpeakerChange, arrayAcousticUnits, primarySpeakerGroups, secondarySpeakerGroups, isCasterAdded);
        }

        private bool IsCardioidOrPartOfCardioid(List<AcousticUnitModel> acousticUnits, int index)
        {            
            // The unit counts when it is rear-facing itself or sits directly after a rear-facing
            // unit, which requires index >= 1.
            return acousticUnits[index].Orientation.Equals(Orientation.Rear) ? true : acousticUnits[index - 1].Orientation.Equals(Orientation.Rear);                    
        }

        private static bool IsMechanicalUnit(List<AcousticUnitModel> acousticUnits, int index)
        {
            return acousticUnits[index].UnitType.Equals(UnitType.Mechanical);
        }

        private static bool IsSpeakerChangeAllowedForSuspendedArray(List<AcousticUnitModel> mechanicalUnits, int index,
            IEnumerable<IGrouping<Int32, AcousticUnitModel>> subwooferGroups, IEnumerable<IGrouping<Int32, AcousticUnitModel>> casterSubwooferGroups)
        {
            var acousticUnitId = mechanicalUnits[index].AcousticUnitId;
            return IsSpeakerChangeAllowed(subwooferGroups, acousticUnitId) || IsSpeakerChangeAllowed(casterSubwooferGroups, acousticUnitId);
        }

        private static bool IsSpeakerChangeAllowed(IEnumerable<IGrouping<int, AcousticUnitModel>> groups, string acousticUnitId)
        {
            // Only the first element of each group is compared, and an empty group gives null,
            // which never matches a non-null id.
            return groups.Any(group => group.FirstOrDefault()?.AcousticUnitId == acousticUnitId);
        }

        /// <summary>
        /// There are two branches. The first covers the first primary speaker or a subwoofer group
        /// head, unless it is the last primary speaker while no secondary groups exist; it offers
        /// the whole catalogue. The second offers speaker choices only to circuit-group heads and
        /// otherwise locks the current value.
        /// </summary>
        private void HandlePossibleValuesForSpeakerTypesSuspended(string arrayId, string systemGroupArrayId, List<AcousticUnitModel> acousticUnits, int index,
            string firstPrimaryMechanicalUnitId, string lastPrimaryMechanicalUnitId, Property arrayCabinetProperty, bool allowSpeakerChange,
            List<ArrayAcousticUnit> arrayAcousticUnits,
            IEnumerable<IGrouping<Int32, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<Int32, AcousticUnitModel>> secondarySpeakerGroups, bool isCasterAdded)
        {
            string identity = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            // The catalogue is copied so that adding the synthetic rear entry does not grow the
            // caller's list.
            var possibleAcousticUnits = arrayAcousticUnits.ToList();
            // The non-short-circuit | evaluates both operands.
            if ((IsFirstPrimarySpeaker(acousticUnits, index, firstPrimaryMechanicalUnitId) | allowSpeakerChange) && (!IsLastPrimarySpeaker(acousticUnits, index, lastPrimaryMechanicalUnitId) || secondarySpeakerGroups.Any()))
            {
                var subwooferAcousticUnits = arrayAcousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).ToList();
                var subWooferProductIds = subwooferAcousticUnits.Count > 0 ? subwooferAcousticUnits.Select(x => x.ProductId).ToList() : new List<string>();
                // A rear option needs all of the following: a previous cabinet that is a catalogue
                // subwoofer, this cabinet not being second-last among acoustic units, and the
                // service allowing rear for that subwoofer.
                if (IsNotFirstCabinet(index) && IsPreviousCabinetSubwoofer(acousticUnits, index, subWooferProductIds, out var availableSubwooferId) &&
                    !IsSecondLastCabinet(acousticUnits, index) && !string.IsNullOrEmpty(availableSubwooferId) && _predictionAcousticsAPIs.IsRearAllowed(arrayId, identity, availableSubwooferId))
                {
                    // FirstOrDefault finds a match here because availableSubwooferId was taken
                    // from this same subwoofer list.
                    var rearSubwooferName = subwooferAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(availableSubwooferId)).AcousticUnitName + " - REAR";
                    // The previous unit's ProductId equals availableSubwooferId, so the rear entry
                    // shares the subwoofer's product.
                    possibleAcousticUnits.Add(new ArrayAcousticUnit { AcousticUnitName = rearSubwooferName, AcousticUnitType = AcousticUnitType.Subwoofer,ProductId = acousticUnits[index-1].ProductId });
                }
                // With a caster added, subwoofer entries, including the synthetic rear one, are
                // dropped as well as mechanical ones.
                arrayCabinetProperty.PossibleValues = isCasterAdded ? possibleAcousticUnits.Where(x => !x.AcousticUnitType.Equals(AcousticUnitType.Mechanical) && !x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).Select(x => x.AcousticUnitName).ToArray()
                                                        : possibleAcousticUnits.Where(x => !x.AcousticUnitType.Equals(AcousticUnitType.Mechanical)).Select(x => x.AcousticUnitName).ToArray();
            }
            else
            {
                var primary = primarySpeakerGroups.FirstOrDefault(x => x.Key.Equals(acousticUnits[index].CircuitId));
                var secondary = secondarySpeakerGroups.FirstOrDefault()?.FirstOrDefault();
                var downfill = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Speaker));
                var center = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CenterSpeaker));
                // Since && binds tighter than ||, the test is (A && B) || C. A is not being in the
                // first primary circuit group, or the array having both a downfill and a center
                // speaker. B is being the first unit of its own primary circuit group. C is being
                // the first unit of the first secondary group.
                if ((!acousticUnits[index].CircuitId.Equals(primarySpeakerGroups.FirstOrDefault().Key) || (downfill != null && center != null)) && (primary != null && acousticUnits[index].AcousticUnitId.Equals(primary.FirstOrDefault().AcousticUnitId)) || (secondary != null && acousticUnits[index].AcousticUnitId.Equals(secondary.AcousticUnitId)))
                {
                    arrayCabinetProperty.PossibleValues = possibleAcousticUnits.Where(x => !x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer) && !x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer)).Select(x => x.AcousticUnitName).ToArray();
                }
                else
                {
                    // Any other unit can only keep the value it already has.
                    arrayCabinetProperty.PossibleValues = new[] { Convert.ToString(arrayCabinetProperty.Value) };                    
                }
            }
            if (index != 0)
            {
                // A unit right after a rear unit is locked to its current value, overriding both
                // branches above.
                if (acousticUnits[index - 1].Orientation.Equals(Orientation.Rear))
                {
                    arrayCabinetProperty.PossibleValues = new[] { Convert.ToString(arrayCabinetProperty.Value) };                    
                }
            }
            
            // State is set last, so it replaces any state set earlier on this path.
            EnableFirstUnitOfCircuitGroup(acousticUnits, index, arrayCabinetProperty);
        }

        private static bool IsSecondLastCabinet(List<AcousticUnitModel> acousticUnits, int index)
        {
            // Only acoustic units are counted, but index positions the whole list. Example: with 5
            // acoustic units, index 3 returns true.
            return index == acousticUnits.Count(x => x.UnitType.Equals(UnitType.Acoustic)) - 2;
        }

        private static bool IsPreviousCabinetSubwoofer(List<AcousticUnitModel> acousticUnits, int index, List<string> subWooferProductIds, out string availableSubwooferId)
        {
            var isSubwoofer = false;
            availableSubwooferId = string.Empty;
            // This scans the catalogue's subwoofer product ids and stops at the first one equal to
            // the previous unit's product. The out value stays empty when there is no match.
            for (int i = 0; i < subWooferProductIds.Count; i++)
            {
                if (subWooferProductIds[i].Equals(acousticUnits[index - 1].ProductId))
                {
                    isSubwoofer = true;
                    availableSubwooferId = subWooferProductIds[i];
                    break;
                }
            }

            return isSubwoofer;
        }

        private static bool IsNotFirstCabinet(int index)
        {
            return index != 0;
        }

        private static bool IsLastPrimarySpeaker(List<AcousticUnitModel> acousticUnits, int index, string lastPrimaryMechanicalUnitId)
        {
            return lastPrimaryMechanicalUnitId.Equals(acousticUnits[index].AcousticUnitId);
        }

        private static bool IsFirstPrimarySpeaker(List<AcousticUnitModel> acousticUnits, int index, string firstPrimaryMechanicalUnitId)
        {
            return firstPrimaryMechanicalUnitId.Equals(acousticUnits[index].AcousticUnitId);
        }

        private static void EnableFirstUnitOfCircuitGroup(List<AcousticUnitModel> acousticUnits, int index, Property arrayCabinetProperty)
        {
            // Uses the first unit with the same AcousticUnitId, normally the unit at index itself.
            var currentAcousticUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitId.Equals(acousticUnits[index].AcousticUnitId));
            // The first unit in list order that shares the circuit id gets Enable, and all later
            // members of that circuit get Disable.
            var firstUnitOfCircuitGroup = acousticUnits.FirstOrDefault(x => x.CircuitId.Equals(currentAcousticUnit.CircuitId));
            arrayCabinetProperty.State = firstUnitOfCircuitGroup.AcousticUnitId.Equals(currentAcousticUnit.AcousticUnitId)
                ? Convert.ToString(ControlState.Enable)
                : Convert.ToString(ControlState.Disable);
        }

        /// <summary>
        /// Only the first Speaker and the first CenterSpeaker catalogue products are considered.
        /// The given unit is the top box when it is the earliest unit using either product. An
        /// array with neither always returns false.
        /// </summary>
        public bool IsTopBox(AcousticUnitModel mechanicalUnitModel, List<AcousticUnitModel> acousticUnits, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var downfill = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Speaker));
            var center = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CenterSpeaker));

            var topBoxProductIds = new HashSet<string>();
            if (downfill != null) topBoxProductIds.Add(downfill.ProductId);
            if (center != null) topBoxProductIds.Add(center.ProductId);

            var topBox = acousticUnits.FirstOrDefault(x => topBoxProductIds.Contains(x.ProductId));

            return topBox != null && topBox.AcousticUnitId.Equals(mechanicalUnitModel.AcousticUnitId);
        }
    }
}
