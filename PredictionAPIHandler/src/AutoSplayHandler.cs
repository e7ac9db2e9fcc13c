/*
 * Turns front-end JSON requests about auto splay points into service transactions. The add, remove
 * and update paths share one shape: deserialize the body into a MarkersDTO, run the matching
 * transaction, then raise an acoustic-changed event with a user-action label. Any exception in
 * those steps is logged and swallowed, so the caller gets no error. The send path reads the
 * current points for one system group array id and pushes them to the client under a fixed message
 * topic.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    public class AutoSplayHandler : IAutoSplayHandler
    {
        #region Private Variables
        private readonly IAutoSplayService _autoSplayService;
        private readonly IPredictionEvents _predictionEvents;
        private readonly ISolrozoManager _solrozoManager;
        #endregion

        #region Constructors
        public AutoSplayHandler(IAutoSplayService autoSplayService, IPredictionEvents predictionEvents,
          ISolrozoManager solrozoManager)
        {
            _autoSplayService = autoSplayService;
            _predictionEvents = predictionEvents;
            _solrozoManager = solrozoManager;
        }

        #endregion

        #region Interface methods
        /// <summary>
        /// Adds the auto splay point request.
        /// </summary>
        /// <param name="content">The content.</param>
        public void AddAutoSplayPointRequest(string content)
        {
            try
            {
                // A body of JSON null yields a null request that is passed on as it is. Malformed
                // JSON throws, lands in the catch, and the event is never raised.
                MarkersDTO request = JsonConvert.DeserializeObject<MarkersDTO>(content);
                _autoSplayService.AddAutoSplayPointTransaction(request);
                // The event fires only after the transaction returns without throwing, so
                // listeners are not told about a change that failed.
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Auto splay point added"));
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Removes the auto splay point request.
        /// </summary>
        /// <param name="content">The content.</param>
        public void RemoveAutoSplayPointRequest(string content)
        {
            try
            {
                MarkersDTO request = JsonConvert.DeserializeObject<MarkersDTO>(content);
                _autoSplayService.RemoveAutoSplayPointTransaction(request);
                // Same order as the add path: the transaction runs first, then the event.
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Auto splay point removed"));
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Updates the auto splay point request.
        /// </summary>
        /// <param name="content">The content.</param>
        public void UpdateAutoSplayPointRequest(string content)
        {
            try
            {
                MarkersDTO request = JsonConvert.DeserializeObject<MarkersDTO>(content);
                _autoSplayService.UpdateAutoSplayPointTransaction(request);
                // The label string is what listeners receive as the user action for this update.
                _predictionEvents.FireAcousticChangedEvent(this, new UserActionEventArgs("Auto splay point updated"));
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        /// <summary>
        /// Gets auto splay points.
        /// </summary>
        /// <param name="systemGroupArrayId">The request.</param>
        public void SendAutoSplayPoints(string systemGroupArrayId)
        {
            // Unlike the three mutating methods, this one has no try/catch, so a failure here
            // reaches the caller.
            MarkersDTO markersDTO = _autoSplayService.GetAutoSplayPointsTransaction(systemGroupArrayId);
            // The points are wrapped in the probes response type with a hard-coded SUCCESS status
            // and an empty message.
            ProbesResponseDTO response = new (markersDTO, "prediction.geometry.autosplaypoints", "SUCCESS", "");
            _solrozoManager.SendMessageAsync(response);
        }
        #endregion
    }
}
