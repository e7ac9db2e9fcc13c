using PredictionDTO.ArrayTemplate;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Interface for handling loudspeaker position property updates.
/// </summary>
public interface ILoudSpeakerPositionPropertyService : ILoudSpeakerGroupPropertyProcessor
{
    /// <summary>
    /// Handles V-angle property change for loudspeaker group and subsequently to all the applicable arrays.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    /// <param name="systemGroupArrayId">system group array id.</param>
    /// <param name="propertyValue">V-angle value (use 'I' in string for Use Focus Point mode).</param>
    /// <returns>array impacted ids after change occured.</returns>
    List<string> HandleVAngleChange(string systemGroupId, string systemGroupArrayId, string propertyValue);

    /// <summary>
    /// Update the position of all the loudspeaker arrays of a group.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    void UpdateGroupPosition(string systemGroupId);

    /// <summary>
    /// Handle changes in delay for system group array and subsequent impacted arrays.
    /// </summary>
    /// <param name="systemGroupArrayId">system group array id.</param>
    /// <param name="propertyValue">delay value.</param>
    /// <returns>list of impacted system group array ids.</returns>
    List<string> HandleDelayChange(string systemGroupArrayId, string propertyValue);

    /// <summary>
    /// To handle lock delay change in a SGA.
    /// </summary>
    /// <param name="systemGroupArrayId">SGA id.</param>
    /// <param name="propertyValue">lock delay value.</param>
    /// <returns>impacted SGA ids.</returns>
    List<string> HandleLockDelayChange(string systemGroupArrayId, string propertyValue);

    /// <summary>
    /// To spread arrays of a group or a linked group based on group properties and position top or bottom properties.
    /// </summary>
    /// <param name="systemGroup">system group.</param>
    /// <param name="useTopPosition">whether to use top position or bottom position.</param>
    /// <returns>list of impacted SGAs.</returns>
    List<string> ApplyOriginalGroupCenterPosition(SystemGroupDTO systemGroup, bool useTopPosition);

    /// <summary>
    /// To spread arrays of a group or a linked group based on group properties and position top or bottom properties.
    /// </summary>
    /// <param name="systemGroup">system group.</param>
    /// <param name="useTopPosition">whether to use top position or bottom position.</param>
    /// <returns>list of impacted SGAs.</returns>
    List<string> ApplyOriginalGroupCenterPositionOnDeletion(SystemGroupDTO systemGroup, bool useTopPosition);

    /// <summary>
    /// Copy data to just symmetricalArray Id when symmetry on.
    /// </summary>
    /// <param name="systemGroup">systemGroup.</param>
    /// <param name="impactedArrayIds">impactedArrayIds.</param>
    void CopyDataToSymmetricalArray(SystemGroupDTO systemGroup, List<string> impactedArrayIds);

    /// <summary>
    /// Gets the arrays of the given system group in order.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    /// <returns>ordered system group arrays.</returns>
    List<LoudSpeakerDTO> GetSystemGroupArraysInOrder(string systemGroupId);

    /// <summary>
    /// To copy rigging data to SGA from previous PGA from the mechanical data.
    /// </summary>
    /// <param name="lastAddedArrayMechId">last added array mechanical id.</param>
    /// <param name="newArrayMechId">new array mechanical Id.</param>
    void CopyAndUpdateRiggingData(string lastAddedArrayMechId, string newArrayMechId);

    /// <summary>
    /// To delete any mechanical data of the SGA which is not required.
    /// </summary>
    /// <param name="existingUniqueMechanicalIds">existing unique mechanical Ids.</param>
    /// <param name="systemGroupId">system group Id.</param>
    /// <param name="useIntersect">true if you want to use Intersection on list.</param>
    void DeleteRedundantMechanicalData(List<string> existingUniqueMechanicalIds, string systemGroupId, bool useIntersect = false);

