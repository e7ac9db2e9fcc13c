/*
 * Gathers a whole scene for JSON exchange: three kinds of special object, special geometry, plane
 * data, vertices, tags, venue drawings, object ids, blocks and a list of deleted vertex ids, with
 * each map keyed by string. Several maps are ConcurrentDictionary instances and the rest are plain
 * Dictionary or List. Clone creates a new ThreeJs and fills it entry by entry, keeping the same
 * keys and calling each value's own Clone. The copy therefore gets its own collections rather than
 * sharing the source's.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json;
using PredictionDTO.Groups;
using PredictionDTO.SpecialObject;
using PredictionDTO.Venue;

namespace PredictionDTO.GCFThreeJS
{
    public class ThreeJs : ICloneable
    {
        [JsonProperty("balconySO")]
        public ConcurrentDictionary<string, BalconySpecialObjectDTO> BalconySO { get; set; } = new ConcurrentDictionary<string, BalconySpecialObjectDTO>();

        [JsonProperty("normalSO")]
        public ConcurrentDictionary<string, NormalSpecialObjectDTO> NormalSO { get; set; } = new ConcurrentDictionary<string, NormalSpecialObjectDTO>();

        [JsonProperty("revolutionSO")]
        public ConcurrentDictionary<string, RevolutionSpecialObjectDTO> RevolutionSO { get; set; } = new ConcurrentDictionary<string, RevolutionSpecialObjectDTO>();

        [JsonProperty("specialGeometry")]
        public Dictionary<string, SpecialGeometry> SpecialGeometry { get; set; } = new Dictionary<string, SpecialGeometry>();

        [JsonProperty("planeDataCollection")]
        public ConcurrentDictionary<string, ThreeJsPlaneData> PlaneDataCollection { get; set; } = new ConcurrentDictionary<string, ThreeJsPlaneData>();
        
        [JsonProperty("vertices")]
        public ConcurrentDictionary<string, ThreeJsVertex> Vertices { get; set; } = new ConcurrentDictionary<string, ThreeJsVertex>();
        
        [JsonProperty("tags")]
        public Dictionary<string, Tag> Tags { get; set; } = new Dictionary<string, Tag>();
        
        [JsonProperty("deletedVertices")]
        public List<string> DeletedVertices { get; set; } = new List<string>();
        
        [JsonProperty("venueDrawings")]
        public ConcurrentDictionary<string, VenueDrawingDTO> VenueDrawings { get; set; } = new ConcurrentDictionary<string, VenueDrawingDTO>();
        
        [JsonProperty("objectIds")]
        public List<string> ObjectIds { get; set; } = new List<string>();
        [JsonProperty("blocks")]
        public Dictionary<string, Block> Blocks { get; set; } = new Dictionary<string, Block>();

        public object Clone()
        {
            var clonedUnitInArray = new ThreeJs();
            foreach (var gcfPlaneData in this.PlaneDataCollection)
            {
                // On a ConcurrentDictionary, assigning through the indexer adds or overwrites. The
                // target starts empty and the source keys are unique, so each entry lands exactly
                // once.
                clonedUnitInArray.PlaneDataCollection[gcfPlaneData.Key] = (ThreeJsPlaneData)gcfPlaneData.Value.Clone();
            }
            foreach (var vertex in this.Vertices)
            {
                clonedUnitInArray.Vertices[vertex.Key] = (ThreeJsVertex)(vertex.Value.Clone());
            }
            foreach (var tag in this.Tags)
            {
                clonedUnitInArray.Tags[tag.Key] = (Tag)(tag.Value.Clone());
            }

            foreach (var soGroup in this.BalconySO)
            {
                clonedUnitInArray.BalconySO[soGroup.Key] = (BalconySpecialObjectDTO)(soGroup.Value.Clone());
            }
            foreach (var soGroup in this.NormalSO)
            {
                clonedUnitInArray.NormalSO[soGroup.Key] = (NormalSpecialObjectDTO)(soGroup.Value.Clone());
            }
            foreach (var soGroup in this.RevolutionSO)
            {
                clonedUnitInArray.RevolutionSO[soGroup.Key] = (RevolutionSpecialObjectDTO)(soGroup.Value.Clone());
            }

            foreach (var venueDrawing in this.VenueDrawings)
            {
                clonedUnitInArray.VenueDrawings[venueDrawing.Key] = (VenueDrawingDTO)(venueDrawing.Value.Clone());
            }

            // Ids are strings, so adding the same references gives an independent list with equal
            // contents.
            foreach (var id in this.ObjectIds)
            {
                clonedUnitInArray.ObjectIds.Add(id);
            }
            foreach (var block in this.Blocks)
            {
                // Dictionary.Add throws on a duplicate key. That cannot happen here, because the
                // new ThreeJs starts with empty maps and the source keys are already distinct.
                clonedUnitInArray.Blocks.Add(block.Key, (Block)block.Value.Clone());
            }
            foreach (var speGeo in this.SpecialGeometry)
            {
                // SpecialGeometry.Clone is a memberwise copy, which fully separates these entries
                // because they hold only values and strings.
                clonedUnitInArray.SpecialGeometry.Add(speGeo.Key, (SpecialGeometry)speGeo.Value.Clone());
            }
            return clonedUnitInArray;
        }
    }

}
