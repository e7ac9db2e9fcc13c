/*
 * Defines product, speaker, preset, amplification, array, filter and crossover enums, and tags
 * most members with a DescriptionAttribute whose text serves as display wording read back through
 * reflection. Most values are implicit, so each member's number is its position counted on from
 * the last explicit value. Members without the attribute have no display text of their own, and a
 * reflection lookup of the attribute returns null for them. Enums that end in NumOfEnums use it as
 * a count, not as a real choice.
 */
using System.ComponentModel;

namespace CommonSgfEnums;

/// <summary>
/// Each description repeats its member name exactly.
/// </summary>
public enum ProductType
{
    [Description("VTX")]
    VTX,
    [Description("SRX")]
    SRX,
    [Description("VRX")]
    VRX,
    [Description("AE")]
    AE,
}

// Attention: Do not change the existing SpeakerSeries order or value so that
// it does not break the serialization code for loading the old configurations
public enum SpeakerType
{
    /// <summary>
    /// None is pinned to 0, so a default or unset value maps to it; the members after it count up
    /// from here, making the second member 1 and the third 2.
    /// </summary>
    [Description("")]
    None=0,
    [Description("V25-II")]
    VTX_V25_II,
    [Description("V25-II-CS")]
    VTX_V25_II_CS,
    [Description("A12")]
    VTX_A12,
    [Description("V20")]
    VTX_V20,
    [Description("S28")]
    VTX_S28,
    [Description("S25")]
    VTX_S25,
    [Description("G28")]
    VTX_G28,
    [Description("VT4886")]
    VT_4886,
    [Description("VT4883")]
    VT_4883,
    [Description("A12W")]
    VTX_A12W,
    [Description("V20BA")]
    VTX_V20BA,
    [Description("A8")]
    VTX_A8,
    [Description("B18")]
    VTX_B18,
    [Description("B28")]
    VTX_B28,
    [Description("A6")]
    VTX_A6,
    [Description("B15")]
    VTX_B15,
    [Description("B15G")]
    VTX_B15G,
    [Description("SRX906LA")]
    SRX906LA,
    [Description("SRX910LA")]
    SRX910LA,
    [Description("SRX918S")]
    SRX918S,
    [Description("SRX928S")]
    SRX928S,
    [Description("VRX928LA")]
    VRX_928LA,
    [Description("VRX932LA-1")]
    VRX_932LA_1,
    [Description("VRX932LAP")]
    VRX_932LAP,
    [Description("VRX915S")]
    VRX_915S,
    [Description("VRX918S")]
    VRX_918S,
    [Description("VRX918SP")]
    VRX_918SP,
    [Description("VTXF12")]
    VTX_F12,
    [Description("VTXF15")]
    VTX_F15,
    [Description("VTXF3564")]
    VTX_F3564,
    [Description("VTXF3595")]
    VTX_F3595,
    [Description("VTX F18S")]
    VTX_F18S,
    [Description("AC15")]
    AC_15,
    [Description("AC16")]
    AC_16,
    [Description("AC18-26")]
    AC_1826,
    [Description("AC18-95")]
    AC_1895,
    [Description("AC25")]
    AC_25,
    [Description("AC26")]
    AC_26,
    [Description("AC28-26")]
    AC_2826,
    [Description("AC28-95")]
    AC_2895,
    [Description("SRX915SF")]
    SRX915SF,
    [Description("SRX918SF")]
    SRX918SF,
    [Description("SRX915SFRC")]
    SRX915SFRC,
    [Description("SRX918SFRC")]
    SRX918SFRC,
    [Description("SRX915M")]
    SRX915M,
    [Description("SRX912M")]
    SRX912M,
    [Description("SRX922")]
    SRX922,
    [Description("B35")]
    VTX_B35,
    [Description("B35G")]
    VTX_B35G,
    /// <summary>
    /// These final three members carry no description.
    /// </summary>
    Array,
    Main2W_219,
    Main2W_319,
}

public enum PresetType
{
    [Description("ST 1x")]
    ST1x,
    [Description("ST 2x")]
    ST2x,
    [Description("ST 3x")]
    ST3x,
    [Description("LT")]
    LT,
    [Description("ST")]
    ST,
    [Description("XLT")]
    XLT,
    /// <summary>
    /// BrowsableAttribute(false) hides NA from components that honor it, such as property grids;
    /// its value is 6.
    /// </summary>
    [Browsable(false)]
    NA,
    [Description("Monitor")]
    MONITOR,
    [Description("LT 1x")]
    LT1x,
    [Description("LT 2x")]
    LT2x,
    [Description("LT 3x")]
    LT3x,
    [Description("NF")]
    NF,
    [Description("Main")]
    MAIN,
    [Description("Speech")]
    SPEECH,
    [Description("Fill")]
    FILL,
    [Description("Small Array")]
    SMALLARRAY,
    [Description("Array")]
    ARRAY,
    /// <summary>
    /// The members from here to the end carry no description.
    /// </summary>
    SW_5_18,
    FRS_5_18,
    FRS_5_18_MON,
    SW_5_18_CBT,
    SW_1X_115HP,
    SW_2X_115HP,
    SW_3X_115HP,
    SW_1X_115,
    SW_2X_115,
    SW_3X_115
}

