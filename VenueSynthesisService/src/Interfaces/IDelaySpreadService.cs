using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// DelaySpread interface
    /// </summary>
    public interface IDelaySpreadService
    {
        /// <summary>
        /// Gets the DelaySpreadsettings
        /// </summary>
        /// <returns></returns>
        SPLSettingsDTO GetDelaySpreadSettings();

        /// <summary>
        /// Sets the DelaySpreadsettings
        /// </summary>
        /// <param name="directSPLSettingsDTO"></param>
        void SetDelaySpreadSettings(SPLSettingsDTO directSPLSettingsDTO);

        /// <summary>
        /// Gets the auto calculate.
        /// </summary>
        /// <returns></returns>
        bool GetAutoCalculate();
    }
}
