/*
 * Builds a complete PDF from a request. The callback looks up panel information by string key, and
 * the returned PdfStatus reports the outcome.
 */
using PredictionDTO.FEResponse;
using PredictionDTO.PDF;
using PredictionPDFExport.Models;
using System;

namespace PredictionPDFExport.Interfaces
{
    public interface IGeneratePdf
    {
        PdfStatus Generate(PdfRequestModel pdfRequest, Func<String, ArrayPanelInfo> panelInformation);
    }
}
