/*
 * Applies a loudspeaker property edit for one array by handing it to a processor chosen by the
 * property key, then carries out the follow-up work that the processor's output asks for.
 * PropertyChangedTransaction is the entry point: edits that need mechanical (ME) data go to
 * FetchAndUpdateMEData, which either handles a cabinet-count change or fetches ME data for each
 * unique mechanical id. Once that succeeds, acoustic-unit edits also update circuits and cabinet
 * display names. Circuit-grouping edits rebuild or rework circuit information, reapply cabinet
 * gains and fire a grouping-changed event. The class also builds cabinet-section rows, reads gains
 * for display and forwards several queries; its only state is the injected services.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Property;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Factory;
using VenueSynthesisService.Interfaces;
using static Utilities.PredictionLogger;
using static Utilities.StatusCheck;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    public class LoudSpeakerPropertiesService : ILoudSpeakerPropertiesService
    {
        /// <summary>
        /// Injected collaborators, set once in the constructor with no null checks; every method
        /// delegates its real work to them.
        /// </summary>
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IMechanicsService _mechanicsService;
        private readonly ILoudSpeakerGroupPropertyFactory _loudSpeakerGroupPropertyFactory;
        private readonly IPredictionEvents _predictionEvents;
        private readonly IProbesService _probesService;
        private readonly IPredictionAccousticsAPIs _predictionAccousticsAPIs;


        public LoudSpeakerPropertiesService(IArraySystemsService arraySystemsService,
            IMechanicsService mechanicsService,
            ILoudSpeakerGroupPropertyFactory loudSpeakerGroupPropertyFactory,
            IPredictionEvents predictionEvents,
            IProbesService probesService,
            IPredictionAccousticsAPIs predictionAccousticsAPIs)
        {
            _arraySystemsService = arraySystemsService;
            _mechanicsService = mechanicsService;
            _loudSpeakerGroupPropertyFactory = loudSpeakerGroupPropertyFactory;
            _predictionEvents = predictionEvents;
            _probesService = probesService;
            _predictionAccousticsAPIs = predictionAccousticsAPIs;
        }

        /// <summary>
        /// Returns Failure when the factory has no processor for the key, when the ME follow-up
        /// fails, or when any step throws, because the exception is logged and the initial Failure
        /// status is returned; the out parameter may still hold whatever the processor set before
        /// the throw.
        /// </summary>
        public Status PropertyChangedTransaction(string systemGroupArrayId,
            KeyValuePair<string, string> property,
            out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            loudSpeakerPropertyUpdateOutParam = null;
            var propertyUpdateStatus = Status.Failure;

            try
            {
                var loudSpeakerGroupPropertyProcessor = _loudSpeakerGroupPropertyFactory.GetPropertyServiceFactory(property.Key);
                if (loudSpeakerGroupPropertyProcessor != null)
                {
                    loudSpeakerGroupPropertyProcessor.UpdateProperty(systemGroupArrayId, property, out loudSpeakerPropertyUpdateOutParam);
                    // The mechanical id is resolved before branching because both the ME path and
                    // the circuit-grouping path need it.
                    var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);

                    if (loudSpeakerPropertyUpdateOutParam != null && loudSpeakerPropertyUpdateOutParam.IsMEDataRequired)
                    {
                        // The current Failure status is passed in and is returned unchanged if the
                        // ME work does not succeed.
                        propertyUpdateStatus = FetchAndUpdateMEData(systemGroupArrayId, uniqueMechanicalId, property, loudSpeakerPropertyUpdateOutParam, propertyUpdateStatus);
                    }
                    else
                    {
                        // Circuit-grouping work only runs on the path without ME data; on the ME
                        // path, acoustic-unit keys get their own circuit handling instead.
                        if (CircuitGroupingUpdated(property))
                        {
                            HandleCircuitGroupingChange(systemGroupArrayId, uniqueMechanicalId, property.Key);
                        }
                        propertyUpdateStatus = Status.Success;
                    }
                }
            }
            catch (System.Exception exception)
            {
                Error(exception, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return propertyUpdateStatus;
        }

        private Status FetchAndUpdateMEData(string systemGroupArrayId, string uniqueMechanicalId, KeyValuePair<string, string> property, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, Status propertyUpdateStatus)
        {
            // Cabinet-count keys go straight to the mechanics service; every other key fetches ME
            // data once per unique mechanical id among the impacted arrays.
            var impactedSystemGroupArrayIds = loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds;
            if (property.Key.Equals("totalCabinets") || property.Key.Equals("totalCabinetsGroupLevel"))
            {
                propertyUpdateStatus = HandleCabinetCountUpdate(systemGroupArrayId, property.Value, impactedSystemGroupArrayIds);
            }
            else
            {
                var status = Status.Failure;
                bool isAnyFetchFailed = false;
                var uniqueMechIdArrayIdsPairs = _mechanicsService.GetUniqueMechIdArrayIdsPairs(impactedSystemGroupArrayIds);
                bool isCabinetAngleUpdate = IsCabinetAngleUpdate(property);
                // Each call receives all array ids that share one mechanical id, plus the first of
                // them. A single failure sets isAnyFetchFailed for good, so with two mechanical
                // ids where the first fails and the second succeeds, status ends as Success but
                // the method still returns the incoming Failure.
                foreach (var arrayIdsPairs in uniqueMechIdArrayIdsPairs)
                {
                    status = _mechanicsService.FetchAndUpdateMEData(arrayIdsPairs.Value, arrayIdsPairs.Value.FirstOrDefault(), arrayIdsPairs.Key, property, isCabinetAngleUpdate, false);
                    isAnyFetchFailed |= !status.IsSuccess();
                }

                // Circuit and display-name updates run only after the mechanical data has been
                // fetched successfully for every mechanical id.
                if (status.IsSuccess() && !isAnyFetchFailed)
                {
                    // Only keys that start with the acoustic-unit prefix change circuits or
                    // display names after the fetch; other ME keys just report success.
                    if (property.Key.StartsWith("acousticunit_"))
                    {
                        UpdateCircuitOnSpeakerTypeChange(impactedSystemGroupArrayIds, uniqueMechanicalId, property);
                        UpdateCabinetDisplayNamesAfterMESuccess(impactedSystemGroupArrayIds, property);
                    }

                    propertyUpdateStatus = Status.Success;
                }
            }
            return propertyUpdateStatus;
        }

        /// <summary>
        /// Ordinal, case-sensitive substring test, so any key containing "SpeakerAngle" is treated
        /// as a cabinet angle edit.
        /// </summary>
        private bool IsCabinetAngleUpdate(KeyValuePair<string, string> property)
        {
            return property.Key.Contains("SpeakerAngle");
        }

        /// <summary>
        /// Converts the mechanics service's boolean result into a Status; the value string is
        /// passed on unparsed.
        /// </summary>
        public Status HandleCabinetCountUpdate(string systemGroupArrayId, string propertyValue, List<string> impactedSystemGroupArrayIds)
        {
            Status status;
            if (!_mechanicsService.HandleCabinetCountUpdate(systemGroupArrayId, impactedSystemGroupArrayIds, propertyValue))
            {
                status = Status.Failure;
            }
            else
            {
                status = Status.Success;
            }
            return status;
        }

        private static bool CircuitGroupingUpdated(KeyValuePair<string, string> property)
        {
            return property.Key.Contains("CircuitGrouping");
        }

        /// <summary>
        /// Without custom grouping, circuits are recomputed and the gains read afterwards are
        /// reapplied. With custom grouping, only the units behind the edited key are regrouped and
        /// the gains read before the change are restored. Both branches then notify every array in
        /// the same group.
        /// </summary>
        private void HandleCircuitGroupingChange(string systemGroupArrayId, string uniqueMechanicalId, string propertyKey)
        {
            var isCustomCircuitGrouping = _arraySystemsService.HasCustomCircuitGrouping(uniqueMechanicalId);
            var systemGroupArrayIds = _arraySystemsService.GetAllSameGroupArrayIds(systemGroupArrayId);
            if (!isCustomCircuitGrouping)
            {
                UpdateCircuits(uniqueMechanicalId, systemGroupArrayId);
            }
            else
            {
                UpdateCircuitInformationOnGroupingChange(uniqueMechanicalId, systemGroupArrayId, propertyKey);
            }
            _predictionEvents.FireCircuitGroupingChangedEvent(this, new CircuitChangedEventArgs() { SystemGroupArrayIds = systemGroupArrayIds });
        }

        private void UpdateCircuitInformationOnGroupingChange(string uniqueMechanicalId, string systemGroupArrayId, string propertyKey)
        {
            //Need to collect existing Relative gain of an array along with attenuation value
            var unitRelativeModels = _arraySystemsService.GetGainForUnits(uniqueMechanicalId);

            //Need to update circuit grouping for already existing acoustic units
            var selectedProductIds = GetSelectedProductIds(systemGroupArrayId, propertyKey);

            _arraySystemsService.UpdateCircuitInformationOnGroupingChange(uniqueMechanicalId, systemGroupArrayId, selectedProductIds);
            _arraySystemsService.UpdateCabinetGain(uniqueMechanicalId, unitRelativeModels);
        }

        /// <summary>
        /// Maps the grouping key to the product ids of the matching acoustic unit types in the
        /// array's configuration; a key outside the three cases leaves the list empty.
        /// </summary>
        private List<string> GetSelectedProductIds(string systemGroupArrayId, string propertyKey)
        {
            var selectedProductIds = new List<string>();

            //Need to collect existing mechanical array information to get selective acoustic units
            var systemGroup = _arraySystemsService.GetSystemGroupForLoudSpeaker(systemGroupArrayId);
            var acousticUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);

            switch (propertyKey)
            {
                case "PrimarySpeakerCircuitGrouping":
                    {
                        // The first unit of the type is taken, and its ProductId is read without a
                        // null check, so the configuration is expected to contain such a unit.
                        var primaryUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
                        selectedProductIds.Add(primaryUnit.ProductId);

                        var leftRightSpeakerInfo = acousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

                        // If a Primary Speaker is only added , then bring identical Primary Unit which is at Left Right Speaker Type
                        if (leftRightSpeakerInfo != null)
                            selectedProductIds.Add(leftRightSpeakerInfo.ProductId);
                        break;
                    }
                case "SecondarySpeakerCircuitGrouping":
                    {
                        var secondaryUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
                        selectedProductIds.Add(secondaryUnit.ProductId);
                        break;
                    }
                case "SubwooferCircuitGrouping":
                    {
                        var subwooferUnit = acousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
                        selectedProductIds.Add(subwooferUnit.ProductId);
                        break;
                    }
            }

            return selectedProductIds;
        }

        /// <summary>
        /// The key is expected to hold the unit and the property type separated by a space:
        /// "acousticunit_2 SpeakerType" splits into "acousticunit_2" and "SpeakerType". A value
        /// containing " - REAR" marks the new type as rear.
        /// </summary>
        private void UpdateCircuitOnSpeakerTypeChange(List<string> systemGroupArrayIds, string uniqueMechanicalId, KeyValuePair<string, string> property)
        {
            var isRearSpeakerType = property.Value.Contains(" - REAR");
            var acousticUnitType = property.Key.Split(' ')[0];
            var propertyType = property.Key.Split(' ')[1];

            if (propertyType.Equals("SpeakerType") && acousticUnitType.StartsWith("acousticunit_"))
            {
                var unitRelativeModels = _arraySystemsService.GetGainForUnits(uniqueMechanicalId);

                // Only the first impacted array id drives the circuit update, while the event
                // below carries all impacted ids.
                _arraySystemsService.UpdateCircuitInformationOnSpeakerTypeChange(systemGroupArrayIds.FirstOrDefault(), uniqueMechanicalId, acousticUnitType, isRearSpeakerType);
                _arraySystemsService.UpdateCabinetGain(uniqueMechanicalId, unitRelativeModels);
                _predictionEvents.FireCircuitGroupingChangedEvent(this, new CircuitChangedEventArgs() { SystemGroupArrayIds = systemGroupArrayIds });
            }
        }

        private void UpdateCabinetDisplayNamesAfterMESuccess(List<string> impactedSystemGroupArrayIds, KeyValuePair<string, string> property)
        {
            _arraySystemsService.UpdateCabinetDisplayNamesOnSpeakerTypeChange(impactedSystemGroupArrayIds);
        }

        /// <summary>
        /// Gains are read after UpdateCircuitInformation, so the values reapplied are the ones
        /// present once the circuits have been recomputed.
        /// </summary>
        private void UpdateCircuits(string uniqueMechanicalId, string systemGroupArrayId)
        {
            _arraySystemsService.UpdateCircuitInformation(uniqueMechanicalId, systemGroupArrayId);
            var unitRelativeModels = _arraySystemsService.GetGainForUnits(uniqueMechanicalId);
            _arraySystemsService.UpdateCabinetGain(uniqueMechanicalId, unitRelativeModels);
        }

        /// <summary>
        /// Looks up the response entry whose MechanicalUnitId equals the id of the acoustic unit at
        /// index; Value is that entry's gain, or null when there is none. ControlVisibility is
        /// false for the first entry in each circuit grouping and true for later entries: with
        /// entries A, B, C in groupings 1, 1, 2, A and C get false and B gets true.
        /// </summary>
        public PropertyDataModel GetCabinetGain(List<AcousticUnitModel> acousticUnits, List<UnitRelativeResponseDTO> unitRelativeResponseDTOs, int index)
        {
            var propertyDataModel = new PropertyDataModel();
            var currentUnit = unitRelativeResponseDTOs.FirstOrDefault(x => x.MechanicalUnitId != null && x.MechanicalUnitId.Equals(acousticUnits[index].AcousticUnitId));

            propertyDataModel.Value = currentUnit?.Gain;

            var firstInstance = unitRelativeResponseDTOs.FirstOrDefault(x => x.CircuitGrouping.Equals(currentUnit?.CircuitGrouping));
            propertyDataModel.ControlVisibility = !(firstInstance == currentUnit);
            return propertyDataModel;
        }

        public void AddMechanicalUnitsForCabinetSection(List<AcousticUnitModel> acousticUnits,
            List<MechanicalUnitModel> mechanicalUnits,
            List<ArrayAcousticUnit> arrayAcousticUnits,
            string arrayId,
            bool isSuspendedorPointSource)
        {
            // Suspended and point-source arrays get each mechanical unit placed just before the
            // first unit with its parent product id. With list [P] and mechanical units m1 and m2
            // under P, m1 goes to 0, giving [m1, P], and m2 goes to P's new index 1, giving [m1,
            // m2, P].
            if (isSuspendedorPointSource)
            {
                foreach (var mechanicalModel in mechanicalUnits)
                {
                    var parentProductId = mechanicalModel.ParentProductId;
                    var index = acousticUnits.IndexOf(acousticUnits.FirstOrDefault(x => x.ProductId.Equals(parentProductId)));

                    acousticUnits.Insert(index, new AcousticUnitModel() { AcousticUnitId = mechanicalModel.MechanicalUnitId, AngleLabel = mechanicalModel.AngleLabel, ProductId = mechanicalModel.ProductId, UnitType = mechanicalModel.UnitType, Orientation = 1 });
                }
            }
            else
            {
                // Other arrays place each mechanical unit right after the last unit with its
                // parent product id. When the parent is the array itself and an identical primary
                // speaker exists, the later of the two positions is used.
                var identicalPrimarySpeaker = arrayAcousticUnits.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
                foreach (var mechanicalModel in mechanicalUnits)
                {
                    List<int> indexes = new List<int>();
                    var parentProductId = mechanicalModel.ParentProductId;

                    var parentUnit = acousticUnits.LastOrDefault(x => x.ProductId.Equals(parentProductId));
                    if (parentUnit != null)
                        indexes.Add(acousticUnits.IndexOf(parentUnit));

                    if (parentProductId.Equals(arrayId) && identicalPrimarySpeaker != null)
                    {
                        var identicalParentUnit = acousticUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                        if (identicalParentUnit != null)
                            indexes.Add(acousticUnits.IndexOf(identicalParentUnit));
                    }

                    // Because the parent stays at the same index, later children of the same
                    // parent are inserted in front of earlier ones, as long as their ProductId
                    // differs from the parent's: [P, X] becomes [P, m1, X] and then [P, m2, m1,
                    // X].
                    acousticUnits.Insert(indexes.Max() + 1, new AcousticUnitModel() { AcousticUnitId = mechanicalModel.MechanicalUnitId, AngleLabel = mechanicalModel.AngleLabel, ProductId = mechanicalModel.ProductId, UnitType = mechanicalModel.UnitType, Orientation = 1 });
                }
            }
        }

        public ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds)
        {
            return _arraySystemsService.GetArraysData(systemGroupArrayIds);
        }

        public string GetSystemGroupId(string systemGroupArrayId)
        {
            return _mechanicsService.GetSystemGroupId(systemGroupArrayId);
        }

        public void RemoveProbesTransaction(List<string> systemGroupArrayIds)
        {
            // Removes all probes on the given arrays, passing false for the service's flag.
            _probesService.RemoveAllProbesOnArrayTransaction(systemGroupArrayIds, false);
        }

        public List<SystemGroupDTO> GetSystemGroups(string systemGroupArrayId)
        {
            // Resolves the owning system group id first, then returns the list that
            // GetSystemGroupsClone gives for that single id.
            var systemGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
            return _arraySystemsService.GetSystemGroupsClone(new List<string> { systemGroupId });
        }
    }
}
