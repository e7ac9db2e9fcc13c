/*
 * Declares storage of auto splay markers as MarkersDTO records. It offers single and bulk add,
 * update and remove. It also offers lookup by array id, bulk removal by array or plane ids, and a
 * clear.
 */
using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics2D
{
    public interface IAutoSplayDataAccess
    {
        /// <summary>
        /// Sitting and standing height deltas are passed as separate doubles.
        /// </summary>
        void UpdateAutoSplayPointsOnAudiencePlanes(double sittingHeightDelta,
       double standingHeightDelta);

        void ClearAutoSplayData();

        AutoSplayMarkerModel GetAutoSplayMarker(string systemGroupArrayId);

        /// <summary>
        /// Overloaded: with an array id it returns one MarkersDTO, and without one it returns a
        /// list.
        /// </summary>
        MarkersDTO GetAutoSplayPoints(string systemGroupArrayId);

        List<MarkersDTO> GetAutoSplayPoints();

        void AddAutoSplayPoint(MarkersDTO autoSplayDTO);

        void AddAutoSplayPoints(List<MarkersDTO> autoSplayDTO);

        void RemoveAutoSplayPoint(MarkersDTO autoSplayDTO);

        void UpdateAutoSplayPoint(MarkersDTO autoSplayDTO);

        void RemoveAutoSplayPointsOnArray(List<string> systemGroupArrayIds);

        void RemoveAutoSplayPointsOnPlane(IEnumerable<string> planeIds);
    }
}
