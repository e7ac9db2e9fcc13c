/*
 * Computed output geometry for one array: nullable aim, left, top and mean-position vectors
 * (absolute and relative), boundary coordinates in 3D and relative form split into one list per
 * axis, and per-unit results under "units_ace".
 */
using System;
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
	public class LoadArraysAceOutput : ICloneable
	{
		public double? AimX { get; set; }
		public double? AimY { get; set; }
		public double? AimZ { get; set; }
		public double? LeftX { get; set; }
		public double? LeftY { get; set; }
		public double? LeftZ { get; set; }
		public double? MeanRelPosX { get; set; }
		public double? MeanRelPosY { get; set; }
		public double? MeanRelPosZ { get; set; }
		public double? MeanPosX { get; set; }
		public double? MeanPosY { get; set; }
		public double? MeanPosZ { get; set; }
		public double? TopX { get; set; }
		public double? TopY { get; set; }
		public double? TopZ { get; set; }
		public List<double> Boundary3Dxx { get; set; } = new List<double>();
		public List<double> Boundary3Dyy { get; set; } = new List<double>();
		public List<double> Boundary3Dzz { get; set; } = new List<double>();
		public List<double> BoundaryRelxx { get; set; } = new List<double>();
		public List<double> BoundaryRelyy { get; set; } = new List<double>();
		public List<double> BoundaryRelzz { get; set; } = new List<double>();
		[Newtonsoft.Json.JsonProperty("units_ace")]
		public IList<UnitsAceOutput> UnitsAce { get; set; } = new List<UnitsAceOutput>();

		/// <summary>
		/// MemberwiseClone copies every field; UnitsAce is then replaced with a new list holding
		/// the same UnitsAceOutput objects, so adding or removing units on the copy leaves the
		/// source list unchanged, while editing a unit shows in both.
		/// </summary>
		public object Clone()
		{
			var clone = (LoadArraysAceOutput)this.MemberwiseClone();
			clone.UnitsAce = new List<UnitsAceOutput>();

			foreach (var unit in this.UnitsAce)
			{
				clone.UnitsAce.Add(unit);
			}

			return clone;
		}
	}
}
