/*
 * Accepts a POST to api/Acoustic2DRays/UpdateAngles and reads the raw request body as text. It
 * passes that text, the action name and the request id to the injected angle handler. The catch
 * branch also returns 200 OK, so callers can tell success from failure only by the response text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using PredictionAPI;
using static Utilities.PredictionLogger;

namespace PredictionAPI.Controllers;

[Route("api/[controller]")]
[ApiController]
public class Acoustic2DRaysController : Controller
{
    private readonly IAcoustic2DRaysHandler _acoustic2DRaysHandler;

    public Acoustic2DRaysController(IAcoustic2DRaysHandler acoustic2DRaysHandler)
    {
        _acoustic2DRaysHandler = acoustic2DRaysHandler;
    }

    [HttpPost]
    [Route("[action]")]
    public async Task<ActionResult> UpdateAngles(string requestId, string action = "Action")
    {
        try
        {
            string result;
            using (var reader = new StreamReader(Request.Body))
            {
                var body = await reader.ReadToEndAsync();
                result = body;
                _acoustic2DRaysHandler.UpdateAngle(result, action, requestId);
            }
            return Ok("UpdateRayAngles Request Received");
        }
        catch (Exception ex)
        {
            Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            return Ok("UpdateRayAngles failed: " + ex.Message);
        }
    }
}
