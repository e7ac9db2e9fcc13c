/*
 * Serves per-unit and per-array loudspeaker properties (gain, delay, orientation, angles, bottom
 * height) mostly by passing ids straight to the partial-property data access, and builds the
 * headroom limit indicators for a cabinet section. GetLimitIndicationForCabinetSection asks
 * IsHeadroomApplicable once, then for each unit calls GetHeadroomTooltip, which formats every
 * headroom value through the data access and colours it with GetCabinetHeadroomIconColor.
 * GetAnglesForArray is the one path that also uses the mechanical configuration service: it loads
 * all units of the array before handing them on.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using System.Collections.Generic;
using System.Linq;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;
using Utilities;
using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	public class PartialPropertyService : IPartialPropertyService
	{
		private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
		private readonly ILoudspeakerPartialPropertyData _partialPropertyDataAccess;

		public PartialPropertyService(IMechanicalConfigurationService mechanicalConfigurationService,
			ILoudspeakerPartialPropertyData partialPropertyDataAccess)
		{
			_mechanicalConfigurationService = mechanicalConfigurationService;
			_partialPropertyDataAccess = partialPropertyDataAccess;
		}

		/// <summary>
		/// Per-unit lookups need both the mechanical id and the unit id; the array-level lookups
		/// below need only the array id.
		/// </summary>
		public double GetGainForUnit(string uniqueMechanicalId, string unitId)
		{
			return _partialPropertyDataAccess.GetGainForUnit(uniqueMechanicalId, unitId);
		}

		public double GetDelayForUnit(string uniqueMechanicalId, string unitId)
		{
			return _partialPropertyDataAccess.GetDelayForUnit(uniqueMechanicalId, unitId);
		}

		public string GetOrientationForUnit(string uniqueMechanicalId, string unitId)
		{
			return _partialPropertyDataAccess.GetOrientationLabelForUnit(uniqueMechanicalId, unitId);
		}

		public double GetGainForArray(string systemGroupArrayId)
		{
			return _partialPropertyDataAccess.GetGainForArray(systemGroupArrayId);
		}

		public double GetDelayForArray(string systemGroupArrayId)
		{
			return _partialPropertyDataAccess.GetDelayForArray(systemGroupArrayId);
		}

		/// <summary>
		/// get to render the limit indicator for the cabinet.
		/// </summary>
		/// <param name="acousticUnits"></param>
		/// <param name="headroomData"></param>
		/// <param name="isMeldavel"></param>
		/// <returns></returns>
		public List<LimitIndicationPropertyDTO> GetLimitIndicationForCabinetSection(
			List<AcousticUnitModel> acousticUnits, Dictionary<string, HeadroomModel> headroomData, bool isMeldavel)
		{
			// Returns one entry per input unit, in input order, with Id kept as the original
			// AcousticUnitId; a unit with no headroom entry gets a normal bullet and a null
			// tooltip.
			var unitStates = new List<LimitIndicationPropertyDTO>();
			// Asked once per call rather than once per unit, since it depends only on isMeldavel.
			var isHeadroomApplicable = IsHeadroomApplicable(isMeldavel);
			foreach (var unit in acousticUnits)
			{
				LimitIndicationTooltip headroomTooltips = null;
				// Headroom is keyed by "u_" plus the number after the first underscore, so "a_07"
				// looks up "u_7"; an id with no underscore or a non-numeric second part throws
				// here, and any third part is ignored.
				var number = System.Convert.ToInt32(unit.AcousticUnitId.Split('_')[1]);
				var unitId = "u_" + number;
				var iconClass = "normal-bullet";
				if (headroomData.TryGetValue(unitId, out var headroomModel))
				{
					headroomTooltips = GetHeadroomTooltip(headroomModel, isMeldavel, isHeadroomApplicable);
					// A single warning line anywhere in the unit's tooltip is enough to mark the
					// whole unit with a warning bullet.
					iconClass = headroomTooltips.TooltipsData.Any(x => x.IconClass == "warning-bullet")
						? "warning-bullet"
						: "normal-bullet";
				}

				unitStates.Add(new LimitIndicationPropertyDTO()
				{
					Id = unit.AcousticUnitId,
					IconClass = iconClass,
					Tooltip = headroomTooltips
				});
			}

			return unitStates;
		}

		public string GetCabinetHeadroomIconColor(string headroomValue)
		{
			return _partialPropertyDataAccess.GetCabinetHeadroomIconColor(headroomValue);
		}

		/// <summary>
		/// Builds a tooltip with a fixed heading and one line per shown headroom value. When
		/// isHeadroomApplicable is false every line reads "NA" with a normal bullet, so such a
		/// tooltip never raises the cabinet warning.
		/// </summary>
		public LimitIndicationTooltip GetHeadroomTooltip(HeadroomModel headroomModel, bool isMeldavel,
			bool isHeadroomApplicable)
		{
			const string tooltipHeading = "Headroom (dB) <br>";

			var headroomTooltips = new LimitIndicationTooltip()
			{
				Heading = new TooltipData()
				{
					Tooltip = tooltipHeading
				}
			};

			// A subwoofer shows only its "SUB" entry; any other entries in HeadroomValues are not
			// shown.
			if (headroomModel.IsSubwoofer)
			{
				var suboofer = headroomModel.HeadroomValues["SUB"];
				var tooltipHeadroomValue = isHeadroomApplicable
					? _partialPropertyDataAccess.GetTooltipHeadroomValue(suboofer, isMeldavel)
					: "NA";
				var iconClass =
					isHeadroomApplicable ? GetCabinetHeadroomIconColor(tooltipHeadroomValue) : "normal-bullet";
				headroomTooltips.TooltipsData.Add(new TooltipData()
				{
					IconClass = iconClass,
					Tooltip = "SUB: " + tooltipHeadroomValue
				});
			}
			else
			{
				// Other cabinets get one line per entry in enumeration order, labelled with the
				// entry key, so a key K gives "K: NA" when headroom is not applicable.
				foreach (var recordHeadroom in headroomModel.HeadroomValues)
				{
					var tooltipHeadroomValue = isHeadroomApplicable
						? _partialPropertyDataAccess.GetTooltipHeadroomValue(recordHeadroom.Value, isMeldavel)
						: "NA";
					var iconClass = isHeadroomApplicable
						? GetCabinetHeadroomIconColor(tooltipHeadroomValue)
						: "normal-bullet";

					headroomTooltips.TooltipsData.Add(new TooltipData()
					{
						IconClass = iconClass,
						Tooltip = recordHeadroom.Key + ": " + tooltipHeadroomValue
					});
				}
			}

			return headroomTooltips;
		}

		public void GetAnglesForArray(string systemGroupArrayId, string uniqueMechanicalId,
			Dictionary<string, object> properties)
		{
			// The method returns nothing, so any result reaches the caller only through the
			// properties dictionary passed on here.
			var allAcousticUnits =
				_mechanicalConfigurationService.GetAllUnits(uniqueMechanicalId, systemGroupArrayId);
			_partialPropertyDataAccess.GetAnglesForArray(allAcousticUnits, systemGroupArrayId, uniqueMechanicalId,
				properties);
		}

		public double GetVAngleForArray(string systemGroupArrayId)
		{
			return _partialPropertyDataAccess.GetVAngle(systemGroupArrayId);
		}

		public double GetRAngleForArray(string systemGroupArrayId)
		{
			return _partialPropertyDataAccess.GetRAngle(systemGroupArrayId);
		}

		public double GetHAngleForArray(string systemGroupArrayId)
		{
			var loudspeakerSystemGroupDTO = _partialPropertyDataAccess.GetSystemGroupUsingLoudspeakerId(systemGroupArrayId);
			return _partialPropertyDataAccess.GetHAngle(systemGroupArrayId);
		}

		public double GetZBottomForGroup(string systemGroupId)
		{
			var systemGroupDTO = _partialPropertyDataAccess.GetSystemGroup(systemGroupId);
			return systemGroupDTO.CenterPositions.BottomZ.TruncateValue();
		}

		public bool IsHeadroomApplicable(bool isMeldavel)
		{
			return _partialPropertyDataAccess.IsHeadroomApplicable(isMeldavel);
		}
	}
}