    /// <summary>
    /// Copying to duplicated array based on group properties of the SGA.
    /// </summary>
    /// <param name="systemGroup">system group.</param>
    /// <param name="newSystemGroupId">new system group Id.</param>
    /// <param name="isMirrorFlow">is mirror flow or not.</param>
    void CopyDataToDuplicatedArray(SystemGroupDTO systemGroup, string newSystemGroupId, bool isMirrorFlow = false);

    /// <summary>
    /// To handle scenarios with both symmetryOn and layoutsManual.
    /// Accepted only from vsg or vas when using linkedArray update.
    /// </summary>
    /// <param name="systemGroup">system group.</param>
    /// <param name="useTopPosition">top/bottom position.</param>
    /// <returns>impacted SGAs.</returns>
    List<string> HandleSymmetryOnAndLayoutManual(SystemGroupDTO systemGroup, bool useTopPosition);

    /// <summary>
    /// Updates mechanical arrayModel id to saved states.
    /// </summary>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    void UpdateMechanicalArrayId(string uniqueMechanicalId);

    /// <summary>
    /// Gets the LoudSpeakerDTO for array Ids.
    /// </summary>
    /// <param name="systemGroupArrayIds">systemGroupArrayIds.</param>
    /// <returns>LoudSpeakerDTOs.</returns>
    List<LoudSpeakerDTO> GetSystemGroupArrays(IEnumerable<string> systemGroupArrayIds);

    /// <summary>
    /// Handle Orientation angle change in GS and Point source.
    /// </summary>
    /// <param name="systemGroupId">systemGroupId.</param>
    /// <param name="angle">orientation angle.</param>
    void HandleOrientationAngleChange(string systemGroupId, string angle);

    /// <summary>
    /// To update xyz properties on 0 orientation angle.
    /// </summary>
    /// <param name="orientationAngle">orientation angle.</param>
    /// <param name="systemGroupArray"> particular system group array. </param>
    void UpdateXYZPositionOnZeroGroupRotation(int orientationAngle, LoudSpeakerDTO systemGroupArray);

    /// <summary>
    /// To handle orientation pre-processing in order to make the angle 0 from rotation switch of 90 degrees.
    /// </summary>
    /// <param name="systemGroup">systemGroup.</param>
    /// <param name="orientationAngle">orientationAngle.</param>
    /// <param name="isOrientationUpdateRequired">isOrientation update required. </param>
    void HandleOrientationPreProcessing(SystemGroupDTO systemGroup, out int orientationAngle, out bool isOrientationUpdateRequired);

    /// <summary>
    /// To handle orientation angle post-processing in order to make the orientation 90 degress on the rotation switch.
    /// </summary>
    /// <param name="systemGroup">systemGroup.</param>
    /// <param name="orientationAngle">orientationAngle.</param>
    /// <param name="isOrientationUpdateRequired">isOrientation update required. </param>
    void HandleOrientationPostProcessing(SystemGroupDTO systemGroup, int orientationAngle, bool isOrientationUpdateRequired);

    /// <summary>
    /// To handle the zPostion based on the nearest grid and spacing gird.
    /// </summary>
    /// <param name="assetId">assetId.</param>
    /// <param name="property"> keyvalue indicating upper/lower/zPosition value. </param>
    void HandleZPosition(string assetId, KeyValuePair<string, string> property);

    /// <summary>
    /// To handle the GZPosition based on delta of the grid.
    /// </summary>
    /// <param name="systemGroupId">systemGroupId.</param>
    /// <param name="property"> keyvalue indicating upper/lower/zPosition value. </param>
    void HandleGroupZPosition(string systemGroupId, KeyValuePair<string, string> property);

    /// <summary>
    /// Handle R-angle change for the system group.
    /// </summary>
    /// <param name="systemGroupId">systemGroup.</param>
    /// <param name="systemGroupArrayId">systemGroupArrayId.</param>
    /// <param name="propertyValue">property value.</param>
    /// <returns>impacted arrays.</returns>
    List<string> HandleRAngleChange(string systemGroupId, string systemGroupArrayId, string propertyValue);
}
