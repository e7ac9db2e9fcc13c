/*
 * Filter settings for an array: array size compensation, atmospheric absorption compensation and a
 * list of circuit groups, serialized under the short keys "asc", "aac" and "cg". FiltersArrayModel
 * binds one Filters set to a system group array id. Both types clone by delegating to the Clone
 * method of each nested type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PredictionDTO.Ucf
{
	public class Filters : ICloneable
	{
		[JsonProperty("asc")]
		public ArraySizeCompensation ArraySizeCompensation { get; set; } = new ArraySizeCompensation();

		[JsonProperty("aac")]
		public Filter AtmosphericAbsorptionCompensation { get; set; } = new Filter();

		[JsonProperty("cg")]
		public IList<CircuitGroup> CircuitGroup { get; set; } = new List<CircuitGroup>();
		/// <summary>
		/// Each part is cloned only when non-null, so a null component stays null in the copy;
		/// circuit groups are cloned one by one into a new List.
		/// </summary>
		public object Clone()
		{
			return new Filters
			{
				ArraySizeCompensation = this.ArraySizeCompensation != null ? (ArraySizeCompensation)this.ArraySizeCompensation.Clone() : null,
				AtmosphericAbsorptionCompensation = AtmosphericAbsorptionCompensation != null ? (Filter)AtmosphericAbsorptionCompensation.Clone() : null,
				CircuitGroup = this.CircuitGroup != null ? this.CircuitGroup.Select(x => (CircuitGroup)x.Clone()).ToList() : null
			};
		}
	}

	public class FiltersArrayModel : ICloneable
	{
		public Filters Filters { get; set; } = new Filters();
		public string SystemGroupArrayId { get; set; }
		public object Clone()
		{
			return new FiltersArrayModel
			{
				Filters = (Filters)this.Filters.Clone(),
				SystemGroupArrayId = SystemGroupArrayId
			};
		}
	}
}
