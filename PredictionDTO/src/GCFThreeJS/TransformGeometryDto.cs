/*
 * Carries geometry transforms as JSON in id-keyed concurrent dictionaries that start empty. These
 * hold special geometry, planes reduced to id, angles and position, vertices, and blocks with an
 * x, y, z location and angles. Vertex pairs an id with an xyz list.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace PredictionDTO.GCFThreeJS;

public class TransformGeometryDto
{
    [JsonProperty("specialGeometry")]
    public ConcurrentDictionary<string, SpecialGeometry> SpecialGeometry { get; set; } = new ConcurrentDictionary<string, SpecialGeometry>();
    
    [JsonProperty("planeDataCollection")]
    public ConcurrentDictionary<string, TranformPlane> PlaneDataCollection { get; set; } = new ConcurrentDictionary<string, TranformPlane>();

       
    [JsonProperty("vertices")]
    public ConcurrentDictionary<string, ThreeJsVertex> Vertices { get; set; } = new ConcurrentDictionary<string, ThreeJsVertex>();
        
        
    [JsonProperty("blocks")]
    public ConcurrentDictionary<string, TransformBlock> Blocks { get; set; } = new ConcurrentDictionary<string, TransformBlock>();
        
        
}

/// <summary>
/// Holds only the placement fields of a plane. Position starts as a new instance, so it is null
/// only if assigned null.
/// </summary>
public class TranformPlane
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("hAngle")] public double HAngle { get; set; }
    [JsonProperty("vAngle")] public double VAngle { get; set; }
    [JsonProperty("rAngle")] public double RAngle { get; set; }

    [JsonProperty("position")]
    public Position Position { get; set; } = new Position();
}

/// <summary>
/// Stores its location as separate X, Y and Z values rather than a Position object.
/// </summary>
public class TransformBlock
{
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("x")]
    public double X { get; set; }
    [JsonProperty("y")]
    public double Y { get; set; }
    [JsonProperty("z")]
    public double Z { get; set; }

    [JsonProperty("hAngle")]public double HAngle { get; set; }
    [JsonProperty("vAngle")]public double VAngle { get; set; }
    [JsonProperty("rAngle")]public double RAngle { get; set; }
}

public class Vertex
{
    [JsonProperty("id")]
    public string Id { get; set; }
    /// <summary>
    /// Starts empty, and its length is not fixed to three.
    /// </summary>
    [JsonProperty("xyz")]
    public List<double> Xyz { get; set; } = new List<double>();
}
