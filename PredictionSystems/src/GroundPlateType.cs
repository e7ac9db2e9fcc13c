/*
 * Enumerates ground and base plate types with short display codes, serialized by member name under
 * both JSON libraries.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
namespace PredictionSystems
{
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum GroundPlateType
    {
        [Description("None")]
        None,

        [Description("BP")]
        BP,

        [Description("GND")]
        Ground,

        [Description("VT")]
        VT,

        [Description("VT GND")]
        VT_GND,

        [Description("VT + VT GND")]
        VT_Clubbed,

        [Description("AF")]
        AF,

        [Description("AF + EB")]
        AF_EB,

        [Description("AF + (2)EB")]
        AF_2EB,

        [Description("Nove")]
        Nove,

        /// <summary>
        /// VT4889AF and VT4889SF share display text with ArrayFrameType's VT4889_AF and VT4889_SF,
        /// but the member names differ, so their JSON strings do not match.
        /// </summary>
        [Description("VT4889 AF")]
        VT4889AF,

        [Description("VT4889 SF")]
        VT4889SF
    }
}
