/*
 * Enumerates array frame combinations, serialized by member name under both JSON libraries, while
 * Description attributes carry display text with spaces, plus signs and parentheses that
 * identifiers cannot hold.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
namespace PredictionSystems
{
    /// <summary>
    /// Type of array frames used
    /// </summary>
    [global::Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ArrayFrameType
    {
        [Description("No Frame")]
        NoFrame,

        [Description("AF")]
        AF,

        [Description("MF")]
        MF,

        [Description("SB")]
        SB,

        [Description("AF + EB")]
        AF_EB,

        /// <summary>
        /// AF_2x_EB and AF_PLUS_2x_EB are separate values whose display texts differ only by a plus
        /// sign and parentheses.
        /// </summary>
        [Description("AF (2x EB)")]
        AF_2x_EB,

        [Description("AF + 2x EB")]
        AF_PLUS_2x_EB,

        [Description("AF + 2x EB(F/R)")]
        AF_PLUS_2x_EBFR,

        [Description("VT4889 AF")]
        VT4889_AF,

        [Description("VT4889 SF")]
        VT4889_SF,

        [Description("BP")]
        BP,

        [Description("DF")]
        DF,
        [Description("48 degree spread End Fire")]
        EndFire48Degrees,
        /// <summary>
        /// These last members have no Description.
        /// </summary>
        BusAnchor, NoExtensions, Single, Standard, Travel
    }
}
