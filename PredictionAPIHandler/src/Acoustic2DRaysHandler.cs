/*
 * Handles a request to change the rays angle of one unit in a system group array. The angle
 * service applies the change and returns the updated array and the affected array ids. The updated
 * array goes to the front end, and an SPL-changed event then tells other listeners about those
 * arrays.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers;

public class Acoustic2DRaysHandler : IAcoustic2DRaysHandler
{
    private readonly IAcoustic2DRaysService _acoustic2DRaysService;
    private readonly ISolrozoManager _solrozoManager;
    private readonly IPredictionEvents _predictionEvents;

    public Acoustic2DRaysHandler(IAcoustic2DRaysService acoustic2DRaysService, ISolrozoManager solrozoManager, IPredictionEvents predictionEvents)
    {
        _acoustic2DRaysService = acoustic2DRaysService;
        _solrozoManager = solrozoManager;
        _predictionEvents = predictionEvents;
    }

    public void UpdateAngle(string body, string action, string requestId)
    {
        var raysAngleModel = Newtonsoft.Json.JsonConvert.DeserializeObject<AcousticRaysAngleModel>(body);
        var systemGroupArrayDto =
            _acoustic2DRaysService.UpdateAngle(raysAngleModel.SystemGroupArrayId, raysAngleModel.UnitId,
                raysAngleModel.Value, out var systemGroupArrayIds);
        var systemGroupArrayResponseDTO = new SystemGroupArrayResponseDTO(systemGroupArrayDto,
            "prediction.geometry.raysangleupdated",
            "SUCCESS", string.Empty, null, false);
        _solrozoManager.SendMessageAsync(systemGroupArrayResponseDTO);

        // ChangedWithoutSPL with UpdateLocalDto set marks the change as geometry only, so the
        // local DTO is refreshed. The request id and action name are passed on so listeners can
        // tie it to the original call and its undo/redo entry.
        _predictionEvents.FireSPLChangedEvent(this, new SPLEventArgs
        {
            SystemGroupArrayIds = systemGroupArrayIds,
            PropertyRequestId = requestId,
            Acoustic2DData = Acoustic2DData.ChangedWithoutSPL,
            UndoRedoActionName = action,
            UpdateLocalDto = true
        });
    }
}
