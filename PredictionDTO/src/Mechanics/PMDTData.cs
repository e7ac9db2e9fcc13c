/*
 * Links an id to a PMDT and to a list of float pairs read from the range_in_ground key; Id has no
 * attribute and keeps its C# name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PredictionDTO.Mechanics;

public class PMDTData
{
    public string Id { get; set; }

    [JsonProperty("range_in_ground")]
    public List<Tuple<float, float>> RangeInGroundStack { get; set; }

    [JsonProperty("pmdt")]
    public PMDT Pmdt { get; set; }
}
