/*
 * Builds and renumbers loudspeaker circuit groups for a mechanical array and passes SPL-plane and
 * system-group queries through to the venue and loudspeaker data layers. There are two paths. A
 * full rebuild turns a mechanical unit's acoustic units into a fresh list of CircuitGrouping
 * records and hands it to UpdateCircuitGroupInfoForArrays. A custom-aware path rewrites the
 * circuit ids and names of the stored circuit-group info in place, then asks the cabinet section
 * service to refresh its colour bar and relative unit groups. Both paths number circuits from 1,
 * continuing across products, and start a new circuit whenever the product or orientation changes
 * or a run reaches the unit count given by its CGMode description.
 */
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Mechanics;
using PredictionSystems;
using PredictionSystems.Models;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisService.Interfaces;
using CommonSgfEnums;
using PredictionDTO.GCFThreeJS;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public partial class SystemGroupsService : IArraySystemsService
    {
        #region Method              :       Public Methods
        public bool IsSplPlanesExists(bool includeAudience,bool includeVirtual, bool includeArchitectural)
        {
            return _venueData.IsVisiblePlanesExists(includeAudience,includeVirtual,includeArchitectural);
        }
        /// <summary>
        /// Combines the requested plane types in a fixed order: audience, then architectural, then
        /// virtual; when the snapshot holds no planes at all, the result is an empty list whatever
        /// the flags say.
        /// </summary>
        public List<Plane> GetSplPlanes(bool includeAudience,bool includeVirtual,bool includeArchitectural)
        {
            var visibilePlanes = new List<Plane>();
            var planes = _gcfSnapshots.Planes;
            if (planes.Any())
            {
                if (includeAudience)
                    visibilePlanes.AddRange(planes[PredictionConstants.PlaneType.Audience]);
                if (includeArchitectural)
                    visibilePlanes.AddRange(planes[ PredictionConstants.PlaneType.Architectural]);
                if(includeVirtual)   
                visibilePlanes.AddRange(planes[PredictionConstants.PlaneType.Virtual]);
            }
            return visibilePlanes;
        }

        public bool IsArrayMutedOrHidden(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.IsArrayMutedOrHidden(systemGroupArrayId);
        }

        public bool IsArrayMuted(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.IsArrayMuted(systemGroupArrayId);
        }

        public List<string> GetAllSystemGroupIds()
        {
            return _loudspeakersDataAccess.GetAllSystemGroupIds();
        }

        public List<string> GetAllSystemGroupArrayIds()
        {
            return _loudspeakersDataAccess.GetAllSystemGroupArrayIds();
        }

        public string GetSystemGroupNameFromId(string systemGroupId = null)
        {
            return _loudspeakersDataAccess.GetSystemGroupNameFromId(systemGroupId);
        }

        public bool IsAnySystemGroupVisible()
        {
            return _loudspeakersDataAccess.IsAnySystemGroupVisible();
        }

        /// <summary>
        /// Rebuilds circuits from scratch and ignores any custom grouping; it is also the fallback
        /// for speaker type changes when no custom grouping applies.
        /// </summary>
        public void UpdateCircuitInformation(string uniqueMechanicalId, string systemGroupArrayId)
        {
            var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
            var circuitGroupingData = GetCircuitGroupingData(acousticUnits, uniqueMechanicalId, systemGroupArrayId);
            UpdateCircuitGroupInfoForArrays(circuitGroupingData, [uniqueMechanicalId]);
        }

        /// <summary>
        /// Computes the grouping once from the first mechanical id and applies that same grouping
        /// to every id in the list; the ids are therefore expected to share one acoustic unit
        /// layout.
        /// </summary>
        private void UpdateCircuitInformationOnAdd(string systemGroupArrayId, List<string> uniqueMechanicalIds)
        {
            var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalIds.FirstOrDefault());
            var circuitGroupingData = GetCircuitGroupingData(acousticUnits, uniqueMechanicalIds.FirstOrDefault(), systemGroupArrayId);
            UpdateCircuitGroupInfoForArrays(circuitGroupingData, uniqueMechanicalIds);
        }

        /// <summary>
        /// Walks the units in list order, keeping the current run of consecutive units with the
        /// same product and orientation in sameGroupIds, which never holds more than one entry.
        /// Example with a max of 2 for A: A,A,A,B gives Circuit 1 = first two A, and Circuit 2 =
        /// third A when B starts. B's single unit becomes Circuit 3 at the end.
        /// </summary>
        private List<CircuitGrouping> GetCircuitGroupingData(List<AcousticUnitModel> acousticUnits, string uniqueMechanicalId, string systemGroupArrayId)
        {
            // Resetting here makes every rebuild hand out colours from the start of the picker's
            // sequence.
            CGColorPicker.ResetColorPicker();
            string arrayId = GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            string configuration = GetConfiguration(systemGroupArrayId);
            var acousticArrayData = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
            var subwooofer = acousticArrayData.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
            var originalSubwoofer = acousticArrayData.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
            Dictionary<string, CGModel> sameGroupIds = [];
            int cgIndex = 1;
            List<CircuitGrouping> circuitGrouping = [];
            for (int i = 0; i < acousticUnits.Count; i++)
            {
                // Extend the current run only when the product matches and the orientation matches
                // too; a product repeated in another orientation starts a new circuit.
                if (sameGroupIds.ContainsKey(acousticUnits[i].ProductId) && sameGroupIds[acousticUnits[i].ProductId].Orientation == acousticUnits[i].Orientation)
                {
                    sameGroupIds[acousticUnits[i].ProductId].UnitIds.Add(acousticUnits[i].AcousticUnitId);
                }
                else
                {
                    // A run that was already closed by the max-count check has been cleared, so
                    // nothing is emitted twice here; only an unfinished run is closed when the
                    // product or orientation changes.
                    if (sameGroupIds.Count > 0 && sameGroupIds.FirstOrDefault().Value.UnitIds.Count > 0)
                    {
                        var previousProductId = sameGroupIds.FirstOrDefault().Key;
                        var acousticUnitType = GetAcousticUnitType(arrayId, configuration, previousProductId);
                        circuitGrouping.Add(new CircuitGrouping
                        {
                            CircuitGroupId = cgIndex,
                            ProductId = previousProductId,
                            CircuitGroupName = "Circuit " + cgIndex.ToString(),
                            UnitType = acousticUnitType,
                            Values = [],
                            Color = sameGroupIds.FirstOrDefault().Value.UnitIds.Count == 1 ? "#181C21" : CGColorPicker.GetNextColor(),
                            MechanicalUnitIds = sameGroupIds.FirstOrDefault().Value.UnitIds
                        });
                        // Single-unit circuits get the fixed colour "#181C21"; larger ones consume
                        // the next picker colour, so the colour sequence only advances for
                        // multi-unit circuits.
                        cgIndex++;
                    }
                    sameGroupIds.Clear();
                    sameGroupIds.Add(acousticUnits[i].ProductId, new CGModel() { UnitIds = [acousticUnits[i].AcousticUnitId], Orientation = acousticUnits[i].Orientation });
                }
                var presetAndCircuitGroup = GetPresetAndCircuitGroup(uniqueMechanicalId);
                // First requires a preset entry for the unit's product; subwoofer units are
                // matched through the array's first subwoofer product.
                var speakerSettings = acousticUnits[i].ProductId.Equals(subwooofer?.ProductId) ? presetAndCircuitGroup.First(x => x.ProductId.Equals(originalSubwoofer.ProductId)) : presetAndCircuitGroup.First(x => x.ProductId.Equals(acousticUnits[i].ProductId));
                var groupingDescription = speakerSettings.CircuitGroup;
                // The CircuitGroup text is a CGMode description whose numeric enum value is the
                // maximum number of units per circuit.
                var maxCgValue = (int)EnumHelper.GetValueFromDescription<CommonSgfEnums.CGMode>(groupingDescription);
                // Equality, not greater-than, closes the run exactly when it fills; the cleared
                // dictionary makes the next unit start a new run.
                if (sameGroupIds[acousticUnits[i].ProductId].UnitIds.Count == maxCgValue)
                {
                    cgIndex = CreateNewCircuitGroup(arrayId, configuration, acousticUnits, sameGroupIds, cgIndex, circuitGrouping, i);
                    sameGroupIds.Clear();
                }
                // On the last unit, a run that did not reach the max is still emitted so no
                // trailing units are left without a circuit.
                if (i == acousticUnits.Count - 1)
                {
                    if (sameGroupIds.ContainsKey(acousticUnits[i].ProductId) && sameGroupIds[acousticUnits[i].ProductId].UnitIds.Count > 0)
                    {
                        cgIndex = CreateNewCircuitGroup(arrayId, configuration, acousticUnits, sameGroupIds, cgIndex, circuitGrouping, i);
                        sameGroupIds.Clear();
                    }
                }
            }
            return circuitGrouping;
        }

        /// <summary>
        /// Emits the run held under the current unit's product and returns the next circuit index;
        /// the caller must clear sameGroupIds afterwards so the run is not emitted again.
        /// </summary>
        private int CreateNewCircuitGroup(string arrayId, string configuration, List<AcousticUnitModel> acousticUnits, Dictionary<string, CGModel> sameGroupIds, int cgIndex, List<CircuitGrouping> circuitGrouping, int i)
        {
            var acousticUnitType = GetAcousticUnitType(arrayId, configuration, acousticUnits[i].ProductId);
            circuitGrouping.Add(new CircuitGrouping
            {
                CircuitGroupId = cgIndex,
                ProductId = acousticUnits[i].ProductId,
                CircuitGroupName = "Circuit " + cgIndex.ToString(),
                UnitType = acousticUnitType,
                Values = [],
                Color = sameGroupIds[acousticUnits[i].ProductId].UnitIds.Count == 1 ? "#181C21" : CGColorPicker.GetNextColor(),
                MechanicalUnitIds = sameGroupIds[acousticUnits[i].ProductId].UnitIds
            });
            cgIndex++;
            return cgIndex;
        }
        /// <summary>
        /// Linear search over the array's acoustic units for the first one with the product id; if
        /// none matches, the default value of AcousticUnitType is returned.
        /// </summary>
        private AcousticUnitType GetAcousticUnitType(string arrayId, string configuration, string productId)
        {
            var acousticArrayData = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
            var acousticUnitType = new AcousticUnitType();
            foreach (var item in acousticArrayData)
            {
                if (item.ProductId.Equals(productId))
                {
                    acousticUnitType = item.AcousticUnitType;
                    break;
                }
            }
            return acousticUnitType;
        }
        public void UpdateCircuitInformationOnCabinetCountChange(string uniqueMechanicalId, string systemGroupArrayId)
        {
            UpdateCircuitInformationOnProperyChange(uniqueMechanicalId, systemGroupArrayId);
        }

        /// <summary>
        /// With a custom grouping and a specific unit, the existing circuits are kept and
        /// renumbered; a unit's circuit entry is first removed only when the system has no
        /// primary-and-identical pairing for its configuration. Otherwise everything is rebuilt.
        /// </summary>
        public void UpdateCircuitInformationOnSpeakerTypeChange(string systemGroupArrayId, string uniqueMechanicalId, string unitId, bool isCardiodSelected)
        {
            if (HasCustomCircuitGrouping(uniqueMechanicalId) && !string.IsNullOrEmpty(unitId))
            {
                var systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayId);
                if (!_predictionAcousticsAPIs.IsPrimaryAndIdenticalAvailable(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration))
                {
                    RemoveCGOnSpeakerTypeChange(uniqueMechanicalId, unitId, isCardiodSelected);
                }
                UpdateCircuitInformationOnProperyChange(uniqueMechanicalId, systemGroupArrayId);
            }
            else
            {
                UpdateCircuitInformation(uniqueMechanicalId, systemGroupArrayId);
            }
        }

        //grouping settings
        private void UpdateCircuitInformationOnCGChange(string uniqueMechanicalId, string systemGroupArrayId, List<string> productIds)
        {
            // Renumbering runs first; the colour bar and relative-unit updates follow it, in this
            // order, for the same mechanical id.
            HandleCustomCircuitGrouping(uniqueMechanicalId, systemGroupArrayId, productIds);
            _cabinetSectionCommonService.HandleColorBarOnGroupingChange(uniqueMechanicalId);
            _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(uniqueMechanicalId);
        }
        /// <summary>
        /// Same sequence as the grouping-settings path but without product ids, so custom circuits
        /// keep their existing membership.
        /// </summary>
        private void UpdateCircuitInformationOnProperyChange(string uniqueMechanicalId, string systemGroupArrayId)
        {
            HandleCustomCircuitGrouping(uniqueMechanicalId, systemGroupArrayId);
            _cabinetSectionCommonService.HandleColorBarOnGroupingChange(uniqueMechanicalId);
            _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(uniqueMechanicalId);
        }

        /// <summary>
        /// Renumbers the stored circuit info product by product, with one label counter shared
        /// across all products. Non-custom products are regrouped by max count; custom products
        /// keep their existing circuit membership but get consecutive labels. When productIds is
        /// given, each custom unit of a listed product gets its own label.
        /// </summary>
        private void HandleCustomCircuitGrouping(string uniqueMechanicalId, string systemGroupArrayId, List<string> productIds=null)
        {
            var acousticUnits = GetAcousticsUnitInputToME(uniqueMechanicalId);
            // Product order is the order in which each product first appears in the acoustic unit
            // list.
            var orderedProductIdBasedOnposition = acousticUnits.Select(x => x.ProductId).Distinct().ToList();
            // PadNumbers sorts ids by their numeric parts; the clone keeps each unit's circuit id
            // from before this pass, so old ids still find their original members after
            // relabelling.
            var originalcg = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x=>Utilities.HelperMethods.PadNumbers(x.AcousticUnitId)).ToList();
            List<AcousticUnitCircuitGroupModel> cgClone = _cabinetSectionCommonService.GetCloneOfCircuitGroupInfos(originalcg);
            string unclearCGName = EnumHelper.GetEnumDescription(CGMode.Custom);
            int circutLabel = 1;

            for (int i = 0; i < orderedProductIdBasedOnposition.Count; i++)
            {
                var speakerSettingsList = _loudspeakersDataAccess.GetPresetAndCircuitGroup(uniqueMechanicalId);
                // Expects a settings entry for every product in the list.
                var subItemInCount = speakerSettingsList.FirstOrDefault(x => x.ProductId.Equals(orderedProductIdBasedOnposition[i])).CircuitGroup;
                // The identical speaker's units are handled together with this product, so both
                // are numbered in one position-ordered pass.
                var identicalSpeaker = _cabinetSectionCommonService.GetIdenticalSpakerProductId(systemGroupArrayId, orderedProductIdBasedOnposition[i]);

                var acousticUnitsWithGivenProductId = acousticUnits.Where(x => x.ProductId.Equals(orderedProductIdBasedOnposition[i]) || x.ProductId.Equals(identicalSpeaker)).OrderBy(x => x.Position).ToList();
                if (!subItemInCount.Equals(unclearCGName))
                {
                    // Example: max 2, units at positions 1-3 in orientation 0 and 4 in orientation
                    // 1 get labels 1,1,2 and then 3; the counter ends at 4.
                    int maxUnitCountInCG = (int)EnumHelper.GetValueFromDescription<CommonSgfEnums.CGMode>(subItemInCount);
                    var cgInformation = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);
                    int index = 0;
                    for (index = 0; index < acousticUnitsWithGivenProductId.Count; index++)
                    {
                        var productIdAtStartIndex = acousticUnitsWithGivenProductId[index].ProductId;
                        var orientationOfFirstItem = acousticUnitsWithGivenProductId[index].Orientation;

                        var itemsForSelection = acousticUnitsWithGivenProductId.Where(x => x.Position >= acousticUnitsWithGivenProductId[index].Position).ToList();
                        // TakeWhile stops at the first unit of a different product or orientation,
                        // so an identical-speaker unit or a turned cabinet starts a new run.
                        var selectableItems = itemsForSelection.TakeWhile(x => x.ProductId.Equals(productIdAtStartIndex) && x.Orientation.Equals(orientationOfFirstItem)).ToList();

                        int itemsSelectedForCircuit = 0;
                        foreach(var selectedUnit in selectableItems)
                        {
                            var cgModel = cgInformation.First(x => x.AcousticUnitId.Equals(selectedUnit.AcousticUnitId));
                            cgModel.CircuitId = circutLabel;
                            cgModel.CircuitName = "Circuit " + circutLabel.ToString();
                            itemsSelectedForCircuit++;
                            // The label advances when a circuit fills or the run ends, so a partly
                            // filled circuit never continues into the next run.
                            if (itemsSelectedForCircuit == maxUnitCountInCG || selectableItems.IndexOf(selectedUnit) == selectableItems.Count-1)
                            {
                                itemsSelectedForCircuit = 0;
                                circutLabel = circutLabel + 1;
                            }

                            if (selectableItems.IndexOf(selectedUnit) == selectableItems.Count - 1)
                            {
                                // Skips the loop index past the run just labelled; the outer
                                // increment then moves to the first unit after it.
                                index = index + selectableItems.Count - 1;
                            }
                        }

                        if (index == acousticUnitsWithGivenProductId.Count - 1)
                        {
                            // After the final unit, the next label is set to one past that unit's
                            // circuit id.
                            circutLabel = cgInformation.First(x => x.AcousticUnitId.Equals(acousticUnitsWithGivenProductId[index].AcousticUnitId)).CircuitId + 1;
                        }
                    }
                }
                else
                {
                    var cgInformation = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);
                    // Old circuit ids in position order define which custom circuits exist for
                    // this product and its identical speaker.
                    var circuitIds = cgInformation.Where(x => x.ProductId.Equals(orderedProductIdBasedOnposition[i]) || x.ProductId.Equals(identicalSpeaker)).OrderBy(x => x.Position).Select(x => x.CircuitId).Distinct().ToList();
                    foreach (var id in circuitIds)
                    {
                        // Members are taken from the pre-pass clone, so relabelling earlier
                        // circuits cannot change which units belong to this old circuit.
                        var unitsFromClone = cgClone.Where(x => x.UniqueMechanicalId.Equals(uniqueMechanicalId) && x.CircuitId.Equals(id) && (x.ProductId.Equals(orderedProductIdBasedOnposition[i]) || x.ProductId.Equals(identicalSpeaker))).ToList();
                        for (int index = 0; index < unitsFromClone.Count; index++)
                        {
                            var orientationOfFirstItem = acousticUnitsWithGivenProductId.First(x => x.AcousticUnitId.Equals(unitsFromClone[index].AcousticUnitId)).Orientation;
                            var itemsForSelection = unitsFromClone.Where(x => x.Position >= unitsFromClone[index].Position).ToList();
                            var selectableItems = GetSelectableUnitsBasedOnOrientation(acousticUnitsWithGivenProductId,orientationOfFirstItem,itemsForSelection);
                            foreach (var selectedUnit in selectableItems)
                            {
                                var cgModel = cgInformation.FirstOrDefault(x => x.AcousticUnitId.Equals(selectedUnit.AcousticUnitId));
                                cgModel.CircuitId = circutLabel;
                                cgModel.CircuitName = "Circuit " + circutLabel.ToString();
                                // Listed products advance the label after every unit, splitting
                                // their custom circuits into single-unit circuits; other products
                                // advance once per orientation run.
                                if (selectableItems.IndexOf(selectedUnit) == selectableItems.Count - 1 || productIds!=null && productIds.Contains(cgModel.ProductId))
                                {
                                    circutLabel = circutLabel + 1;
                                }
                                if (selectableItems.IndexOf(selectedUnit) == selectableItems.Count - 1)
                                {
                                    index = index + selectableItems.Count - 1;
                                }
                            }
                        }
                    }
                }
                // The identical speaker was already numbered with this product, so a later
                // occurrence is dropped; earlier entries are left alone so the loop index stays
                // valid.
                if (!string.IsNullOrEmpty(identicalSpeaker) && orderedProductIdBasedOnposition.IndexOf(identicalSpeaker) > i)
                {
                    orderedProductIdBasedOnposition.Remove(identicalSpeaker);
                }
            }
        }

        /// <summary>
        /// Keeps items in order until one whose unit is absent from the list or has another
        /// orientation; the first mismatch gives an empty result.
        /// </summary>
        private static List<AcousticUnitCircuitGroupModel> GetSelectableUnitsBasedOnOrientation(List<AcousticUnitsInputToME> acousticUnitsWithGivenProductId, int orientationOfFirstItem, List<AcousticUnitCircuitGroupModel> itemsForSelection)
        {
            var selectableItems = new List<AcousticUnitCircuitGroupModel>();
            foreach (var item in itemsForSelection)
            {
                if (!acousticUnitsWithGivenProductId.Any(x => x.AcousticUnitId.Equals(item.AcousticUnitId) && x.Orientation.Equals(orientationOfFirstItem)))
                {
                    break;
                }
                selectableItems.Add(item);
            }
            return selectableItems;
        }
    }

    #endregion Method              :       Private Methods
}
