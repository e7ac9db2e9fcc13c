/*
 * Holds the label, icon class, name and shortcut of a UI action as optional strings; each is left
 * out of the JSON when null, and Clone returns a new instance carrying the same four values.
 */
using System;
using Newtonsoft.Json;

namespace PropertiesEngine;

[Serializable]
public class ActionableValues : ICloneable
{
    [JsonProperty("actionLabel", NullValueHandling = NullValueHandling.Ignore)]
    public string ActionLabel { get; set; }

    [JsonProperty("actionIconClass", NullValueHandling = NullValueHandling.Ignore)]
    public string ActionIconClass { get; set; }

    [JsonProperty("actionName", NullValueHandling = NullValueHandling.Ignore)]
    public string ActionName { get; set; }

    [JsonProperty("actionShortCut", NullValueHandling = NullValueHandling.Ignore)]
    public string ActionShortCut { get; set; }

    /// <summary>
    /// Strings are immutable, so copying the four references gives an independent copy.
    /// </summary>
    public object Clone()
    {
        return new ActionableValues
        {
            ActionLabel = this.ActionLabel,
            ActionIconClass = this.ActionIconClass,
            ActionName = this.ActionName,
            ActionShortCut = this.ActionShortCut,
        };
    }
}
