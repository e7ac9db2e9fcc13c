using System.Reflection;
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers;

/// <summary>
/// MELDAVEL 2D mapping entry points. The calculation runs through DirectSPLHandler with the Meldavel2dMapping
/// trigger.
/// </summary>
public class Meldavel2dMappingHandler : IMeldavel2dMappingHandler
{
    private readonly IMeldavelMappingService _meldavelMappingService;
    private readonly IPredictionEvents _predictionEvents;
    private readonly IDirectSPLHandler _directSPLHandler;
    private readonly IArraySystemsService _arraySystemsService;

    public Meldavel2dMappingHandler(IMeldavelMappingService meldavelMappingService, IPredictionEvents predictionEvents, IDirectSPLHandler directSPLHandler, IArraySystemsService arraySystemsService)
    {
        _meldavelMappingService = meldavelMappingService;
        _predictionEvents = predictionEvents;
        _directSPLHandler = directSPLHandler;
        _arraySystemsService = arraySystemsService;
    }

    public void CalculateDelay(string content)
    {
        // Empty content is ignored. Otherwise the body must be a JSON integer coverage angle.
        if (!string.IsNullOrEmpty(content))
        {
            int coverageAngle = JsonConvert.DeserializeObject<int>(content);
            var systemGroupId = _meldavelMappingService.CalculateDelay(coverageAngle);
            PostProcessingCalculateDelay(systemGroupId, false);
        }
    }

    /// <summary>
    /// The same follow-up serves both calculate and reset delay; isResetDelay only changes the undo
    /// and redo label, for example "Main: Calculate Delay".
    /// </summary>
    private void PostProcessingCalculateDelay(string systemGroupId, bool isResetDelay)
    {
        SendUpdatedPropertiesToFE(systemGroupId);
        string systemName = _meldavelMappingService.GetSystemGroupNameFromId(systemGroupId);

        string actionString = isResetDelay ? systemName + ": Coverage Angle changed" : systemName + ": Calculate Delay";

        // The affected ids come from the active MELDAVEL group, not from systemGroupId returned by the
        // service.
        _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs { UndoRedoActionName = actionString, SystemGroupArrayIds = _arraySystemsService.GetLoudspeakerIdsInSystemGroup(AcousticStateSettings.ActiveMeldavelSystemGroupId) });
    }

    public void SetMeldavelMappingSettingsRequest(string content)
    {
        SPLSettingsDTO meldavelMappingSettingsDto = JsonConvert.DeserializeObject<SPLSettingsDTO>(content);
        _meldavelMappingService.SetMeldavelMappingSettings(meldavelMappingSettingsDto);

        // Same order as the other settings handlers: clear, start notice, then queue.
        if (meldavelMappingSettingsDto.AutoCalculate || meldavelMappingSettingsDto.TriggerSPL)
        {
            _directSPLHandler.SendClearDirectSplSignalR(DirectSPLTrigger.MeldavelMapping);
            _directSPLHandler.SendInitiateSplSignalR(DirectSPLTrigger.MeldavelMapping);
            _directSPLHandler.TriggerDirectSPL(DirectSPLTrigger.MeldavelMapping, "Updated MELDAVEL Mapping parameters", true);
        }
        else
        {
            _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Updated MELDAVEL Mapping parameters"));
        }
    }

    private void SendUpdatedPropertiesToFE(string systemGroupArrayId, string? requestId = null)
    {
        _predictionEvents.FirePropertiesChangedEvent(this, new PropertiesEventArgs() { AssetIds = new List<string>() { systemGroupArrayId }, RequestId = requestId });
    }

    public void SetMapPlanesRequest(string body)
    {
        try
        {
            _meldavelMappingService.SetMapPlanes(body);
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    public PlanesSPLOptionsDTO GetMapPlanesRequest()
    {
        PlanesSPLOptionsDTO result = null;
        try
        {
            result = _meldavelMappingService.GetMapPlanes();
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }

        return result;
    }

    public void CancelMeldavelMapping()
    {
        try
        {
            // Cancels the first pending MELDAVEL mapping request only.
            _directSPLHandler.CancelDirectSPLRequest(DirectSPLTrigger.MeldavelMapping);
        }
        catch (Exception ex)
        {
            PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
        }
    }

    public void ResetDelay(int coverageAngle)
    {
        var systemGroupId = _meldavelMappingService.ResetDelay(coverageAngle);
        PostProcessingCalculateDelay(systemGroupId, true);
    }

    public int GetCoverageAngle(string meldavelSystemGroupId)
    {
        return _meldavelMappingService.GetCoverageAngle(meldavelSystemGroupId);
    }

    public void ClearMeldavelMapping()
    {
        _directSPLHandler.SendClearDirectSplSignalR(DirectSPLTrigger.MeldavelMapping);
    }
}
