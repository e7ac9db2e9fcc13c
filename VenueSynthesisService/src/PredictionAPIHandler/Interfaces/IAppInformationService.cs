namespace PredictionAPIHandler.Interfaces
{
    /// <summary>
    /// IAppInformationService interface
    /// </summary>
    public interface IAppInformationService
    {
        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <returns></returns>
        string GetVersion();
    }
}
