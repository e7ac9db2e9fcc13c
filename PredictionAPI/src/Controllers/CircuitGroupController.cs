/*
 * Exposes circuit-group add and remove requests over HTTP and passes each raw request body,
 * unparsed, to the injected ICircuitGroupHandler. Both actions read the body as text, hand it to
 * the handler, and answer 200 OK with a short status string. An exception from reading or from the
 * handler is logged and also answered with 200 OK carrying the exception message, so callers can
 * tell success from failure only by the text.
 */
using Utilities;
using System.Text.Json;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class CircuitGroupController : ControllerBase
    {
        private readonly ICircuitGroupHandler _circuitGroupHandler;

        public CircuitGroupController(ICircuitGroupHandler circuitGroupHandler)
        {
            _circuitGroupHandler = circuitGroupHandler;
        }

        /// <summary>
        /// Reached as POST api/CircuitGroup/Add. The StreamReader's using block also disposes the
        /// request body stream, so the body is read exactly once here.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Add()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _circuitGroupHandler.AddRequest(body);
                }

                return Ok("Add Circuit Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Add Circuit failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Reached as POST api/CircuitGroup/Remove. It works like Add but routes the body text to
        /// RemoveRequest.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Remove()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _circuitGroupHandler.RemoveRequest(body);
                }
                return Ok("Remove Circuit Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Remove Circuit failed: " + ex.Message);
            }
        }
    }
}
