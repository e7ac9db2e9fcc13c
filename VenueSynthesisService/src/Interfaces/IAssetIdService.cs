namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAssetIdService
    /// </summary>
    public interface IAssetIdService
    {
        /// <summary>
        /// selected asset Id on current file opened
        /// </summary>
        /// <value></value>
        string SelectedAssetId { get; set; }
    }
}
