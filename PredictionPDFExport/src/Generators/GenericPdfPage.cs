/*
 * Renders the main PDF page for one loudspeaker array. The page holds a system group heading,
 * array statistics, frame and rigging details, extension bar and accessory fields, a per-cabinet
 * angle table, and an overview with three embedded pictures plus any mechanical notifications.
 * Generate draws the fixed sections itself, then calls DrawCabinetsSection and
 * DrawArrayOverviewSection; the latter calls the three image helpers. Positions and label texts
 * come from the IGenericPDF layout and values from the IGenericProvider, while the system group
 * only decides which caption heads the frame picture. Every step runs inside Generate's try block,
 * so an exception from any helper ends drawing and is returned in a PdfStatus.
 */
using PdfSharpCore.Drawing;
using PredictionDTO.ArrayTemplate;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using PredictionSystems;
using Utilities;
using System;
using System.Text;

namespace PredictionPDFExport.Generators
{
    internal class GenericPdfPage : AbstractPdfPage
    {
        private readonly IGenericProvider _genericProvider;
        private readonly IGenericPDF _genericPDF;
        /// <summary>
        /// May be null. DrawArrayOverviewSection reads it only through a null-conditional check,
        /// which falls back to the frame attachment caption.
        /// </summary>
        private readonly SystemGroupDTO _systemGroup;

        public GenericPdfPage(XGraphics xGraphics, XUnit pageWidth, IGenericPDF genericPDF, IGenericProvider genericProvider, SystemGroupDTO systemGroup) : base(xGraphics, pageWidth, genericPDF)
        {
            _genericPDF = genericPDF;
            _genericProvider = genericProvider;   
            _systemGroup = systemGroup;
        }

