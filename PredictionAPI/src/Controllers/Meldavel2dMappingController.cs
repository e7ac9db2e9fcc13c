/*
 * Exposes Meldavel 2D mapping operations over HTTP. It forwards raw request body text or a
 * coverage angle to IMeldavel2dMappingHandler, or calls the handler's parameterless cancel and
 * clear methods. Each action reads what it needs, calls the handler once, and answers 200 OK with
 * a status string. An exception is logged with the action name and returned as 200 OK with its
 * message appended.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Utilities;
using Infrastructure;
using PredictionDTO.FEResponse;
using Infrastructure.Interfaces;
using System.Net.Mime;
using System.Text.Json;
using System.Net.Http.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// The field is spelled _meldavel2DMappingHandler and the type IMeldavel2dMappingHandler. Dependency
    /// injection must register IMeldavel2dMappingHandler, or the controller cannot be built.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class Meldavel2dMappingController : ControllerBase
    {
        /// <summary>
        /// Held for the controller's lifetime; every action delegates to it.
        /// </summary>
        private readonly IMeldavel2dMappingHandler _meldavel2DMappingHandler;
        public Meldavel2dMappingController(IMeldavel2dMappingHandler meldavel2DMappingHandler)
        {
            _meldavel2DMappingHandler = meldavel2DMappingHandler;
        }

        /// <summary>
        /// Reached as POST api/Meldavel2dMapping/SetMeldavelMappingOptions. The body text goes
        /// unchanged to SetMeldavelMappingSettingsRequest, which does any parsing.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetMeldavelMappingOptions(string action = "Action")
        {
            try
            {
                // Disposing the reader disposes Request.Body too, so the body can be read only
                // once in this action.
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _meldavel2DMappingHandler.SetMeldavelMappingSettingsRequest(body);
                }
                return Ok("SetDelaySpreadOptions Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetDelaySpreadOptions Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The handler is given the body text to calculate with. The reply carries no delay values,
        /// only a receipt string.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> CalculateDelay()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _meldavel2DMappingHandler.CalculateDelay(body);
                }
                return Ok("CalculateDelay Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CalculateDelay Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes no input; the controller only reports whether CancelMeldavelMapping threw.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult CancelMeldavelMapping()
        {
            try
            {
                _meldavel2DMappingHandler.CancelMeldavelMapping();
                return Ok("CancelMeldavelMapping Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CancelMeldavelMapping Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// coverageAngle is bound from the query string: POST
        /// api/Meldavel2dMapping/ResetDelay?coverageAngle=90 passes 90. If the parameter is
        /// missing, it binds as 0 and is still passed on.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetDelay(int coverageAngle)
        {
            try
            {
                _meldavel2DMappingHandler.ResetDelay(coverageAngle);
                return Ok("ResetDelay Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetDelay Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Clears through the handler; a failure reply reads "ClearMeldavelMapping Request Failed:
        /// " followed by the exception message.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult ClearMeldavelMapping()
        {
            try
            {
                _meldavel2DMappingHandler.ClearMeldavelMapping();
                return Ok("ClearMeldavelMapping Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ClearMeldavelMapping Request Failed: " + ex.Message);
            }
        }
    }
}
