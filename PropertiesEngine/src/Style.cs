/*
 * Width limits for a control's style, written under CSS-like keys and omitted when null; Clone
 * copies the three strings into a new instance.
 */
using System;
using Newtonsoft.Json;

namespace PropertiesEngine;

[Serializable]
public class Style : ICloneable
{
    [JsonProperty("width", NullValueHandling = NullValueHandling.Ignore)]
    public string Width { get; set; }

    [JsonProperty("min-width", NullValueHandling = NullValueHandling.Ignore)]
    public string MinWidth { get; set; }

    [JsonProperty("max-width", NullValueHandling = NullValueHandling.Ignore)]
    public string MaxWidth { get; set; }

    public object Clone()
    {
        return new Style
        {
            Width = this.Width,
            MinWidth = this.MinWidth,
            MaxWidth = this.MaxWidth,
        };
    }
}
