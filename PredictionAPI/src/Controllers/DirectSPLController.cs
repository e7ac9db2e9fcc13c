/*
 * Routes direct-SPL and delay-spread requests to IDirectSPLHandler. Two actions forward the raw
 * request body text as settings, and the other four call parameterless cancel or clear methods.
 * Each action catches any exception, logs it with the action name, and still replies 200 OK with a
 * failure string, so only the response text distinguishes outcomes.
 */
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PredictionDTO.FEResponse;
using PredictionDTO;
using Utilities;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Http;
using System.Text.Json;
using System.Reflection;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class DirectSPLController : ControllerBase
    {
        /// <summary>
        /// Set once in the constructor and shared by every action of this controller instance.
        /// </summary>
        private readonly IDirectSPLHandler _directSPLHandler;

        public DirectSPLController(IDirectSPLHandler directSPLHandler)
        {
            _directSPLHandler = directSPLHandler;
        }

        /// <summary>
        /// Reached as POST api/DirectSPL/SetDirectSPLOptions. The body text is passed to
        /// SetDirectSPLSettingsRequest as is; any parsing and validation happen in the handler.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SetDirectSPLOptions(string action = "Action")
        {
            try
            {
                // Disposing the reader also disposes Request.Body, so nothing after this block can
                // read the body again.
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _directSPLHandler.SetDirectSPLSettingsRequest(body);
                }
                return Ok("SetDirectSPLOptions Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetDirectSPLOptions Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Parameterless: nothing from the request reaches the handler.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult CancelDirectSPL()
        {
            try
            {
                _directSPLHandler.CancelDirectSPLRequest();

                return Ok("CancelDirectSPL Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CancelDirectSPL Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same read-and-forward pattern as SetDirectSPLOptions; here the body goes to
        /// SetDelaySpradSettingsRequest.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SetDelaySpreadOptions(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _directSPLHandler.SetDelaySpradSettingsRequest(body);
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
        /// Reached as POST api/DirectSPL/CancelDelaySpread and answered with its own status string.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult CancelDelaySpread()
        {
            try
            {
                _directSPLHandler.CancelDirectSPLRequest();
                return Ok("CancelDelaySpread Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CancelDelaySpread Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The handler does all of the clearing; the controller only reports whether the call
        /// threw.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult ClearDirectSpl()
        {
            try
            {
                _directSPLHandler.ClearDirectSpl();
                return Ok("ClearDirectSpl Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ClearDirectSpl Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Works like ClearDirectSpl but calls ClearDelaySpread. A failure reply begins with
        /// "ClearDelaySpread Request Failed:" followed by the exception message.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult ClearDelaySpread()
        {
            try
            {
                _directSPLHandler.ClearDelaySpread();
                return Ok("ClearDelaySpread Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ClearDelaySpread Request Failed: " + ex.Message);
            }
        }
    }
}
