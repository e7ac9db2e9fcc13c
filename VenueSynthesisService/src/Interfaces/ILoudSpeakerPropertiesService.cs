using PredictionDTO.Mechanics;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Property;
using PredictionSystems;
using static Utilities.StatusCheck;
using CommonSgfEnums;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Interface for handling loudspeaker group property updates.
/// </summary>
public interface ILoudSpeakerPropertiesService
{
    /// <summary>
    /// Transaction function for loudspeaker settings property change.
    /// </summary>
    /// <param name="systemGroupArrayId">system group array id</param>
    /// <param name="property">changed property</param>
    /// <param name="loudSpeakerPropertyUpdateOutParam">Passes out variables that holds info about the acoustic repetition and data required</param>
    Status PropertyChangedTransaction(string systemGroupArrayId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam);

    /// <summary>
    /// Returns the cabinet level gain after applying gainOffset.
    /// </summary>
    /// <param name="acousticUnits">List of acoustic units.</param>
    /// <param name="unitRelativeResponseDTOs">UnitRelativeResponseDTO.</param>
    /// <param name="index">The index.</param>
    /// <returns>Gain of the cabinet.</returns>
    PropertyDataModel GetCabinetGain(List<AcousticUnitModel> acousticUnits, List<UnitRelativeResponseDTO> unitRelativeResponseDTOs, int index);

    /// <summary>
    /// Adds mechanical units for cabinet section.
    /// </summary>
    /// <param name="acousticUnits"> acoustic units. </param>
    /// <param name="mechanicalUnits"> mechanical units. </param>
    /// <param name="arrayAcousticUnits"> array acoustic units. </param>
    /// <param name="arrayId"> array id. </param>
    /// <param name="isSuspendedorPointSource"> is the array suspended or point source. </param>
    void AddMechanicalUnitsForCabinetSection(List<AcousticUnitModel> acousticUnits, List<MechanicalUnitModel> mechanicalUnits, List<ArrayAcousticUnit> arrayAcousticUnits, string arrayId, bool isSuspendedorPointSource);

    /// <summary>
    /// Gets the array data for the front end.
    /// </summary>
    /// <param name="systemGroupArrayIds">The system group array ids.</param>
    /// <returns>The array data.</returns>
    ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds);

    /// <summary>
    /// To get the system group array id.
    /// </summary>
    /// <param name="systemGroupArrayId">System group Id.</param>
    /// <returns>array id.</returns>
    string GetSystemGroupId(string systemGroupArrayId);

    /// <summary>
    /// To remove probes from an array.
    /// </summary>
    /// <param name="systemGroupArrayIds">list pf system group arrayIds.</param>
    void RemoveProbesTransaction(List<string> systemGroupArrayIds);

    /// <summary>
    /// To get system group level data.
    /// </summary>
    /// <param name="systemGroupArrayId">in any of the form SGId/Loudspeaker/Loudspeaker.0 or <SGId>/Loudspeaker/Loudspeaker.0/Loudspeaker.0</param>
    /// <returns>all arrays under the given group.</returns>
    List<SystemGroupDTO> GetSystemGroups(string systemGroupArrayId);

    /// <summary>
    /// Handles cabinet count update based on infill changes in the array.
    /// </summary>
    /// <param name="systemGroupArrayId">current system group array id</param>
    /// <param name="propertyValue">new ccabinet count</param>
    /// <param name="impactedSystemGroupArrayIds">list of impacted system group array ids</param>
    /// <returns>state</returns>
    Status HandleCabinetCountUpdate(string systemGroupArrayId, string propertyValue, List<string> impactedSystemGroupArrayIds);
}
