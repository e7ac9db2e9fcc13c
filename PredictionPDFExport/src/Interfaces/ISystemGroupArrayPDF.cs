/*
 * Read-only layout for a page of a system group's arrays: group name, section labels, Angles and
 * Position rectangles, a header band, and column labels for hash, name, horizontal, vertical,
 * roll, X, Y, Z top and Z bottom.
 */
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    internal interface ISystemGroupArrayPDF: ITemplate
    {
        ValueTuple<string, XPoint> SystemGroupNameLabel { get; }
        XPoint SystemGroupNameValuePoint { get; }
        ValueTuple<string, XPoint> ArraysLabel { get; }
        ValueTuple<string, XPoint> AnglesLabel { get; }
        ValueTuple<string, XPoint> PositionLabel { get; }
        XRect AnglesRect { get; }
        XRect PositionRect { get; }
        XRect HeaderOrangeRect { get; }
        ValueTuple<string, XPoint> HashLabel { get; }
        ValueTuple<string, XPoint> NameLabel { get; }
        ValueTuple<string, XPoint> HorizontalLabel { get; }
        ValueTuple<string, XPoint> VerticalLabel { get; }
        ValueTuple<string, XPoint> RollLabel { get; }
        ValueTuple<string, XPoint> XLabel { get; }
        ValueTuple<string, XPoint> YLabel { get; }
        ValueTuple<string, XPoint> ZTopLabel { get; }
        ValueTuple<string, XPoint> ZBottomLabel { get; }
        /// <summary>
        /// Integer row step for array lines, named apart from the RowHeight of the other table
        /// layouts.
        /// </summary>
        int ArrayRowHeight { get; }
    }
}
