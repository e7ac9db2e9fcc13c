/*
 * Names the frame options an array can carry, serialized by member name as a string under both
 * System.Text.Json and Newtonsoft.Json.
 */
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;
namespace PredictionSystems
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    public enum ArrayFrameOptionType
    {
        /// <summary>
        /// None is 0, the default value.
        /// </summary>
        None,
        ExtensionBarPosition,
        ExtensionBarLocation,
        ArrayFrameOrientation,
        BottomFrameType,
        PullBack,
        PullBackLoad,
        ArrayFrameType, ExtensionBarChain, ExtensionBarType, GroundStackType, PickPoint, SuspensionMode, SuspensionPoint
    }
}
