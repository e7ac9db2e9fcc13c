/*
 * Accepts undo and redo requests over HTTP and hands the raw request body text to the undo-redo
 * handler without parsing it. Both actions answer 200 OK: with a fixed text on success, or with a
 * "failed:" message after logging an error.
 */
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class UndoRedoController : ControllerBase
    {
        private readonly IUndoRedoHandler _undoRedoHandler;

        public UndoRedoController(IUndoRedoHandler undoRedoHandler)
        {
            _undoRedoHandler = undoRedoHandler;
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Undo()
        {
            try
            {
                // The whole body is read as one string; an empty body passes an empty string to
                // the handler.
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _undoRedoHandler.UndoRequest(body);
                }
                
                // The reply confirms receipt only and carries no result from the handler.
                return Ok("Undo Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"Undo failed: {e.Message}");
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> Redo()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _undoRedoHandler.RedoRequest(body);
                }
                
                return Ok("Redo Request Received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
                return Ok($"Redo failed: {e.Message}");
            }
        }
    }
}
