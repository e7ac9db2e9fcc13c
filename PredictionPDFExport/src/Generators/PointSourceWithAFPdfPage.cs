/*
 * Draws the point-source page for arrays with an attachment frame. It builds on the plain
 * point-source layout with cable, load, frame and pull-back fields, a frame image, and a
 * notifications block. Every value comes from IGenericProvider and every position from the
 * IPointSourceWithAFPDF template. Several rows are drawn only when the provider returns a
 * non-empty string. The attachment rows change with the frame layout reported by
 * IsDualFrontBackOrQuad. Notifications are read from PredictionMechanicalConfiguration's shared
 * error tray using the array id, and the page adds them only when that tray holds an entry for
 * this array.
 */
using Infrastructure;
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using System.Text;
using Utilities;

namespace PredictionPDFExport.Generators
{
    /// <summary>
    /// Befilly complex and populated PointSourceWithAF page
    /// </summary>
    class PointSourceWithAFPdfPage : AbstractPdfPage
    {
        /// <summary>
        /// Same object the base class receives, used here for the frame, load and notification
        /// positions that this template adds.
        /// </summary>
        private readonly IPointSourceWithAFPDF _pointSourcePDF;
        private readonly IGenericProvider _genericProvider;

        public PointSourceWithAFPdfPage(XGraphics xGraphics, XUnit pageWidth, IPointSourceWithAFPDF pointSourcePDF, IGenericProvider genericProvider)
         : base(xGraphics, pageWidth, pointSourcePDF)
        {
            _pointSourcePDF = pointSourcePDF;
            _genericProvider = genericProvider;
        }

        /// <summary>
        /// Any exception, whether from a provider call, base64 decoding or the error lookup, ends
        /// drawing at that point and is returned inside the PdfStatus.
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
                DrawRect(_pointSourcePDF.RectNoOfBox, BackgrounColorBrush);
                DrawRect(_pointSourcePDF.RectTotalWeight, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetNumberOfBoxes(), font9, _pointSourcePDF.RectNoOfBox);
                DrawTextRect(_genericProvider.GetTotalWeight(), font9, _pointSourcePDF.RectTotalWeight);

                DrawText(_pointSourcePDF.HornOrientation.Item1, font10, _pointSourcePDF.HornOrientation.Item2);
                DrawRect(_pointSourcePDF.RectHornOrientation, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetHornOrientation(), font9, _pointSourcePDF.RectHornOrientation);

                // Attachment span, front load and rear load rows, including their labels and
                // boxes, are omitted entirely when the provider gives null or an empty string,
                // leaving that area blank.
                string attachmentSpan = _genericProvider.GetAttachmentPointSpan();
                if (!string.IsNullOrEmpty(attachmentSpan))
                {
                    DrawText(_pointSourcePDF.AttachmentSpan.Item1, font10, _pointSourcePDF.AttachmentSpan.Item2);
                    DrawRect(_pointSourcePDF.RectAttachmentSpan, BackgrounColorBrush);
                    DrawTextRect(attachmentSpan, font9, _pointSourcePDF.RectAttachmentSpan);
                }

                // Cable weight's label and box are always drawn; its value is written later, after
                // the optional load rows, into the same box.
                DrawText(_pointSourcePDF.CableWeight.Item1, font10, _pointSourcePDF.CableWeight.Item2);
                DrawRect(_pointSourcePDF.RectCableWeight, BackgrounColorBrush);

                string frontPointLoad = _genericProvider.GetFrontLoad();
                if (!string.IsNullOrEmpty(frontPointLoad))
                {
                    DrawText(_pointSourcePDF.FrontPointLoad.Item1, font10, _pointSourcePDF.FrontPointLoad.Item2);
                    DrawRect(_pointSourcePDF.RectFrontPointLoad, BackgrounColorBrush);
                    DrawTextRect(frontPointLoad, font9, _pointSourcePDF.RectFrontPointLoad);
                }

                string rearPointLoad = _genericProvider.GetRearLoad();
                if (!string.IsNullOrEmpty(rearPointLoad))
                {
                    DrawText(_pointSourcePDF.RearPointLoad.Item1, font10, _pointSourcePDF.RearPointLoad.Item2);
                    DrawRect(_pointSourcePDF.RectRearPointLoad, BackgrounColorBrush);
                    DrawTextRect(rearPointLoad, font9, _pointSourcePDF.RectRearPointLoad);
                }

