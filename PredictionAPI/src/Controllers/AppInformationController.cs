/*
 * Answers POST requests for application information through the injected handler. GetVersion
 * returns the handler's result, while Credits, ReleaseNotes and ContactDRADETIA only trigger a
 * handler call and reply with a fixed acknowledgement. None of them reads the request body. A
 * thrown exception is logged and answered with 200 OK and a message naming the endpoint.
 */
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// Routes resolve to api/AppInformation/ followed by the method name, for example POST
    /// api/AppInformation/GetVersion.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class AppInformationController : Controller
    {
        private readonly IAppInformationHandler _handler;

        public AppInformationController(IAppInformationHandler handler)
        {
            _handler = handler;
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult GetVersion()
        {
            try
            {
                // The handler's result is returned unchanged, and the configured MVC output
                // formatter serializes it.
                var testRequest = _handler.GetVersion();
                return Ok(testRequest);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetVersion failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult Credits()
        {
            try
            {
                // Nothing comes back from the handler here; the response only confirms that the
                // call finished without throwing.
                _handler.CreditsRequest();
                return Ok("Credits Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Credits failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ReleaseNotes()
        {
            try
            {
                _handler.ReleaseNotesRequest();
                return Ok("ReleaseNotes Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ReleaseNotes failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ContactDRADETIA()
        {
            try
            {
                // Same pattern as Credits: it takes no input and returns a fixed acknowledgement
                // once the handler call completes.
                _handler.ContactDRADETIARequest();
                return Ok("ContactDRADETIA Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ContactDRADETIA failed: " + e.Message);

            }

        }
    }
}
