using PredictionDTO.ArrayTemplate;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Interface for managing loudspeaker spacing properties.
/// </summary>
public interface ILoudSpeakerSpacingPropertyService
{
    /// <summary>
    /// Updates the loudspeaker positions.
    /// </summary>
    /// <param name="systemGroup">The system group.</param>
    void UpdateLoudspeakerPositions(SystemGroupDTO systemGroup);

    /// <summary>
    /// Handles the even array position updates on the spacing method edge to edge scenario.
    /// </summary>
    /// <param name="systemGroup">systemGroup.</param>
    void HandleEvenArraysPositionUpdateOnSpacingMethodEdgeToEdge(SystemGroupDTO systemGroup);

    /// <summary>
    /// Handles the odd array position updates on the spacing method edge to edge scenario.
    /// </summary>
    /// <param name="systemGroup">systemGroup.</param>
    void HandleOddArraysPositionUpdateOnSpacingMethodEdgeToEdge(SystemGroupDTO systemGroup);
}
