/*
 * Renders the distributed subwoofer page: the group name and array settings, an embedded layout
 * image, and a table of up to 24 subwoofer positions sorted by position number. Every point,
 * rectangle and row height comes from the IDistributedSubwooferPDF template, every value from the
 * provider, and the base-class helpers scale both onto the page. Generate paints in a fixed order
 * so fills sit under their text and outlines over the image. Any exception is caught and returned
 * in PdfStatus rather than thrown, so part of the page may already be drawn when a failure is
 * reported.
 */
using PdfSharpCore.Drawing;
using PredictionPDFExport.Constants;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using PredictionSystems;
using Utilities;
using System;
using System.Linq;
using System.IO;

namespace PredictionPDFExport.Generators
{
    internal class DistributedSubwooferPdfPage : AbstractPdfPage
    {
        private readonly IDistributedSubwooferPDF _distributedSubwooferPDF;
        private readonly IDistributedSubwooferProvider _distributedSubwooferProvider;

        /// <summary>
        /// The template is also passed to the base as its ITemplate, so its width sets the scale
        /// for every drawing call.
        /// </summary>
        public DistributedSubwooferPdfPage(XGraphics xGraphics, XUnit pageWidth, IDistributedSubwooferPDF distributedSubwooferPDF, IDistributedSubwooferProvider distributedSubwooferProvider) : base(xGraphics, pageWidth, distributedSubwooferPDF)
        {
            _distributedSubwooferPDF = distributedSubwooferPDF;
            _distributedSubwooferProvider = distributedSubwooferProvider;
        }

