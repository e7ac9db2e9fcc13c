/*
 * Exposes three POST actions under api/Mechanics that pass request data to the injected mechanics
 * handler and reply with a fixed acknowledgement string. Two of them read the raw body as text and
 * do not parse it. The third takes a body that MVC has already bound to a string. The handler is
 * called synchronously, so the reply goes out only after it returns, and any exception it throws
 * becomes a 200 reply that carries the exception message.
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
    public class MechanicsController : ControllerBase
    {
        private readonly IMechanicsHandler _mechanicsHandler;

        public MechanicsController(IMechanicsHandler mechanicsHandler)
        {
            _mechanicsHandler = mechanicsHandler;
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> UpdateSuspensionPoints(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string planDto = await reader.ReadToEndAsync();

                    _mechanicsHandler.UpdateSuspensionPointsRequest(planDto, action);
                }

                return Ok("UpdateSuspensionPoints Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UpdateSuspensionPoints failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> GetGlobalErrorTray()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string source = await reader.ReadToEndAsync();

                    _mechanicsHandler.GetMechanicalErrorTrayRequest(source);
                }

                return Ok("GetGlobalErrorTray Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetGlobalErrorTray failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public ActionResult GetMechanicsActiveArrayInfo([FromBody] string systemGroupArrayId)
        {
            try
            {
                _mechanicsHandler.GetMechanicsActiveArrayInfoRequest(systemGroupArrayId);
                return Ok("GetMechanicsActiveArrayInfo Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetMechanicsActiveArrayInfo failed: " + ex.Message);
            }
        }
    }
}
