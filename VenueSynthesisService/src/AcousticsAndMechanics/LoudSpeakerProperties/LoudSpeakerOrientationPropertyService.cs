/*
 * Forwards orientation angle changes for a system group to the injected position property service,
 * adding no logic of its own.
 */
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics.LoudspeakerProperties;

public class LoudSpeakerOrientationPropertyService : ILoudSpeakerOrientationPropertyService
{
    private readonly ILoudSpeakerPositionPropertyService _loudSpeakerPositionPropertyService;
    public LoudSpeakerOrientationPropertyService(ILoudSpeakerPositionPropertyService loudSpeakerPositionPropertyService)
    {
        _loudSpeakerPositionPropertyService = loudSpeakerPositionPropertyService;
    }
    public void HandleOrientationAngleChange(string systemGroupId, string orientationAngle)
    {
        // Both the group id and the angle string are passed on unparsed and unchecked.
        _loudSpeakerPositionPropertyService.HandleOrientationAngleChange(systemGroupId, orientationAngle);
    }
}
