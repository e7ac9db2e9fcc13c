using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAutoSplayService
    /// </summary>
    public interface IAutoSplayService
    {
        /// <summary>
        /// Add AutoSplay Point Transaction 
        /// </summary>
        /// <param name="probesDTO"></param>
        void AddAutoSplayPointTransaction(MarkersDTO probesDTO);

        /// <summary>
        /// Remove AutoSplay Point Transaction 
        /// </summary>
        /// <param name="probesDTO"></param>
        void RemoveAutoSplayPointTransaction(MarkersDTO probesDTO);

        /// <summary>
        /// Update AutoSplay Point Transaction 
        /// </summary>
        /// <param name="probesDTO"></param>
        void UpdateAutoSplayPointTransaction(MarkersDTO probesDTO);

        /// <summary>
        /// Get AutoSplay Points Transaction 
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns>UnitMarkers</returns>
        MarkersDTO GetAutoSplayPointsTransaction(string systemGroupArrayId);

        /// <summary>
        /// Gets the automatic splay marker.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <returns></returns>
        AutoSplayMarkerModel GetAutoSplayMarker(string systemGroupArrayId);

        /// <summary>
        /// Updates the auto splay points on audience planes.
        /// </summary>
        void UpdateAutoSplayPointsOnAudiencePlanes(double sittingHeightDelta, double standingHeightDelta);
    }
}
