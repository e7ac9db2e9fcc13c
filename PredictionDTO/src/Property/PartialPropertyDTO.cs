/*
 * Asset id with a map from property name to value; the map starts empty and its values are typed
 * object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PredictionDTO.Property
{
    public class PartialPropertyDTO
    {
        public string AssetId { get; set; }

        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

    }
}
