/*
 * Models the 2D acoustic result read from JSON. It holds three plane lists (on-axis, positive
 * off-axis and negative off-axis) and the on-axis impact points. NewAcoustic2DAceResponse pairs
 * that result with one load-arrays output.
 */
using Newtonsoft.Json;
using PredictionDTO.Ucf;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO;

public class Acoustic2DAceResponse
{
    [JsonProperty("Planes2D")] public List<Acoustic2DPlaneFromAce> Planes2D { get; set; }

    [JsonProperty("Planes2DOffAxisPositive")]
    public List<Acoustic2DPlaneFromAce> Planes2DOffAxisPositive { get; set; }

    [JsonProperty("Planes2DOffAxisNegative")]
    public List<Acoustic2DPlaneFromAce> Planes2DOffAxisNegative { get; set; }

    /// <summary>
    /// The JSON key onaxis_imp_p is read into ImpactPoints2D.
    /// </summary>
    [JsonProperty("onaxis_imp_p")]
    public List<OnAxisImpactPoint> ImpactPoints2D { get; set; }
}

public class NewAcoustic2DAceResponse
{
    public Acoustic2DAceResponse Acoustic2DAceResponse { get; set; }
    public NewLoadArraysAceOutput NewLoadArraysAceOutput { get; set; }
}
