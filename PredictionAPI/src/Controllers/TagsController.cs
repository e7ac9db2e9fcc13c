/*
 * Passes tag and folder tree operations to the injected ITagsHandler, one POST action per handler
 * method. Every action reads the raw body to the end and passes it on as text. MoveTreeViewItems
 * and CollapseExpand also pass an action label bound from the query string. The controller keeps
 * nothing but the handler reference. Exceptions are logged and answered with 200. Most failure
 * replies include the exception message, but those of MoveTreeViewItems and CollapseExpand do not.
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
    /// <summary>
    /// Derives from Controller, which adds view support on top of ControllerBase; the actions here
    /// reply only with Ok and a string.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class TagsController : Controller
    {
        /// <summary>
        /// Supplied by dependency injection and set once in the constructor; it is the only state
        /// the actions share.
        /// </summary>
        private readonly ITagsHandler _tagHandler;

        public TagsController(ITagsHandler tagHandler)
        {
            _tagHandler = tagHandler;
        }

        /// <summary>
        /// The "[action]" token gives the path api/Tags/CreateTagOrFolder. Tags and folders are
        /// both created through this one action, and the body is passed on unparsed.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> CreateTagOrFolder()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    // The handler runs synchronously inside the try, so its exceptions are caught
                    // below and turned into the failure reply.
                    _tagHandler.CreateTagOrFolderRequest(currentActionBody);
                    return Ok("CreateTag request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CreateTag request failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> ChangeColor()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    // The color stays raw text here; any parsing of it happens outside this
                    // controller.
                    _tagHandler.ChangeColorRequest(currentActionBody);
                    return Ok("ChangeColor request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ChangeColor request failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> RenameTagOrFolder()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //data variable to accept json body on request
                    var data = await reader.ReadToEndAsync();
                    // Forwards the rename body exactly as read, so an empty body reaches the
                    // handler as an empty string.
                    _tagHandler.RenameTagOrFolderRequest(data);
                    return Ok("RenameTagOrFolder request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("RenameTagOrFolder request failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> HideTagOrFolder()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //data variable to accept json body on request
                    var data = await reader.ReadToEndAsync();
                    // Hide data is passed on unchanged; the reply confirms only that the handler
                    // returned.
                    _tagHandler.HideTagOrFolderRequest(data);
                    return Ok("HideTagOrFolder request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("HideTagOrFolder request failed: " + e.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> DeleteTagOrFolder()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //data variable to accept json body on request
                    var data = await reader.ReadToEndAsync();
                    // Delete data is passed on unchanged, so whatever identifies the items lives
                    // only in the body.
                    _tagHandler.DeleteTagOrFolderRequest(data);
                    return Ok("DeleteTagOrFolder request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("DeleteTagOrFolder request failed: " + e.Message);
            }
        }

        /// <summary>
        /// The action label defaults to "Action" when the request supplies none. The reply is sent
        /// after the using block has disposed the reader and request stream.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> MoveTreeViewItems(string action = "Action")
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    _tagHandler.MoveTreeViewItemsRequest(currentActionBody, action);
                }

                return Ok("MoveTreeViewItems Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                // This reply omits e.Message, so the exception details appear only in the log.
                return Ok("MoveTreeViewItems Request Failed");
            }
        }

        /// <summary>
        /// Calls FolderCollapseExpandRequest with the raw body and the action label, which defaults
        /// to "Action".
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> CollapseExpand(string action = "Action")
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var currentActionBody = await reader.ReadToEndAsync();
                    _tagHandler.FolderCollapseExpandRequest(currentActionBody, action);
                }

                return Ok("CollapseExpand Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                // As in MoveTreeViewItems, the caller gets no exception text, only the fixed
                // failure message.
                return Ok("CollapseExpand Request Failed");
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> SoloTagOrFolder()
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    //data variable to accept json body on request
                    var data = await reader.ReadToEndAsync();
                    // Solo data is passed on unparsed; the reply text "SoloTagOrFolder request
                    // Received" only means the handler call returned.
                    _tagHandler.SoloTagOrFolderRequest(data);
                    return Ok("SoloTagOrFolder request Received");
                }
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                // Still a 200 reply; the "request failed:" text is the only sign of the error.
                return Ok("SoloTagOrFolder request failed: " + e.Message);
            }
        }
    }
}
