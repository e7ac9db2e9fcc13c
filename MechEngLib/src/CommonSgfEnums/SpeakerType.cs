/*
 * Cabinet models, each tagged with the display name held in its Description attribute. Values are
 * explicit and run without gaps from 1 to 47, with None at 0.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum SpeakerType
    {
        /// <summary>
        /// None has no explicit value but comes first, so it is 0 and is the default.
        /// </summary>
        [Description("")] None,
        [Description("V25-II")] VTX_V25_II = 1,
        [Description("V25-II-CS")] VTX_V25_II_CS = 2,
        [Description("A12")] VTX_A12 = 3,
        [Description("V20")] VTX_V20 = 4,
        [Description("S28")] VTX_S28 = 5,
        [Description("S25")] VTX_S25 = 6,
        [Description("G28")] VTX_G28 = 7,
        /// <summary>
        /// VT_4886 and VT_4883 use the VT_ prefix, not VTX_, in both name and label.
        /// </summary>
        [Description("VT4886")] VT_4886 = 8,
        [Description("VT4883")] VT_4883 = 9,
        [Description("A12W")] VTX_A12W = 10,
        [Description("V20BA")] VTX_V20BA = 11,
        [Description("A8")] VTX_A8 = 12,
        [Description("B18")] VTX_B18 = 13,
        [Description("B28")] VTX_B28 = 14,
        [Description("A6")] VTX_A6 = 15,
        [Description("B15")] VTX_B15 = 16,
        [Description("B15G")] VTX_B15G = 17,
        [Description("SRX906LA")] SRX906LA = 18,
        [Description("SRX910LA")] SRX910LA = 19,
        [Description("SRX918S")] SRX918S = 20,
        [Description("SRX928S")] SRX928S = 21,
        [Description("VRX928LA")] VRX_928LA = 22,
        [Description("VRX932LA-1")] VRX_932LA_1 = 23,
        [Description("VRX932LAP")] VRX_932LAP = 24,
        [Description("VRX915S")] VRX_915S = 25,
        [Description("VRX918S")] VRX_918S = 26,
        [Description("VRX918SP")] VRX_918SP = 27,
        [Description("VTXF12")] VTX_F12 = 28,
        [Description("VTXF15")] VTX_F15 = 29,
        [Description("VTXF3564")] VTX_F3564 = 30,
        [Description("VTXF3595")] VTX_F3595 = 31,
        [Description("VTX F18S")] VTX_F18S = 32,
        /// <summary>
        /// AC member names join the digit groups while the label keeps the hyphen, for example
        /// AC_1826 shows as AC18-26.
        /// </summary>
        [Description("AC15")] AC_15 = 33,
        [Description("AC16")] AC_16 = 34,
        [Description("AC18-26")] AC_1826 = 35,
        [Description("AC18-95")] AC_1895 = 36,
        [Description("AC25")] AC_25 = 37,
        [Description("AC26")] AC_26 = 38,
        [Description("AC28-26")] AC_2826 = 39,
        [Description("AC28-95")] AC_2895 = 40,
        [Description("SRX915SF")] SRX915SF = 41,
        [Description("SRX918SF")] SRX918SF = 42,
        [Description("SRX915SFRC")] SRX915SFRC = 43,
        [Description("SRX918SFRC")] SRX918SFRC = 44,
        [Description("SRX915M")] SRX915M = 45,
        [Description("SRX912M")] SRX912M = 46,
        /// <summary>
        /// Highest defined value is 47; an int outside 0 to 47 still casts to SpeakerType but
        /// matches no named member.
        /// </summary>
        [Description("SRX922")] SRX922 = 47,
    }
}
