/*
 * Gathers the statistics for one array (weights, loads, limits, dimensions, centre of gravity,
 * rigging labels, view points and status flags) and makes fully independent copies of them. Seven
 * float properties pass each value set on them through TruncateValue before storing it. What is
 * read back is that processed value, not the raw one.
 */
using Common.MELDAVEL;
using Common.Mechanics;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace PredictionDTO.Mechanics;
public class OtherDetails : System.ICloneable
{
    #region Public Properties

    public string UniqueMechanicalId { get; set; }

    private float totalWeight;
    public float TotalWeight
    {
        get => totalWeight;
        set => totalWeight = (float)value.TruncateValue();
    }

    /// <summary>
    /// A null load is stored as null; only a value is unwrapped to float and passed through
    /// TruncateValue.
    /// </summary>
    private float? frontLoad;

    public float? FrontLoad
    {
        get => frontLoad;
        set => frontLoad = value != null ? (float)((float)value).TruncateValue() : value;
    }

    private float? rearLoad;
    public float? RearLoad
    {
        get => rearLoad;
        set => rearLoad = value != null ? (float)((float)value).TruncateValue() : value;
    }

    private float? loadLimit;
    public float? LoadLimit
    {
        get => loadLimit;
        set => loadLimit = value != null ? (float)((float)value).TruncateValue() : value;
    }

    /// <summary>
    /// SafetyFactor, like MinPullBackLoad, Width, PreferredSuspensionAngle and Z_EndOfArray, is
    /// stored exactly as set, with no truncation.
    /// </summary>
    public float SafetyFactor { get; set; }

    private float attachmentSpan;
    public float AttachmentSpan
    {
        get => attachmentSpan;
        set => attachmentSpan = (float)value.TruncateValue();
    }

    private float arrayDepth;

    public float ArrayDepth
    {
        get => arrayDepth;
        set => arrayDepth = (float)value.TruncateValue();
    }

    private float arrayHeight;
    public float ArrayHeight
    {
        get => arrayHeight;
        set => arrayHeight = (float)value.TruncateValue();
    }

    public float MinPullBackLoad { get; set; }

    public Point3DModel ArrayCoG { get; set; }

    public string SafetyFactorString { get; set; }

    public int?[] angleLabelsForRigging { get; set; }

    public float? PreferredSuspensionAngle { get; set; }

    public int SuspensionFrameType { get; set; }

    /// <summary>
    /// Joins the labels with " - ". A null array gives an empty string and a null entry gives an
    /// empty slot, so {2, null, 5} reads "2 -  - 5".
    /// </summary>
    public string AngleLabelsForRiggingString => angleLabelsForRigging == null ? string.Empty : string.Join(" - ", angleLabelsForRigging);

    public float? Z_EndOfArray { get; set; }

    public Point3DModel LHPoint { get; set; }

    public float Width { get; set; }

    public bool Status { get; set; }

    /// <summary>
    /// Starts empty; each outer key maps to an inner dictionary of ContainerEdge values keyed by
    /// string.
    /// </summary>
    public Dictionary<string, Dictionary<string, ContainerEdge>> ViewPoints { get; set; } = new();

    public string ext_bar_position { get; set; }

    public bool MechanicalInterference { get; set; }

    public bool WithinWeightLimit { get; set; }

    public bool IsRC500Compatible { get; set; }

    public List<Point3DModel> TT_Points { get; set; }

    #endregion

    /// <summary>
    /// Assigning through the setters passes the already truncated values through TruncateValue
    /// again. The Point3DModel members, the TT_Points entries and every ContainerEdge are cloned,
    /// the int? array is copied with Array.Clone, and both dictionary levels are rebuilt, so
    /// nothing mutable is shared. A null ViewPoints stays null, but a null inner dictionary would
    /// throw in ToDictionary.
    /// </summary>
    public object Clone()
    {
        return new OtherDetails
        {
            UniqueMechanicalId = UniqueMechanicalId,
            TotalWeight = TotalWeight,
            FrontLoad = FrontLoad,
            RearLoad = RearLoad,
            LoadLimit = LoadLimit,
            SafetyFactor = SafetyFactor,
            AttachmentSpan = AttachmentSpan,
            ArrayDepth = ArrayDepth,
            ArrayHeight = ArrayHeight,
            MinPullBackLoad = MinPullBackLoad,
            ArrayCoG = (Point3DModel)ArrayCoG?.Clone(),
            SafetyFactorString = SafetyFactorString,
            angleLabelsForRigging = (int?[])angleLabelsForRigging?.Clone(),
            PreferredSuspensionAngle = PreferredSuspensionAngle,
            SuspensionFrameType = SuspensionFrameType,
            Z_EndOfArray = Z_EndOfArray,
            LHPoint = (Point3DModel)LHPoint?.Clone(),
            ViewPoints = ViewPoints?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToDictionary(innerKvp => innerKvp.Key, innerKvp => (ContainerEdge)innerKvp.Value.Clone())),
            Width = Width,
            Status = Status,
            ext_bar_position = ext_bar_position,
            MechanicalInterference = MechanicalInterference,
            WithinWeightLimit = WithinWeightLimit,
            IsRC500Compatible = IsRC500Compatible,
            TT_Points = TT_Points?.Select(point => (Point3DModel)point.Clone()).ToList()
        };
    }
}
