/*
 * Routes plane and geometry editing requests under api/Planes to the injected planes handler. Most
 * actions read the whole body as text. Some deserialize it into a ThreeJs or TransformGeometryDto
 * model first, while others pass the raw text straight through. GetMaterials and AddCorner never
 * read the body. GetMaterials and ImportImageOrPDF are the only actions that return handler data.
 * Every action catches all exceptions, logs them and replies 200 OK with a failure text, so a 200
 * status alone never shows that a request succeeded.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Infrastructure;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Utilities;

namespace PredictionAPI.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class PlanesController : ControllerBase
    {
        /// <summary>
        /// Injected through the constructor and shared by every action; it is the only state the
        /// controller holds.
        /// </summary>
        private readonly IPlanesHandler _handler;

        public PlanesController(IPlanesHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Has no [Route] attribute, so this action answers POST api/Planes itself rather than a
        /// named sub-path.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> PlanesRequest(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    // Newtonsoft yields null for an empty body, and that null model is passed to
                    // the handler unchanged. Malformed JSON throws and is caught below.
                    var model = JsonConvert.DeserializeObject<PredictionDTO.GCFThreeJS.ThreeJs>(json);

                    // This operation string is the only difference from ExtrudePlanes. Both
                    // actions share GeometryRequest and select the operation with this third
                    // argument.
                    _handler.GeometryRequest(model, action, "prediction.geometry.updateplanes");
                }

                return Ok("Planes Request Received");
            }
            catch (Exception ex)
            {

                // Both a bad body and a handler exception end here. The status stays 200, and only
                // the text reports the failure.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Plane Request Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ExtrudePlanes(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    var model = JsonConvert.DeserializeObject<PredictionDTO.GCFThreeJS.ThreeJs>(json);

                    // Follows the same path as PlanesRequest, with
                    // "prediction.geometry.extrudeplanes" as the operation string.
                    _handler.GeometryRequest(model, action, "prediction.geometry.extrudeplanes");
                }

                return Ok("Extrude Planes Request Received");
            }
            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Extrude Planes Request Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> TransformGeometry(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string planDto = await reader.ReadToEndAsync();

                    // planDto holds the raw JSON text, which is deserialized here into the same
                    // ThreeJs model that the other geometry actions use.
                    var model = Newtonsoft.Json.JsonConvert.DeserializeObject<PredictionDTO.GCFThreeJS.ThreeJs>(planDto);

                    _handler.TransformGeometryRequest(model, action);
                }

                // Reuses the PlanesRequest reply texts, so a client cannot tell from the text
                // which of the two actions answered.
                return Ok("Planes Request Received");
            }
            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Plane Request Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> TransformGeometryNew(Transform transform, string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string json = await reader.ReadToEndAsync();
                    var model = JsonConvert.DeserializeObject<PredictionDTO.GCFThreeJS.TransformGeometryDto>(json);

                    _handler.TransformGeometryRequestNew(model, transform, action);
                }

                return Ok("TransformGeometryNew Request Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("TransformGeometryNew Request Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> DeleteGeometry(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    // model is the raw body text and goes to the handler unparsed.
                    string model = await reader.ReadToEndAsync();

                    _handler.DeleteGeometryRequest(model, action);
                }

                return Ok("DeleteGeometry Request Received");
            }

            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Delete Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ShowHide(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    // One handler method serves both showing and hiding; this action does not
                    // inspect the body to choose between them.
                    _handler.HideGeometryRequest(json, action);
                }

                return Ok("Show Hide Planes Request Received");
            }
            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("ShowHide Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> Reverse(string action = "Action")
        {

            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    _handler.ReversePlanesRequest(json, action);
                }

                // This reply says "done", but like the others it only means that
                // ReversePlanesRequest returned without throwing.
                return Ok("Reverse done");
            }
            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Reverse Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult GetMaterials()
        {
            try
            {
                // No request body or parameter is read; the handler supplies the whole materials
                // string.
                string materials = _handler.GetMaterialsRequest();

                // The string is passed through the GetMemoryStream extension from Utilities, and
                // that result, not the string itself, is handed to Ok.
                return Ok(materials.GetMemoryStream());
            }

            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("Get Materials Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> UpdatePlaneType(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string model = await reader.ReadToEndAsync();

                    // action defaults to "Action" when the query string omits it, and the body is
                    // forwarded unparsed.
                    _handler.UpdatePlaneTypeRequest(model, action);
                }

                return Ok("UpdatePlaneType request is Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("UpdatePlaneType request is Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public IActionResult AddCorner(string planeId)
        {
            try
            {
                _handler.AddCornerRequest(planeId);

                return Ok("AddCorner request is Received");

            }
            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("AddCorner request is Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> DeleteCorner()
        {
            try
            {
                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    string argsDTO = await reader.ReadToEndAsync();

                    // The whole body is passed as a single argument string. Unlike most actions
                    // here, DeleteCorner takes no action value.
                    _handler.DeleteCornerRequest(argsDTO);
                }

                return Ok("DeleteCorner request is Received");
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("DeleteCorner request is Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<ActionResult> ImportImageOrPDF()
        {
            try
            {
                string jsonResponse = string.Empty;

                using (StreamReader reader = new StreamReader(Request.Body))
                {
                    var json = await reader.ReadToEndAsync();

                    // The handler's returned text becomes the reply body, so the client receives
                    // exactly what SaveVenueDrawingRequest produced.
                    jsonResponse = _handler.SaveVenueDrawingRequest(json);

                }

                return Ok(jsonResponse);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                // Failure replies start with "ProcessFile failed:", while the log entry uses the
                // method name.
                return Ok("ProcessFile failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> PenRequest(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    // Uses the same ThreeJs model as the geometry actions, but goes to PenRequest
                    // with no operation string.
                    var model = Newtonsoft.Json.JsonConvert.DeserializeObject<PredictionDTO.GCFThreeJS.ThreeJs>(json);

                    _handler.PenRequest(model, action);
                }

                return Ok("PenRequest Received");
            }

            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("PenRequest Failed: " + ex.Message);
            }
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> AutoFixWarpedPlanes(string action = "Action")
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.Request.Body))
                {
                    string json = await reader.ReadToEndAsync();

                    // The body goes through as raw text rather than as a ThreeJs model.
                    _handler.AutoFixWarpedPlanesRequest(json, action);
                }

                return Ok("AutoFixWarpedPlanes received.");
            }
            catch (Exception ex)
            {

                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
                return Ok("AutoFixWarpedPlanes Failed: " + ex.Message);
            }
        }
    }
}
