using System;
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    /// <summary>
    /// Layout template for the distributed subwoofer page: it holds the statistics labels, their
    /// boxes, the view panel and the positions table.
    /// </summary>
    interface IDistributedSubwooferPDF:ITemplate
    {
        (string, XPoint) SystemGroupNameLabel { get; }

        XPoint SystemGroupNameValuePoint { get; }

        (String, XPoint) SubArrayStat { get; }

       (String, XPoint) NoOfPosition { get; }

       (String, XPoint) BoxesPerPosition { get; }

       (string, XPoint) PositionOrientation { get; }

       (String, XPoint) ArrayLength { get; }

       (String, XPoint) Spacing { get; }

        (string, XPoint) SpacingMethod { get; }

        XRect RectNoOfPosition { get; }

        XRect RectBoxesPerPosition { get; }

        XRect RectPositionOrientation { get; }

        XRect RectArrayLength { get; }

        XRect RectSpacing { get; }

        XRect RectSpacingMethod { get; }

        /// <summary>
        /// These are the bounds the distributed subwoofer view image is drawn into.
        /// </summary>
        XRect PnlArrayMELDAVELViewBounds { get; }

        (String, XPoint) PositionsLabel { get; }

        (String, XPoint) PositionLabel { get; }

        XRect PositionRect { get; }

        XRect HeaderOrangeRect { get; }

        (String, XPoint) HashLabel { get; }

        (String, XPoint) NameLabel { get; }

        (String, XPoint) TypeLabel { get; }

        (String, XPoint) OrientationLabel { get; }

        (String, XPoint) HorizontalLabel { get; }

        (String, XPoint) XLabel { get; }

        (String, XPoint) YLabel { get; }

        (String, XPoint) ZTopLabel { get; }

        (String, XPoint) ZBottomLabel { get; }

        /// <summary>
        /// This is the vertical step between consecutive table rows.
        /// </summary>
        int ArrayRowHeight { get; }
    }
}
