/*
 * Exposes SPL settings as POST actions that each pass one request value to the injected
 * ISPLHandler and answer with a short text reply. Most actions read the whole raw request body as
 * a string and pass it on unparsed. SelectMeldavel first deserializes the body as a JSON string.
 * SetActiveSystemGroupArrayId and SetActiveMode read no body at all and take their value from a
 * bound parameter. Besides the handler reference the controller keeps no state, so its actions
 * impose no call order of their own. Every action catches any exception, logs it and still replies
 * 200 with a message naming the failed step, so clients can tell success from failure only by the
 * reply text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Infrastructure;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Utilities;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// With [ApiController], simple parameters not named in the route template bind from the query
    /// string, and invalid model state gets an automatic 400 reply.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class SPLController : ControllerBase
    {
        /// <summary>
        /// Supplied by dependency injection and set once in the constructor; every action calls
        /// through it, and it is the only state the controller holds.
        /// </summary>
        private readonly ISPLHandler _splHandler;

        public SPLController(ISPLHandler splHandler)
        {
            _splHandler = splHandler;
        }

        /// <summary>
        /// Reads the body to the end as text and hands it to the handler unchanged, so an empty
        /// body arrives there as an empty string. The reply confirms only that the handler call
        /// returned without throwing.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SetMapPlanes()
        {
            try
            {
                // Disposing the reader also disposes Request.Body, so the body can be read only
                // once in this action.
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    // The handler runs synchronously inside the try, so anything it throws is
                    // caught below and becomes the failure reply.
                    _splHandler.SetMapPlanesRequest(currentActionBody);
                    return Ok("MapPlanes received");
                }
            }
            catch (Exception e)
            {
                // The log entry holds the full exception, while the reply below carries only
                // e.Message.
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetMapPlanes failed: " + e.Message);
            }
        }

        /// <summary>
        /// Same body-forwarding flow as SetMapPlanes, but success is reported with the fixed text
        /// "200 OK" instead of a descriptive message.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SetMapping()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    _splHandler.SetMappingRequest(currentActionBody);
                    return Ok("200 OK");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetMapping failed: " + e.Message);
            }
        }

        /// <summary>
        /// The value comes from model binding, not from the body, which is never read here. It is
        /// forwarded without any check.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public IActionResult SetActiveSystemGroupArrayId(string systemGroupArrayId)
        {
            try
            {
                _splHandler.SetActiveSystemGroupArrayIdRequest(systemGroupArrayId);
                return Ok("200 OK");
            }
            catch (Exception e)
            {
                // Because this method is synchronous, GetCurrentMethod reports this action's own
                // name in the log.
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetActiveSystemGroupArrayId failed: " + e.Message);
            }
        }

        /// <summary>
        /// Like SetActiveSystemGroupArrayId, the mode arrives as a bound string and is forwarded
        /// without any check on its value.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public IActionResult SetActiveMode(string activeMode)
        {
            try
            {
                _splHandler.SetActiveModeRequest(activeMode);
                return Ok("200 OK");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetActiveMode failed: " + e.Message);
            }
        }

        /// <summary>
        /// The flag is forwarded as raw text, so a malformed value can only fail inside the handler
        /// and is then caught below.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SetIsMapped()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //Get the Body
                    var currentActionBody = await reader.ReadToEndAsync();
                    _splHandler.SetIsMappedRequest(currentActionBody);
                    return Ok("200 OK");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetIsMapped failed: " + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other body actions, this one parses the body before the handler sees it, so a
        /// parse error is reported as this action's failure.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SelectMeldavel()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    // The body must be a JSON string literal, including its quotes, for example
                    // "\"abc\"". Bare text makes the deserializer throw, which ends in the failure
                    // reply. A body of null passes a null meldavel to the handler.
                    var meldavel = JsonConvert.DeserializeObject<string>(currentActionBody);
                    _splHandler.SelectMeldavel(meldavel);
                    return Ok("200 OK");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SelectMeldavel failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SetRayShadowing()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //Get the Body
                    var currentActionBody = await reader.ReadToEndAsync();
                    _splHandler.SetRayShadowing(currentActionBody);
                    return Ok("200 OK");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetRaysShadowing failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SetIsOffAxisEnabled()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //Get the Body
                    var currentActionBody = await reader.ReadToEndAsync();
                    _splHandler.SetIsOffAxisEnabledRequest(currentActionBody);
                    return Ok("200 OK");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetIsOffAxisEnabled failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SetIsOffAxisPositive()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //Get the Body
                    var currentActionBody = await reader.ReadToEndAsync();
                    _splHandler.SetIsOffAxisPositiveRequest(currentActionBody);
                    return Ok("200 OK");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetIsOffAxisPositive failed: " + e.Message);
            }
        }

        /// <summary>
        /// The angle stays unparsed text here; no numeric conversion or range check happens in this
        /// controller.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> SetOffAxisAngle()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //Get the Body
                    var currentActionBody = await reader.ReadToEndAsync();
                    _splHandler.SetOffAxisAngle(currentActionBody);
                    return Ok("200 OK");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetOffAxisAngle failed: " + e.Message);
            }
        }
    }
}
