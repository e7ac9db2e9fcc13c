/*
 * Passes special-object edits to the injected ISpecialObjectHandler, one POST action per handler
 * method. Most actions read the raw request body and pass it on as text. Some also pass values
 * bound from the query string, such as an action label, an axis or a request id, and SetSocMode
 * takes only an integer. The controller holds nothing but the handler, and each reply confirms
 * only that the handler call returned without throwing. Exceptions are logged and answered with
 * 200 plus a failure message.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SpecialObjectController : ControllerBase
    {
        /// <summary>
        /// Supplied by dependency injection and set once in the constructor; every action here
        /// shares it.
        /// </summary>
        private readonly ISpecialObjectHandler _specialObjectHandler;

        public SpecialObjectController(ISpecialObjectHandler specialObjectHandler)
        {
            _specialObjectHandler = specialObjectHandler;
        }


        /// <summary>
        /// The "[action]" token gives the path api/SpecialObject/CreateSpecialObject; the body is
        /// passed on unparsed.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> CreateSpecialObject()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string currentActionBody = await reader.ReadToEndAsync();
                    _specialObjectHandler.CreateSpecialObjectRequest(currentActionBody);
                    return Ok("Create Special Object Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                // The failure still returns 200, so the "CreateSpecialObject Failed:" prefix is
                // the caller's only error signal.
                return Ok("CreateSpecialObject Failed: " + e.Message);
            }
        }

        /// <summary>
        /// Passes the body, the action label, a fixed string literal and requestId, in that order.
        /// Every update request carries the same literal, so changing it affects all of them.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> UpdateSpecialObject(string requestId, string action = "Action")
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    _specialObjectHandler.UpdateSpecialObjectRequest(
                        currentActionBody,
                        action,
                        "prediction.geometry.updatesplobj",
                        requestId);
                }
                // The reply is built after the using block, once the reader and the request stream
                // are disposed, which does not change the Ok result.
                return Ok("Update Special Object Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UpdateSpecialObject Failed: " + e.Message);
            }
        }

        /// <summary>
        /// The action label defaults to "Action" when the request supplies none, and it is passed
        /// along with the body.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> AddPoint(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string currentActionBody = await reader.ReadToEndAsync();
                    _specialObjectHandler.AddPointRequest(currentActionBody, action);
                    return Ok("AddPoint Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("AddPoint failed: " + e.Message);
            }
        }

        /// <summary>
        /// The axis is bound from the query string and not checked here, so any value reaches the
        /// handler unchanged.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> CreateSoSymmetry(string axis, string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string currentActionBody = await reader.ReadToEndAsync();
                    _specialObjectHandler.CreateSoSymmetryRequest(currentActionBody, axis, action);
                    return Ok("Special Object Create Symmetry Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Special Object Create Symmetry Request Failed: " + e.Message);
            }
        }

        /// <summary>
        /// The mode binds from the query string. If it is missing, it stays 0. If it is not an
        /// integer, [ApiController] answers 400 before this method runs, so the catch below never
        /// sees that case.
        /// </summary>
        [HttpPost]
        [Route("{action}")]
        public IActionResult SetSocMode(int mode)
        {
            try
            {
                // A synchronous call with no body read, so the handler gets only the integer.
                _specialObjectHandler.SetSocMode(mode);
                return Ok("200 OK");
            }
            catch (Exception e)
            {
                // Because this method is synchronous, the logged name is this action's own.
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetSocMode failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("{action}")]
        public async Task<IActionResult> RenameSoc()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string currentActionBody = await reader.ReadToEndAsync();
                    // The new name travels in the body as unparsed text.
                    _specialObjectHandler.RenameSocRequest(currentActionBody);
                    return Ok("RenameSoc Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("RenameSoc Request Failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> DuplicateSoc()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string currentActionBody = await reader.ReadToEndAsync();
                    // The body alone tells the handler what to duplicate; nothing is parsed here.
                    _specialObjectHandler.DuplicateSocRequest(currentActionBody);
                    return Ok("Duplicate Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Duplicate failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> DeleteSpecialObject(string action = "Action")
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    // Only the body is forwarded to the delete handler.
                    _specialObjectHandler.DeleteSpecialObjectRequest(currentActionBody);
                    return Ok("Delete Special Object Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("DeleteSpecialObject Failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ShowHideSoc()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string currentActionBody = await reader.ReadToEndAsync();
                    // The body is forwarded to HideShowSocRequest unchanged.
                    _specialObjectHandler.HideShowSocRequest(currentActionBody);
                    return Ok("Show Hide Planes Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ShowHide Failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ConvertToPlanes()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    // The conversion request body passes through as text; any result comes back
                    // only through the handler, not in this reply.
                    _specialObjectHandler.ConvertToPlanesRequest(currentActionBody);
                    return Ok("ConvertToPlanes Request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ConvertToPlanes Failed: " + e.Message);
            }
        }
    }
}
