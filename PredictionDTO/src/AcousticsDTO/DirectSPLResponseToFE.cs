/*
 * Models direct SPL results: a response id with meshes. Each mesh holds normals, an integer
 * triangle list and per-point delay, SPL and xyz values. NewDirectSplAceResponse adds load-arrays
 * outputs and statistics, while DirectSPLResponseToFE pairs the response with statistics only.
 */
using Newtonsoft.Json;
using PredictionDTO.Ucf;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO;

public class NewDirectSplAceResponse
{
    public DirectSPLAceResponse DirectSPLAceResponse { get; set; }
    public List<NewLoadArraysAceOutput> NewLoadArraysAceOutput { get; set; }
    /// <summary>
    /// Starts as an empty statistics object, so its numbers read zero and its dictionary reads null
    /// until filled. DirectSPLResponseToFE does not initialise its own SplStatistics, which stays
    /// null.
    /// </summary>
    public SplStatistics SplStatistics { get; set; } = new();
}

public class DirectSPLAceResponse
{
    [JsonProperty("id")] public string ID { get; set; }

    [JsonProperty("meshes")] public List<Mesh> Meshes { get; set; }
}

public class DirectSPLResponseToFE
{
    public DirectSPLAceResponse DirectSPLAceResponse { get; set; }
    public SplStatistics SplStatistics { get; set; }
}

public class Mesh
{
    [JsonProperty("id")] public string ID { get; set; }

    [JsonProperty("normal")] public List<double> Normals { get; set; }

    /// <summary>
    /// Triangle data is read as a flat list of integers from triangulated_points.
    /// </summary>
    [JsonProperty("triangulated_points")] public List<int> TriangulatedPoints { get; set; }

    /// <summary>
    /// The JSON key MapData is read into DirectSPLData, one entry per point.
    /// </summary>
    [JsonProperty("MapData")] public List<DirectSPLData> DirectSPLData { get; set; }
}

public class DirectSPLData
{
    [JsonProperty("delay")] public double Delay { get; set; }

    [JsonProperty("spl")] public double SPL { get; set; }

    [JsonProperty("xyz")] public List<double> XYZ { get; set; }
}

public class SplStatistics
{
    /// <summary>
    /// The dictionary is keyed by int. Newtonsoft writes dictionary keys as JSON property names, so
    /// these keys appear as strings in the output.
    /// </summary>
    [JsonProperty("splAudienceArea")] public Dictionary<int, List<SplAudienceArea>> SplAudienceArea { get; set; }
    [JsonProperty("min95")] public double Min95 { get; set; }
    [JsonProperty("max95")] public double Max95 { get; set; }
    [JsonProperty("average")] public double Average { get; set; }
    [JsonProperty("min")] public double Min { get; set; }
    [JsonProperty("max")] public double Max { get; set; }
    [JsonProperty("spread95")] public double Spread95 { get; set; }
    [JsonProperty("dataPoints")] public int DataPoints { get; set; }
    [JsonProperty("stdDev")] public double StandardDeviation { get; set; }
    [JsonProperty("shadowAreas")] public double ShadowAreas { get; set; }
    
}

public class SplAudienceArea
{
    [JsonProperty("audienceArea")] public double AudienceArea { get; set; }

    [JsonProperty("spl")] public double Spl { get; set; }

    [JsonProperty("delay")] public double Delay { get; set; }
}
