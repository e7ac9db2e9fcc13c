/*
 * Defines the layout for a distributed subwoofer page: named (text, point) labels, value
 * rectangles, a view area, and the captions and header band of a positions table. The table has
 * the same coordinate columns as the array page, plus type and orientation columns.
 */
using System;
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    interface IDistributedSubwooferPDF:ITemplate
    {
        (string Name, XPoint Point) SystemGroupNameLabel { get; }

        /// <summary>
        /// This is only a point with no caption text, because it marks where the group's name value
        /// goes.
        /// </summary>
        XPoint SystemGroupNameValuePoint { get; }

        (String Name, XPoint Point) SubArrayStat { get; }

       (String Name, XPoint Point) NoOfPosition { get; }

       (String Name, XPoint Point) BoxesPerPosition { get; }

       (string Name, XPoint Point) PositionOrientation { get; }

       (String Name, XPoint Point) ArrayLength { get; }

       (String Name, XPoint Point) Spacing { get; }

        (string Name, XPoint Point) SpacingMethod { get; }

        /// <summary>
        /// The Rect* boxes follow the same order as the statistic labels declared above them.
        /// </summary>
        XRect RectNoOfPosition { get; }

        XRect RectBoxesPerPosition { get; }

        XRect RectPositionOrientation { get; }

        XRect RectArrayLength { get; }

        XRect RectSpacing { get; }

        XRect RectSpacingMethod { get; }

        XRect PnlArrayMELDAVELViewBounds { get; }

        (String Name, XPoint Point) PositionsLabel { get; }

        (String Name, XPoint Point) PositionLabel { get; }

        XRect PositionRect { get; }

        XRect HeaderOrangeRect { get; }

        (String Name, XPoint Point) HashLabel { get; }

        (String Name, XPoint Point) NameLabel { get; }

        (String Name, XPoint Point) TypeLabel { get; }

        (String Name, XPoint Point) OrientationLabel { get; }

        (String Name, XPoint Point) HorizontalLabel { get; }

        (String Name, XPoint Point) XLabel { get; }

        (String Name, XPoint Point) YLabel { get; }

        (String Name, XPoint Point) ZTopLabel { get; }

        (String Name, XPoint Point) ZBottomLabel { get; }

        /// <summary>
        /// This is an integer row step for the positions table.
        /// </summary>
        int ArrayRowHeight { get; }
    }
}
