/*
 * Fixed layout for the system-group arrays page: group name, an "Arrays" heading, and "Angles" and
 * "Position" group bands over a column header bar. ArrayRowHeight spaces the data rows beneath
 * that bar.
 */
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Constants;

namespace PredictionPDFExport.Template
{
    using PdfSharpCore.Drawing;

    class SystemGroupArrayPDF : ISystemGroupArrayPDF
    {
        public int TemplateWidth { get => NumberConstants.THIRTEEN_ELEVEN; }
        public (string, XPoint) SystemGroupNameLabel { get { return ("System Group Name", new XPoint(NumberConstants.ZERO, NumberConstants.ZERO)); } }
        public XPoint SystemGroupNameValuePoint { get { return new XPoint(0.0, 20.0); } }
        public (string, XPoint) ArraysLabel { get { return ("Arrays", new XPoint(NumberConstants.ZERO, NumberConstants.EIGHTY_FIVE)); } }
        /// <summary>
        /// Both group labels are anchored at zero, so their points alone do not place them on the
        /// page.
        /// </summary>
        public (string, XPoint) AnglesLabel { get { return ("Angles", new XPoint(NumberConstants.ZERO, NumberConstants.ZERO)); } }
        public (string, XPoint) PositionLabel { get { return ("Position", new XPoint(NumberConstants.ZERO, NumberConstants.ZERO)); } }
        /// <summary>
        /// The Angles band covers x 300 to 610, above the Horizontal, Vertical and Roll labels at
        /// 318, 440 and 555. The Position band covers 612 to 954, above X, Y, Z-Top and Z-Bottom at
        /// 636 to 874.
        /// </summary>
        public XRect AnglesRect { get { return new XRect(300, 95, 310, 30); } }
        public XRect PositionRect { get { return new XRect(612, 95, 342, 30); } }

        /// <summary>
        /// Header bar spans y 125 to 157, directly under the group bands that end at 125.
        /// </summary>
        public XRect HeaderOrangeRect { get { return new XRect(0, 125, 954, 32); } }
        public (string, XPoint) HashLabel => ("#", new XPoint(20, 126));
        public (string, XPoint) NameLabel { get { return ("Name", new XPoint(70, 126)); } }
        public (string, XPoint) HorizontalLabel { get { return ("Horizontal", new XPoint(318, 126)); } }
        public (string, XPoint) VerticalLabel { get { return ("Vertical", new XPoint(440, 126)); } }
        public (string, XPoint) RollLabel { get { return ("Roll", new XPoint(555, 126)); } }
        public (string, XPoint) XLabel { get { return ("X", new XPoint(636, 126)); } }
        public (string, XPoint) YLabel { get { return ("Y", new XPoint(715, 126)); } }
        public (string, XPoint) ZTopLabel { get { return ("Z-Top", new XPoint(794, 126)); } }
        public (string, XPoint) ZBottomLabel { get { return ("Z-Bottom", new XPoint(874, 126)); } }
        public XRect RectCopyright { get { return new XRect(0, 1338, 950, NumberConstants.FOUR); } }

        public int ArrayRowHeight { get { return NumberConstants.THIRTY; } }
    }
}
