/*
 * Builds the input for the ACE prediction load-array call from stored array, loudspeaker and
 * mechanics data. GetInputForLoadArray walks the requested ids. The first time it meets a unique
 * mechanical id, it builds that id's unit relatives and array type through GetUnitsRelative and
 * ConvertToUnitsRelativeInputModel, and caches them in a dictionary that lives only for that call.
 * Each array then gets its own LoadArraysAceInput, taken from its array definition or, when there
 * is none, from its loudspeaker and system group records. Unless the configuration is a
 * distributed subwoofer system, the cached unit relatives are cloned and given that array's own
 * mute states. Amp mode and circuit-group mode are resolved per unit from the preset and
 * circuit-group records of the mechanical id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonSgfEnums;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Ucf;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;
using PredictionDTO.ArrayTemplate;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Holds nothing but injected dependencies, so every call to GetInputForLoadArray starts with a
    /// fresh cache and nothing carries over between calls.
    /// </summary>
    public class NewArrayLoaderCommonService : INewArrayLoaderCommonService
    {
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IArrayLoaderDataAccess _arrayLoaderDataAccess;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IMechanicsService _mechanicsService;

        public NewArrayLoaderCommonService(IPredictionAccousticsAPIs predictionAcousticsAPIs,
            IArrayLoaderDataAccess arrayLoaderDataAccess, ILoudspeakersDataAccess loudspeakersDataAccess,
            IMechanicsService mechanicsService)
        {
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _arrayLoaderDataAccess = arrayLoaderDataAccess;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _mechanicsService = mechanicsService;
        }

        /// <summary>
        /// Gets the array data which is required for the ACE prediction API.
        /// </summary>
        /// <param name="arrayIds">Ids of the arrays for which the data needs to fetched.</param>
        /// <returns>Loader Input needed for the ACE prediction API.</returns>
        public NewAceArraysDto GetInputForLoadArray(IEnumerable<string> arrayIds)
        {
            // Cache keyed by unique mechanical id, so the mechanics and acoustic lookups run once
            // per id rather than once per array. For example, if ids a1 and a2 both resolve to M1,
            // M1's entry is built from a1 only, and a2 reuses it.
            var mechanicallyIdenticalProperties = new Dictionary<string, MechanicalIdenticalProperties>();
            var inputForLoadArray = new NewAceArraysDto();

            try
            {
                // An empty sequence gives an empty result. A null sequence makes Any throw; the
                // catch below logs it, and the empty DTO is still returned.
                if (arrayIds.Any())
                {
                    foreach (var arrayId in arrayIds)
                    {
                        // This group rotation angle is only used by ConvertToLoadArrayInput, which
                        // adds it to the array's horizontal angle. The system-group branch ignores
                        // it and uses the group's own orientation angle instead.
                        var angle = _loudspeakersDataAccess.GetGroupRotationAngleUsingArrayId(arrayId);
                        var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(arrayId);

                        // The entry is built from whichever array with this mechanical id comes
                        // first, including that array's mute states. Later arrays rely on
                        // CloneAndUpdateMuteSoloStates to replace those states with their own.
                        if (!mechanicallyIdenticalProperties.ContainsKey(uniqueMechanicalId))
                        {
                            var identicalProperties = new MechanicalIdenticalProperties
                            {
                                UnitsRelatives = GetUnitsRelative(uniqueMechanicalId, arrayId),
                                ArrayType = _loudspeakersDataAccess.GetArrayType(uniqueMechanicalId)
                            };

                            // The entry is added before the definition check below, so both
                            // branches can index the dictionary by uniqueMechanicalId without a
                            // missing key.
                            mechanicallyIdenticalProperties.Add(uniqueMechanicalId, identicalProperties);
                        }

                        // Added array definition check to handle deleting of speakers in between of array
                        var array = _loudspeakersDataAccess.GetArrayDefinition(arrayId);
                        if (array != null)
                        {
                            var arrayInput = new NewACEArrayDTO()
                            {
                                Id = array.Id,
                                AceInput = ConvertToLoadArrayInput(mechanicallyIdenticalProperties[uniqueMechanicalId], array, angle)
                            };
                            inputForLoadArray.Arrays.Add(arrayInput);
                        }
                        else
                        // Process MELDAVEL member speaker as exception
                        {

                            // With no array definition, the id is looked up as a loudspeaker, and
                            // the output entry takes the loudspeaker's generated id rather than
                            // the requested id. If neither the loudspeaker nor its system group is
                            // found, the id adds nothing to the result.
                            var systemGroupArray = _loudspeakersDataAccess.GetLoudspeaker(arrayId);
                            if (systemGroupArray != null)
                            {
                                var systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupArray.SystemGroupId);
                                if (systemGroup != null)
                                {
                                    var arrayInput = new NewACEArrayDTO()
                                    {
                                        Id = systemGroupArray.GeneratedLoudSpeakerId,
                                        AceInput = ConvertSystemGroupArrayToLoadArrayInput(mechanicallyIdenticalProperties[uniqueMechanicalId], systemGroupArray, systemGroup)
                                    };
                                    inputForLoadArray.Arrays.Add(arrayInput);
                                }
                            }

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop early, but arrays already added stay in the result,
                // so a caller can receive a partial set without being told.
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
            return inputForLoadArray;
        }

        private LoadArraysAceInput ConvertSystemGroupArrayToLoadArrayInput(MechanicalIdenticalProperties mechanicalIdenticalProperties, LoudSpeakerDTO systemGroupArray, SystemGroupDTO systemGroup)
        {
            var configuration = systemGroup.Configuration;

            // Suspended and point-source configurations place the array at its top absolute
            // position; every other configuration uses the bottom position.
            bool useTopPosition = _predictionAcousticsAPIs.IsSuspendedSystem(configuration) || _predictionAcousticsAPIs.IsPointSourceSystem(configuration);

            // For a distributed subwoofer configuration, the cached unit relatives are passed on
            // as the same list, not cloned. Their mute states are therefore the ones set when the
            // cache entry was built.
            var isDWS = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration);

            var clonedUnitsRelatives = CloneAndUpdateMuteSoloStates(mechanicalIdenticalProperties.UnitsRelatives, systemGroupArray.GeneratedLoudSpeakerId, isDWS);

            var filtersData = _arrayLoaderDataAccess.GetFiltersDataClone(systemGroupArray.GeneratedLoudSpeakerId);


            // The horizontal angle combines the loudspeaker's own aim with the group orientation,
            // so 15 plus 30 gives 45. The vertical angle comes from the system group alone,
            // predelay is never locked here, and directivity is fixed to LineArray.
            var systemLoadArrayAceInput = new LoadArraysAceInput()
            {
                ArrayType = mechanicalIdenticalProperties.ArrayType,
                PosX = useTopPosition ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                PosY = useTopPosition ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY,
                PosZ = useTopPosition ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ,
                HAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle + systemGroup.OrientationAngle,
                VAngle = systemGroup.SystemGroupVAngle,
                RollAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerRollAngle,
                InputGain = systemGroupArray.InputGain,
                Predelay = systemGroupArray.Delay,
                LockPredelay = false,
                DirectivityMethod = "LineArray",
                UcfFilters = filtersData.Filters,
                UnitsRelatives = clonedUnitsRelatives,
                IsPatchesNeeded = systemGroupArray.IsPatchesNeeded,
                OffAxis = systemGroupArray.OffAxisAngle,
                OffAxisV = systemGroupArray.OffAxisVAngle,
                Boundary = systemGroupArray.Boundary,
                BoundaryOffset = systemGroupArray.Offset,
                AmplificationType = this.GetAmplificationType(systemGroupArray.GeneratedLoudSpeakerId),
                HornOrientation = systemGroupArray.HornOrientation
            };
            return systemLoadArrayAceInput;
        }

        /// <summary>
        /// Prepares a new load array ace input based on input new ace array dto.
        /// </summary>
        /// <param name="mechanicalIdenticalProperties">Mechanical identical properties.</param>
        /// <param name="array">Array definition array dto.</param>
        /// <returns>Load Array Ace input dto.</returns>
        private LoadArraysAceInput ConvertToLoadArrayInput(MechanicalIdenticalProperties mechanicalIdenticalProperties, ArrayDefinition array, int orientationAngle)
        {
            // When no loudspeaker matches, the null-conditional passes a null id to
            // GetSystemGroup. A null system group then leaves isDWS false, so the units are cloned
            // and muted per array.
            var systemGroupArray = _loudspeakersDataAccess.GetLoudspeaker(array.Id);
            var systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupArray?.SystemGroupId);
            var isDWS = (systemGroup != null) && _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroup.Configuration);

            var clonedUnitsRelatives = CloneAndUpdateMuteSoloStates(mechanicalIdenticalProperties.UnitsRelatives, array.Id, isDWS);

            // Position and most settings come straight from the array definition. Only HAngle is
            // offset by the group rotation angle, so an array angle of 10 with a rotation of 90
            // gives 100.
            var systemLoadArrayAceInput = new LoadArraysAceInput()
            {
                ArrayType = mechanicalIdenticalProperties.ArrayType,
                PosX = array.PosX,
                PosY = array.PosY,
                PosZ = array.PosZ,
                UnitsRelatives = clonedUnitsRelatives,
                UcfFilters = _arrayLoaderDataAccess.GetFiltersDataClone(array.Id).Filters,
                DirectivityMethod = array.DirectivityMethod,
                Boundary = array.Boundary,
                BoundaryOffset = array.BoundaryOffset,
                HAngle = array.HAngle + orientationAngle,
                VAngle = array.VAngle,
                RollAngle = array.RollAngle,
                InputGain = array.InputGain,
                LockPredelay = Convert.ToBoolean(array.LockPredelay),
                Predelay = array.Predelay,
                AmplificationType = GetAmplificationType(array.Id),
                IsPatchesNeeded = array.IsPatchesNeeded,
                HornOrientation = array.HornOrientation,
                OffAxis = array.OffAxisAngle,
                OffAxisV = array.OffAxisVAngle
            };

            return systemLoadArrayAceInput;
        }

        /// <summary>
        /// Gets the amp type
        /// </summary>
        /// <param name="id">Array Id.</param>
        /// <returns>AmplificationType.</returns>
        private AmplificationType GetAmplificationType(string id)
        {
            return _arrayLoaderDataAccess.GetAmplificationType(id);
        }

        /// <summary>
        /// Clone the unit relative and update mute states for given array id's
        /// </summary>
        /// <param name="sourceUnitsRelatives">Source unit rleative collection to be cloned</param>
        /// <param name="arrayId">Array id</param>
        /// <param name="isMeldavel">If the given array id belong to MELDAVEL system type then mutation should exclude</param>
        /// <returns>Unitrelative collection after updating masterbypass and solo values</returns>
        private IList<UnitsRelativeInput> CloneAndUpdateMuteSoloStates(IList<UnitsRelativeInput> sourceUnitsRelatives, string arrayId, bool isMeldavel)
        {
            //For MELDAVEL mutations are not required as it should be based on group mute
            if (isMeldavel)
            {
                // Returns the caller's list itself, so any later change to it also shows in the
                // cache entry and in every other array that shares the mechanical id.
                return sourceUnitsRelatives;
            }

            // Mute states are looked up for this array id only; a null result leaves every unit
            // unmuted.
            var acSpeakerCabinetStates = _loudspeakersDataAccess.GetCabinetsMuteSoloState(arrayId);
            var cabinets = new List<UnitsRelativeInput>();

            foreach (var unitsRelative in sourceUnitsRelatives)
            {
                //create copy for each units rleative for processing master bypass, based on system type
                UnitsRelativeInput clonedUnit = (UnitsRelativeInput)unitsRelative.Clone();

                //update mute for each units rleative based on master bypass states
                var acSpeakerCabinet = acSpeakerCabinetStates?.FirstOrDefault(c => c.UnitRelativeId == clonedUnit.Id);
                // A unit with no matching state is forced to unmuted instead of keeping the cached
                // value. For example, with sources A and B and only A muted in the states, A comes
                // out muted and B unmuted.
                if (acSpeakerCabinet != null)
                {
                    clonedUnit.IsMute = acSpeakerCabinet.IsMute;
                }
                else
                {
                    clonedUnit.IsMute = false;
                }

                cabinets.Add(clonedUnit);
            }
            return cabinets;
        }

        private IList<UnitsRelativeInput> GetUnitsRelative(string uniqueMechanicalId, string systemGroupArrayId)
        {
            // Resolves the loudspeaker, then its system group, with no null checks. A missing
            // record throws here, and the catch in GetInputForLoadArray then ends that whole call.
            var systemGroup = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            var systemGroupDetails = _loudspeakersDataAccess.GetSystemGroup(systemGroup.SystemGroupId);
            var systemGroupConfig = systemGroupDetails.Configuration;
            var acousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroupDetails.LoudSpeakerSystemId, systemGroupConfig);
            // These states belong to the array that created the cache entry.
            // CloneAndUpdateMuteSoloStates overwrites them per array, except in the distributed
            // subwoofer case.
            var acousticSpeakerCabinetStates = _loudspeakersDataAccess.GetCabinetsMuteSoloState(systemGroupArrayId);
            IList<UnitsRelativeInput> unitsRelatives = new List<UnitsRelativeInput>();

            //Mechanics output is throws the units relative details based on the order bottom to top, it should send top to bottom
            var unitsRelativeAcoustics = _mechanicsService.GetUnitRelativesAcoustics(uniqueMechanicalId).OrderBy(x => x.Position).ToList();
            foreach (var unitRelativeFromMech in unitsRelativeAcoustics)
            {
                unitsRelatives.Add(
                    this.ConvertToUnitsRelativeInputModel(unitRelativeFromMech, systemGroupConfig, acousticUnits, acousticSpeakerCabinetStates));
            }

            return unitsRelatives;
        }

        /// <summary>
        /// Converts the unit relative to unit relative input model.
        /// </summary>
        /// <param name="unitRelative">Unit relative dto.</param>
        /// <returns>Unit relatives input.</returns>
        private UnitsRelativeInput ConvertToUnitsRelativeInputModel(UnitsRelativeAcoustics unitRelative,
            string configuration,
            List<ArrayAcousticUnit> arrayAcousticUnits, List<AcousticUnitMuteSoloStateModel> cabinetStates)
        {
            var isSubwoofer = false;
            // A whole subwoofer configuration marks every unit as a subwoofer. Otherwise the first
            // acoustic unit with the same product id decides, and Control units count as
            // subwoofers too. A product id with no matching acoustic unit gives false.
            if (configuration == Utilities.EnumHelper.GetEnumDescription(Configuration.SuspendedSubwooferArray) ||
                configuration == Utilities.EnumHelper.GetEnumDescription(Configuration.DistributedSubwooferArray))
            {
                isSubwoofer = true;
            }
            else
            {
                isSubwoofer = arrayAcousticUnits.FirstOrDefault(x => x.ProductId == unitRelative.ProductId)?.AcousticUnitType == AcousticUnitType.Subwoofer
                    || arrayAcousticUnits.FirstOrDefault(x => x.ProductId == unitRelative.ProductId)?.AcousticUnitType == AcousticUnitType.Control;
            }

            // The unit's Type is passed as the value these helpers match against a record's
            // ProductId. Each helper fetches the preset and circuit-group records of the
            // mechanical id on its own, so every unit fetches them twice.
            var unitAmpMode = this.GetAmpMode(unitRelative.Type, unitRelative.UniqueMechanicalId);
            var unitCGMode = this.GetCGMode(unitRelative.Type, unitRelative.UniqueMechanicalId);

            // Rear units get _REAR appended to the preset, so preset P with IsRear converting to
            // true becomes P_REAR. IsMute falls back to false when no cabinet state matches the
            // unit id.
            var unitsRelativeInput = new UnitsRelativeInput()
            {
                Id = unitRelative.Id,
                Type = unitRelative.ProductId,
                PosX = unitRelative.PosX,
                PosY = unitRelative.PosY,
                PosZ = unitRelative.PosZ,
                HAngle = unitRelative.HAngle,
                VAngle = unitRelative.VAngle,
                RollAngle = unitRelative.RollAngle,
                ABC = unitRelative.Abc,
                Cgroup = unitRelative.Cgroup,
                Delay = unitRelative.Delay,
                Gain = unitRelative.Gain,
                AmplificationMode = unitAmpMode,
                Preset = Convert.ToBoolean(unitRelative.IsRear) ? unitRelative.Preset + "_REAR" : unitRelative.Preset,
                IsSubwoofer = isSubwoofer,
                IsRear = Convert.ToBoolean(unitRelative.IsRear),
                CGMode = unitCGMode,
                AcousticalCenterX = unitRelative.AcousticalCenterX,
                AcousticalCenterY = unitRelative.AcousticalCenterY,
                AcousticalCenterZ = unitRelative.AcousticalCenterZ,
                OffAxis = unitRelative.OffAxis,
                OffAxisV = unitRelative.OffAxisV,
                IsMute = cabinetStates?.FirstOrDefault(c => c.UnitRelativeId == unitRelative.Id)?.IsMute ?? false
            };

            return unitsRelativeInput;
        }

        private AmplificationMode GetAmpMode(string arrayId, string uniqueMechanicalId)
        {
            // Unknown is returned when no record matches the product id, or when the matching
            // record's mode is null or empty. Otherwise the text goes through
            // EnumHelper.GetValueFromDescription.
            AmplificationMode amplificationMode = AmplificationMode.Unknown;
            var allPresetsAndCircuitGroups = _arrayLoaderDataAccess.GetPresetAndCircuitGroupUsingUniqueMechId(uniqueMechanicalId);
            var presetsAndCircuitGroup = allPresetsAndCircuitGroups.FirstOrDefault(x => x.ProductId.Equals(arrayId));

            if (presetsAndCircuitGroup != null)
            {
                string ampMode = presetsAndCircuitGroup.AmplificationMode;
                if (!String.IsNullOrEmpty(ampMode))
                {
                    amplificationMode = Utilities.EnumHelper.GetValueFromDescription<AmplificationMode>(ampMode);
                }
            }

            return amplificationMode;
        }

        private CGMode GetCGMode(string arrayId, string uniqueMechanicalId)
        {
            // Follows the same steps as GetAmpMode but reads the CircuitGrouping text. Unknown
            // stands when no record matches or the text is null or empty.
            CGMode cGMode = CGMode.Unknown;
            var allPresetsAndCircuitGroups = _arrayLoaderDataAccess.GetPresetAndCircuitGroupUsingUniqueMechId(uniqueMechanicalId);
            var presetsAndCircuitGroup = allPresetsAndCircuitGroups.FirstOrDefault(x => x.ProductId.Equals(arrayId));

            if (presetsAndCircuitGroup != null)
            {
                string circuitGroupMode = presetsAndCircuitGroup.CircuitGrouping;
                if (!String.IsNullOrEmpty(circuitGroupMode))
                {
                    cGMode = Utilities.EnumHelper.GetValueFromDescription<CGMode>(circuitGroupMode);
                }
            }

            return cGMode;
        }
    }
}
