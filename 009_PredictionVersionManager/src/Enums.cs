namespace PredictionVersionManager
{
    /// <summary>
    /// Focus modes of an array as older projects stored them in ArrayInputs.ModeType.
    /// </summary>
    public enum FocusModeType
    {
        None,
        Simple,
        Expert,
    }

    /// <summary>
    /// Suspension modes as older projects stored them in ArrayFrameOptionsDTO.SuspensionMode.
    /// </summary>
    public enum CalculateMode
    {
        Manual,
        Target,
        Physical,
    }
}
