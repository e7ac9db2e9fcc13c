/*
 * Subwoofer layouts with display labels; after Unknown = 0 the rest number implicitly as 1, 2 and
 * 3.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum SubWooferOrientation
    {
        [Description("")]
        Unknown = 0,
        [Description("Column")]
        Column,
        [Description("Row")]
        Row,
        [Description("Multiple")]
        Multiple

    }

}
