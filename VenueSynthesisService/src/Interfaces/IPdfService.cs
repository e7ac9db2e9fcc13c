/*
 * Declares PDF export, where SavePdf turns a request into a PdfStatus. Two rigging lookups return
 * front view data for one array or, in a string-keyed dictionary, for several, with the same
 * signatures as on IMechanicsService.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.PDF;
using PredictionPDFExport.Models;
using System.Collections.Generic;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for PDF Service
    /// </summary>
    public interface IPdfService
    {
        PdfStatus SavePdf(PdfRequestModel pdfRequest);
        FrontViewCGDTO GetRiggingManualDataFromME(string systemGroupArrayId);
        Dictionary<string, FrontViewCGDTO> GetMultipleFrontViewData(List<string> systemGroupArrayIds);
    }
}
