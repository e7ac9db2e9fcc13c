/*
 * Receives HTTP POST requests to copy, paste or reset array and group positions and cabinet
 * angles, or to delete a system group and its arrays, and forwards each one to the injected
 * acoustic operations handler. Each action reads the whole request body as text and passes it on
 * unparsed, so the handler interprets the payload. Most actions also pass an optional action
 * argument. Each action replies 200 OK: a fixed acknowledgement after the handler returns, or a
 * failure message after the exception is logged.
 */
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// The class and method templates combine with the Controller suffix dropped, so
    /// CopyArrayPositions, for example, is reached at POST
    /// api/AcousticOperations/CopyArrayPositions.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class AcousticOperationsController : Controller
    {
        /// <summary>
        /// Set once by dependency injection and used by every action; the controller holds no other
        /// state.
        /// </summary>
        private readonly IAcousticOperationsHandler _acousticOperationsHandler;

        public AcousticOperationsController(IAcousticOperationsHandler operationsHandler)
        {
            _acousticOperationsHandler = operationsHandler;
        }


        /// <summary>
        /// The action argument comes from MVC model binding and falls back to "Action" when the
        /// request supplies none; it goes to the handler unchanged along with the body text.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> CopyArrayPositions(string action = "Action")
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                // Reads the body to its end as text, UTF-8 unless a byte order mark says
                // otherwise; an empty body becomes an empty string and is still passed on.
                var testRequest = await reader.ReadToEndAsync();
                // The handler call is synchronous, so the acknowledgement is sent only after it
                // returns, and any exception it throws skips the acknowledgement.
                _acousticOperationsHandler.CopyArrayPositions(testRequest, action);
                return Ok("CopyArrayPositions Request Received");
            }
            catch (Exception e)
            {
                // Reflection supplies the method name for the log entry, and the null-conditional
                // keeps a missing method from throwing inside the catch.
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                // Failures still return 200 OK, so a caller tells them apart only by the text,
                // which names the endpoint followed by "failed: " and the exception message.
                return Ok("CopyArrayPositions failed: " + e.Message);

            }
        }


        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> CopyGroupPositions(string action = "Action")
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // Same flow as CopyArrayPositions, but the body and action go to the handler's
                // group-position copy.
                _acousticOperationsHandler.CopyGroupPositions(testRequest, action);
                return Ok("CopyGroupPositions Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CopyGroupPositions failed: " + e.Message);

            }
        }


        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> PasteArrayPositions(string action = "Action")
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                _acousticOperationsHandler.PasteArrayPositions(testRequest, action);
                return Ok("PasteArrayPositions Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("PasteArrayPositions failed: " + e.Message);

            }
        }


        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> PasteGroupPositions(string action = "Action")
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // Paste endpoints mirror the copy endpoints: body text and action in, fixed
                // acknowledgement out.
                _acousticOperationsHandler.PasteGroupPositions(testRequest, action);
                return Ok("PasteGroupPositions Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("PasteGroupPositions failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> CopyCabinetAngles(string action = "Action")
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                _acousticOperationsHandler.CopyCabinetAngles(testRequest, action);
                return Ok("CopyCabinetAngles Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CopyCabinetAngles failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> PasteCabinetAngles(string action = "Action")
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                _acousticOperationsHandler.PasteCabinetAngles(testRequest, action);
                return Ok("PasteCabinetAngles Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("PasteCabinetAngles failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ResetCabinetAngles(string action = "Action")
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // Like the copy and paste endpoints, reset also hands the handler the body text
                // and the action.
                _acousticOperationsHandler.ResetCabinetAngles(testRequest, action);
                return Ok("ResetCabinetAngles Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetCabinetAngles failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> DeleteSystemGroupAndArrays()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // This is the only endpoint here with no action argument, and the body goes to the
                // handler method that carries the Request suffix.
                _acousticOperationsHandler.DeleteSystemGroupAndArraysRequest(testRequest);
                return Ok("DeleteSystemGroupAndArrays Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("DeleteSystemGroupAndArrays failed: " + e.Message);

            }
        }
    }
}
