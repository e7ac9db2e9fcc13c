using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PredictionDTO.ArrayTemplate;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics;

public class CircuitGroupService : ICircuitGroupService
{
    private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
    private readonly ICabinetSectionCommonService _cabinetSectionCommonService;

    public CircuitGroupService(ILoudspeakersDataAccess loudspeakersDataAccess,
        ICabinetSectionCommonService cabinetSectionCommonService)
    {
        _loudspeakersDataAccess = loudspeakersDataAccess;
        _cabinetSectionCommonService = cabinetSectionCommonService;
    }

    /// <summary>
    /// This method is used to get product list which will be removed from grid
    /// and update the circuit grouping for newly added cabinets 
    /// </summary>
    /// <returns>product ids(WithId column) which will be removed from grid for particular cabinets</returns>
    public List<string> AddTransaction(string systemGroupArrayId, List<string> cabinetIds)
    {
        var productIdsToRemove = new List<string>();
        try
        {
            var cabinet = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            // The ids are read before the add and before any regrouping, so the grid drops the
            // products the system group held before the change.
            productIdsToRemove = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(cabinet.SystemGroupId);
            _loudspeakersDataAccess.Add(cabinet.UniqueMechanicalId, cabinetIds);
            // Colour bars and unit CG groups are refreshed before circuit grouping and gain, so
            // those later steps work from the new grouping.
            _cabinetSectionCommonService.HandleColorBarOnGroupingChange(cabinet.UniqueMechanicalId);
            _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(cabinet.UniqueMechanicalId);
            UpdateCircuitGrouping(systemGroupArrayId, cabinet.UniqueMechanicalId, cabinetIds.FirstOrDefault());
            // Gain is computed last, once the units and circuit grouping match the new cabinet
            // set.
            var gainForUnits = _cabinetSectionCommonService.GetGainForUnits(cabinet.UniqueMechanicalId);
            _cabinetSectionCommonService.UpdateCabinetGain(cabinet.UniqueMechanicalId, gainForUnits);
            return productIdsToRemove;
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }

        return productIdsToRemove;
    }

    /// <summary>
    /// This method is used to get product list which will be removed from grid
    /// and update the circuit grouping for remaining cabinets 
    /// </summary>
    /// <returns>product ids(WithId column) which will be removed from grid for particular cabinets</returns>
    public List<string> RemoveTransaction(string systemGroupArrayId, List<string> cabinetIds)
    {
        var productIdsToRemove = new List<string>();
        try
        {
            var cabinet = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            // As in AddTransaction, the ids are taken before the cabinets are removed. Colour bars
            // are not refreshed on this path.
            productIdsToRemove = _loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(cabinet.SystemGroupId);
            _cabinetSectionCommonService.Remove(cabinet.UniqueMechanicalId, cabinetIds);
            _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(cabinet.UniqueMechanicalId);
            UpdateCircuitGrouping(systemGroupArrayId, cabinet.UniqueMechanicalId, cabinetIds.FirstOrDefault());
            var gainForUnits = _cabinetSectionCommonService.GetGainForUnits(cabinet.UniqueMechanicalId);
            _cabinetSectionCommonService.UpdateCabinetGain(cabinet.UniqueMechanicalId, gainForUnits);
            return productIdsToRemove;
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }

        return productIdsToRemove;
    }

    /// <summary>
    /// Update CGGroup field in UnitRelative model with the stored speaker
    /// </summary>
    public void UpdateCGGroupInUnitsRelative(string uniqueMechanicalId)
    {
        _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(uniqueMechanicalId);
    }

    /// <summary>
    /// Runs after the cabinet list has changed, so the product is looked up against the current
    /// grouping. Only the first cabinet id is used, which means every cabinet in one call is
    /// treated as the same product. An empty list passes null as the cabinet id.
    /// </summary>
    private void UpdateCircuitGrouping(string systemGroupArrayId, string uniqueMechanicalId, string cabinetId)
    {
        //Step2: Update circuit grouping settings of presets
        var productId = _loudspeakersDataAccess.GetProductId(uniqueMechanicalId, cabinetId);
        var cgMode = _loudspeakersDataAccess.GetCircuitGroupOptionFromDB(uniqueMechanicalId, productId);
        // In IndividualSpeakers mode, presets and circuit group are left as stored. Every other
        // mode regroups them for this product.
        if (cgMode != CommonSgfEnums.CGMode.Custom)
        {
            _loudspeakersDataAccess.UpdateCircuitGroupingInPresetsAndCircuitGroup(uniqueMechanicalId, productId);
        }

        //Step3: Handle circuit grouping for identical speaker
        HandleCircuitGroupingForIdenticalSpeaker(systemGroupArrayId, uniqueMechanicalId, productId);
    }

    private void HandleCircuitGroupingForIdenticalSpeaker(string systemGroupArrayId, string uniqueMechanicalId,
        string productId)
    {
        // The result is a product id, not a flag. A null or empty value means there is no
        // identical speaker, so no second regroup takes place.
        var isIdenticalSpeaker = _cabinetSectionCommonService.GetIdenticalSpakerProductId(systemGroupArrayId, productId);
        if (!string.IsNullOrEmpty(isIdenticalSpeaker))
            _loudspeakersDataAccess.UpdateCircuitGroupingInPresetsAndCircuitGroup(uniqueMechanicalId, isIdenticalSpeaker);
    }

    public bool GetCircuitInfoForGalnelix(string systemGroupArrayId, string uniqueMechanicalId,
        bool isGroundStack, out List<CircuitInfo> circuits)
    {
        bool result = false;
        if (_loudspeakersDataAccess.GetCircuitInfo(uniqueMechanicalId, isGroundStack, out circuits))
        {
            // The loop walks backwards so RemoveAt does not shift circuits that have not been
            // checked yet. Only circuits with GALNELIX filters are kept, and the list may end up
            // empty.
            for (int circuitIndex = circuits.Count - 1; circuitIndex >= 0; circuitIndex--)
            {
                if (!_loudspeakersDataAccess.CheckIfGivenCircuitIdHasGalnelixFilters(systemGroupArrayId,
                        circuits[circuitIndex].GetCircuitId()))
                {
                    circuits.RemoveAt(circuitIndex);
                }
            }

            // True means the circuit lookup succeeded, even if no circuit was kept. False leaves
            // circuits as the lookup set it.
            result = true;
        }

        return result;
    }
}
