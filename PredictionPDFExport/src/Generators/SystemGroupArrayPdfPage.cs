/*
 * Draws one PDF page with a striped table of the arrays in a single system group. All positions
 * and sizes come from the ISystemGroupArrayPDF template. Labels are (text, point) pairs, and each
 * data cell reuses the X of its column's header label with a Y computed per row. The data comes
 * from ISystemGroupArrayProvider: the group's name, configuration and vertical angle from
 * GetSystemGroup, and the rows from GetSystemGroupArrays, sorted by Position. Generate draws the
 * header area first, then the rows, then the footer, and returns any exception inside the
 * PdfStatus instead of throwing it.
 */
using System;
using System.Linq;
using PdfSharpCore.Drawing;
using PredictionDTO.ArrayTemplate;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using PredictionSystems;
using Utilities;

namespace PredictionPDFExport.Generators
{
    /// <summary>
    /// The fonts, brushes and Draw* helpers used below are not declared here, so they come from
    /// AbstractPdfPage.
    /// </summary>
    internal class SystemGroupArrayPdfPage : AbstractPdfPage
    {
        /// <summary>
        /// Holds the same object that is passed to the base constructor, typed as the array-page
        /// template so that its specific labels and rectangles can be read.
        /// </summary>
        private readonly ISystemGroupArrayPDF _systemGroupArrayPDF;
        private readonly ISystemGroupArrayProvider _systemGroupArrayProvider;
  
        public SystemGroupArrayPdfPage(XGraphics xGraphics, XUnit pageWidth, ISystemGroupArrayPDF template, ISystemGroupArrayProvider systemGroupArrayProvider)
          : base(xGraphics, pageWidth, template)
        {
            _systemGroupArrayPDF = template;
            _systemGroupArrayProvider = systemGroupArrayProvider;
        }