        public override PdfStatus Generate()
        {
            // Stays the default (success) status unless an exception is caught below.
            PdfStatus pdfStatus = new PdfStatus();
            try
            {
                DrawText(_genericPDF.SystemGroupNameLabel.Item1, font10B, _genericPDF.SystemGroupNameLabel.Item2, XBrushes.Gray);
                string groupName = TrimStringLength(_genericProvider.GetGroupName(), 60);
                DrawText(groupName, font15, _genericPDF.SystemGroupNameValuePoint);


                DrawText(_genericPDF.ArrayStat.Item1, font12Point5, _genericPDF.ArrayStat.Item2, DarkOrangeBrush);

                DrawText(_genericPDF.BoxNumber.Item1, font10, _genericPDF.BoxNumber.Item2);
                DrawText(_genericPDF.TotalHeight.Item1, font10, _genericPDF.TotalHeight.Item2);
                DrawText(_genericPDF.TotalDepth.Item1, font10, _genericPDF.TotalDepth.Item2);
                DrawText(_genericPDF.TotalWeight.Item1, font10, _genericPDF.TotalWeight.Item2);
                DrawRect(_genericPDF.RectNoOfBox, BackgrounColorBrush);
                DrawRect(_genericPDF.RectTotalHeight, BackgrounColorBrush);
                DrawRect(_genericPDF.RectTotalDepth, BackgrounColorBrush);
                DrawRect(_genericPDF.RectTotalWeight, BackgrounColorBrush);

                // Provider getters return display strings, which are drawn as they are inside
                // their shaded boxes.
                DrawTextRect(_genericProvider.GetNumberOfBoxes(), font9, _genericPDF.RectNoOfBox);
                DrawTextRect(_genericProvider.GetArrayHeight(), font9, _genericPDF.RectTotalHeight);
                DrawTextRect(_genericProvider.GetArrayDepth(), font9, _genericPDF.RectTotalDepth);
                DrawTextRect(_genericProvider.GetTotalWeight(), font9, _genericPDF.RectTotalWeight);

                DrawText(_genericPDF.CableWeight.Item1, font10, _genericPDF.CableWeight.Item2);

                // Front load, rear load and attachment span are optional. When the provider
                // returns null or empty, both the label and the box are left out, and that layout
                // slot stays blank.
                string frontLoad = _genericProvider.GetFrontLoad();
                if(!string.IsNullOrEmpty(frontLoad))
                {
                    DrawText(_genericPDF.FrontPointLoad.Item1, font10, _genericPDF.FrontPointLoad.Item2);
                    DrawRect(_genericPDF.RectFrontPointLoad, BackgrounColorBrush);
                    DrawTextRect(frontLoad, font9, _genericPDF.RectFrontPointLoad);
                }
                
                string rearLoad = _genericProvider.GetRearLoad();
                if(!string.IsNullOrEmpty(rearLoad))
                {
                    DrawText(_genericPDF.RearPointLoad.Item1, font10, _genericPDF.RearPointLoad.Item2);
                    DrawRect(_genericPDF.RectRearPointLoad, BackgrounColorBrush);
                    DrawTextRect(rearLoad, font9, _genericPDF.RectRearPointLoad);
                }
                
                string attachmentSpan = _genericProvider.GetAttachmentPointSpan();
                if (!string.IsNullOrEmpty(attachmentSpan))
                {
                    DrawText(_genericPDF.AttachmentSpan.Item1, font10, _genericPDF.AttachmentSpan.Item2);
                    DrawRect(_genericPDF.RectAttachmentSpan, BackgrounColorBrush);
                    DrawTextRect(attachmentSpan, font9, _genericPDF.RectAttachmentSpan);
                }

                // Cable weight is always shown, unlike the three optional fields above, and its
                // label was already drawn before them.
                DrawRect(_genericPDF.RectCableWeight, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetCableWeight(), font9, _genericPDF.RectCableWeight);


                DrawText(_genericPDF.ArrayFrame.Item1, font12Point5, _genericPDF.ArrayFrame.Item2, DarkOrangeBrush);
                DrawText(_genericPDF.TypeLabel.Item1, font10, _genericPDF.TypeLabel.Item2);
                DrawText(_genericPDF.NumberOfPoints.Item1, font10, _genericPDF.NumberOfPoints.Item2);
                DrawRect(_genericPDF.RectType, BackgrounColorBrush);
                DrawRect(_genericPDF.RectNoOfPoint, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetTopFrame(), font9, _genericPDF.RectType);
                DrawTextRect(_genericProvider.GetSuspensionPoint(), font9, _genericPDF.RectNoOfPoint);

                // Dual front/back or quad suspension fills three slots: separate front and rear
                // attachment points, plus the extension bar orientation.
                if (_genericProvider.IsDualFrontBackOrQuad())
                {
                    DrawText(_genericPDF.FrontAttachmentPoint.Item1, font10, _genericPDF.FrontAttachmentPoint.Item2);
                    DrawText(_genericPDF.RearAttachmentPoint.Item1, font10, _genericPDF.RearAttachmentPoint.Item2);
                    DrawText(_genericPDF.Orientation.Item1, font10, _genericPDF.Orientation.Item2);

                    DrawRect(_genericPDF.RectFrontAttachmentPoint, BackgrounColorBrush);
                    DrawRect(_genericPDF.RectRearAttachmentPoint, BackgrounColorBrush);
                    DrawRect(_genericPDF.RectOrienctation, BackgrounColorBrush);

                    DrawTextRect(_genericProvider.GetFrontRigPoint(), font9, _genericPDF.RectFrontAttachmentPoint);
                    DrawTextRect(_genericProvider.GetRearRigPoint(), font9, _genericPDF.RectRearAttachmentPoint);
                    DrawTextRect(_genericProvider.GetExtensionBarOrientation(), font9, _genericPDF.RectOrienctation);
                }
                else
                {
                    // Otherwise the slots are reused. The front attachment slot shows the pick
                    // point under the PICK_POINT caption, the rear attachment slot shows the
                    // orientation caption and value, and the orientation slot stays empty.
                    DrawText(PICK_POINT, font10, _genericPDF.FrontAttachmentPoint.Item2);
                    DrawRect(_genericPDF.RectFrontAttachmentPoint, BackgrounColorBrush);
                    DrawTextRect(_genericProvider.GetPickPoint(), font9, _genericPDF.RectFrontAttachmentPoint);

                    DrawText(_genericPDF.Orientation.Item1, font10, _genericPDF.RearAttachmentPoint.Item2);
                    DrawRect(_genericPDF.RectRearAttachmentPoint, BackgrounColorBrush);
                    DrawTextRect(_genericProvider.GetExtensionBarOrientation(), font9, _genericPDF.RectRearAttachmentPoint);
                }

                DrawText(_genericPDF.Other.Item1, font12Point5, _genericPDF.Other.Item2, DarkOrangeBrush);
                DrawText(_genericPDF.ExtensionBar.Item1, font10, _genericPDF.ExtensionBar.Item2);
                DrawText(_genericPDF.ExtentionBarPosition.Item1, font10, _genericPDF.ExtentionBarPosition.Item2);
                DrawRect(_genericPDF.RectExtensionBar, BackgrounColorBrush);
                DrawRect(_genericPDF.RectExtentionBarPosition, BackgrounColorBrush);
                DrawTextRect(_genericProvider.GetExtensionBarLocation(), font9, _genericPDF.RectExtensionBar);
                DrawTextRect(_genericProvider.GetExtensionBarPosition(), font9, _genericPDF.RectExtentionBarPosition);

                // Bottom frame and caster follow the same optional rule, drawing nothing for an
                // empty value; the bottom frame is shown under the pull-back type label.
                string bottomFrame = _genericProvider.GetBottomFrame();
                if (!string.IsNullOrEmpty(bottomFrame))
                {
                    DrawText(_genericPDF.PullBackType.Item1, font10, _genericPDF.PullBackType.Item2);
                    DrawRect(_genericPDF.RectPullBackType, BackgrounColorBrush);
                    DrawTextRect(bottomFrame, font9, _genericPDF.RectPullBackType);
                }

                string caster = _genericProvider.GetCaster();
                if (!string.IsNullOrEmpty(caster))
                {
                    DrawText(_genericPDF.RearCaster.Item1, font10, _genericPDF.RearCaster.Item2);
                    DrawRect(_genericPDF.RectRearCaster, BackgrounColorBrush);
                    DrawTextRect(caster, font9, _genericPDF.RectRearCaster);
                }

                // These sections run after all the fields above and before the footer.
                DrawCabinetsSection();
                DrawArrayOverviewSection();
                DrawFooter(_genericPDF.RectCopyright);
            }
            catch (Exception ex)
            {
                pdfStatus = new PdfStatus(ex);
            }
            return pdfStatus;
        }

