/*
 * Reads and sets the display toggles of the 3D view, which are held in the options object on the
 * injected prediction data. Each setter assigns one boolean flag and does no validation or change
 * notification.
 */
using Infrastructure.Interfaces;
using PredictionDTO.Settings;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.General
{
    public class ThreeDSpaceViewOptionsService : IThreeDSpaceViewOptionsService
    {
        /// <summary>
        /// Shared prediction state that owns the view options; this service keeps no copy of its
        /// own.
        /// </summary>
        private readonly IPredictionData _predictionData;

        public ThreeDSpaceViewOptionsService(IPredictionData predictionData)
        {
            _predictionData = predictionData;
        }

        /// <summary>
        /// Returns whatever options object the prediction data currently holds.
        /// </summary>
        public ThreeDSpaceViewOptions GetThreeDSpaceViewOptions()
        {
            return _predictionData.ThreeDSpaceViewOptions;
        }

        /// <summary>
        /// Each setter reads the options object again from the prediction data, so it throws if
        /// that object is null.
        /// </summary>
        public void SetShowAudiencePlanes(bool showAudiencePlanes)
        {
            _predictionData.ThreeDSpaceViewOptions.ShowAudiencePlanes = showAudiencePlanes;
        }

        public void SetShowGridLine(bool showGridLine)
        {
            _predictionData.ThreeDSpaceViewOptions.ShowGridLine = showGridLine;
        }

        public void SetShowPlaneEdges(bool showPlaneEdges)
        {
            _predictionData.ThreeDSpaceViewOptions.ShowPlaneEdges = showPlaneEdges;
        }

        public void SetShowSplFlags(bool showSplFlags)
        {
            _predictionData.ThreeDSpaceViewOptions.ShowSplFlags = showSplFlags;
        }

        public void SetShowTapeMeasurements(bool showTapeMeasurements)
        {
            _predictionData.ThreeDSpaceViewOptions.ShowTapeMeasurements = showTapeMeasurements;
        }

        public void SetShowVenueAxis(bool showVenueAxis)
        {
            _predictionData.ThreeDSpaceViewOptions.ShowVenueAxis = showVenueAxis;
        }

        public void SetTransparencyMode(bool transparencyMode)
        {
            _predictionData.ThreeDSpaceViewOptions.TransparencyMode = transparencyMode;
        }

        public void SetUseTagColorsForPlanes(bool useTagColorsForPlanes)
        {
            _predictionData.ThreeDSpaceViewOptions.UseTagColorsForPlanes = useTagColorsForPlanes;
        }
    }
}
