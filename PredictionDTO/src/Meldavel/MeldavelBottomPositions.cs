/*
 * Holds an X and a Y bottom position for a loudspeaker as doubles.
 */
namespace PredictionDTO.Meldavel
{
    public class MeldavelBottomPositions
    {
        public double LoudSpeakerBottomPosX { get; set; }
        public double LoudSpeakerBottomPosY { get; set; }

    }
}