        private void DrawCabinetsSection()
        {
            DrawText(_genericPDF.CabinetsLabel.Item1, font12Point5, _genericPDF.CabinetsLabel.Item2, DarkOrangeBrush);
            DrawRect(_genericPDF.RectCabinetsHeaderLabel, DarkOrangeBrush);

            // Only the first column scales with DPI_SCALE. For example, DPI_SCALE 1.5 gives
            // (int)13.33 = 13, while the other column X values are fixed.
            int cabinetColumnX = (int)(20f / _genericProvider.DPI_SCALE);
            int typeColumnX = 100;
            int pinPositionX = 210;
            int totalColumnX = 290;
            // Header captions sit 1 unit below the header band's top; the rows later reuse this
            // variable for their own top.
            int commonY = (int)_genericPDF.RectCabinetsHeaderLabel.Y + 1;

            DrawText(_genericPDF.HashLabel.Item1, font11, new XPoint(cabinetColumnX, commonY), XBrushes.White);
            DrawTextCenter(_genericPDF.TypeCabinetsLabel.Item1, font11, new XPoint(typeColumnX, commonY), 45, XBrushes.White);
            DrawTextCenter(_genericPDF.PinPositionLabel.Item1, font11, new XPoint(pinPositionX, commonY), 45, XBrushes.White);
            DrawTextCenter(_genericPDF.TotalLabel.Item1, font11, new XPoint(totalColumnX, commonY), 45, XBrushes.White);

            var boxesData = _genericProvider.GetBoxData();
            for (int i = 0; i < boxesData.Count; i++)
            {
                XBrush brush = XBrushes.White;
                // Row top = header bottom + i × CabinetRowHeight, with no extra text offset, so
                // each row's text starts at its rectangle's top. For example, header Y 300, Height
                // 20, row height 14 and i = 3 give 362.
                commonY = (int)_genericPDF.RectCabinetsHeaderLabel.Y + (int)_genericPDF.RectCabinetsHeaderLabel.Height
                    + i * _genericPDF.CabinetRowHeight;
                if (i % 2 == 1) // Alternate row colour
                {
                    brush = BackgrounColorBrush;
                }

                XRect rect = new XRect(_genericPDF.RectCabinetsHeaderLabel.X, commonY, _genericPDF.RectCabinetsHeaderLabel.Width, _genericPDF.CabinetRowHeight);
                DrawRect(rect, brush);

                var boxData = boxesData[i];
                DrawText(boxData.CabinetPosition, font10, new XPoint(cabinetColumnX, commonY));
                DrawTextCenter(boxData.SpeakerType, font10, new XPoint(typeColumnX, commonY), 45);
                DrawTextCenter(boxData.PinPosition.ToString(), font10, new XPoint(pinPositionX, commonY), 45);
                // A missing total angle leaves the cell blank rather than printing a lone degree
                // sign.
                DrawTextCenter(boxData.AngleTotal.HasValue ? $"{boxData.AngleTotal.ToString()}°" : "",
                    font10, new XPoint(totalColumnX, commonY), 45);
            }
        }