public enum Symmetry
{
    [Description("Inside-Out")]
    InsideOut=0,
    [Description("Off")]
    Off
}

public enum AmplificationMode
{
    Unknown = 0,
    [Description("Discrete")]
    Discrete,
    [Description("Parallel")]
    Parallel,
    [Description("4CH - Active")]
    Four_CH_Active,
    [Description("2CH - BiAmp")]
    Two_CH_BiAmp,
    /// <summary>
    /// NumOfEnums equals the number of members above it, 5 here including Unknown.
    /// </summary>
    NumOfEnums
}

public enum AmplificationType
{
    Unknown = 0,
    [Description("I-TECH HD")]
    ITechHD,
    [Description("I-TECH 4HD")]
    ITech4HD,
    [Description("Centric")]
    Centric,
    [Description("SRX")]
    SRX,
    /// <summary>
    /// Also 5: Unknown plus four types.
    /// </summary>
    NumOfEnums
}

public enum MixTypes
{
    [Description("")]
    Unknown = 0,
    [Description("Allowed")]
    Allowed,
    [Description("Not Allowed")]
    NotAllowed
}


public enum CGMode
{
    Unknown = 0,
    [Description("1 x Box")]
    OneBox,
    [Description("2 x Boxes")]
    TwoBox,
    [Description("3 x Boxes")]
    ThreeBox,
    [Description("Custom")]
    Custom,
    /// <summary>
    /// FourOhm has no description and sits before NumOfEnums, which makes that counter 6.
    /// </summary>
    FourOhm,
    NumOfEnums
}

public enum ModeType
{
    [Description("")]
    Unknown=0,
    [Description("Tension")]
    Tension,
    [Description("Compression")]
    Compression,
    /// <summary>
    /// VerticalMode has no description.
    /// </summary>
    VerticalMode
}

public enum HornOrientation
{
    [Description("")]
    Unknown=0,
    [Description("Normal")]
    Normal,
    [Description("Rotated")]
    Rotated
}

public enum ArrayType
{
    [Description("")]
        Unknown = 0,
    [Description("Suspended Array")]
        SuspendedArray,
    [Description("Ground-stacked Array")]
        GroundStackArray,
    [Description("Suspended Subwoofer Array")]
        SuspendedSubwooferArray,
    [Description("Distributed Subwoofer Array")]
        DistributedSubwooferArray,
    [Description("Point-Source Array")]
        PointSource,

    /// <summary>
    /// Equals 6, the number of members above it.
    /// </summary>
    NumOfEnums
}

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

/// <summary>
/// Unlike most enums here, Unknown has a description of its own.
/// </summary>
public enum EQFilterType
{
    [Description("Unknown")]
    Unknown,
    [Description("HP Shelf 6dB/oct")]
    HPSh1,
    [Description("HP Shelf EQ")]
    HPSh2,
    [Description("Parametric EQ")]
    PEQ,
    [Description("ASC I-TECH")]
    ASC_I_TECH,
    HighPassFilter,
    LowPassFilter,
    /// <summary>
    /// Unlike the other counters, this one has a description, so its display text is the literal
    /// word NumOfEnums; its value is 7.
    /// </summary>
    [Description("NumOfEnums")]
    NumOfEnums,
}

public enum Crossover 
{
    /// <summary>
    /// NONE and C2W_BA both describe themselves as Fullrange, so mapping display text back to a
    /// member cannot tell them apart.
    /// </summary>
    [Description("Fullrange")]
    NONE=0,
    [Description("X")]
    CX,
    [Description("60")] 
    C60, 
    [Description("80")] 
    C80, 
    [Description("3WX")]
    C3WX, 
    /// <summary>
    /// Descriptions here do not follow the member names: C2W shows as ST and C2WX as LT, the same
    /// text as two PresetType descriptions.
    /// </summary>
    [Description("ST")]
    C2W, 
    [Description("LT")]
    C2WX,
    [Description("DF")] 
    CDF,
    [Description("100")]
    C100, 
    [Description("120")] 
    C120, 
    [Description("160")] 
    C160, 
    [Description("300")] 
    C300,
    [Description("60-120")] 
    C60_120, 
    [Description("60-160")] 
    C60_160, 
    [Description("60-300")] 
    C60_300, 
    [Description("3W60")] 
    C3W60, 
    [Description("3W80")] 
    C3W80, 
    [Description("Fullrange")] 
    C2W_BA,
    [Description("3W120")]
    C3W120,
    /// <summary>
    /// The last three members have no description.
    /// </summary>
    FOH_80,
    SYN_60,
    SYN_80
}
