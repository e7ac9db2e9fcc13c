/*
 * Serves array visualization data to the front end in two ways. A series request takes every array
 * system id the acoustics API reports for the series, builds one visualization-files DTO per id,
 * and pushes the whole batch as one message through the messaging manager. The textures path is
 * fetched from the visualization service and returned directly as a JSON string. The three
 * dependencies are set once in the constructor and only read afterwards.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionDTO;
using PredictionDTO.ArrayTemplate;
using System.Reflection;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace PredictionAPIHandler.Handlers
{
    public class ArrayVisualizationHandler : IArrayVisualizationHandler
    {
        #region PrivateVars
        private readonly IArrayVisualizationService _speakerVisualizationService;
        private readonly ISolrozoManager _solrozoManager;
        private readonly PredictionSystems.Interfaces.IPredictionAccousticsAPIs _predictionAccousticsAPIs;
        #endregion
        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayVisualizationHandler"/> class.
        /// </summary>
        /// <param name="speakerVisualizationService">The speaker visualization service.</param>
        /// <param name="solrozoManager">The solrozo manager.</param>
        public ArrayVisualizationHandler(IArrayVisualizationService speakerVisualizationService, ISolrozoManager solrozoManager, PredictionSystems.Interfaces.IPredictionAccousticsAPIs predictionAccousticsAPIs)
        {
            this._speakerVisualizationService = speakerVisualizationService;
            this._solrozoManager = solrozoManager;
            _predictionAccousticsAPIs = predictionAccousticsAPIs;
        }
        #endregion

        /// <summary>
        /// Returns to the caller at once while the work runs on a thread-pool task. The result
        /// reaches the client only as the pushed message, never as a return value, so callers
        /// cannot await completion or see failures.
        /// </summary>
        public async void GetSeriesVisualizationFiles(string seriesName)
        {
            await Task.Run(() => 
            {
                try
                {
                    List<VisualizationFilesDto> responseData = new List<VisualizationFilesDto>();
                    // An empty id list still produces a SUCCESS message that carries an empty
                    // list.
                    List<string> systemGroupArrayIds = _predictionAccousticsAPIs.GetArraySystemIdsBySeries(seriesName);
                    foreach (string systemArrayId in systemGroupArrayIds)
                    {
                        // Ids are processed in the order the acoustics API returned them, so the
                        // response list keeps that order.
                        responseData.Add(_speakerVisualizationService.GetVisualizationFiles(systemArrayId));
                    }
                    VisualizationFilesResponseDTO response = new VisualizationFilesResponseDTO(responseData,
                      "prediction.geometry.seriesvisualizationfiles", "SUCCESS", "");
                    _solrozoManager.SendMessageAsync(response);
                }
                catch (Exception exception)
                {
                    // A failure for any single array id drops the whole batch. Nothing is sent and
                    // the exception is only logged.
                    PredictionLogger.Error(exception,
                      $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                }
            });
        }

        #region Public Methods
        public string GetTexturesPath()
        {
            // Unlike the series call, this one is synchronous and hands the serialized DTO back to
            // the caller.
            PredictionDTO.FEResponse.TexturesPathResponseDTO response = _speakerVisualizationService.GetTexturesPath();
            string responseMessage = JsonConvert.SerializeObject(response);
            return responseMessage;
        }
        #endregion
    }
}
