using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    internal interface IPointSourcePDF: ITemplate
    {
        /// <summary>
        /// Item1 holds the text and Item2 the XPoint for it.
        /// </summary>
        ValueTuple<string, XPoint> SystemGroupNameLabel { get; }
        XPoint SystemGroupNameValuePoint { get; }
        ValueTuple<string, XPoint> ArrayStat { get; }
        ValueTuple<string, XPoint> BoxNumber { get; }
        ValueTuple<string, XPoint> TotalWeight { get; }
        XRect RectNoOfBox { get; }
        XRect RectTotalWeight { get; }
        ValueTuple<string, XPoint> HornOrientation { get; }
        XRect RectHornOrientation { get; }
        ValueTuple<string, XPoint>FrontView { get; }
        ValueTuple<string, XPoint> SideView { get; }
        XRect RectFrontView { get; }
        XRect RectSideView { get; }
        XRect PnlFrontViewBounds { get; }
        XRect PnlSideViewBounds { get; }
        ValueTuple<string, XPoint> NotesLabel { get; }
    }
}
