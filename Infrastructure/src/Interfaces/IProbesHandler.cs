/*
 * Declares probe editing requests that take serialized content, removal of all probes or of
 * off-axis probes on one array, and two entry points into measurement mode, one taking a
 * MarkersDTO and one taking an array id.
 */
using PredictionDTO.AcousticsDTO;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for probes.
    /// </summary>
    public interface IProbesHandler
    {
        void AddProbeRequest(string content);
        void UpdateProbeRequest(string content);
        void RemoveProbeRequest(string content);
        void RemoveAllProbesOnArrayRequest(string systemGroupArrayId);
        /// <summary>
        /// isPanelSetting defaults to false, so callers can omit it.
        /// </summary>
        void TriggerMeasurementMode(MarkersDTO probesDTO, SPLEventArgs splEventArgs, Spl2dPostprocessing spl2DPostprocessing, bool isPanelSetting = false);
        void SendProbesAndTriggerMeasurementMode(string systemGroupArrayId, SPLEventArgs splEventArgs, Spl2dPostprocessing spl2DPostprocessing);
        void EnableProbeRequest(string content);
        void RemoveOffAxisProbes(string systemGroupArrayId, bool refreshLimitIndication);
        void RemoveOffAxisProbesByDirection(string systemGroupArrayId, bool isOffAxisPositive);
    }
}
