/*
 * Forwards create, update, delete and visualization-file requests for special geometry to the
 * injected handler. Each request is answered with a plain-text acknowledgement once the handler
 * call returns. Create and delete take their key from the query string, update reads the whole
 * body as text, and the visualization request takes no input. Failures are logged and reported as
 * 200 with a "Failed:" message.
 */
using AceProcessor;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SpecialGeometryController : Controller
    {
        /// <summary>
        /// All the work, including any parsing of request text, happens in this handler.
        /// </summary>
        private readonly ISpecialGeometryHandler _specialGeometryHandler;

        public SpecialGeometryController(ISpecialGeometryHandler spatHandler)
        {
            _specialGeometryHandler = spatHandler;
        }

        /// <summary>
        /// modelName comes from the query string and is passed through unchanged.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult CreateSpecialGeometry(string modelName)
        {
            try
            {
                _specialGeometryHandler.CreateSpecialGeometry(modelName);
                return Ok("CreateSpecialGeometry Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok($"CreateSpecialGeometry Failed: {ex.Message}");
            }
        }

        /// <summary>
        /// The raw body text is the update payload; the handler does any parsing.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> UpdateSpecialGeometry()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    _specialGeometryHandler.UpdateSpecialGeometry(request);
                }

                return Ok("UpdateSpecialGeometry Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok($"UpdateSpecialGeometry Failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Removes the geometry identified by specialGeometryId from the query string.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult DeleteSpecialGeometry(string specialGeometryId)
        {
            try
            {
                _specialGeometryHandler.DeleteSpecialGeometry(specialGeometryId);
                return Ok("DeleteSpecialGeometry Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok($"DeleteSpecialGeometry Failed: {ex.Message}");
            }
        }

        /// <summary>
        /// Triggers the handler to send the visualization files; the HTTP reply carries only the
        /// acknowledgement text.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult GetSpecialGeometryVisualizationFiles()
        {
            try
            {
                _specialGeometryHandler.SendSpecialGeometryVisualizationFiles();
                return Ok("GetSpecialGeometryVisualizationFiles Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok($"GetSpecialGeometryVisualizationFiles Failed: {ex.Message}");
            }
        }
    }
}
