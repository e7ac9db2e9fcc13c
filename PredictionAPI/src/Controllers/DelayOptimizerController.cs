/*
 * Drives the delay optimizer over HTTP. Each POST action either forwards the raw request body text
 * to one IDelayOptimizerHandler method or calls a parameterless handler method. The controller
 * holds no state beyond the injected handler and enforces no order among setting options, updating
 * delays, optimizing, cancelling and applying. Every action returns 200 OK whether the handler
 * call succeeded or threw; on a throw the error is logged first and the body holds the action name
 * and the exception message.
 */
using Utilities;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PredictionDTO.FEResponse;
using Infrastructure;
using Infrastructure.Interfaces;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Reflection;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class DelayOptimizerController : ControllerBase
    {

        /// <summary>
        /// Set once by the constructor and only read afterwards; every action goes through this one
        /// handler.
        /// </summary>
        private readonly IDelayOptimizerHandler _delayOptimizerHandler;

        public DelayOptimizerController(IDelayOptimizerHandler delayOptimizerHandler)
        {
            _delayOptimizerHandler = delayOptimizerHandler;
        }

        /// <summary>
        /// Reached as POST api/DelayOptimizer/SetDelayOptimizer. The body is read to the end as
        /// text and passed unchanged, so only the handler checks its format.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SetDelayOptimizer()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _delayOptimizerHandler.SetDelayOptimizer(body);
                }
                return Ok("SetDelayOptimizer Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetDelayOptimizer Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes no body. The handler call runs synchronously within the request, before the status
        /// string is returned.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult CancelDelayOptimize()
        {
            try
            {
                _delayOptimizerHandler.CancelDelayOptimize();
                return Ok("CancelDelayOptimize Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CancelDelayOptimize Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same read-and-forward pattern as SetDelayOptimizer, but the body goes to
        /// UpdateLockDelay.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> UpdateLockDelay()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _delayOptimizerHandler.UpdateLockDelay(body);
                }
                return Ok("UpdateLockDelay Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UpdateLockDelay Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the whole body before calling UpdateDelay; an empty request body is passed on as
        /// an empty string.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> UpdateDelay()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _delayOptimizerHandler.UpdateDelay(body);
                }
                return Ok("UpdateDelay Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UpdateDelay Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The response text only confirms that Optimize returned without throwing; it carries no
        /// optimization result.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Optimize()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _delayOptimizerHandler.Optimize(body);
                }

                return Ok("Optimize Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Optimize Request Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Apply gets no input from the request; the reply only reports whether the handler call
        /// threw.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult Apply()
        {
            try
            {
                _delayOptimizerHandler.Apply();
                return Ok("Apply Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Apply Request Failed: " + ex.Message);
            }
        }
    }
}
