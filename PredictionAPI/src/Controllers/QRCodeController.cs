/*
 * Returns QR code data for a list of asset ids. The body is parsed as a JSON string list and
 * passed to the QR code handler. The resulting collection is serialized as camel-case indented
 * JSON and returned through GetMemoryStream. Exceptions are logged and answered with 200 and a
 * failure text.
 */
using Solrozo;
using AceProcessor;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PredictionDTO.QRCode;
using System.Reflection;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class QRCodeController : ControllerBase
    {
        private readonly IQRCodeHandler _qrCodeHandler;
        
        /// <summary>
        /// Camel-case, indented output settings, built once per controller instance.
        /// </summary>
        JsonSerializerSettings serializerSettings = new JsonSerializerSettings { ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            }, Formatting = Formatting.Indented };
        
        public QRCodeController(IQRCodeHandler qrCodeHandler)
        {
            _qrCodeHandler = qrCodeHandler;
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> GetQRCodes()
        {
            try
            {
                var jsonResult = string.Empty;
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    // This is null for a "null" body and is passed to the handler as it is.
                    List<string>? assetIds = JsonConvert.DeserializeObject<List<string>>(request);
                    QRCodeModelCollection qrCodes = _qrCodeHandler.GetQRCodeRequest(assetIds);
                    jsonResult = JsonConvert.SerializeObject(qrCodes, serializerSettings);
                }

                return Ok(jsonResult.GetMemoryStream());
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("GetMapping failed: " + ex.Message);
            }
        }
    }
}
