/*
 * Exposes probe management under api/Probes, with add, update, remove, enable and remove-all
 * actions plus a GET that returns fixed values. Each POST action except RemoveAllProbes reads the
 * whole body as text and forwards it unparsed to the matching method of the injected probes
 * handler. RemoveAllProbes instead takes only a systemGroupArrayId from the query string. Replies
 * are fixed acknowledgement strings, and any exception is logged and answered with 200 OK and a
 * failure message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ProbesController : ControllerBase
    {
        /// <summary>
        /// The only dependency; it is supplied by the DI container and shared by all actions.
        /// </summary>
        private readonly IProbesHandler _probesHandler;

        public ProbesController(IProbesHandler probesHandler)
        {
            _probesHandler = probesHandler;
        }

        /// <summary>
        /// Answers GET api/Probes with the same two strings on every call and never touches the
        /// handler.
        /// </summary>
        [HttpGet]
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> AddProbe()
        {
            try
            {
                // Disposing the reader at the end of the using block also disposes Request.Body,
                // so the body is read exactly once.
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _probesHandler.AddProbeRequest(json);
                }

                return Ok("AddProbe Received");
            }
            catch (Exception ex)
            {
                // Handler exceptions stop here. The client sees 200 with "AddProbe failed:" and
                // the message, and the full exception goes to PredictionLogger.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("AddProbe failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> UpdateProbe()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _probesHandler.UpdateProbeRequest(json);
                }

                return Ok("UpdateProbe Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UpdateProbe failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> RemoveProbe()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _probesHandler.RemoveProbeRequest(json);
                }

                return Ok("RemoveProbe Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("RemoveProbe failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult RemoveAllProbes(string systemGroupArrayId)
        {
            try
            {
                _probesHandler.RemoveAllProbesOnArrayRequest(systemGroupArrayId);

                return Ok("RemoveAllProbes Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("RemoveAllProbes failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> EnableProbe()
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    // The body text reaches EnableProbeRequest unparsed, as in the other probe
                    // actions.
                    _probesHandler.EnableProbeRequest(json);
                }

                return Ok("EnableProbe Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("EnableProbe failed: " + ex.Message);
            }
        }
    }
}
