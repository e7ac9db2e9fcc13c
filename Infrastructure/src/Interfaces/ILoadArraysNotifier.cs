namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Interface for notifying the MEArrayLoaderHandler about the load array requestId to match the request and response.
    /// </summary>
    public interface ILoadArraysNotifier
    {
        /// <summary>
        /// Adds a collection of system group array IDs to the processing queue.
        /// </summary>
        /// <param name="systemGroupArrayIds">A list of system group array IDs to be added.</param>
        void Add(List<string> systemGroupArrayIds);

        /// <summary>
        /// Removes a collection of system group array IDs from the processing queue.
        /// </summary>
        /// <param name="systemGroupArrayIds">A list of system group array IDs to be removed.</param>
        void Remove(List<string> systemGroupArrayIds);

        /// <summary>
        /// Registers a watcher to be notified when the load array request is ready.
        /// </summary>
        /// <param name="requestId">The load array request id to listen for readiness.</param>
        /// <param name="loadArrayWatchers">The watcher object that will handle the notification when the IDs are ready.</param>
        void NotifyWhenReady(string requestId, LoadArrayWatcher loadArrayWatchers);

        /// <summary>
        /// Retrieves the system group array IDs that is currently undergoing a load array process
        /// </summary>
        /// <returns>A list of system group array IDs currently being processed</returns>
        List<string> GetSystemGroupArrayIdsForWhichLoadArrayIsInProgress();
    }
}
