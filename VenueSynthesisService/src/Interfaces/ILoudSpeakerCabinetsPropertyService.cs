namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents the interface for managing the properties of loudspeaker cabinets.
/// </summary>
public interface ILoudSpeakerCabinetsPropertyService : ILoudSpeakerGroupPropertyProcessor
{
    /// <summary>
    /// Updates the base plate angle of a loudspeaker system.
    /// </summary>
    /// <param name="value">The new angle value.</param>
    /// <param name="uniqueMechanicalId">The unique ID of the mechanical system.</param>
    /// <param name="mechUnitId">The ID of the mechanical unit.</param>
    void UpdateBasePlateAngle(double value, string uniqueMechanicalId, string mechUnitId);
}
