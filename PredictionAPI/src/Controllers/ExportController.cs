/*
 * Handles export requests through IExportHandler. Three actions pass the raw request body text to
 * a handler export method, and two query the handler for supported formats and return them
 * serialized as JSON with Newtonsoft. The controller keeps only the handler. Every path answers
 * 200 OK; an exception is logged with the method name, and its message is returned in the body
 * after a failure label.
 */
using Infrastructure;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PredictionDTO.FEResponse;
using Utilities;
using System.Threading.Tasks;
using System.Reflection;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO;
using System.Net.Http;
using Infrastructure.Interfaces;
using System.IO;
using Microsoft.Extensions.Hosting;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ExportController : Controller
    {
        /// <summary>
        /// The only dependency the actions use; it is assigned in the constructor.
        /// </summary>
        private readonly IExportHandler _handler;

        /// <summary>
        /// ISolrozoManager is resolved by dependency injection and must be registered, even though the
        /// constructor does not keep it.
        /// </summary>
        public ExportController(ISolrozoManager manager, IExportHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Reads the body as text and hands it to ExportToGcf. The reply only confirms that the
        /// handler call returned without an exception.
        /// </summary>
        [Route("[action]")]
        public async Task<ActionResult> ExportToGcf()
        {
            try
            {
                // The using block disposes the reader, and with it Request.Body, once the handler
                // call returns.
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _handler.ExportToGcf(body);
                }

                return Ok("ExportToGcf Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ExportToGcf failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Reached as POST api/Export/GetGeometrySupportedExportFormats. The handler's result is
        /// serialized here with Newtonsoft, so the response carries that JSON text as a string, and
        /// its shape follows whatever type the handler returns.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult GetGeometrySupportedExportFormats()
        {
            try
            {
                var supportedFormatsDict = _handler.GetGeometrySupportedExportFormats();
                var json = JsonConvert.SerializeObject(supportedFormatsDict);
                return Ok(json);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetGeometrySupportedExportFormats failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Serializes the acoustics formats in the same way, but passes the JSON text through
        /// GetMemoryStream before returning it.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public IActionResult GetArraysExportSupportedFormats()
        {
            try
            {
                var supportedFormats = _handler.GetAcousticsSupportedExportFormats();
                var json = JsonConvert.SerializeObject(supportedFormats);
                return Ok(json.GetMemoryStream());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetAcousticsSupportedExportFormats failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes a DXF export request; the body text goes unchanged to DxfExport.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> DxfExport()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _handler.DxfExport(body);
                }
                return Ok("DxfExport Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("DxfExport failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Works like DxfExport but calls EaseExport; an exception message comes back after
        /// "EaseExport failed:".
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> EaseExport()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _handler.EaseExport(body);
                }
                return Ok("EaseExport Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("EaseExport failed: " + ex.Message);
            }
        }
    }
}
