/*
 * Creates a titled PDF document and adds pages to it, returning each page's graphics context and
 * width.
 */
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PredictionDTO.PDF;

namespace PredictionPDFExport.Interfaces
{
    public interface ICreatePdf
    {
        PdfDocument CreateDocument(string title, string author);
        (XGraphics xGraphics, XUnit pageWidth) CreatePage(PdfDocument pdfDocument);
    }
}
