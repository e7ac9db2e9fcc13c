/*
 * Defines the layout for the generic array page: statistic labels as (text, point) pairs, with
 * matching Rect* boxes for their values, captions for the cabinets table, overview and
 * notifications, and Pnl*Bounds areas where the frame, side and front views are placed.
 * CabinetRowHeight sets the vertical step of the cabinet rows. Unlike the distributed subwoofer
 * template, these tuples are unnamed.
 */
using PdfSharpCore.Drawing;

namespace PredictionPDFExport.Interfaces
{
    interface IGenericPDF:ITemplate
    {
        (string, XPoint) SystemGroupNameLabel { get; }

        XPoint SystemGroupNameValuePoint { get; }

        (string, XPoint) ArrayStat { get; }

        (string, XPoint) BoxNumber { get; }

        (string, XPoint) TotalDepth { get; }

        (string, XPoint) TotalHeight { get; }

        (string, XPoint) TotalWeight { get; }

        (string, XPoint) FrontPointLoad { get; }

        (string, XPoint) RearPointLoad { get; }

        (string, XPoint) AttachmentSpan { get; }

        (string, XPoint) CableWeight { get; }

        (string, XPoint) TypeLabel { get; }

        (string, XPoint) NumberOfPoints { get; }

        (string, XPoint) FrontAttachmentPoint { get; }

        (string, XPoint) RearAttachmentPoint { get; }

        (string, XPoint) Orientation { get; }

        (string, XPoint) ExtentionBarPosition { get; }

        (string, XPoint) ExtensionBar { get; }

        (string, XPoint) PullBackType { get; }

        (string, XPoint) RearCaster { get; }

        (string, XPoint) Other { get; }

        (string, XPoint) CabinetsLabel { get; }

        (string, XPoint) HashLabel { get; }

        (string, XPoint) TypeCabinetsLabel { get; }

        (string, XPoint) PinPositionLabel { get; }

        (string, XPoint) TotalLabel { get; }

        (string, XPoint) CircuitGroupingLabel { get; }

        (string, XPoint) ArrayOverviewLabel { get; }

        (string, XPoint) FrameAttachmentLabel { get; }

        (string, XPoint) SideViewLabel { get; }

        (string, XPoint) BasePlateViewLabel { get; }

        (string, XPoint) NotificationsLabel { get; }

        (string, XPoint) ArrayFrame { get; }

        /// <summary>
        /// Each Rect* box is the value area for the statistic label of the same name above.
        /// </summary>
        XRect RectNoOfBox { get; }

        XRect RectTotalHeight { get; }

        XRect RectTotalDepth { get; }

        XRect RectTotalWeight { get; }

        XRect RectFrontPointLoad { get; }

        XRect RectRearPointLoad { get; }

        XRect RectAttachmentSpan { get; }

        XRect RectCableWeight { get; }

        XRect RectType { get; }

        XRect RectNoOfPoint { get; }

        XRect RectFrontAttachmentPoint { get; }

        XRect RectRearAttachmentPoint { get; }

        XRect RectOrienctation { get; }

        XRect RectExtensionBar { get; }

        XRect RectExtentionBarPosition { get; }

        XRect RectPullBackType { get; }

        XRect RectRearCaster { get; }

        /// <summary>
        /// This is the header band of the cabinets table, which holds the HashLabel,
        /// TypeCabinetsLabel, PinPositionLabel and TotalLabel captions.
        /// </summary>
        XRect RectCabinetsHeaderLabel { get; }
 
        /// <summary>
        /// This is an integer row step for the cabinets table, in the same units as the rectangles.
        /// </summary>
        int CabinetRowHeight { get; }

        XRect RectArrayOverviewLabel { get; }

        /// <summary>
        /// The three Pnl*Bounds rectangles are the areas reserved for the frame, side and front
        /// view drawings.
        /// </summary>
        XRect PnlArrayFrameViewBounds { get; }

        XRect PnlArraySideViewBounds { get; }

        XRect PnlArrayFrontViewBounds { get; }

        /// <summary>
        /// The notifications caption and its value text each have their own rectangle.
        /// </summary>
        XRect RectNotificationsLabel { get; }

        XRect RectNotificationsValue { get; }
    }
}
