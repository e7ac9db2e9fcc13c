/*
 * Gets, sets and resets delay spread SPL settings, and reports whether delay spread is
 * auto-calculated, using the same SPLSettingsDTO as direct SPL.
 */
using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IDelaySpreadDataAccess
    {
        SPLSettingsDTO GetDelaySpreadSettings();

        void SetDelaySpreadSettings(SPLSettingsDTO directSPLSettingsDTO);

        bool GetAutoCalculateForDelaySpread();

        void ResetDelaySpreadSplSettings();
    }
}
