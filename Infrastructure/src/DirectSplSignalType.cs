namespace Infrastructure
{
    public enum DirectSplSignalType
    {
        /// <summary>
        /// Numbering starts at 1. The later members follow on as 2 through 10.
        /// </summary>
        Sine = 1,
        OneByThreeOctave,
        OneOctave,
        ThreeOctaves,
        FiveOctaves,
        PinkNoise,
        PinkNoiseIEC60268,
        MaleSpeechIEC,
        FemaleSpeechIEC,
        WhiteNoise
    }
}
