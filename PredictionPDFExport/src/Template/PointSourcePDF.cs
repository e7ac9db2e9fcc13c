/*
 * Holds fixed layout data for a point source report page: captions with draw points, value boxes
 * and panel rectangles, each built anew on read. Below a short statistics block sit two equal view
 * areas, each 462 wide with a 30-unit gap between them (0 to 462 and 492 to 954). Each area has a
 * 35-high caption bar at y 240 over a panel from y 290 to 890, and a note caption follows at y
 * 940.
 */
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;

namespace PredictionPDFExport.Template
{
    internal class PointSourcePDF : IPointSourcePDF
    {
        #region "Array Infromation"

        public (string, XPoint) SystemGroupNameLabel => ($"System Group Name", new XPoint(0, 0));
        public XPoint SystemGroupNameValuePoint => new XPoint(0, 20);
        public (string, XPoint) ArrayStat => ($"Array Statistics", new XPoint(0, 80));

        public (string, XPoint) BoxNumber => ($"No. of Boxes:", new XPoint(0, 135));
        public (string, XPoint) TotalWeight => ($"Total Weight", new XPoint(0, 170));


        public XRect RectNoOfBox => new XRect(143, 135, 100, 27);
        public XRect RectTotalWeight => new XRect(143, 170, 100, 27);

        public (string, XPoint) HornOrientation => ($"Horn Orientation:", new XPoint(286, 135));

        public XRect RectHornOrientation => new XRect(429, 135, 100, 27);


        public (string, XPoint) FrontView => ($"Front View", new XPoint(0, 0));
        public (string, XPoint) SideView => ($"Side View", new XPoint(0, 0));
        public XRect RectFrontView => new XRect(0, 240, 462, 35);
        public XRect RectSideView => new XRect(492, 240, 462, 35);
        public XRect PnlFrontViewBounds => new XRect(0, 290, 462, 600);
        public XRect PnlSideViewBounds => new XRect(492, 290, 462, 600);

        public (string, XPoint) NotesLabel => ($"Note - Horizontal, Vertical and Roll Angle for views above is 0°.", new XPoint(0, 940));
        public XRect RectCopyright => new XRect(0, 1338, 950, 4);
        #endregion
        public int TemplateWidth => 1311;
    }
}
