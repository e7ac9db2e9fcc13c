using PredictionDTO.FEResponse;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines common SignalR calls for mechanics handler
    /// </summary>
    public interface IMechanicsCommonSignalR
    {
        /// <summary>
        /// Shared by mechanics handlers to push array panel info to the front end.
        /// </summary>
        void SendArrayPanelInfoToFE(ArrayPanelInfo arrayPanelInfo);
    }
}
