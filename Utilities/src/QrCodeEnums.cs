/*
 * Groups enums for mounting hardware, orientations, spacing methods, suspension and array types,
 * product families and speaker models. Each member pairs an explicit integer with a
 * DescriptionAttribute text. Code that reads the attribute can then map between a stored number,
 * the enum member and a display string.
 */
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// A plain container for the nested enums with no members of its own, so references take the
    /// form QrCodeEnums.Orientation.
    /// </summary>
    public class QrCodeEnums
    {
        /// <summary>
        /// Values run from 0 to 56 without gaps and are set explicitly, so stored numbers keep
        /// their meaning if members are reordered. A new member needs the next unused number, never
        /// a reused one.
        /// </summary>
        public enum Hardwares
        {
            /// <summary>
            /// Zero is what default(Hardwares) and an unset field hold, so its empty text marks "no
            /// value". It is distinct from None (5), whose text is the word "None".
            /// </summary>
            [Description("")]
            Unknown = 0,

            [Description("No Frame")]
            NoFrame = 1,

            [Description("A6 MF")]
            A6MFFrame = 2,

            [Description("A6 SB")]
            A6SBFrame = 3,

            [Description("A6 BP")]
            A6_BP_GND = 4,

            [Description("None")]
            None = 5,

            [Description("B15 GND")]
            B15GND = 6,

            [Description("B18 GND")]
            B18GND = 7,

            [Description("B28 GND")]
            B28GND = 8,

            [Description("B28 VT + A12 VT GND")]
            B28VTGND = 9,

            [Description("A8 AF")]
            A8Frame = 10,

            [Description("A8 MF")]
            A8MFFrame = 11,

            [Description("A8 SB")]
            A8SBFrame = 12,

            [Description("A8 AF (2x EB)")]
            A8AFEB2XFrame = 13,

            [Description("A8 BP")]
            A8_BP_GND = 14,

            [Description("A12 AF")]
            A12Frame = 15,

            [Description("A12 SB")]
            A12SBFrame = 16,

            [Description("A12 AF (2x EB)")]
            A12AFEB2XFrame = 17,

            [Description("A12 BP")]
            A12BP = 18,

            [Description("A12 VT GND")]
            A12VTGND = 19,

            [Description("V20 AF")]
            V20Frame = 20,

            [Description("V20 AF + EB")]
            V20EBFrame = 21,

            [Description("V20 AF (2x EB)")]
            V20AFEB2 = 22,

            [Description("V20 PB")]
            V20PB = 23,

            [Description("V20 PB + V20 LH")]
            V20PBEB = 24,

            [Description("V20 AF + (2) EB")]
            V20AFEB2XFrame = 25,

            [Description("V20 BP")]
            V20BP = 26,

            [Description("V25 AF")]
            V25Frame = 27,

            [Description("V25 AF + EB")]
            V25EBFrame = 28,

            [Description("VT4889 AF")]
            VT48AFFrame = 29,

            [Description("VT4889 SF")]
            VT48SFFrame = 30,

            [Description("V25 AF (2x EB)")]
            V25EB2 = 31,

            [Description("V20 DF")]
            V20DF = 32,

            [Description("V25 PB")]
            VT25PB = 33,

            [Description("V25 AF + 2x EB")]
            V25EB2xFrame = 34,

            [Description("V25 PB + V25 LH")]
            V25PB_EB = 35,

            [Description("V20 DF + V25 LH")]
            V20DF_EB = 36,

            /// <summary>
            /// This text and the next differ only by the " - " separator, so a lookup by
            /// description must match the exact string to tell 37 from 38.
            /// </summary>
            [Description("A6-SB - A6-SB")]
            A6SB_SBFrame = 37,

            [Description("A6-SB A6-SB")]
            A6SB_SBFrameNew = 38,

            [Description("A8-SB - A8-SB")]
            A8SB_SBFrame = 39,

            [Description("B28 SB")]
            B28Frame = 40,

            [Description("VRX-SMAF")]
            VRX_SMAF = 41,

            [Description("VRX-AF")]
            VRX_AF = 42,

            [Description("VRX-AF-II")]
            VRX_AF2 = 43,

            [Description("SRX906LA AF")]
            SRX906LA_AF = 44,

            /// <summary>
            /// Display text comes only from the attribute. For 45 and 51 the text does not repeat
            /// the member name, so text built from identifiers would differ from these strings.
            /// </summary>
            [Description("SRX900LA PB")]
            SRX906LA_PB = 45,

            [Description("SRX906LA BP")]
            SRX906LA_BP = 46,

            [Description("SRX910LA AF")]
            SRX910LA_AF = 47,

            [Description("SRX910LA BP")]
            SRX910LA_BP = 48,

            [Description("A12 B28 GND")]
            A12_B28_GND = 49,

            [Description("SRX922 AF")]
            SRX922_AF = 50,

            [Description("EBK4 M10-20")]
            SRX922_PB = 51,

            [Description("A12 AF MkII")]
            VTX_A12_AF_MkII = 52,

            [Description("A12 AF MkII (2x EB)")]
            VTX_A12_AF_MkII_EB = 53,

            [Description("B35 VT + A12 VT GND")]
            VTX_B35_VT_GND = 54,
            
            [Description("B35G VT + A12 VT GND")]
            VTX_B35G_VT_GND = 55,

            [Description("A12-SB - A12-SB")]
            VTX_A12_SB_A12_SB = 56
        }

        /// <summary>
        /// Like most enums here, 0 is Unknown with empty text. The four other texts are lowercase,
        /// unlike the capitalized texts elsewhere, so comparisons against them are case-sensitive
        /// unless the caller says otherwise.
        /// </summary>
        public enum Orientation
        {
            [Description("")]
            Unknown = 0,

            [Description("rear")]
            Rear = 1,

            [Description("front")]
            Front = 2,

            [Description("normal")]
            Normal = 3,

            [Description("reversed")]
            Reversed = 4,
        }

        /// <summary>
        /// Values are sequential, not powers of two, so Multiple (3) is its own value rather than a
        /// combination of Column and Row.
        /// </summary>
        public enum SubWooferOrientation
        {
            [Description("")]
            Unknown = 0,

            [Description("Column")]
            Column = 1,

            [Description("Row")]
            Row = 2,

            [Description("Multiple")]
            Multiple = 3,
        }

        /// <summary>
        /// Zero stays Unknown, so an unset field is not read as either tension or compression.
        /// </summary>
        public enum ModeType
        {
            [Description("")]
            Unknown = 0,

            [Description("Tension")]
            Tension = 1,

            [Description("Compression")]
            Compression = 2,
        }

        /// <summary>
        /// Distinguishes spacing measured between element centers (1) from spacing measured between
        /// facing edges (2).
        /// </summary>
        public enum SpacingMethod
        {
            [Description("")]
            Unknown = 0,

            [Description("Center to Center")]
            CenterToCenter = 1,

            [Description("Edge to Edge")]
            EdgeToEdge = 2,
        }

        /// <summary>
        /// The value is not the number of suspension points. Both dual variants use two points, yet
        /// they have values 2 and 3, and Single is 1.
        /// </summary>
        public enum ArrayFrameSuspensionType
        {
            /// <summary>
            /// Unlike the other Unknown members, this one carries the visible text "Unknown"
            /// instead of an empty string, so displaying zero shows that word.
            /// </summary>
            [Description("Unknown")]
            Unknown = 0,

            [Description("Single")]
            SinglePoint = 1,

            [Description("Dual - Front/Rear")]
            DualPoint_FrontBack = 2,

            [Description("Dual - Side by Side")]
            DualPoint_SideBySide = 3,

            [Description("Quad")]
            QuadPoint = 4,
        }

        /// <summary>
        /// Two of the five kinds, 3 and 4, are subwoofer arrays, so a test for any subwoofer array
        /// has to check both values.
        /// </summary>
        public enum ArrayType
        {
            [Description("")]
            Unknown = 0,

            [Description("Suspended Array")]
            SuspendedArray = 1,

            [Description("Ground-stacked Array")]
            GroundStackArray = 2,

            [Description("Suspended Subwoofer Array")]
            SuspendedSubwooferArray = 3,

            [Description("Distributed Subwoofer Array")]
            DistributedSubwooferArray = 4,

            [Description("Point-Source Array")]
            PointSource = 5,
        }
        
        /// <summary>
        /// There is no Unknown member. Zero is a real product family, so default(ProductType) and
        /// any unset field read as that family rather than as "no value".
        /// </summary>
        public enum ProductType
        {
            [Description("VTX")]
            VTX = 0,

            [Description("SRX")]
            SRX = 1,

            [Description("VRX")]
            VRX = 2,

            [Description("AE")]
            AE = 3,
        }

        /// <summary>
        /// Values run from 0 to 62 without gaps. Each member with a _C suffix and " - REAR" text
        /// has a matching base model, usually the member just before it. The exception is 10 to 12,
        /// which pair with 5 to 7.
        /// </summary>
        public enum SpeakerType
        {
            /// <summary>
            /// Zero is None here rather than Unknown, with empty text, so default(SpeakerType)
            /// means no speaker.
            /// </summary>
            [Description("")]
            None = 0,

            [Description("V25-II")]
            VTX_V25_II = 1,

            [Description("V25-II-CS")]
            VTX_V25_II_CS = 2,

            [Description("A12")]
            VTX_A12 = 3,

            [Description("V20")]
            VTX_V20 = 4,

            [Description("S28")]
            VTX_S28 = 5,

            [Description("S25")]
            VTX_S25 = 6,

            [Description("G28")]
            VTX_G28 = 7,

            [Description("VT4886")]
            VT_4886 = 8,

            [Description("VT4883")]
            VT_4883 = 9,

            [Description("S28 - REAR")]
            VTX_S28_C = 10,

            [Description("S25 - REAR")]
            VTX_S25_C = 11,

            [Description("G28 - REAR")]
            VTX_G28_C = 12,

            [Description("A12W")]
            VTX_A12W = 13,

            [Description("V20BA")]
            VTX_V20BA = 14,

            [Description("A8")]
            VTX_A8 = 15,

            [Description("B18")]
            VTX_B18 = 16,

            [Description("B18 - REAR")]
            VTX_B18_C = 17,

            [Description("B28")]
            VTX_B28 = 18,

            [Description("B28 - REAR")]
            VTX_B28_C = 19,

            [Description("A6")]
            VTX_A6 = 20,

            [Description("B15")]
            VTX_B15 = 21,

            [Description("B15 - REAR")]
            VTX_B15_C = 22,

            [Description("B15G")]
            VTX_B15G = 23,

            [Description("B15G - REAR")]
            VTX_B15G_C = 24,

            [Description("SRX906LA")]
            SRX906LA = 25,

            [Description("SRX910LA")]
            SRX910LA = 26,

            [Description("SRX918S")]
            SRX918S = 27,

            [Description("SRX918S - REAR")]
            SRX918S_C = 28,

            [Description("SRX928S")]
            SRX928S = 29,

            [Description("SRX928S - REAR")]
            SRX928S_C = 30,

            [Description("VRX928LA")]
            VRX_928LA = 31,

            [Description("VRX932LA-1")]
            VRX_932LA_1 = 32,

            [Description("VRX932LAP")]
            VRX_932LAP = 33,

            [Description("VRX915S")]
            VRX_915S = 34,

            [Description("VRX918S")]
            VRX_918S = 35,

            [Description("VRX918SP")]
            VRX_918SP = 36,

            [Description("VTXF12")]
            VTX_F12 = 37,

            [Description("VTXF15")]
            VTX_F15 = 38,

            [Description("VTXF3564")]
            VTX_F3564 = 39,

            [Description("VTXF3595")]
            VTX_F3595 = 40,

            [Description("VTX F18S")]
            VTX_F18S = 41,

            [Description("AC15")]
            AC_15 = 42,

            [Description("AC16")]
            AC_16 = 43,

            [Description("AC18-26")]
            AC_1826 = 44,

            [Description("AC18-95")]
            AC_1895 = 45,

            [Description("AC25")]
            AC_25 = 46,

            [Description("AC26")]
            AC_26 = 47,

            [Description("AC28-26")]
            AC_2826 = 48,

            [Description("AC28-95")]
            AC_2895 = 49,

            [Description("SRX915SF")]
            SRX915SF = 50,

            [Description("SRX915SF - REAR")]
            SRX915SF_C = 51,

            [Description("SRX918SF")]
            SRX918SF = 52,

            [Description("SRX918SF - REAR")]
            SRX918SF_C = 53,

            [Description("SRX915SFRC")]
            SRX915SFRC = 54,

            [Description("SRX915SFRC - REAR")]
            SRX915SFRC_C = 55,

            [Description("SRX918SFRC")]
            SRX918SFRC = 56,

            [Description("SRX918SFRC - REAR")]
            SRX918SFRC_C = 57,

            [Description("SRX915M")]
            SRX915M = 58,

            [Description("SRX912M")]
            SRX912M = 59,

            [Description("SRX922")]
            SRX922 = 60,
            /// <summary>
            /// Numbering follows listing order, not family, so numeric ranges cannot test a family;
            /// for example, 61 and 62 share their prefix with 3 to 24, not with 42 to 60.
            /// </summary>
            [Description("B35")]
            VTX_B35 = 61,
            [Description("B35G")]
            VTX_B35G = 62


        }
    }
}
