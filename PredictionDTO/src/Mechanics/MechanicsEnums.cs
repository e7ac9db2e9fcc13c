/*
 * Enumerations for mechanics: unit orientation, front and rear suspension point labels, unit kind
 * and view direction. Description attributes give lowercase text names.
 */
using System.ComponentModel;

namespace PredictionDTO.Mechanics
{
    /// <summary>
    /// Rear and Normal both equal 0, and Front and Reversed both equal 1, so a stored value cannot
    /// tell which name of a pair was meant.
    /// </summary>
    public enum Orientation
    {
        [Description("rear")]
        Rear = 0,
        [Description("front")]
        Front = 1,
        [Description("normal")]
        Normal = 0,
        [Description("reversed")]
        Reversed = 1,
    }

    /// <summary>
    /// The numbering is the reverse of Orientation: Front is 0 here but 1 there.
    /// </summary>
    public enum SuspensionPointLabelsSolrozo
    {
        [Description("front")]
        Front = 0,
        [Description("rear")]
        Rear = 1
    }

    /// <summary>
    /// Type of unit (mechanical or acoustic)
    /// </summary>
    public enum UnitType
    {
        Mechanical = 1, Acoustic = 2
    }

    public enum _View
    {
        TOP_VIEW = 0,
        FRONT_VIEW = 1,
        SIDE_VIEW = 2
    }
}