        public override PdfStatus Generate()
        {
            // The default status stands for success; the catch replaces it with one carrying the
            // exception.
            PdfStatus pdfStatus = new();

            try
            {
                // Auto layout adds the array length, spacing and spacing-method rows; otherwise
                // those rows are left out entirely.
                bool isLayoutAuto = _distributedSubwooferProvider.IsLayoutAuto();
                DrawText(_distributedSubwooferPDF.SystemGroupNameLabel.Name, font10B, _distributedSubwooferPDF.SystemGroupNameLabel.Point, XBrushes.Gray);

                // Group names longer than 60 characters are cut to 57 plus "...".
                string groupLabel = TrimStringLength(_distributedSubwooferProvider.GetGroupName(), 60);
                DrawText(groupLabel, font15, _distributedSubwooferPDF.SystemGroupNameValuePoint);
                DrawText(_distributedSubwooferPDF.SubArrayStat.Name, font12Point5, _distributedSubwooferPDF.SubArrayStat.Point, DarkOrangeBrush);
                DrawText(_distributedSubwooferPDF.NoOfPosition.Name, font10, _distributedSubwooferPDF.NoOfPosition.Point);
                DrawText(_distributedSubwooferPDF.BoxesPerPosition.Name, font10, _distributedSubwooferPDF.BoxesPerPosition.Point);
                DrawText(_distributedSubwooferPDF.PositionOrientation.Name, font10, _distributedSubwooferPDF.PositionOrientation.Point);

                // Backgrounds are painted before the values below so the text lands on top of the
                // fill.
                DrawRect(_distributedSubwooferPDF.RectNoOfPosition, BackgrounColorBrush);
                DrawRect(_distributedSubwooferPDF.RectBoxesPerPosition, BackgrounColorBrush);
                DrawRect(_distributedSubwooferPDF.RectPositionOrientation, BackgrounColorBrush);


                DrawTextRect(_distributedSubwooferProvider.GetNumContainers(), font9, _distributedSubwooferPDF.RectNoOfPosition);
                DrawTextRect(_distributedSubwooferProvider.GetNumberOfBoxes(), font9, _distributedSubwooferPDF.RectBoxesPerPosition);
                DrawTextRect(_distributedSubwooferProvider.GetOrientation(), font9, _distributedSubwooferPDF.RectPositionOrientation);

                if (isLayoutAuto)
                {
                    DrawText(_distributedSubwooferPDF.ArrayLength.Name, font10, _distributedSubwooferPDF.ArrayLength.Point);
                    DrawRect(_distributedSubwooferPDF.RectArrayLength, BackgrounColorBrush);
                    DrawTextRect(_distributedSubwooferProvider.GetSubwooferArrayLength(), font9, _distributedSubwooferPDF.RectArrayLength);

                    DrawText(_distributedSubwooferPDF.Spacing.Name, font10, _distributedSubwooferPDF.Spacing.Point);
                    DrawText(_distributedSubwooferPDF.SpacingMethod.Name, font10, _distributedSubwooferPDF.SpacingMethod.Point);
                    DrawRect(_distributedSubwooferPDF.RectSpacing, BackgrounColorBrush);
                    DrawRect(_distributedSubwooferPDF.RectSpacingMethod, BackgrounColorBrush);

                    DrawTextRect(_distributedSubwooferProvider.GetSpacing(), font9, _distributedSubwooferPDF.RectSpacing);
                    DrawTextRect(_distributedSubwooferProvider.GetSpacingMethod(), font9, _distributedSubwooferPDF.RectSpacingMethod);
                }

                // The image is drawn first, and the outline on the next line is drawn over its
                // bounds.
                DrawMELDAVELView(_distributedSubwooferProvider.GetMELDAVELView());

                DrawRect(_distributedSubwooferPDF.PnlArrayMELDAVELViewBounds);
                DrawText(_distributedSubwooferPDF.PositionsLabel.Name, font12Point5, _distributedSubwooferPDF.PositionsLabel.Point, DarkOrangeBrush);
                DrawRect(_distributedSubwooferPDF.PositionRect, BackgrounColorBrush);
                DrawTextRect(_distributedSubwooferPDF.PositionLabel.Name, font8, _distributedSubwooferPDF.PositionRect, XBrushes.Black);


                // The orange header bar is painted before its white labels; the labels' X
                // positions are reused below as column positions for every row.
                DrawRect(_distributedSubwooferPDF.HeaderOrangeRect, DarkOrangeBrush);
                DrawText(_distributedSubwooferPDF.HashLabel.Name, font10, _distributedSubwooferPDF.HashLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.NameLabel.Name, font10, _distributedSubwooferPDF.NameLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.TypeLabel.Name, font10, _distributedSubwooferPDF.TypeLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.OrientationLabel.Name, font10, _distributedSubwooferPDF.OrientationLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.HorizontalLabel.Name, font10, _distributedSubwooferPDF.HorizontalLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.XLabel.Name, font10, _distributedSubwooferPDF.XLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.YLabel.Name, font10, _distributedSubwooferPDF.YLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.ZTopLabel.Name, font10, _distributedSubwooferPDF.ZTopLabel.Point, XBrushes.White);
                DrawText(_distributedSubwooferPDF.ZBottomLabel.Name, font10, _distributedSubwooferPDF.ZBottomLabel.Point, XBrushes.White);


                // Rows are sorted ascending by Position and only the first 24 are kept; any
                // further positions are left off the table, and an empty list leaves just the
                // header.
                var arrays = _distributedSubwooferProvider.GetAllSystemGroupArrays().OrderBy(t => t.Position).Take(24).ToList();

                for (int row = 0; row < arrays.Count; row++)
                {
                    XBrush brush = XBrushes.White;
                    // Each row starts at the header's bottom plus row × row height: header Y 500,
                    // height 20 and row height 18 put row 2 at 500 + 20 + 36 = 556. Header Y and
                    // height are truncated to ints first.
                    int pointY = (int)_distributedSubwooferPDF.HeaderOrangeRect.Y + (int)_distributedSubwooferPDF.HeaderOrangeRect.Height + row * _distributedSubwooferPDF.ArrayRowHeight;
                    // Odd rows get the gray background and even rows white, giving alternating
                    // stripes.
                    if (row % 2 == 1)
                    {
                        brush = BackgrounColorBrush;
                    }
                    XRect clientRect = new(_distributedSubwooferPDF.HeaderOrangeRect.X, pointY, _distributedSubwooferPDF.HeaderOrangeRect.Width, _distributedSubwooferPDF.ArrayRowHeight);
                    DrawRect(clientRect, brush);

                    // Moves the row's text 3 template units below the row's top edge.
                    pointY += 3;
                    var array = arrays[row];
                    string position = array.Position.ToString();
                    DrawText(position, font10, new XPoint(_distributedSubwooferPDF.HashLabel.Point.X, pointY));
                    // Names are limited to 20 characters, 17 plus "..." when longer.
                    string name = TrimStringLength(array.SystemGroupLoudSpeakerName, 20);
                    DrawText(name, font10, new XPoint(_distributedSubwooferPDF.NameLabel.Point.X, pointY));
                    string type = _distributedSubwooferProvider.GetSystemTypeByArrayId(array.GeneratedLoudSpeakerId);
                    // Each column passes its own centring width in unscaled page units (20, 48,
                    // 44, 5, 22, 38), so the centre sits half that width right of the column's
                    // scaled X.
                    DrawTextCenter(type, font10, new XPoint(_distributedSubwooferPDF.TypeLabel.Point.X, pointY), 20);
                    var orientationString = EnumHelper.GetEnumDescription(array.Orientation);
                    DrawTextCenter(orientationString, font10, new XPoint(_distributedSubwooferPDF.OrientationLabel.Point.X, pointY), 48);
                    // The provider converts the stored angle, which is then rounded to 2 decimals
                    // with a degree sign appended, e.g. 12.3456 becomes "12.35°".
                    string horizontal = Math.Round(_distributedSubwooferProvider.GetHAngleUI(array.LoudSpeakerAiming.LoudSpeakerHAngle), 2).ToString() + "°";
                    DrawTextCenter(horizontal, font10, new XPoint(_distributedSubwooferPDF.HorizontalLabel.Point.X, pointY), 44);

                    // Coordinates are turned into strings with the current culture's default
                    // formatting before the provider appends the length unit.
                    string xVal = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.ToString());
                    DrawTextCenter(xVal, font10, new XPoint(_distributedSubwooferPDF.XLabel.Point.X, pointY), 5);
                    string yVal = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.ToString());
                    DrawTextCenter(yVal, font10, new XPoint(_distributedSubwooferPDF.YLabel.Point.X, pointY), 5);
                    string zTopVal = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.ToString());
                    DrawTextCenter(zTopVal, font10, new XPoint(_distributedSubwooferPDF.ZTopLabel.Point.X, pointY), 22);
                    string zBottomVal = _distributedSubwooferProvider.AppendLengthUnits(array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.ToString());
                    DrawTextCenter(zBottomVal, font10, new XPoint(_distributedSubwooferPDF.ZBottomLabel.Point.X, pointY), 38);
                }

