using PredictionDTO.ArrayTemplate;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Property;
using static Utilities.StatusCheck;
using CommonSgfEnums;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents the interface for managing loudspeaker group properties.
/// </summary>
public interface ILoudSpeakerGroupPropertiesService
{
    /// <summary>
    /// Retrieves the details of a system group array.
    /// </summary>
    /// <param name="systemGroupId">The ID of the system group.</param>
    /// <param name="unitConversionRequired">unit conversion required or not</param>
    /// <param name="loudSpeakersData">loudspeaker data</param>
    /// <returns>SystemGroupPropertiesModel</returns>
    SystemGroupPropertiesModel GetSystemGroupArrayDetails(string systemGroupId, bool unitConversionRequired, out List<LoudSpeakerDTO> loudSpeakersData);

    /// <summary>
    /// Transaction function for loudspeaker settings property change. group level inputs.
    /// </summary>
    /// <param name="systemGroupId">system group id</param>
    /// <param name="property">changed property</param>
    /// <param name="loudSpeakerPropertyUpdateOutParam">Passes out variables that holds info about the acoustic repetition and data required</param>
    Status PropertyChangedTransaction(string systemGroupId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam);

    /// <summary>
    /// To get system group level data.
    /// </summary>
    /// <param name="assetId">in any of the form SGId/Loudspeaker/Loudspeaker.0 or <SGId>/Loudspeaker/Loudspeaker.0/Loudspeaker.0</param>
    /// <returns>System group details of the system-group of the array id</returns>
    List<SystemGroupDTO> GetSystemGroups(string assetId);

    /// <summary>
    /// To get particular group information of Arrays.
    /// </summary>
    /// <param name="systemGroupArrayIds">list of SystemGroup</param>
    /// <returns>The array Data</returns>
    ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds);

    /// <summary>
    /// Checks if its possible to make changes to the array or not based on linked arrays.
    /// </summary>
    /// <param name="subSection">Sub section of the array update.</param>
    /// <param name="systemGroupArrayId">array id whose placeholder is reset.</param>
    /// <returns>true not allow else allowed.</returns>
    bool IsArrayUpdateAllowed(string subSection, string systemGroupArrayId);

    /// <summary>
    /// To get the linked array Ids of an array.
    /// </summary>
    /// <param name="systemGroupArrayId">System Group array Id.</param>
    /// <returns>List of array Ids.</returns>
    List<string> GetLinkedArrayIdsBasedOnSymmetry(string systemGroupArrayId);

    /// <summary>
    /// To get all array Ids from the group.
    /// </summary>
    /// <param name="systemGroupArrayId">system group array Id.</param>
    /// <returns>All array Id if the group.</returns>
    List<string> GetAllArrayIdsInSystemGroup(string systemGroupArrayId);

    /// <summary>
    /// To remove probes from an array.
    /// </summary>
    /// <param name="systemGroupArrayIds">list pf system group arrayIds.</param>
    void RemoveProbesTransaction(List<string> systemGroupArrayIds);

    /// <summary>
    /// Update the array Ids if changed otherwise it returns the assetId.
    /// </summary>
    /// <param name="assetId">asset id.</param>
    /// <param name="loudSpeakerPropertyUpdateOutParam">array count update information.</param>
    /// <param name="systemGroupId">system group id.</param>
    /// <returns>systemGroup ArrayId or modified array Id.</returns>
    string GetAssetIdOnArrayCountChange(string assetId, LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam, string systemGroupId);

    /// <summary>
    /// Update arrays positions if edge to edge spacing method is selected and updates impacted arrays.
    /// </summary>
    /// <param name="assetId">asset Id.</param>
    /// <param name="propertyKey">The property key.</param>
    void UpdateArrayPositionsIfEdgeToEdgeSpacingSelected(string assetId, string propertyKey);

    /// <summary>
    /// To update cabinet states on circuit change.
    /// </summary>
    /// <param name="systemGroupArrayIds">systemGroupArrayIds.</param>
    /// <returns>cabinetResponse, arrayResponse and soloResponse.</returns>
    (List<CabinetOperationsResponse> muteAndSoloResponses, List<CabinetColorResponse> colorResponses, SoloResponse arrayGroupMuteStateChanges) UpdateCabinetStatesOnCircuitChange(List<string> systemGroupArrayIds);

    /// <summary>
    /// To calculate array group mute state changes.
    /// </summary>
    /// <param name="systemGroupArrayIds">systemGroupArrayIds.</param>
    /// <returns>Soloresponse.</returns>
    SoloResponse CalculateArrayGroupMuteStates(List<string> systemGroupArrayIds);

    /// <summary>
    /// To validate and reset arraygroup solo if present.
    /// </summary>
    /// <param name="arrayGroupMuteStateChanges">arrayGroupMuteStates.</param>
    /// <returns>bool.</returns>
    bool ValidateAndResetArrayGroupSolo(SoloResponse arrayGroupMuteStateChanges);

    /// <summary>
    /// To validate and reset global cabinet soloes if present.
    /// </summary>
    /// <param name="muteAndSoloResponses">outputResponses.</param>
    void ValidateAndResetGlobalCabinetSolo(List<CabinetOperationsResponse> muteAndSoloResponses);
}
