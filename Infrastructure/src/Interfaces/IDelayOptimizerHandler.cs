namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for handling Delay Optimizer.
    /// </summary>
    public interface IDelayOptimizerHandler
    {
        /// <summary>
        /// Content is a serialized string; Apply takes no argument, so it works on state set by the
        /// earlier calls.
        /// </summary>
        void SetDelayOptimizer(string content);
        void CancelDelayOptimize();
        void UpdateLockDelay(string content);
        void UpdateDelay(string content);
        void Optimize(string content);
        void Apply();
    }
}
