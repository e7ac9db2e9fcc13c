/*
 * Defines the layout for a distributed subwoofer positions page: a group name, captions and a
 * header band, table column labels, and a row height. Its tuples are unnamed, so they are read as
 * Item1 (text) and Item2 (point).
 */
using System;
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    interface IDistributedSubwooferPositionsPDF : ITemplate
    {
        (string, XPoint) SystemGroupNameLabel { get; }

        XPoint SystemGroupNameValuePoint { get; }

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

        int ArrayRowHeight { get; }
    }
}
