/*
 * Declares storage of probes as MarkersDTO records. It offers add, update, enable and remove, bulk
 * add, and lookups by array id, including an average probe and a count.
 */
using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics2D
{
    public interface IProbesDataAccess
    {
        void AddProbe(MarkersDTO probesDTO);

        void ClearProbesData();

        void UpdateProbe(MarkersDTO probesDTO);

        void RemoveProbe(MarkersDTO probesDTO);

        /// <summary>
        /// is used to remove all probes created by array.
        /// </summary>
        void RemoveAllProbesOnArray(List<string> systemGroupArrayIds);

        void EnableProbe(MarkersDTO probesDTO);

        /// <summary>
        /// Overloaded: one MarkersDTO for an array id, or a list without one.
        /// </summary>
        MarkersDTO GetProbes(string systemGroupArrayId);

        List<MarkersDTO> GetProbes();

        void AddProbes(List<MarkersDTO> probesData);

        void UpdateProbesOnAudiencePlanes(double sittingHeightDelta,
        double standingHeightDelta);
        /// <summary>
        /// Returns a HashSet of strings, unlike RemoveAutoSplayPointsOnPlane, which returns void.
        /// </summary>
        HashSet<string> RemoveAllProbesOnPlane(IEnumerable<string> planeIds);

        MarkersDTO GetAverageProbe(string systemGroupArrayId);

        int GetProbesCount(string systemGroupArrayId);
    }
}
