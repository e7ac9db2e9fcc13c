/*
 * Draws the summary page: logo, title, project header, a wrapped description, and a striped grid
 * with one row per system group. Row positions are computed from the template's header rectangle
 * and row height, and the columns line up under the header labels. On failure the exception is
 * logged through PredictionLogger and then returned in the PdfStatus.
 */
using PdfSharpCore.Drawing;
using PredictionDTO.ArrayTemplate;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;
using Utilities;

namespace PredictionPDFExport.Generators
{
    /// <summary>
    /// Builds the project summary page from ISummaryPDF layout data and ISummaryProvider content.
    /// </summary>
    class SummaryPdfPage : AbstractPdfPage
    {
        public SummaryPdfPage(XGraphics xGraphics, XUnit pageWidth,
            ISummaryPDF template,
            ISummaryProvider summaryProvider) : base(xGraphics, pageWidth, template)
        {
            _summaryPDF = template;
            _summaryProvider = summaryProvider;
        }

        private readonly ISummaryPDF _summaryPDF;
        private readonly ISummaryProvider _summaryProvider;

        /// <summary>
        /// Drawing runs top to bottom; a throw at any step skips the remaining steps, including the
        /// footer.
        /// </summary>
        public override PdfStatus Generate()
        {
            var result = new PdfStatus();
            try
            {
                DrawLogo();
                DrawTitleAndSubTitle();

                /* Draw Header*/
                var projectName = _summaryProvider.GetProjectName();
                // The project name is capped at 25 through TrimStringLength; group names in the
                // grid use 40.
                projectName = TrimStringLength(projectName, 25);
                DrawText(_summaryPDF.ProjectNameLabel.Item1, font10B, _summaryPDF.ProjectNameLabel.Item2, XBrushes.Gray);
                DrawText(projectName, font12Point5, _summaryPDF.ProjectNameValuePoint);
                DrawText(_summaryPDF.DateLabel.Item1, font10B, _summaryPDF.DateLabel.Item2, XBrushes.Gray);
                DrawText(_summaryProvider.GetDate(), font12Point5, _summaryPDF.DateValuePoint);
                DrawText(_summaryPDF.DescriptionLabel.Item1, font12Point5, _summaryPDF.DescriptionLabel.Item2, DarkOrangeBrush);

                DrawTextRectWrap(_summaryProvider.GetDescription(), font12Point5, _summaryPDF.DescriptionValueRect, XBrushes.Black);

                /* Draw Main Grid */
                DrawText(_summaryPDF.SystemGroupLabel.Item1, font12Point5, _summaryPDF.SystemGroupLabel.Item2, DarkOrangeBrush);
                DrawRect(_summaryPDF.SystemGroupHeaderRect, DarkOrangeBrush);
                DrawText(_summaryPDF.NameLabel.Item1, font11, _summaryPDF.NameLabel.Item2, XBrushes.White);
                DrawText(_summaryPDF.TypeLabel.Item1, font11, _summaryPDF.TypeLabel.Item2, XBrushes.White);
                DrawText(_summaryPDF.NoOfArrayPositionLabel.Item1, font11, _summaryPDF.NoOfArrayPositionLabel.Item2, XBrushes.White);

                // Keys each group by the integer after the last underscore of its id ("SG_7" gives
                // 7; an id without an underscore is parsed whole). A non-numeric suffix throws
                // FormatException, and two groups with the same number throw ArgumentException;
                // both are logged below. Rows follow the dictionary's enumeration order and stop
                // at 32 groups.
                var systemGroups = new Dictionary<int, SystemGroupDTO>(_summaryProvider.GetAllSystemGroups()
                                .Select(t => new KeyValuePair<int, SystemGroupDTO>(Convert.ToInt32(t.SystemGroupId.Split("_").LastOrDefault()), t)))
                                .Select(t => t.Value)
                                .Take(32)
                                .ToList();

                for (var i = 0; i < systemGroups.Count; i++)
                {
                    XBrush brush = XBrushes.White;
                    // Rows start right under the header: with header Y 200, height 20 and
                    // RowHeight 18, row i=2 lands at 256. The header Y and height are truncated to
                    // integers first.
                    var ypos = (int)_summaryPDF.SystemGroupHeaderRect.Y + (int)_summaryPDF.SystemGroupHeaderRect.Height + (i * _summaryPDF.RowHeight);
                    // Odd rows get the background colour and even rows stay white, which stripes
                    // the grid.
                    if (i % 2 == 1)
                    {
                        brush = BackgrounColorBrush;
                    }
                    // Each row band spans from x=0 to the header's width, and is filled before its
                    // text so the text stays visible.
                    var rect = new XRect(0, ypos, _summaryPDF.SystemGroupHeaderRect.Width, _summaryPDF.RowHeight);
                    DrawRect(rect, brush);

                    var groupname = TrimStringLength(systemGroups[i].SystemGroupName, 40);
                    // Each column value reuses the X of its header label, so the values line up
                    // under the header.
                    DrawText(groupname, font11, new XPoint(_summaryPDF.NameLabel.Item2.X, ypos));
                    DrawText(systemGroups[i].Configuration, font11, new XPoint(_summaryPDF.TypeLabel.Item2.X, ypos));
                    DrawText(systemGroups[i].NoOfLoudSpeakers.ToString(), font11, new XPoint(_summaryPDF.NoOfArrayPositionLabel.Item2.X, ypos));
                }

                /* Draw Footer */
                DrawFooter(_summaryPDF.RectCopyright);
            }
            catch (Exception ex)
            {
                // Unlike the point-source pages, this page also logs the failure before wrapping
                // it in the status.
                PredictionLogger.Error(ex, "Error generating summary PDF page.");
                result = new PdfStatus(ex);
            }

            return result;
        }
    }
}
