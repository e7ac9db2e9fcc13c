/*
 * Holds fixed layout data for a general array report page, giving captions with their draw points,
 * value boxes and panel rectangles as values built anew on each read. The upper part has an array
 * statistics block of two label-and-box pairs, an array frame block to its right and an Other
 * block below. The lower part splits into a cabinets table at the left and, from x 402, the array
 * overview, frame and side/front view panels and a notifications area, stacked down the page.
 */
using PdfSharpCore.Drawing;
using PredictionPDFExport.Interfaces;

namespace PredictionPDFExport.Template
{
    internal class GenericPDF : IGenericPDF
    {
        #region "Array Infromation"

        public (string, XPoint) SystemGroupNameLabel => ($"System Group Name", new XPoint(0, 0));
        public XPoint SystemGroupNameValuePoint => new XPoint(0, 20);
        public (string, XPoint) ArrayStat => ($"Array Statistics", new XPoint(0, 80));

        /// <summary>
        /// Each statistics box starts 143 units right of its caption: the first pair at 0 and 143,
        /// the second at 286 and 429. Rows are 35 apart from y 135.
        /// </summary>
        public (string, XPoint) BoxNumber => ($"No. of Boxes:", new XPoint(0, 135));
        public (string, XPoint) TotalHeight => ($"Total Height:", new XPoint(0, 170));
        public (string, XPoint) TotalDepth => ($"Total Depth:", new XPoint(286, 170));
        public (string, XPoint) TotalWeight => ($"Total Weight", new XPoint(0, 205));
        public (string, XPoint) FrontPointLoad => ($"Front Point Load:", new XPoint(0, 240));
        public (string, XPoint) RearPointLoad => ($"Rear Point Load:", new XPoint(286, 240));
        public (string, XPoint) AttachmentSpan => ($"Attachment Span:", new XPoint(286, 205));
        public (string, XPoint) CableWeight => ($"Cable Weight:", new XPoint(286, 135));


        public XRect RectNoOfBox => new XRect(143, 135, 100, 27);
        public XRect RectTotalHeight => new XRect(143, 170, 100, 27);
        public XRect RectTotalDepth => new XRect(429, 170, 100, 27);
        public XRect RectTotalWeight => new XRect(143, 205, 100, 27);
        public XRect RectFrontPointLoad => new XRect(143, 240, 100, 27);
        public XRect RectRearPointLoad => new XRect(429, 240, 100, 27);
        public XRect RectAttachmentSpan => new XRect(429, 205, 100, 27);
        public XRect RectCableWeight => new XRect(429, 135, 100, 27);

        public (string, XPoint) ArrayFrame => ($"Array Frame", new XPoint(572, 80));
        public (string, XPoint) TypeLabel => ($"Type:", new XPoint(572, 135));
        public (string, XPoint) NumberOfPoints => ($"No. of Points:", new XPoint(572, 170));
        public (string, XPoint) FrontAttachmentPoint => ($"Front Shackle Point:", new XPoint(572, 205));
        public (string, XPoint) RearAttachmentPoint => ($"Rear Shackle Point:", new XPoint(572, 240));
        public (string, XPoint) Orientation => ($"Orientation:", new XPoint(572, 275));
        /// <summary>
        /// Frame value boxes start at x 763 and are 191 wide, so they end at 954, the right edge
        /// used across the page.
        /// </summary>
        public XRect RectType => new XRect(763, 135, 191, 27);
        public XRect RectNoOfPoint => new XRect(763, 170, 191, 27);
        public XRect RectFrontAttachmentPoint => new XRect(763, 205, 191, 27);
        public XRect RectRearAttachmentPoint => new XRect(763, 240, 191, 27);
        public XRect RectOrienctation => new XRect(763, 275, 191, 27);

        public (string, XPoint) Other => ($"Other", new XPoint(0, 290));
        public (string, XPoint) ExtensionBar => ($"Extension Bar:", new XPoint(0, 345));
        public (string, XPoint) ExtentionBarPosition => ($"Extension Bar Position:", new XPoint(0, 380));
        public (string, XPoint) PullBackType => ($"Pull Back Type:", new XPoint(0, 415));
        public (string, XPoint) RearCaster => ($"Rear Casters:", new XPoint(429, 345));
        /// <summary>
        /// These boxes start at x 210, farther out than the statistics offset. The rear casters
        /// pair keeps the 143 offset, with its caption at 429 and its box at 572.
        /// </summary>
        public XRect RectExtensionBar => new XRect(210, 345, 135, 27);
        public XRect RectExtentionBarPosition => new XRect(210, 380, 135, 27);
        public XRect RectPullBackType => new XRect(210, 415, 135, 27);
        public XRect RectRearCaster => new XRect(572, 345, 135, 27);

        public (string, XPoint) CabinetsLabel => ($"Cabinets", new XPoint(0, 465));
        /// <summary>
        /// These table and panel captions carry the point (0, 0) rather than a page position.
        /// </summary>
        public (string, XPoint) HashLabel => ($"#", new XPoint(0, 0));
        public (string, XPoint) TypeCabinetsLabel => ($"Type", new XPoint(0, 0));
        public (string, XPoint) PinPositionLabel => ($"Pin Position", new XPoint(0, 0));
        public (string, XPoint) TotalLabel => ($"Total", new XPoint(0, 0));
        public XRect RectCabinetsHeaderLabel => new XRect(0, 515, 382, 32);


        public (string, XPoint) CircuitGroupingLabel => ($"Circuit Grouping", new XPoint(0, 0));


        public (string, XPoint) ArrayOverviewLabel => ($"Array Overview", new XPoint(0, 0));
        public XRect RectArrayOverviewLabel => new XRect(402, 465, 534, 35);



        public (string, XPoint) FrameAttachmentLabel => ($"Frame Attachment", new XPoint(0, 0));
        public (string, XPoint) SideViewLabel => ($"Side View", new XPoint(0, 0));
        public (string, XPoint) BasePlateViewLabel => ($"Base Plate View", new XPoint(0, 0));



        public (string, XPoint) NotificationsLabel => ($"Notifications", new XPoint(0, 0));
        public XRect RectNotificationsLabel => new XRect(402, 1090, 534, 35);
        public XRect RectNotificationsValue => new XRect(402, 1125, 552, 150);
        public XRect RectCopyright => new XRect(0, 1338, 950, 4);

        #endregion
        /// <summary>
        /// Right-hand panels stack downward. The frame view spans y 515 to 645. The front and side
        /// views run side by side from y 660 to 1075, at x 402 to 670 and x 686 to 954. Below them
        /// come the notifications caption at y 1090 and its text box from 1125 to 1275.
        /// </summary>
        public XRect PnlArrayFrameViewBounds => new XRect(402, 515, 552, 130);
        public XRect PnlArraySideViewBounds => new XRect(686, 660, 268, 415);
        public XRect PnlArrayFrontViewBounds => new XRect(402, 660, 268, 415);
        /// <summary>
        /// CabinetRowHeight is 30, two units less than the 32-high cabinets header band at y 515.
        /// </summary>
        public int CabinetRowHeight => 30;
        public int TemplateWidth => 1311;
    }
}
