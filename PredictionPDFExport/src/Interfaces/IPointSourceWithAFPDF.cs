/*
 * Read-only layout for a point-source page variant that adds load, frame and notification fields.
 * It redeclares the point-source header, weight, orientation, view and notes members instead of
 * inheriting that interface. A class implementing both can satisfy each shared name with one
 * property, but an edit to one shared member has to be repeated in the other interface.
 */
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    internal interface IPointSourceWithAFPDF: ITemplate
    {
        ValueTuple<string, XPoint> SystemGroupNameLabel { get; }
        XPoint SystemGroupNameValuePoint { get; }
        ValueTuple<string, XPoint> ArrayStat { get; }
        ValueTuple<string, XPoint> BoxNumber { get; }
        ValueTuple<string, XPoint> TotalWeight { get; }
        XRect RectNoOfBox { get; }
        XRect RectTotalWeight { get; }
        ValueTuple<string, XPoint> HornOrientation { get; }
        XRect RectHornOrientation { get; }


        /// <summary>
        /// Load, span and cable fields, each text pair with its own rectangle listed after.
        /// </summary>
        ValueTuple<string, XPoint> FrontPointLoad { get; }
        ValueTuple<string, XPoint> RearPointLoad { get; }
        ValueTuple<string, XPoint> AttachmentSpan { get; }
        ValueTuple<string, XPoint> CableWeight { get; }
        XRect RectFrontPointLoad { get; }
        XRect RectRearPointLoad { get; }
        XRect RectAttachmentSpan { get; }
        XRect RectCableWeight { get; }

        /// <summary>
        /// Frame fields; PnlFrameAttachmentBounds is a panel area apart from the label rectangles.
        /// </summary>
        ValueTuple<string, XPoint> ArrayFrame { get; }
        ValueTuple<string, XPoint> TypeLabel { get; }
        ValueTuple<string, XPoint> NumberOfPoints { get; }
        XRect RectType { get; }
        XRect RectNoOfPoint { get; }
        ValueTuple<string, XPoint> FrontAttachmentPoint { get; }
        ValueTuple<string, XPoint> RearAttachmentPoint { get; }
        XRect RectFrontAttachmentPoint { get; }
        XRect RectRearAttachmentPoint { get; }
        ValueTuple<string, XPoint> Other { get; }
        ValueTuple<string, XPoint> PullBackType { get; }
        XRect RectPullBackType { get; }
        ValueTuple<string, XPoint> FrameAttachmentLabel { get; }
        XRect RectFrameAttachmentLabel { get; }
        XRect PnlFrameAttachmentBounds { get; }

        /// <summary>
        /// Same view and notes members as the point-source layout.
        /// </summary>
        ValueTuple<string, XPoint> FrontView { get; }
        ValueTuple<string, XPoint> SideView { get; }
        XRect RectFrontView { get; }
        XRect RectSideView { get; }
        XRect PnlFrontViewBounds { get; }
        XRect PnlSideViewBounds { get; }
        ValueTuple<string, XPoint> NotesLabel { get; }
        /// <summary>
        /// Notifications have a label pair plus separate rectangles for label and value.
        /// </summary>
        ValueTuple<string, XPoint> NotificationsLabel { get; }
        XRect RectNotificationsLabel { get; }
        XRect RectNotificationsValue { get; }
    }
}
