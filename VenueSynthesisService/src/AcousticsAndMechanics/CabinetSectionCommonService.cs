/*
 * Maintains the circuit grouping of loudspeaker cabinets within one mechanical unit and keeps
 * related per-unit acoustic data in step with it. Remove splits the chosen cabinets into their own
 * single-cabinet circuits and renumbers the circuits after them, then
 * HandleColorBarOnGroupingChange recolours every circuit using a freshly reset colour picker.
 * UpdateCGGroupInUnitsRelative copies circuit ids onto the relative-acoustics records by matching
 * position. UpdateCabinetGain relies on those Cgroup values to spread one gain across a whole
 * circuit, so it depends on them being current. Reads and changes go through the loudspeaker
 * data-access layer, except GetIdenticalSpakerProductId, which queries the acoustics API.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public class CabinetSectionCommonService : ICabinetSectionCommonService
    {
        private readonly IPredictionAccousticsAPIs _predictionAccousticsAPIs;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private const int INDIVIDUAL_GAIN = 0;

        public CabinetSectionCommonService(IPredictionAccousticsAPIs predictionAccousticsAPIs, ILoudspeakersDataAccess loudspeakersDataAccess)
        {
            _predictionAccousticsAPIs = predictionAccousticsAPIs;
            _loudspeakersDataAccess = loudspeakersDataAccess;
        }

        public List<AcousticUnitCircuitGroupModel> GetCloneOfCircuitGroupInfos(List<AcousticUnitCircuitGroupModel> circuitGroupInfos)
        {
            return _loudspeakersDataAccess.GetCloneOfCircuitGroupInfos(circuitGroupInfos);
        }

        /// <summary>
        /// Removing cabinets from group.
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="cabinetIds"></param>
        public void Remove(string uniqueMechanicalId, List<string> cabinetIds)
        {
            List<AcousticUnitCircuitGroupModel> circuitGroupInfo = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId)
                .OrderBy(x => HelperMethods.PadNumbers(x.AcousticUnitId)).ToList();

            // Later steps read the circuit ids from before this call out of this list, while the
            // entries in circuitGroupInfo receive the new ids.
            List<AcousticUnitCircuitGroupModel> tempCircuitGroupInfo = GetCloneOfCircuitGroupInfos(circuitGroupInfo);

            AcousticUnitCircuitGroupModel acousticUnitCircuitGroupInfoFirst = circuitGroupInfo
                .FirstOrDefault(x => x.AcousticUnitId.Equals(cabinetIds.FirstOrDefault()))!;

            // Renumbering starts at the circuit id of the first listed cabinet, and circuits below
            // that id keep their numbers.
            int firstCircuitGroupId = acousticUnitCircuitGroupInfoFirst.CircuitId;

            int nextCircuitGroupId = acousticUnitCircuitGroupInfoFirst.CircuitId;

            // Each removed cabinet becomes its own circuit with the single-cabinet colour,
            // numbered upward in the order of cabinetIds. An ID that is not found is skipped and
            // uses up no number.
            foreach (string cabinetId in cabinetIds)
            {
                AcousticUnitCircuitGroupModel acousticUnitCircuitGroupInfo = circuitGroupInfo
                .FirstOrDefault(x => x.AcousticUnitId.Equals(cabinetId))!;

                if (acousticUnitCircuitGroupInfo != null)
                {
                    acousticUnitCircuitGroupInfo.CircuitId = nextCircuitGroupId;
                    acousticUnitCircuitGroupInfo.CircuitName = "Circuit " + nextCircuitGroupId;
                    acousticUnitCircuitGroupInfo.Color = "#181C21";
                    nextCircuitGroupId = nextCircuitGroupId + 1;
                }
            }

            // Old circuits from the first one upward are renumbered after the new single-cabinet
            // circuits, and each keeps its members that were not removed together.
            List<int> listOfChangedCircuitIds = tempCircuitGroupInfo.Where(x => x.CircuitId >= firstCircuitGroupId)
                .OrderBy(x => x.CircuitId).Select(x => x.CircuitId).Distinct().ToList();

            // Example: circuit 1 holds A1,A2 and circuit 2 holds A3,A4,A5. Removing A3,A4 starts
            // at 2, so A3 gets circuit 2 and A4 gets circuit 3, then the remaining A5 of old
            // circuit 2 becomes circuit 4. A circuit emptied by the removal uses up no number.
            foreach (var circuitId in listOfChangedCircuitIds)
            {
                List<AcousticUnitCircuitGroupModel> listOfCircuitGroups = tempCircuitGroupInfo.Where(x => x.CircuitId.Equals(circuitId) && !cabinetIds.Contains(x.AcousticUnitId)).ToList();
                if (listOfCircuitGroups.Count > 0)
                {
                    // A circuit left with one member gets the single-cabinet colour and larger
                    // circuits get the next picker colour; every circuit is recoloured again at
                    // the end of the method.
                    string color = listOfCircuitGroups.Count == 1 ? "#181C21" : CGColorPicker.GetNextColor();
                    foreach (var item in listOfCircuitGroups)
                    {
                        var circuitGroup = circuitGroupInfo.First(x=>x.AcousticUnitId == item.AcousticUnitId);
                        circuitGroup.CircuitId = nextCircuitGroupId;
                        circuitGroup.CircuitName = "Circuit " + nextCircuitGroupId;
                        circuitGroup.Color = color;
                    }
                    nextCircuitGroupId++;
                }
            }

            // The sequence check runs on every call, but the data layer rearranges the ids only
            // when two or more cabinets were removed and their numbers are not consecutive.
            if (!isCabinetIdsAreSequential(cabinetIds) && cabinetIds.Count > 1)
            {
                _loudspeakersDataAccess.ReArrangeCircuitGroupIds(uniqueMechanicalId);
            }
            HandleColorBarOnGroupingChange(uniqueMechanicalId);
        }

        public void UpdateCGGroupInUnitsRelative(string uniqueMechanicalId)
        {
            List<UnitsRelativeAcoustics> unitsRelativeAcoustics = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId)
                .OrderBy(x => x.Position).ToList();

            List<AcousticUnitCircuitGroupModel> circuitGroupInfo = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);

            if (unitsRelativeAcoustics != null && unitsRelativeAcoustics.Count > 0)
            {
                foreach (AcousticUnitCircuitGroupModel item in circuitGroupInfo)
                {
                    UnitsRelativeAcoustics unitsRelativeAcoustic = unitsRelativeAcoustics.FirstOrDefault(x => x.Position.Equals(item.Position))!;
                    if (unitsRelativeAcoustic != null)
                    {
                        // Only Cgroup changes here. A relative unit with no circuit entry at the
                        // same position keeps its old Cgroup.
                        unitsRelativeAcoustic.Cgroup = item.CircuitId;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the number after the first underscore in each ID and checks that the numbers rise
        /// by exactly one from the first. For example, 3,4,5 equals Range(3,3) and gives true,
        /// while 3,5 or 5,4 gives false. An ID with no underscore or a non-numeric part makes
        /// Convert throw.
        /// </summary>
        private bool isCabinetIdsAreSequential(List<string> cabinetIds)
        {
            List<int> numbers = new List<int>();
            foreach (string item in cabinetIds)
            {
                numbers.Add(Convert.ToInt32(item.Split('_')[1]));
            }

            return numbers.SequenceEqual(Enumerable.Range(numbers[0], numbers.Count));
        }

        public IDictionary<int, UnitRelativeModel> GetGainForUnits(string uniqueMechanicalId)
        {
            // Keyed by position, so two units at the same position make Add throw. Both gain and
            // delay are kept so that UpdateCabinetGain can write them back.
            IDictionary<int, UnitRelativeModel> positionAndGain = new Dictionary<int, UnitRelativeModel>();
            List<UnitsRelativeAcoustics> unitsRelativeAcoustics = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId)
                .OrderBy(x => HelperMethods.PadNumbers(x.Id)).ToList();

            foreach (UnitsRelativeAcoustics unit in unitsRelativeAcoustics)
            {
                UnitRelativeModel arrayGainMapping = new UnitRelativeModel();
                arrayGainMapping.Gain = unit.Gain;
                arrayGainMapping.Delay = unit.Delay;
                positionAndGain.Add(unit.Position, arrayGainMapping);
            }
            return positionAndGain;
        }

        public void UpdateCabinetGain(string uniqueMechanicalId, IDictionary<int, UnitRelativeModel> positionAndGain)
        {
            IOrderedEnumerable<UnitsRelativeAcoustics> unitsRelativeAcoustics = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId)
                .OrderBy(x => x.Position);

            foreach (var item in positionAndGain)
            {

                // SingleOrDefault throws if two units share a position. A key with no unit at that
                // position is ignored.
                UnitsRelativeAcoustics? unit = unitsRelativeAcoustics.SingleOrDefault(x => x.Position.Equals(item.Key));

                if (unit != null)
                {
                    unit.Gain = item.Value.Gain;
                    unit.Delay = item.Value.Delay;
                    // Only gain, not delay, is spread to every unit in the same circuit. Their
                    // positions are removed from the caller's dictionary, so this call changes the
                    // passed-in dictionary.
                    IEnumerable<UnitsRelativeAcoustics>? unitsofCG = unitsRelativeAcoustics.Where(x => x.Cgroup.Equals(unit.Cgroup));
                    foreach (UnitsRelativeAcoustics item1 in unitsofCG)
                    {
                        item1.Gain = item.Value.Gain;
                        positionAndGain.Remove(item1.Position);
                    }
                }
            }
        }

        public string GetIdenticalSpakerProductId(string systemGroupArrayId, string productId)
        {
            string ProductId = string.Empty;

            PredictionDTO.ArrayTemplate.SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayId);
            
            string configuration = systemGroup.Configuration;

            // If the system has no primary and identical pair, the result stays an empty string.
            // Otherwise productId must belong to the array, or First throws.
            if (_predictionAccousticsAPIs.IsPrimaryAndIdenticalAvailable(systemGroup.LoudSpeakerSystemId, configuration))
            {
                List<ArrayAcousticUnit> accousticUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, configuration);
                ArrayAcousticUnit speakerOrSubSpeaker = accousticUnits.First(x => x.ProductId.Equals(productId));

                // Returns the counterpart: a Speaker maps to the IdenticalLoudspeaker's product
                // and the reverse; any other unit type gives an empty string.
                if(speakerOrSubSpeaker.AcousticUnitType == AcousticUnitType.Speaker)
                {
                    ProductId = accousticUnits.First(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalLoudspeaker)).ProductId;
                }
                else if(speakerOrSubSpeaker.AcousticUnitType == AcousticUnitType.IdenticalLoudspeaker)
                {
                    ProductId = accousticUnits.First(x => x.AcousticUnitType.Equals(AcousticUnitType.Speaker)).ProductId;
                }
            }

            return ProductId;
        }

        public void HandleColorBarOnGroupingChange(string uniqueMechanicalId)
        {
            // Resetting first means that on every call the picker hands out colours from its
            // start, in circuit id order.
            CGColorPicker.ResetColorPicker();

            IEnumerable<AcousticUnitCircuitGroupModel>? circuitGroupsInfo = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId)
                .OrderBy(x => x.CircuitId);

            IEnumerable<int>? listOfCircuitGroupIds = circuitGroupsInfo.Select(x => x.CircuitId).Distinct();

            foreach (var circuitId in listOfCircuitGroupIds)
            {
                IEnumerable<AcousticUnitCircuitGroupModel> listOfCircuitGroups = circuitGroupsInfo.Where(x => x.CircuitId.Equals(circuitId));

                // All single-cabinet circuits share the fixed colour; only circuits with two or
                // more cabinets draw a colour from the picker.
                string color = listOfCircuitGroups.Count() == 1 ? "#181C21" : CGColorPicker.GetNextColor();
                foreach (var item in listOfCircuitGroups)
                {
                    item.Color = color;
                }
            }
        }
    }
}
