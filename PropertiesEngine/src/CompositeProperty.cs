/*
 * Models a group of the property tree and the icons a group can offer, both read from template
 * JSON through the attributes on their members. Clone gives an independent copy: the shallow
 * MemberwiseClone is followed by fresh copies of the metadata, the icon list and both child id
 * sets, so a handler can change a clone's children or icons without touching the stored group.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PropertiesEngine;

/// <summary>
/// A group of the property tree; it names its child groups and leaves by Id only, the PropertyModel
/// holds them.
/// </summary>
[Serializable]
public class CompositeProperty : ICloneable
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// Ignored by JSON, so a deserialized group has no path until code sets one.
    /// </summary>
    [JsonIgnore]
    public string Path { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("layout")]
    public string Layout { get; set; }

    [JsonProperty("possibleIcons")]
    public List<PossibleIcon> PossibleIcons { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("label")]
    public PropertyLabel Label { get; set; }

    [JsonProperty("metadata")]
    public Metadata Metadata { get; set; }

    [JsonProperty("class")]
    public string Class { get; set; }

    /// <summary>
    /// Both child id sets are ignored by JSON, so a freshly read group starts with both sets empty.
    /// </summary>
    [JsonIgnore]
    public HashSet<string> CompositePropertyChildren { get; set; } = new HashSet<string>();

    [JsonIgnore]
    public HashSet<string> Properties { get; set; } = new HashSet<string>();

    public object Clone()
    {
        var property = (CompositeProperty)MemberwiseClone();
        property.Metadata = (Metadata)Metadata?.Clone();
        property.PossibleIcons = PossibleIcons?.Select(x => (PossibleIcon)x.Clone()).ToList();
        // New sets over the same ids; without them, adding a child to the clone would add it to
        // the original too.
        property.CompositePropertyChildren = new HashSet<string>(CompositePropertyChildren);
        property.Properties = new HashSet<string>(Properties);
        return property;
    }
}

/// <summary>
/// An icon that a group offers, with its tooltip; handlers disable it or change the tooltip.
/// </summary>
[Serializable]
public class PossibleIcon : ICloneable
{
    [JsonProperty("iconName")]
    public string IconName { get; set; }

    [JsonProperty("iconPath", NullValueHandling = NullValueHandling.Ignore)]
    public string IconPath { get; set; }

    [JsonProperty("iconTooltipValue", NullValueHandling = NullValueHandling.Ignore)]
    public string IconTooltipValue { get; set; }

    [JsonProperty("disabled")]
    public bool Disabled { get; set; }

    /// <summary>
    /// A shallow copy is enough here, as every member is a string or a bool.
    /// </summary>
    public object Clone() => MemberwiseClone();
}
