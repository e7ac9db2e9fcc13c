using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    /// <summary>
    /// Members shared by every page layout.
    /// </summary>
    internal interface ITemplate
    {
        /// <summary>
        /// Page width that the positions in each layout are set against.
        /// </summary>
        int TemplateWidth { get; }
        XRect RectCopyright { get; }
    }
}
