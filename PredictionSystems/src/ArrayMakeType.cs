using System.ComponentModel;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
namespace PredictionSystems
{
    /// <summary>
    /// Defines type of array make when mix speaker/sub is enabled
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    public enum ArrayMakeType
    {
        /// <summary>
        /// Comes first, so the default is Standalone and a mixed array must be set on purpose.
        /// </summary>
        [Description("Standalone")]
        Standalone,

        [Description("Mixed Array")]
        MixedArray,
        US
    }
}
