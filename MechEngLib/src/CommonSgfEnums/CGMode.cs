/*
 * Box-count choices for CGMode, one to three boxes or Custom, each with a Description label.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum CGMode
    {
        Unknown = 0,
        [Description("1 x Box")] OneBox = 1,
        [Description("2 x Boxes")] TwoBox = 2,
        [Description("3 x Boxes")] ThreeBox = 3,
        [Description("Custom")] Custom = 4,
        NumOfEnums
    }
}
