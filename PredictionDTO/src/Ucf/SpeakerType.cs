/*
 * Loudspeaker model identifiers, numbered in declaration order starting with None at 0.
 */
namespace PredictionDTO.Ucf
{
    /// <summary>
    /// Speaker type enum
    /// </summary>
    public enum SpeakerType
    {
        None,
        VTX_V25_II,
        VTX_V25_II_CS,
        VTX_A12,
        VTX_V20,
        VTX_S28,
        VTX_S25,
        VTX_G28,
        VTX_A12W,
        VTX_V20BA,
        VT_4886, VT_4883,
        VTX_A8,
        VTX_B18,
        VTX_B28,
        /// <summary>
        /// Equals 15, the number of members declared before it.
        /// </summary>
        NumOfEnums
    };           
}
