/*
 * Preset choices with display labels, numbered explicitly from 0, so the default value of a
 * PresetType field is ST1x rather than any unknown or empty entry.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum PresetType
    {
        [Description("ST 1x")] ST1x = 0,
        [Description("ST 2x")] ST2x = 1,
        [Description("ST 3x")] ST3x = 2,
        [Description("LT")] LT = 3,
        [Description("ST")] ST = 4,
        [Description("XLT")] XLT = 5,
        /// <summary>
        /// Browsable(false) hides NA from property grids and designers that honour that attribute;
        /// unlike its neighbours it carries no Description.
        /// </summary>
        [Browsable(false)] NA = 6,
        [Description("Monitor")] MONITOR = 7,
        //Added for HD amps, characterization for V20 cabinets only
        [Description("LT 1x")] LT1x = 8,
        /// <summary>
        /// LT1x to LT3x continue the numbering at 9 and 10, so new members must take values above
        /// 16.
        /// </summary>
        [Description("LT 2x")] LT2x = 9,
        [Description("LT 3x")] LT3x = 10,
        [Description("NF")] NF = 11,
        [Description("Main")] MAIN = 12,
        [Description("Speech")] SPEECH = 13,
        [Description("Fill")] FILL = 14,
        [Description("Small Array")] SMALLARRAY = 15,
        [Description("Array")] ARRAY = 16
    }
}
