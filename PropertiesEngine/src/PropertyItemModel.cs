/*
 * Serializable description of one property control: its value and range, choices, placeholder, and
 * flags for conflict, modification and read-only state, plus nested label, metadata and icon
 * objects. Most optional members are left out when null.
 */
using Newtonsoft.Json;

namespace PropertiesEngine;

public sealed class PropertyItemModel : BasePropertyItemModel
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? Min { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public double? Max { get; set; } // to avoid the limit to get max an int or int64 length.

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Value { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public object[] PossibleValues { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string[] TabValues { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "titlePosition")]
    public string TitlePosition { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string PlaceHolder { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string DependsOn { get; set; }
    /// <summary>
    /// These three have no JsonProperty, so their keys follow the serializer's naming of the C#
    /// names, and they are always written.
    /// </summary>
    public bool IsConflict { get; set; }
    public bool IsModified { get; set; }
    public string BoundTo { get; set; }

    /// <summary>
    /// Serialized under the key readonly and always written, since a bool is never null.
    /// </summary>
    [JsonProperty("readonly")]
    public bool ReadOnly { get; set; }


    [JsonProperty("placeHolderClass", NullValueHandling = NullValueHandling.Ignore)]
    public string PlaceHolderClass { get; set; }

    /// <summary>
    /// An int is never null, so DecimalDigits is written even when it is 0.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public int DecimalDigits { get; set; }

    [JsonProperty("unit", NullValueHandling = NullValueHandling.Ignore)]
    public string Unit { get; set; }

    /// <summary>
    /// Only code in this assembly can set the label.
    /// </summary>
    [JsonProperty("label", NullValueHandling = NullValueHandling.Ignore)]
    public PropertyLabel Label { get; internal set; }

    [JsonProperty("metadata", NullValueHandling = NullValueHandling.Ignore)]
    public Metadata Metadata { get; set; }

    [JsonProperty("icon", NullValueHandling = NullValueHandling.Ignore)]
    public PropertyIcon Icon { get; set; }

    /// <summary>
    /// Typed as object, so any JSON value can be carried and is serialized as whatever it holds.
    /// </summary>
    [JsonProperty("preValue", NullValueHandling = NullValueHandling.Ignore)]
    public object PreValue { get; set; }

    [JsonProperty("directEmitEvent")]
    public bool DirectEmitEvent { get; set; } = false;

    [JsonProperty("doNotCallPropertyUpdate")]
    public bool DoNotCallPropertyUpdate { get; set; } = false;

    [JsonProperty("class", NullValueHandling = NullValueHandling.Ignore)]
    public string Class { get; set; }
}
