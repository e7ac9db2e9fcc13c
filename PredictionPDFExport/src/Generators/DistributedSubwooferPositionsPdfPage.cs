/*
 * Renders one PDF page that lists distributed subwoofer positions as a table: a system group
 * heading, a section title, a header band of column labels, then one striped row per loudspeaker.
 * Label texts and coordinates come from the IDistributedSubwooferPositionsPDF layout object. Row
 * data and unit formatting come from the IDistributedSubwooferProvider. Fonts, brushes and drawing
 * primitives are inherited from AbstractPdfPage. Generate is the single entry point, and it
 * reports success or a caught exception through a PdfStatus instead of throwing.
 */
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using PredictionSystems;
using Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PredictionPDFExport.Generators
{
    /// <summary>
    /// Page generator that joins a layout object with a data provider; it keeps no state beyond the
    /// two injected references.
    /// </summary>
    internal class DistributedSubwooferPositionsPdfPage : AbstractPdfPage
    {
        /// <summary>
        /// Layout source: it supplies every label text (Item1) and anchor point (Item2), plus the
        /// header rectangle and row height that place each row.
        /// </summary>
        private readonly IDistributedSubwooferPositionsPDF _distributedSubwooferPositionPDF;
        private readonly IDistributedSubwooferProvider _distributedSubwooferProvider;
        /// <summary>
        /// The layout object goes to the base class and is also kept here under its specific
        /// interface type, so the subwoofer-specific members can be reached.
        /// </summary>
        public DistributedSubwooferPositionsPdfPage(XGraphics xGraphics, XUnit pageWidth, IDistributedSubwooferPositionsPDF distributedSubwooferPDF, IDistributedSubwooferProvider distributedSubwooferProvider) : base(xGraphics, pageWidth, distributedSubwooferPDF)
        {
            _distributedSubwooferPositionPDF = distributedSubwooferPDF;
            _distributedSubwooferProvider = distributedSubwooferProvider;
        }

        public override PdfStatus Generate()
        {
            // A default status stands for success. It is replaced only if a step below throws;
            // drawing then stops at that step and the partly drawn page is left as it is.
            PdfStatus pdfStatus = new PdfStatus();
            try
            {
                DrawText(_distributedSubwooferPositionPDF.SystemGroupNameLabel.Item1, font10B, _distributedSubwooferPositionPDF.SystemGroupNameLabel.Item2, XBrushes.Gray);
                string groupName = TrimStringLength(_distributedSubwooferProvider.GetGroupName(), 60);
                DrawText(groupName, font15, _distributedSubwooferPositionPDF.SystemGroupNameValuePoint);

                DrawText(_distributedSubwooferPositionPDF.PositionsLabel.Item1, font12Point5, _distributedSubwooferPositionPDF.PositionsLabel.Item2, DarkOrangeBrush);
                DrawRect(_distributedSubwooferPositionPDF.PositionRect, BackgrounColorBrush);
                DrawTextRect(_distributedSubwooferPositionPDF.PositionLabel.Item1, font8, _distributedSubwooferPositionPDF.PositionRect, XBrushes.Black);

                // The header band's rectangle is the reference for the whole table: rows start at
                // its bottom edge and use its X and Width.
                DrawRect(_distributedSubwooferPositionPDF.HeaderOrangeRect, DarkOrangeBrush);
                DrawText(_distributedSubwooferPositionPDF.HashLabel.Item1, font10, _distributedSubwooferPositionPDF.HashLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.NameLabel.Item1, font10, _distributedSubwooferPositionPDF.NameLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.TypeLabel.Item1, font10, _distributedSubwooferPositionPDF.TypeLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.OrientationLabel.Item1, font10, _distributedSubwooferPositionPDF.OrientationLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.HorizontalLabel.Item1, font10, _distributedSubwooferPositionPDF.HorizontalLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.XLabel.Item1, font10, _distributedSubwooferPositionPDF.XLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.YLabel.Item1, font10, _distributedSubwooferPositionPDF.YLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.ZTopLabel.Item1, font10, _distributedSubwooferPositionPDF.ZTopLabel.Item2, XBrushes.White);
                DrawText(_distributedSubwooferPositionPDF.ZBottomLabel.Item1, font10, _distributedSubwooferPositionPDF.ZBottomLabel.Item2, XBrushes.White);

                // Entries are ordered by Position and the first 24 are skipped, so only the 25th
                // entry onward appears here. With 24 or fewer entries the list is empty, and only
                // the headings and footer are drawn.
                List<PredictionDTO.ArrayTemplate.LoudSpeakerDTO> arrays = _distributedSubwooferProvider.GetAllSystemGroupArrays().OrderBy(t => t.Position).Skip(24).ToList();
                for (int i = 0; i < arrays.Count; i++)
                {
                    XBrush brush = XBrushes.White;
                    // Row top = header bottom + i × row height, with header Y and Height each
                    // truncated to int. For example, header Y 120.6, Height 18.4, row height 16
                    // and i = 2 give 120 + 18 + 32 = 170.
                    int y = (int)_distributedSubwooferPositionPDF.HeaderOrangeRect.Y + (int)_distributedSubwooferPositionPDF.HeaderOrangeRect.Height
                        + i * _distributedSubwooferPositionPDF.ArrayRowHeight;
                    // Odd rows get the background brush and even rows stay white, which gives
                    // alternating stripes.
                    if (i % 2 == 1)
                    {
                        brush = BackgrounColorBrush;
                    }

                    XRect rect = new XRect(_distributedSubwooferPositionPDF.HeaderOrangeRect.X, y, _distributedSubwooferPositionPDF.HeaderOrangeRect.Width, _distributedSubwooferPositionPDF.ArrayRowHeight);
                    DrawRect(rect, brush);

                    // The text position moves 3 units below the row top only after the row
                    // rectangle is drawn, so the rectangle keeps the unshifted y.
                    y += 3;
                    PredictionDTO.ArrayTemplate.LoudSpeakerDTO array = arrays[i];
                    // Each cell reuses the X of its header label's anchor point, so values line up
                    // under their column titles.
                    DrawText(array.Position.ToString(), font10, new XPoint(_distributedSubwooferPositionPDF.HashLabel.Item2.X, y));

                    // Names are cut to 20 characters by the base helper, while the group name
                    // above is cut at 60.
                    string name = TrimStringLength(array.SystemGroupLoudSpeakerName, 20);
                    DrawText(name, font10, new XPoint(_distributedSubwooferPositionPDF.NameLabel.Item2.X, y));

                    string type = _distributedSubwooferProvider.GetSystemTypeByArrayId(array.GeneratedLoudSpeakerId);
                    DrawTextCenter(type, font10, new XPoint(_distributedSubwooferPositionPDF.TypeLabel.Item2.X, y), 20);

                    string orientation = EnumHelper.GetEnumDescription(array.Orientation);
                    DrawTextCenter(orientation, font10, new XPoint(_distributedSubwooferPositionPDF.OrientationLabel.Item2.X, y), 48);

                    // The provider converts the stored horizontal angle for display; the result is
                    // rounded to 2 decimals and given a degree sign. For example, 12.3456 becomes
                    // "12.35°", with the decimal separator set by the current culture.
                    string hAngle = $"{Math.Round(_distributedSubwooferProvider.GetHAngleUI(array.LoudSpeakerAiming.LoudSpeakerHAngle), 2).ToString()}°";
                    DrawTextCenter(hAngle, font10, new XPoint(_distributedSubwooferPositionPDF.HorizontalLabel.Item2.X, y), 44);

                    // Coordinates use the default ToString of the stored value and then get length
                    // units from the provider. Unlike the angle, they are not rounded here.
                    string x = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.ToString());
                    DrawTextCenter(x, font10, new XPoint(_distributedSubwooferPositionPDF.XLabel.Item2.X, y), 5);

                    string absoluteY = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.ToString());
                    DrawTextCenter(absoluteY, font10, new XPoint(_distributedSubwooferPositionPDF.YLabel.Item2.X, y), 5);

                    string absoluteTopZ = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.ToString());
                    DrawTextCenter(absoluteTopZ, font10, new XPoint(_distributedSubwooferPositionPDF.ZTopLabel.Item2.X, y), 22);

                    string absoluteBottomZ = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.ToString());
                    DrawTextCenter(absoluteBottomZ, font10, new XPoint(_distributedSubwooferPositionPDF.ZBottomLabel.Item2.X, y), 38);
                }

                // The footer is drawn last, after all rows; it is not reached if any earlier step
                // throws.
                DrawFooter(_distributedSubwooferPositionPDF.RectCopyright);
            }
            catch (Exception ex)
            {
                pdfStatus = new PdfStatus(ex);
            }
            return pdfStatus;
        }
    }
}
