/*
 * Newtonsoft.Json-mapped shapes for a dropdown: one option name plus a list of id and label pairs,
 * where the list starts empty rather than null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionAPI;

public class DropdownValuesList{

    [JsonProperty("dropdownOption")]
    public string DropdownOption { get; set; }

    [JsonProperty("dropdownValues")]
    public List<DropdownValues> DropdownValues { get; set; } = new List<DropdownValues>();
}

public class DropdownValues{

    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("label")]
    public string Label { get; set; }
}
