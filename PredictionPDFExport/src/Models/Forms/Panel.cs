/*
 * Holds a drawing rectangle and exposes its width and height as shortcuts.
 */
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Models.Forms
{
    internal class Panel
    {
        public XRect Bounds { get; set; }

        public double Width => Bounds.Width;

        public double Height => Bounds.Height;
    }
}
