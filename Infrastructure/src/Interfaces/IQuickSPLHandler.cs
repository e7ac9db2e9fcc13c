using Utilities;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for handling Quick SPL.
    /// </summary>
    public interface IQuickSPLHandler
    {
        /// <summary>
        /// Triggers quick SPL calculations
        /// </summary>
        /// <param name="splEventArgs">SPLEventArgs</param>
        /// <param name="activeTab">The currently selected tab</param>
        void TriggerQuickSPL(SPLEventArgs splEventArgs, string activeTab);

        /// <summary>
        /// Sets the impact points option
        /// </summary>
        void SetImpactPointsOption(CoverageOption value);
    }
}
