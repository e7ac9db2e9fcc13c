/*
 * Exposes Cut, Copy, Paste and Duplicate as POST actions under api/Operations, each forwarding to
 * the matching method of the injected operations handler. Cut, Copy and Duplicate read the whole
 * request body as unparsed text and pass it on. Paste passes only its action value, so nothing
 * from its request body reaches the handler. Every action answers 200 OK, and a reply text
 * containing "failed:" marks a caught exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class OperationsController : Controller
    {
        private readonly IOperationsHandler _operationsHandler;

        public OperationsController(IOperationsHandler operationsHandler)
        {
            _operationsHandler = operationsHandler;
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Cut(string action = "Action")
        {
            try
            {
                // Disposing the reader at the end of the using block also disposes Request.Body,
                // so the body is read only once per request.
                using (StreamReader reader = new System.IO.StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _operationsHandler.CutRequest(json, action);
                }

                return Ok("Cut Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Cut failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Copy()
        {
            try
            {
                using (StreamReader reader = new System.IO.StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _operationsHandler.CopyRequest(json);
                }

                return Ok("Copy Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Copy failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Paste(string action = "Action")
        {
            try
            {

                // The request body is never read here, so any body a client sends is ignored.
                _operationsHandler.PasteRequest(action);

                return Ok("Paste Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Paste failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Duplicate(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new System.IO.StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _operationsHandler.DuplicateRequest(json, action);
                }

                return Ok("Duplicate Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Duplicate failed: " + ex.Message);
            }
        }
    }
}
