/*
 * Copies array positions, group positions and cabinet angles from loudspeaker arrays into a shared
 * clipboard store, and pastes them onto other arrays or system groups. It also deletes system
 * groups and arrays. Each copy method reads from data access, writes the clipboard and returns an
 * enabled paste-state DTO. Paste methods read the clipboard, convert meters to feet when app
 * settings require it, and push values through the position or mechanical configuration services.
 * A cabinet-angle paste checks every angle against what the target units allow before it writes
 * any of them, and then asks the mechanics service to refresh each mechanical configuration in the
 * group. Deletion clears the static active ids in AcousticStateSettings and the selected asset id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using static Utilities.EnumHelper;
using PredictionSystems;
using Infrastructure;
using Utilities;
using PredictionDTO.Property;
using PredictionDTO.FEResponse;
using Newtonsoft.Json;
using PredictionDTO.Mechanics;
using PredictionDTO.AcousticsDTO;
using static Utilities.SystemGroupConstants;

namespace VenueSynthesisService.AcousticsAndMechanics
{
	/// <summary>
	/// Represents a service that allows copy-paste of array configuration etc on GEO FE.
	/// </summary>
	public class AcousticOperationsService : Interfaces.IAcousticOperationsService
	{
		/// <summary>
		/// UnitType value that the neighbour checks below compare against to treat a unit as
		/// mechanical, for example a base plate.
		/// </summary>
		private const int MechanicalUnitType = 1;

		#region ",[Depdendency Injection]"

		private readonly Interfaces.ILoudSpeakerRule _loudSpeakerRule;
		private readonly Interfaces.IArraySystemsService _arraySystemsService;
		private readonly Interfaces.IMechanicsService _mechanicsService;
		private readonly Interfaces.ILoudSpeakerPositionPropertyService _loudSpeakerPositionPropertyService;
		private readonly Interfaces.ILoudSpeakerGeneralPropertyService _loudSpeakerGeneralPropertyService;
		/// <summary>
		/// Holds the copied positions and angles between a Copy call and the matching Paste call,
		/// so the two calls can come from different requests.
		/// </summary>
		private readonly VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerOperationsClipboard _acousticOperationsClipboard;
		private readonly VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerOperationsDataAccess _loudspeakerOperationsDataAccess;
		/// <summary>
		/// Two fields share this interface type. The code uses this one for the suspended and
		/// point-source checks, and _predictionAcousticsAPIs for listing array acoustic units and
		/// the pin-position query.
		/// </summary>
		private readonly PredictionSystems.Interfaces.IPredictionAccousticsAPIs _predictionAcousticAPIs;
		private readonly Interfaces.IMechanicalConfigurationService _mechanicalConfigurationService;
		private readonly Interfaces.INewArrayLoaderService _newArrayLoaderService;
		private readonly VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakersDataAccess _loudspeakersDataAccess;
		private readonly Interfaces.IAppSettingsService _appSettingsService;
		private readonly PredictionSystems.Interfaces.IPredictionAccousticsAPIs _predictionAcousticsAPIs;
		private readonly Interfaces.IAssetIdService _assetIdService;


		/// <summary>
		/// Instantiates a new instance of the <see cref="AcousticOperationsService"/> class.
		/// </summary>
		public AcousticOperationsService(Interfaces.ILoudSpeakerRule loudSpeakerRule, Interfaces.IArraySystemsService arraySystemsService,
			Interfaces.IMechanicsService mechanicsService, Interfaces.ILoudSpeakerPositionPropertyService loudSpeakerPositionPropertyService,
			Interfaces.ILoudSpeakerGeneralPropertyService loudSpeakerGeneralPropertyService, VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerOperationsClipboard acousticOperationsClipboard,
			VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakerOperationsDataAccess loudspeakerOperationsDataAccess, PredictionSystems.Interfaces.IPredictionAccousticsAPIs predictionAcousticAPIs,
			Interfaces.IMechanicalConfigurationService mechanicalConfigurationService, Interfaces.INewArrayLoaderService newArrayLoaderService,
			VenueSynthesisDataAccess.Interfaces.Acoustics.ILoudspeakersDataAccess loudspeakersDataAccess, Interfaces.IAppSettingsService appSettingsService,
			PredictionSystems.Interfaces.IPredictionAccousticsAPIs predictionAcousticsAPIs,
			Interfaces.IAssetIdService assetIdService)
		{
			_loudSpeakerRule = loudSpeakerRule;
			_arraySystemsService = arraySystemsService;
			_mechanicsService = mechanicsService;
			_loudSpeakerPositionPropertyService = loudSpeakerPositionPropertyService;
			_loudSpeakerGeneralPropertyService = loudSpeakerGeneralPropertyService;
			_acousticOperationsClipboard = acousticOperationsClipboard;
			_loudspeakerOperationsDataAccess = loudspeakerOperationsDataAccess;
			_predictionAcousticAPIs = predictionAcousticAPIs;
			_mechanicalConfigurationService = mechanicalConfigurationService;
			_newArrayLoaderService = newArrayLoaderService;
			_loudspeakersDataAccess = loudspeakersDataAccess;
			_appSettingsService = appSettingsService;
			_predictionAcousticsAPIs = predictionAcousticsAPIs;
			_assetIdService = assetIdService;
		}
		#endregion

		/// <summary>
		/// Obtains the array positions of an array and puts them in the clip board.
		/// </summary>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		/// <returns>PasteArrayPositionsStateDTO.</returns>
		public PasteArrayPositionsStateDTO CopyArrayPositions(string loudspeakerId)
		{
			// The configuration name is mapped to the Configuration enum through its description,
			// and the rule decides whether the top position is the reference point that gets read.
			var systemName = _arraySystemsService.GetConfiguration(loudspeakerId);
			bool useTopPosition = _loudSpeakerRule.UseTopPosition(systemName.GetValueFromDescription<Configuration>());
			var arrayPositions = _loudspeakerOperationsDataAccess.GetArrayPositions(loudspeakerId, useTopPosition);
			_acousticOperationsClipboard.SetArrayPositionsToClipboard(arrayPositions);
			return EnabledPasteArrayPositionsState();
		}

		/// <summary>
		/// Obtains the group positions of the system group array and puts them in the clip board.
		/// </summary>
		/// <param name="systemGroupId">The system group identifier.</param>
		/// <returns>PasteGroupPositionsStateDTO.</returns>
		public PasteGroupPositionsStateDTO CopyGroupPositions(string systemGroupId)
		{
			// The whole group uses the configuration of its first array to choose between top and
			// default reference positions.
			var baseGroupArrayId = _loudSpeakerRule.GetFirstArrayIdInSystemGroup(systemGroupId);
			var systemName = _arraySystemsService.GetConfiguration(baseGroupArrayId);
			bool useTopPosition = _loudSpeakerRule.UseTopPosition(systemName.GetValueFromDescription<Configuration>());
			var groupPositions = _loudspeakerOperationsDataAccess.GetGroupPositions(systemGroupId, useTopPosition);
			_acousticOperationsClipboard.SetGroupPositionsToClipboard(groupPositions);
			return EnabledPasteGroupPositionsState();
		}

		/// <summary>
		/// Pastes the array position from clip board to GEO FE.
		/// </summary>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		/// <param name="param">The parameter.</param>
		public List<string> PasteArrayPositions(string loudspeakerId, out LoudSpeakerPropertyUpdateOutParam param)
		{
			// The clipboard list is read by index as X, Y, Z, so it needs at least three entries.
			// Values are stored in meters and converted to feet only when the settings ask for it.
			var arrayPositions = _acousticOperationsClipboard.GetArrayPositionsFromClipboard();
			bool unitConversionRequired = _appSettingsService.UnitConversionRequired();
			_loudSpeakerPositionPropertyService.UpdateProperty(loudspeakerId,
				new KeyValuePair<string, string>("posX", Convert.ToString(unitConversionRequired ? arrayPositions[0].ConvertMetersToFeet() : arrayPositions[0])), out param);
			// The out value of this Y update is discarded. The caller's param, and so the returned
			// id list, comes from the X update.
			_loudSpeakerPositionPropertyService.UpdateProperty(loudspeakerId,
				new KeyValuePair<string, string>("posY", Convert.ToString(unitConversionRequired ? arrayPositions[1].ConvertMetersToFeet() : arrayPositions[1])), out var param2);

			// Z goes through HandleZPosition rather than UpdateProperty, so it is applied by a
			// separate path.
			_loudSpeakerPositionPropertyService.HandleZPosition(loudspeakerId,
				new KeyValuePair<string, string>("posZ", Convert.ToString(unitConversionRequired ? arrayPositions[2].ConvertMetersToFeet() : arrayPositions[2])));
			// Once the array has moved, the position of the system group that owns it is
			// recalculated.
			var sgId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(loudspeakerId);

			_loudSpeakerPositionPropertyService.UpdateGroupPosition(sgId);

			return param.ImpactedSystemGroupArrayIds.ToList();
		}

		/// <summary>
		/// Pastes the group position from clip board to GEO FE.
		/// </summary>
		/// <param name="systemGroupId">The System group identifier.</param>
		/// <param name="param">The parameter.</param>
		public void PasteGroupPositions(string systemGroupId, out LoudSpeakerPropertyUpdateOutParam param)
		{
			// GroupPositions is read by index as X, Y, Z and needs three entries. RotationAngle
			// and Spacing travel with the positions.
			var groupArrayPositions = _acousticOperationsClipboard.GetGroupPositionsFromClipboard();
			bool unitConversionRequired = _appSettingsService.UnitConversionRequired();
			_loudSpeakerPositionPropertyService.UpdateProperty(systemGroupId,
				new KeyValuePair<string, string>("groupPositionX", Convert.ToString(unitConversionRequired ? groupArrayPositions.GroupPositions[0].ConvertMetersToFeet() : groupArrayPositions.GroupPositions[0])), out param);
			_loudSpeakerPositionPropertyService.UpdateProperty(systemGroupId,
				new KeyValuePair<string, string>("groupPositionY", Convert.ToString(unitConversionRequired ? groupArrayPositions.GroupPositions[1].ConvertMetersToFeet() : groupArrayPositions.GroupPositions[1])), out var param2);

			_loudSpeakerPositionPropertyService.HandleGroupZPosition(systemGroupId,
				new KeyValuePair<string, string>("groupPositionZ", Convert.ToString(unitConversionRequired ? groupArrayPositions.GroupPositions[2].ConvertMetersToFeet() : groupArrayPositions.GroupPositions[2])));

			// The rotation is an angle, so it is passed as copied, without the meters-to-feet
			// conversion used for the distances.
			_loudSpeakerPositionPropertyService.HandleOrientationAngleChange(systemGroupId, Convert.ToString(groupArrayPositions.RotationAngle));

			var layoutMethod = _loudspeakersDataAccess.GetLayoutMethod(systemGroupId);

			// Spacing is only meaningful for the Auto layout. For other methods, the
			// copied spacing is ignored.
			if (layoutMethod == Method.Auto)
			{
				// Spacing is a distance, so it gets the same conversion as the positions. The out
				// value is not used.
				_loudSpeakerPositionPropertyService.UpdateProperty(systemGroupId,
				new KeyValuePair<string, string>("spacingProperty", Convert.ToString(unitConversionRequired ? groupArrayPositions.Spacing.ConvertMetersToFeet() : groupArrayPositions.Spacing)), out var param3);
			}
		}

		/// <summary>
		/// Obtains the cabinet angle positions of an array and puts them in the clip board.
		/// </summary>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		/// <returns>PasteCabinetAnglesStateDTO.</returns>
		public PasteCabinetAnglesStateDTO CopyCabinetAngles(string loudspeakerId)
		{
			// The acoustic units come from the mechanical configuration of this array and are read
			// in stack order.
			var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(loudspeakerId);
			var systemConfig = _arraySystemsService.GetConfiguration(loudspeakerId);
			var acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
			// Suspended and point-source systems are treated alike here: both copy a leading V
			// angle and skip units that hang below a mechanical unit.
			var isCeilingSuspended = _predictionAcousticAPIs.IsSuspendedSystem(systemConfig) || _predictionAcousticAPIs.IsPointSourceSystem(systemConfig);
			var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(loudspeakerId);
			// The list is handed to GetAllUnitsOfArray before the loops below read it, so the
			// copied angles reflect whatever that call does to it.
			_mechanicsService.GetAllUnitsOfArray(acousticUnits, arrayId, isCeilingSuspended, uniqueMechanicalId, systemConfig);
			var angles = new List<double>();

			// Suspended example: units [A, M, B, C] where M is mechanical give [V, A? no, M, C].
			// Index 0 is replaced by the array V angle, M is kept, B is skipped because M sits
			// above it, and C is kept.
			if (isCeilingSuspended)
			{
				var VAngle = _loudspeakerOperationsDataAccess.GetVAngle(loudspeakerId);
				angles.Add(VAngle);
				for (int i = 1; i < acousticUnits.Count; i++)
				{
					if (IsAttachedtoMechanicalUnit(acousticUnits, i)) continue;

					angles.Add(acousticUnits[i].AngleLabel);
				}
			}
			else
			{
				// Ground-stack example: [A, B, P] where P is mechanical gives [A, P]. B is skipped
				// because a mechanical unit follows it, and the last unit is never skipped.
				for (int i = 0; i < acousticUnits.Count; i++)
				{
					if (IsUnitAttachedToBP(acousticUnits[i], acousticUnits)) continue;

					angles.Add(acousticUnits[i].AngleLabel);
				}
			}
			// The single entry is keyed by system configuration, so the paste side can compare
			// suspension types before it applies the angles.
			var dictionary = new Dictionary<string, List<double>>
			{
				{ systemConfig, angles }
			};

			_acousticOperationsClipboard.SetCabinetAnglesToClipboard(dictionary);
			return EnabledPasteCabinetAnglesState();
		}

		/// <summary>
		/// Pastes the cabinet angles from clip board to GEO FE.
		/// </summary>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		public Utilities.StatusCheck.Status PasteCabinetAngles(string loudspeakerId, out List<string> linkedLoudspeakerIds, out bool canPaste)
		{
			// Assigned first, so the out value is an empty list on every path that does not reach
			// the group update.
			linkedLoudspeakerIds = new List<string>();
			var angles = _acousticOperationsClipboard.GetCabinetAnglesFromClipboard();
			// This expects a prior CopyCabinetAngles. First() on an empty dictionary throws
			// InvalidOperationException.
			var copiedSystemConfig = angles.First().Key;
			var isCeilingSuspended = _predictionAcousticAPIs.IsSuspendedSystem(copiedSystemConfig) ||
									 _predictionAcousticAPIs.IsPointSourceSystem(copiedSystemConfig);

			var currentSystemConfig = _arraySystemsService.GetConfiguration(loudspeakerId);
			var isCurrentArrayCeilingSuspended = _predictionAcousticAPIs.IsSuspendedSystem(currentSystemConfig) ||
										  _predictionAcousticAPIs.IsPointSourceSystem(currentSystemConfig);
			// Pasting is allowed only between arrays of the same kind: both suspended or point
			// source, or both ground stack.
			canPaste = isCeilingSuspended == isCurrentArrayCeilingSuspended;

			// Stays Failure if the kinds differ, if an angle fails validation, or if the group has
			// no mechanical ids.
			var reorderStatus = Utilities.StatusCheck.Status.Failure;
			if (canPaste)
			{
				var uniqueMechanicalId = _mechanicsService.GetUniqueMechanicalId(loudspeakerId);
				// The paste helpers remove entries from this list, so it is fetched through the
				// clone accessor rather than GetAcousticUnits as in the copy path.
				var acousticUnits = _mechanicalConfigurationService.GetAcousticUnitsClone(uniqueMechanicalId);

				var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(loudspeakerId);
				_mechanicsService.GetAllUnitsOfArray(acousticUnits, arrayId, isCurrentArrayCeilingSuspended, uniqueMechanicalId, currentSystemConfig);
				var anglesList = angles.First().Value;

				// These array units carry the acoustic unit types that the subwoofer check needs.
				var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, currentSystemConfig);

				if (isCurrentArrayCeilingSuspended)
				{
					bool isConfigurablePinPosition = _predictionAcousticsAPIs.IsConfigurablePinPosition(arrayId, currentSystemConfig);
					canPaste = PasteToSuspendedArray(arrayAcousticUnits, uniqueMechanicalId, loudspeakerId, acousticUnits, anglesList, isConfigurablePinPosition);
				}
				else
				{
					canPaste = PasteToGSArray(uniqueMechanicalId, loudspeakerId, acousticUnits, anglesList);
				}
				if (canPaste)
				{
					var systemGroupId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(loudspeakerId);
					var meSIds = _mechanicsService.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);

					// The linked ids are fetched again on each pass with the same argument. The
					// returned status is the one from the last mechanical id that was processed.
					foreach (var meSId in meSIds)
					{
						linkedLoudspeakerIds = _arraySystemsService.GetAllSameGroupArrayIds(loudspeakerId);
						reorderStatus = _mechanicsService.FetchAndUpdateMEData(linkedLoudspeakerIds, loudspeakerId, meSId, new KeyValuePair<string, string>(), true, false);
					}
				}

			}
			return reorderStatus;
		}

		/// <summary>
		/// Pastes to ground stack array.
		/// </summary>
		/// <param name="uniqueMechId">The mechanics Id.</param>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		/// <param name="acousticUnits">The acoustic units.</param>
		/// <param name="angles">The angles.</param>
		private bool PasteToGSArray(string uniqueMechId, string loudspeakerId, List<AcousticUnitModel> acousticUnits, List<double> angles)
		{
			var result = true;

			// Removes the units that the copy skipped, those with a mechanical unit directly after
			// them, so the list lines up with the copied angles.
			for (int i = 0; i < acousticUnits.Count - 1; i++)
			{
				if (!IsUnitAttachedToBP(acousticUnits[i], acousticUnits)) continue;

				acousticUnits.Remove(acousticUnits[i]);

			}

			// Units and angles are paired from the end. With 4 units and 3 angles, units 3, 2 and
			// 1 take angles 2, 1 and 0, and unit 0 keeps its angle.
			for (int i = acousticUnits.Count - 1, j = angles.Count - 1;
				 i >= 0 && j >= 0; i--, j--)
			{
				// Ids with the mechunit_ prefix are mechanical units. When they have a
				// ground-stack range, that range is checked; otherwise the product's possible
				// angles are.
				if (acousticUnits[i].AcousticUnitId.StartsWith("mechunit_"))
				{
					var anglesRange = _arraySystemsService.GetAnglesRangeForGroundStack(acousticUnits[i].ProductId, loudspeakerId, acousticUnits[i].AcousticUnitId);
					if (anglesRange != null)
					{
						var angleSteps = GetStepAnglesFromRange(anglesRange.Item1, anglesRange.Item2);
						var contains = angleSteps.Contains(angles[j]);
						if (!contains)
						{
							// Validation is all or nothing: the first angle that is not allowed
							// stops the check, and no angle is written.
							result = false;
							break;
						}
					}
					else
					{
						var contains = _arraySystemsService.GetPossibleAnglesForSpeaker(acousticUnits[i].ProductId).Contains(angles[j]);
						if (!contains)
						{
							result = false;
							break;
						}
					}
				}
				else
				{

					var contains = _arraySystemsService.GetPossibleAnglesForSpeaker(acousticUnits[i].ProductId).Contains(angles[j]);
					if (!contains)
					{
						result = false;
						break;
					}
				}
			}
			if (result)
			{
				// The write pass repeats the same pairing from the end. Mechanical units are
				// updated through UpdateMechanicalUnitAngles whether or not a range was found, and
				// cabinets through UpdateCabinetAngles.
				for (int i = acousticUnits.Count - 1, j = angles.Count - 1; i >= 0 && j >= 0; i--, j--)
				{
					if (acousticUnits[i].AcousticUnitId.StartsWith("mechunit_"))
					{
						var anglesRange = _arraySystemsService.GetAnglesRangeForGroundStack(acousticUnits[i].ProductId, loudspeakerId, acousticUnits[i].AcousticUnitId);
						if (anglesRange != null)
						{
							_mechanicalConfigurationService.UpdateMechanicalUnitAngles(acousticUnits[i].AcousticUnitId, angles[j], uniqueMechId);
						}
						else
							_mechanicalConfigurationService.UpdateMechanicalUnitAngles(acousticUnits[i].AcousticUnitId, angles[j], uniqueMechId);
					}
					else
						_mechanicalConfigurationService.UpdateCabinetAngles(acousticUnits[i].AcousticUnitId, angles[j], uniqueMechId);
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the step angles from range.
		/// </summary>
		/// <param name="minAngle">The min angle.</param>
		/// <param name="maxAngle">The maximum angle.</param>
		private List<double> GetStepAnglesFromRange(double minAngle, double maxAngle)
		{
			// Lists every candidate from minAngle up to maxAngle inclusive in 0.1 steps. Each
			// value is added, then 0.1 is added, then the sum is passed through TruncateValue
			// before the bound check. The caller tests membership with exact double equality, so a
			// copied angle must match one of these values exactly.
			var angleSteps = new List<double>();
			var resolution = 0.1;
			for (var angle = minAngle; angle <= maxAngle; angle = angle.TruncateValue())
			{
				angleSteps.Add(angle);
				angle += resolution;
			}
			return angleSteps;
		}

		/// <summary>
		/// Determines whether the unit is attached to Basdplate for ground stack arrays.
		/// </summary>
		/// <param name="acousticUnit">The acoustic unit.</param>
		/// <param name="acousticUnits">The acoustic units.</param>
		private static bool IsUnitAttachedToBP(AcousticUnitModel acousticUnit, List<AcousticUnitModel> acousticUnits)
		{
			// True when the unit is not the last one and the next unit is mechanical. The lookup
			// goes through IndexOf, which finds the first equal entry in the list.
			var indexOfCurrentUnit = acousticUnits.IndexOf(acousticUnit);
			return IsNotLastUnitInArray(acousticUnits, indexOfCurrentUnit) &&
				   HasBasePlateBelowIt(acousticUnits, indexOfCurrentUnit);
		}

		/// <summary>
		/// Determines whether the unit is attached to a mechanical unit for ceiling suspended arrays.
		/// </summary>
		/// <param name="acousticUnits">The acoustic units.</param>
		/// <param name="index">The current index.</param>
		private bool IsAttachedtoMechanicalUnit(List<AcousticUnitModel> acousticUnits, int index)
		{
			// Reads the unit at index - 1, so index must be at least 1. Both callers start their
			// loops at 1.
			return acousticUnits[index - 1].UnitType.Equals(MechanicalUnitType);
		}

		/// <summary>
		/// Determines whether [has base plate below it] [the specified acoustic units].
		/// </summary>
		/// <param name="acousticUnits">The acoustic units.</param>
		/// <param name="indexOfCurrentUnit">Index of the current unit.</param>
		private static bool HasBasePlateBelowIt(List<AcousticUnitModel> acousticUnits, int indexOfCurrentUnit)
		{
			// Reads index + 1. IsUnitAttachedToBP calls this only after IsNotLastUnitInArray has
			// passed, thanks to the short-circuit &&.
			var acousticUnitType = acousticUnits[indexOfCurrentUnit + 1].UnitType;
			return acousticUnitType.Equals(MechanicalUnitType);
		}

		/// <summary>
		/// Determines whether [is not last unit in array] [the specified acoustic units].
		/// </summary>
		/// <param name="acousticUnits">The acoustic units.</param>
		/// <param name="indexOfCurrentUnit">Index of the current unit.</param>
		private static bool IsNotLastUnitInArray(List<AcousticUnitModel> acousticUnits, int indexOfCurrentUnit)
		{
			return indexOfCurrentUnit < acousticUnits.Count - 1;
		}

		/// <summary>
		/// Pastes to suspended array.
		/// </summary>
		/// <param name="uniqueMechId">The mechanics ID.</param>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		/// <param name="acousticUnits">The acoustic units.</param>
		/// <param name="angles">The angles.</param>
		private bool PasteToSuspendedArray(List<ArrayAcousticUnit> arrayAcousticUnits, string uniqueMechId, string loudspeakerId, List<AcousticUnitModel> acousticUnits, List<double> angles, bool isConfigurablePinPosition)
		{
			var result = true;
			var sgId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(loudspeakerId);
			// Mirrors the copy path by dropping the units whose predecessor is mechanical, so the
			// remaining units line up with the copied angles by index.
			for (int i = 1; i < acousticUnits.Count; i++)
			{

				if (!IsAttachedtoMechanicalUnit(acousticUnits, i)) continue;
				acousticUnits.Remove(acousticUnits[i]);
			}

			// Index 0 of angles holds the array V angle, so checking starts at 1. The shorter of
			// the two lists limits the loop.
			for (int i = 1; i < acousticUnits.Count && i < angles.Count; i++)
			{
				var possibleAngles = GetPossibleAnglesForSuspended(acousticUnits, i, arrayAcousticUnits, isConfigurablePinPosition);

				if (!possibleAngles.Contains(angles[i]))
				{
					result = false;
					break;
				}
			}
			if (result)
			{
				// The V angle is written for the system group. FirstOrDefault gives 0 for an empty
				// list.
				_mechanicsService.UpdateArrayVAngle(sgId, angles.FirstOrDefault());
				for (int i = 1; i < acousticUnits.Count && i < angles.Count; i++)
				{
					if (acousticUnits[i].AcousticUnitId.StartsWith("mechunit_"))
						_mechanicalConfigurationService.UpdateMechanicalUnitAngles(acousticUnits[i].AcousticUnitId, angles[i], uniqueMechId);
					else
						_mechanicalConfigurationService.UpdateCabinetAngles(acousticUnits[i].AcousticUnitId, angles[i], uniqueMechId);
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the possible angles for suspended arrays.
		/// </summary>
		/// <param name="acousticUnits">The acoustic units.</param>
		/// <param name="i">The iterator.</param>
		/// <param name="arrayAcousticUnits">The array acoustic units.</param>
		private IList<double> GetPossibleAnglesForSuspended(List<AcousticUnitModel> acousticUnits, int i, List<ArrayAcousticUnit> arrayAcousticUnits, bool isConfigurablePinPosition)
		{
			// Example: a unit hanging under a subwoofer on an array without configurable pins
			// accepts only 0. Any other unit accepts its product's possible angles.
			return IsBelowSubwoofer(acousticUnits[i - 1].ProductId, arrayAcousticUnits) && !isConfigurablePinPosition ?
					new List<double> { 0 } :
					_arraySystemsService.GetPossibleAnglesForSpeaker(acousticUnits[i].ProductId);
		}

		/// <summary>
		/// Determines whether the unit above is a subwoofer.
		/// </summary>
		/// <param name="productId">The product identifier of the unit above.</param>
		/// <param name="arrayAcousticUnits">The array acoustic units.</param>
		private bool IsBelowSubwoofer(string productId, List<ArrayAcousticUnit> arrayAcousticUnits)
		{
			// Matching is by product id against the first array unit with that id. A product id
			// not found in the array counts as not a subwoofer.
			var prevArrAcUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(productId));

			if (prevArrAcUnit == null)
			{
				return false;
			}
			return prevArrAcUnit.AcousticUnitType.Equals(PredictionSystems.AcousticUnitType.Subwoofer);
		}

		/// <summary>
		/// Determines if angles have been reset when a system is changed.
		/// </summary>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		public Utilities.StatusCheck.Status ResetCabinetAngles(string loudspeakerId, out List<string> linkedLoudspeakerIds)
		{
			// Every acoustic unit is set to the first allowed angle for its product, or 0 when
			// that product has no angles.
			var uniqueMechId = _mechanicsService.GetUniqueMechanicalId(loudspeakerId);
			var acousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechId);
			foreach (var unit in acousticUnits)
			{
				var angles = _arraySystemsService.GetPossibleAnglesForSpeaker(unit.ProductId);
				unit.AngleLabel = angles.FirstOrDefault();
			}
			// Runs after the loop above, so its zeroing of units below a subwoofer overrides their
			// first allowed angle.
			ResetSpeakerBelowSubwooferForSuspendedArray(loudspeakerId, acousticUnits);
			var sgId = _arraySystemsService.GetSGIdUsingSystemGroupArrayId(loudspeakerId);
			_mechanicsService.UpdateArrayVAngle(sgId, 0.0);
			// Mechanical units return to their product's default angle rather than to the first
			// entry of a possible-angle list.
			var mechanicalUnits = _arraySystemsService.GetMechanicalUnitInputToME(uniqueMechId);
			foreach (var eachMechanicalUnit in mechanicalUnits)
			{
				var mechunitRotationlDefaltValue = _mechanicalConfigurationService.GetDefaultAngleForProduct(eachMechanicalUnit.ProductId);
				eachMechanicalUnit.AngleLabel = mechunitRotationlDefaltValue;
			}
			linkedLoudspeakerIds = _arraySystemsService.GetAllSameGroupArrayIds(loudspeakerId);
			// Unlike the paste path, this call passes false as the first flag.
			var reOrderStatus = _mechanicsService.FetchAndUpdateMEData(linkedLoudspeakerIds, loudspeakerId, uniqueMechId, new KeyValuePair<string, string>(),false,false);
			return reOrderStatus;
		}

		/// <summary>
		/// Resets the angle of units below a subwoofer for suspended arrays.
		/// </summary>
		/// <param name="loudspeakerId">The loudspeaker identifier.</param>
		/// <param name="acousticUnits">The Acoustic Units</param>
		private void ResetSpeakerBelowSubwooferForSuspendedArray(string loudspeakerId, List<AcousticUnitsInputToME> acousticUnits)
		{
			// Only suspended systems are checked here. Point-source systems, which the paste code
			// groups with suspended ones, are left unchanged.
			var systemConfig = _arraySystemsService.GetConfiguration(loudspeakerId);
			var isSuspendedArray = _predictionAcousticAPIs.IsSuspendedSystem(systemConfig);
			var arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(loudspeakerId);
			var arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, systemConfig);

			if (isSuspendedArray)
			{
				for (int i = 1; i < acousticUnits.Count; i++)
				{
					// Example: units [Sub, Top1, Top2] with Sub a subwoofer give Top1 an angle of
					// 0. Top2 keeps its value because Top1 is not a subwoofer.
					if (IsBelowSubwoofer(acousticUnits[i - 1].ProductId, arrayAcousticUnits))
						acousticUnits[i].AngleLabel = 0;
				}
			}
		}

		/// <summary>
		/// Disables the paste array position state.
		/// </summary>
		/// <returns>PasteArrayPositionsStateDTO.</returns>
		public PasteArrayPositionsStateDTO DisabledPasteArrayPositionsState()
		{
			// The disabled and enabled paste states share the same key string and differ only in
			// the flag and the status text.
			var stateDTO = new PasteArrayPositionsStateDTO(false, "prediction.geometry.pastearraypositionsstate", "FAILURE", "");
			return stateDTO;
		}

		/// <summary>
		/// Enables the paste array positions state.
		/// </summary>
		/// <returns>PasteArrayPositionsStateDTO.</returns>
		private static PasteArrayPositionsStateDTO EnabledPasteArrayPositionsState()
		{
			var stateDTO = new PasteArrayPositionsStateDTO(true, "prediction.geometry.pastearraypositionsstate", "SUCCESS", "");
			return stateDTO;
		}

		/// <summary>
		/// Disables the paste Group position state.
		/// </summary>
		/// <returns>PasteGroupPositionsStateDTO.</returns>
		public PasteGroupPositionsStateDTO DisabledPasteGroupPositionsState()
		{
			var stateDTO = new PasteGroupPositionsStateDTO(false, "prediction.geometry.pastegrouppositionsstate", "FAILURE", "");
			return stateDTO;
		}

		/// <summary>
		/// Enables the paste group positions state.
		/// </summary>
		/// <returns>PasteGroupPositionsStateDTO.</returns>
		private static PasteGroupPositionsStateDTO EnabledPasteGroupPositionsState()
		{
			var stateDTO = new PasteGroupPositionsStateDTO(true, "prediction.geometry.pastegrouppositionsstate", "SUCCESS", "");
			return stateDTO;
		}

		/// <summary>
		/// Disables the paste cabinet angles state.
		/// </summary>
		/// <returns>PasteCabinetAnglesStateDTO.</returns>
		public PasteCabinetAnglesStateDTO DisabledPasteCabinetAnglesState()
		{
			var stateDTO = new PasteCabinetAnglesStateDTO(false, "prediction.geometry.pastecabinetanglessstate", "FAILURE", "");
			return stateDTO;
		}

		/// <summary>
		/// Enables the paste cabinet angles state.
		/// </summary>
		/// <returns>PasteCabinetAnglesStateDTO.</returns>
		private static PasteCabinetAnglesStateDTO EnabledPasteCabinetAnglesState()
		{
			var stateDTO = new PasteCabinetAnglesStateDTO(true, "prediction.geometry.pastecabinetanglessstate", "SUCCESS", "");
			return stateDTO;
		}

		/// <summary>
		/// Call method to delete Array / System Group using SystemService.
		/// </summary>
		/// <param name="systemGroupIds">The System group identifiers.</param>
		/// <param name="systemGroupArrayIds">The System group array identifiers.</param>
		public List<string> DeleteSystemGroupAndArraysTransaction(List<string> systemGroupIds, List<string> systemGroupArrayIds)
		{

			// Only the array branch fills the result. Deleting system groups adds nothing to it.
			var loudSpeakerGroupArrayDTO = new List<string>();
			try

			{
				// Clears the selection before deleting, so no deleted asset stays selected.
				_assetIdService.SelectedAssetId = string.Empty;
				if (systemGroupIds.Any())
				{
					var arrayIds = new List<string>();
					foreach (var id in systemGroupIds)
					{
						// Array ids are gathered before DeleteSystem runs, because the local DTO
						// cleanup, view-point deletion and active-id reset need them afterwards.
						arrayIds.AddRange(_loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(id));
					}

					_newArrayLoaderService.DeleteArrayIdsInLocalArrayDTOCollection(arrayIds);
					_newArrayLoaderService.RemoveMasterBypassValueFromLocal(arrayIds);
					// DeleteSystem returns the mechanical ids whose frame details are cleared
					// next.
					var meIds = _loudspeakersDataAccess.DeleteSystem(systemGroupIds);
					_arraySystemsService.ClearFrameDetailsME(meIds);
					_arraySystemsService.DeleteViewPoints(arrayIds);
					ResetActiveMeldavelSystemGroupId(systemGroupIds);
					ResetActiveSystemGroupArrayId(arrayIds);
				}

				if (systemGroupArrayIds.Any())
				{
					loudSpeakerGroupArrayDTO = _loudSpeakerGeneralPropertyService.DeleteArrays(systemGroupArrayIds);
					ResetActiveSystemGroupArrayId(systemGroupArrayIds);
				}

			}
			catch (Exception e)
			{
				// The exception is logged and swallowed. Steps already done are not undone here,
				// and the caller receives whatever list was built so far.
				PredictionLogger.Error(e, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
			}
			// Distinct removes ids that the array deletion may have reported more than once.
			return loudSpeakerGroupArrayDTO.Distinct().ToList();
		}


		/// <summary>
		/// Clears the static active array id when that array is among the deleted ones, so it does
		/// not point at a removed array.
		/// </summary>
		private void ResetActiveSystemGroupArrayId(List<string> arrayIds)
		{
			if (arrayIds.Contains(AcousticStateSettings.ActiveSystemGroupArrayId))
			{
				AcousticStateSettings.ActiveSystemGroupArrayId = string.Empty;
			}
		}

		private void ResetActiveMeldavelSystemGroupId(List<string> systemGroupIds)
		{
			// The active MELDAVEL system group id is likewise reset when its group is deleted.
			if (systemGroupIds.Contains(AcousticStateSettings.ActiveMeldavelSystemGroupId))
			{
				AcousticStateSettings.ActiveMeldavelSystemGroupId = string.Empty;
			}
		}
		/// <summary>
		/// Clears the clipboard.
		/// </summary>
		public void ClearClipboard()
		{
			// Empties all copied positions and angles. The paste methods read the clipboard
			// without first checking what it holds.
			_acousticOperationsClipboard.ClearAcousticClipboard();
		}
	}
}