                // Fills the cable weight box prepared above; it does not depend on whether the
                // load rows were drawn.
                DrawTextRect(_genericProvider.GetCableWeight(), font9, _pointSourcePDF.RectCableWeight);

                /* Draw Frame */
                DrawText(_pointSourcePDF.ArrayFrame.Item1, font12Point5, _pointSourcePDF.ArrayFrame.Item2, DarkOrangeBrush);
                DrawText(_pointSourcePDF.TypeLabel.Item1, font10, _pointSourcePDF.TypeLabel.Item2);
                DrawText(_pointSourcePDF.NumberOfPoints.Item1, font10, _pointSourcePDF.NumberOfPoints.Item2);
                DrawRect(_pointSourcePDF.RectType, BackgrounColorBrush);
                DrawRect(_pointSourcePDF.RectNoOfPoint, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetTopFrame(), font9, _pointSourcePDF.RectType);
                DrawTextRect(_genericProvider.GetSuspensionPoint(), font9, _pointSourcePDF.RectNoOfPoint);

                // Dual front/back or quad frames get separate front and rear rig-point rows. Any
                // other layout gets a single pick-point row placed at the front attachment
                // position, using the PICK_POINT label instead of the template's front label.
                if (_genericProvider.IsDualFrontBackOrQuad())
                {
                    DrawText(_pointSourcePDF.FrontAttachmentPoint.Item1, font10, _pointSourcePDF.FrontAttachmentPoint.Item2);
                    DrawText(_pointSourcePDF.RearAttachmentPoint.Item1, font10, _pointSourcePDF.RearAttachmentPoint.Item2);
                    DrawRect(_pointSourcePDF.RectFrontAttachmentPoint, BackgrounColorBrush);
                    DrawRect(_pointSourcePDF.RectRearAttachmentPoint, BackgrounColorBrush);
                    DrawTextRect(_genericProvider.GetFrontRigPoint(), font9, _pointSourcePDF.RectFrontAttachmentPoint);
                    DrawTextRect(_genericProvider.GetRearRigPoint(), font9, _pointSourcePDF.RectRearAttachmentPoint);
                }
                else
                {
                    // Only Item2 of FrontAttachmentPoint is used, for its position; the label text
                    // is replaced.
                    DrawText(PICK_POINT, font10, _pointSourcePDF.FrontAttachmentPoint.Item2);
                    DrawRect(_pointSourcePDF.RectFrontAttachmentPoint, BackgrounColorBrush);
                    DrawTextRect(_genericProvider.GetPickPoint(), font9, _pointSourcePDF.RectFrontAttachmentPoint);
                }

                // The "Other" heading and the pull-back type row appear only when a bottom frame
                // value exists.
                string bottomFrameValue = _genericProvider.GetBottomFrame();
                if (!string.IsNullOrEmpty(bottomFrameValue))
                {
                    DrawText(_pointSourcePDF.Other.Item1, font12Point5, _pointSourcePDF.Other.Item2, DarkOrangeBrush);
                    DrawText(_pointSourcePDF.PullBackType.Item1, font10, _pointSourcePDF.PullBackType.Item2);
                    DrawRect(_pointSourcePDF.RectPullBackType, BackgrounColorBrush);
                    DrawTextRect(bottomFrameValue, font9, _pointSourcePDF.RectPullBackType);
                }


                DrawTextRect(_pointSourcePDF.FrameAttachmentLabel.Item1, font12Point5, _pointSourcePDF.RectFrameAttachmentLabel, DarkOrangeBrush);
                // Decoded and placed inside PnlFrameAttachmentBounds; the outline drawn next sits
                // over the image edges.
                DrawTopFrame(_genericProvider.GetTopFrameView());
                DrawRect(_pointSourcePDF.PnlFrameAttachmentBounds);

