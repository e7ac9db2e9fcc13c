/*
 * Tension or Compression mode, with Unknown as the zero default; each has a display label.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum ModeType
    {
        [Description("")]
        Unknown = 0,
        [Description("Tension")]
        Tension = 1,
        [Description("Compression")]
        Compression = 2
    }
}
