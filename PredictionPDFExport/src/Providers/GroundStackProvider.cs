/*
 * Defines the image set that an array provider returns, and the provider for ground-stacked
 * arrays. A ground stack has no rigging above it, so every frame, load, rig point, suspension and
 * pick point value comes back as empty text. The top frame comes back as the No Frame placeholder,
 * and the cable weight is blanked too. Dimensions, total weight and the other shared values still
 * come from the generic provider.
 */
using Infrastructure;
using PredictionDTO.FEResponse;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionPDFExport.Providers
{

    /// <summary>
    /// Plain holder of view strings, passed whole to the provider constructor; each view getter
    /// returns one property unchanged.
    /// </summary>
    public class ArrayImages
    {
        public string FrontView { get; set; }
        public string SideView { get; set; }
        public string TopFrameView { get; set; }
        public string MELDAVELView { get; set; }
    }

    /// <summary>
    /// Cluster specific PDF values
    /// </summary>
    internal class GroundStackProvider : GenericProvider
    {
        public GroundStackProvider(IPDFGeneratorDataAccess pdfGeneratorDataAccess,
            List<SuspendedOrGroundStackArrayPanelInfo> panelInfo,
            ISolrozoManager solrozoManager,
            ArrayImages arrayImages) :
            base(pdfGeneratorDataAccess, panelInfo, solrozoManager, arrayImages)
        {
        }

        public override string GetFrontLoad()
        {
            return string.Empty;

        }

        public override string GetRearLoad()
        {
            return string.Empty;

        }

        public override string GetAttachmentPointSpan()
        {
            return string.Empty;
        }

        public override string GetTopFrame()
        {
            // Uses the placeholder rather than empty text so that the top frame field reads as No
            // Frame.
            return No_Frame;
        }


        public override string GetSuspensionPoint()
        {
            return string.Empty;
        }

        public override string GetFrontRigPoint()
        {
            return string.Empty;

        }

        public override string GetRearRigPoint()
        {
            return string.Empty;
        }

        public override string GetExtensionBarOrientation()
        {
            return string.Empty;

        }

        public override string GetBottomFrame()
        {
            return string.Empty;

        }


        public override bool HasSuspensionBar()
        {
            return false;
        }

        public override bool IsDualFrontBackOrQuad()
        {
            //All Ground Stack cases to handle Dual Weight distribution factor
            return true;
        }

        public override string GetPickPoint()
        {
            return string.Empty;
        }

        /// <summary>
        /// Overrides the base method so that no cable weight appears for ground-stacked arrays.
        /// </summary>
        public override string GetCableWeight()
        {
            return string.Empty;

        }
    }
}
