namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling array system visualization mapping
    /// </summary>
    public interface IArrayVisualizationHandler
    {
        /// <summary>
        /// Retrieves the path of the textures
        /// </summary>
        /// <returns>Textures path as a string</returns>
        string GetTexturesPath();
        /// <summary>
        /// Retrieves visualization files of a specific series
        /// </summary>
        /// <param name="seriesName">Series name</param>
        void GetSeriesVisualizationFiles(string seriesName);
    }
}