                /* Draw Front and Side view */
                DrawTextRect(_pointSourcePDF.FrontView.Item1, font12Point5, _pointSourcePDF.RectFrontView, DarkOrangeBrush);
                DrawTextRect(_pointSourcePDF.SideView.Item1, font12Point5, _pointSourcePDF.RectSideView, DarkOrangeBrush);
                DrawArrayFrontView(_genericProvider.GetArrayFrontView());  //Draw Front/Array Image
                DrawArraySideView(_genericProvider.GetArraySideView());     //Draw Side/Array Image
                DrawRect(_pointSourcePDF.PnlFrontViewBounds);
                DrawRect(_pointSourcePDF.PnlSideViewBounds);

                /* Draw Notes */
                DrawText(_pointSourcePDF.NotesLabel.Item1, font10, _pointSourcePDF.NotesLabel.Item2);

                /* Draw Notifications */
                string txtArrayId = _genericProvider.GetArrayId();
                // Filled by TryGetValue; it is only read inside the branch where the lookup
                // succeeded.
                PredictionMechanicalConfiguration.ArrayErrors errorObj = null;
                // No entry for this array id means no notifications heading or text at all.
                if (PredictionMechanicalConfiguration.GlobalErrorTray.GetMechanicalErrors().TryGetValue(txtArrayId, out errorObj))
                {
                    DrawTextRect(_pointSourcePDF.NotificationsLabel.Item1, font12Point5, _pointSourcePDF.RectNotificationsLabel, DarkOrangeBrush);

                    // Messages are formatted in imperial or metric units, following the provider's
                    // current setting.
                    var errorMessages = errorObj.GetErrorDetailsForDisplay(_genericProvider.IsImperial() ? MeasuringUnitType.IMPERIAL : MeasuringUnitType.METRIC);
                    StringBuilder sb = new StringBuilder();
                    foreach (var error in errorMessages)
                    {
                        // Each message becomes one bulleted line; two errors "A" and "B" give "•
                        // A", newline, "• B", newline. An empty error list still draws the
                        // heading, with an empty text block.
                        sb = sb.AppendLine("• " + error.displayMessage);
                    }
                    // DrawTextRectWrap is used so long messages wrap inside RectNotificationsValue
                    // instead of running past it.
                    DrawTextRectWrap(sb.ToString(), font10, _pointSourcePDF.RectNotificationsValue, XBrushes.Black);
                }

                /* Draw Footer */
                DrawFooter(_pointSourcePDF.RectCopyright);

            }
            catch (Exception ex)
            {
                result = new PdfStatus(ex);
            }

            return result;
        }

        private void DrawTopFrame(string frameView)
        {
            if (!string.IsNullOrEmpty(frameView))
            {
                // Takes the text after the first comma (the whole string if there is none) and
                // decodes it; bad base64 throws FormatException, which Generate catches.
                string base64 = frameView.Substring(frameView.IndexOf(',') + 1);
                byte[] data = Convert.FromBase64String(base64);
                using (var stream = new MemoryStream(data))
                {
                    DrawImage(stream, (int)_pointSourcePDF.PnlFrameAttachmentBounds.X,
                                      (int)_pointSourcePDF.PnlFrameAttachmentBounds.Y,
                                      _pointSourcePDF.PnlFrameAttachmentBounds.Width,
                                      _pointSourcePDF.PnlFrameAttachmentBounds.Height);
                }
            }
        }

        /// <summary>
        /// Same decoding as DrawTopFrame, placed in the front view panel with X and Y truncated to
        /// integers.
        /// </summary>
        private void DrawArrayFrontView(string frontView)
        {
            if (!string.IsNullOrEmpty(frontView))
            {
                string base64 = frontView.Substring(frontView.IndexOf(',') + 1);
                byte[] data = Convert.FromBase64String(base64);
                using (var stream = new MemoryStream(data))
                {
                    DrawImage(stream, (int)_pointSourcePDF.PnlFrontViewBounds.X,
                        (int)_pointSourcePDF.PnlFrontViewBounds.Y,
                        _pointSourcePDF.PnlFrontViewBounds.Width,
                        _pointSourcePDF.PnlFrontViewBounds.Height);
                }
            }
        }

        /// <summary>
        /// Same decoding, placed in the side view panel; the stream is disposed as soon as
        /// DrawImage returns.
        /// </summary>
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
