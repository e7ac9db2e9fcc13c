using System;
using Newtonsoft.Json;

namespace PropertiesEngine;

/// <summary>
/// A leaf of the property tree as read from an asset template; its members carry the JSON keys of
/// the template and are what handlers fill before the panel's view is built.
/// </summary>
[Serializable]
public class Property : ICloneable
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonIgnore]
    public string Path { get; set; }

    [JsonProperty("title")]
    public string Title { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("value")]
    public object Value { get; set; }

    [JsonProperty("min")]
    public double Min { get; set; }

    [JsonProperty("max")]
    public double Max { get; set; }

    [JsonProperty("possibleValues")]
    public object[] PossibleValues { get; set; }

    [JsonProperty("tabValues")]
    public string[] TabValues { get; set; }

    [JsonProperty("titlePosition")]
    public string TitlePosition { get; set; }

    [JsonProperty("placeHolder")]
    public string PlaceHolder { get; set; }

    [JsonProperty("dependsOn")]
    public string DependsOn { get; set; }

    public bool IsConflict { get; set; }
    public bool IsModified { get; set; }
    public string BoundTo { get; set; }

    [JsonProperty("readonly")]
    public bool ReadOnly { get; set; }

    [JsonProperty("placeHolderClass")]
    public string PlaceHolderClass { get; set; }

    [JsonProperty("decimalDigits")]
    public int DecimalDigits { get; set; }

    [JsonProperty("unit")]
    public string Unit { get; set; }

    [JsonProperty("label")]
    public PropertyLabel Label { get; set; }

    [JsonProperty("metadata")]
    public Metadata Metadata { get; set; }

    [JsonProperty("icon")]
    public PropertyIcon Icon { get; set; }

    [JsonProperty("preValue")]
    public object PreValue { get; set; }

    [JsonProperty("directEmitEvent")]
    public bool DirectEmitEvent { get; set; }

    [JsonProperty("doNotCallPropertyUpdate")]
    public bool DoNotCallPropertyUpdate { get; set; }

    [JsonProperty("class")]
    public string Class { get; set; }

    /// <summary>
    /// Metadata is copied on its own; the other members are values or are replaced, not changed,
    /// by the handlers.
    /// </summary>
    public object Clone()
    {
        var property = (Property)MemberwiseClone();
        property.Metadata = (Metadata)Metadata?.Clone();
        return property;
    }
}
