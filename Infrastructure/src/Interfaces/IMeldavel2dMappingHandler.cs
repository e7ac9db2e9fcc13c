using PredictionDTO.AcousticsDTO;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Define the contract for handling Meldavel2dMapping
    /// </summary>
    public interface IMeldavel2dMappingHandler
    {
        /// <summary>
        /// Calculates the delay based on the selected meldavel model
        /// </summary>
        void CalculateDelay(string content);

        /// <summary>
        /// Sets the Meldavel2dMapping settings
        /// </summary>
        void SetMeldavelMappingSettingsRequest(string content);

        /// <summary>
        /// Sets the map planes request
        /// </summary>
        void SetMapPlanesRequest(string body);

        /// <summary>
        /// Gets the map planes request
        /// </summary>        
        PlanesSPLOptionsDTO GetMapPlanesRequest();

        /// <summary>
        /// Cancels a new or update Meldavel2dMapping trigger operation which is calculated by FE in MELDAVEL2DMapping mode
        /// </summary>
        void CancelMeldavelMapping();
        /// <summary>
        /// Clears the Meldavel2dMapping
        /// </summary>
        void ClearMeldavelMapping();

        /// <summary>
        /// resets the delay values
        /// </summary>
        void ResetDelay(int coverageAngle);

        /// <summary>
        /// Gets the coverage angle.
        /// </summary>
        int GetCoverageAngle(string meldavelSystemGroupId);
    }
}
