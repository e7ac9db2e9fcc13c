/*
 * Pairs a text string with a drawing point for placement.
 */
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Models.Forms
{
    internal class Label
    {
        public string Text { get; set; }

        public XPoint Location { get; set; }
    }
}
