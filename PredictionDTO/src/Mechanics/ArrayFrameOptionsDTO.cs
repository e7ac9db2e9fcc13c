/*
 * Carries the frame options for one array's mechanics as a JSON object whose keys come from the
 * attributes, and makes copies of it through Clone.
 */
using Newtonsoft.Json;
using PredictionSystems;
using System;

namespace PredictionDTO.Mechanics;

public class ArrayFrameOptionsDTO : System.ICloneable
{
    [JsonProperty("uniqueMechanicalId")]
    public string UniqueMechanicalId { get; set; }

    [JsonProperty("cableWeight")]
    public float CableWeight { get; set; }

    [JsonProperty("suspensionMode")]
    public int SuspensionMode { get; set; }

    [JsonProperty("suspensionPoints")]
    public ArrayFrameSuspensionType SuspensionPoints { get; set; }

    /// <summary>
    /// The attribute still applies to ArrayFrameType; the blank line between them changes nothing.
    /// </summary>
    [JsonProperty("arrayFrameType")]

    public string ArrayFrameType { get; set; }

    [JsonProperty("pullbackFrame")]
    public string PullbackFrame { get; set; }

    [JsonProperty("makeType")]
    public int MakeType { get; set; }

    [JsonProperty("pullback")]
    public bool Pullback { get; set; }

    [JsonProperty("pickPoint")]
    public string PickPoint { get; set; }

    [JsonProperty("isRC500Compatible")]
    public bool IsRC500Compatible { get; set; }

    /// <summary>
    /// Copies all ten properties one at a time into a new instance. Strings, numbers and bools
    /// cannot be changed through the copy, and SuspensionPoints is assigned as it stands.
    /// </summary>
    public object Clone()
    {
        return new ArrayFrameOptionsDTO
        {
            ArrayFrameType = this.ArrayFrameType,
            PullbackFrame = this.PullbackFrame,
            MakeType = this.MakeType,
            CableWeight = this.CableWeight,
            Pullback = this.Pullback,
            SuspensionMode = this.SuspensionMode,
            SuspensionPoints = this.SuspensionPoints,
            UniqueMechanicalId = this.UniqueMechanicalId,
            PickPoint = this.PickPoint,
            IsRC500Compatible = this.IsRC500Compatible
        };
    }

}
