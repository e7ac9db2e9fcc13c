/*
 * Draws one page of the project's system-group summary: the project name, a header band, and up to
 * 32 striped rows showing each group's name, configuration and number of loudspeakers. The _page
 * index selects which block of 32 groups this instance shows, so a multi-page summary needs one
 * instance per index, starting at 0. Data comes from ISummaryProvider and layout from the
 * ISystemGroupPDF template. Exceptions are caught and returned in the PdfStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharpCore.Drawing;
using PredictionDTO.ArrayTemplate;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Models;

namespace PredictionPDFExport.Generators
{
    internal class SystemGroupPdfPage : AbstractPdfPage
    {
        private readonly ISystemGroupPDF _systemGroupPDF;
        private readonly ISummaryProvider _summaryProvider;
        /// <summary>
        /// This is a zero-based page index. Page 0 shows groups 0–31 and page 1 shows groups 32–63.
        /// </summary>
        private readonly int _page;

        public SystemGroupPdfPage(XGraphics xGraphics, XUnit pageWidth, ISystemGroupPDF template, ISummaryProvider summaryProvider, int page)
          : base(xGraphics, pageWidth, template)
        {
            _systemGroupPDF = template;
            _summaryProvider = summaryProvider;
            _page = page;
        }

        public override PdfStatus Generate()
        {
            var pdfStatus = new PdfStatus();
            try
            {

                // The project name is limited to 25 through TrimStringLength before it is drawn.
                string projectName = TrimStringLength(_summaryProvider.GetProjectName(), 25);
                DrawText(_systemGroupPDF.ProjectNameLabel.Item1, font10B, _systemGroupPDF.ProjectNameLabel.Item2, XBrushes.Gray);
                DrawText(projectName, font12Point5, _systemGroupPDF.ProjectNameValuePoint);

                DrawText(_systemGroupPDF.SystemGroupLabel.Item1, font12Point5, _systemGroupPDF.SystemGroupLabel.Item2, DarkOrangeBrush);

                DrawRect(_systemGroupPDF.SystemGroupHeaderRect, DarkOrangeBrush);

 
                DrawText(_systemGroupPDF.NameLabel.Item1, font11, _systemGroupPDF.NameLabel.Item2, XBrushes.White);
                DrawText(_systemGroupPDF.TypeLabel.Item1, font11, _systemGroupPDF.TypeLabel.Item2, XBrushes.White);
                DrawText(_systemGroupPDF.NoOfArrayPositionLabel.Item1, font11, _systemGroupPDF.NoOfArrayPositionLabel.Item2, XBrushes.White);

                // Each group is keyed by the integer after the last underscore of its
                // SystemGroupId, so "SG_7" becomes 7, and an id without an underscore is parsed
                // whole. A non-numeric suffix makes Convert.ToInt32 throw a FormatException. Two
                // groups with the same suffix make the Dictionary constructor throw an
                // ArgumentException. Both are caught below.
                var systemGroups = (new Dictionary<int, SystemGroupDTO>(_summaryProvider.GetAllSystemGroups().Select(t => new KeyValuePair<int, SystemGroupDTO>(Convert.ToInt32(t.SystemGroupId.Split("_").LastOrDefault()), t)))).Select(t => t.Value).Skip(_page * 32).Take(32).ToList();

                for (var j = 0; j < systemGroups.Count; j++)
                {
                    XBrush brush = XBrushes.White;
                    // Rows start right under the header band and step down by RowHeight. For
                    // example, with a header Y of 80, a Height of 20 and RowHeight 15, row 3
                    // starts at 80 + 20 + 45 = 145.
                    int y = (int)_systemGroupPDF.SystemGroupHeaderRect.Y + (int)_systemGroupPDF.SystemGroupHeaderRect.Height + (j * _systemGroupPDF.RowHeight);
                    if (j % 2 == 1)
                    {
                        brush = BackgrounColorBrush;
                    }
                    // Row stripes start at X = 0 and take the header's width, not its X.
                    XRect rect = new XRect(0, y, _systemGroupPDF.SystemGroupHeaderRect.Width, _systemGroupPDF.RowHeight);
                    DrawRect(rect, brush);

                    var systemName = TrimStringLength(systemGroups[j].SystemGroupName, 40);
                    DrawText(systemName, font11, new XPoint(_systemGroupPDF.NameLabel.Item2.X, y));

                    var type = systemGroups[j].Configuration;
                    DrawText(type, font11, new XPoint(_systemGroupPDF.TypeLabel.Item2.X, y));

                    var numberOfArrayPositions = systemGroups[j].NoOfLoudSpeakers.ToString();
                    DrawText(numberOfArrayPositions, font11, new XPoint(_systemGroupPDF.NoOfArrayPositionLabel.Item2.X, y));
                }

                DrawFooter(_systemGroupPDF.RectCopyright);
            }
            catch (Exception ex)
            {
                pdfStatus = new PdfStatus(ex);
            }
            return pdfStatus;
        }
    }
}
