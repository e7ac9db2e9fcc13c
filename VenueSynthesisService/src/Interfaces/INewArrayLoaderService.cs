/*
 * Declares the array loader, which works on a local collection of array DTOs. That collection can
 * be read, updated field by field (lock delay, delay, gain, cabinet gain and delay, CG, position),
 * enriched with load output and cleared. A separate local store of master bypass values, keyed by
 * array id, has its own get, update, remove, clear and copy members.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Ucf;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for NewArrayLoaderService Service class
    /// </summary>
    public interface INewArrayLoaderService
    {
        /// <summary>
        /// Reads from the local collection. INewArrayLoaderCommonService.GetInputForLoadArray takes
        /// the same kind of id list but builds load input instead.
        /// </summary>
        public NewAceArraysDto GetArraysDataFromLocal(IEnumerable<string> arrayIds);
        /// <summary>
        /// isFullUpdateRequired defaults to false, so callers must ask explicitly for a full
        /// update.
        /// </summary>
        public void UpdateArraysDataTransaction(NewAceArraysDto arrayinfo, bool isFullUpdateRequired = false);

        /// <summary>
        /// Get system group limit indication
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        /// <returns></returns>
        public SystemGroupLimitIndicationDTO GetSystemGroupLimitIndication(IEnumerable<string> systemGroupArrayIds);


        public void ClearArrayDTOCollection();
        public void UpdateLocalArrayDTOCollection(NewAceArraysDto arraysDTO);
        public void DeleteArrayIdsInLocalArrayDTOCollection(List<string> arrayIds);
        /// <summary>
        /// This method and the two delay and gain updates below each apply one value to every
        /// listed array id.
        /// </summary>
        public void UpdateLockDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, bool isDelayLocked);

        public void UpdateDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double delay);

        public void UpdateGainInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double gain);

        public List<FiltersArrayModel> GetFiltersDataForAllArrays();

        public void SaveFiltersData(List<FiltersArrayModel> filtersData);

        public CommonSgfEnums.AmplificationType GetAmplificationType(string id);

        public void EnrichLocalArrayDtoWithAceOutput(IEnumerable<NewLoadArraysAceOutput> loadArraysAceOutput);

        public void ResetLocalArrayDTOOnUndoRedo(NewAceArraysDto arraysDTO);

        #region CabinetGain

        public void UpdateCabinetGainInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetGain);
        /// <summary>
        /// Overload for several linked loudspeakers that share one unit id and one value.
        /// </summary>
        public void UpdateCabinetGainInLocalArrayDTOCollection(List<string> linkedLoudspeakerIds, string unitId, double value);
        public void UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetGain);
        public void UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(List<string> loudspeakerIds, double cabinetGain);

        #endregion CabinetGain

        #region CabinetDelay

        public void UpdateCabinetDelayInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetDelay);
        /// <summary>
        /// Takes a list of delays alongside the list of array ids, instead of the single value used
        /// by the other cabinet delay overloads.
        /// </summary>
        public void UpdateCabinetDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, List<double> delays);
        public void UpdateCabinetDelayForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetDelay);

        #endregion CabinetDelay

        #region CG

        void UpdateCGInLocalArrayDTOCollection(List<string> linkedArrayIds);

        #endregion CG

        #region Position

        void UpdatePositionInLocalArrayDTOCollection(PredictionDTO.ArrayTemplate.LoudSpeakerDTO systemGroupArray, bool useTopPosition);

        #endregion Position

        Dictionary<string, HeadroomModel> GetLimitIndicationDetails(string systemGroupArrayId);

        bool GetMasterBypassValueFromLocal(string arrayId);
        bool UpdateMasterBypassInLocal(string arrayId, bool value);

        /// <summary>
        /// This single-id remove returns a bool, while the list overload below returns void.
        /// </summary>
        bool RemoveMasterBypassValueFromLocal(string arrayId);

        public void ClearMasterBypassValueFromLocal();

        public void RemoveMasterBypassValueFromLocal(List<string> arrayIds);

        /// <summary>
        /// Copies the stored bypass value from one array id to a linked array id.
        /// </summary>
        public void CopyMasterBypassValueInLocal(string systemGroupArrayId, string linkedSystemGroupArrayId);
    }
}
