/*
 * Accepts add, update and remove requests for auto-splay points under api/AutoSplay/{method name}
 * and passes each request body, as raw text, to the injected IAutoSplayHandler. None of the three
 * actions parses the body, so its format is checked only by the handler. Every exception is logged
 * through PredictionLogger and returned as 200 OK with "<action> failed: " plus the message, so
 * success and failure differ only in the reply text.
 */
using System.Reflection;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Utilities;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// controller to handle requests from FE regarding array systems (Clusters/CBTs/etc)
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class AutoSplayController(IAutoSplayHandler autoSplayHandler) : ControllerBase
    {
        /// <summary>
        /// Each of the three actions makes exactly one call on this handler.
        /// </summary>
        private readonly IAutoSplayHandler _autoSplayHandler = autoSplayHandler;

        [HttpPost("[action]")]
        public async Task<IActionResult> AddAutoSplayPoint()
        {
            try
            {
                // The body is read by hand instead of through [FromBody], so any content type is
                // accepted, and an empty body reaches the handler as an empty string.
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _autoSplayHandler.AddAutoSplayPointRequest(requestStr);
                // The reply only confirms that the handler call returned without throwing; it
                // carries no result.
                return Ok("AddAutoSplayPoint Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("AddAutoSplayPoint failed: " + ex.Message);
            }
        }

        [HttpPost("[action]")]
        public async Task<IActionResult> UpdateAutoSplayPoint()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _autoSplayHandler.UpdateAutoSplayPointRequest(requestStr);
                return Ok("UpdateAutoSplayPoint Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("UpdateAutoSplayPoint failed: " + ex.Message);
            }
        }

        [HttpPost("[action]")]
        public async Task<IActionResult> RemoveAutoSplayPoint()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _autoSplayHandler.RemoveAutoSplayPointRequest(requestStr);
                return Ok("RemoveAutoSplayPoint Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("RemoveAutoSplayPoint failed: " + ex.Message);
            }
        }
    }
}
