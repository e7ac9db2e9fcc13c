/*
 * Manages the circuit groups of loudspeaker cabinets, their preset and circuit-grouping records,
 * and the property view of one array. Add and ReArrangeCircuitGroupIds both take a cloned snapshot
 * of the unit list first. They read the old circuit ids from that snapshot while they rewrite the
 * id, name and colour on the objects that GetCircuitGroupInfo returned. GetCircuitInfo reads the
 * grouped result back and leaves out subwoofer units. Preset and circuit-group rows are kept per
 * unique mechanical id, and AddPresetAndCircuitGroups replaces a whole row list at a time.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Ucf;
using PredictionSystems.Models;
using PredictionSystems;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisDataAccess.Acoustics.Loudspeakers;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using CommonSgfEnums;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public partial class LoudspeakersDataAccess : ILoudspeakersDataAccess
    {
        /// <summary>
        /// Merges the given cabinets into the circuit of the first cabinet in cabinetIds, then
        /// renumbers every circuit above that one so the ids stay consecutive. No save step
        /// follows; the updates are made directly on the objects that GetCircuitGroupInfo returned.
        /// </summary>
        public void Add(string uniqueMechanicalId, List<string> cabinetIds)
        {
            #region Concept2023_WithoutConstraint

            // Units are sorted by their padded AcousticUnitId so that lookups and the later
            // renumbering work over a stable order.
            List<AcousticUnitCircuitGroupModel> allUnitCircuitGroupInfo = GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x => Utilities.HelperMethods.PadNumbers(x.AcousticUnitId)).ToList();
            // The snapshot keeps the circuit ids from before the merge. The remaining-circuit pass
            // below must group units by those old ids while the originals are being overwritten.
            List<AcousticUnitCircuitGroupModel> allUnitCircuitGroupInfoClone = GetCloneOfCircuitGroupInfos(allUnitCircuitGroupInfo);

            // The target circuit comes from the first cabinet id. First throws if that id does not
            // match any unit.
            AcousticUnitCircuitGroupModel selectedUnitInOldConcept = allUnitCircuitGroupInfo.First(x => x.AcousticUnitId.Equals(cabinetIds.FirstOrDefault()));
            int currentSelectedCircuitId = selectedUnitInOldConcept.CircuitId;
            string currentCircuitName = selectedUnitInOldConcept.CircuitName;

            // One new colour is shared by all merged cabinets. The colour picker is stateful, so
            // each call moves on to the next colour.
            string assignColor = CGColorPicker.GetNextColor();

            foreach (var cabinetId in cabinetIds)
            {
                var requiredUnits = allUnitCircuitGroupInfo.FirstOrDefault(x => x.AcousticUnitId.Equals(cabinetId));
                requiredUnits.CircuitId = currentSelectedCircuitId;
                requiredUnits.CircuitName = currentCircuitName;
                requiredUnits.Color = assignColor;
            }

            // Only circuits numbered above the target are renumbered, using their ids before the
            // merge, ascending and without duplicates. Circuits below the target keep their ids,
            // names and colours.
            List<int> remainingCircuitIds = allUnitCircuitGroupInfoClone.Where(x => x.CircuitId > currentSelectedCircuitId).Select(x => x.CircuitId).OrderBy(x => x).Distinct().ToList();

            foreach (int id in remainingCircuitIds)
            {
                // Units that were just merged are excluded, so a circuit whose units all moved
                // ends up with an empty list here.
                List<AcousticUnitCircuitGroupModel> circuits = allUnitCircuitGroupInfoClone.Where(x => x.CircuitId.Equals(id) && !cabinetIds.Contains(x.AcousticUnitId)).ToList();

                // A circuit whose units were all merged is skipped without
                // taking an id. This closes the gap it leaves. With circuits 1..5 and cabinets of
                // circuit 3 merged into 2, old 4 and 5 become 3 and 4.
                if (circuits.Count > 0)
                {
                    // The counter continues from the target id. With target 2 and old circuits 3,
                    // 4 and 5 still holding units, they become 3, 4 and 5 again, but each gets a
                    // new name and colour.
                    int circuitId = ++currentSelectedCircuitId;
                    // A circuit with a single unit gets the fixed colour. Larger circuits take the
                    // next colour from the picker.
                    string assignColorr = circuits.Count == 1 ? "#181C21" : CGColorPicker.GetNextColor();

                    foreach (AcousticUnitCircuitGroupModel unit in circuits)
                    {
                        // The match is made by unit id on the live list, because the snapshot
                        // objects are only read, never written back.
                        AcousticUnitCircuitGroupModel requiredUnit = allUnitCircuitGroupInfo.Find(x => x.AcousticUnitId == unit.AcousticUnitId);
                        requiredUnit.CircuitId = circuitId;
                        requiredUnit.CircuitName = "Circuit " + circuitId;
                        requiredUnit.Color = assignColorr;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds the snapshot list by calling Clone on each item in the same order. Add and
        /// ReArrangeCircuitGroupIds read old circuit ids from it while they change the original
        /// objects.
        /// </summary>
        public List<AcousticUnitCircuitGroupModel> GetCloneOfCircuitGroupInfos(List<AcousticUnitCircuitGroupModel> circuitGroupInfos)
        {
            List<AcousticUnitCircuitGroupModel> acousticUnitCircuitGroupsClone = new List<AcousticUnitCircuitGroupModel>();
            foreach (AcousticUnitCircuitGroupModel eachItem in circuitGroupInfos)
            {
                acousticUnitCircuitGroupsClone.Add((AcousticUnitCircuitGroupModel)eachItem.Clone());
            }
            return acousticUnitCircuitGroupsClone;
        }

        /// <summary>
        /// Rearrage the circuit1 onwards
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical identifier.</param>
        public void ReArrangeCircuitGroupIds(string uniqueMechanicalId)
        {
            // Renumbers circuits from 1 in the order in which they first appear along cabinet
            // position, and recolours each one.
            List<AcousticUnitCircuitGroupModel> allUnitCircuitGroupInfo = GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x => x.Position).ToList();
            List<AcousticUnitCircuitGroupModel> allUnitCircuitGroupInfoClone = GetCloneOfCircuitGroupInfos(allUnitCircuitGroupInfo);

            int i = 1;
            // Distinct keeps the first occurrence, so the numbering follows position order.
            // Cabinets at positions 1–2 in circuit 4, position 3 in circuit 2 and positions 4–5 in
            // circuit 7 become circuits 1, 2 and 3.
            List<int> circuits = allUnitCircuitGroupInfo.OrderBy(x => x.Position).Select(x => x.CircuitId).Distinct().ToList();

            foreach (int circuitId in circuits)
            {
                // Units are gathered from the snapshot, so a unit already renumbered in this loop
                // cannot be caught again when its new id matches a later old id.
                List<AcousticUnitCircuitGroupModel> circuitUnit = allUnitCircuitGroupInfoClone.Where(x => x.CircuitId.Equals(circuitId)).ToList();
                // Single-unit circuits get the fixed colour, and larger ones take the next colour
                // from the picker.
                string assignCC = circuitUnit.Count == 1 ? "#181C21" : CGColorPicker.GetNextColor();

                foreach (AcousticUnitCircuitGroupModel unit in circuitUnit)
                {
                    AcousticUnitCircuitGroupModel requiredUnit = allUnitCircuitGroupInfo.FirstOrDefault(x => x.AcousticUnitId.Equals(unit.AcousticUnitId));
                    if (requiredUnit != null)
                    {
                        requiredUnit.CircuitId = i;
                        requiredUnit.CircuitName = "Circuit " + i;
                        requiredUnit.Color = assignCC;
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Groups the non-subwoofer units of an array by circuit id, in ascending order. It also
        /// reports the count of all units, subwoofers included, through cabinetCount.
        /// </summary>
        private IEnumerable<IGrouping<int, AcousticUnitCircuitGroupModel>> GetCircuitGroupDetails(string uniqueMechanicalId, out int cabinetCount)
        {

            var systemGroupId = GetSystemGroupIdUsingUniqueMechId(uniqueMechanicalId);
            var systemGroup = GetSystemGroup(systemGroupId);

            // The array's units are looked up through the system group's loudspeaker system id and
            // configuration. This is needed only to find which product ids are subwoofers.
            var unitPositionsInLinkAndIdentifierOrder = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration);
            var subwoofers = unitPositionsInLinkAndIdentifierOrder.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));


            List<AcousticUnitCircuitGroupModel> allUnitCircuitGroupInfo = GetCircuitGroupInfo(uniqueMechanicalId);

            cabinetCount = allUnitCircuitGroupInfo.Count();
            // A unit is left out when its product id matches the product id of any subwoofer unit
            // in the array.
            IEnumerable<AcousticUnitCircuitGroupModel> topProductGroupProductInfo = allUnitCircuitGroupInfo.Where(x => !subwoofers.Select(y => y.ProductId).Contains(x.ProductId));


            //get distinct circuit groups

            var groups = topProductGroupProductInfo.GroupBy(x => x.CircuitId).OrderBy(x => x.Key);

            // The result is a deferred LINQ query, so each enumeration by the caller runs the
            // filter and grouping again.
            return groups;
        }

        /// <summary>
        /// Marks the grouping record of one product as Custom by storing the description text of
        /// that enum value.
        /// </summary>
        public void UpdateCircuitGroupingInPresetsAndCircuitGroup(string uniqueMechanicalId, string productId)
        {
            List<PresetsAndCircuitGroup> presetsAndCircuitGroups = GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
            // First throws when no record matches the product id.
            PresetsAndCircuitGroup info = presetsAndCircuitGroups.First(x => x.ProductId.Equals(productId));

            if (info is not null)
            {
                info.CircuitGrouping = EnumHelper.GetEnumDescription(CGMode.Custom);
            }
        }

        /// <summary>
        /// Reads the stored description text for the product and maps it back to the grouping enum.
        /// The text is null when no record matches.
        /// </summary>
        public CGMode GetCircuitGroupOptionFromDB(string uniqueMechanicalId, string productId)
        {
            List<PresetsAndCircuitGroup> presetsAndCircuitGroups = GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
            string cg = presetsAndCircuitGroups.Where(x => x.ProductId.Equals(productId)).Select(x => x.CircuitGrouping).FirstOrDefault();
            return EnumHelper.GetValueFromDescription<CGMode>(cg);
        }

        public string GetProductId(string uniqueMechanicalId, string cabinetId)
        {
            // Finds the unit by cabinet id through the matrix-input lookup and returns its product
            // id.
            return GetAcousticUnitInputToME(uniqueMechanicalId, cabinetId).ProductId;
        }

        /// <summary>
        /// Builds one CircuitInfo per non-subwoofer circuit with sorted cabinet positions. It
        /// returns false and a null list when no such circuit exists.
        /// </summary>
        public bool GetCircuitInfo(string uniqueMechanicalId, bool isGroundStackArray, out List<CircuitInfo> circuits)
        {
            var circuitValues = GetCircuitGroupDetails(uniqueMechanicalId, out int totalCabinetCount);

            if (circuitValues.Any())
            {
                circuits = new List<CircuitInfo>(circuitValues.Count());
                foreach (IGrouping<int, AcousticUnitCircuitGroupModel> eachItem in circuitValues)
                {
                    List<int> cabinetPositions;
                    if (isGroundStackArray)
                    {
                        //UnitCountInBEC caluculated and the positions are assigned accordingly
                        cabinetPositions = eachItem.Select(eachItem => totalCabinetCount + 1 - eachItem.Position).ToList();
                    }
                    else
                    {
                        cabinetPositions = eachItem.Select(eachItem => eachItem.Position).ToList();
                    }
                    // Sorting is needed because mirroring reverses the order of the positions
                    // within a circuit.
                    cabinetPositions.Sort();

                    // Every unit in the group shares the circuit id, so the first unit supplies
                    // the id and the name.
                    circuits.Add(new CircuitInfo(eachItem.First().CircuitId, eachItem.First().CircuitName, cabinetPositions));
                }

                return circuits.Count > 0;
            }
            circuits = null;
            return false;
        }

        public bool CheckIfGivenCircuitIdHasGalnelixFilters(string systemGroupArrayId, int cgId)
        {
            // Gets the GALNELIX filters stored for the array, and the result may be null.
            List<Filter>? listOfFilter = GetGALNELIXFiltersForLoudspeaker(systemGroupArrayId);
            // A missing filter list counts as having no GALNELIX filters for the circuit.
            return listOfFilter is not null && listOfFilter.Any(x => x.CGId == cgId);
        }

        /// <summary>
        /// Resets all acoustic state held here and in the probe, auto-splay and SPLOD data
        /// accesses.
        /// </summary>
        public void ClearAcoustics()
        {
            ClearSystemGroups();
            ClearUnitsRelativeData();
            ClearArrayDefinitionData();
            ClearGalnelixData();
            ClearMeInputsData();
            ClearMeOutputData();
            ClearPresetAndCircuitGroupData();
            ClearSystemGroupLinkedList();
            ClearMasterBypassValueFromLocal();

            _probesDataAccess.ClearProbesData();
            _autoSplayDataAccess.ClearAutoSplayData();
            _splodDataAccess.ClarSplodData();
        }

        /// <summary>
        /// Returns null when no loudspeaker matches the array id. Otherwise it combines the array
        /// with its system group.
        /// </summary>
        public SystemGroupArraysPropertyModel GetSystemGroupArrayProperties(string uniqueMechanicalId, string systemGroupArrayId, bool isConversionRequired)
        {
            SystemGroupArraysPropertyModel result = null;
            LoudSpeakerDTO systemGroupArray = GetLoudspeakerClone(systemGroupArrayId);

            if (systemGroupArray is not null)
            {
                SystemGroupDTO systemGroup = GetSystemGroupClone(systemGroupArray.SystemGroupId);
                result = ConvertToSystemGroupArraysPropertyModel(systemGroupArray, systemGroup, isConversionRequired);
            }

            return result;
        }

        private SystemGroupArraysPropertyModel ConvertToSystemGroupArraysPropertyModel(LoudSpeakerDTO arrayData, SystemGroupDTO systemGroup, bool isConversionRequired)
        {
            // The configuration is stored as a description text and parsed back to the enum. The
            // method enum is parsed by name, and a failed parse leaves its default value.
            Configuration config = EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Configuration);
            _ = Enum.TryParse(systemGroup.Method, out SystemGroupConstants.Method layoutMethod);

            // TryGetValue leaves presetCircuitGroupData null when the mechanical id has no stored
            // rows.
            GetPresetsAndCircuitGroups().TryGetValue(arrayData.UniqueMechanicalId, out List<PresetsAndCircuitGroup> presetCircuitGroupData);
            List<PresetAndCircuitGroupingModel> presetAndCircuitGroupingModel = ConvertToPresetsAndCGModel(presetCircuitGroupData);

            SystemGroupArraysPropertyModel systemGroupArrayData = new()
            {
                UniqueMechanicalId = arrayData.UniqueMechanicalId,
                VAngle = systemGroup.SystemGroupVAngle,
                ArrayDataInfo = isConversionRequired ? ConvertToFeet(arrayData) : arrayData,
                SystemGroupName = systemGroup.SystemGroupName,
                LoudSpeakerSystemType = systemGroup.LoudSpeakerSystemId.Replace('_', ' '),
                Cabinets = arrayData.NoOfCabinets,
                SymmetryState = systemGroup.SymmetryState,
                NoOfArraysInSystemGroup = systemGroup.NoOfLoudSpeakers,
                ArrayId = systemGroup.LoudSpeakerSystemId,
                Config = config,
                InputGain = arrayData.InputGain,
                Delay = arrayData.Delay,
                PresetAndCircuitGroupingModel = presetAndCircuitGroupingModel,
                LayoutMethod = layoutMethod,
                Amplifier = arrayData.Amplifier,
                SystemGroupArrayId = arrayData.GeneratedLoudSpeakerId,
                SymmetryType = systemGroup.AxisAlignment,
                IsAutoSplayDisabled = arrayData.IsAutoSplayDisabled
            };

            return systemGroupArrayData;
        }

        /// <summary>
        /// Copies each stored preset row into a view model field by field. SpeakerType maps to
        /// SpeakerName and CircuitGrouping maps to CircuitGroup.
        /// </summary>
        private List<PresetAndCircuitGroupingModel> ConvertToPresetsAndCGModel(List<PresetsAndCircuitGroup> presetsCircuitGroupData)
        {
            var presetsAndCGModels = new List<PresetAndCircuitGroupingModel>();

            foreach (PresetsAndCircuitGroup eachItem in presetsCircuitGroupData)
            {
                presetsAndCGModels.Add(new PresetAndCircuitGroupingModel()
                {
                    UniqueMechanicalId = eachItem.UniqueMechanicalId,
                    ProductId = eachItem.ProductId,
                    SpeakerName = eachItem.SpeakerType,
                    Preset = eachItem.Preset,
                    CircuitGroup = eachItem.CircuitGrouping,
                    AmplificationMode = eachItem.AmplificationMode
                });
            }

            return presetsAndCGModels;
        }

        /// <summary>
        /// Groups the incoming models by mechanical id and stores each group as a new list. The
        /// stored list for an id that appears in the input is fully replaced, and ids absent from
        /// the input keep their rows.
        /// </summary>
        public void AddPresetAndCircuitGroups(List<PresetAndCircuitGroupingModel> presetAndCircuitGroup)
        {
            List<IGrouping<string, PresetAndCircuitGroupingModel>> presetsAndCGPerUniqueMechId = presetAndCircuitGroup.GroupBy(x => x.UniqueMechanicalId).ToList();

            foreach (IGrouping<string, PresetAndCircuitGroupingModel> presetsAndCGofUniqueId in presetsAndCGPerUniqueMechId)
            {
                List<PresetsAndCircuitGroup> presetsAndCircuitGroup = new List<PresetsAndCircuitGroup>();
                foreach (PresetAndCircuitGroupingModel presetAndCGModel in presetsAndCGofUniqueId)
                {
                    presetsAndCircuitGroup.Add(ConvertToPresetAndCircuitGroupDBModel(presetAndCGModel));
                }

                // Indexer assignment adds the key or overwrites it. An earlier list for the same
                // id is dropped rather than merged.
                GetPresetsAndCircuitGroups()[presetsAndCGofUniqueId.Key] = presetsAndCircuitGroup;
            }
        }

        /// <summary>
        /// This is the reverse of ConvertToPresetsAndCGModel: SpeakerName maps back to SpeakerType
        /// and CircuitGroup back to CircuitGrouping.
        /// </summary>
        private PresetsAndCircuitGroup ConvertToPresetAndCircuitGroupDBModel(PresetAndCircuitGroupingModel presetAndCG)
        {
            return new PresetsAndCircuitGroup
            {
                UniqueMechanicalId = presetAndCG.UniqueMechanicalId,
                ProductId = presetAndCG.ProductId,
                Preset = presetAndCG.Preset,
                SpeakerType = presetAndCG.SpeakerName,
                CircuitGrouping = presetAndCG.CircuitGroup,
                AmplificationMode = presetAndCG.AmplificationMode
            };
        }

        /// <summary>
        /// Converts the top and bottom absolute positions and the offset from meters to feet on the
        /// passed object itself, then returns that same instance. Calling it twice on one object
        /// converts the values twice.
        /// </summary>
        private LoudSpeakerDTO ConvertToFeet(LoudSpeakerDTO arrayData)
        {
            arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.ConvertMetersToFeet();
            arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.ConvertMetersToFeet();
            arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.ConvertMetersToFeet();
            arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.ConvertMetersToFeet();
            arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.ConvertMetersToFeet();
            arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = arrayData.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.ConvertMetersToFeet();
            arrayData.Offset = arrayData.Offset.ConvertMetersToFeet();
            return arrayData;
        }
    }
}
