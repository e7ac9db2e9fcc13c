/*
 * Two-state symmetry setting; InsideOut is 0 and therefore the default.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum Symmetry
    {
        [Description("Inside-Out")] InsideOut = 0,
        [Description("Off")] Off = 1
    }
}
