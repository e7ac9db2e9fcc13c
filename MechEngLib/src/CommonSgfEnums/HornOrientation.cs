/*
 * Horn orientations with display labels; Rotated takes the value 2 implicitly.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum HornOrientation
    {

        [Description("")]
        Unknown = 0,
        [Description("Normal")]
        Normal = 1,
        [Description("Rotated")]
        Rotated
    }

}
