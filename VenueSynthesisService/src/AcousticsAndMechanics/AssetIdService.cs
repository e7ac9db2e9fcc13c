using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Service to manage currently selected array ID.
    /// This is required to store the currently selected array ID from UI when the interface getting cleared before handling the game loop.
    /// </summary>
    public class AssetIdService : IAssetIdService
    {
        /// <summary>
        /// Not initialized, so it is null until the UI first sets it; the value only persists as
        /// long as this instance lives.
        /// </summary>
        public string SelectedAssetId { get; set; }  // Property to store the selected array ID.
    }
}
