/*
 * Circuit group model holding a throw-distance-compensation filter, a list of user filters, an id
 * and a name. CircuitGroup is the editable form with a deep Clone, and CircuitGroupExport mirrors
 * it with FilterForExport entries and an integer id.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public class CircuitGroup : ICloneable
    {
        [JsonProperty("tdc")]
        public Filter ThrowDistanceCompensation { get; set; } = new Filter();

        [JsonProperty("user")]
        public List<Filter> User { get; set; } = new List<Filter>();

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The tdc filter and each user filter are cloned through Filter.Clone into new objects and
        /// a new List, while Id and Name are copied as-is.
        /// </summary>
        public object Clone()
        {
            return new CircuitGroup()
            {
                Id = Id,
                Name = Name,
                ThrowDistanceCompensation = (Filter)ThrowDistanceCompensation.Clone(),
                User = User.ConvertAll(x => (Filter)x.Clone())
            };
        }
    }

    public class CircuitGroupExport
    {
        [JsonProperty("tdc")]
        public FilterForExport ThrowDistanceCompensation { get; set; } = new FilterForExport();

        [JsonProperty("user")]
        public List<FilterForExport> User { get; set; } = new List<FilterForExport>();

        /// <summary>
        /// Unlike CircuitGroup.Id, the export id is an int, written under the same "id" key.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