        private void DrawArrayOverviewSection()
        {
            DrawTextRect(_genericPDF.ArrayOverviewLabel.Item1, font12Point5, _genericPDF.RectArrayOverviewLabel, DarkOrangeBrush);

            // The picture is drawn first and its border and caption afterwards, so both stay on
            // top of the image.
            DrawTopFrame(_genericProvider.GetTopFrameView());
            DrawRect(_genericPDF.PnlArrayFrameViewBounds);

            // Configuration is compared as text against the enum's description. A null system
            // group, or any other configuration, gets the frame attachment caption.
            if (_systemGroup?.Configuration == EnumHelper.GetEnumDescription(Configuration.Dual_Front_Back))
            {
                DrawTextRectTop(_genericPDF.BasePlateViewLabel.Item1, font9, _genericPDF.PnlArrayFrameViewBounds, XBrushes.Black);
            }
            else
            {
                DrawTextRectTop(_genericPDF.FrameAttachmentLabel.Item1, font9, _genericPDF.PnlArrayFrameViewBounds, XBrushes.Black);
            }

            DrawArraySideView(_genericProvider.GetArraySideView());
            // After the side view image is drawn, a white strip 30 units high is painted across
            // the top of its panel. It hides that part of the image so the border and caption
            // drawn next sit on a clear background; painting it after them would cover the
            // caption.
            var rect = new XRect(_genericPDF.PnlArraySideViewBounds.X,
                _genericPDF.PnlArraySideViewBounds.Y,
                _genericPDF.PnlArraySideViewBounds.Width,
                30);
            DrawRect(rect, XBrushes.White);
            DrawRect(_genericPDF.PnlArraySideViewBounds);
            DrawTextRectTop(_genericPDF.SideViewLabel.Item1, font9, _genericPDF.PnlArraySideViewBounds, XBrushes.Black);

            DrawArrayFrontView(_genericProvider.GetArrayFrontView());
            DrawRect(_genericPDF.PnlArrayFrontViewBounds);
            DrawTextRectTop(_genericPDF.CircuitGroupingLabel.Item1, font9, _genericPDF.PnlArrayFrontViewBounds, XBrushes.Black);

            // The array id is the key into the global mechanical error tray, and the notifications
            // heading and list appear only when an entry exists for this id.
            string id = _genericProvider.GetArrayId();

            PredictionMechanicalConfiguration.ArrayErrors arrayErrors = null;
            if (PredictionMechanicalConfiguration.GlobalErrorTray.GetMechanicalErrors().TryGetValue(id, out arrayErrors))
            {
                DrawTextRect(_genericPDF.NotificationsLabel.Item1, font12Point5, _genericPDF.RectNotificationsLabel, DarkOrangeBrush);
                // Only an exact true from IsImperial selects imperial units; any other result
                // gives metric.
                var errorDetails = arrayErrors.GetErrorDetailsForDisplay(_genericProvider.IsImperial() == true ? Infrastructure.MeasuringUnitType.IMPERIAL :
                      Infrastructure.MeasuringUnitType.METRIC);
                StringBuilder stringBuilder = new StringBuilder();
                // Each error becomes one bulleted line, and the joined text is wrapped inside the
                // notifications rectangle. An empty detail list leaves only the heading with an
                // empty block below it.
                foreach (var error in errorDetails)
                {
                    stringBuilder = stringBuilder.AppendLine($"• {error.displayMessage}");
                }
                DrawTextRectWrap(stringBuilder.ToString(), font10, _genericPDF.RectNotificationsValue, XBrushes.Black);
            }
        }

