/*
 * Amplifier families, each labelled for display through its Description attribute.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum AmplificationType
    {
        Unknown = 0,
        [Description("I-TECH HD")] ITechHD = 1,
        [Description("I-TECH 4HD")] ITech4HD = 2,
        [Description("Centric")] Centric = 3,
        [Description("SRX")] SRX = 4,
        /// <summary>
        /// Implicitly 5, directly after SRX.
        /// </summary>
        NumOfEnums
    }
}
