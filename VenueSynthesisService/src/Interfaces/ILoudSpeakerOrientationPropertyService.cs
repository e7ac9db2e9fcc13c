namespace VenueSynthesisService.Interfaces;

/// <summary>
/// To handle in-between orientation property updates.
/// </summary>
public interface ILoudSpeakerOrientationPropertyService
{
    /// <summary>
    /// Handles the Orientation angle change for the all the 6dof.
    /// </summary>
    /// <param name="systemGroupId">systemGroupId.</param>
    /// <param name="orientationAngle">orientationAngle.</param>
    void HandleOrientationAngleChange(string systemGroupId, string orientationAngle);
}
