/*
 * Read-only layout for a summary page: title and subtitle, project name and date with separate
 * value points, a description rectangle and a system-group table header with column labels. Its
 * table members share names with the system group page layout.
 */
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    internal interface ISummaryPDF: ITemplate
    {
        ValueTuple<string, XPoint> TitleLabel { get; }
        ValueTuple<string, XPoint> SubTitleLabel { get; }
        ValueTuple<string, XPoint> ProjectNameLabel { get; }
        XPoint ProjectNameValuePoint { get; }
        XPoint DateValuePoint { get; }
        ValueTuple<string, XPoint> DateLabel { get; }
        ValueTuple<string, XPoint> DescriptionLabel { get; }
        XRect DescriptionValueRect { get; }
        ValueTuple<string, XPoint> SystemGroupLabel { get; }
        XRect SystemGroupHeaderRect { get; }
        ValueTuple<string, XPoint> NameLabel { get; }
        ValueTuple<string, XPoint> TypeLabel { get; }
        ValueTuple<string, XPoint> NoOfArrayPositionLabel { get; }
        /// <summary>
        /// An int, while the points and rectangles use double coordinates.
        /// </summary>
        int RowHeight { get; }
    }
}
