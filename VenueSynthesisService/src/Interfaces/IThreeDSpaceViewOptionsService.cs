using PredictionDTO.Settings;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for 3D space view options service
    /// </summary>
    public interface IThreeDSpaceViewOptionsService
    {
        /// <summary>
        /// Get view options
        /// </summary>
        /// <returns></returns>
        ThreeDSpaceViewOptions GetThreeDSpaceViewOptions();
        /// <summary>
        /// Show audience planes
        /// </summary>
        /// <param name="showAudiencePlanes"></param>
        void SetShowAudiencePlanes(bool showAudiencePlanes);
        /// <summary>
        /// Shows grid line
        /// </summary>
        /// <param name="showGridLine"></param>
        void SetShowGridLine(bool showGridLine);
        /// <summary>
        /// Show plane edges
        /// </summary>
        /// <param name="showPlaneEdges"></param>
        void SetShowPlaneEdges(bool showPlaneEdges);
        /// <summary>
        /// Show SPL flags
        /// </summary>
        /// <param name="showSplFlags"></param>
        void SetShowSplFlags(bool showSplFlags);
        /// <summary>
        /// Shows tape measurements
        /// </summary>
        /// <param name="showTapeMeasurements"></param>
        void SetShowTapeMeasurements(bool showTapeMeasurements);
        /// <summary>
        /// Show venue axis
        /// </summary>
        /// <param name="showVenueAxis"></param>
        void SetShowVenueAxis(bool showVenueAxis);
        /// <summary>
        /// Set transparency mode
        /// </summary>
        /// <param name="transparencyMode"></param>
        void SetTransparencyMode(bool transparencyMode);
        /// <summary>
        /// Use tag colors for planes
        /// </summary>
        /// <param name="useTagColorsForPlanes"></param>
        void SetUseTagColorsForPlanes(bool useTagColorsForPlanes);
    }
}
