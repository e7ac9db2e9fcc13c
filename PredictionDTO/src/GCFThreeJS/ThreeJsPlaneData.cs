/*
 * Describes one plane exchanged with the front end as JSON: a string value list, triangulation,
 * normal, integer flags, three angles, D and D_Map, venue links and position. The setters of
 * Normals, D and D_Map round each value set through them to 8 decimals, with midpoints away from
 * zero. Clone copies the fields one by one into a new instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Utilities.VenueEnums;

namespace PredictionDTO.GCFThreeJS;

public class ThreeJsPlaneData : ICloneable
{
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("requestId")]
    public string RequestId { get; set; }
    [JsonProperty("value")]
    public List<string> Value { get; set; }  = new List<string>();
    [JsonProperty("triangulatedValues")]
    public string TriangulatedValues { get; set; }
    /// <summary>
    /// The backing array always holds three elements. The setter copies into it instead of
    /// replacing it.
    /// </summary>
    private double[] _normals = new double[3];
    [JsonProperty("normals")]
    public double[] Normals
    {
        // Returns the backing array itself, so writing to its elements skips the rounding.
        get => _normals;
        // Reads only value[0] to value[2]. A shorter array throws IndexOutOfRangeException, null
        // throws NullReferenceException, and extra elements are ignored. For example, 0.123456789
        // is stored as 0.12345679.
        set
        {
            for (int i = 0; i < 3; i++)
            {
                _normals[i] = Math.Round(value[i], 8, MidpointRounding.AwayFromZero);
            }
        }
    }

    [JsonProperty("normalDirValue")]
    public int NormalDirValue { get; set; }
    public int ACENormalDirValue { get; set; }
    [JsonProperty("isMapped")]
    public int IsMapped { get; set; }
    [JsonProperty("isSolid")]
    public int IsSolid { get; set; }
    [JsonProperty("isDegenarate")]
    public int IsDegenarate { get; set; }
    [JsonProperty("type")]
    public int Type { get; set; }
    [JsonProperty("listeningHeightType")]
    public string ListeningHeightType { get; set; }
    [JsonProperty("tagId")]
    public string TagId { get; set; }
    [JsonProperty("isHidden")]
    public bool IsHidden { get; set; } = false;
    [JsonProperty("isLocked")]
    public bool IsLocked { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("proj2D")]
    public int Projection2D { get; set; }
    [JsonProperty("hAngle")]
    public double HAngle { get; set; }
    [JsonProperty("vAngle")]
    public double VAngle { get; set; }
    [JsonProperty("rAngle")]
    public double RAngle { get; set; }
    [JsonProperty("isSOPlane")]
    public bool IsSOPlane { get; set; }   
    [JsonProperty("isConvertedPlane")]
    public bool IsConvertedPlane { get; set; }  
    [JsonProperty("d_map")]
    public double? D_Map { 
        get=> _d_map;
        // Null stays null; 2.000000004 is stored as 2.0.
        set=>_d_map= value.HasValue ? Math.Round(value.Value, 8, MidpointRounding.AwayFromZero) : null;
    }
    private double? _d_map;
    [JsonProperty("d")]
    public double? D
    {
        get => _d;
        set => _d= value.HasValue ? Math.Round(value.Value, 8, MidpointRounding.AwayFromZero) : null;
    }
    private double? _d;
    [JsonProperty("venueDrawingId")]
    public string VenueDrawingId { get; set; }
    [JsonProperty("venueShape")]
    public VenueShapes VenueShape { get; set; }


    [JsonProperty("objectId")]
    public string ObjectId { get; set; }
    [JsonProperty("position")]
    public Position Position { get; set; } = new Position();
    /// <summary>
    /// Excluded from both Newtonsoft and System.Text.Json output, so a JSON round trip gives an
    /// empty Loops list.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    
    public List<long> Loops { get; set; } = new List<long>();
    public object Clone()
    {
        var planeData = new ThreeJsPlaneData();
        planeData.Id = Id;

        // Strings are immutable, so copying the entries gives the clone its own independent list.
        foreach (var ele in Value)
        {
            planeData.Value.Add(ele);
        }

        planeData.TriangulatedValues = TriangulatedValues;

        // The cloned array passes through the setter, which copies it into the new instance's own
        // array, so the two planes never share normals.
        planeData.Normals = (double[])Normals.Clone();
        planeData.NormalDirValue = NormalDirValue;
        planeData.ACENormalDirValue = ACENormalDirValue; 
        planeData.IsMapped = IsMapped;
        planeData.IsSolid = IsSolid;
        planeData.Type = Type;
        planeData.TagId = TagId;
        planeData.IsHidden = IsHidden;
        planeData.ListeningHeightType = ListeningHeightType;
        planeData.HAngle = HAngle;
        planeData.VAngle = VAngle;
        planeData.RAngle = RAngle;
        planeData.IsSOPlane = IsSOPlane;
        planeData.IsConvertedPlane = IsConvertedPlane;
        planeData.D = D;
        planeData.D_Map = D_Map;
        planeData.ACENormalDirValue = ACENormalDirValue;
        planeData.VenueDrawingId = VenueDrawingId;
        planeData.VenueShape = VenueShape;
        planeData.ObjectId = ObjectId;
        planeData.IsDegenarate = IsDegenarate;
        
        // Position starts as a new instance, so this throws only if Position was set to null.
        planeData.Position = (Position)Position.Clone();
        
        // The list reference is shared, so adding a loop to the clone also changes the original.
        planeData.Loops = Loops;

        return planeData;
    }
}
