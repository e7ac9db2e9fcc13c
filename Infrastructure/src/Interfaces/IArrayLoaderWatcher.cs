namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Interface for notifying the MEArrayLoaderHandler about the load array requestId to match the request and response.
    /// </summary>
    public interface IArrayLoaderWatcher
    {
        /// <summary>
        /// Notifies the corresponding MEArrayLoaderHandler with the given requestId.
        /// </summary>
        /// <param name="requestId">The load array request id.</param>
        void Notify(string requestId);
    }
}
