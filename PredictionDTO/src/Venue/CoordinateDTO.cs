/*
 * Mutable X and Y floats; the sole constructor requires both values.
 */
using System.Numerics;

namespace PredictionDTO.Venue
{
    public class CoordinateDTO
    {
        public float X { get; set; }
        public float Y { get; set; }

        public CoordinateDTO(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
