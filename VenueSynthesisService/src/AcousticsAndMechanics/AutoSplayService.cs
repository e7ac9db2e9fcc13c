using PredictionDTO.AcousticsDTO;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Service to perform operations related to auto splay. 
    /// </summary>
    public class AutoSplayService : IAutoSplayService
    {
        private readonly IAutoSplayDataAccess _autoSplayData;

        /// <summary>
        /// Constructor to initialize the IAutoSplayDataAccess instance.
        /// </summary>
        /// <param name="autoSplayData">The IAutoSplayDataAccess instance to be set.</param>
        public AutoSplayService(IAutoSplayDataAccess autoSplayData)
        {
            _autoSplayData = autoSplayData;
        }

        /// <summary>
        /// Method to add auto splay point. 
        /// </summary>
        /// <param name="probesDTO">Markers DTO containing data.</param>
        public void AddAutoSplayPointTransaction(MarkersDTO probesDTO)
        {
            // Exceptions are logged and swallowed, so callers get no signal that the add failed.
            // The remove and update methods below behave the same way.
            try
            {
                _autoSplayData.AddAutoSplayPoint(probesDTO);
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Method to remove auto splay point. 
        /// </summary>
        /// <param name="probesDTO">Markers DTO containing data.</param>
        public void RemoveAutoSplayPointTransaction(MarkersDTO probesDTO)
        {
            try
            {
                _autoSplayData.RemoveAutoSplayPoint(probesDTO);
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Method to update auto splay point. 
        /// </summary>
        /// <param name="probesDTO">Markers DTO containing data.</param>
        public void UpdateAutoSplayPointTransaction(MarkersDTO probesDTO)
        {
            try
            {
                _autoSplayData.UpdateAutoSplayPoint(probesDTO);
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Method to get the auto splay points. 
        /// </summary>
        /// <param name="systemGroupArrayId">System group ArrayId to fetch the corresponding auto splay points</param>
        /// <returns>MarkersDTO containing result.</returns>
        public MarkersDTO GetAutoSplayPointsTransaction(string systemGroupArrayId)
        {
            // Unlike the add, remove and update methods, the getters here let exceptions from the
            // data layer reach the caller.
            return _autoSplayData.GetAutoSplayPoints(systemGroupArrayId);
        }

        /// <summary>
        /// Method to get the auto splay makrer. 
        /// </summary>
        /// <param name="systemGroupArrayId">System group ArrayId to fetch the corresponding auto splay marker</param>
        /// <returns>AutoSplayMarkerModel containing result.</returns>
        public AutoSplayMarkerModel GetAutoSplayMarker(string systemGroupArrayId)
        {
            return _autoSplayData.GetAutoSplayMarker(systemGroupArrayId);
        }

        /// <summary>
        /// Method to update the auto splay points based on height delta values.
        /// </summary>
        /// <param name="sittingHeightDelta">The height delta value for updating the sitting height.</param>
        /// <param name="standingHeightDelta">The height delta value for updating the standing height.</param>
        public void UpdateAutoSplayPointsOnAudiencePlanes(double sittingHeightDelta, double standingHeightDelta)
        {
            // Exceptions are not caught here either.
            _autoSplayData.UpdateAutoSplayPointsOnAudiencePlanes(sittingHeightDelta,standingHeightDelta);
        }
    }
}
