namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling acoustic state operations
    /// </summary>
    public interface IAcousticStateHandler
    {
        /// <summary>
        /// Just a local status variable which dictates whether LoaderRefreshEvent is fired. Please refer to SetActiveModeRequest
        /// </summary>
        public bool LoaderShownForAcoustic2d { get; set; }
    }
}
