/*
 * Exposes HTTP endpoints under api/ArraySystems/{method name} that pass array-system edits and
 * queries to the injected IArraySystemsHandler. Most actions read the whole request body as text.
 * They either pass it on unparsed or first deserialize it with Newtonsoft.Json into a list of ids,
 * a single string or a small request model; a few actions take only query values. Every action
 * catches every exception, logs it through PredictionLogger and still answers 200 OK with a
 * failure text, so a client can tell success from failure only by the reply text. Apart from
 * GetCurrentArrayInfo, a successful reply only confirms that the handler call returned without
 * throwing.
 */
using System.Reflection;
using Infrastructure.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using PredictionDTO.RequestsDTO;
using Utilities;

namespace PredictionAPI.Controllers
{
    /// <summary>
    /// controller to handle requests from FE regarding array systems (Clusters/CBTs/etc)
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class ArraySystemsController(IArraySystemsHandler arraySystemsHandler,
        IDelayOptimizerHandler delayOptimizerHandler) : ControllerBase
    {
        /// <summary>
        /// Receives every request of this controller; each action makes exactly one call on it.
        /// </summary>
        private readonly IArraySystemsHandler _arraySystemsHandler = arraySystemsHandler;
        private readonly IDelayOptimizerHandler _delayOptimizerHandler = delayOptimizerHandler;
        /// <summary>
        /// [action] takes the method name, so this is POST api/ArraySystems/AddSystemGroup; action
        /// comes from the query string, and a request without ?action=... passes the literal text
        /// "Action".
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> AddSystemGroup([FromQuery] string action = "Action")
        {
            // Any exception from reading, parsing or the handler lands in the catch below, so the
            // client gets a failure text rather than a server error.
            try
            {
                // The body is read by hand instead of through [FromBody], so no model binding or
                // content-type check happens and the raw text reaches the handler as sent; an
                // empty body yields an empty string.
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                // The body is handed over unparsed, so its format is checked only by the handler.
                _arraySystemsHandler.AddSystemGroupRequest(requestStr, action);
                return Ok("AddSystemGroup Request Received");
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log; the client sees just its message.
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                // Failure still returns 200 OK; only the prefix "AddSystemGroup failed: " followed
                // by the exception message marks it.
                return Ok("AddSystemGroup failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The body is a JSON array of id strings, e.g. ["a","b"], and no query action is taken
        /// here.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> DeleteSystemGroup()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                // Newtonsoft returns null for an empty body or the literal null. A body that is
                // not a string array throws a JsonException subtype, which the catch reports as
                // failure text.
                var objIds = JsonConvert.DeserializeObject<List<string>>(requestStr);
                _arraySystemsHandler.DeleteSystemGroupRequest(objIds);
                return Ok("DeleteSystemGroup Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("DeleteSystemGroup failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Like AddSystemGroup, the body is forwarded as raw text, but without any query action.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> MoveSystemGroup()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.MoveSystemGroupRequest(requestStr);
                return Ok("MoveSystemGroup Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("MoveSystemGroup failed: " + ex.Message);
            }
        }
        /// <summary>
        /// action has no [FromQuery] or default, but [ApiController] binds a simple parameter like
        /// this from the query string, e.g. ?action=X.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> DuplicateSystemGroup(string action)
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                // The body is a JSON string array of the objects to duplicate; the list is passed
                // together with action.
                var objects = JsonConvert.DeserializeObject<List<string>>(requestStr);
                _arraySystemsHandler.DuplicateSystemGroupRequest(objects, action);
                return Ok("DuplicateSystemGroup Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("DuplicateSystemGroup failed: " + ex.Message);
            }
        }
        /// <summary>
        /// The body has the same shape as in DeleteSystemGroup, a JSON string array, but the list
        /// goes to the array-level delete.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> DeleteSystemGroupArray()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                var objIds = JsonConvert.DeserializeObject<List<string>>(requestStr);
                _arraySystemsHandler.DeleteSystemGroupArrayRequest(objIds);
                return Ok("DeleteSystemGroupArray Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("DeleteSystemGroupArray failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The body is a RenameRequestModel JSON object; only its Id and Name are forwarded.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> RenameSystemGroup()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                var renameModelRequest = JsonConvert.DeserializeObject<RenameRequestModel>(requestStr);
                // An empty body or the literal null deserializes to null, so reading Id throws
                // NullReferenceException and the catch answers with that message.
                _arraySystemsHandler.RenameSystemGroupRequest(renameModelRequest.Id, renameModelRequest.Name);
                return Ok("RenameSystemGroup Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("RenameSystemGroup failed: " + ex.Message);
            }
        }
        /// <summary>
        /// Parses the body exactly like RenameSystemGroup, but the Id and Name go to the
        /// array-level rename.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> RenameSystemGroupArray()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                var renameModelRequest = JsonConvert.DeserializeObject<RenameRequestModel>(requestStr);
                _arraySystemsHandler.RenameSystemGroupArrayRequest(renameModelRequest.Id, renameModelRequest.Name);
                return Ok("RenameSystemGroupArray Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("RenameSystemGroupArray failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Like AddSystemGroup, the whole body goes unparsed to the handler with the query action,
        /// which defaults to "Action".
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> RenameSystemGroupsAndArrays([FromQuery] string action = "Action")
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.RenameSystemGroupsAndArraysRequest(requestStr, action);
                return Ok("RenameSystemGroupsAndArrays Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("RenameSystemGroupsAndArrays failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The body is parsed into Array3DInfoRequestModel from the ArrayTemplate DTO namespace
        /// before the handler sees it.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> GetArray3DInfo()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                var request = JsonConvert.DeserializeObject<PredictionDTO.ArrayTemplate.Array3DInfoRequestModel>(requestStr);
                // The reply does not carry the 3D info; it only acknowledges that the handler call
                // returned.
                _arraySystemsHandler.GetArray3DInfoRequest(request);
                return Ok("GetArray3DInfo Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("GetArray3DInfo failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Takes no body or parameters; the reply only acknowledges that the handler call returned.
        /// </summary>
        [HttpPost("[action]")]
        public ActionResult GetSeries()
        {
            try
            {
                _arraySystemsHandler.GetSeriesRequest();
                return Ok("GetSeries Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("GetSeries failed: " + ex.Message);
            }
        }
        /// <summary>
        /// Raw body plus the query action go to the handler, with action defaulting to "Action".
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> SystemGroupOperation([FromQuery] string action = "Action")
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.SystemGroupOperationRequest(requestStr, action);
                return Ok("SystemGroupOperation Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("SystemGroupOperation failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Same raw-body-plus-action pattern as SystemGroupOperation, routed to the cabinet handler
        /// method.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> CabinetsOperation([FromQuery] string action = "Action")
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.CabinetsOperationRequest(requestStr, action);
                return Ok("CabinetsOperation Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("CabinetsOperation failed: " + ex.Message);
            }
        }

        [HttpPost("[action]")]
        public async Task<ActionResult> ArrayCollapseExpand([FromQuery] string action = "Action")
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.ArrayCollapseExpandRequest(requestStr, action);
                return Ok("ArrayCollapseExpand Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                // Unlike most actions, the failure reply here is fixed text without the exception
                // message, so the cause appears only in the log.
                return Ok("ArrayCollapseExpand Request Failed");
            }
        }

        /// <summary>
        /// Routed as CollapseExpand but calls the system-group variant, alongside
        /// ArrayCollapseExpand for arrays.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> CollapseExpand([FromQuery] string action = "Action")
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.SystemGroupCollapseExpandRequest(requestStr, action);
                return Ok("CollapseExpand Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("CollapseExpand Request Failed");
            }
        }

        /// <summary>
        /// No body is read; systemGroupArrayId and state are bound from the query string, e.g.
        /// ?systemGroupArrayId=x&amp;state=true.
        /// </summary>
        [HttpPost("[action]")]
        public ActionResult SoloArray(string systemGroupArrayId, bool state, [FromQuery] string action = "Action")
        {
            try
            {
                _arraySystemsHandler.SoloArrayRequest(systemGroupArrayId, state, action);
                return Ok("Solo Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                // SoloArray and SoloGroup both answer "Solo Request Received" on success, so only
                // the failure text tells them apart.
                return Ok("Solo Array Failed");
            }
        }

        [HttpPost("[action]")]
        public ActionResult SoloGroup(string systemGroupId, bool state, [FromQuery] string action = "Action")
        {
            try
            {
                _arraySystemsHandler.SoloGroupRequest(systemGroupId, state, action);
                return Ok("Solo Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("Solo Group Failed");
            }
        }

        /// <summary>
        /// The body is forwarded unparsed, and this route takes no query action.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> SetRays()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.SetRaysRequest(requestStr);
                return Ok("SetRays Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("SetRays failed: " + ex.Message);
            }
        }


        /// <summary>
        /// isVAngle is also read from the query string and is false unless given, e.g.
        /// ?action=Action&amp;isVAngle=true; the body goes unparsed with both values.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> TransformArrays([FromQuery] string action = "Action", bool isVAngle = false)
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.TransformArraysRequest(requestStr, action, isVAngle);
                return Ok("TransformArrays Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("TransformArrays failed: " + ex.Message);
            }
        }

        /// <summary>
        /// spacing and assetId come from the query string while the body is passed raw. A spacing
        /// that is not a number makes [ApiController] answer 400 before this method runs, so the
        /// catch does not see it.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> UpdateArrayPositions(double spacing, string assetId)
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.UpdateArrayPositions(requestStr, spacing, assetId);
                return Ok("UpdateArrayPositions Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("UpdateArrayPositions failed: " + ex.Message);
            }
        }

        /// <summary>
        /// overshootAngle comes from the query string, and a non-numeric value is rejected with 400
        /// before the method runs. The body must be a JSON string literal, so the id is sent with
        /// its quote marks, e.g. "abc".
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> AutoSplay(float overshootAngle)
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                // An unquoted id such as abc is not valid JSON and throws JsonReaderException,
                // which the catch reports as failure text.
                var systemGroupArrayId = JsonConvert.DeserializeObject<string>(requestStr);
                _arraySystemsHandler.AutoSplay(systemGroupArrayId, overshootAngle);
                return Ok("AutoSplay Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("AutoSplay failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The only action here that returns data: the handler fills responseDTO through an out
        /// parameter, and its bool result picks the reply.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> GetCurrentArrayInfo()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                // When the handler returns true, the DTO is serialized as the 200 body; when it
                // returns false, the fixed failure text is sent, also with 200.
                if (_arraySystemsHandler.GetCurrentArrayInfoRequest(requestStr, out var responseDTO))
                {
                    return Ok(responseDTO);
                }
                return Ok("GetCurrentArrayInfo failed");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("GetCurrentArrayInfo failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The body is a JSON string literal holding one array id, parsed the same way as in
        /// AutoSplay.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> CopyFirstPosition()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                var systemGroupArrayId = JsonConvert.DeserializeObject<string>(requestStr);
                _arraySystemsHandler.CopyFirstPosition(systemGroupArrayId);
                return Ok("CopyFirstPosition Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("CopyFirstPosition failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The only GET action here; it takes no input, and the reply only acknowledges the handler
        /// call.
        /// </summary>
        [HttpGet("[action]")]
        public ActionResult GetAcousticData()
        {
            try
            {
                _arraySystemsHandler.GetAcousticData();
                return Ok("GetAcousticData Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("GetAcousticData failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The body is a SystemGroupMirrorModel JSON object; only SystemGroupId and Axis are
        /// forwarded, and an empty body fails with NullReferenceException as in RenameSystemGroup.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> MirrorSystemGroup()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                var systemGroupMirrorModel = JsonConvert.DeserializeObject<SystemGroupMirrorModel>(requestStr);
                _arraySystemsHandler.MirrorSystemGroupRequest(systemGroupMirrorModel.SystemGroupId, systemGroupMirrorModel.Axis);
                return Ok("MirrorSystemGroup Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("MirrorSystemGroup failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The body is a SystemGroupColorModel JSON object; its SystemGroupId and Color go to
        /// UpdateSystemGroupColor.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> ChangeColor()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                var systemGroupColorModel = JsonConvert.DeserializeObject<SystemGroupColorModel>(requestStr);
                _arraySystemsHandler.UpdateSystemGroupColor(systemGroupColorModel.SystemGroupId, systemGroupColorModel.Color);
                return Ok("ChangeColor Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("ChangeColor failed: " + ex.Message);
            }
        }

        /// <summary>
        /// The body is forwarded unparsed, and there is no query action on this route.
        /// </summary>
        [HttpPost("[action]")]
        public async Task<ActionResult> HideShowImpactPoints()
        {
            try
            {
                using var reader = new StreamReader(Request.Body);
                var requestStr = await reader.ReadToEndAsync();
                _arraySystemsHandler.HideShowImpactPoints(requestStr);
                return Ok("HideShowImpactPoints Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
                return Ok("HideShowImpactPoints failed: " + ex.Message);
            }
        }
    }
}
