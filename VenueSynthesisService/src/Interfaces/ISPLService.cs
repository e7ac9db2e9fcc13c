using PredictionDTO.AcousticsDTO;
using Utilities;
using Infrastructure;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for system mapping service
    /// </summary>
    public interface ISPLService
    {
        //To update Mapping
        void SetMappingTransaction(SPLMappingDTO splMappingDTO);

        //To get Mapping
        SPLMappingDTO GetMapping(bool isMeldavel);

        /// <summary>
        /// Puts SPL settings back to their default values.
        /// </summary>
        void ResetSPLSettings();

        //To update Mode
        void SetActiveModeTransaction(string activeMode);

        //To update Is SPL mapping done
        void SetIsMappedTransaction(SPLMappingDTO splMapping, out SPLEventArgs splEventArgs);

        //To update Active SystemGroup
        void SetActiveSystemGroupArrayId(string systemGroupArrayId);

        //To get Active SystemGroup
        string GetActiveSystemGroupArrayId();

        //To get Is SPL mapping done
        bool GetIsMapped();

        //To get Active Tab
        string GetActiveTab();

        //To get Active Mode
        string GetActiveMode();

        /// <summary>
        /// The trigger decides which SPL settings are sent to the calculation.
        /// </summary>
        SPLSettingsACE GetSPLSettingsACE(DirectSPLTrigger directSPLTrigger);

        /// <summary>
        /// Turns ray shadowing on or off in the SPL settings.
        /// </summary>
        void SetRayShadowing(bool value);
    }
}