        /// <summary>
        /// The image arrives as base64 text, optionally with a prefix that ends in a comma, such as
        /// a data URI header. Everything up to and including the first comma is dropped; with no
        /// comma, IndexOf returns -1 and the whole string is decoded. Null or empty input draws
        /// nothing, and invalid base64 throws FormatException, which Generate catches.
        /// </summary>
        private void DrawTopFrame(string frameView)
        {
            if (!string.IsNullOrEmpty(frameView))
            {
                string colonedImageData = frameView.Substring(frameView.IndexOf(',') + 1);
                var data = Convert.FromBase64String(colonedImageData);
                // The stream is disposed as soon as the using block ends, right after DrawImage
                // returns.
                using (var ms = new System.IO.MemoryStream(data))
                {
                    // The frame picture is placed 17 units below the panel top and made 10 units
                    // shorter than the panel. For example, panel Y 400 and Height 150 give an
                    // image at Y 417 that is 140 high.
                    DrawImage(ms, (int)_genericPDF.PnlArrayFrameViewBounds.X, (int)_genericPDF.PnlArrayFrameViewBounds.Y + 17,
                        _genericPDF.PnlArrayFrameViewBounds.Width, _genericPDF.PnlArrayFrameViewBounds.Height - 10);
                }
            }
        }

        /// <summary>
        /// Decodes the same way as DrawTopFrame, but the image fills the front view panel exactly.
        /// </summary>
        private void DrawArrayFrontView(string frontView)
        {
            if (!string.IsNullOrEmpty(frontView))
            {
                string colonedImageData = frontView.Substring(frontView.IndexOf(',') + 1);
                var data = Convert.FromBase64String(colonedImageData);
                using (var ms = new System.IO.MemoryStream(data))
                {
                    DrawImage(ms, (int)_genericPDF.PnlArrayFrontViewBounds.X, (int)_genericPDF.PnlArrayFrontViewBounds.Y,
                        _genericPDF.PnlArrayFrontViewBounds.Width, _genericPDF.PnlArrayFrontViewBounds.Height);
                }
            }
        }

        /// <summary>
        /// Decodes the same way and fills the side view panel, whose top 30 units
        /// DrawArrayOverviewSection later covers with a white strip.
        /// </summary>
        private void DrawArraySideView(string sideView)
        {
            if (!string.IsNullOrEmpty(sideView))
            {
                string colonedImageData = sideView.Substring(sideView.IndexOf(',') + 1);
                var data = Convert.FromBase64String(colonedImageData);
                using (var ms = new System.IO.MemoryStream(data))
                {
                    DrawImage(ms, (int)_genericPDF.PnlArraySideViewBounds.X, (int)_genericPDF.PnlArraySideViewBounds.Y,
                        _genericPDF.PnlArraySideViewBounds.Width, _genericPDF.PnlArraySideViewBounds.Height);
                }
            }
        }
    }
}
