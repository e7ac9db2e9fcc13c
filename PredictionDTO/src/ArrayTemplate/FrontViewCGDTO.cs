/*
 * Pairs array data with a list of point pairs, each a key/value of two Point3DModel values.
 */
using Common.Mechanics;
using System.Collections.Generic;

namespace PredictionDTO.ArrayTemplate
{
    public class FrontViewCGDTO
    {
        public ArrayDataInfo ArrayData { get; set; }
        public List<KeyValuePair<Point3DModel, Point3DModel>> Points { get; set; }
    }
}
