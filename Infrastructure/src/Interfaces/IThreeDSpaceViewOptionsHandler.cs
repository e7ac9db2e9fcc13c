using PredictionDTO.Settings;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Each setter here changes one boolean of the options that GetThreeDSpaceViewOptions returns.
    /// </summary>
    public interface IThreeDSpaceViewOptionsHandler
    {
        /// <summary>
        /// Gets the current 3D space view options.
        /// </summary>
        ThreeDSpaceViewOptions GetThreeDSpaceViewOptions();

        /// <summary>
        /// Sets whether to show audience planes in the 3D space view.
        /// </summary>
        /// <param name="showAudiencePlanes">True to show audience planes; otherwise, false.</param>
        void SetShowAudiencePlanes(bool showAudiencePlanes);

        /// <summary>
        /// Sets whether to show grid lines in the 3D space view.
        /// </summary>
        /// <param name="showGridLine">True to show grid lines; otherwise, false.</param>
        void SetShowGridLine(bool showGridLine);

        /// <summary>
        /// Sets whether to show plane edges in the 3D space view.
        /// </summary>
        /// <param name="showPlaneEdges">True to show plane edges; otherwise, false.</param>
        void SetShowPlaneEdges(bool showPlaneEdges);

        /// <summary>
        /// Sets whether to show SPL flags in the 3D space view.
        /// </summary>
        /// <param name="showSplFlags">True to show SPL flags; otherwise, false.</param>
        void SetShowSplFlags(bool showSplFlags);

        /// <summary>
        /// Sets whether to show tape measurements in the 3D space view.
        /// </summary>
        /// <param name="showTapeMeasurements">True to show tape measurements; otherwise, false.</param>
        void SetShowTapeMeasurements(bool showTapeMeasurements);

        /// <summary>
        /// Sets whether to show venue axis in the 3D space view.
        /// </summary>
        /// <param name="showVenueAxis">True to show venue axis; otherwise, false.</param>
        void SetShowVenueAxis(bool showVenueAxis);

        /// <summary>
        /// Sets the transparency mode for the 3D space view.
        /// </summary>
        /// <param name="transparencyMode">True to enable transparency mode; otherwise, false.</param>
        void SetTransparencyMode(bool transparencyMode);

        /// <summary>
        /// Sets whether to use tag colors for planes in the 3D space view.
        /// </summary>
        /// <param name="useTagColorsForPlanes">True to use tag colors for planes; otherwise, false.</param>
        void SetUseTagColorsForPlanes(bool useTagColorsForPlanes);
    }
}
