using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Property;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSystems.Models;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties
{
    public class SubWooferPropertyService : ISubWooferPropertyService, ILoudSpeakerGroupPropertyProcessor
    {
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IMechanicsService _mechanicsService;
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        public SubWooferPropertyService(ILoudSpeakerRule loudSpeakerRule, ILoudspeakersDataAccess acousticsDataAccess,
            IPredictionAccousticsAPIs predictionAccousticsAPIs, IMechanicsService mechanicsService, IMechanicalConfigurationService mechanicalConfigurationService)
        {
            _loudSpeakerRule = loudSpeakerRule;
            _loudspeakersDataAccess = acousticsDataAccess;
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
            _mechanicsService = mechanicsService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
        }

        public void UpdateProperty(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam)
        {
            // Keys starting with "a_" carry a space-separated prefix. The property name is the
            // second token, and a key with no space throws here.
            string speakerProperty = property.Key.StartsWith("a_") ? property.Key.Split(' ')[1] : property.Key;
            // An id starting with "sg_" is already a system group id. Any other id is treated as
            // an array id and resolved to its group.
            string systemGroupId = assetId.StartsWith("sg_") ? assetId : _loudspeakersDataAccess.GetSGIdUsingSystemGroupArrayId(assetId);
            List<string> impactedSystemGroupArrayIds = new();

            switch (speakerProperty)
            {
                case "AllowMixedSubwoofers":
                    impactedSystemGroupArrayIds = AllowMixedSubwoofers(systemGroupId, property.Value);
                    break;
                case "SubwooferType":
                    impactedSystemGroupArrayIds = HandleSubWooferTypeChange(systemGroupId, property);
                    break;
                case "copyFirstPosition":
                    impactedSystemGroupArrayIds = CopyFirstPosition(systemGroupId);
                    break;
            }

            // The out parameter is built even when the key matched no case. In that case the
            // impacted list is empty.
            _loudSpeakerRule.GetPropertyUpdateOutParam(assetId, property, out loudSpeakerPropertyUpdateOutParam);
            loudSpeakerPropertyUpdateOutParam.ImpactedSystemGroupArrayIds = impactedSystemGroupArrayIds.ToList();
        }

        /// <summary>
        /// Updates position, aiming, circuit groups, acoustics and mechanical parameters for arrays in a system group based on the first position.
        /// </summary>
        /// <param name="systemGroupId">The system group id.</param>
        /// <returns>A list of affected generated loudspeaker ids.</returns>
        private List<string> CopyFirstPosition(string systemGroupId)
        {
            // Ordered by Position so index 0 is the first array. An empty group makes the index
            // access throw.
            var loudSpeakerList = _loudspeakersDataAccess.GetArraysInGroup(systemGroupId).OrderBy(x => x.Position).ToList();
            var firstArrayData = loudSpeakerList[0];
            // Ordered by padded id so that numeric parts sort by value rather than as text. The
            // index-based mirror pairing in CopyFirstPositionSymmetrically relies on this order.
            var acousticUnitsOfFirstPosition = _loudspeakersDataAccess.GetAcousticsUnitInputToME(firstArrayData.UniqueMechanicalId).OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();
            var unitsRelativesOfFirstPosition = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(firstArrayData.UniqueMechanicalId).OrderBy(x => x.Id.PadNumbers()).ToList();
            var cgOfFirstPosition = _loudspeakersDataAccess.GetCircuitGroupInfo(firstArrayData.UniqueMechanicalId);
            var impactedLoudspeaker = loudSpeakerList.Skip(1).ToList();
            // When this is true, arrays are copied in linked pairs with one side mirrored.
            // Otherwise every other array gets a straight copy.
            bool isLinked = _mechanicalConfigurationService.IsSymmetryOnAndRowOrientation(firstArrayData.GeneratedLoudSpeakerId);

            // Positions are adjusted on the listed objects before any data is copied, and for
            // every array, mirrored or not.
            UpdatePositionsOfImpactedArrays(firstArrayData, impactedLoudspeaker);
            if (isLinked)
            {
                CopyPositionsSymmetrically(systemGroupId, firstArrayData, acousticUnitsOfFirstPosition, unitsRelativesOfFirstPosition, cgOfFirstPosition, impactedLoudspeaker);
            }
            else
            {
                foreach (var loudSpeaker in impactedLoudspeaker)
                    CopyFirstPosition(acousticUnitsOfFirstPosition, unitsRelativesOfFirstPosition, cgOfFirstPosition, firstArrayData, loudSpeaker.UniqueMechanicalId, loudSpeaker.GeneratedLoudSpeakerId);
            }

            // Reports every array except the first, even ones the symmetric branch did not copy
            // to.
            return impactedLoudspeaker.Select(x => x.GeneratedLoudSpeakerId).ToList();
        }

        /// <summary>
        /// Syncs cabinet mute/solo states from the first array to the active array.
        /// Only cabinet IDs present in both arrays are copied.
        /// </summary>
        private void SyncCabinetStatesForCopyFirstPosition(LoudSpeakerDTO systemGroupArray, LoudSpeakerDTO firstArrayData)
        {
            var activeLoudSpeakerId = systemGroupArray.GeneratedLoudSpeakerId;
            var firstArrayCabinetStates = _loudspeakersDataAccess.GetCabinetsMuteSoloState(firstArrayData.GeneratedLoudSpeakerId);
            // If the first array has no cabinet states, the target's states are left as they are.
            if (firstArrayCabinetStates == null || firstArrayCabinetStates.Count == 0) return;

            var activeExisting = _loudspeakersDataAccess.GetCabinetsMuteSoloState(activeLoudSpeakerId);
            // ToDictionary throws if the target holds two states with the same AcousticUnitId. A
            // null result is treated as no existing states.
            var activeExistingByKey = activeExisting?.ToDictionary(cs => cs.AcousticUnitId) ?? new Dictionary<string, AcousticUnitMuteSoloStateModel>();

            var updatedList = new List<AcousticUnitMuteSoloStateModel>();
            foreach (var firstCs in firstArrayCabinetStates)
            {
                var updated = (AcousticUnitMuteSoloStateModel)firstCs.Clone();
                updated.LoudSpeakerId = activeLoudSpeakerId;
                // Only the cabinet list comes from the first array. A cabinet id that already
                // exists on the target keeps its own mute and solo flags, and a cabinet id that is
                // new to it starts unmuted and not soloed.
                if (activeExistingByKey.TryGetValue(firstCs.AcousticUnitId, out var existing))
                {
                    updated.IsMute = existing.IsMute;
                    updated.IsSolo = existing.IsSolo;
                }
                else
                {
                    updated.IsMute = false;
                    updated.IsSolo = false;
                }
                updatedList.Add(updated);
            }

            _loudspeakersDataAccess.AddCabinetsMuteSoloState(activeLoudSpeakerId, updatedList);
            systemGroupArray.CabinetsMuteSoloStates = updatedList;
        }

        /// <summary>
        /// Copies the position of the first loudspeaker to the impacted loudspeakers.
        /// </summary>
        /// <param name="firstLoudspeaker">The firstLoudspeaker.</param>
        /// <param name="impactedLoudspeakers">The impacted loudspeakers.</param>
        private void UpdatePositionsOfImpactedArrays(LoudSpeakerDTO firstLoudspeaker, List<LoudSpeakerDTO> impactedLoudspeakers)
        {
            foreach (var loudspeaker in impactedLoudspeakers)
            {
                // Keeps the target's own bottom point and copies only the first array's
                // top-minus-bottom offset onto it. Example: first top X 5 and bottom X 2, with a
                // target bottom X of 10, gives a target top X of 5 - 2 + 10 = 13. Y and Z below
                // follow the same rule.
                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX
                    = firstLoudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX
                    - firstLoudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX
                    + loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;

                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY
                    = firstLoudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY
                    - firstLoudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY
                    + loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;

                loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                    = firstLoudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                    - firstLoudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ
                    + loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
            }
        }

        /// <summary>
        /// Copies the first position of the subwoofers symmetrically to the target position.
        /// </summary>
        /// <param name="systemGroupId">The system group id.</param>
        /// <param name="firstPosition">The first position.</param>
        /// <param name="acousticUnitsOfFirstPosition">The first position acoustic unit input to me acousticUnits.</param>
        /// <param name="unitsRelativesOfFirstPosition">The first position units relative acoustic units.</param>
        /// <param name="cgOfFirstPosition">The first position circuit group information.</param>
        /// <param name="affectedPositions">The affected positions.</param>
        private void CopyPositionsSymmetrically(string systemGroupId, LoudSpeakerDTO firstPosition, List<AcousticUnitsInputToME> acousticUnitsOfFirstPosition,
            List<UnitsRelativeAcoustics> unitsRelativesOfFirstPosition, IEnumerable<AcousticUnitCircuitGroupModel> cgOfFirstPosition, List<LoudSpeakerDTO> affectedPositions)
        {
            var firstHalfOfPositions = _loudSpeakerRule.GetFirstHalfOfSystemGroupArrayIds(systemGroupId);
            foreach (var secondHalfPosition in affectedPositions)
            {
                // Only arrays in the first half drive the copy. Each one gets a straight copy, and
                // its linked partner, if any, gets the mirrored copy. Arrays that are neither in
                // the first half nor linked to one are left unchanged.
                if (firstHalfOfPositions.Contains(secondHalfPosition.GeneratedLoudSpeakerId))
                {
                    CopyFirstPosition(acousticUnitsOfFirstPosition, unitsRelativesOfFirstPosition, cgOfFirstPosition, firstPosition, secondHalfPosition.UniqueMechanicalId, secondHalfPosition.GeneratedLoudSpeakerId);

                    var linkedLoudspeakerId = _loudSpeakerRule.GetOnlyLinkedArrayId(secondHalfPosition.GeneratedLoudSpeakerId);

                    if (!string.IsNullOrEmpty(linkedLoudspeakerId))
                    {
                        // First throws if the linked array is not among the affected positions,
                        // for example when the link points at the first array itself.
                        var originalArray = affectedPositions.First(x => x.GeneratedLoudSpeakerId.Equals(linkedLoudspeakerId)).UniqueMechanicalId;
                        CopyFirstPositionSymmetrically(acousticUnitsOfFirstPosition, unitsRelativesOfFirstPosition, cgOfFirstPosition, firstPosition, originalArray, linkedLoudspeakerId);
                    }
                }
            }
        }

        /// <summary>
        /// Copy the first subwoofer array position to target subwoofer array position.
        /// </summary>
        /// <param name="acousticUnitsOfFirstPosition">The first position array acoustic units.</param>
        /// <param name="unitsRelativesOfFirstPosition">The first position units relative acoustics.</param>
        /// <param name="cgOfFirstPosition">The first position circuit group information.</param>
        /// <param name="firstArraydata">The first array data.</param>
        /// <param name="uniqueMechId">The unique mechanical id.</param>
        /// <param name="generatedLoudSpeakerId">The generated loud speaker id.</param>
        private void CopyFirstPosition(IEnumerable<AcousticUnitsInputToME> acousticUnitsOfFirstPosition, IEnumerable<UnitsRelativeAcoustics> unitsRelativesOfFirstPosition,
           IEnumerable<AcousticUnitCircuitGroupModel> cgOfFirstPosition, LoudSpeakerDTO firstArraydata, string uniqueMechId, string generatedLoudSpeakerId)
        {
            // Existing rows are removed before the new ones are added, so the target ends up with
            // exactly the first array's set and nothing left over.
            _loudspeakersDataAccess.RemoveAcousticsUnitInputToME(uniqueMechId);
            _loudspeakersDataAccess.RemoveUnitsRelativeAcoustics(uniqueMechId);
            _loudspeakersDataAccess.RemoveCircuitGroupInfo(uniqueMechId);

            //Add New Units
            var acousticUnitsInputToME = new List<AcousticUnitsInputToME>();

            foreach (var acousticUnitToME in acousticUnitsOfFirstPosition)
            {
                var newAcousticUnitToME = (AcousticUnitsInputToME)acousticUnitToME.Clone();
                newAcousticUnitToME.UniqueMechanicalId = uniqueMechId;
                acousticUnitsInputToME.Add(newAcousticUnitToME);
            }
            _loudspeakersDataAccess.AddAcousticsUnitInputToME(acousticUnitsInputToME, uniqueMechId);

            //Add Units Relative Parameters
            var unitsRelativeAcoustics = new List<UnitsRelativeAcoustics>();

            foreach (var uRelative in unitsRelativesOfFirstPosition)
            {
                var newRelative = (UnitsRelativeAcoustics)uRelative.Clone();
                newRelative.UniqueMechanicalId = uniqueMechId;
                unitsRelativeAcoustics.Add(newRelative);
            }
            _loudspeakersDataAccess.AddUnitsRelativeAcoustics(uniqueMechId, unitsRelativeAcoustics);

            //Make units relative copy in systemgroup
            var firstUniqueMechId = unitsRelativesOfFirstPosition.First().UniqueMechanicalId;
            _loudspeakersDataAccess.CopyUnitsRelativeInSystemGroup(firstUniqueMechId, uniqueMechId);

            //Add circuit group information
            var cgInformation = new List<AcousticUnitCircuitGroupModel>();

            foreach (var cgInfo in cgOfFirstPosition)
            {
                var newCG = (AcousticUnitCircuitGroupModel)cgInfo.Clone();
                newCG.UniqueMechanicalId = uniqueMechId;
                cgInformation.Add(newCG);
            }

            _loudspeakersDataAccess.AddCircuitGroupInfo(uniqueMechId, cgInformation);

            var targetPositionArrayData = _loudspeakersDataAccess.GetLoudspeaker(generatedLoudSpeakerId);
            var targetPositionArrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(generatedLoudSpeakerId);

            if (targetPositionArrayData != null)
            {
                targetPositionArrayData.NoOfCabinets = firstArraydata.NoOfCabinets;
                targetPositionArrayData.Orientation = firstArraydata.Orientation;
                // Only Z is recomputed on the freshly loaded record, using the same offset rule as
                // UpdatePositionsOfImpactedArrays. X and Y of this record are left as loaded.
                targetPositionArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                    = firstArraydata.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                    - firstArraydata.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ
                    + targetPositionArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;

                targetPositionArrayData.LoudSpeakerAiming.LoudSpeakerRollAngle = firstArraydata.LoudSpeakerAiming.LoudSpeakerRollAngle;
                if (targetPositionArrayDefinition != null)
                {
                    targetPositionArrayDefinition.RollAngle = firstArraydata.LoudSpeakerAiming.LoudSpeakerRollAngle;
                }

                SyncCabinetStatesForCopyFirstPosition(targetPositionArrayData, firstArraydata);
            }
        }

        /// <summary>
        /// Copy the first subwoofer array position to target subwoofer array position symmetrically.
        /// </summary>
        /// <param name="acousticUnitsOfFirstPosition">The first position array acoustic units.</param>
        /// <param name="unitsRelativesOfFirstPosition">The first position units relative acoustics.</param>
        /// <param name="cgOfFirstPosition">The first position circuit group information.</param>
        /// <param name="firstArrayData">The first array data.</param>
        /// <param name="uniqueMechId">The unique mechanical id.</param>
        /// <param name="generatedLoudSpeakerId">The generated loud speaker id.</param>
        private void CopyFirstPositionSymmetrically(List<AcousticUnitsInputToME> acousticUnitsOfFirstPosition, List<UnitsRelativeAcoustics> unitsRelativesOfFirstPosition,
           IEnumerable<AcousticUnitCircuitGroupModel> cgOfFirstPosition, LoudSpeakerDTO firstArrayData, string uniqueMechId, string generatedLoudSpeakerId)
        {
            // Same clear-then-add order as the straight copy, so no stale rows remain.
            _loudspeakersDataAccess.RemoveAcousticsUnitInputToME(uniqueMechId);
            _loudspeakersDataAccess.RemoveUnitsRelativeAcoustics(uniqueMechId);
            _loudspeakersDataAccess.RemoveCircuitGroupInfo(uniqueMechId);
            var acousticUnitsInputToME = new List<AcousticUnitsInputToME>();
            // Mirrored copy: index i walks forward while j walks backward, so unit i keeps its own
            // cloned identity but takes the orientation of unit j. With 3 units, unit 0 gets unit
            // 2's orientation, unit 1 keeps its own, and unit 2 gets unit 0's. This pairing is
            // only meaningful because the list was sorted by padded id in CopyFirstPosition.
            for (int i = 0, j = acousticUnitsOfFirstPosition.Count - 1; i < acousticUnitsOfFirstPosition.Count; i++, j--)
            {
                var newAcousticUnitToME = (AcousticUnitsInputToME)acousticUnitsOfFirstPosition[i].Clone();
                newAcousticUnitToME.UniqueMechanicalId = uniqueMechId;
                newAcousticUnitToME.Orientation = acousticUnitsOfFirstPosition[j].Orientation;

                acousticUnitsInputToME.Add(newAcousticUnitToME);
            }
            _loudspeakersDataAccess.AddAcousticsUnitInputToME(acousticUnitsInputToME, uniqueMechId);

            // Index 0 throws when the first array has no units-relative entries.
            var firstUniqueMechId = unitsRelativesOfFirstPosition[0].UniqueMechanicalId;
            _loudspeakersDataAccess.CopyUnitsRelativeInSystemGroup(firstUniqueMechId, uniqueMechId);
            var unitsRelativeAcoustics = new List<UnitsRelativeAcoustics>();

            // Same reverse pairing as the units above. Ids and the other cloned fields come from
            // index i, while PosY, Orientation, IsRear, HAngle, Gain and Delay come from the
            // mirror index j. For 4 entries, entry 0 takes the values of entry 3 and entry 1 takes
            // those of entry 2.
            for (int i = 0, j = unitsRelativesOfFirstPosition.Count - 1; i < unitsRelativesOfFirstPosition.Count; i++, j--)
            {
                var newRelative = (UnitsRelativeAcoustics)unitsRelativesOfFirstPosition[i].Clone();
                newRelative.UniqueMechanicalId = uniqueMechId;

                newRelative.PosY = unitsRelativesOfFirstPosition[j].PosY;
                newRelative.Orientation = unitsRelativesOfFirstPosition[j].Orientation;
                newRelative.IsRear = unitsRelativesOfFirstPosition[j].IsRear;
                newRelative.HAngle = unitsRelativesOfFirstPosition[j].HAngle;
                newRelative.Gain = unitsRelativesOfFirstPosition[j].Gain;
                newRelative.Delay = unitsRelativesOfFirstPosition[j].Delay;

                unitsRelativeAcoustics.Add(newRelative);
            }

            _loudspeakersDataAccess.AddUnitsRelativeAcoustics(uniqueMechId, unitsRelativeAcoustics);

            //Add circuit group information
            var cgInformation = new List<AcousticUnitCircuitGroupModel>();

            foreach (var cgInfo in cgOfFirstPosition)
            {
                var newCG = (AcousticUnitCircuitGroupModel)cgInfo.Clone();
                newCG.UniqueMechanicalId = uniqueMechId;
                cgInformation.Add(newCG);
            }

            _loudspeakersDataAccess.AddCircuitGroupInfo(uniqueMechId, cgInformation);
            var targetPositionArrayData = _loudspeakersDataAccess.GetLoudspeaker(generatedLoudSpeakerId);
            var targetPositionArrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(generatedLoudSpeakerId);

            if (targetPositionArrayData != null)
            {
                targetPositionArrayData.NoOfCabinets = firstArrayData.NoOfCabinets;
                targetPositionArrayData.Orientation = firstArrayData.Orientation;
                targetPositionArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                    = firstArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                    - firstArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ
                    + targetPositionArrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;

                targetPositionArrayData.LoudSpeakerAiming.LoudSpeakerRollAngle = firstArrayData.LoudSpeakerAiming.LoudSpeakerRollAngle;
                if (targetPositionArrayDefinition != null)
                {
                    targetPositionArrayDefinition.RollAngle = firstArrayData.LoudSpeakerAiming.LoudSpeakerRollAngle;
                }

                SyncCabinetStatesForCopyFirstPosition(targetPositionArrayData, firstArrayData);
            }
        }

        /// <summary>
        /// Allow mix of sub woofers in loudspeakers.
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        private List<string> AllowMixedSubwoofers(string systemGroupId, string propertyValue)
        {
            // Get SystemGroup
            var isMixed = Convert.ToBoolean(propertyValue);
            var systemGroupArray = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            systemGroupArray.AllowMixedProductTypes = !isMixed;

            // Arrays are made uniform only when the value parses as true. False returns an empty
            // list, and a value that is not "true" or "false" throws in Convert.ToBoolean.
            return Convert.ToBoolean(propertyValue) ? MakeSubWoofersUniform(systemGroupId) : [];
        }

        /// <summary>
        /// Makes all subwoofers in a SystemGroup uniform based on the product ID of the first position.
        /// </summary>
        /// <param name="systemGroupId">The system group ID.</param>
        /// <returns>List of generated loudspeaker IDs that were updated.</returns>
        private List<string> MakeSubWoofersUniform(string systemGroupId)
        {
            // Get all loudspeakers in the SystemGroup ordered by position
            var loudSpeakerList = _loudspeakersDataAccess.GetArraysInGroup(systemGroupId).OrderBy(x => x.Position).ToList();
            
            // Get the first position array data to determine the product ID
            var productIdOfFirstPosition = _loudspeakersDataAccess.GetAcousticsUnitInputToME(loudSpeakerList.FirstOrDefault().UniqueMechanicalId)
                .FirstOrDefault()?.ProductId;

            // Get all other loudspeakers that need to be updated
            var otherLoudspeakerIds = loudSpeakerList.Select(x => x.GeneratedLoudSpeakerId).Skip(1).ToList();

            // Get preset and circuit group information for the subwoofer product
            var subwooferProductPresetAndCircuitGroup = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(
                productIdOfFirstPosition, 
                EnumHelper.GetEnumDescription(Configuration.SpeakerFW), 
                false);
            
            // This is null when the API returns no entry for the product. The preset fields are
            // read from it later, during the update.
            var presetCGModel = subwooferProductPresetAndCircuitGroup.FirstOrDefault(x => x.ProductId.Equals(productIdOfFirstPosition));

            // Handle subwoofer type change for all affected loudspeakers using the new overload
            HandleSubWooferTypeChange(systemGroupId, productIdOfFirstPosition, presetCGModel, otherLoudspeakerIds);

            // Every array except the first is reported as changed, whether or not its product was
            // already the same.
            return otherLoudspeakerIds;
        }

        /// <summary>
        /// Handles the subwoofer type change for a specific SystemGroup or Loudspeaker.
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="property"></param>
        /// <returns>list of impacted systemGroupArrayIds</returns>
        private List<string> HandleSubWooferTypeChange(string systemGroupId, KeyValuePair<string, string> property)
        {
            var properties = property.Key.Split(' ');
            var assetId = properties[0];
            var systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(assetId);
            var productId = _predictionAcousticsAPIs.GetArrayIDByPrimarySpeakerName(property.Value);
            var subwooferProductPresetAndCircuitGroup = _predictionAcousticsAPIs.GetPresetsAndCircuitGroupForAllUnits(
                productId, EnumHelper.GetEnumDescription(Configuration.SpeakerFW), false);
            var presetCGModel = subwooferProductPresetAndCircuitGroup.FirstOrDefault(x => x.ProductId.Equals(productId));

            // Determine which systemGroupArrayIds to update
            var systemGroupArrayIds = Convert.ToBoolean(systemGroup.AllowMixedProductTypes) ?
                _loudSpeakerRule.GetLinkedArrayIdsBasedOnSymmetry(assetId) :
                _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.SystemGroupId);

            HandleSubWooferTypeChange(systemGroupId, productId, presetCGModel, systemGroupArrayIds);

            return systemGroupArrayIds;
        }

        /// <summary>
        /// Handles the subwoofer type change for a specific product.
        /// </summary>
        /// <param name="systemGroupId">The system group ID.</param>
        /// <param name="productId">The new product ID.</param>
        /// <param name="presetCGModel">The preset and circuit group model for the product.</param>
        /// <param name="systemGroupArrayIds">List of system group array IDs to update.</param>
        private void HandleSubWooferTypeChange(string systemGroupId, string productId, PresetAndCircuitGroupingModel presetCGModel, List<string> systemGroupArrayIds)
        {
            var loudspeakerConfiguration = EnumHelper.GetEnumDescription(Configuration.SpeakerFW);
            // Checked once for the new product and applied to every array in the loop.
            var isRearAllowed = _predictionAcousticsAPIs.IsRearAllowed(productId, loudspeakerConfiguration, productId);

            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                var uniqueId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
                var presetForCurrentFrequency = GetPresetMatchingCurrentFrequency(uniqueId, presetCGModel);
                UpdateAcousticsUnitSubWooferType(systemGroupId, presetForCurrentFrequency, productId, uniqueId);

                // Rear-facing cabinets are turned to the front when the new product does not allow
                // rear mounting.
                if (!isRearAllowed)
                {
                    ResetRearCabinetOrientationsToFront(uniqueId);
                }
            }
        }

        /// <summary>
        /// Resets cabinets with rear orientation (Orientation = 0) to front orientation (Orientation = 1).
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical ID of the loudspeaker.</param>
        private void ResetRearCabinetOrientationsToFront(string uniqueMechanicalId)
        {
            var acousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
            // Orientation 0 is treated as rear and is set to 1, which is front.
            var rearCabinets = acousticUnits.Where(x => x.Orientation == 0).ToList();

            foreach (var cabinet in rearCabinets)
            {
                _mechanicalConfigurationService.UpdateOrientation(
                    cabinet.AcousticUnitId, 
                    uniqueMechanicalId, 
                    1
                );
            }
        }

        /// <summary>
        /// Gets a preset that matches the frequency of the current preset.
        /// For example, if current preset is preset_20HzTo225Hz_80, it will look for a preset containing 80
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical ID of the loudspeaker.</param>
        /// <param name="newProductPresetCGModel">The new product's preset and circuit group model.</param>
        /// <returns>A preset model with the matching frequency, or the original if no match found.</returns>
        private PresetAndCircuitGroupingModel GetPresetMatchingCurrentFrequency(string uniqueMechanicalId, PresetAndCircuitGroupingModel newProductPresetCGModel)
        {
            // Any failure while reading or matching is logged and swallowed. The method then
            // returns the new product's default model, so a type change still goes ahead.
            try
            {
                // Get the current preset from the existing loudspeaker
                var currentPresetAndCG = _loudspeakersDataAccess.GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
                // No stored preset means there is no frequency to keep, so the product default is
                // used.
                if (currentPresetAndCG == null || !currentPresetAndCG.Any())
                {
                    return newProductPresetCGModel;
                }

                var currentPreset = currentPresetAndCG.FirstOrDefault();
                if (currentPreset == null || string.IsNullOrEmpty(currentPreset.Preset))
                {
                    return newProductPresetCGModel;
                }

                // Extract frequency pattern from current preset using helper method
                // Example: "preset_20HzTo225Hz_80" -> extract "80"
                var currentPresetId = currentPreset.Preset; // This is the current preset ID
                var frequency = ExtractFrequencyFromPreset(currentPresetId);

                if (string.IsNullOrEmpty(frequency))
                {
                    return newProductPresetCGModel;
                }

                // Find matching preset in new product that has the same frequency
                if (newProductPresetCGModel.PossiblePresets != null && newProductPresetCGModel.PossiblePresetsIds != null)
                {
                    for (int i = 0; i < newProductPresetCGModel.PossiblePresets.Count; i++)
                    {
                        var availablePreset = newProductPresetCGModel.PossiblePresets[i];
                        // This is a substring match. The first preset name in list order that
                        // contains the digits wins, and the search stops there.
                        if (availablePreset.Contains(frequency))
                        {
                            // Create a copy of the model with the matching preset
                            var result = (PresetAndCircuitGroupingModel)newProductPresetCGModel.Clone();
                            // PossiblePresets and PossiblePresetsIds are read as parallel lists.
                            // The name at index i is matched, but the id at the same index is what
                            // gets stored.
                            result.Preset = newProductPresetCGModel.PossiblePresetsIds[i];
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Error in GetPresetMatchingCurrentFrequency for uniqueMechanicalId: {uniqueMechanicalId}");
            }

            return newProductPresetCGModel;
        }

        /// <summary>
        /// Extracts the frequency value from a preset ID.
        /// Example: "preset_20HzTo225Hz_80" → "80"
        /// </summary>
        /// <param name="presetId">The preset ID to extract frequency from.</param>
        /// <returns>The frequency value or empty string if not found.</returns>
        private string ExtractFrequencyFromPreset(string presetId)
        {
            if (string.IsNullOrEmpty(presetId))
                return string.Empty;

            var parts = presetId.Split('_', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0)
            {
                var frequency = parts.Last();
                // Only a trailing "60" or "80" counts as a frequency. "preset_20HzTo225Hz_80"
                // gives "80", while a name ending in any other token gives an empty string, so the
                // caller falls back to the product's default preset.
                if (frequency == "60" || frequency == "80")
                {
                    return frequency;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Updates the acoustic unit's subwoofer type and related data.
        /// </summary>
        /// <param name="systemGroupId">System group ID.</param>
        /// <param name="presetCGModel">Preset and circuit group model.</param>
        /// <param name="productId">Product ID.</param>
        /// <param name="uniqueMechanicalId">Unique mechanical ID.</param>
        private void UpdateAcousticsUnitSubWooferType(string systemGroupId, PresetAndCircuitGroupingModel presetCGModel, string productId, string uniqueMechanicalId)
        {
            var acousticUnitToME = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
            acousticUnitToME.ToList().ForEach(x => x.ProductId = productId);

            var cgInformation = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);
            cgInformation.ToList().ForEach(x => x.ProductId = productId);

            // The old preset row is deleted before the new one is added, leaving one preset entry
            // per mechanical id.
            _loudspeakersDataAccess.DeletePresetAndCircuitGroup(uniqueMechanicalId);

            var presetAndCircuitGroup = new PresetsAndCircuitGroup()
            {
                UniqueMechanicalId = uniqueMechanicalId,
                AmplificationMode = presetCGModel.AmplificationMode,
                CircuitGrouping = presetCGModel.CircuitGroup,
                Preset = presetCGModel.Preset,
                ProductId = presetCGModel.ProductId,
                SpeakerType = presetCGModel.SpeakerName
            };

            _loudspeakersDataAccess.AddPresetAndCircuitGroups(uniqueMechanicalId, presetAndCircuitGroup);
        }
    }
}
