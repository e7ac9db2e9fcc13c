/*
 * Holds a venue geometry snapshot in id-keyed maps: planes, vertices, groups, balcony, normal and
 * revolution special objects, venue drawings and blocks, plus a list of deleted vertex ids. Clone
 * builds a fresh instance and fills each map with the Clone result of every stored value, under
 * the same key. Most maps are ConcurrentDictionary, while Groups and Blocks are plain Dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;
using PredictionDTO.Groups;
using PredictionDTO.SpecialObject;
using PredictionDTO.Venue;

namespace PredictionDTO.GCFThreeJS;

public class ThreeJsOld:ICloneable
{
    [JsonProperty("balconySO")]
    public ConcurrentDictionary<string, BalconySpecialObjectDTO> BalconySO { get; set; } = new ConcurrentDictionary<string, BalconySpecialObjectDTO>();
    [JsonProperty("normalSO")]
    public ConcurrentDictionary<string, NormalSpecialObjectDTO> NormalSO { get; set; }  = new ConcurrentDictionary<string, NormalSpecialObjectDTO>();
    [JsonProperty("revolutionSO")]
    public ConcurrentDictionary<string, RevolutionSpecialObjectDTO> RevolutionSO { get; set; } = new ConcurrentDictionary<string, RevolutionSpecialObjectDTO>();
    [JsonProperty("planeDataCollection")]
    public ConcurrentDictionary<string, ThreeJsPlaneDataOld> PlaneDataCollection { get; set; }  = new ConcurrentDictionary<string, ThreeJsPlaneDataOld>();
    [JsonProperty("vertices")]
    public ConcurrentDictionary<string, ThreeJsVertex> Vertices { get; set; }  = new ConcurrentDictionary<string, ThreeJsVertex>();
    [JsonProperty("groups")]
    public Dictionary<string, Group> Groups { get; set; } = new Dictionary<string, Group>();
    [JsonProperty("deletedVertices")]
    public List<string> DeletedVertices { get; set; }  = new List<string>();
    [JsonProperty("venueDrawings")]
    public ConcurrentDictionary<string, VenueDrawingDTO> VenueDrawings { get; set; } = new ConcurrentDictionary<string, VenueDrawingDTO>();
    [JsonProperty("blocks")]
    public Dictionary<string, Block> Blocks { get; set; }  = new Dictionary<string, Block>();
        
    /// <summary>
    /// Each loop reads a source map and writes a cloned value under the same key. A null value
    /// makes its Clone call throw NullReferenceException, and each cast expects Clone to return the
    /// stored type.
    /// </summary>
    public object Clone()
    {
        ThreeJsOld snapshot = new ThreeJsOld();
        // Enumerating a ConcurrentDictionary takes no lock, so entries added or removed during the
        // copy may or may not appear in the snapshot.
        foreach (var elePlaneDataObj in this.PlaneDataCollection)
        {
            snapshot.PlaneDataCollection[elePlaneDataObj.Key] = (ThreeJsPlaneDataOld)elePlaneDataObj.Value.Clone();
        }

        foreach (var eleVertexObj in this.Vertices)
        {
            snapshot.Vertices[eleVertexObj.Key] =(ThreeJsVertex) eleVertexObj.Value.Clone();
        }
        foreach (var eleGroup in this.Groups)
        {
            snapshot.Groups[eleGroup.Key] = (Group) eleGroup.Value.Clone();
        }
            
        foreach (var eleGroup in this.BalconySO)
        {
            snapshot.BalconySO[eleGroup.Key] = (BalconySpecialObjectDTO) eleGroup.Value.Clone();
        }

        foreach (var eleData in this.NormalSO)
        {
            snapshot.NormalSO[eleData.Key] = (NormalSpecialObjectDTO) eleData.Value.Clone();
        }
        foreach (var so in this.RevolutionSO)
        {
            snapshot.RevolutionSO[so.Key] = (RevolutionSpecialObjectDTO)so.Value.Clone();
        }
            
        foreach (var venueDrawing in this.VenueDrawings)
        {
            snapshot.VenueDrawings[venueDrawing.Key] = (VenueDrawingDTO) venueDrawing.Value.Clone();
        }

        foreach (var ele in Blocks)
        {
            // Uses Add rather than the indexer. The new Blocks map starts empty and source keys
            // are unique, so Add cannot hit a duplicate key.
            snapshot.Blocks.Add(ele.Key,(Block)ele.Value.Clone());
        }
        return snapshot;
    }
}
