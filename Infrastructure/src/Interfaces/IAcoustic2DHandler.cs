using Utilities;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling <see cref="MEAcoustic2DHandler"/>.
    /// </summary>
    public interface IAcoustic2DHandler
    {
        /// <summary>
        /// Triggers Acoustic2D calculations asynchronously by preparing and sending the Acoustic2DDTO.
        /// </summary>
        /// <param name="systemGroupArrayId">The unique identifier of the system group or array.</param>
        /// <param name="activeTab">The currently active tab in the UI (e.g., "Acoustic2D" or other tabs).</param>
        /// <param name="splEventArgs">SPL event arguments including mode (new/clear/update/silent).</param>
        /// <param name="spl2DPostprocessing">2D SPL postprocessing settings.</param>
        void TriggerAcoustic2D(string systemGroupArrayId, string activeTab, SPLEventArgs splEventArgs, Spl2dPostprocessing spl2DPostprocessing);
    }
}