                DrawFooter(_distributedSubwooferPDF.RectCopyright);

            }
            catch (Exception e)
            {
                // Any failure above, including a bad base64 image, ends drawing here and is
                // reported through the returned status.
                pdfStatus = new PdfStatus(e);
            }

            return pdfStatus;
        }

        /// <summary>
        /// Everything after the first comma is treated as base64 image data; with no comma IndexOf
        /// returns −1, so the whole string is decoded. Invalid base64 makes
        /// Convert.FromBase64String throw FormatException, which Generate catches. The stream is
        /// disposed when the method ends, after DrawImage has used it, and the image fills the
        /// MELDAVEL bounds with X and Y truncated to ints.
        /// </summary>
        private void DrawMELDAVELView(string meldavelView)
        {
            if (!string.IsNullOrEmpty(meldavelView))
            {
                string base64= meldavelView.Substring(meldavelView.IndexOf(',') + 1);
                byte[] imagebyteArray= Convert.FromBase64String(base64);
                using MemoryStream imageStream = new(imagebyteArray);
                XRect meldavelRect = _distributedSubwooferPDF.PnlArrayMELDAVELViewBounds;
                DrawImage(imageStream, (int)meldavelRect.X, (int)meldavelRect.Y, meldavelRect.Width, meldavelRect.Height);
            }
        }
    }
}
