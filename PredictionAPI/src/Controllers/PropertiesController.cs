/*
 * Answers property-panel queries for asset ids and applies property updates, delegating both to
 * PropertySystemQueryHandler. The two read endpoints parse the body as a JSON list of id strings
 * and ask the handler for the bulk property model. When the handler says the panel should be
 * shown, they return it as camel-case indented JSON; otherwise they reply with a short text. Only
 * GetProperties is timed, and only when AppSettingsHelper.RunTimers is on. Updates deserialize the
 * body into PropertiesSetRequestModels and stamp it with the request id from the query before
 * handing it over.
 */
using Solrozo;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using PredictionDTO;
using PropertiesEngine;
using System.Diagnostics;
using System.Reflection;
using Utilities;
using Common;

namespace PredictionAPI.Controllers
{
    [Route("api/propertysystem")]
    [ApiController]
    public class PropertiesController : ControllerBase
    {
        private readonly PropertySystemQueryHandler _queryHandler;
        /// <summary>
        /// Per-instance timer used by GetProperties; it is restarted at entry and read only on the
        /// path that returns properties.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Writes serialized property names in camelCase, so a property named AssetId is written as
        /// assetId; shared by both read endpoints.
        /// </summary>
        DefaultContractResolver contractResolver = new DefaultContractResolver
        {
            NamingStrategy = new CamelCaseNamingStrategy()
        };
        public PropertiesController(PropertySystemQueryHandler queryHandler)
        {
            _queryHandler = queryHandler;
        }

        /// <summary>
        /// The HttpPost template and the Route attribute each add a route, so this action answers
        /// under both BulkAssetPropertyView and GetProperties.
        /// </summary>
        [HttpPost("BulkAssetPropertyView")]
        [Route("[action]")]
        public IActionResult GetProperties() 
        { 
            try
            {
                if (AppSettingsHelper.RunTimers)
                {
                    _stopwatch.Restart();
                }
                Task<string> requestTask;
                // The body is read synchronously by waiting on the read task before the reader is
                // disposed, so Result is already complete below.
                using (StreamReader stream = new StreamReader(Request.Body))
                {
                    requestTask = stream.ReadToEndAsync();
                    requestTask.Wait();
                }
                // A body of "null" or empty text deserializes to null; malformed JSON throws into
                // the catch.
                List<string>? requestModel = JsonConvert.DeserializeObject<List<string>>(requestTask.Result);

                JsonSerializerSettings serializerSettings = new JsonSerializerSettings { ContractResolver = contractResolver, Formatting = Formatting.Indented };
                var jsonResult = string.Empty;
                var isShowProperty = false;
                // A null or empty list skips the query, leaving isShowProperty false, so the text
                // acknowledgement is returned.
                if (requestModel != null && requestModel.Any())
                {
                    // The handler reports through isShowProperty whether the panel should display
                    // the result. The model is serialized even when it will not be sent.
                    var propertyModel = _queryHandler.GetBulkAssetPropertiesQuery(requestModel, out isShowProperty);
                    jsonResult = JsonConvert.SerializeObject(propertyModel, serializerSettings);
                }

                // When the panel is not to be shown (no ids, or a class of another tab), a text
                // acknowledgement is returned instead of the property JSON.
                if (isShowProperty)
                {
                    if(AppSettingsHelper.RunTimers)
                    {
                        _stopwatch.Stop();
                        PredictionLogger.Information($"*** Total time taken in Solrozo for GetProperties is: {_stopwatch.Elapsed.TotalMilliseconds}");
                    }
                    return Ok(jsonResult.GetMemoryStream());
                }
                // This same log line is written whether the ids were empty or the handler declined
                // to show properties.
                PredictionLogger.Information($"Received empty assetIds : {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("GetProperties received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok($"GetProperties failed: {e.Message}");
            } 
        }

        /// <summary>
        /// Same flow as GetProperties without timing, answering under assetpropertyview and
        /// GetBulkProperties.
        /// </summary>
        [HttpPost("assetpropertyview")]
        [Route("[action]")]
        public IActionResult GetBulkProperties()
        {
            try
            {
                Task<string> requestTask;
                using (StreamReader stream = new StreamReader(Request.Body))
                {
                    requestTask = stream.ReadToEndAsync();
                    requestTask.Wait();
                }
                List<string>? requestModel = JsonConvert.DeserializeObject<List<string>>(requestTask.Result);

                JsonSerializerSettings serializerSettings = new JsonSerializerSettings { ContractResolver = contractResolver, Formatting = Formatting.Indented };
                var jsonResult = string.Empty;
                var isShowProperty = false;
                if (requestModel != null && requestModel.Any())
                {
                    var propertyModel = _queryHandler.GetBulkAssetPropertiesQuery(requestModel, out isShowProperty);
                    jsonResult = JsonConvert.SerializeObject(propertyModel, serializerSettings);
                }

                if (isShowProperty)
                {
                    return Ok(jsonResult.GetMemoryStream());
                }
                PredictionLogger.Information($"Received empty assetIds : {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("GetBulkProperties received");
            }
            catch (Exception e)
            {
                PredictionLogger.Error(e, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok($"GetBulkProperties failed: {e.Message}");
            }
        }

        /// <summary>
        /// Applies a property change set. The requestId from the query string is written into the
        /// model and echoed in the acknowledgement text.
        /// </summary>
        [HttpPost("BulkUpdateProperty")]
        [Route("[action]")]
        public async Task<ActionResult> UpdateProperties(string requestId)
        {
            try
            {
                using (var reader = new StreamReader(Request.Body))
                {
                    var request = await reader.ReadToEndAsync();
                    PropertiesSetRequestModels? requestModel = JsonConvert.DeserializeObject<PropertiesSetRequestModels>(request);
                    // A null deserialization result makes this assignment throw, so an empty or
                    // "null" body ends in the catch with a failure message.
                    requestModel!.RequestId = requestId;
                    _queryHandler.UpdateAssetPropertiesQuery(requestModel);
                }

                return Ok("Update Properties Request Received: " + requestId);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UpdateProperties failed: " + ex.Message);
            }
        }

    }
}
