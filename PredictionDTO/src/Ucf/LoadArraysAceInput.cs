/*
 * Input parameters for one array: filters, position and three angles, boundary and its offset,
 * input gain, predelay, amplification and horn settings, off-axis values, and the units placed
 * relative to the array. Only filters, units_Rel and amplificationType have explicit JSON names;
 * the other properties serialize under their property names. Clone produces a copy that clones the
 * filters and each unit rather than sharing them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PredictionDTO.Ucf
{
	public class LoadArraysAceInput : ICloneable
	{
		[JsonProperty("filters")]
		public Filters UcfFilters { get; set; } = new Filters();
		public CommonSgfEnums.ArrayType ArrayType { get; set; }
		public double PosX { get; set; }
		public double PosY { get; set; }
		public double PosZ { get; set; }
		public double HAngle { get; set; }
		public double VAngle { get; set; }
		public double RollAngle { get; set; }
		public string Boundary { get; set; }
		public double BoundaryOffset { get; set; }
		public double InputGain { get; set; }

		[Newtonsoft.Json.JsonProperty("units_Rel")]
		public IList<UnitsRelativeInput> UnitsRelatives { get; set; } = new List<UnitsRelativeInput>();

		public double Predelay { get; set; }
		public bool LockPredelay { get; set; }
		public string DirectivityMethod { get; set; }
		[Newtonsoft.Json.JsonProperty("amplificationType")]
		public CommonSgfEnums.AmplificationType AmplificationType { get; set; }
		public bool IsPatchesNeeded { get; set; }
		public CommonSgfEnums.HornOrientation HornOrientation { get; set; }
		public double OffAxis { get; set; }
		public double OffAxisV { get; set; }

		/// <summary>
		/// Clone lists every property by hand, so a property added to this class must also be added
		/// here or the copy keeps its default value. Null UcfFilters or UnitsRelatives stay null;
		/// otherwise each unit is cloned with UnitsRelativeInput.Clone into a new List.
		/// </summary>
		public object Clone()
		{
			return new LoadArraysAceInput()
			{
				ArrayType = ArrayType,
				PosX = PosX,
				PosY = PosY,
				PosZ = PosZ,
				HAngle = HAngle,
				VAngle = VAngle,
				RollAngle = RollAngle,
				Boundary = Boundary,
				BoundaryOffset = BoundaryOffset,
				InputGain = InputGain,
				Predelay = Predelay,
				LockPredelay = LockPredelay,
				DirectivityMethod = DirectivityMethod,
				AmplificationType = AmplificationType,
				IsPatchesNeeded = IsPatchesNeeded,
				HornOrientation = HornOrientation,
				OffAxis = OffAxis,
				OffAxisV = OffAxisV,
				UcfFilters = UcfFilters != null ? (Filters)UcfFilters.Clone() : null,
				UnitsRelatives = UnitsRelatives != null
				? new List<UnitsRelativeInput>(UnitsRelatives.Select(unit => (UnitsRelativeInput)unit.Clone()))
				: null
			};
		}
	}
}
