using System.Collections.Generic;
using Newtonsoft.Json;

namespace PropertiesEngine;

/// <summary>
/// One item of the panel's view tree, a group or a property.
/// </summary>
public abstract class BasePropertyItemModel
{
    public string Id { get; set; }

    public string Name { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Title { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Type { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string State { get; set; }
}

/// <summary>
/// A group of the view tree with its items in template order.
/// </summary>
public sealed class CompositePropertyItemModel : BasePropertyItemModel
{
    [JsonProperty("label", NullValueHandling = NullValueHandling.Ignore)]
    public PropertyLabel Label { get; set; }

    [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
    public Metadata Metadata { get; set; }

    [JsonProperty("class", NullValueHandling = NullValueHandling.Ignore)]
    public string Class { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Layout { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<PossibleIcon> PossibleIcons { get; set; }

    public List<BasePropertyItemModel> Values { get; set; } = new List<BasePropertyItemModel>();
}

/// <summary>
/// The view tree of one asset (or of a multiple selection, with an empty Guid and no class).
/// </summary>
public sealed class AssetPropertyModel
{
    public string AssetId { get; set; }
    public string ClassName { get; set; }
    public List<BasePropertyItemModel> Values { get; set; }
}
