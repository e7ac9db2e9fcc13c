namespace PredictionDTO.ArrayTemplate
{
    /// <summary>
    /// Tag to fix an error in some screen
    /// </summary>
    public enum ErrorInScreen_t
    {
        UNKNOWN,
        VENUE,
        ACOUSTIC,
        MECHANICAL
    };

    /// <summary>
    /// Error level
    /// </summary>
    public enum ErrorLevel_t
    {
        /// <summary>
        /// Values start at 1; a default of 0 matches no level.
        /// </summary>
        ERROR = 1,
        WARNING = 2,
        INFORMATION = 3
    };
}
