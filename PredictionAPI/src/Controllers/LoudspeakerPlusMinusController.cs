/*
 * Accepts POST api/LoudspeakerPlusMinus/UpdateParameters, reads the whole request body as text and
 * passes it unparsed to the injected handler, along with the requestId value from the query
 * string. Success and failure both answer 200 OK, and only the reply text differs.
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
    public class LoudspeakerPlusMinusController : ControllerBase
    {
        /// <summary>
        /// Supplied by the DI container and the only state the controller holds, so each request
        /// depends only on this handler.
        /// </summary>
        private readonly ILoudSpeakerPlusMinusHandler _loudspeakerPlusMinusHandler;

        public LoudspeakerPlusMinusController(ILoudSpeakerPlusMinusHandler loudspeakerPlusMinusHandler)
        {
            _loudspeakerPlusMinusHandler = loudspeakerPlusMinusHandler;
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> UpdateParameters(string requestId)
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _loudspeakerPlusMinusHandler.UpdateParameters(json, requestId);
                }

                return Ok("UpdateParameters Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                // Callers must check whether the reply text starts with "UpdateParameters
                // failed:", because the status code is 200 either way.
                return Ok("UpdateParameters failed: " + ex.Message);
            }
        }
    }
}
