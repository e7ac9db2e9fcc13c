/*
 * Receives a coverage option through model binding and forwards it to
 * IQuickSPLHandler.SetImpactPointsOption, replying 200 OK with a status string on success and on
 * failure alike.
 */
using System.Text.Json;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class CoverageController : Controller
    {
        private readonly IQuickSPLHandler _quickSPLHandler;

        public CoverageController(IQuickSPLHandler quickSPLHandler)
        {
            _quickSPLHandler = quickSPLHandler;
        }

        /// <summary>
        /// Reached as POST api/Coverage/SetImpactPointsOption. With [ApiController], an invalid
        /// model state is answered with 400 before this body runs, so only a bound CoverageOption
        /// reaches the handler.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult SetImpactPointsOption(CoverageOption value)
        {
            try
            {
                _quickSPLHandler.SetImpactPointsOption(value);
                return Ok("SetImpactPointsOption Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("SetImpactPointsOption Request Failed: " + ex.Message);
            }
        }
    }
}