        /// <summary>
        /// On success this returns a default PdfStatus. On any exception it returns a status built
        /// from that exception, and whatever was drawn before the exception stays on the page.
        /// </summary>
        public override PdfStatus Generate()
        {
            var pdfStatus = new PdfStatus();
            try
            {

                // Each label tuple carries its text in Item1 and its drawing position in Item2.
                DrawText(_systemGroupArrayPDF.SystemGroupNameLabel.Item1, font10B, _systemGroupArrayPDF.SystemGroupNameLabel.Item2, XBrushes.Gray);

                // The group name is passed through TrimStringLength with a limit of 60 so that a
                // long name does not run across the page.
                string SystemGroupName = TrimStringLength(_systemGroupArrayProvider.GetSystemGroup().SystemGroupName, 60);
                DrawText(SystemGroupName, font15, _systemGroupArrayPDF.SystemGroupNameValuePoint);

                DrawText(_systemGroupArrayPDF.ArraysLabel.Item1, font15, _systemGroupArrayPDF.ArraysLabel.Item2, DarkOrangeBrush);

                // The two shaded boxes are filled before their captions are drawn, so the captions
                // paint on top of the fill.
                DrawRect(_systemGroupArrayPDF.AnglesRect, BackgrounColorBrush);
                DrawRect(_systemGroupArrayPDF.PositionRect, BackgrounColorBrush);

                DrawTextRect(_systemGroupArrayPDF.AnglesLabel.Item1, font8, _systemGroupArrayPDF.AnglesRect, XBrushes.Black);
                DrawTextRect(_systemGroupArrayPDF.PositionLabel.Item1, font8, _systemGroupArrayPDF.PositionRect, XBrushes.Black);

                // This orange band is the table header. Its bottom edge (Y + Height) is where the
                // first data row starts.
                DrawRect(_systemGroupArrayPDF.HeaderOrangeRect, DarkOrangeBrush);

                DrawText(_systemGroupArrayPDF.HashLabel.Item1, font10, _systemGroupArrayPDF.HashLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.NameLabel.Item1, font10, _systemGroupArrayPDF.NameLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.HorizontalLabel.Item1, font10, _systemGroupArrayPDF.HorizontalLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.VerticalLabel.Item1, font10, _systemGroupArrayPDF.VerticalLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.RollLabel.Item1, font10, _systemGroupArrayPDF.RollLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.XLabel.Item1, font10, _systemGroupArrayPDF.XLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.YLabel.Item1, font10, _systemGroupArrayPDF.YLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.ZTopLabel.Item1, font10, _systemGroupArrayPDF.ZTopLabel.Item2, XBrushes.White);
                DrawText(_systemGroupArrayPDF.ZBottomLabel.Item1, font10, _systemGroupArrayPDF.ZBottomLabel.Item2, XBrushes.White);


                // When the provider returns null, the null-conditional leaves arrays null, so
                // arrays.Count below throws and the page ends in the catch block. An empty list
                // draws no rows but still draws the footer.
                var arrays = _systemGroupArrayProvider.GetSystemGroupArrays()?.OrderBy(t => t.Position).ToList();
                var systemGroup = _systemGroupArrayProvider.GetSystemGroup();
                // The configuration is stored as text, so it is compared with the description
                // string of Configuration.SINGLE rather than with the enum value itself.
                var isSingle = systemGroup.Configuration == EnumHelper.GetEnumDescription(Configuration.SINGLE);

                for (var j = 0; j < arrays.Count; j++)
                {
                    XBrush brush = XBrushes.White;
                    // The row top is the header bottom plus j row heights. For example, with a
                    // header Y of 100, a header Height of 20, ArrayRowHeight 18 and j = 2, y = 100
                    // + 20 + 36 = 156. The casts to int drop any fractional part of the header
                    // coordinates.
                    int y = (int)_systemGroupArrayPDF.HeaderOrangeRect.Y + (int)_systemGroupArrayPDF.HeaderOrangeRect.Height + (j * _systemGroupArrayPDF.ArrayRowHeight);
                    // Odd rows get the background brush and even rows stay white, which gives
                    // alternating stripes.
                    if (j % 2 == 1)
                    {
                        brush = BackgrounColorBrush;
                    }
                    XRect rect = new XRect(_systemGroupArrayPDF.HeaderOrangeRect.X, y, _systemGroupArrayPDF.HeaderOrangeRect.Width, _systemGroupArrayPDF.ArrayRowHeight);
                    DrawRect(rect, brush);

                    var loudspeaker = arrays[j];

                    // The row number is 1-based and follows the sorted order. It is not the
                    // Position value itself.
                    DrawText((j + 1).ToString(), font10, new XPoint(_systemGroupArrayPDF.HashLabel.Item2.X, y));

                    string arrayName = TrimStringLength(loudspeaker.SystemGroupLoudSpeakerName, 20);
                    DrawText(arrayName, font10, new XPoint(_systemGroupArrayPDF.NameLabel.Item2.X, y));

                    // The horizontal angle is converted through the provider's GetHAngleUI before
                    // it is rounded to 2 decimals. The vertical angle below is the group-level
                    // value, so it is the same on every row.
                    string hAngle = Math.Round(_systemGroupArrayProvider.GetHAngleUI(loudspeaker.LoudSpeakerAiming.LoudSpeakerHAngle), 2).ToString() + "°";
                    DrawTextCenter(hAngle, font10, new XPoint(_systemGroupArrayPDF.HorizontalLabel.Item2.X, y), 44);

                    string vAbgle = Math.Round(systemGroup.SystemGroupVAngle, 2).ToString() + "°";
                    DrawTextCenter(vAbgle, font10, new XPoint(_systemGroupArrayPDF.VerticalLabel.Item2.X, y), 34);

                    string rollAngle = Math.Round(loudspeaker.LoudSpeakerAiming.LoudSpeakerRollAngle, 2).ToString() + "°";
                    DrawTextCenter(rollAngle, font10, new XPoint(_systemGroupArrayPDF.RollLabel.Item2.X, y), 18);


                    // A SINGLE configuration shows the bottom X/Y coordinates, and any other
                    // configuration shows the top X/Y. Both Z columns are drawn either way.
                    if (isSingle)
                    {
                        // Coordinates are formatted with the default ToString before
                        // AppendLengthUnits adds the unit suffix, so they are not rounded the way
                        // the angles are.
                        string x = _systemGroupArrayProvider.AppendLengthUnits(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.ToString());
                        DrawTextCenter(x, font10, new XPoint(_systemGroupArrayPDF.XLabel.Item2.X, y), 5);

                        string yPotion = _systemGroupArrayProvider.AppendLengthUnits(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.ToString());
                        DrawTextCenter(yPotion, font10, new XPoint(_systemGroupArrayPDF.YLabel.Item2.X, y), 5);
                    }
                    else
                    {
                        string x = _systemGroupArrayProvider.AppendLengthUnits(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.ToString());
                        DrawTextCenter(x, font10, new XPoint(_systemGroupArrayPDF.XLabel.Item2.X, y), 5);

                        string yPotion = _systemGroupArrayProvider.AppendLengthUnits(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.ToString());
                        DrawTextCenter(yPotion, font10, new XPoint(_systemGroupArrayPDF.YLabel.Item2.X, y), 5);
                    }

                    string zTop = _systemGroupArrayProvider.AppendLengthUnits(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.ToString());
                    DrawTextCenter(zTop, font10, new XPoint(_systemGroupArrayPDF.ZTopLabel.Item2.X, y), 22);

                    string zBottom = _systemGroupArrayProvider.AppendLengthUnits(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.ToString());
                    DrawTextCenter(zBottom, font10, new XPoint(_systemGroupArrayPDF.ZBottomLabel.Item2.X, y), 38);
                }

                // The footer is drawn only if no exception occurred earlier, because an exception
                // jumps straight to the catch block.
                DrawFooter(_systemGroupArrayPDF.RectCopyright);

            }
            catch (Exception ex)
            {
                // The new status replaces the default one created at the start of Generate.
                pdfStatus = new PdfStatus(ex);
            }
            return pdfStatus;
        }
    }
}
