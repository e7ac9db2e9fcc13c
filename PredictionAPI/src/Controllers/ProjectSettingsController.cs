/*
 * Exposes POST endpoints that read, replace or reset audience heights and environment settings,
 * and that pass on project details, by handing each request to the injected settings handler. Set
 * endpoints read the whole request body as text and give it to the handler, together with the page
 * type and mode from the query string. Get endpoints serialize the handler's DTO with Newtonsoft
 * and return it through GetMemoryStream. Every outcome is answered with HTTP 200, including a
 * false handler result and a thrown exception. Callers can only tell success from failure by the
 * body text: "200 OK", "Error", or a "... failed:" message carrying the exception text.
 */
using Solrozo;
using AceProcessor;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using PredictionDTO.Settings;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ProjectSettingsController : Controller
    {
        /// <summary>
        /// Injected handler that does all parsing, storage and lookups; the controller only moves
        /// text between HTTP and it.
        /// </summary>
        private readonly IProjectSettingsHandler _handler;

        public ProjectSettingsController(IProjectSettingsHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Reads the raw body as the new heights JSON. pageType and mode come from the query
        /// string, and mode defaults to "3D" when it is omitted. A false handler result produces
        /// the text "Error" rather than an error status.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SetAudienceHeights(string pageType, string mode = "3D")
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var requestJson = await reader.ReadToEndAsync();
                    if (_handler.SetAudienceHeightsRequest(requestJson, pageType, mode))
                    {
                        return Ok("200 OK");
                    }
                    else
                    {
                        return Ok("Error");
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetProjectSettings failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the handler's current audience heights as serialized JSON, although the endpoint
        /// is a POST that takes no input.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult GetAudienceHeights()
        {
            try
            {
                AudienceHeightsDTO audienceHeightsDTO = _handler.GetAudienceHeightsRequest();
                var responseJson = JsonConvert.SerializeObject(audienceHeightsDTO);
                return Ok(responseJson.GetMemoryStream());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetProjectSettings failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Resets heights for the given page type and mode without reading a body, using the same
        /// "200 OK"/"Error" text as the Set call.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetAudienceHeights(string pageType, string mode = "3D")
        {
            try
            {
                if(_handler.ResetAudienceHeightsRequest(pageType, mode))
                {
                    return Ok("200 OK");
                }
                else
                {
                    return Ok("Error");
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetProjectSettings failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Mirrors GetAudienceHeights for the environment settings DTO.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult GetEnvironmentSettings()
        {
            try
            {
                EnvironmentSettingsDTO environmentSettings = _handler.GetEnvironmentSettingsRequest();
                var responseJson = JsonConvert.SerializeObject(environmentSettings);
                return Ok(responseJson.GetMemoryStream());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetEnvironmentSettings failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as SetAudienceHeights: the entire body text is the settings payload, paired
        /// with pageType and mode from the query.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SetEnvironmentSettings(string pageType, string mode = "3D")
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var requestJson = await reader.ReadToEndAsync();
                    if (_handler.SetEnvironmentSettingsRequest(requestJson, pageType, mode))
                    {
                        return Ok("200 OK");
                    }
                    else
                    {
                        return Ok("Error");
                    }
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetEnvironmentSettings failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Resets environment settings for the page type and mode; no body is read.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetEnvironmentSettings(string pageType, string mode = "3D")
        {
            try
            {
                if (_handler.ResetEnvironmentSettingsRequest(pageType, mode))
                {
                    return Ok("200 OK");
                }
                else
                {
                    return Ok("Error");
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetEnvironmentSettings failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the body to SetProjectDetails and acknowledges as soon as that call returns,
        /// without checking any success flag. Only an exception changes the reply to the failure
        /// text.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetProjectDetails()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var requestJson = await reader.ReadToEndAsync();
                    _handler.SetProjectDetails(requestJson);
                }
                return Ok("SetProjectDetails request is received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetProjectDetails request failed: " + ex.Message);
            }
        }

    }
}
