using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;
using PredictionPDFExport.Constants;

namespace PredictionPDFExport.Template
{
    class PointSourceWithAFPDF : IPointSourceWithAFPDF
    {
        public (string, XPoint) SystemGroupNameLabel => ("System Group Name", new XPoint(0, 0));
        public XPoint SystemGroupNameValuePoint => new XPoint(0, 20);
        public (string, XPoint) ArrayStat => ("Array Statistics", new XPoint(0, 80));
        /// <summary>
        /// Statistics rows step down by 35 (135, 170, 205, 240), and each value box is 27 tall,
        /// leaving an 8-unit gap between rows.
        /// </summary>
        public (string, XPoint) BoxNumber => ("No. of Boxes:", new XPoint(NumberConstants.ZERO, 135));
        public (string, XPoint) TotalWeight => ("Total Weight", new XPoint(NumberConstants.ZERO, 170));
        /// <summary>
        /// First-column value boxes start at x 143 and end at 243, clear of the second label column
        /// at 286.
        /// </summary>
        public XRect RectNoOfBox => new XRect(143, 135, 100, 27);
        public XRect RectTotalWeight => new XRect(143, 170, 100, 27);
        public (string, XPoint) HornOrientation => ("Horn Orientation:", new XPoint(NumberConstants.ZERO, 205));
        public XRect RectHornOrientation => new XRect(143, 205, 100, 27);
        public (string, XPoint) FrontPointLoad => ("Front Point Load:", new XPoint(286, 205));
        public (string, XPoint) RearPointLoad => ("Rear Point Load:", new XPoint(286, 240));
        public (string, XPoint) AttachmentSpan => ("Attachment Span:", new XPoint(286, 170));
        public (string, XPoint) CableWeight => ("Cable Weight:", new XPoint(286, 135));
        /// <summary>
        /// Second-column boxes sit at 429, the same 143 offset from their label column at 286.
        /// </summary>
        public XRect RectFrontPointLoad => new XRect(429, 205, 100, 27);
        public XRect RectRearPointLoad => new XRect(429, 240, 100, 27);
        public XRect RectAttachmentSpan => new XRect(429, 170, 100, 27);
        public XRect RectCableWeight => new XRect(429, 135, 100, 27);
        public (string, XPoint) ArrayFrame => ("Array Frame", new XPoint(572, 80));
        public (string, XPoint) TypeLabel => ("Type:", new XPoint(572, 135));
        public (string, XPoint) NumberOfPoints => ("No. of Points:", new XPoint(572, 170));
        public (string, XPoint) FrontAttachmentPoint => ("Front Shackle Point:", new XPoint(572, 205));
        public (string, XPoint) RearAttachmentPoint => ("Rear Shackle Point:", new XPoint(572, 240));
        /// <summary>
        /// Third-column boxes are wider (191) and end at 954, the right edge shared by the
        /// full-width rectangles.
        /// </summary>
        public XRect RectType => new XRect(763, 135, 191, 27);
        public XRect RectNoOfPoint => new XRect(763, 170, 191, 27);
        public XRect RectFrontAttachmentPoint => new XRect(763, 205, 191, 27);
        public XRect RectRearAttachmentPoint => new XRect(763, 240, 191, 27);
        public (string, XPoint) Other => ("Other", new XPoint(0, 290));
        public (string, XPoint) PullBackType => ("Pull Back Type:", new XPoint(NumberConstants.ZERO, 325));
        /// <summary>
        /// The pull-back value box starts at 210 rather than 143, with its width taken from a
        /// constant.
        /// </summary>
        public XRect RectPullBackType => new XRect(210, 325, NumberConstants.ONE_HUNDRED_THIRTY_FIVE, 27);
        /// <summary>
        /// Anchored at zero, unlike the row labels, so this point alone does not place the heading
        /// on the page.
        /// </summary>
        public (string, XPoint) FrameAttachmentLabel => ("Frame Attachment", new XPoint(NumberConstants.ZERO, NumberConstants.ZERO));
        public XRect RectFrameAttachmentLabel => new XRect(0, 375, 954, 35);
        /// <summary>
        /// Panel spans y 425 to 655, below its 35-tall header at 375 to 410.
        /// </summary>
        public XRect PnlFrameAttachmentBounds => new XRect(0, 425, 954, 230);

        // front view
        public (string, XPoint) FrontView => ("Front View", new XPoint(NumberConstants.ZERO, NumberConstants.ZERO));
        // side view
        public (string, XPoint) SideView => ("Side View", new XPoint(NumberConstants.ZERO, NumberConstants.ZERO));
        // front view
        public XRect RectFrontView => new XRect(0, 670, 462, 35);
        // side view
        public XRect RectSideView => new XRect(492, 670, 462, 35);

        // front View
        public XRect PnlFrontViewBounds => new XRect(0, 720, 462, 380);
        // side view
        public XRect PnlSideViewBounds => new XRect(492, 720, 462, 380);

        /// <summary>
        /// Sits at y 1110, just under the view panels, which span 720 to 1100.
        /// </summary>
        public (string, XPoint) NotesLabel => ("Note - Horizontal, Vertical and Roll Angle for views above is 0°.", new XPoint(0, 1110));

        public (string, XPoint) NotificationsLabel => ("Notifications", new XPoint(0, 0));
        public XRect RectNotificationsLabel => new XRect(0, 1140, 954, 35);
        public XRect RectNotificationsValue => new XRect(0, 1175, 954, 150);

        public XRect RectCopyright => new XRect(0, 1338, 950, NumberConstants.FOUR);

        public int TemplateWidth => 1311;
    }
}
