/*
 * Names the subsystems available for ground-stacked arrays, serialized by member name under both
 * JSON libraries.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
namespace PredictionSystems
{
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum GroundStackArraySubsystems
    {
        [Description("A8")]
        A8,
        [Description("B18")]
        B18,
        [Description("A12")]
        A12,
        [Description("B28")]
        B28,
        [Description("V20")]
        V20,
        [Description("S25")]
        S25,
        /// <summary>
        /// V25Two shows as V25-II because a hyphen cannot appear in an identifier.
        /// </summary>
        [Description("V25-II")]
        V25Two
    }
}
