/*
 * Holds fixed layout data for a distributed subwoofer report page. Each property pairs a caption
 * with the XPoint where it is drawn, or gives an XRect value box or panel area, and builds a fresh
 * value on every read. The page runs top to bottom: the group name, then a statistics block of two
 * label-and-box columns, then a view panel, then a positions table whose header captions sit in a
 * band at y 625.
 */
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;

namespace PredictionPDFExport.Template
{
    internal class DistributedSubwooferPDF : IDistributedSubwooferPDF
    {
        #region "Array Infromation"

        public (string, XPoint) SystemGroupNameLabel => ($"System Group Name", new XPoint(0, 0));
        public XPoint SystemGroupNameValuePoint => new XPoint(0, 20);
        public (string, XPoint) SubArrayStat => ($"Distributed Subwoofer Array Statistics", new XPoint(0, 80));

        /// <summary>
        /// Statistics rows step 35 units down from y 135. Each value box is 27 high, which leaves
        /// an 8-unit gap between rows, and sits level with its caption at x 190.
        /// </summary>
        public (string, XPoint) NoOfPosition => ($"No. of Positions:", new XPoint(0, 135));
        public (string, XPoint) BoxesPerPosition => ($"Boxes Per Position:", new XPoint(0, 170));
        public (string, XPoint) PositionOrientation => ($"Position Orientation:", new XPoint(0, 205));

        /// <summary>
        /// Captions in the second column start at x 333 and their boxes at x 476, so a 120-wide box
        /// ends at 596.
        /// </summary>
        public (string, XPoint) ArrayLength => ($"Array Length:", new XPoint(333, 135));
        public (string, XPoint) Spacing => ($"Spacing:", new XPoint(333, 170));
        public (string, XPoint) SpacingMethod => ($"Spacing Method:", new XPoint(333, 205));

        public XRect RectNoOfPosition => new XRect(190, 135, 100, 27);
        public XRect RectBoxesPerPosition => new XRect(190, 170, 100, 27);
        public XRect RectPositionOrientation => new XRect(190, 205, 100, 27);

        public XRect RectArrayLength => new XRect(476, 135, 120, 27);
        public XRect RectSpacing => new XRect(476, 170, 120, 27);
        public XRect RectSpacingMethod => new XRect(476, 205, 120, 27);


        public XRect PnlArrayMELDAVELViewBounds => new XRect(0, 265, 954, 305);
        #endregion

        #region "Distributed Subwoofer Array"
        public (string, XPoint) PositionsLabel => ($"Positions", new XPoint(0, 590));
        public (string, XPoint) PositionLabel => ($"Position", new XPoint(0, 0));
        /// <summary>
        /// PositionRect ends at 611 + 342 = 953, next to the right edge of the 954-wide header band
        /// just below it.
        /// </summary>
        public XRect PositionRect => new XRect(611, 595, 342, 30);
        public XRect HeaderOrangeRect => new XRect(0, 625, 954, 32);


        /// <summary>
        /// Column captions sit 5 units below the top of the 32-high header band at y 625.
        /// </summary>
        public (string, XPoint) HashLabel => ($"#", new XPoint(20, 630));
        public (string, XPoint) NameLabel => ($"Name", new XPoint(70, 630));
        public (string, XPoint) TypeLabel => ($"Type", new XPoint(260, 630));
        public (string, XPoint) OrientationLabel => ($"Orientation", new XPoint(360, 630));
        public (string, XPoint) HorizontalLabel => ($"Horizontal", new XPoint(500, 630));
        public (string, XPoint) XLabel => ($"X", new XPoint(636, 630));
        public (string, XPoint) YLabel => ($"Y", new XPoint(715, 630));
        public (string, XPoint) ZTopLabel => ($"Z-Top", new XPoint(794, 630));
        public (string, XPoint) ZBottomLabel => ($"Z-Bottom", new XPoint(874, 630));
        public int ArrayRowHeight => 28;
        public int TemplateWidth => 1311;
        public XRect RectCopyright => new XRect(0, 1338, 950, 4);

        #endregion
    }
}
