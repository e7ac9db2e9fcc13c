using PredictionDTO.AcousticsDTO;
using PredictionDTO.Ucf;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for probes service
    /// </summary>
    public interface IProbesService
    {
        /// <summary>
        /// Add new probe
        /// </summary>
        /// <param name="probesDTO"></param>
        /// <returns></returns>
        MarkersDTO AddProbeTransaction(MarkersDTO probesDTO);
        /// <summary>
        /// update probe
        /// </summary>
        /// <param name="probesDTO"></param>
        /// <returns></returns>
        MarkersDTO UpdateProbeTransaction(MarkersDTO probesDTO);
        /// <summary>
        /// Remove Probe
        /// </summary>
        /// <param name="probesDTO"></param>
        void RemoveProbeTransaction(MarkersDTO probesDTO);

        /// <summary>
        /// Remove all probes on array
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        void RemoveAllProbesOnArrayTransaction(List<string> systemGroupArrayIds, bool isApiCall = false);

        /// <summary>
        /// Enable/Disable  Probe
        /// </summary>
        /// <param name="probesDTO"></param>
        void EnableProbeTransaction(MarkersDTO probesDTO);

        /// <summary>
        /// Get Probes of System Group Array 
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        MarkersDTO GetProbes(string systemGroupArrayId);
        /// <summary>
        /// Average probes can be added for many arrays by id, or from a single probe DTO.
        /// </summary>
        void AddAverageProbe(List<string> systemGroupArrayIds);
        void AddAverageProbe(MarkersDTO probesDTO);

        /// <summary>
        /// The plain form changes data outside the undo and redo history, while the Transaction
        /// form records the change.
        /// </summary>
        void RemoveAllProbesOnPlane(IEnumerable<string> planeIds);

        void RemoveAllProbesOnPlaneTransaction(IEnumerable<string> planeIds);
        /// <summary>
        /// Gives the default average probe, used as a starting point before any are set.
        /// </summary>
        public MarkersDTO GetDefaultAverageProbe();
        MarkersDTO GetAverageProbe(string systemGroupArrayId);

        /// <summary>
        /// Moves probes on audience planes when the sitting or standing heights change by the given
        /// amounts.
        /// </summary>
        void UpdateProbesOnAudiencePlanes(double sittingHeightDelta, double standingHeightDelta);
    }
}
