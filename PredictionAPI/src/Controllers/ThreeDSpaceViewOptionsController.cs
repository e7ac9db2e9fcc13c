/*
 * Exposes the 3D view options as HTTP endpoints under api/ThreeDSpaceViewOptions/{action}. One GET
 * returns the current options, and each POST forwards one boolean flag to the view options
 * handler. Errors are logged and still answered with 200 OK, with a text that starts with the
 * action name and "failed:", so callers must read the body to tell success from failure.
 */
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using PredictionDTO.Settings;
using Utilities;


namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ThreeDSpaceViewOptionsController : Controller
    {
        /// <summary>
        /// All option state lives behind this handler; the controller only forwards calls.
        /// </summary>
        private readonly IThreeDSpaceViewOptionsHandler _threeDSpaceViewOptionsHandler;
        public ThreeDSpaceViewOptionsController(IThreeDSpaceViewOptionsHandler threeDSpaceViewOptionsHandler)
        {
            _threeDSpaceViewOptionsHandler = threeDSpaceViewOptionsHandler;
        }

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetThreeDSpaceViewOptions()
        {
            try
            {
                // The options object from the handler is serialized as the OK response body.
                ThreeDSpaceViewOptions resp = _threeDSpaceViewOptionsHandler.GetThreeDSpaceViewOptions();

                return Ok(resp);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                // On failure the body is a message string instead of a ThreeDSpaceViewOptions
                // object, with the same 200 status.
                return Ok($"GetThreeDSpaceViewOptions failed: {e.Message}");
            }
        }
        /// <summary>
        /// The flag is a simple type on an [ApiController], so it binds from the query string, for
        /// example ?showVenueAxis=true.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult SetShowVenueAxis(bool showVenueAxis)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetShowVenueAxis(showVenueAxis);

                return Ok("SetShowVenueAxis Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetShowVenueAxis failed: {e.Message}");
            }
        }

        /// <summary>
        /// Same pattern as SetShowVenueAxis: the handler gets the flag and the reply is a fixed
        /// acknowledgement text.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult SetShowGridLine(bool showGridLine)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetShowGridLine(showGridLine);

                return Ok("SetShowGridLine Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetShowGridLine failed: {e.Message}");
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult SetUseTagColorsForPlanes(bool useTagColorsForPlanes)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetUseTagColorsForPlanes(useTagColorsForPlanes);

                return Ok("SetUseTagColorsForPlanes Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetUseTagColorsForPlanes failed: {e.Message}");
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult SetShowPlaneEdges(bool showPlaneEdges)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetShowPlaneEdges(showPlaneEdges);

                return Ok("SetShowPlaneEdges Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetShowPlaneEdges failed: {e.Message}");
            }
        }

        /// <summary>
        /// transparencyMode is forwarded as received; the acknowledgement does not echo the value
        /// back.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult SetTransparencyMode(bool transparencyMode)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetTransparencyMode(transparencyMode);

                return Ok("SetTransparencyMode Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetTransparencyMode failed: {e.Message}");
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult SetShowAudiencePlanes(bool showAudiencePlanes)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetShowAudiencePlanes(showAudiencePlanes);

                return Ok("SetShowAudiencePlanes Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetShowAudiencePlanes failed: {e.Message}");
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult SetShowSplFlags(bool showSplFlags)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetShowSplFlags(showSplFlags);

                return Ok("SetShowSplFlags Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetShowSplFlags failed: {e.Message}");
            }
        }

        /// <summary>
        /// Like every setter here, success returns a fixed text, not the updated options;
        /// GetThreeDSpaceViewOptions reads them back.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult SetShowTapeMeasurements(bool showTapeMeasurements)
        {
            try
            {
                _threeDSpaceViewOptionsHandler.SetShowTapeMeasurements(showTapeMeasurements);

                return Ok("SetShowTapeMeasurements Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"SetShowTapeMeasurements failed: {e.Message}");
            }
        }
    }
}
