/*
 * Defines a placed special geometry item and the envelope that returns it to a front end.
 * SpecialGeometry holds an id, a position, three angles, a tag id, a hidden flag and a model name.
 * SpecialGeometryResponse pairs one such item with a dictionary of tags.
 * SpecialGeometryResponseDto passes event type, status and message to its base class and exposes
 * the response under the JSON key "data".
 */
using Newtonsoft.Json;
using PredictionDTO.FEResponse;
using PredictionDTO.Groups;
using System;
using System.Collections.Generic;

namespace PredictionDTO.GCFThreeJS
{
    public class SpecialGeometry : ICloneable
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }

        [JsonProperty("z")]
        public double Z { get; set; }

        [JsonProperty("hAngle")]
        public double HAngle { get; set; }

        [JsonProperty("vAngle")]
        public double VAngle { get; set; }

        [JsonProperty("rAngle")]
        public double RAngle { get; set; }

        [JsonProperty("tagId")]
        public string TagId { get; set; }

        [JsonProperty("isHidden")]
        public bool IsHidden { get; set; }

        [JsonProperty("modelName")]
        public string ModelName { get; set; }

        public object Clone()
        {
            // MemberwiseClone is enough here because every field is a double, a bool or an
            // immutable string, so the copy shares nothing that can be changed.
            var clonedGeometry = (SpecialGeometry)MemberwiseClone();

            return clonedGeometry;
        }
    }
    public class SpecialGeometryResponseDto : FEResponseDTO
    {
        public SpecialGeometryResponseDto(SpecialGeometryResponse spatResponse,
             string eventType, string status, string message = "") :
            base(eventType, status, message)
        {
            this.Data = spatResponse;
        }

        [JsonProperty("data")]
        public SpecialGeometryResponse Data { get; set; }
    }

    public class SpecialGeometryResponse
    {
        [JsonProperty("specialGeometry")]
        public SpecialGeometry SpecialGeometry { get; set; }

        [JsonProperty("tags")]
        public Dictionary<string, Tag> Tags { get; set; } = new Dictionary<string, Tag>();
    }
}
