/*
 * Coordinates acoustics data across several services. Reading merges the stored acoustics data
 * with the current system groups from the array systems service and returns a clone. Updating
 * writes the DTO to data access first, then rebuilds mechanical frame details and view points from
 * its system groups. It fires a system-group-deleted event last, and only when the DTO has no
 * system groups left. Clearing acoustics delegates to the loudspeakers data access.
 */
using VenueSynthesisService.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using PredictionDTO.UndoRedoDTO;
using PredictionMechanicalConfiguration;

namespace VenueSynthesisService.AcousticsAndMechanics;

public class AcousticsService : IAcousticsService
{
    private readonly IArraySystemsService _arraySystemsService;
    private readonly VenueSynthesisDataAccess.Interfaces.Acoustics.IAcousticsDataAccess _acousticsDataAccess;
    private readonly IMechanical _mechanical;
    private readonly PredictionSystems.Interfaces.IPredictionAccousticsAPIs _predictionAcousticsAPI;
    private readonly Infrastructure.Interfaces.IPredictionEvents _predictionEvents;
    private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;


    public AcousticsService(IArraySystemsService arraySystemsService,
        VenueSynthesisDataAccess.Interfaces.Acoustics.IAcousticsDataAccess acousticsDataAccess,
        IMechanical mechanical,
        PredictionSystems.Interfaces.IPredictionAccousticsAPIs predictionAcousticsAPI,
        Infrastructure.Interfaces.IPredictionEvents predictionEvents,
        ILoudspeakersDataAccess loudspeakersDataAccess)
    {
        _arraySystemsService = arraySystemsService;
        _acousticsDataAccess = acousticsDataAccess;
        _mechanical = mechanical;
        _predictionAcousticsAPI = predictionAcousticsAPI;
        _predictionEvents = predictionEvents;
        _loudspeakersDataAccess = loudspeakersDataAccess;
    }
    public void ClearAcoustics()
    {
        _loudspeakersDataAccess.ClearAcoustics();
    }

    public AcousticsDTO GetAcousticsData()
    {
        var acousticsDTO = _acousticsDataAccess.GetAcousticsData();

        // The system groups and their linked id list come from the array systems service at call
        // time, not from the stored acoustics data.
        var systemGroupIds = _arraySystemsService.GetAllSystemGroupIds();
        acousticsDTO.SystemGroupDTOs = _arraySystemsService.GetSystemGroups(systemGroupIds);
        acousticsDTO.SystemGroupsIdLinkedList = _arraySystemsService.GetSystemGroupsIdLinkedList();


        // The caller gets the result of Clone rather than the object returned by data access.
        return (AcousticsDTO)acousticsDTO.Clone(); 
    }

    public void UpdateAcoustics(AcousticsDTO acousticsDTO)
    {
        _acousticsDataAccess.UpdateAcoustics(acousticsDTO);

        //update mechanical data 
        UpdateFrameDetailsME(acousticsDTO.SystemGroupDTOs);

        UpdateViewPoints(acousticsDTO.SystemGroupDTOs);


        // Runs last, so event handlers run after the data, frame details and view points have been
        // updated.
        ResetActiveSystemGroupId(acousticsDTO);

    }

    private void ResetActiveSystemGroupId(AcousticsDTO acousticsDTO)
    {
        var ids = acousticsDTO.SystemGroupDTOs.Select(x => x.SystemGroupId);
        // The event fires only when the update leaves no system groups; in every other case
        // nothing happens.
        if (!ids.Any())
        {
            _predictionEvents.FireSystemGroupDeleted(this, EventArgs.Empty);
        }
    }

    private void UpdateViewPoints(List<PredictionDTO.ArrayTemplate.SystemGroupDTO> systemGroupDTOs)
    {
        foreach (var systemGroupDTO in systemGroupDTOs)
        {
            // Only groups that the prediction API reports as distributed subwoofer systems have
            // their view points written; view points of other groups are left unchanged.
            if (_predictionAcousticsAPI.IsDistributedSubwooferSystem(systemGroupDTO.Configuration))
            {
                foreach (var item in systemGroupDTO.LoudSpeakerDTO)
                {
                    // View points are stored under each loudspeaker's generated id, replacing any
                    // earlier entry for that id.
                    Common.MELDAVEL.ViewPoints.AddOrUpdate(item.GeneratedLoudSpeakerId, item.ViewPoints);
                }
            }
        }
    }

    private void UpdateFrameDetailsME(List<PredictionDTO.ArrayTemplate.SystemGroupDTO> systemGroupDTOs)
    {
        //First clear previous data
        _mechanical.ClearFrameDetailsME(null);

        foreach (var systemGroupDTO in systemGroupDTOs)
        {
            // Every MechanicalData key across all groups is sent with its frame details, one call
            // per entry.
            foreach (var item in systemGroupDTO.MechanicalData)
            {
                _mechanical.SetFrameDetailsME(item.Key, item.Value.LoudSpeakerFrames.FrameDetailsME);
            }
        }

    }
}
