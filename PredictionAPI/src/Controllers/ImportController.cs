/*
 * Brings venue, DXF/DWG and image data in over HTTP by passing request bodies or uploaded form
 * files to IImportHandler. Raw bodies are read fully as strings. Multipart uploads are read from
 * the first form file, either as text or as a stream depending on its extension. ImportDxfDwg
 * receives no file in its request and asks the handler for the file name instead. Every action
 * answers 200 OK, even after an exception, which is logged and whose message is returned in the
 * body.
 */
using System.Reflection;
using PredictionDTO.FEResponse;
using Utilities;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IO = System.IO;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.Http;
using Interfaces;
using Microsoft.AspNetCore.Hosting.Server;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ImportController : ControllerBase
    {
        /// <summary>
        /// Set by the constructor. Every action except Get and ImportGeometry calls it.
        /// </summary>
        private readonly IImportHandler _handler;

        public ImportController(IImportHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// GET api/Import returns the fixed array ["Get ", "Works"], serialized by the framework;
        /// no handler is involved.
        /// </summary>
        [HttpGet]
        public ActionResult<IEnumerable<string>> Get()
        {
            return new string[] { "Get ", "Works" };
        }

        /// <summary>
        /// Has no Route attribute, so it answers POST api/Import itself. DisableRequestSizeLimit
        /// lifts the server's cap on request body size for this action.
        /// </summary>
        [HttpPost]
        [DisableRequestSizeLimit]
        public async Task<ActionResult> UploadFile()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();
                    _handler.LoadVenueRequest(body);
                }

                return Ok("Import Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UploadFile failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Expects multipart form data. With no file, Files[0] throws and the catch turns that into
        /// a 200 failure reply; a zero-length file is skipped but still reported as received.
        /// </summary>
        [HttpPost]
        [DisableRequestSizeLimit]
        [Route("[action]")]
        public ActionResult UploadFileOnDragAndDrop()
        {
            try
            {
                var file = Request.Form.Files[0];
                if (file.Length > 0)
                {
                    string fileName = file.FileName;
                    string pData;

                    // The whole file is read into one string in memory before the handler sees it,
                    // together with its name and "venue" as the fixed third argument.
                    using (IO.StreamReader reader = new IO.StreamReader(file.OpenReadStream()))
                    {
                        pData = reader.ReadToEnd();
                    }
                    _handler.LoadVenueOnDragAndDrop(pData, fileName, "venue");
                }

                return Ok("Import on Drag and Drop Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UploadFileOnDragAndDrop failed: " + ex.Message);
            }
        }

        /// <summary>
        /// unit, planesGroupBy, linesGroupBy and importLines are simple types bound from the query
        /// string; a missing value binds to its default, 0 or false.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public ActionResult ImportDxfDwg(int unit, int planesGroupBy, int linesGroupBy, bool importLines)
        {
            try
            {
                // Takes the file name from the handler, not from the request, and passes it to
                // LoadDxfDwgOnDragAndDrop with the same fixed "venue" argument as the text upload.
                string fileName = _handler.GetFileNameForImportDxfDwg();
                _handler.LoadDxfDwgOnDragAndDrop(fileName, "venue", unit, planesGroupBy, linesGroupBy, importLines);
                return Ok("ImportDxfDwg Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ImportDxfDwg failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public ActionResult CancelImport()
        {
            try
            {
                _handler.CancelImport();

                return Ok("CancelImport Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("CancelImport failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult ImportGeometry()
        {
            try
            {
                return Ok("Import Request Recvd");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ImportGeometry failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other actions, this one awaits the handler and returns data. The
        /// ImageResponseDTO is serialized with Newtonsoft and passed through GetMemoryStream; on
        /// failure the body is the bare exception message, with no prefix.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ProcessFile()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    ImageResponseDTO result = await _handler.LoadImage(body);

                    var resultJson = JsonConvert.SerializeObject(result);

                    return Ok(resultJson.GetMemoryStream());
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok(ex.Message);
            }
        }

        /// <summary>
        /// Passes the body text with an empty string as the second argument. The reply holds no
        /// unit, only a receipt string.
        /// </summary>
        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> GetUnitFromFile()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string body = await reader.ReadToEndAsync();

                    _handler.GetUnitFromFile(body, "");

                    return Ok("GetUnitFromFile Request Received");
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetUnitFromFile failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads only the first uploaded form file. A ".dxf" extension in any letter case, for
        /// example "Plan.DXF", goes to the handler as a text reader; any other extension, or none,
        /// goes as a raw stream.
        /// </summary>
        [HttpPost]
        [DisableRequestSizeLimit]
        [Route("[action]")]
        public async Task<ActionResult> GetUnitsOnDragAndDrop(string filedata)
        {
            try
            {
                var file = Request.Form.Files[0];
                var fileName = file.FileName;
                var extension = IO.Path.GetExtension(fileName);
                if (extension.Equals(".dxf", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var reader = new IO.StreamReader(file.OpenReadStream()))
                    {
                        _handler.SaveDxfTempFileOnDragAndDrop(reader, fileName);
                    }
                }
                else
                {
                    using (var reader = file.OpenReadStream())
                    {
                        _handler.SaveTempFileOnDragAndDrop(reader, fileName);
                    }
                }

                return Ok("GetUnitsOnDragAndDrop Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex,
                    "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetUnitsOnDragAndDrop failed: " + ex.Message);
            }
        }
    }

}
