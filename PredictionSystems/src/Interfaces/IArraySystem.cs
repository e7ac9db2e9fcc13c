namespace PredictionSystems.Interfaces
{
    // Common argument interface for sym array systems
    public interface IArraySystem
    {
        /// <summary>
        /// Used as the key for every array lookup in IPredictionAccousticsAPIs.
        /// </summary>
        string ArrayID { get; set; }

        /// <summary>
        /// Display name, kept apart from ArrayID so the name can change without breaking lookups.
        /// </summary>
        string ArrayName { get; set; }

        /// <summary>
        /// Construction of the array, (fullrange, sub, dual sub)
        /// </summary>
        string ArrayConfiguration { get; set; }


        /// <summary>
        /// Indicates if the array is enabled in UI or not. Default should be true
        /// </summary>
        bool Enabled { get; set; }
    }
}
