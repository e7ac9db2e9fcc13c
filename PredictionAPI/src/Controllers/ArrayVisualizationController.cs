/*
 * Exposes endpoints under api/ArrayVisualization that pass visualization requests to the injected
 * IArrayVisualizationHandler. Exceptions are logged through PredictionLogger and returned as 200
 * OK with a failure text, so only the reply text marks an error.
 */
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using PredictionDTO.RequestsDTO;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// controller to handle requests from FE regarding speaker visualization
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class ArrayVisualizationController : ControllerBase
    {
        private readonly IArrayVisualizationHandler _speakerVisualizationHandler;
        public ArrayVisualizationController(IArrayVisualizationHandler speakerVisualizationHandler)
        {
            _speakerVisualizationHandler = speakerVisualizationHandler;
        }

        [HttpGet()]
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        /// <summary>
        /// seriesName is bound from the query string and echoed in the success text, e.g.
        /// seriesName=X gives "GetSeriesVisualizationFiles: X Request Received".
        /// </summary>
        [HttpPost("[action]")]
        public ActionResult GetSeriesVisualizationFiles(string seriesName)
        {
            try
            {
                _speakerVisualizationHandler.GetSeriesVisualizationFiles(seriesName);
                return Ok("GetSeriesVisualizationFiles: " + seriesName + " Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                // The failure text starts with "GetVisualizationFiles failed: " rather than the
                // action name, so a client matching on text must use this prefix.
                return Ok("GetVisualizationFiles failed: " + ex.Message);
            }
        }

        [HttpPost("[action]")]
        public ActionResult GetTexturesPath()
        {
            try
            {
                // Unlike the acknowledgement-only actions, this returns content: the handler's
                // result is converted with GetMemoryStream, and that object becomes the 200 body.
                var texturePath = _speakerVisualizationHandler.GetTexturesPath();
                return Ok(texturePath.GetMemoryStream());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("GetTexturesPath failed: " + ex.Message);
            }
        }
    }
}
