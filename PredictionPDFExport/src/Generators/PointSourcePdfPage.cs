/*
 * Draws the point-source page by pairing fixed layout data from the IPointSourcePDF template with
 * live values from IGenericProvider. Each field follows the same pattern: a label at its template
 * point, a filled box, then the provider's value written into that box. After the header fields
 * come the front and side array images, decoded from base64 strings, each framed by an outline.
 * Any exception is caught and returned in a PdfStatus rather than thrown.
 */
using Infrastructure;
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using Utilities;


namespace PredictionPDFExport.Generators
{
    /// <summary>
    /// Befilly complex and populated PointSource page.
    /// </summary>
    class PointSourcePdfPage : AbstractPdfPage
    {
        /// <summary>
        /// The same template object handed to the base class, kept under its own interface so its
        /// labels (text in Item1, position in Item2), boxes and panel bounds can be read.
        /// </summary>
        private readonly IPointSourcePDF _pointSourcePDF;
        /// <summary>
        /// Source of every run-time value on the page: group name, box count, weight, orientation
        /// and the two view images.
        /// </summary>
        private readonly IGenericProvider _genericProvider;

        public PointSourcePdfPage(XGraphics xGraphics, XUnit pageWidth, IPointSourcePDF pointSourcePDF, IGenericProvider genericProvider)
         : base(xGraphics, pageWidth, pointSourcePDF)
        {
            _pointSourcePDF = pointSourcePDF;
            _genericProvider = genericProvider;
        }

        /// <summary>
        /// Returns a default PdfStatus on success, or one built from the exception if any step
        /// throws; whatever was drawn before the failure stays drawn.
        /// </summary>
        public override PdfStatus Generate()
        {
            var result = new PdfStatus();
            try
            {
                /* Draw Header*/
                DrawText(_pointSourcePDF.SystemGroupNameLabel.Item1, font10B, _pointSourcePDF.SystemGroupNameLabel.Item2, XBrushes.Gray);

                var systemGroup = TrimStringLength(_genericProvider.GetGroupName(), 60);
                DrawText(systemGroup, font15, _pointSourcePDF.SystemGroupNameValuePoint);
                DrawText(_pointSourcePDF.ArrayStat.Item1, font12Point5, _pointSourcePDF.ArrayStat.Item2, DarkOrangeBrush);
                DrawText(_pointSourcePDF.BoxNumber.Item1, font10, _pointSourcePDF.BoxNumber.Item2);
                DrawText(_pointSourcePDF.TotalWeight.Item1, font10, _pointSourcePDF.TotalWeight.Item2);
                // Boxes are filled before DrawTextRect writes into them, so the value text paints
                // over the background and is not hidden by it.
                DrawRect(_pointSourcePDF.RectNoOfBox, BackgrounColorBrush);
                DrawRect(_pointSourcePDF.RectTotalWeight, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetNumberOfBoxes(), font9, _pointSourcePDF.RectNoOfBox);
                DrawTextRect(_genericProvider.GetTotalWeight(), font9, _pointSourcePDF.RectTotalWeight);

                DrawText(_pointSourcePDF.HornOrientation.Item1, font10, _pointSourcePDF.HornOrientation.Item2);
                DrawRect(_pointSourcePDF.RectHornOrientation, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetHornOrientation(), font9, _pointSourcePDF.RectHornOrientation);

                /* Draw Front and Side view */
                DrawTextRect(_pointSourcePDF.FrontView.Item1, font12Point5, _pointSourcePDF.RectFrontView, DarkOrangeBrush);
                DrawTextRect(_pointSourcePDF.SideView.Item1, font12Point5, _pointSourcePDF.RectSideView, DarkOrangeBrush);
                DrawArrayFrontView(_genericProvider.GetArrayFrontView());  //Draw Front/Array Image
                DrawArraySideView(_genericProvider.GetArraySideView());     //Draw Side/Array Image
                // Outlines are drawn after the images so the border stays visible on top of the
                // image edges.
                DrawRect(_pointSourcePDF.PnlFrontViewBounds);
                DrawRect(_pointSourcePDF.PnlSideViewBounds);

                /* Draw Notes */
                DrawText(_pointSourcePDF.NotesLabel.Item1, font10, _pointSourcePDF.NotesLabel.Item2);

                /* Draw Footer */
                DrawFooter(_pointSourcePDF.RectCopyright);

            }
            catch (Exception ex)
            {
                result = new PdfStatus(ex);
            }

            return result;
        }

        private void DrawArrayFrontView(string frontView)
        {
            if (!string.IsNullOrEmpty(frontView))
            {
                // Drops everything up to and including the first comma, so "abc,XYZ" yields "XYZ";
                // with no comma IndexOf returns -1 and the whole string is used.
                string base64 = frontView.Substring(frontView.IndexOf(',') + 1);
                // Invalid base64 throws FormatException here, which Generate catches and reports.
                byte[] data = Convert.FromBase64String(base64);
                using (var stream = new MemoryStream(data))
                {
                    // X and Y are truncated to whole units (12.7 becomes 12) while width and
                    // height pass through unrounded; the stream is disposed as soon as DrawImage
                    // returns.
                    DrawImage(stream, (int)_pointSourcePDF.PnlFrontViewBounds.X,
                        (int)_pointSourcePDF.PnlFrontViewBounds.Y,
                        _pointSourcePDF.PnlFrontViewBounds.Width,
                        _pointSourcePDF.PnlFrontViewBounds.Height);
                }
            }
        }

        private void DrawArraySideView(string sideView)
        {
            if (!string.IsNullOrEmpty(sideView))
            {
                string base64 = sideView.Substring(sideView.IndexOf(',') + 1);
                byte[] data = Convert.FromBase64String(base64);
                using (var stream = new MemoryStream(data))
                {
                    DrawImage(stream, (int)_pointSourcePDF.PnlSideViewBounds.X,
                         (int)_pointSourcePDF.PnlSideViewBounds.Y,
                         _pointSourcePDF.PnlSideViewBounds.Width,
                         _pointSourcePDF.PnlSideViewBounds.Height);
                }
            }
        }
    }
}
