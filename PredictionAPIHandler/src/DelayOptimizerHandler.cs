/*
 * Runs the delay optimizer round trip and keeps the client in step with delay changes. Optimize
 * turns the front end's filter map into an input and checks locks, arrays and planes. On success
 * it sends quick-SPL data to the ACE communicator under a fresh request id stored in a concurrent
 * dictionary. OnDelayOptimizer is the callback that matches the reply by that id, rounds and
 * remaps the delays, caches the per-array pre-delays for Apply, and pushes the result. A flag
 * records that delays changed, so turning the optimizer off can trigger an SPL redraw.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionAPIHandler.Handlers;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.RequestsDTO;
using PredictionSnapshots.Interfaces;
using System.Collections.Concurrent;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
  public class DelayOptimizerHandler : IDelayOptimizerHandler
  {
    #region Private Variables
    /// <summary>
    /// Pending requests keyed by the GUID sent to ACE. An entry lives from sending until its reply
    /// is handled or the request is cancelled.
    /// </summary>
    private readonly ConcurrentDictionary<string, DelayOptimizerInput> _requestIdsWithInput = new ConcurrentDictionary<string, DelayOptimizerInput>();
    private const string _allArrayLockedErrorMessage = "Lock Delay must be disabled for at least one checked array";
    private const string _noAudiencePlaneErrorMessage = "Add and enable the visibility of at least one Audience Plane to run Delay Optimizer";
    private const string _noArraysErrorMessage = "Select Arrays to Optimize";
    private readonly IDelayOptimizerService _delayOptimizerService;
    private readonly IProjectSettingsSnapshot _projectSettingsSnapshot;
    private readonly ISolrozoManager _solrozoManager;
    private readonly INewArrayLoaderService _newArrayLoaderService;
    private readonly IArraySystemsService _arraySystemsService;
    private readonly IPredictionEvents _predictionEvents;
    private readonly IAceCommunicator _aceCommunicator;
    /// <summary>
    /// Pre-delays from the last callback, keyed by the ids ACE used. Apply passes this list on
    /// unchanged, so it holds data only after a reply has been handled.
    /// </summary>
    private List<DelayOptimizerDelay> _delayFromAce;
    /// <summary>
    /// Set by Apply, UpdateDelay and UpdateLockDelay, and cleared when the optimizer is switched
    /// on. It is read only in SetDelayOptimizer.
    /// </summary>
    private bool _splNeeded;
    #endregion

    #region Constructor
    public DelayOptimizerHandler(IDelayOptimizerService delayOptimizerService, IProjectSettingsSnapshot projectSettingsSnapshot,
      ISolrozoManager solrozoManager, INewArrayLoaderService newArrayLoaderService,
      IArraySystemsService arraySystemsService, IPredictionEvents predictionEvents,
      IAceCommunicator aceCommunicator)
    {
      _delayOptimizerService = delayOptimizerService;
      _projectSettingsSnapshot = projectSettingsSnapshot;
      _solrozoManager = solrozoManager;
      _aceCommunicator = aceCommunicator;
      _newArrayLoaderService = newArrayLoaderService;
      _arraySystemsService = arraySystemsService;
      _predictionEvents = predictionEvents;
      // Relays delay changes raised elsewhere to the client. The finalizer removes this
      // subscription.
      _predictionEvents.OnDelayChanged += OnDelayChanged;
    }

    private void OnDelayChanged(object sender, EventArgs e)
    {
      DelayEventArgs eventArgs = e as DelayEventArgs;
      List<DelayOptimizerDelayModel> delayModels = new ();
      // Each affected array id gets its own entry, all carrying the same delay value from the
      // event.
      eventArgs.SystemGroupArrayIds.ForEach(systemGroupArrayId =>
      {
        delayModels.Add(new ()
        {
          SystemGroupArrayId = systemGroupArrayId,
          Delay = eventArgs.Delay
        });
      });

      DelayOptimizerDelayResponseDto reloadResponseDTO = new DelayOptimizerDelayResponseDto(delayModels, "prediction.geometry.delayoptimizerdelay", "SUCCESS", "");
      _solrozoManager.SendMessageAsync(reloadResponseDTO);
    }
    #endregion
    public void Apply()
    {
      _delayOptimizerService.Apply(_delayFromAce);
      _splNeeded = true;
      _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Delay Optimizer: Delay Optimized"));
    }

    public void CancelDelayOptimize()
    {
      // Takes whichever pending request the dictionary enumerates first. With one request in
      // flight, that is the one.
      KeyValuePair<string, DelayOptimizerInput> selectedPair = _requestIdsWithInput.FirstOrDefault();
      // A default pair, with a null key and a null value, means the dictionary was empty, so
      // nothing is cancelled.
      if (!selectedPair.Equals(new KeyValuePair<string, DelayOptimizerInput>()))
      {
        _aceCommunicator.SendCancelOperation(selectedPair.Key);
        // Clearing every entry makes any late reply fail the lookup in OnDelayOptimizer, so it is
        // ignored.
        _requestIdsWithInput.Clear();
      }
    }

    public void Optimize(string content)
    {
      // The body is a map from a string key to a list of ids. The service uses it to choose the
      // arrays to optimize.
      Dictionary<string, List<string>> filteredArraysInformation = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(content);
      DelayOptimizerInput delayOptimizerInput = _delayOptimizerService.GetSystemGroupArrayIdsToOptimize(filteredArraysInformation);
      TriggerDelayOptimizer(delayOptimizerInput);
    }

    private void TriggerDelayOptimizer(DelayOptimizerInput delayOptimizerInput)
    {
      try
      {
        // When at least one array is selected and every one is delay-locked, a failure message is
        // sent and nothing goes to ACE. An empty selection skips this check and is reported later
        // as no arrays.
        if (delayOptimizerInput.SystemGroupArrayIds.Count > 0 && IsAllArraysLocked(delayOptimizerInput.SystemGroupArrayIds))
        {
          DelayOptimizerResponseDto allLockedResponseDto = new DelayOptimizerResponseDto(null, "prediction.geometry.delayoptimizerdata", "FAILURE", _allArrayLockedErrorMessage);
          _solrozoManager.SendMessageAsync(allLockedResponseDto);
          return;
        }

        var aceArrays = _newArrayLoaderService.GetArraysDataFromLocal(delayOptimizerInput.SystemGroupArrayIds);
        bool isDelaySpreadPlanesExists = _delayOptimizerService.IsDelayOptimizerPlanesExists();
        // Both conditions must hold to run. Otherwise the warning helper reports which one failed.
        if (aceArrays.Arrays.Count > 0 && isDelaySpreadPlanesExists)
        {
          //For clearing previous results in FE
          SendClearSignalR();
          // The clear message goes out before the initiate message, so the client drops old
          // results before the new run starts.
          SendInitiateSignalR();

          var quickSPLData = new QuickSPLData
          {
            Arrays = aceArrays.Arrays,
            Planes = _arraySystemsService.GetSplPlanes(true, false, false),
            ProjectData = _projectSettingsSnapshot.ProjectData
          };
          // A new GUID for each run. It is stored before sending so that even a fast reply can
          // find its input.
          var requestId = Guid.NewGuid().ToString();
          _requestIdsWithInput[requestId] = delayOptimizerInput;
          var aceData = JsonConvert.SerializeObject(quickSPLData);
          // The reply arrives later through OnDelayOptimizer, not as a return value.
          _aceCommunicator.SendDelayOptimizerData(aceData, requestId, OnDelayOptimizer);
        }
        else
        {
          ShowWarningNotification(aceArrays, isDelaySpreadPlanesExists);
        }
      }
      catch (Exception exception)
      {
        PredictionLogger.Error(exception, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
      }
    }

    private void ShowWarningNotification(PredictionDTO.Ucf.NewAceArraysDto arraysDto, bool isDelaySpreadPlanesExists)
    {
      // Missing arrays take priority. If both arrays and planes are missing, only the no-arrays
      // message is sent.
      if (arraysDto.Arrays.Count == 0)
      {
        DelayOptimizerResponseDto noArraysResponse = new DelayOptimizerResponseDto(null, "prediction.geometry.delayoptimizerdata", "FAILURE", _noArraysErrorMessage);
        _solrozoManager.SendMessageAsync(noArraysResponse);
        return;
      }

      if (!isDelaySpreadPlanesExists)
      {
        DelayOptimizerResponseDto noPlanesResponse = new DelayOptimizerResponseDto(null, "prediction.geometry.delayoptimizerdata", "FAILURE", _noAudiencePlaneErrorMessage);
        _solrozoManager.SendMessageAsync(noPlanesResponse);
      }
    }

    private bool IsAllArraysLocked(List<string> systemGroupArrayIds)
    {
      return _delayOptimizerService.IsAllArraysLocked(systemGroupArrayIds);
    }
    #region Events
    #region Delay Optimizer Events
    private void OnDelayOptimizer(ACEDataStructure aceDataStructure)
    {
      // The cached delays are reset on every callback, even for replies that are then ignored or
      // fail.
      _delayFromAce = new List<DelayOptimizerDelay>();
      // Ignores replies whose id is no longer pending, such as after a cancel, and replies for
      // other operation types.
      if (_requestIdsWithInput.TryGetValue(aceDataStructure.RequestID, out DelayOptimizerInput delayOptimizerInput)
      && aceDataStructure.OperationType.Equals("DelayOptimizer"))
      {
        DelayOptimizerAceResponse aceResult = null;
        string status = "FAILURE";
        try
        {
          var aceStatus = aceDataStructure.Status;
          // Any status other than SUCCESS leaves the status as FAILURE and the result null.
          if (aceStatus.ToString().Equals("SUCCESS"))
          {
            status = "SUCCESS";
            aceResult = JsonConvert.DeserializeObject<DelayOptimizerAceResponse>(aceDataStructure.Data);
            // Rounding runs before remapping, so both the cached delays and the copied values are
            // already at two decimals.
            RoundOffDecimals(aceResult);
            UpdateAceResponse(aceResult, delayOptimizerInput);
            aceResult.Delays = aceResult.Delays.OrderBy(x => HelperMethods.PadNumbers(x.SystemGroupArrayId)).ToList();
          }
        }
        catch (Exception exception)
        {
          status = "FAILURE";
          PredictionLogger.Error(exception, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
        }

        // Only the call that actually removes the entry sends a response, so each request is
        // answered at most once.
        if (_requestIdsWithInput.TryRemove(aceDataStructure.RequestID, out DelayOptimizerInput _))
        {
          DelayOptimizerResponseDto response = new DelayOptimizerResponseDto(aceResult, "prediction.geometry.delayoptimizerdata", status, "");
          _solrozoManager.SendMessageAsync(response);
        }
      }
    }

    /// <summary>
    /// Maps ACE's delays back onto client ids through InsideOutSystemGroupArrayIds, which is keyed
    /// by the id ACE used and valued by the client's id. Example: for the entry x→y and a delay of
    /// 3.5 on x, x with 3.5 is cached, and y gets 3.5. An id found neither as a key nor as a value
    /// is cached as it is.
    /// </summary>
    public void UpdateAceResponse(DelayOptimizerAceResponse aceResponse, DelayOptimizerInput delayOptimizerInput)
    {
      var newDelays = new List<DelayOptimizerDelay>();
      foreach (DelayOptimizerDelay delay in aceResponse.Delays)
      {
        var key = delay.SystemGroupArrayId;
        var preDelay = delay.PreDelay;
        // An id that maps to itself fails this test and then also fails the next one, because it
        // appears as a value. It is not cached.
        if (delayOptimizerInput.InsideOutSystemGroupArrayIds.TryGetValue(key, out string value) && key != value)
        {
          _delayFromAce.Add(new DelayOptimizerDelay
          {
            PreDelay = preDelay,
            SystemGroupArrayId = key
          });
          var originalDelay = aceResponse.Delays.FirstOrDefault(x => x.SystemGroupArrayId == value);
          if (originalDelay != null)
          {
            // If the client id already has a delay in the reply, it is overwritten in place rather
            // than duplicated.
            originalDelay.PreDelay = preDelay;
          }
          else
          {
            DelayOptimizerDelay newDelay = new DelayOptimizerDelay()
            {
              PreDelay = preDelay,
              SystemGroupArrayId = value
            };
            newDelays.Add(newDelay);
          }
        }
        else if (!delayOptimizerInput.InsideOutSystemGroupArrayIds.ContainsValue(key))
        {
          // Reached only by ids absent from the map entirely. An id that appears only as a value
          // is skipped.
          _delayFromAce.Add(new DelayOptimizerDelay
          {
            PreDelay = delay.PreDelay,
            SystemGroupArrayId = key
          });
        }
      }
      // New entries are added after the loop, because changing a List<T> while enumerating it
      // throws.
      aceResponse.Delays.AddRange(newDelays);
    }

    private void RoundOffDecimals(DelayOptimizerAceResponse aceResponse)
    {
      foreach (DelayOptimizerDelay delay in aceResponse.Delays)
      {
        // Two decimals, for example 1.234 becomes 1.23. The spread values below are rounded the
        // same way into a new list.
        delay.PreDelay = Math.Round(delay.PreDelay, 2);
      }
      var delaySpread = new List<double>();
      foreach (var spread in aceResponse.Graph.DelaySpread)
      {
        delaySpread.Add(Math.Round(spread, 2));
      }
      aceResponse.Graph.DelaySpread = delaySpread;
    }

    private void SendClearSignalR()
    {
      FEResponseDTO reloadResponseDTO = new FEResponseDTO("prediction.geometry.cleardelayoptimizer", "SUCCESS", "");
      _solrozoManager.SendMessageAsync(reloadResponseDTO);
    }

    private void SendInitiateSignalR()
    {
      FEResponseDTO reloadResponseDTO = new FEResponseDTO("prediction.geometry.initiatedelayoptimizer", "SUCCESS", "");
      _solrozoManager.SendMessageAsync(reloadResponseDTO);
    }

    #endregion
    #endregion
    public void SetDelayOptimizer(string content)
    {
      // The body is a bare JSON boolean.
      bool request = JsonConvert.DeserializeObject<bool>(content);
      _delayOptimizerService.SetDelayOptimizer(request);
      // Switching the optimizer on clears the flag, so no redraw follows. Switching it off redraws
      // SPL planes for all arrays only if delays changed since then.
      if (request)
        _splNeeded = false;

      if (_splNeeded)
      {
        var systemIds = _arraySystemsService.GetAllSystemGroupArrayIds();
        SPLEventArgs splArgs = new() { SystemGroupArrayIds = systemIds, Acoustic2DData = Acoustic2DData.Plane };
        _predictionEvents.FireSPLChangedEvent(this, splArgs);
      }
    }

    public void UpdateDelay(string content)
    {
      var delayModel = JsonConvert.DeserializeObject<DelayOptimizerDelayModel>(content);
      _delayOptimizerService.UpdateDelay(delayModel);
      // Marks that an SPL redraw is due the next time the optimizer is switched off.
      _splNeeded = true;
      _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Delay Optimizer: Delay Updated"));
    }
    public void UpdateLockDelay(string content)
    {
      var delayModel = JsonConvert.DeserializeObject<DelayOptimizerLockDelayModel>(content);
      // The lock results go back to the client before the acoustic-changed event is raised.
      var lockResults = _delayOptimizerService.UpdateLockDelay(delayModel);

      var lockResponseDto = new DelayOptimizerLockDelayResponseDto(lockResults, "prediction.geometry.delayoptimizerlockdelay", "SUCCESS", "");
      _solrozoManager.SendMessageAsync(lockResponseDto);

      _splNeeded = true;
      _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Delay Optimizer: Lock Delay Updated"));
    }

    #region Destructor
    ~DelayOptimizerHandler()
    {
      // Detaches the delay-changed handler registered in the constructor when this object is
      // finalized.
      _predictionEvents.OnDelayChanged -= OnDelayChanged;
    }
    #endregion
  }
}
