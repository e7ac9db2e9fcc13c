/*
 * Holds layout data for a page that carries only the positions table of a distributed subwoofer
 * report, with no statistics block. Each property returns a fresh caption-and-point pair,
 * rectangle or size. The table sits 505 units higher than in DistributedSubwooferPDF: its header
 * band moves from y 625 to y 120 and its captions from y 630 to y 125. Column x values, row height
 * and the page figures stay the same.
 */
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;

namespace PredictionPDFExport.Template
{
    internal class DistributedSubwooferPositionsPDF : IDistributedSubwooferPositionsPDF
    {
        #region "Distributed Subwoofer Array"
        public (string, XPoint) SystemGroupNameLabel => ($"System Group Name", new XPoint(0, 0));
        public XPoint SystemGroupNameValuePoint => new XPoint(0, 20);
        public (string, XPoint) PositionsLabel => ($"Positions", new XPoint(0, 85));
        public (string, XPoint) PositionLabel => ($"Position", new XPoint(0, 0));
        public XRect PositionRect => new XRect(611, 90, 342, 30);
        public XRect HeaderOrangeRect => new XRect(0, 120, 954, 32);


        public (string, XPoint) HashLabel => ($"#", new XPoint(20, 125));
        public (string, XPoint) NameLabel => ($"Name", new XPoint(70, 125));
        public (string, XPoint) TypeLabel => ($"Type", new XPoint(260, 125));
        public (string, XPoint) OrientationLabel => ($"Orientation", new XPoint(360, 125));
        public (string, XPoint) HorizontalLabel => ($"Horizontal", new XPoint(500, 125));
        public (string, XPoint) XLabel => ($"X", new XPoint(636, 125));
        public (string, XPoint) YLabel => ($"Y", new XPoint(715, 125));
        public (string, XPoint) ZTopLabel => ($"Z-Top", new XPoint(794, 125));
        public (string, XPoint) ZBottomLabel => ($"Z-Bottom", new XPoint(874, 125));
        public int ArrayRowHeight => 28;
        public int TemplateWidth => 1311;
        public XRect RectCopyright => new XRect(0, 1338, 950, 4);

        #endregion
    }
}
