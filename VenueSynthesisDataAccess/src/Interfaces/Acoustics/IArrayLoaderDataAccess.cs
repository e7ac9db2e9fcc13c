using System;
using System.Collections.Generic;

using PredictionDTO.AcousticsDTO;

using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Ucf;
using CommonSgfEnums;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    /// <summary>
    /// Reads and updates the locally held array data, filters, cabinet gains and delays, and master
    /// bypass state, all keyed by array id.
    /// </summary>
    public interface IArrayLoaderDataAccess
    {
        /// <summary>
        /// Get array data from local.
        /// </summary>
        /// <returns>NewAceArraysDto</returns>
        NewAceArraysDto GetArraysDataFromLocal();

       
        /// <summary>
        /// Get array from local for given array ids
        /// </summary>
        /// <param name="arrayIds">array Ids</param>
        /// <returns>NewAceArraysDto</returns>
        NewAceArraysDto GetArraysDataFromLocal(IEnumerable<string> arrayIds);


        /// <summary>
        /// Gets the aces arraysdto by verifying if the master bypass is true
        /// </summary>
        /// <param name="arrayIds"></param>
        /// <returns></returns>
        NewAceArraysDto GetArraysDataFromLocalWithMasterBypassCheck(IEnumerable<string> arrayIds);


        /// <summary>
        /// Update arrays details in local.
        /// </summary>
        /// <param name="arraysDTO">NewAceArraysDto</param>
        void UpdateArraysData(NewAceArraysDto arraysDTO, bool isFullUpdateRequired);

        /// <summary>
        /// Get System group limit indication in RMS, Peak, Impedance
        /// </summary>
        /// <param name="systemGroupArrayIds">Ids of array in system group</param>
        /// <returns>SystemGroupLimitIndicationDTO</returns>
        SystemGroupLimitIndicationDTO GetSystemGroupLimitIndication(IEnumerable<string> systemGroupArrayIds);

        /// <summary>
        /// Get system group array name.
        /// </summary>
        /// <param name="arrayId">Array ID</param>
        /// <returns>Array name</returns>
        string GetSystemGroupArrayName(string arrayId);

        /// <summary>
        /// Get arrays from visible system groups.
        /// </summary>
        Dictionary<string, IEnumerable<string>> GetArraysFromVisibleSystemGroups();

        /// <summary>
        /// Get array ids of all arrays in visible SGs.
        /// </summary>
        List<string> GetArrayIdsFromVisibleSystemGroups();

        /// <summary>
        /// Get valid system group ids.
        /// </summary>
        Dictionary<string, bool> GetValidVisibleSystemGroupIdsForEase();

        /// <summary>
        /// Clear Array DTO collection in local.
        /// </summary>
        void ClearLocalArrayDTOCollection();

        /// <summary>
        /// Delete givem arrays in Array DTO collection in local.
        /// </summary>
        /// <param name="arrayIds">System group array ids</param>
        void DeleteArrayIdsInLocalArrayDTOCollection(List<string> arrayIds);

        /// <summary>
        /// Update array model collection in local.
        /// </summary>
        /// <param name="arraysDTO">Collection of ArrayDTO</param>
        void UpdateLocalArrayDTOCollection(NewAceArraysDto arraysDTO);


        /// <summary> Updates the Unitlevels, SuggestedOptPad, OutputCompressionVoltage, AccumulatedWeightedSpl,Headroom
        /// 
        /// </summary>
        /// <param name="loadArraysAceOutput"></param>
        void EnrichLocalArrayDtoWithAceOutput(IEnumerable<NewLoadArraysAceOutput> loadArraysAceOutput);
        
        /// <summary>
        /// Update Lock of delay.
        /// </summary>
        /// <param name="systemGroupArrayIds">Array IDs</param>
        /// <param name="isDelayLocked">Lock value</param>
        void UpdateLockDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, bool isDelayLocked);

        /// <summary>
        /// Update delay in local array DTO collection.
        /// </summary>
        /// <param name="systemGroupArrayIds">Array IDs</param>
        /// <param name="delay">Delay value</param>
        void UpdateDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double delay);

        /// <summary>
        /// Sets one gain value on every listed array.
        /// </summary>
        void UpdateGainInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double gain);
        #region ArrayFilters

        /// <summary>
        /// The filter getters below look an array up by its id.
        /// </summary>
        ArraySizeCompensation GetArraySizeCompensation(string id);
        Filter GetAtmosphericAbsorptionCompensation(string id);
        List<Filter> GetUserFilters(string id);
        FiltersArrayModel GetFiltersData(string arrayId);
        FiltersArrayModel GetFiltersDataClone(string arrayId);
        List<FiltersArrayModel> GetFiltersDataForAllArrays();
        void SaveFiltersData(List<FiltersArrayModel> filtersData);
        /// <summary>
        /// Takes a unique mechanical id, not a system group array id.
        /// </summary>
        ArrayType GetArrayType(string uniqueMechanicalId);
        AmplificationType GetAmplificationType(string id);
        #endregion
        #region Array Properties
        /// <summary>
        /// This method updates the filters to local dto collection
        /// </summary>
        /// <param name="ascFilter"></param>
        void UpdateFiltersInLocalArrayDTOCollection(List<ArraySizeCompensation> ascFilter);
        /// <summary>
        /// This method under loads the filters to local dto collection 
        /// </summary>
        /// <param name="galnelixFilters"></param>
        void UpdateFiltersInLocalArrayDTOCollection(List<Filter> galnelixFilters);
        #endregion
        /// <summary>
        /// Reset local array DTO collection with input DTO.
        /// </summary>
        /// <param name="arraysDTO">Arrays DTO</param>
        void ResetLocalArrayDTOOnUndoRedo(NewAceArraysDto arraysDTO);

        /// <summary>
        /// Sets one cabinet gain on the unit unitId in every linked loudspeaker.
        /// </summary>
        void UpdateCabinetGainInLocalArrayDTOCollection(List<string> linkedLoudspeakerIds, string unitId, double value);

        void UpdateCabinetGainForMeldavelInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetGain);

        void UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetGain);
        Dictionary<string, int> GetCgroups(string generatedLoudSpeakerId);
        void UpdateCabinetDelayInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetDelay);
        /// <summary>
        /// delays is expected to line up by index with systemGroupArrayIds.
        /// </summary>
        void UpdateCabinetDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, List<double> delays);

        void UpdateCabinetDelayForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetDelay);
        string GetPositionOrientation(string id);
        int GetNoOfSpeakers(string id);
        void UpdateCGInLocalArrayDTOCollection(List<string> linkedArrayIds);

        void UpdatePositionInLocalArrayDTOCollection(LoudSpeakerDTO systemGroupArray, bool useTopPosition);

        Dictionary<string, HeadroomModel> GetLimitIndicationDetails(string systemGroupArrayId);

        bool GetMasterBypassValueFromLocal(string arrayId);
        /// <summary>
        /// The bool result reports whether the stored value was set.
        /// </summary>
        bool UpdateMasterBypassInLocal(string arrayId, bool val);
        bool RemoveMasterBypassValueFromLocal(string arrayId);
        void RemoveMasterBypassValueFromLocal(List<string> arrayIds);
        void ClearMasterBypassValueFromLocal();
        /// <summary>
        /// Gives linkedSystemGroupArrayId the same master bypass value as systemGroupArrayId.
        /// </summary>
        void CopyMasterBypassValueInLocal(string systemGroupArrayId, string linkedSystemGroupArrayId);

        /// <summary>
        /// Master bypass is applied before the filters are returned, unlike GetFiltersData.
        /// </summary>
        FiltersArrayModel ConsiderMasterBypassAndGetFiltersData(string arrayId);
        List<PresetsAndCircuitGroup> GetPresetAndCircuitGroupUsingUniqueMechId(string uniqueMechanicalId);
    }
}
