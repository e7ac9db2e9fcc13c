/*
 * Describes one placed block for JSON exchange: an identity, the tag it belongs to, a visibility
 * flag, a flat list of point coordinates, a position X, Y, Z and three angles. Each property is
 * bound to a camelCase JSON key. ThreeJs.Clone relies on Clone here to copy its block dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.GCFThreeJS
{
    public class Block
    {
        [JsonProperty("requestId")]
        public string RequestId { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("tagId")]
        public string TagId { get; set; }
        [JsonProperty("tagName")]
        public string TagName { get; set; }
        [JsonProperty("isHidden")]
        public bool IsHidden { get; set; }
        [JsonProperty("points")]
        public List<double> Points { get; set; } = new List<double>();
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
        public object Clone()
        {
            Block block = new Block();
            block.Id = Id;
            // Copies the numbers one by one into the new block's own list, so later edits to
            // either block's Points leave the other unchanged.
            foreach (double points in this.Points)
            {
                block.Points.Add(points);
            }
            block.TagId = TagId;
            block.TagName = TagName;
            block.IsHidden = IsHidden;
            block.X = X;
            block.Y = Y;
            block.Z = Z;
            block.HAngle = HAngle;
            block.VAngle = VAngle;
            block.RAngle = RAngle;
            return block;
        }

    }
}
