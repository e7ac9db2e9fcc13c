/*
 * Supplies the per-array values shown in a rigging PDF: dimensions, weights, extension bar data,
 * box data and image views. Concrete subclasses decide the mounting-specific values, such as
 * frames, loads, rig points and suspension, through the abstract methods. The shared methods here
 * read from the data-access object held by the base class and format numbers with its unit
 * helpers. Panel info and images are fixed at construction and returned as given.
 */
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionPDFExport.Interfaces;
using PredictionSystems;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace PredictionPDFExport.Providers
{
    /// <summary>
    /// This class will have all the cluster specific information for the PDF file
    /// </summary>
    internal abstract class GenericProvider : AbstractProvider, IGenericProvider
    {
        /// <summary>
        /// Never null, because the constructor substitutes an empty list, so GetBoxData callers can
        /// iterate without checking.
        /// </summary>
        private readonly List<SuspendedOrGroundStackArrayPanelInfo> _panelInfo;
        /// <summary>
        /// Source of the three view strings returned by the view getters; it is stored as passed
        /// in.
        /// </summary>
        private readonly ArrayImages _arrayImages;

        //return value is in string so that it can be parsed into abstract display format.
        public abstract string GetBottomFrame();
        //return value is in string so that it can be parsed into abstract display format.
        public abstract string GetFrontLoad();

        public abstract string GetRearLoad();
        public abstract string GetAttachmentPointSpan();

        public abstract string GetTopFrame();
        public abstract string GetSuspensionPoint();

        public abstract string GetFrontRigPoint();

        public abstract string GetRearRigPoint();

        public abstract string GetExtensionBarOrientation();

        public abstract bool HasSuspensionBar();

        public abstract bool IsDualFrontBackOrQuad();

        public abstract string GetPickPoint();

        /// <summary>
        /// Shared placeholder text that subclasses return when an array has no top frame.
        /// </summary>
        protected readonly string No_Frame = "No Frame";

        //
        // Summary:
        //     The dpi scale value used to adjust drawing geometries. Always 1.0,
        //     meaning no adjustment.
        public float DPI_SCALE { get { return 1.0f; } }
        /// <summary>
        /// Hands the data access and manager to the base class, which keeps them for every getter
        /// here.
        /// </summary>
        protected GenericProvider(IPDFGeneratorDataAccess pdfGeneratorDataAccess,
            List<SuspendedOrGroundStackArrayPanelInfo> panelInfo,
            Infrastructure.ISolrozoManager solrozoManager,
            ArrayImages arrayImages) :
            base(pdfGeneratorDataAccess, solrozoManager)
        {
            _panelInfo = panelInfo ?? new List<SuspendedOrGroundStackArrayPanelInfo>();
            _arrayImages = arrayImages;
        }

        public string GetArrayHeight()
        {
            // Converts the raw height to text before the inherited helper appends length units.
            return AppendLengthUnits(_pdfGeneratorDataAccess.GetArrayHeight().ToString());
        }

        public string GetArrayDepth()
        {
            return AppendLengthUnits(_pdfGeneratorDataAccess.GetArrayDepth().ToString());

        }

        public string GetTotalWeight()
        {
            return AppendWeightUnits(_pdfGeneratorDataAccess.GetArrayTotalWeight().ToString());

        }
        /// <summary>
        /// Virtual so that mountings without a cable run can return empty text instead, as
        /// GroundStackProvider does.
        /// </summary>
        public virtual string GetCableWeight()
        {
            return AppendWeightUnitsForCableWeight(_pdfGeneratorDataAccess.GetCableWeight().ToString());

        }
        public string GetExtensionBarLocation()
        {
            string extensionBarLocation = string.Empty;
            // Null means no extension bar location, and the method then returns an empty string.
            int? location = _pdfGeneratorDataAccess.GetExtensionBarLocation();
            if (location.HasValue)
            {
                // The number is cast to Orientation, and that value's description text is looked
                // up.
                extensionBarLocation = EnumHelper.GetEnumDescription((Orientation)location.Value);
                // Capitalises only the first character and keeps the rest as it is; for example, a
                // description "rear" becomes "Rear".
                extensionBarLocation = extensionBarLocation[0].ToString().ToUpper() + extensionBarLocation.Substring(1);
            }
            return extensionBarLocation;
        }

        public string GetExtensionBarPosition()
        {
            return _pdfGeneratorDataAccess.GetExtensionBarPosition();
        }

        public string GetArrayId()
        {
            return _pdfGeneratorDataAccess.GetArrayId();
        }
        /// <summary>
        /// Returns the same list instance the provider holds, so changes made by a caller are seen
        /// by later calls.
        /// </summary>
        public List<SuspendedOrGroundStackArrayPanelInfo> GetBoxData()
        {
            return _panelInfo;
        }

        public string GetHornOrientation()
        {
            return _pdfGeneratorDataAccess.GetHornOrientation();
        }

        public string GetArrayFrontView()
        {
            return _arrayImages.FrontView;
        }

        public string GetArraySideView()
        {
            return _arrayImages.SideView;

        }

        public string GetTopFrameView()
        {
            return _arrayImages.TopFrameView;

        }

        public string GetCaster()
        {
            return _pdfGeneratorDataAccess.GetCaster();
        }
    }
}
