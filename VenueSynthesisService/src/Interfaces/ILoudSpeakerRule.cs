using PredictionDTO.ArrayTemplate;
using PredictionDTO.Property;
using PredictionSystems;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Interface for handling loudspeaker symmetry related changes.
/// </summary>
public interface ILoudSpeakerRule
{
    /// <summary>
    /// To get the inside/out selection.
    /// </summary>
    /// <param name="assetId">asset Id.</param>
    /// <returns>true/false.</returns>
    bool IsInsideOut(string assetId);

    /// <summary>
    /// To get whether array rotation is set to auto.
    /// </summary>
    /// <param name="assetId">asset Id.</param>
    /// <returns>yes/no.</returns>
    bool IsMethodAuto(string assetId);

    /// <summary>
    /// To get the linked array id for an array, if there is no linked array returns empty string.
    /// </summary>
    /// <param name="systemGroupArrayId">system group array Id.</param>
    /// <returns>empty string or linked array Id.</returns>
    string GetLinkedArrayId(string systemGroupArrayId);

    /// <summary>
    /// To get only one linked array id for an array, if there is no linked array returns empty string.
    /// </summary>
    /// <param name="systemGroupArrayId">system group array Id.</param>
    /// <returns>empty string or linked array Id.</returns>
    string GetOnlyLinkedArrayId(string systemGroupArrayId);

    /// <summary>
    /// To get the dictionary of the linked arrays, if there is linked array for an array Id.
    /// </summary>
    /// <param name="systemGroupArrayIds">system group array Ids.</param>
    /// <returns>dictionary with array key.</returns>
    /// <exception cref="Exception">throws exception.</exception>
    Dictionary<string, string> GetLinkedArrayIds(List<string> systemGroupArrayIds);

    /// <summary>
    /// To get the linked array Ids of an array, if there is linked array for an array Id.
    /// </summary>
    /// <param name="systemGroupArrayId">system group array Id.</param>
    /// <returns>linked array Ids.</returns>
    List<string> GetLinkedArrayIdsBasedOnSymmetry(string systemGroupArrayId);

    /// <summary>
    /// Gets the output parameters to be used while updating properties.
    /// </summary>
    /// <param name="assetId">asset Id.</param>
    /// <param name="property">property key and arrayId(if required).</param>
    /// <param name="loudSpeakerPropertyUpdateOutParam">returns the loudspeaker model output.</param>
    /// <exception cref="Exception">throws exception.</exception>
    void GetPropertyUpdateOutParam(string assetId, KeyValuePair<string, string> property, out LoudSpeakerPropertyUpdateOutParam loudSpeakerPropertyUpdateOutParam);

    /// <summary>
    /// Checks if its possible to make changes to the array or not based on linked arrays.
    /// </summary>
    /// <param name="subSection">Sub section of the array update.</param>
    /// <param name="systemGroupArrayId">array id whose placeholder is reset.</param>
    /// <returns>true not allow else allowed.</returns>
    bool IsArrayUpdateAllowed(string subSection, string systemGroupArrayId);

    /// <summary>
    /// Get first half of the SGA ids of the given system group.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    /// <returns>first half of the system group array ids.</returns>
    List<string> GetFirstHalfOfSystemGroupArrayIds(string systemGroupId);

    /// <summary>
    /// Gets the first array Id of the given system group.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    /// <returns>first array id.</returns>
    string GetFirstArrayIdInSystemGroup(string systemGroupId);

    /// <summary>
    /// Gets the first half of the SGA of the given system group.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    /// <returns>first half of the system group arrays.</returns>
    List<LoudSpeakerDTO> GetFirstHalfOfSystemGroupArrays(string systemGroupId);

    /// <summary>
    /// Gets the linked array ids based on inside out selection for the given system group.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    /// <returns>dictionary with system group array and linked array id.</returns>
    Dictionary<string, string> GetInsideOutSystemGroupArrayIds(string systemGroupId);

    /// <summary>
    /// To use the top position for an product line based on configuration.
    /// </summary>
    /// <param name="configuration">ArrayConfiguration.. </param>
    /// <returns>suspended or not. </returns>
    bool UseTopPosition(Configuration configuration);

    /// <summary>
    /// To know the vAngle group setting is applicable to the given ArrayConfiguration.
    /// </summary>
    /// <param name="configuration">ArrayConfiguration.. </param>
    /// <returns>suspended or not. </returns>
    bool IsVAngleSupportedSystem(Configuration configuration);

    /// <summary>
    /// Check if the particular arrayConfiguration supports DSP.
    /// </summary>
    /// <param name="configuration"> The configuration of product line. </param>
    /// <returns> true/false. </returns>
    bool IsDspSupported(Configuration configuration);

    /// <summary>
    /// To get the mechanical Id of the symmetrical unit's box.
    /// </summary>
    /// <param name="uniqueMechanicalId">unique mehcancial Id.</param>
    /// <param name="unitId">unitid.</param>
    /// <returns>symmetric unit mechanical Id.</returns>
    string GetSymmetricalUnitForMeldavel(string uniqueMechanicalId, string unitId);

    /// <summary>
    /// To get the relative Id of symmetricalUnit.
    /// </summary>
    /// <param name="uniqueMechanicalId">unique mehcancial Id.</param>
    /// <param name="unitId">unitid.</param>
    /// <returns>symmetric unit mechanical Id.</returns>
    string GetSymmetricalUnitRelativeForMeldavel(string uniqueMechanicalId, string unitId);
}
