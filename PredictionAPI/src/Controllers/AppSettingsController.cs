/*
 * Exposes application settings over HTTP by forwarding each request to the injected settings
 * handler, which decides how values are parsed, stored and reset. Most settings come as Get, Set
 * and Reset actions. Getters return either a plain handler value or an object serialized to JSON
 * here, setters read the raw request body as text and pass it on unparsed, and resets take no
 * input. A few actions take bound arguments instead of a body, and some only trigger handler work
 * and acknowledge it. Every action catches all exceptions, logs them with the current method name
 * and replies 200 OK with a failure message, so a thrown exception never changes the status code.
 */
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using PredictionDTO.Settings;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// Routes combine to api/AppSettings/ followed by the method name, for example POST
    /// api/AppSettings/SetUnitSettings.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class AppSettingsController : Controller
    {
        /// <summary>
        /// Set once by dependency injection and used by every action; the controller keeps no other
        /// state.
        /// </summary>
        private readonly IAppSettingsHandler _appSettingsHandler;

        public AppSettingsController(IAppSettingsHandler appSettingsHandler)
        {
            _appSettingsHandler = appSettingsHandler;
        }

        /// <summary>
        /// This getter is mapped to POST, while GetMappingOptions and most other getters use GET,
        /// so a client has to use the verb each route declares or the request is rejected.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult GetUnitSettings()
        {
            try
            {
                var units = _appSettingsHandler.GetUnitSettings();
                // Serialized with Newtonsoft.Json here rather than by the MVC output formatter, so
                // the JSON shape follows Newtonsoft's settings; the text is then sent through the
                // GetMemoryStream extension.
                var jsonUnit = JsonConvert.SerializeObject(units);
                return Ok(jsonUnit.GetMemoryStream());
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetAppSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> SetUnitSettings()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                // The whole body is read as text, and an empty body becomes an empty string;
                // disposing the reader at the end of the try also disposes the request stream it
                // wraps.
                var testRequest = await reader.ReadToEndAsync();
                // The text goes to the handler unchanged, so any parsing or validation happens
                // there, and an exception it throws is caught below and reported as a failure
                // message.
                _appSettingsHandler.SetUnitSettings(testRequest);
                return Ok("Set Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetAppSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetUnitSettings()
        {
            try
            {
                // Takes no input; the values restored are decided entirely by the handler.
                _appSettingsHandler.ResetUnitSettings();
                return Ok("Reset App Settings Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetAppSettings failed: " + e.Message);

            }
        }

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetMappingOptions()
        {
            try
            {
                // Same serialize-then-stream pattern as GetUnitSettings, but reached over GET.
                var options = _appSettingsHandler.GetMappingOptions();
                var jsonUnit = JsonConvert.SerializeObject(options);
                return Ok(jsonUnit.GetMemoryStream());
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetMappingOptions failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetMappingOptions()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // The body is forwarded as raw text, just as in SetUnitSettings.
                _appSettingsHandler.SetMappingOptions(testRequest);
                return Ok("SetMappingOptions Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetMappingOptions failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetMappingOptions()
        {
            try
            {
                // A reset with no body; the handler alone chooses the restored options.
                _appSettingsHandler.ResetMappingOptions();
                return Ok("ResetMappingOptions Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetMappingOptions failed: " + e.Message);

            }
        }

        #region Properties

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetProductTourSettings()
        {
            try
            {
                // Unlike the unit and mapping getters, the value is not serialized here, so the
                // MVC output formatter decides how it is written.
                var doProductTour = _appSettingsHandler.GetProductTourSettings();
                return Ok(doProductTour);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetProductTourSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetProductTourSettings()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // Raw body text again; the controller never checks its format.
                _appSettingsHandler.SetProductTourSettings(testRequest);
                return Ok("SetProductTourSettings Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetProductTourSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetProductTourSettings()
        {
            try
            {
                // Takes no input and returns the acknowledgement only after the handler returns.
                _appSettingsHandler.ResetProductTourSettings();
                return Ok("ResetProductTourSettings Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetProductTourSettings failed: " + e.Message);

            }
        }

        [HttpGet]
        [Route("[action]")]
        public async Task<IActionResult> GetTourPointsFile()
        {
            try
            {
                // This is the only handler call in the controller that is awaited, and an
                // exception thrown while awaiting it is caught the same way as a synchronous one.
                var returnString = await _appSettingsHandler.GetTourPointsFile();
                // The handler's result goes back as the response value without further processing.
                return Ok(returnString);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetTourPointsFile failed: " + e.Message);
            }
        }

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetPropertySingleSection()
        {
            try
            {
                // Serialized with Newtonsoft.Json and streamed, matching the unit and mapping
                // getters.
                var properties = _appSettingsHandler.GetPropertySingleSection();
                var jsonProperty = JsonConvert.SerializeObject(properties);
                return Ok(jsonProperty.GetMemoryStream());
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetPropertySingleSection failed: " + e.Message);

            }
        }

        /// <summary>
        /// Unlike the other setters, key and value come from MVC model binding rather than the
        /// body, and the key reaches the handler unchecked.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult SetPropertySingleSection(string singleSectionKey, bool value)
        {
            try
            {
                // By default, [ApiController] replies 400 before this method runs when the value
                // cannot be bound as a bool, for example "abc", so that case never reaches the
                // catch.
                _appSettingsHandler.SetPropertySingleSection(singleSectionKey, value);
                return Ok("SetPropertySingleSection Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetPropertySingleSection failed: " + e.Message);

            }
        }

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetPlaneOrientationSettings()
        {
            try
            {
                // The handler's value is returned without interpretation and serialized by the
                // output formatter.
                var isYAxis = _appSettingsHandler.GetPlaneOrientationSettings();
                return Ok(isYAxis);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetPlaneOrientationSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetPlaneOrientationSettings()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // The body text goes to the handler, as in the other setters.
                _appSettingsHandler.SetPlaneOrientationSettings(testRequest);
                return Ok("SetPlaneOrientationSettings Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetPlaneOrientationSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetPlaneOrientationSettings()
        {
            try
            {
                // A reset with no input; the handler picks the restored orientation.
                _appSettingsHandler.ResetPlaneOrientationSettings();
                return Ok("ResetPlaneOrientationSettings Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetPlaneOrientationSettings failed: " + e.Message);

            }
        }
        #endregion

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetThemeSettings()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // Theme settings can only be set here; there is no matching getter or reset in
                // this controller.
                _appSettingsHandler.SetThemeSettings(testRequest);
                return Ok("SetThemeSettings Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetThemeSettings failed: " + e.Message);

            }
        }

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetThemeSnapshot()
        {
            try
            {
                // This only triggers the handler; the response carries a fixed acknowledgement and
                // no data from the handler.
                _appSettingsHandler.GetThemeSnapshot();
                return Ok("GetThemeSnapshot Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetThemeSnapshot failed: " + e.Message);

            }
        }


        [HttpPost]
        [Route("[action]")]
        public IActionResult IsFESignalRRegistered(bool value)
        {
            try
            {
                // Although its name reads like a query, this is a POST that passes the bound bool
                // to the handler and returns only an acknowledgement.
                _appSettingsHandler.IsFESignalRRegistered(value);
                return Ok("IsFESignalRRegistered Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("IsFESignalRRegistered failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult DevModeToggle()
        {
            try
            {
                // Takes no input, and each call is forwarded, so repeated calls each reach the
                // handler separately.
                _appSettingsHandler.DevModeToggle();
                return Ok("DevModeToggle Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("DevModeToggle failed: " + e.Message);

            }
        }

        #region 1.16.0 Update #1258 in Slice 4

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetUseZBottomSettings()
        {
            try
            {
                // The UseZBottom routes are backed by the handler's ShowZBottomForArrays get and
                // set members, so they read and write the same setting.
                bool getUseZBottomSetting = _appSettingsHandler.GetShowZBottomForArrays();
                return Ok(getUseZBottomSetting);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetUseZBottomSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetUseZBottomSettings()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // Raw body text goes to SetShowZBottomForArrays, the counterpart of the getter
                // above.
                _appSettingsHandler.SetShowZBottomForArrays(testRequest);
                return Ok("SetUseZBottomSettings Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetUseZBottomSettings failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetUseZBottomSettings()
        {
            try
            {
                // Unlike the get and set, the reset is a handler member that keeps the UseZBottom
                // name.
                _appSettingsHandler.ResetUseZBottomSettings();
                return Ok("ResetUseZBottomSettings Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetUseZBottomSettings failed: " + e.Message);

            }
        }

        #endregion

        #region 2.16.1
        [HttpGet]
        [Route("[action]")]
        public IActionResult GetShowProjectNameInTitle()
        {
            try
            {
                // This setting has get and set endpoints but no reset in this controller.
                bool getShowProjectNameInTitle = _appSettingsHandler.GetShowProjectNameInTitle();
                return Ok(getShowProjectNameInTitle);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetShowProjectNameInTitle failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetShowProjectNameInTitle()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // The body is passed through unparsed, like the other setters.
                _appSettingsHandler.SetShowProjectNameInTitle(testRequest);
                return Ok("SetShowProjectNameInTitle Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetShowProjectNameInTitle failed: " + e.Message);

            }
        }

        [HttpGet]
        [Route("[action]")]
        public IActionResult GetBypassDashboardOnStartup()
        {
            try
            {
                // The handler's value is returned as is and serialized by the configured output
                // formatter.
                var getBypassDashboardOnStartup = _appSettingsHandler.GetBypassDashboardOnStartup();
                return Ok(getBypassDashboardOnStartup);
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetBypassDashboardOnStartup failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SetBypassDashboardOnStartup()
        {
            try
            {
                using StreamReader reader = new StreamReader(Request.Body);
                var testRequest = await reader.ReadToEndAsync();
                // Raw body text goes to the handler, which interprets it.
                _appSettingsHandler.SetBypassDashboardOnStartup(testRequest);
                return Ok("SetBypassDashboardOnStartup Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetBypassDashboardOnStartup failed: " + e.Message);

            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ResetBypassDashboardOnStartup()
        {
            try
            {
                // Takes no input; the handler decides the restored value and the response only
                // confirms that the call completed.
                _appSettingsHandler.ResetBypassDashboardOnStartup();
                return Ok("ResetBypassDashboardOnStartup Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ResetBypassDashboardOnStartup failed: " + e.Message);

            }
        }

        #endregion

    }
}
