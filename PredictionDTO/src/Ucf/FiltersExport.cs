/*
 * Export form of Filters, using FilterForExport and CircuitGroupExport in place of the editable
 * types while keeping the same "asc", "aac" and "cg" keys; ArraySizeCompensation is the same type
 * in both.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class FiltersExport
    {
        [JsonProperty("asc")]
        public ArraySizeCompensation ArraySizeCompensation { get; set; } = new ArraySizeCompensation();

        [JsonProperty("aac")]
        public FilterForExport AtmosphericAbsorptionCompensation { get; set; } = new FilterForExport();

        [JsonProperty("cg")]
        public IList<CircuitGroupExport> CircuitGroup { get; set; } = new List<CircuitGroupExport>();
    }
}
