/*
 * Handles adding and removing circuit groups from front-end JSON. Both paths resolve an array id,
 * then run the service transaction, which returns the ids of the arrays whose SPL is affected.
 * They then tell the client to reload properties and refresh the local array DTOs for those ids.
 * Finally they raise circuit-grouping, SPL and acoustic-changed events. The two constant labels
 * name the user action carried by the last event. No step is guarded, so a malformed body or a
 * service failure reaches the caller.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
  public class CircuitGroupHandler : ICircuitGroupHandler
  {
    private const string ADD_GROUP = "Add Group";
    private const string REMOVE_GROUP = "Remove Group";
    private readonly ICircuitGroupService _circuitGroupService;
    private readonly ISolrozoManager _solrozoManager;
    private readonly IPredictionEvents _predictionEvents;
    private readonly INewArrayLoaderService _newArrayLoaderService;
    private readonly IArraySystemsService _arraySystemsService;

    public CircuitGroupHandler(ICircuitGroupService circuitGroupService, ISolrozoManager solrozoManager,
      IPredictionEvents predictionEvents, INewArrayLoaderService newArrayLoaderService, IArraySystemsService arraySystemsService)
    {
      _circuitGroupService = circuitGroupService;
      _solrozoManager = solrozoManager;
      _predictionEvents = predictionEvents;
      _newArrayLoaderService = newArrayLoaderService;
      _arraySystemsService = arraySystemsService;
    }

    public void AddRequest(string body)
    {
      AddRemoveCircuitGroupRequest circuitGroupRequest = JsonConvert
          .DeserializeObject<AddRemoveCircuitGroupRequest>(body);
      // The transaction runs on the resolved array id, but the reload message below carries the id
      // exactly as received.
      string systemId = GetSystemGroupArrayIdIfRequired(circuitGroupRequest.SystemGroupArrayId);
      // The returned ids, not the request's cabinets, decide which arrays are refreshed and
      // redrawn in the steps that follow.
      List<string> splArrayIds = _circuitGroupService.AddTransaction(systemId, circuitGroupRequest.CabinetIds);
      PropertiesReloadResponseDTO reloadResponseDTO = new PropertiesReloadResponseDTO(circuitGroupRequest.SystemGroupArrayId, "prediction.geometry.reloadproperties", "SUCCESS", "");
      _solrozoManager.SendMessageAsync(reloadResponseDTO);
      // Local DTOs are updated before any event fires, so a listener that reads them sees the new
      // grouping.
      _newArrayLoaderService.UpdateCGInLocalArrayDTOCollection(splArrayIds);
      _predictionEvents.FireCircuitGroupingChangedEvent(this, new CircuitChangedEventArgs { SystemGroupArrayIds = splArrayIds });
      FireSplChangedEvent(splArrayIds);
      _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(ADD_GROUP));
    }
    public void RemoveRequest(string body)
    {
      AddRemoveCircuitGroupRequest circuitGroupRequest = JsonConvert
          .DeserializeObject<AddRemoveCircuitGroupRequest>(body);
      string systemId = GetSystemGroupArrayIdIfRequired(circuitGroupRequest.SystemGroupArrayId);
      // Remove mirrors AddRequest step for step. Only the service call and the action label
      // differ.
      List<string> splArrayIds = _circuitGroupService.RemoveTransaction(systemId, circuitGroupRequest.CabinetIds);
      PropertiesReloadResponseDTO reloadResponseDTO = new PropertiesReloadResponseDTO(circuitGroupRequest.SystemGroupArrayId, "prediction.geometry.reloadproperties", "SUCCESS", "");
      _solrozoManager.SendMessageAsync(reloadResponseDTO);
      _newArrayLoaderService.UpdateCGInLocalArrayDTOCollection(splArrayIds);
      _predictionEvents.FireCircuitGroupingChangedEvent(this, new CircuitChangedEventArgs { SystemGroupArrayIds = splArrayIds });
      FireSplChangedEvent(splArrayIds);
      _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs(REMOVE_GROUP));
    }

    private void FireSplChangedEvent(List<string> linkedArrayIds)
    {
      // Uses the DrawAll mode over exactly the ids the transaction returned, with UpdateLocalDto
      // set to true.
      SPLEventArgs splArgs = new() { Acoustic2DData = PredictionDTO.AcousticsDTO.Acoustic2DData.DrawAll, SystemGroupArrayIds = linkedArrayIds, UpdateLocalDto = true };
      _predictionEvents.FireSPLChangedEvent(this, splArgs);
    }

    private string GetSystemGroupArrayIdIfRequired(string assetId)
    {
      string systemGroupArrayId = string.Empty;
      // Ids starting with "a_" are used as array ids as they stand. Any other id is treated as a
      // system group and replaced by its first array id. A null id throws here.
      if (assetId.StartsWith("a_"))
        systemGroupArrayId = assetId;
      else
        systemGroupArrayId = _arraySystemsService.GetFirstArrayIdInSystemGroup(assetId);

      return systemGroupArrayId;
    }
  }
}
