/*
 * Supplies the mounting-specific PDF values for suspended arrays by reading the data-access object
 * and formatting its results. Absent values become empty text: a null front or rear load and a
 * zero attachment span. A blank top frame becomes the No Frame placeholder instead. The suspension
 * type drives both the suspension point text and the dual-point check, and the top frame text
 * decides whether a suspension bar is reported.
 */
using PredictionDTO.FEResponse;
using PredictionSystems;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionPDFExport.Providers
{
    /// <summary>
    /// Cluster specific PDF values
    /// </summary>
    internal class SuspendedProvider : GenericProvider
    {
        /// <summary>
        /// The explicit -1 for Normal makes Rear 0 and Front 1 by implicit numbering.
        /// </summary>
        enum FrameOrientation
        {
            Normal = -1,
            Rear,
            Front
        }
        /// <summary>
        /// Substring searched for in the top frame name to detect a suspension bar.
        /// </summary>
        private readonly string SuspensionBarIdentifier = "SB";
        public SuspendedProvider(IPDFGeneratorDataAccess pdfGeneratorDataAccess,
            List<SuspendedOrGroundStackArrayPanelInfo> panelInfo,
            Infrastructure.ISolrozoManager solrozoManager,
            ArrayImages arrayImages) :
            base(pdfGeneratorDataAccess, panelInfo, solrozoManager, arrayImages)
        {
        }

        public override string GetFrontLoad()
        {
            float? weight = _pdfGeneratorDataAccess.GetArrayFrontPointLoad();
            // A null load means there is nothing to show, so empty text is returned rather than
            // units on their own.
            if (weight.HasValue)
            {
                return AppendWeightUnits(weight.ToString());
            }
            return string.Empty;
        }

        public override string GetRearLoad()
        {
            float? weight = _pdfGeneratorDataAccess.GetArrayRearPointLoad();
            if (weight.HasValue)
            {
                return AppendWeightUnits(weight.ToString());
            }
            return string.Empty;
        }

        public override string GetAttachmentPointSpan()
        {
            float attachmentSpan = _pdfGeneratorDataAccess.GetArrayAttachmentSpan();
            // A zero span counts as no attachment span and gives empty text; otherwise the span is
            // read again for formatting.
            if (attachmentSpan != 0)
            {
                return AppendLengthUnits(_pdfGeneratorDataAccess.GetArrayAttachmentSpan().ToString());
            }
            return string.Empty;
        }

        public override string GetTopFrame()
        {
            string topFrame = _pdfGeneratorDataAccess.GetTopFrame();

            // Null, empty and whitespace-only frame names all fall back to the placeholder.
            if (string.IsNullOrWhiteSpace(topFrame))
                topFrame = No_Frame;

            return topFrame;
        }


        public override string GetSuspensionPoint()
        {
            // The raw integer is cast to ArrayFrameSuspensionType and shown as its description
            // text.
            return EnumHelper.GetEnumDescription((ArrayFrameSuspensionType)_pdfGeneratorDataAccess.GetSuspensionPointType());
        }

        public override string GetFrontRigPoint()
        {
            return _pdfGeneratorDataAccess.GetFrontAttachmentPoint();

        }

        public override string GetRearRigPoint()
        {
            return _pdfGeneratorDataAccess.GetRearAttachmentPoint();

        }

        public override string GetExtensionBarOrientation()
        {
            return _pdfGeneratorDataAccess.GetFrameOrientation();

        }

        public override string GetBottomFrame()
        {
            string bottomFrame = _pdfGeneratorDataAccess.GetBottomFrameType();
            return bottomFrame;
        }


        public override bool HasSuspensionBar()
        {
            // Case-sensitive ordinal match on the frame name. A blank frame becomes No Frame
            // first, which contains no SB, so it gives false.
            return GetTopFrame().Contains(SuspensionBarIdentifier);
        }

        public override bool IsDualFrontBackOrQuad()
        {
            bool isDualFrontBackOrQuad = false;
            var suspensionPointType = (ArrayFrameSuspensionType)_pdfGeneratorDataAccess.GetSuspensionPointType();
            // Only Dual Front/Rear and Quad, which have front and rear rig points, set this; every
            // other suspension type gives false.
            isDualFrontBackOrQuad = (suspensionPointType == ArrayFrameSuspensionType.DualPoint_FrontBack) ||
                (suspensionPointType == ArrayFrameSuspensionType.QuadPoint);
            return isDualFrontBackOrQuad;
        }

        public override string GetPickPoint()
        {
            //Load Name, HardPoint Id, Pick Point
            return _pdfGeneratorDataAccess.GetPickPoint();
        }
    }
}
