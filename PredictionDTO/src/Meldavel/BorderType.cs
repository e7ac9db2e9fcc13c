/*
 * Border line styles numbered 0 to 4, followed by further members numbered 5 to 8.
 */
namespace PredictionDTO.Meldavel
{
    /// <summary>
    /// Border type
    /// </summary>
    public enum BorderType
    {
        NONE = 0,
        SOLID,
        DASHED,
        DOTTED,
        DASHED_DOTTED,
        Distance, LowFrequency, Offset, TopRightArrow
    }


}
