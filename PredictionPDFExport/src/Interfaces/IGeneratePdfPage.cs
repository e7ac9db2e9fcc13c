/*
 * Contract for drawing a single page and reporting success or the exception as a PdfStatus.
 */
using PredictionPDFExport.Models;

namespace PredictionPDFExport.Interfaces
{
    internal interface IGeneratePdfPage
    {
        PdfStatus Generate();
    }
}
