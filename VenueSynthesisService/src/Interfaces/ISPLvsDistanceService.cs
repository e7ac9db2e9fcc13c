/*
 * Declares the SPL vs distance service. Its settings can be read globally or per array id, written
 * by frequency type, and turned into calculation input together with the frequencies that input
 * uses.
 */
using PredictionDTO.AcousticsDTO;
using Infrastructure;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for SPL vs Distance service
    /// </summary>
    public interface ISPLvsDistanceService
    {
        /// <summary>
        /// Besides the input, it returns the frequencies used through the out list.
        /// </summary>
        SPLvsDistanceAceInput GetAceInput(string systemGroupArrayId, out List<SplodFrequency> splodFrequencies);
        
        SPLvsDistanceSettingsDTO GetSplvsDistanceSettings();
       
        SPLvsDistanceSettingsDTO GetSplvsDistanceSettings(string systemGroupArrayId);
        
        /// <summary>
        /// Returns per-frequency output parameters, whereas SetSplvsDistanceSettings below returns
        /// nothing.
        /// </summary>
        List<SplodIndividualFrequnciesOutParams> SetSplvsDistanceSettingsByFrequencyTypeTransaction(SPLvsDistanceSettingsDTO splvsDistanceSettingsDTO);
        
        SPLvsDistanceSettingsDTO GetDefaultFrequenciesData();

        void SetSplvsDistanceSettings(SPLvsDistanceSettingsDTO splvsDistanceSettings);
        int GetFrequencyType(string systemGroupArrayId);
    }
}
