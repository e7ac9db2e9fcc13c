/*
 * Gives the service layer the array loader operations by forwarding each call to the injected
 * array loader data access, whose method names mirror these. Most methods pass their arguments and
 * results through unchanged. Two add behaviour of their own: UpdateArraysDataTransaction logs and
 * swallows exceptions, and the list overload of
 * UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection loops over the single-loudspeaker
 * overload. The cabinet gain overloads also route to different data-access methods depending on
 * their parameters.
 */
using System;
using System.Collections.Generic;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;
using PredictionDTO.AcousticsDTO;
using Utilities;
using PredictionDTO.Ucf;
using CommonSgfEnums;
using PredictionDTO.ArrayTemplate;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Keeps no state of its own beyond the data-access reference set in the constructor.
    /// </summary>
    public class NewArrayLoaderService : INewArrayLoaderService
    {
        private readonly IArrayLoaderDataAccess _arrayLoaderDataAccess;
        public NewArrayLoaderService(IArrayLoaderDataAccess arrayLoaderDataAccess)
        {
            _arrayLoaderDataAccess = arrayLoaderDataAccess;
        }

        public NewAceArraysDto GetArraysDataFromLocal(IEnumerable<string> arrayIds)
        {
            // Uses the data-access read that includes the master bypass check, rather than a plain
            // read of the local collection.
            var arrayDtos = _arrayLoaderDataAccess.GetArraysDataFromLocalWithMasterBypassCheck(arrayIds);
            return arrayDtos;
        }

        public SystemGroupLimitIndicationDTO GetSystemGroupLimitIndication(IEnumerable<string> systemGroupArrayIds)
        {
            return _arrayLoaderDataAccess.GetSystemGroupLimitIndication(systemGroupArrayIds);
        }

        /// <summary>
        /// Exceptions from the update are logged and swallowed, so the caller gets no signal that
        /// it failed. isFullUpdateRequired is passed through unchanged.
        /// </summary>
        public void UpdateArraysDataTransaction(NewAceArraysDto arrayinfo, bool isFullUpdateRequired)
        {
            try
            {
                _arrayLoaderDataAccess.UpdateArraysData(arrayinfo, isFullUpdateRequired);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Unlike DeleteArrayIdsInLocalArrayDTOCollection, this calls the data-access clear with no
        /// id filter.
        /// </summary>
        public void ClearArrayDTOCollection()
        {
            _arrayLoaderDataAccess.ClearLocalArrayDTOCollection();
        }

        public void UpdateLocalArrayDTOCollection(NewAceArraysDto arraysDTO)
        {
            _arrayLoaderDataAccess.UpdateLocalArrayDTOCollection(arraysDTO);
        }

        /// <summary>
        /// Hands the ACE output for loaded arrays to the data access, which enriches the stored
        /// array DTOs with it.
        /// </summary>
        public void EnrichLocalArrayDtoWithAceOutput(IEnumerable<NewLoadArraysAceOutput> loadArraysAceOutput)
        {
            _arrayLoaderDataAccess.EnrichLocalArrayDtoWithAceOutput(loadArraysAceOutput);
        }

        public void DeleteArrayIdsInLocalArrayDTOCollection(List<string> arrayIds)
        {
            _arrayLoaderDataAccess.DeleteArrayIdsInLocalArrayDTOCollection(arrayIds);
        }

        /// <summary>
        /// The lock, delay and gain updates here each take one value for the whole id list rather
        /// than one value per id.
        /// </summary>
        public void UpdateLockDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, bool isDelayLocked)
        {
            _arrayLoaderDataAccess.UpdateLockDelayInLocalArrayDTOCollection(systemGroupArrayIds, isDelayLocked);
        }

        public void UpdateDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double delay)
        {
            _arrayLoaderDataAccess.UpdateDelayInLocalArrayDTOCollection(systemGroupArrayIds, delay);
        }

        public void UpdateGainInLocalArrayDTOCollection(List<string> systemGroupArrayIds, double gain)
        {
            _arrayLoaderDataAccess.UpdateGainInLocalArrayDTOCollection(systemGroupArrayIds, gain);
        }

        /// <summary>
        /// Filter data is read for all arrays at once and saved back as a whole list through
        /// SaveFiltersData.
        /// </summary>
        public List<FiltersArrayModel> GetFiltersDataForAllArrays()
        {
            return _arrayLoaderDataAccess.GetFiltersDataForAllArrays();
        }

        public void SaveFiltersData(List<FiltersArrayModel> filtersData)
        {
            _arrayLoaderDataAccess.SaveFiltersData(filtersData);
        }

        /// <summary>
        /// Gets the amplification type based on id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Amplification Type.</returns>
        public AmplificationType GetAmplificationType(string id)
        {
            return _arrayLoaderDataAccess.GetAmplificationType(id);
        }

        public void ResetLocalArrayDTOOnUndoRedo(NewAceArraysDto arraysDTO)
        {
            _arrayLoaderDataAccess.ResetLocalArrayDTOOnUndoRedo(arraysDTO);
        }

        /// <summary>
        /// The two overloads reach different data-access methods. This id-list form calls the
        /// general cabinet gain update, while the single-loudspeaker form below calls the
        /// MELDAVEL-specific one.
        /// </summary>
        public void UpdateCabinetGainInLocalArrayDTOCollection(List<string> linkedLoudspeakerIds, string unitId, double value)
        {
            _arrayLoaderDataAccess.UpdateCabinetGainInLocalArrayDTOCollection(linkedLoudspeakerIds, unitId, value);
        }

        public void UpdateCabinetGainInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetGain)
        {
            _arrayLoaderDataAccess.UpdateCabinetGainForMeldavelInLocalArrayDTOCollection(loudspeakerId, unitId, cabinetGain);
        }

        public void UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetGain)
        {
            _arrayLoaderDataAccess.UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(loudspeakerId, cabinetGain);
        }

        /// <summary>
        /// Applies the same gain to each loudspeaker in turn through the single-id overload. An
        /// empty list does nothing, a null list throws from foreach, and a duplicated id is updated
        /// twice with the same value.
        /// </summary>
        public void UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(List<string> loudspeakerIds, double cabinetGain)
        {
            foreach(var loudspeakerId in loudspeakerIds)
            {
                this.UpdateCabinetGainForAllUnitsInLocalArrayDTOCollection(loudspeakerId, cabinetGain);
            }
        }

        public void UpdateCabinetDelayInLocalArrayDTOCollection(string loudspeakerId, string unitId, double cabinetDelay)
        {
            _arrayLoaderDataAccess.UpdateCabinetDelayInLocalArrayDTOCollection(loudspeakerId, unitId, cabinetDelay);
        }

        /// <summary>
        /// Unlike the single-id overload, this passes an id list and a delay list together, and how
        /// they pair up is left to the data access.
        /// </summary>
        public void UpdateCabinetDelayInLocalArrayDTOCollection(List<string> systemGroupArrayIds, List<double> delays)
        {
            _arrayLoaderDataAccess.UpdateCabinetDelayInLocalArrayDTOCollection(systemGroupArrayIds, delays);
        }

        public void UpdateCabinetDelayForAllUnitsInLocalArrayDTOCollection(string loudspeakerId, double cabinetDelay)
        {
            _arrayLoaderDataAccess.UpdateCabinetDelayForAllUnitsInLocalArrayDTOCollection(loudspeakerId, cabinetDelay);
        }

        public void UpdateCGInLocalArrayDTOCollection(List<string> linkedArrayIds)
        {
            _arrayLoaderDataAccess.UpdateCGInLocalArrayDTOCollection(linkedArrayIds);
        }

        /// <summary>
        /// To update position in local array dto collection.
        /// </summary>
        /// <param name="systemGroupArray">System group array.</param>
        /// <param name="useTopPosition">True if top position is to be applied else false.</param>
        public void UpdatePositionInLocalArrayDTOCollection(LoudSpeakerDTO systemGroupArray, bool useTopPosition)
        {
            _arrayLoaderDataAccess.UpdatePositionInLocalArrayDTOCollection(systemGroupArray, useTopPosition);
        }

        /// <summary>
        /// Gets the details for headroom calculation
        /// </summary>
        /// <param name="systemGroupArrayId">system group array id.</param>
        /// <returns>Headroom details.</returns>
        public Dictionary<string, HeadroomModel> GetLimitIndicationDetails(string systemGroupArrayId)
        {
            return _arrayLoaderDataAccess.GetLimitIndicationDetails(systemGroupArrayId);
        }

        /// <summary>
        /// The master bypass methods read, set, remove, clear and copy values through the data
        /// access, and their bool results are passed back unchanged.
        /// </summary>
        public bool GetMasterBypassValueFromLocal(string arrayId)
        {
            return _arrayLoaderDataAccess.GetMasterBypassValueFromLocal(arrayId);
        }

        public bool UpdateMasterBypassInLocal(string arrayId, bool value)
        {
            return _arrayLoaderDataAccess.UpdateMasterBypassInLocal(arrayId, value);
        }

        public bool RemoveMasterBypassValueFromLocal(string arrayId)
        {
            return _arrayLoaderDataAccess.RemoveMasterBypassValueFromLocal(arrayId);
        }

        /// <summary>
        /// This list form of the removal returns nothing, unlike the single-id form above.
        /// </summary>
        public void RemoveMasterBypassValueFromLocal(List<string> arrayIds)
        {
            _arrayLoaderDataAccess.RemoveMasterBypassValueFromLocal(arrayIds);
        }

        public void ClearMasterBypassValueFromLocal()
        {
            _arrayLoaderDataAccess.ClearMasterBypassValueFromLocal();
        }
        
        /// <summary>
        /// Copy the master bypass value for pre-defined system group ID to the new array.
        /// </summary>
        /// <param name="systemGroupArrayId">system group ID.</param>
        /// <param name="linkedSystemGroupArrayId">copy of system group id.</param>
        public void CopyMasterBypassValueInLocal(string systemGroupArrayId, string linkedSystemGroupArrayId)
        {
            _arrayLoaderDataAccess.CopyMasterBypassValueInLocal(systemGroupArrayId, linkedSystemGroupArrayId);
        }
    }
}
