/*
 * A plane record like ThreeJsPlaneData but with plain auto-properties and no rounding. It stores
 * GroupId and serializes Loops under "loops". Clone copies fields into a new instance, cloning
 * Normals and Position and copying the Value list entry by entry.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using static Utilities.VenueEnums;

namespace PredictionDTO.GCFThreeJS;

public class ThreeJsPlaneDataOld : ICloneable
{
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("requestId")]
    public string RequestId { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
    [JsonProperty("value")]
    public List<string> Value { get; set; } = new List<string>();
    [JsonProperty("triangulatedValues")]
    public string TriangulatedValues { get; set; }
    /// <summary>
    /// Defaults to a three-element array. An assigned or deserialized array of any length replaces
    /// it as is.
    /// </summary>
    [JsonProperty("normals")]
    public double[] Normals { get; set; } = new double[3];

    [JsonProperty("normalDirValue")]
    public int NormalDirValue { get; set; }
    public int ACENormalDirValue { get; set; }
    [JsonProperty("isMapped")]
    public int IsMapped { get; set; }
    [JsonProperty("isDegenarate")]
    public int IsDegenarate { get; set; }
    [JsonProperty("type")]
    public int Type { get; set; }
    [JsonProperty("listeningHeightType")]
    public string ListeningHeightType { get; set; }
    [JsonProperty("groupId")]
    public string GroupId { get; set; }
    [JsonProperty("isHidden")]
    public bool IsHidden { get; set; } = false;
    [JsonProperty("isLocked")]
    public bool IsLocked { get; set; }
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
    public double? D_Map { get; set; }
    [JsonProperty("d")]
    public double? D { get; set; }
    [JsonProperty("venueDrawingId")]
    public string VenueDrawingId { get; set; }
    [JsonProperty("venueShape")]
    public VenueShapes VenueShape { get; set; }

    /// <summary>
    /// Has no initializer, so Position is null until it is set or read from JSON.
    /// </summary>
    [JsonProperty("position")]
    public Position Position { get; set; }
    /// <summary>
    /// Unlike ThreeJsPlaneData.Loops, this list is written to and read from JSON.
    /// </summary>
    [JsonProperty("loops")]
    public List<long> Loops { get; set; } = new List<long>();
    [JsonProperty("proj2D")]
    public int Projection2D { get; set; }
    public object Clone()
    {
        var planeData = new ThreeJsPlaneDataOld();
        planeData.Id = Id;
        planeData.Name = Name;

        // Copies the strings into the clone's fresh list, so later adds or removes on either list
        // stay separate.
        foreach (var ele in Value)
        {
            planeData.Value.Add(ele);
        }

        planeData.TriangulatedValues = TriangulatedValues;

        // Array Clone gives the copy its own array. Normals set to null would throw here.
        planeData.Normals = (double[])Normals.Clone();
        planeData.NormalDirValue = NormalDirValue;
        planeData.ACENormalDirValue = ACENormalDirValue;
        planeData.IsMapped = IsMapped;
        planeData.Type = Type;
        planeData.GroupId = GroupId;
        planeData.IsHidden = IsHidden;
        planeData.ListeningHeightType = ListeningHeightType;
        planeData.HAngle = HAngle;
        planeData.VAngle = VAngle;
        planeData.RAngle = RAngle;
        planeData.IsSOPlane = IsSOPlane;
        planeData.D = D;
        planeData.D_Map = D_Map;
        planeData.ACENormalDirValue = ACENormalDirValue;
        planeData.VenueDrawingId = VenueDrawingId;
        planeData.VenueShape = VenueShape;
        // Requires Position to be set: with the null default, Position.Clone throws
        // NullReferenceException.
        planeData.Position = (Position)Position.Clone();
        // The list reference is shared between original and clone, so loop changes show in both.
        planeData.Loops = Loops;
        planeData.Projection2D = Projection2D;
        return planeData;
    }
}
