/*
 * Fills one cabinet row of a suspended subwoofer array in a property panel: the angle control in
 * one method and the speaker-type dropdown in the other, each for the unit at a given index. Index
 * 0 is always shown read-only, as "AF" for the angle. For later units, angle choices come from the
 * product's allowed angles. Speaker choices come from the array's units, can gain a REAR entry,
 * and are narrowed to one powered sub type when caster subwoofer groups exist. The speaker type is
 * made read-only unless the unit heads a primary or caster group.
 */
using PredictionDTO.Mechanics;
using PropertiesEngine;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using VenueSynthesisService.Interfaces;

namespace PredictionAPI.PropertiesProvider
{
    public class SuspendedSubwooferArraySCL : ISuspendedSubwooferArraySCL
    {
        #region Instance Level State

        private readonly IArraySystemsService _arraySystemsService;
        ///<Summary>
        /// Constructor
        ///</Summary>
        public SuspendedSubwooferArraySCL(IArraySystemsService arraySystemsService,
                                          IPredictionAccousticsAPIs predictionAcousticsAPIs)
        {
            _arraySystemsService = arraySystemsService;
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
        }
        #endregion
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;

        /// <summary>
        /// Index 0 shows "AF" as a custom-range string. Other indexes show the unit's angle label.
        /// Min, Max and the choices are replaced only for a non-cardioid unit after index 0 whose
        /// product has angles. The final State is set from the count of possible values. For
        /// example, angles {0, 2, 4} give Min 0, Max 4, three choices and Editable.
        /// </summary>
        public void GetCabinetAnglesForSuspendedSubArray(List<AcousticUnitModel> acousticUnits, int index, List<ArrayAcousticUnit> arrayAcousticUnits, Property arrayCabinetProperty)
        {
            var IsSeparator = false;
            var IsCardioid = false;
            if (index != 0)
            {
                IsCardioid = IsCardioidOrPartOfCardioid(acousticUnits, index);
                if (IsCardioid)
                {
                    arrayCabinetProperty.Value = 0;
                }
                arrayCabinetProperty.Value = acousticUnits[index].AngleLabel;
            }
            else
            {
                IsSeparator = true;
                arrayCabinetProperty.Value = "AF";
                arrayCabinetProperty.Metadata.VariantType = "custom-range-string";
                arrayCabinetProperty.State = Convert.ToString(ControlState.ReadOnly);
            }
            var orientations = _arraySystemsService.GetPossibleAnglesForSpeaker(acousticUnits[index].ProductId);
            if (orientations.Any() && !IsSeparator && !IsCardioid)
            {
                arrayCabinetProperty.Min = orientations.Min();
                arrayCabinetProperty.Max = orientations.Max();
                arrayCabinetProperty.PossibleValues = orientations.Cast<object>().ToArray();
            }
            arrayCabinetProperty.State = arrayCabinetProperty.PossibleValues.Count() > 1 ? Convert.ToString(ControlState.Editable) : Convert.ToString(ControlState.ReadOnly);
        }

        /// <summary>
        /// A unit counts as cardioid if it faces rear or the unit just before it does. For example,
        /// units [front, rear, front] at index 2 return true because index 1 faces rear. The caller
        /// only calls this for index 1 or higher, so index - 1 is in range.
        /// </summary>
        private bool IsCardioidOrPartOfCardioid(List<AcousticUnitModel> acousticUnits, int index)
        {
            if (!acousticUnits[index].Orientation.Equals((int)Orientation.Rear))
            {
                return acousticUnits[index - 1].Orientation.Equals((int)Orientation.Rear);
            }
            return true;
        }

