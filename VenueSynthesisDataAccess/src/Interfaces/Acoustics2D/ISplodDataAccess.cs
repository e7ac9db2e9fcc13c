/*
 * Declares SPL-versus-distance settings per array: frequency range, individual frequencies,
 * frequency type, removal and clearing.
 */
using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

using SplodIndividualFrequnciesOutParams = Infrastructure.SplodIndividualFrequnciesOutParams;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics2D
{
    public interface ISplodDataAccess
    {
        void ClarSplodData();

        void SetFrequencyRangeSettings(SPLvsDistanceSettingsBase splvsDistanceSettingsBase);

        void RemoveSplvsDistanceSettings(string systemGroupArrayId);

        /// <summary>
        /// Returns a list of the out-parameter type aliased from Infrastructure above.
        /// </summary>
        List<SplodIndividualFrequnciesOutParams> SetInduvidualFrequencySettings(SPLvsDistanceSettingsDTO splvsDistanceSettingsDTO);

        void SetSplvsDistanceSettings(SPLvsDistanceSettingsDTO splvsDistanceSettings);

        List<SPLvsDistanceSettingsDTO> GetSplvsDistanceSettings();

        /// <summary>
        /// Overloaded: keyed by array id it returns one DTO, and without a key it returns a list.
        /// </summary>
        SPLvsDistanceSettingsDTO GetSplvsDistanceSettings(string systemGroupArrayId);

        int GetFrequencyType(string systemGroupArrayId);

    }
}
