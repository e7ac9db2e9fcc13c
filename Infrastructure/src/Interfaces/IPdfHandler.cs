using PredictionDTO.ArrayTemplate;
using PredictionDTO.PDF;
using System.Collections.Generic;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling PDF operations
    /// </summary>
    public interface IPdfHandler
    {
        /// <summary>
        /// Saves a PDF request and routes a signal to Prediction Engine
        /// </summary>
        /// <param name="pdfRequest">PDF request from FrontEnd</param>
        string SavePdfRequest(PdfRequestModel pdfRequest);
        /// <summary>
        /// Gets rigging manual data from ME.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array ID to get the rigging data for.</param>
        /// <returns>FrontViewCGDTO.</returns>
        FrontViewCGDTO GetRiggingManualDataFromME(string systemGroupArrayId);
        /// <summary>
        /// Gets multiple front view data.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids to get the front view data for.</param>
        /// <returns>Dictionary&lt;string, FrontViewCGDTO&gt;.</returns>
        Dictionary<string, FrontViewCGDTO> GetMultipleFrontViewData(List<string> systemGroupArrayIds);
    }
}
