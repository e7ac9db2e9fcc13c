/*
 * Accepts SPL-versus-distance settings as a raw request body and passes them to the injected
 * handler, while the two GET actions return fixed strings and call no handler. Failures are logged
 * and still answered with 200 and a message.
 */
using System;
using System.Collections.Generic;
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
    public class SPLvsDistanceController : ControllerBase
    {
        private readonly ISplvsDistanceHandler _splvsDistanceHandler;

        public SPLvsDistanceController(ISplvsDistanceHandler splvsDistanceHandler)
        {
            _splvsDistanceHandler = splvsDistanceHandler;
        }

        // GET: api/<SPLvsDistanceController>
        [HttpGet]
        public IEnumerable<string> Get()
        {
            return new string[] { "value1", "value2" };
        }

        // GET api/<SPLvsDistanceController>/5
        [HttpGet("{id}")]
        public string Get(int id)
        {
            return "value";
        }

   
        // POST api/<SPLvsDistanceController>
        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetSplvsDistanceSettings(string action = "Action")
        {
            // The "[action]" token makes the path api/SPLvsDistance/SetSplvsDistanceSettings.
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    // The whole body goes to the frequency-type setter as one string. The reply is
                    // built after the reader, and with it the request stream, has been disposed.
                    _splvsDistanceHandler.SetSplvsDistanceSettingsByFrequencyTypeRequest(currentActionBody);
                }

                return Ok("SetSplvsDistanceSettings Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetSplvsDistanceSettings Request Failed: " + e.Message);
            }
        }
    }
}
