/*
 * Read-only layout for a system group page: project name label and value point, a header
 * rectangle, three column labels and an integer row height.
 */
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    internal interface ISystemGroupPDF: ITemplate
    {
        ValueTuple<string, XPoint> ProjectNameLabel { get; }
        XPoint ProjectNameValuePoint { get; }
        ValueTuple<string, XPoint> SystemGroupLabel { get; }
        XRect SystemGroupHeaderRect { get; }
        ValueTuple<string, XPoint> NameLabel { get; }
        ValueTuple<string, XPoint> TypeLabel { get; }
        ValueTuple<string, XPoint> NoOfArrayPositionLabel { get; }
        int RowHeight { get; }
    }
}
