/*
 * Serves PDF-related data under api/Pdf. One action saves a PDF request, and two return front-view
 * data for one string or a list of strings. Unlike the sibling controllers, each action parses the
 * body with Newtonsoft.Json before calling the injected PDF handler, and it returns the handler's
 * result as the reply body. Errors are logged and still answered with 200 OK, but with a plain
 * text message in place of the data, so callers must tell the two apart by the shape of the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Utilities;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.PDF;
using Newtonsoft.Json;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PdfController : ControllerBase
    {
        private readonly IPdfHandler _pdfHandler;

        public PdfController(IPdfHandler pdfHandler)
        {
            _pdfHandler = pdfHandler;
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> ExportManual()
        {
            try
            {
                // Holds the handler's string result, which becomes the reply body as is.
                var PdfDataRequest = string.Empty;

                using (var reader = new StreamReader(Request.Body))
                {
                    var body = await reader.ReadToEndAsync();
                    // Malformed JSON throws here and is answered by the catch with a failure text
                    // rather than a 400.
                    var data = JsonConvert.DeserializeObject<PdfRequestModel>(body);

                    PdfDataRequest = _pdfHandler.SavePdfRequest(data);

                }

                return Ok(PdfDataRequest);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ExportManual failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> GetFrontViewData()
        {
            try
            {
                FrontViewCGDTO frontViewData;

                using (var reader = new StreamReader(Request.Body))
                {
                    var body = await reader.ReadToEndAsync();
                    // The body must be a JSON string literal. A body of "\"A1\"" yields A1, while
                    // an unquoted A1 throws and lands in the catch.
                    var data = JsonConvert.DeserializeObject<string>(body);

                    frontViewData = _pdfHandler.GetRiggingManualDataFromME(data);
                }

                return Ok(frontViewData);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetFrontViewData failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> GetMultipleFrontViewData()
        {
            try
            {
                Dictionary<string, FrontViewCGDTO> frontViewDataDictionary;

                using (var reader = new StreamReader(Request.Body))
                {
                    var body = await reader.ReadToEndAsync();
                    // Expects a JSON array of strings such as ["A1","B2"].
                    var data = JsonConvert.DeserializeObject<List<string>>(body);

                    frontViewDataDictionary = _pdfHandler.GetMultipleFrontViewData(data);
                }

                // The dictionary is serialized as a JSON object whose property names are its
                // string keys.
                return Ok(frontViewDataDictionary);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetMultipleFrontViewData failed: " + ex.Message);
            }
        }
    }
}
