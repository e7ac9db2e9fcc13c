/*
 * Bundles a loudspeaker's absolute position, its zero-group-rotation position and its
 * zero-rotation corner positions, each created at construction.
 */
namespace PredictionDTO.ArrayTemplate
{
    public class LoudSpeakerLayout
    {
        public LoudSpeakerAbsolutePosition LoudSpeakerAbsolutePosition { get; set; } = new LoudSpeakerAbsolutePosition();
        public LoudSpeakerZeroGroupRotationPosition LoudSpeakerZeroGroupRotationPosition { get; set; } = new LoudSpeakerZeroGroupRotationPosition();

        public LoudSpeakerEndPositions LoudSpeakerZeroRotationEndPositions { get; set; } = new LoudSpeakerEndPositions();

        public object Clone()
        {
            // Starts from a shallow copy, then replaces all three references with their own clones
            // so the copy shares none of them; a null member throws here.
            var loudSpeakerLayout = (LoudSpeakerLayout)MemberwiseClone();
            loudSpeakerLayout.LoudSpeakerAbsolutePosition = (LoudSpeakerAbsolutePosition)LoudSpeakerAbsolutePosition.Clone();
            loudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition = (LoudSpeakerZeroGroupRotationPosition)LoudSpeakerZeroGroupRotationPosition.Clone();
            loudSpeakerLayout.LoudSpeakerZeroRotationEndPositions = (LoudSpeakerEndPositions)LoudSpeakerZeroRotationEndPositions.Clone();
            return loudSpeakerLayout;
        }
    }
}
