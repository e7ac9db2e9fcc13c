/*
 * Maps one array entry from camelCase JSON keys. It holds ids, speaker type, cabinet count,
 * symmetry, top and bottom coordinates, three angles, amplifier, preset, circuit grouping, hidden
 * state, input gain and delay.
 */
using Newtonsoft.Json;

namespace PredictionDTO.ArrayTemplate
{
    public class ExplorerArrayDTO
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("parentTemplateId")] public string ParentTemplateId { get; set; }
        [JsonProperty("speakerTypeId")] public string SpeakerTypeId { get; set; }

        [JsonProperty("cabinetsCount")] public int CabinetsCount { get; set; }
        [JsonProperty("symmetry")] public int Symmetry { get; set; }

        [JsonProperty("topX")] public double TopX { get; set; }
        [JsonProperty("topY")] public double TopY { get; set; }
        [JsonProperty("topZ")] public double TopZ { get; set; }


        [JsonProperty("bottomX")] public double BottomX { get; set; }
        [JsonProperty("bottomY")] public double BottomY { get; set; }
        [JsonProperty("bottomZ")] public double BottomZ { get; set; }

        [JsonProperty("horizontalAngle")] public double HorizontalAngle { get; set; }
        [JsonProperty("verticalAngle")] public double VerticalAngle { get; set; }
        [JsonProperty("rotationalAngle")] public double RotationalAngle { get; set; }
        [JsonProperty("amplifierType")] public string AmplifierType { get; set; }
        [JsonProperty("speakerPreset")] public string SpeakerPreset { get; set; }
        /// <summary>
        /// Circuit grouping arrives here as a single string, not as structured groups.
        /// </summary>
        [JsonProperty("circuitGrouping")] public string CircuitGrouping { get; set; }

        /// <summary>
        /// IsHidden is a nullable long, not a bool. A missing or null JSON value stays null, and
        /// any number is kept as given.
        /// </summary>
        [JsonProperty("isHidden")] public long? IsHidden { get; set; }

        [JsonProperty("inputGain")] public double InputGain { get; set; }
        [JsonProperty("delay")] public double Delay { get; set; }
    }

}
