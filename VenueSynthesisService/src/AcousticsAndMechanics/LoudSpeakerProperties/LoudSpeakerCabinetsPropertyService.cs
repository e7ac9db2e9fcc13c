/*
 * Applies one loudspeaker property change, given as a key/value pair, to the arrays of a system
 * group and reports which arrays it touched. UpdateProperty works out the target array id and the
 * bare property name from the key or the asset id. Cabinet count keys only collect the affected
 * array ids. Every other key is sent, under a lock shared by all instances, to a handler for
 * speaker type, gain, angle, orientation or delay. Gain and delay handlers write each value first
 * through the array systems service and then into the loader's local array DTO collection. The ids
 * each handler returns are copied into the out parameter built by the loudspeaker rule.
 */
using CommonSgfEnums;
using PredictionDTO.Property;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    /// <summary>
    /// Apart from its injected collaborators, the only state is the static lock object at the end
    /// of the class.
    /// </summary>
    public class LoudSpeakerCabinetsPropertyService : ILoudSpeakerCabinetsPropertyService, ILoudSpeakerGroupPropertyProcessor
    {
        private readonly IArraySystemsService _arraySystemsService;
        private readonly INewArrayLoaderService _newArrayLoaderService;
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        private readonly ISCLUpdate _sclUpdate;
        private readonly IPredictionAccousticsAPIs _predictionAccousticsAPIs;
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly IMechanicsService _mechanicsService;

        public LoudSpeakerCabinetsPropertyService(IArraySystemsService arraySystemsService, IMechanicalConfigurationService mechanicalConfigurationService, ISCLUpdate sclUpdate, IPredictionAccousticsAPIs predictionAccousticsAPIs, ILoudSpeakerRule loudSpeakerRule,INewArrayLoaderService newArrayLoaderService, IMechanicsService mechanicsService)
        {
            _arraySystemsService = arraySystemsService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _sclUpdate = sclUpdate;
            _predictionAccousticsAPIs = predictionAccousticsAPIs;
            _loudSpeakerRule = loudSpeakerRule;
            _newArrayLoaderService = newArrayLoaderService;
            _mechanicsService = mechanicsService;
        }

        /// <summary>
        /// A key that starts with "a_" holds the array id as its first space-separated token and
        /// the property name as its last, e.g. "a_7 CabinetGain" gives array id "a_7" and name
        /// "CabinetGain". Any other key is used as the name itself, and the array id comes from the
        /// asset id, where an "sg_" group id resolves to the first array in that group.
        /// </summary>
        public void UpdateProperty(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            List<string> arrayIds;

            var systemGroupArrayId = property.Key.StartsWith("a_")?property.Key.Split(' ')[0]: assetId.StartsWith("sg_") ? _loudSpeakerRule.GetFirstArrayIdInSystemGroup(assetId) : assetId; // SystemArrayId is same as SystemGroupArrayId in case of single Array

            // Only the count branch uses this trimmed name. HandleArrayCabinetProperties splits
            // the full key again, so any other key needs at least two space-separated tokens.
            var propertyKey = property.Key.StartsWith("a_") ? property.Key.Split(' ').Last() : property.Key;

            // Both count keys only decide which array ids are reported. No count is written on
            // this path.
            if (propertyKey.Equals("totalCabinets") || propertyKey.Equals("totalCabinetsGroupLevel"))
            {
                arrayIds = UpdateCabinetsCount(systemGroupArrayId, property.Value, propertyKey);
            }
            else
            {
                arrayIds = HandleArrayCabinetProperties(systemGroupArrayId, property);
            }


            // The rule fills the out parameter first. Its impacted ids are then replaced by the
            // list computed above, so whatever the rule put there is lost.
            _loudSpeakerRule.GetPropertyUpdateOutParam(assetId, property, out loudSpeakerPropertyUpdateOutParam);
            loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds = arrayIds;
        }

        private List<string> UpdateCabinetsCount(string systemGroupArrayId, string value, string propertyKey)
        {
            // A group-level count change, or any array that is not MELDAVEL, affects the whole group. A
            // per-array change on a MELDAVEL array affects only the arrays linked to it by symmetry.
            // This method only collects ids and writes no count.
            var arrayIds = propertyKey.Equals("totalCabinetsGroupLevel")||!_arraySystemsService.IsMeldavel(systemGroupArrayId) ? _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId) : _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(systemGroupArrayId);
           
            return arrayIds;
        }

        /// <summary>
        /// Token 0 of the key becomes the unit id passed to the handlers, and token 1 chooses the
        /// handler. A key with only one token makes index 1 throw IndexOutOfRangeException. A
        /// second token that matches none of the six cases leaves the list empty, so no array is
        /// reported.
        /// </summary>
        private List<string> HandleArrayCabinetProperties(string systemGroupArrayId, KeyValuePair<string, string> property)
        {
            var arrayIds = new List<string>();

            // The lock object is static, so property updates are serialized across every instance
            // of this service. Each handler finishes its reads and writes of mechanics and DTO
            // state before the next one starts.
            lock (anglesLockedObject)
            {
                var splitProperty = property.Key.Split(' ');
                var unitId = splitProperty[0];
                var keyProperty = splitProperty[1];


                const string speakerType = "SpeakerType";
                const string cabinetGain = "CabinetGain";
                const string meldavelCabinetGain = "MeldavelCabinetGain";
                const string spekaerAngle = "SpeakerAngle";
                const string cabinetDirection = "CabinetDirection";
                const string cabinetDelay = "CabinetDelay";
                switch (keyProperty)
                {
                    case speakerType:
                        arrayIds = HandleSpeakerTypeChange(systemGroupArrayId, property, unitId);
                        break;
                    case cabinetGain:
                        arrayIds = HandleCabinetGainChange(systemGroupArrayId, property, unitId);
                        break;
                    case meldavelCabinetGain:
                        arrayIds = HandleMeldavelCabinetGainChange(property, unitId);
                        break;
                    case spekaerAngle:
                        arrayIds = UpdateLinkedArraysCabinetAngles(systemGroupArrayId, unitId, property.Value);
                        break;
                    case cabinetDirection:
                        arrayIds= HandleCabinetDirectionChange(unitId, property.Value);
                        break;
                    case cabinetDelay:
                        arrayIds = HandleCabinetDelayChange(unitId, property.Value);
                        break;
                        
                }
            }

            return arrayIds;
        }

        /// <summary>
        /// The unit id is comma separated, and its first part is used as the array id in place of
        /// the one UpdateProperty resolved. The orientation is set on the array's own mechanics
        /// and, if there is one, on the symmetrical unit of its linked array. The result holds one
        /// id, or two when a linked array exists.
        /// </summary>
        private List<string> HandleCabinetDirectionChange(string unitId, string propertyValue)
        {
            var splitSystemId = unitId.Split(",");
            var systemGroupArrayId = splitSystemId[0];
            // Only the exact value "R" maps to 0. Every other value, including lower-case "r" or
            // an empty string, maps to 1.
            var cascadeDirection = propertyValue.Equals("R") ? 0 : 1;
            // For example, unit id "arr1,unit_4" gives "acousticunit_4". The last comma part must
            // contain an underscore, or index 1 throws.
            var unitRelativeId = "acousticunit_" + splitSystemId.Last().Split('_')[1];
            var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            _mechanicalConfigurationService.UpdateOrientation(unitRelativeId, uniqueMechanicalId!, cascadeDirection);
            var impactedArrayIds = new List<string>() { systemGroupArrayId };
            var linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(systemGroupArrayId);
            if (!string.IsNullOrEmpty(linkedArrayId))
            {
                impactedArrayIds.Add(linkedArrayId);
                var linkedUniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(linkedArrayId);
                // The linked array's unit is found through its own mechanical id, so the mirrored
                // unit can have a different relative id from the source unit.
                var linkedUnitRelativeId = _loudSpeakerRule.GetSymmetricalUnitForMeldavel(linkedUniqueMechanicalId!, unitRelativeId);
                _mechanicalConfigurationService.UpdateOrientation(linkedUnitRelativeId, linkedUniqueMechanicalId!, cascadeDirection);
            }
            return impactedArrayIds;
        }
        /// <summary>
        /// Takes the array id and the relative unit id from the comma-separated unit id. The source
        /// array is always the first impacted id, and the linked array follows it when present.
        /// </summary>
        private List<string> HandleCabinetDelayChange(string unitId, string propertyValue)
        {
            var splitSystemId = unitId.Split(",");
            var systemGroupArrayId = splitSystemId[0];
            var unitRelativeId = splitSystemId.Last();
            var impactedArrayIds = new List<string>();
            var propertyDoubleValue = Convert.ToDouble(propertyValue);
            impactedArrayIds.Add(systemGroupArrayId);
            var systemArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
            SubWooferOrientation meldavelOrientation = _arraySystemsService.GetMeldavelOrientation(systemGroupArrayId);
            // Multi-array groups and whip-driven MELDAVEL set the delay on every unit in the array.
            // Only a single array that is not whip-driven gets a per-unit delay.
            if (systemArrayIds.Count > 1|| meldavelOrientation.Equals(SubWooferOrientation.Column))
            {
                UpdateCabinetDelayInDBAndLocalDto(systemGroupArrayId, propertyDoubleValue);
            }
            else
            {
                UpdateCabinetDelayInDBAndLocalDto(systemGroupArrayId, unitRelativeId, propertyDoubleValue);
            }
            // The linked array always gets the delay on all of its units, whichever branch ran
            // above.
            var linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(systemGroupArrayId);
            if (!string.IsNullOrEmpty(linkedArrayId))
            {
                impactedArrayIds.Add(linkedArrayId);
                UpdateCabinetDelayInDBAndLocalDto(linkedArrayId, propertyDoubleValue);
            }
            return impactedArrayIds;
        }
        
        /// <summary>
        /// Per-unit overload. The array systems service is updated before the local DTO collection,
        /// so an exception from the service leaves the local copy untouched.
        /// </summary>
        private void UpdateCabinetDelayInDBAndLocalDto(string systemGroupArrayId, string unitRelativeId, double cabinetDelay)
        {
            _arraySystemsService.UpdateCabinetDelay(unitRelativeId, systemGroupArrayId, cabinetDelay);
            _newArrayLoaderService.UpdateCabinetDelayInLocalArrayDTOCollection(systemGroupArrayId, unitRelativeId, cabinetDelay);
        }
        /// <summary>
        /// All-units overload. It uses the same service-then-local order for every unit of one
        /// array.
        /// </summary>
        private void UpdateCabinetDelayInDBAndLocalDto(string systemGroupArrayId, double cabinetDelay)
        {
            _arraySystemsService.UpdateCabinetDelayforAllUnits(systemGroupArrayId, cabinetDelay);
            _newArrayLoaderService.UpdateCabinetDelayForAllUnitsInLocalArrayDTOCollection(systemGroupArrayId, cabinetDelay);
        }
        /// <summary>
        /// For example, unit id "a_7" gives relative id "uRel_7"; the id must contain an
        /// underscore. The same unit in every array of the group gets the gain, and that whole
        /// group list is returned as impacted.
        /// </summary>
        private List<string> HandleCabinetGainChange(string systemGroupArrayId, KeyValuePair<string, string> property, string unitId)
        {
            var relativeUnitId = "uRel_" + unitId.Split('_')[1];
            var gainValue = Convert.ToDouble(property.Value);
            var arrayIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
            UpdateCabinetGainInDBAndLocalDto(arrayIds, relativeUnitId, gainValue);
            return arrayIds;
        }

        /// <summary>
        /// Follows the same branch rule as the delay handler: multi-array groups or Column
        /// orientation set every unit, and a single array otherwise sets only the one unit. The
        /// linked array always gets the gain on all units. Unlike the other gain handler, it takes
        /// the array id from the unit id and ignores the one UpdateProperty resolved.
        /// </summary>
        private List<string> HandleMeldavelCabinetGainChange(KeyValuePair<string, string> property, string unitId)
        {
            var impactedArrayIds = new List<string>();
            var splitUnitId = unitId.Split(",");
            var systemGroupArrayId = splitUnitId[0];
            var relativeUnitId = splitUnitId.Last();
            var meldavelGainValue = Convert.ToDouble(property.Value);
            impactedArrayIds.Add(systemGroupArrayId);
            var systemArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
            SubWooferOrientation meldavelOrientation = _arraySystemsService.GetMeldavelOrientation(systemGroupArrayId);
            if (systemArrayIds.Count > 1 || meldavelOrientation.Equals(SubWooferOrientation.Column))
            {
                UpdateCabinetGainInDBAndLocalDto(systemGroupArrayId, meldavelGainValue);
            }
            else
            {
                UpdateCabinetGainInDBAndLocalDto(systemGroupArrayId, relativeUnitId, meldavelGainValue);
            }
            var linkedArrayId = _loudSpeakerRule.GetOnlyLinkedArrayId(systemGroupArrayId);
            if (!string.IsNullOrEmpty(linkedArrayId))
            {
                impactedArrayIds.Add(linkedArrayId);
                UpdateCabinetGainInDBAndLocalDto(linkedArrayId, meldavelGainValue);
            }
            return impactedArrayIds;
        }
        /// <summary>
        /// Group overload. It updates one relative unit across several arrays at once, both in the
        /// service and in the local collection.
        /// </summary>
        private void UpdateCabinetGainInDBAndLocalDto(List<string> systemGroupArrayIds, string unitRelativeId, double cabinetGain)
        {
            _arraySystemsService.UpdateCabinetGain(systemGroupArrayIds, unitRelativeId, cabinetGain);
            _newArrayLoaderService.UpdateCabinetGainInLocalArrayDTOCollection(systemGroupArrayIds, unitRelativeId, cabinetGain);
        }
        /// <summary>
        /// Single-unit overload. It uses the MELDAVEL-specific service call, while the local
        /// collection uses the same per-unit update as the group overload.
        /// </summary>
        private void UpdateCabinetGainInDBAndLocalDto(string systemGroupArrayId, string unitRelativeId, double cabinetGain)
        {
            _arraySystemsService.UpdateCabinetGainForMeldavel(systemGroupArrayId, unitRelativeId, cabinetGain);
            _newArrayLoaderService.UpdateCabinetGainInLocalArrayDTOCollection(systemGroupArrayId, unitRelativeId, cabinetGain);
        }
        /// <summary>
        /// All-units overload, used for multi-array groups, Column orientation and linked arrays.
        /// </summary>
        private void UpdateCabinetGainInDBAndLocalDto(string systemGroupArrayId, double cabinetGain)
        {
            _arraySystemsService.UpdateCabinetGainForAllUnits(systemGroupArrayId, cabinetGain);
            _newArrayLoaderService.UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(systemGroupArrayId, cabinetGain);
        }

        /// <summary>
        /// The mechanical id, the configuration string and the suspended flag are read before
        /// branching, so all three handlers get the same inputs.
        /// </summary>
        private List<string> HandleSpeakerTypeChange(string systemGroupArrayId, KeyValuePair<string, string> property, string unitId)
        {
            List<string> arrayIds;
            var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            var configuration = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            var isSuspendedSystem = _predictionAccousticsAPIs.IsSuspendedSystem(configuration);

            // This check runs before the generic suspended check. A configuration equal to the
            // SuspendedSubwooferArray description therefore never reaches the suspended handler,
            // even if IsSuspendedSystem is true for it. Any configuration that is neither goes to
            // the ground-stacked handler.
            if (configuration.Equals(EnumHelper.GetEnumDescription(Configuration.SuspendedSubwooferArray)))
            {
                arrayIds = _sclUpdate.HandleSpeakerTypeChangesForSuspendedSubwoofer(unitId, property.Value,
                     systemGroupArrayId, uniqueMechanicalId!, configuration);
            }
            else if (isSuspendedSystem)
            {
                arrayIds = _sclUpdate.HandleSpeakerTypeChangesForSuspended(unitId, property.Value, 
                    systemGroupArrayId,uniqueMechanicalId!,configuration);
            }
            else
            {
                arrayIds = _sclUpdate.HandleSpeakerTypeChangesForGroundStacked(unitId, property.Value,
                     systemGroupArrayId, uniqueMechanicalId!, configuration);
            }

            return arrayIds;
        }

        /// <summary>
        /// The unit id prefix decides the target: "acousticunit_" ids set a cabinet angle, and any
        /// other id sets a mechanical unit angle. Only the mechanics of one array are changed, but
        /// every array in its group is reported as impacted.
        /// </summary>
        private List<string> UpdateLinkedArraysCabinetAngles(string loudspeakerId, string unitId, string value)
        {
            var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(loudspeakerId);
            if (unitId.StartsWith("acousticunit_"))
            {
                _mechanicalConfigurationService.UpdateCabinetAngles(unitId, Convert.ToDouble(value), uniqueMechanicalId);
            }
            else
            {
                UpdateBasePlateAngle(Convert.ToDouble(value), uniqueMechanicalId, unitId);
            }
           
            return _arraySystemsService.GetAllSameGroupArrayIds(loudspeakerId);
        }

        /// <summary>
        /// Public, so a caller that uses it directly runs it without holding the shared lock.
        /// </summary>
        public void UpdateBasePlateAngle(double value, string uniqueMechanicalId, string mechUnitId)
        {
            _mechanicalConfigurationService.UpdateMechanicalUnitAngles(mechUnitId, value, uniqueMechanicalId);
        }

        /// <summary>
        /// Static, so one lock serves all instances in the process.
        /// </summary>
        private static object anglesLockedObject = new();
    }
}
