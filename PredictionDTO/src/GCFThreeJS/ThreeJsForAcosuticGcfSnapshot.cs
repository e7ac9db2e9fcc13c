/*
 * Holds plane data and vertices in concurrent dictionaries keyed by id, and deep-copies them
 * through a Newtonsoft JSON round trip.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace PredictionDTO.GCFThreeJS;

public class ThreeJsForAcosuticGcfSnapshot : ICloneable
{
    public ConcurrentDictionary<string, ThreeJsPlaneData> PlaneDataCollection { get; set; }  = new ConcurrentDictionary<string, ThreeJsPlaneData>();
    public ConcurrentDictionary<string, ThreeJsVertex> Vertices { get; set; }  = new ConcurrentDictionary<string, ThreeJsVertex>();

    /// <summary>
    /// Serializing and reading back yields new objects. Members marked JsonIgnore, such as
    /// ThreeJsPlaneData.Loops, come back at their defaults (an empty list).
    /// </summary>
    public object Clone()
    {
        string json = JsonConvert.SerializeObject(this);
        return JsonConvert.DeserializeObject<ThreeJsForAcosuticGcfSnapshot>(json);
    }
}
