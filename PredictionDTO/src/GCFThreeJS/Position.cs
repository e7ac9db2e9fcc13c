/*
 * Holds an X, Y, Z point bound to the JSON keys "x", "y" and "z"; Clone copies all three values
 * into a new Position, so the two share no state.
 */
using Newtonsoft.Json;
using System;

namespace PredictionDTO.GCFThreeJS
{
    public class Position : ICloneable
    {
        [JsonProperty("x")]
        public double X { get; set; }
        [JsonProperty("y")]
        public double Y { get; set; }
        [JsonProperty("z")]
        public double Z { get; set; }
        public object Clone()
        {
            Position position = new Position();
            position.X = X;
            position.Y = Y;
            position.Z = Z;
            return position;
        }
    }
}
