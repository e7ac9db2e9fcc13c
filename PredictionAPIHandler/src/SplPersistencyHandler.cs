/*
 * Tracks whether the 3D SPL needs recalculation and whether the 2D SPL cache has been cleared.
 * Clear messages are sent to the front end once until the matching flags are reset. It listens to
 * SPL-changed events, which may mark 3D and clear 2D data for the event's arrays. It also listens
 * to venue-changed events, which do both unless the action name contains a listed harmless action.
 * SPLHandler moves the flags through the public Set and Reset methods on mode and selection
 * changes.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using PredictionDTO.FEResponse;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers;

public class SplPersistencyHandler : ISplPersistencyHandler
{
    private readonly IPredictionEvents _predictionEvents;
    private readonly ISolrozoManager _solrozoManager;
    private readonly IAcoustics2DDataService _acoustics2DDataService;

    /// <summary>
    /// Once a clear message is sent these stay true and suppress repeats, until
    /// Reset3dSplPersistentFlags, Reset2dSplPersistentFlags or SetAllSplPersistentFlagsToDefault
    /// sets them false.
    /// </summary>
    private bool _isClear3dSplSent;
    private bool _isClear2dSplSent;

    /// <summary>
    /// Both start true, so a fresh handler reports that 3D needs recalculation and that the 2D
    /// cache counts as cleared.
    /// </summary>
    private bool _recalculate3dSpl = true;
    private bool _is2dSplCacheCleared = true;
    
    /// <summary>
    /// Matched as substrings of the venue action name. For example, "Rename array" contains
    /// "Rename" and leaves SPL state untouched.
    /// </summary>
    private readonly HashSet<string> _venuePropertiesNotAffectingSpl = new()
    {
        "Rename", "Lock", "Unlock", "Create Group", "Ungroup",
        ": disabled orbit transparency", ": enabled orbit transparency"
    };

    public SplPersistencyHandler(IPredictionEvents predictionEvents, ISolrozoManager solrozoManager, IAcoustics2DDataService spl2DLocalRepo)
    {
        _predictionEvents = predictionEvents;
        _solrozoManager = solrozoManager;
        _acoustics2DDataService = spl2DLocalRepo;

        _predictionEvents.VenueChanged += OnVenueChagned;
        _predictionEvents.SPLChanged += OnSplChanged;
    }
  
    private void OnSplChanged(object sender, EventArgs e)
    {
        var splEventArgs = e as SPLEventArgs;

        Handle3dSplPersistency(splEventArgs);
        Handle2dSplPersistency(splEventArgs);
    }

    private void Handle3dSplPersistency(SPLEventArgs args)
    {
        if (Is3dSplSetRequired(args))
        {
            Set3dSplPersistenceFlagsAndSendClear3dSplToFE();
        }
    }

    private void Handle2dSplPersistency(SPLEventArgs args)
    {
        if (args.IsClearSpl)
        {
            // Unlike Clear2dSplCacheAndSendClear2dSplToFE, this clears even when the cache is
            // already flagged cleared. It is limited to the event's array ids, and the message
            // depends on the tab and on _isClear2dSplSent.
            _is2dSplCacheCleared = true;
            _acoustics2DDataService.ClearAll2DData(args.SystemGroupArrayIds);
            SendClear2dSplToFEIfNeeded();
        }
    }

    public void SendClear2dSplToFEIfNeeded()
    {
        if (IsSendClear2dSpltoFe() && !_isClear2dSplSent)
        {
            SendClear2dSpltoFE();
            _isClear2dSplSent = true;
        }
    }

    private bool IsSendClear2dSpltoFe()
    {
        // Tab "3" always qualifies; tab "2" qualifies only while in 3D mode.
        return _solrozoManager.ActiveTabInfo == "2" && AcousticStateSettings.ActiveMode == "3D" ||
               _solrozoManager.ActiveTabInfo == "3";
    }

    private bool Is3dSplSetRequired(SPLEventArgs splEventArgs)
    {
        // Tab "3" marks 3D for any SPL change. Tab "2" does so only in 2D mode when the change
        // clears SPL.
        return (_solrozoManager.ActiveTabInfo == "2" &&
               AcousticStateSettings.ActiveMode == "2D" &&
               splEventArgs.IsClearSpl) || _solrozoManager.ActiveTabInfo == "3";
    }

    private void OnVenueChagned(object sender, EventArgs e)
    {
        var args = e as UserActionEventArgs;

        // Example: "Lock" matches and nothing happens. An action matching none of the entries
        // marks 3D and clears the 2D cache.
        if (!_venuePropertiesNotAffectingSpl.Any(x => args.UserAction.Contains(x)))
        {
            Set3dSplPersistenceFlagsAndSendClear3dSplToFE();
            Clear2dSplCacheAndSendClear2dSplToFE();
        }
    }

    public void Set3dSplPersistenceFlagsAndSendClear3dSplToFE()
    {
        _recalculate3dSpl = true;

        if (!_isClear3dSplSent)
        {
            var response = new FEResponseDTO("prediction.geometry.clear3dspl", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(response);
            _isClear3dSplSent = true;
        }
    }


    public void Clear2dSplCacheAndSendClear2dSplToFE()
    {
        // Acts only when the cache is not yet flagged cleared. The message is then sent without
        // checking _isClear2dSplSent.
        if (!_is2dSplCacheCleared)
        {
            _acoustics2DDataService.ClearAll2DData(new List<string>());
            SendClear2dSpltoFE();
            _is2dSplCacheCleared = true;
        }
    }

    private void SendClear2dSpltoFE()
    {
        var response = new FEResponseDTO("prediction.geometry.clear2dspl", "SUCCESS", "");
        _solrozoManager.SendMessageAsync(response);
    }

    public void Reset3dSplPersistentFlags()
    {
        _recalculate3dSpl = false;
        _isClear3dSplSent = false;
    }

    public void Reset2dSplPersistentFlags()
    {
        _is2dSplCacheCleared = false;
        _isClear2dSplSent = false;
    }

    public bool IsRecalculate3dSpl() => _recalculate3dSpl;    

    public void Set3dSplPersistentFlags()
    {
        _recalculate3dSpl = true;
        _isClear3dSplSent = true;
    }

    public void Set2dSplPersistentFlags()
    {
        _is2dSplCacheCleared = true;
        _isClear2dSplSent = true;
    }

    public bool IsRecalculate2dSpl() => _is2dSplCacheCleared;

    /// <summary>
    /// Returns the flags to their initial values: 3D needs recalculation, the 2D cache counts as
    /// cleared, and no clear message is recorded as sent.
    /// </summary>
    public void SetAllSplPersistentFlagsToDefault()
    {        
        _isClear3dSplSent = false;
        _recalculate3dSpl = true;

        _is2dSplCacheCleared = true;
        _isClear2dSplSent = false;        
    }

    ~SplPersistencyHandler()
    {
        _predictionEvents.VenueChanged -= OnVenueChagned;
        _predictionEvents.SPLChanged -= OnSplChanged;
    }
}