        /// <summary>
        /// The shown value is the primary speaker name for the unit's product, with " - REAR" added
        /// when the unit faces rear. The choices are built from a copy, so the added rear entry
        /// never changes the caller's list. When caster groups exist, only PoweredSpeakerPMAdjSub
        /// names remain, which drops the RearIndividual entry. The read-only check at the end
        /// applies to every index.
        /// </summary>
        public void GetSpeakerTypesForSuspendedSubArray(
            string arrayId,
            string systemGroupArrayId,
            List<AcousticUnitModel> acousticUnits,
            int index,
            List<ArrayAcousticUnit> arrayAcousticUnits,
            string firstPrimaryAcousticUnitId,
            Property arrayCabinetProperty,
            IEnumerable<IGrouping<int, AcousticUnitModel>> primarySpeakerGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> casterSubwooferGroups)
        {
            arrayCabinetProperty.Value = _predictionAcousticsAPIs.GetPrimarySpeakerNameByArrayID(acousticUnits[index].ProductId);
            if (index == 0)
            {
                arrayCabinetProperty.State = Convert.ToString(ControlState.ReadOnly);
            }
            else
            {
                if (acousticUnits[index].Orientation.Equals((int)Orientation.Rear))
                {
                    arrayCabinetProperty.Value = arrayCabinetProperty.Value + " - REAR";
                }
                var arrayAcousticUnitsCopy = arrayAcousticUnits.ToList();
                var mechanicalConfigurationType = _arraySystemsService.GetConfiguration(systemGroupArrayId);
                if (_predictionAcousticsAPIs.IsRearAllowed(arrayId, mechanicalConfigurationType, arrayId))
                {
                    var arrayCollection = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PassiveSpeaker));
                    var rearAcousticUnitName = arrayCollection.AcousticUnitName + " - REAR";
                    // The rear choice is named after the first passive speaker in the array and
                    // tied to this unit's product.
                    arrayAcousticUnitsCopy.Add(new ArrayAcousticUnit { AcousticUnitName = rearAcousticUnitName, AcousticUnitType = AcousticUnitType.RearIndividual, ProductId = acousticUnits[index].ProductId });
                }
                if (casterSubwooferGroups.Any())
                {
                    arrayCabinetProperty.PossibleValues =  arrayAcousticUnitsCopy.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.PoweredSpeakerPMAdjSub)).Select(y => y.AcousticUnitName).ToArray();
                }
                else
                {
                    arrayCabinetProperty.PossibleValues = arrayAcousticUnitsCopy.Select(x => x.AcousticUnitName).ToArray();
                }
            }
            if (!IsSpeakerChangeAllowedForSuspendedSubwooferArray(acousticUnits, index, primarySpeakerGroups, casterSubwooferGroups))
            {
                arrayCabinetProperty.State = Convert.ToString(ControlState.ReadOnly);
            }
        }

        /// <summary>
        /// A change is allowed only when the unit is the first member of some primary group or some
        /// caster group.
        /// </summary>
        private static bool IsSpeakerChangeAllowedForSuspendedSubwooferArray(List<AcousticUnitModel> mechanicalUnits, int index, IEnumerable<IGrouping<int, AcousticUnitModel>> subwooferGroups, IEnumerable<IGrouping<int, AcousticUnitModel>> casterSubwooferGroups)
        {
            var acousticUnitId=mechanicalUnits[index].AcousticUnitId;
            return IsSpeakerChangeAllowed(subwooferGroups, acousticUnitId) || IsSpeakerChangeAllowed(casterSubwooferGroups, acousticUnitId);
        }

        /// <summary>
        /// Only the first unit of each group is compared, and an empty group yields null and never
        /// matches.
        /// </summary>
        private static bool IsSpeakerChangeAllowed(IEnumerable<IGrouping<int, AcousticUnitModel>> subwooferGroups, string acousticUnitId)
        {
            var hasAccess = false;
            foreach (var subwooferArrayGroup in subwooferGroups)
            {
                    if (acousticUnitId.Equals(subwooferArrayGroup.FirstOrDefault()?.AcousticUnitId))
                    {
                        hasAccess = true;
                        break;
                    }
            }
            return hasAccess;
        }
    }
}
