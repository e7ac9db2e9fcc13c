namespace Infrastructure
{
    /// <summary>
    /// Thread count handed to the prediction engine computations.
    /// </summary>
    public class OpenMPConfiguration
    {
        /// <summary>
        /// Gets or sets the optimal thread count for prediction engine computations.
        /// </summary>
        public int OptimalThreadCount { get; set; }
    }
}
