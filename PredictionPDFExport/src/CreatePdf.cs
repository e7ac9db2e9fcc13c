/*
 * Creates the empty PDF document and the Letter-size portrait pages used for the report.
 * CreateDocument registers the custom font resolver before building the document, and CreatePage
 * returns a graphics surface plus the page width so callers can draw on the new page.
 */
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PredictionPDFExport.Interfaces;

namespace PredictionPDFExport
{
    public class CreatePdf: ICreatePdf
    {
        public PdfDocument CreateDocument(string title, string author)
        {
            // Ensure font resolver is initialized
            PredictionCustomFontResolver.Apply();
            PdfDocument document = new PdfDocument();
            document.Info.Title = title;
            document.Info.Author = author;
            return document;
        }

        public (XGraphics xGraphics, XUnit pageWidth) CreatePage(PdfDocument pdfDocument)
        {
            PdfPage page = pdfDocument.AddPage();
            page.Size = PageSize.Letter;
            page.Orientation = PageOrientation.Portrait;
            return (XGraphics.FromPdfPage(page), page.Width);
        }
    }
}
