/*
 * Keeps loudspeaker array placement, aiming and signal settings in step between two records, the
 * loudspeaker DTO from GetLoudspeaker and the array definition from GetArrayDefinition, writing a
 * value to each one that is found. Position methods apply 2D rotations in degrees to X/Y points,
 * either about the origin or about a group centre. The many Copy methods handle data stored under
 * a unique mechanical id and all follow one order: read the source, remove the target's existing
 * data, clone each item, re-key it to the target id, then add. For Row-oriented subwoofers outside
 * the duplicate flow, per-unit data is mirrored end to end, so the first unit of the copy takes
 * its values from the last unit of the source.
 */
using PredictionDTO.ArrayTemplate;
using PredictionSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using VenueSynthesisData;
using PredictionDTO.Ucf;
using PredictionDTO.AcousticsDTO;
using PredictionSystems.Interfaces;
using Utilities;
using static Utilities.SystemGroupConstants;
using PredictionDTO.Mechanics;
using CommonSgfEnums;
using PredictionDTO;
using VenueSynthesisDataAccess.Interfaces.Acoustics;



namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
	/// <summary>
	/// Has no state of its own beyond the two injected services: every read and write goes through
	/// _loudspeakersDataAccess, and _predictionAcousticsAPIs is used only to look up off-axis
	/// angles in UpdateSpeakerRAngle.
	/// </summary>
	public class LoudspeakerPositionDataAccess : ILoudspeakerPositionDataAccess
	{
		/// <summary>
		/// Source of the off-axis angle sets (normal and rolled) for an array id.
		/// </summary>
		private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
		/// <summary>
		/// Store for loudspeakers, array definitions and all per-mechanical-id records that the
		/// copy methods read, remove and add.
		/// </summary>
		private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;

		public LoudspeakerPositionDataAccess(IPredictionAccousticsAPIs predictionAccousticsAPIs, ILoudspeakersDataAccess acousticsDataAccess)
		{
			_predictionAcousticsAPIs = predictionAccousticsAPIs;
			_loudspeakersDataAccess = acousticsDataAccess;

		}

		/// <summary>
		/// Rotates the top X/Y point about the origin by rotationAngle degrees and writes the
		/// result to both top and bottom, so the two points end up equal. Example: top (1, 0) with
		/// rotationAngle 90 gives angle 0 and distance 1, so the new point is (cos 90°, sin 90°),
		/// about (0, 1) before TruncateValue. Z is not changed.
		/// </summary>
		public void SwapTopBottomXYPosition(LoudSpeakerDTO systemGroupArray, int rotationAngle)
		{
			// The polar angle is computed in float precision from the cast coordinates, while the
			// distance stays in double.
			float angle = MathF.Atan2((float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY, (float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX);
			double distance = Math.Sqrt(Math.Pow(systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX, 2) + Math.Pow(systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY, 2));
			// The degrees-to-radians conversion is applied only to rotationAngle, because Atan2
			// already returns radians.
			double newTopPositionX = distance * Math.Cos(angle + (rotationAngle * (Math.PI / 180)));
			double newTopPositionY = distance * Math.Sin(angle + (rotationAngle * (Math.PI / 180)));
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = newTopPositionX.TruncateValue();
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = newTopPositionY.TruncateValue();
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = newTopPositionX.TruncateValue();
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = newTopPositionY.TruncateValue();
		}

		/// <summary>
		/// Rotates the top point (useTopPosition true) or the bottom point about the group centre
		/// (groupX, groupY) by the change from the old to the new orientation angle. The result is
		/// written to both top and bottom. Unlike SwapTopBottomXYPosition, the result is not passed
		/// through TruncateValue.
		/// </summary>
		public void UpdateXYPositionOnOrientationAngleChange(int oldOrientationAngle, LoudSpeakerDTO systemGroupArray, int newOrientationAngle, bool useTopPosition, double groupX, double groupY)
		{
			// The coordinates are narrowed to float before the rotation, so some double precision
			// is lost.
			float loudSpeakerTopPosX = (float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
			float loudSpeakerTopPosY = (float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
			float loudSpeakerBottomPosx = (float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
			float loudSpeakerBottomPosY = (float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;

			float xPosition = useTopPosition ? loudSpeakerTopPosX : loudSpeakerBottomPosx;
			float yPosition = useTopPosition ? loudSpeakerTopPosY : loudSpeakerBottomPosY;

			// Only the difference between the angles matters. Example: old 30 and new 120 rotate
			// by 90 degrees, which is the same as old 0 and new 90.
			int angle = newOrientationAngle - oldOrientationAngle;
			double angleInRadians = angle * (Math.PI / 180.0);

			// The point is shifted so the group centre is the origin, rotated with the standard 2D
			// rotation matrix, then shifted back. Example: a point at (groupX + 1, groupY) rotated
			// by 90 gives offset (0, 1) and ends at (groupX, groupY + 1).
			double fromGroupCenterX = xPosition - groupX;
			double fromGroupCeterY = yPosition - groupY;

			double rotatedX = (fromGroupCenterX * Math.Cos(angleInRadians)) - (fromGroupCeterY * Math.Sin(angleInRadians));
			double rotatedY = (fromGroupCenterX * Math.Sin(angleInRadians)) + (fromGroupCeterY * Math.Cos(angleInRadians));

			double newAbsolutePositionX = rotatedX + groupX;
			double newAbsolutePositionY = rotatedY + groupY;

			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = newAbsolutePositionX;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = newAbsolutePositionY;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = newAbsolutePositionX;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = newAbsolutePositionY;
		}

		/// <summary>
		/// Undoes the group's orientation by rotating the bottom X/Y point about the origin by
		/// -oldOrientationAngle. The result goes into LoudSpeakerZeroGroupRotationPosition for both
		/// top and bottom, and the Z values are copied unchanged from the absolute position. The
		/// absolute position itself is not modified, and the return value is the applied angle.
		/// Example: bottom (0, 2) with old angle 90 has polar angle π/2 and distance 2, rotates to
		/// about (2, 0), and returns -90.
		/// </summary>
		public int UpdateXYZPositionOnZeroGroupRotation(int oldOrientationAngle, LoudSpeakerDTO systemGroupArray)
		{
			float bottomPositionX = (float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
			float bottomPositionY = (float)systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;

			float Angle = MathF.Atan2(bottomPositionY, bottomPositionX);
			double distance = Math.Sqrt(Math.Pow(bottomPositionX, 2) + Math.Pow(bottomPositionY, 2));
			int angleToMove = 0 - oldOrientationAngle;
			double NewAngle = Angle + (angleToMove * (Math.PI / 180));
			double newBottomPositionX = distance * Math.Cos(NewAngle);
			double newBottomPositionY = distance * Math.Sin(NewAngle);
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX = newBottomPositionX;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY = newBottomPositionY;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosX = newBottomPositionX;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY = newBottomPositionY;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosZ = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
			systemGroupArray.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosZ = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
			return angleToMove;
		}

		/// <summary>
		/// Pushes the absolute top position into the array definition keyed by
		/// GeneratedLoudSpeakerId. It does nothing if no definition exists.
		/// </summary>
		public void UpdateLoadArraysDataWithTopPosition(LoudSpeakerDTO systemGroupArray)
		{
			var arrayData = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArray.GeneratedLoudSpeakerId);
			if (arrayData != null)
			{
				arrayData.PosX = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
				arrayData.PosY = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY;
				arrayData.PosZ = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ;
			}
		}

		/// <summary>
		/// Same as the top variant but uses the bottom point, so the array definition holds
		/// whichever end the caller chooses last.
		/// </summary>
		public void UpdateLoadArraysDataWithBottomPosition(LoudSpeakerDTO systemGroupArray)
		{
			var arrayData = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArray.GeneratedLoudSpeakerId);
			if (arrayData != null)
			{
				arrayData.PosX = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX;
				arrayData.PosY = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY;
				arrayData.PosZ = systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ;
			}
		}

		/// <summary>
		/// Writes the gain to the loudspeaker DTO and the array definition independently, so a
		/// missing one does not stop the other from being updated.
		/// </summary>
		public void UpdateSpeakerGain(string systemGroupArrayId, double gain)
		{
			var loudSpeakerDto = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
			var arrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
			if (loudSpeakerDto != null)
			{
				loudSpeakerDto.InputGain = gain;
			}
			if (arrayDefinition != null)
			{
				arrayDefinition.InputGain = gain;
			}
		}

		/// <summary>
		/// The DTO field is Delay while the array definition calls the same value Predelay.
		/// </summary>
		public void UpdateSpeakerDelay(string systemGroupArrayId, double delay)
		{
			var loudSpeakerDto = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
			var arrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
			if (loudSpeakerDto != null)
			{
				loudSpeakerDto.Delay = delay;
			}
			if (arrayDefinition != null)
			{
				arrayDefinition.Predelay = delay;
			}
		}

		/// <summary>
		/// The lock flag maps to LockDelay on the DTO and LockPredelay on the array definition.
		/// </summary>
		public void UpdateSpeakerLockDelay(string loudspeakerId, bool lockDelay)
		{
			var loudSpeakerDto = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
			var arrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(loudspeakerId);
			if (loudSpeakerDto != null)
			{
				loudSpeakerDto.LockDelay= lockDelay;
			}
			if (arrayDefinition != null)
			{
				arrayDefinition.LockPredelay = lockDelay;
			}
		}

		/// <summary>
		/// Sets the horizontal angle as given, with no normalisation through
		/// ArrayInfoCalc.ComputeAngle, unlike the axis-alignment and orientation methods further
		/// down.
		/// </summary>
		public void UpdateSpeakerHAngle(string systemGroupArrayId, double hAngle)
		{
			var loudSpeakerDto = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
			var arrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
			if (loudSpeakerDto != null)
			{
				loudSpeakerDto.LoudSpeakerAiming.LoudSpeakerHAngle = hAngle;
			}
			if (arrayDefinition != null)
			{
				arrayDefinition.HAngle = hAngle;
			}
		}

		/// <summary>
		/// Skipped entirely when mechanicalUnitConfig is null. The record is looked up by both the
		/// unique mechanical id and the mechanical unit id.
		/// </summary>
		public void UpdateRAngleInMechanicalUnitsInputToME(double rAngle, MechanicalUnitConfig mechanicalUnitConfig)
		{
			if (mechanicalUnitConfig != null)
			{
				var mechanicalInputs = _loudspeakersDataAccess.GetMechanicalUnitInputToME(mechanicalUnitConfig.UniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId);
				if (mechanicalInputs != null)
				{
					// The cast truncates toward zero, so 45.7 becomes 45 and -45.7 becomes -45.
					// AddMechanicalUnitsInputToME instead rounds with Convert.ToInt32.
					mechanicalInputs.RollAngle = (int)rAngle;
				}
			}
		}

		/// <summary>
		/// Reads the group's arrays from the data access and sorts them ascending by the PadNumbers
		/// form of GeneratedLoudSpeakerId.
		/// </summary>
		public List<LoudSpeakerDTO> GetSystemGroupArraysInOrder(string systemGroupId)
		{
			return _loudspeakersDataAccess.GetArraysInGroup(systemGroupId).OrderBy(x => x.GeneratedLoudSpeakerId.PadNumbers()).ToList();
		}

		/// <summary>
		/// Unlike the ascending version, this sorts the list already held on the given
		/// SystemGroupDTO and makes no data-access call.
		/// </summary>
		public List<LoudSpeakerDTO> GetSystemGroupArraysInReverseOrder(SystemGroupDTO systemGroup)
		{
			return systemGroup.LoudSpeakerDTO.OrderByDescending(x => x.GeneratedLoudSpeakerId.PadNumbers()).ToList();
		}

		/// <summary>
		/// Looks up each id in input order and adds the result without a null check, so the
		/// returned list always has one entry per id.
		/// </summary>
		public List<LoudSpeakerDTO> GetSystemGroupArrays(IEnumerable<string> systemGroupArrayIds)
		{
			List<LoudSpeakerDTO> systemGroupArrays = new List<LoudSpeakerDTO>();
			foreach (var systemGroupArrayId in systemGroupArrayIds)
			{
				systemGroupArrays.Add(_loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId));
			}
			return systemGroupArrays;
		}

		/// <summary>
		/// Replaces the target's acoustic unit inputs with clones of the source's, sorted by the
		/// PadNumbers form of AcousticUnitId. The source list is materialised with ToList and the
		/// orientation is read before the target is removed.
		/// </summary>
		public void CopyAcousticUnitsInputToME(string uniqueMechIdToCopy, string uniqueMechIdToPaste, bool isDuplicateFlow)
		{
			var inputs = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechIdToCopy).OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();
			var orientation = _loudspeakersDataAccess.GetLoudspeakerUsingUniqueMechId(uniqueMechIdToCopy).Orientation;
			_loudspeakersDataAccess.RemoveAcousticsUnitInputToME(uniqueMechIdToPaste);
			var units = new List<AcousticUnitsInputToME>();
			foreach (var input in inputs)
			{
				var unit = (AcousticUnitsInputToME)input.Clone();
				unit.UniqueMechanicalId = uniqueMechIdToPaste;
				units.Add(unit);
			}

			// Mirrors orientations for Row subwoofers outside the duplicate flow: clone j =
			// Count-1-i takes input i's orientation. Example: source orientations A, B, C give
			// clones C, B, A. Every other field stays at its own index.
			if (orientation.Equals(SubWooferOrientation.Row) && !isDuplicateFlow)
			{
				var i = 0;
				var j = inputs.Count - 1;
				while (i < inputs.Count)
				{
					units[j].Orientation = inputs[i].Orientation;
					i += 1;
					j -= 1;
				}
				
			}
			_loudspeakersDataAccess.AddAcousticsUnitInputToME(units, uniqueMechIdToPaste);
		}

		/// <summary>
		/// Clones each given input under the new id with one shared roll angle. Convert.ToInt32
		/// rounds half to even, so 45.5 becomes 46 but 44.5 becomes 44, which differs from the
		/// truncating cast in UpdateRAngleInMechanicalUnitsInputToME.
		/// </summary>
		public void AddMechanicalUnitsInputToME(List<MechanicalUnitsInputToME> mechanicalUnitsInputs, string newUniqueMechanicalId, double newRAngle)
		{
			List<MechanicalUnitsInputToME> mechanicalUnitsInputToMEs = new List<MechanicalUnitsInputToME>();
			foreach (var mechanicalUnit in mechanicalUnitsInputs)
			{
				MechanicalUnitsInputToME clonedMechanicalUnit = mechanicalUnit.Clone();
				clonedMechanicalUnit.UniqueMechanicalId = newUniqueMechanicalId;
				clonedMechanicalUnit.RollAngle = Convert.ToInt32(newRAngle);
				mechanicalUnitsInputToMEs.Add(clonedMechanicalUnit);
			}
			_loudspeakersDataAccess.AddMechanicalUnitInputToME(mechanicalUnitsInputToMEs, newUniqueMechanicalId);
		}

		/// <summary>
		/// Same as AddMechanicalUnitsInputToME, except the inputs are read from the source id and
		/// the target's existing inputs are removed first. Every clone gets the single
		/// rollAngleToCopy, rounded by Convert.ToInt32.
		/// </summary>
		public void CopyMechanicalUnitsInputToME(string uniqueMechIdToCopy, double rollAngleToCopy, string uniqueMechIdToPaste)
		{
			var inputs = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemoveMechanicalUnitInputToME(uniqueMechIdToPaste);
			var units = new List<MechanicalUnitsInputToME>();
			foreach (var input in inputs)
			{
				var unit = input.Clone();
				unit.UniqueMechanicalId = uniqueMechIdToPaste;
				unit.RollAngle = Convert.ToInt32(rollAngleToCopy);
				units.Add(unit);
			}
			_loudspeakersDataAccess.AddMechanicalUnitInputToME(units, uniqueMechIdToPaste);
		}

		/// <summary>
		/// Copies every mechanical unit config unchanged apart from the unique mechanical id.
		/// </summary>
		public void CopyMechanicalUnitConfig(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
		{
			var configs = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemoveMechanicalUnitConfig(uniqueMechIdToPaste);
			var inputs = new List<MechanicalUnitConfig>();
			foreach (var config in configs)
			{
				var input = config.Clone();
				input.UniqueMechanicalId = uniqueMechIdToPaste;
				inputs.Add(input);
			}
			_loudspeakersDataAccess.AddMechanicalUnitConfig(inputs, uniqueMechIdToPaste);
		}

		/// <summary>
		/// The target's frame options are removed even when the source has none, so in that case
		/// the target ends up with no frame options.
		/// </summary>
		public void CopyFrameOptions(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
		{
			var options = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemoveArrayFrameOptions(uniqueMechIdToPaste);
			if (options != null)
			{
				var option = (ArrayFrameOptionsDTO)options.Clone();
				option.UniqueMechanicalId = uniqueMechIdToPaste;
				_loudspeakersDataAccess.AddArrayFrameOptions(option, uniqueMechIdToPaste);
			}
		}

		/// <summary>
		/// As with frame options, the target's record is removed before the null check, so a source
		/// without one leaves the target empty.
		/// </summary>
		public void CopyArrayInputsMechanical(string uniqueMechIdToCopy, string uniqueMechIdToPaste, string linkedSystemGroupArrayId)
		{
			var inputsMechanical = _loudspeakersDataAccess.GetArrayInputsMechanical(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemoveArrayInputsMechanical(uniqueMechIdToPaste);
			if (inputsMechanical == null)
			{
				return;
			}
			var input = (ArrayInputsMechanical)inputsMechanical.Clone();
			input.UniqueMechanicalId = uniqueMechIdToPaste;
			// The array number is the second '_'-separated piece of the linked id. For example,
			// "SG_12" gives 12 and "A_3_x" gives 3. An id with no '_' throws
			// IndexOutOfRangeException, and a non-numeric piece throws FormatException.
			input.MechanicalArrayId = Convert.ToInt32(linkedSystemGroupArrayId.Split('_')[1]);
			_loudspeakersDataAccess.AddArrayInputsMechanical(input, uniqueMechIdToPaste);
		}

		/// <summary>
		/// Copies presets and circuit groups. The add call takes only the list, so the target id
		/// travels only on each clone's UniqueMechanicalId.
		/// </summary>
		public void CopyAmplificationSection(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
		{
			var presetsAndCircuitGroups = _loudspeakersDataAccess.GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemovePresetAndCircuitGroupUsingUniqueMechId(uniqueMechIdToPaste);
	
			var presetAndCircuitGroupsClones = new List<PresetsAndCircuitGroup>();
			foreach (var group in presetsAndCircuitGroups)
			{
				var groupClone = (PresetsAndCircuitGroup)group.Clone();
				groupClone.UniqueMechanicalId = uniqueMechIdToPaste;
				presetAndCircuitGroupsClones.Add(groupClone);
			}
			_loudspeakersDataAccess.AddPresetsAndCircuitGroups(presetAndCircuitGroupsClones);
		}

		/// <summary>
		/// The target's statistics are cleared first and are replaced only if the source has any.
		/// </summary>
		public void CopyArrayStatistics(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
		{
			var statistic = _loudspeakersDataAccess.GetArrayStatistics(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemoveArrayStatistics(uniqueMechIdToPaste);
			if (statistic != null)
			{
				var statisticClone = (OtherDetails)statistic.Clone();
				statisticClone.UniqueMechanicalId = uniqueMechIdToPaste;
				_loudspeakersDataAccess.AddArrayStatistics(statisticClone, uniqueMechIdToPaste);
			}
		}

		/// <summary>
		/// Unlike CopyUnitsRelatives, this removes nothing on the new id first and does no Row
		/// mirroring. Each acoustic relative unit is cloned as it is.
		/// </summary>
		public void AddUnitsRelative(string currentUniqueMechanicalId, string newUniqueMechanicalId)
		{
			var unitsRelatives = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(currentUniqueMechanicalId);
			var unitsRelativeAcousticsNew = new List<UnitsRelativeAcoustics>();
			foreach (var unitsRelative in unitsRelatives)
			{
				var clonedData = (UnitsRelativeAcoustics)unitsRelative.Clone();
				clonedData.UniqueMechanicalId = newUniqueMechanicalId;
				unitsRelativeAcousticsNew.Add(clonedData);
			}
			_loudspeakersDataAccess.AddUnitsRelativeAcoustics(newUniqueMechanicalId, unitsRelativeAcousticsNew);
		}

		/// <summary>
		/// Order matters: both relative sets on the target are removed before the acoustic and
		/// mechanical copies run, and the system-group copy is delegated to the data access last.
		/// </summary>
		public void CopyUnitsRelatives(string uniqueMechIdToCopy, string uniqueMechIdToPaste, bool isDuplicateFlow)
		{
			RemoveUnitsRelative(uniqueMechIdToPaste);
			CopyUnitsRelativeForNewArray(uniqueMechIdToCopy, uniqueMechIdToPaste, isDuplicateFlow);
			CopyUnitsRelativeMechForNewArray(uniqueMechIdToCopy, uniqueMechIdToPaste);
			_loudspeakersDataAccess.CopyUnitsRelativeInSystemGroup(uniqueMechIdToCopy, uniqueMechIdToPaste);
		}

		private void RemoveUnitsRelative(string uniqueMechIdToPaste)
		{
			_loudspeakersDataAccess.RemoveUnitsRelativeAcoustics(uniqueMechIdToPaste);
			_loudspeakersDataAccess.RemoveUnitsRelativeMechanical(uniqueMechIdToPaste);
		}

		/// <summary>
		/// Clones the source's acoustic relative units, sorted by the PadNumbers form of Id. For
		/// Row subwoofers outside the duplicate flow, clone i keeps its own identity and remaining
		/// fields but takes PosY, Orientation, IsRear, HAngle, Gain and Delay from unit j =
		/// Count-1-i. Example: with 4 units, clone 0 takes unit 3's values and clone 1 takes unit
		/// 2's.
		/// </summary>
		private void CopyUnitsRelativeForNewArray(string uniqueMechIdToCopy, string uniqueMechIdToPaste, bool isDuplicateFlow)
		{
			var unitsRelatives = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechIdToCopy).OrderBy(x => x.Id.PadNumbers()).ToList();
			var orientation = _loudspeakersDataAccess.GetLoudspeakerUsingUniqueMechId(uniqueMechIdToCopy).Orientation;

			var units = new List<UnitsRelativeAcoustics>();
			int i = 0;
			int j = unitsRelatives.Count - 1;
			while (i < unitsRelatives.Count)
			{
				var unit = (UnitsRelativeAcoustics)unitsRelatives[i].Clone();
				unit.UniqueMechanicalId = uniqueMechIdToPaste;
				if (orientation.Equals(SubWooferOrientation.Row) && !isDuplicateFlow)
				{
					unit.PosY = unitsRelatives[j].PosY;
					unit.Orientation = unitsRelatives[j].Orientation;
					unit.IsRear = unitsRelatives[j].IsRear;
					unit.HAngle = unitsRelatives[j].HAngle;
					unit.Gain = unitsRelatives[j].Gain;
					unit.Delay = unitsRelatives[j].Delay;
				}
				units.Add(unit);
				i += 1;
				j -= 1;
			}
			_loudspeakersDataAccess.AddUnitsRelativeAcoustics(uniqueMechIdToPaste, units);
		}

		/// <summary>
		/// If the source has no mechanical relatives, nothing is added, so the target stays empty
		/// after the earlier removal in CopyUnitsRelatives.
		/// </summary>
		private void CopyUnitsRelativeMechForNewArray(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
		{
			var unitsRelative = _loudspeakersDataAccess.GetUnitsRelativeMechanical(uniqueMechIdToCopy);
			if (unitsRelative != null)
			{
				var units = new List<UnitsRelativeMechanical>();
				foreach (var unit in unitsRelative)
				{
					var u = (UnitsRelativeMechanical)unit.Clone();
					u.UniqueMechanicalId = uniqueMechIdToPaste;
					units.Add(u);
				}
				_loudspeakersDataAccess.AddUnitsRelativeMechanical(uniqueMechIdToPaste, units);
			}
		}

		/// <summary>
		/// Replaces the target's circuit group info with clones of the source's, each re-keyed to
		/// the target id.
		/// </summary>
		public void CopyCircuitGroupInfo(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
		{
			var circuitGroups = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemoveCircuitGroupInfo(uniqueMechIdToPaste);
			List<AcousticUnitCircuitGroupModel> groups = new List<AcousticUnitCircuitGroupModel>();
			foreach (var circuitGroup in circuitGroups)
			{
				var c = (AcousticUnitCircuitGroupModel)circuitGroup.Clone();
				c.UniqueMechanicalId = uniqueMechIdToPaste;
				groups.Add(c);
			}
			_loudspeakersDataAccess.AddCircuitGroupInfo(uniqueMechIdToPaste, groups);
		}

		/// <summary>
		/// The source frame unit is passed to the add call as fetched: it is not cloned and no id
		/// is set on it.
		/// </summary>
		public void AddFramePoint(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
		{
			var frameUnit = _loudspeakersDataAccess.GetFrameUnitsMEOutput(uniqueMechIdToCopy);
			_loudspeakersDataAccess.RemoveFrameUnitsMEOutput(uniqueMechIdToPaste);
			_loudspeakersDataAccess.AddFrameUnitsOutput(frameUnit, uniqueMechIdToPaste);
		}

		/// <summary>
		/// Makes the linked array match the source's master bypass flag, GALNELIX filters and array
		/// size compensation. The lookups are keyed by system group array id rather than by a
		/// mechanical id.
		/// </summary>
		public void CopyGalnelixData(string systemGroupArrayId, string linkedSystemGroupArrayId)
		{
			var firstHalfLoudSpeakerDTO = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
			var secondHalfLoudSpeakerDTO = _loudspeakersDataAccess.GetLoudspeaker(linkedSystemGroupArrayId);
			secondHalfLoudSpeakerDTO.IsMasterBypassEnabled = firstHalfLoudSpeakerDTO.IsMasterBypassEnabled;

			var filters = _loudspeakersDataAccess.GetGALNELIXFiltersForLoudspeaker(systemGroupArrayId);

			// GALNELIX filters on the linked array are replaced, each clone re-keyed to the linked
			// array id.
			_loudspeakersDataAccess.RemoveGALNELIXFilters(linkedSystemGroupArrayId);
			var secondHalfFilters = new List<Filter>();
			foreach (var item in filters)
			{
				var filter = (Filter)item.Clone();
				filter.SystemGroupArrayId = linkedSystemGroupArrayId;
				secondHalfFilters.Add(filter);
			}

			_loudspeakersDataAccess.AddGALNELIXFilters(secondHalfFilters);

			// ASC follows the same remove-then-add pattern as the filters but holds a single
			// object. If the source has none, the linked array is left without ASC.
			var asc =  _loudspeakersDataAccess.GetASCFiltersForLoudspeaker(systemGroupArrayId);
			_loudspeakersDataAccess.RemoveASC(linkedSystemGroupArrayId);
			if (asc == null)
			{
				return;
			}
			var ascFilter = (ArraySizeCompensation)asc.Clone();
			ascFilter.SystemGroupArrayId = linkedSystemGroupArrayId;
			_loudspeakersDataAccess.AddASC(new List<ArraySizeCompensation> { ascFilter });
		}

		/// <summary>
		/// Gives the destination one mute/solo entry per source cabinet, but keeps the
		/// destination's own mute and solo flags where the AcousticUnitId matches. Cabinets that
		/// are new to the destination start with both flags cleared. Example: source units 1, 2, 3
		/// and destination units 1 (muted) and 2 give 1 muted, 2 as it was, and 3 with neither flag
		/// set.
		/// </summary>
		public void CopyCabinetsMuteSoloStates(string sourceLoudSpeakerId, string destinationLoudSpeakerId)
		{
			var sourceStates = _loudspeakersDataAccess.GetCabinetsMuteSoloState(sourceLoudSpeakerId);

			// A null or empty source leaves the destination completely unchanged.
			if (sourceStates == null || sourceStates.Count == 0)
			{
				return;
			}

			var existingStates = _loudspeakersDataAccess.GetCabinetsMuteSoloState(destinationLoudSpeakerId);

			// ToDictionary throws if the destination has two states with the same AcousticUnitId.
			// A null destination list is treated as empty.
			var existingDict = existingStates?.ToDictionary(cs => cs.AcousticUnitId)
										?? new Dictionary<string, AcousticUnitMuteSoloStateModel>();

			var finalStates = new List<AcousticUnitMuteSoloStateModel>();
			foreach (var srcState in sourceStates)
			{
				var s = (AcousticUnitMuteSoloStateModel)srcState.Clone();
				s.LoudSpeakerId = destinationLoudSpeakerId;

				if (existingDict.TryGetValue(srcState.AcousticUnitId, out var matchedCabinetState))
				{
					s.IsMute = matchedCabinetState.IsMute;
					s.IsSolo = matchedCabinetState.IsSolo;
				}
				else
				{
					s.IsMute = false;
					s.IsSolo = false;
				}
				finalStates.Add(s);
			}

			_loudspeakersDataAccess.AddCabinetsMuteSoloState(destinationLoudSpeakerId, finalStates);

			// The DTO gets the same list instance that was passed to the add call, and its cabinet
			// count is set to the source count.
			var destinationLoudspeakerDTO = _loudspeakersDataAccess.GetLoudspeaker(destinationLoudSpeakerId);
			if (destinationLoudspeakerDTO != null)
			{
				destinationLoudspeakerDTO.CabinetsMuteSoloStates = finalStates;
				destinationLoudspeakerDTO.NoOfCabinets = sourceStates.Count;
			}
		}

		/// <summary>
		/// Copies aiming, gain, delay and related settings from the first half onto the linked
		/// array's DTO and array definition. The DTO additionally gets NoOfCabinets and
		/// Orientation, and the definition gets Boundary and BoundaryOffset, the latter taken from
		/// the first half's Offset.
		/// </summary>
		public void UpdateSystemGroupArraysData(string linkedSystemGroupArrayId, LoudSpeakerDTO firstHalfSystemGroupArray, string axisAlignment, bool isMeldavel, bool isDuplicateFlow = false)
		{
			var systemGroupArray = _loudspeakersDataAccess.GetLoudspeaker(linkedSystemGroupArrayId);
			var loudSpeaker = _loudspeakersDataAccess.GetArrayDefinition(linkedSystemGroupArrayId);

			// The duplicate flow copies the horizontal angle as it is. Otherwise the angle is
			// mirrored across the symmetry axis by GetHAngleForSymmetricalArray.
			double hAngle = isDuplicateFlow ? firstHalfSystemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle : GetHAngleForSymmetricalArray(firstHalfSystemGroupArray, axisAlignment);
			if (systemGroupArray != null)
			{
				systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle = hAngle;
				systemGroupArray.LoudSpeakerAiming.LoudSpeakerRollAngle = firstHalfSystemGroupArray.LoudSpeakerAiming.LoudSpeakerRollAngle;
				systemGroupArray.InputGain = firstHalfSystemGroupArray.InputGain;
				systemGroupArray.Delay = firstHalfSystemGroupArray.Delay;
				systemGroupArray.LockDelay = firstHalfSystemGroupArray.LockDelay;
				systemGroupArray.NoOfCabinets = firstHalfSystemGroupArray.NoOfCabinets;
				systemGroupArray.Orientation = firstHalfSystemGroupArray.Orientation;
				systemGroupArray.OffAxisAngle = firstHalfSystemGroupArray.OffAxisAngle;
				systemGroupArray.OffAxisVAngle = firstHalfSystemGroupArray.OffAxisVAngle;
				// The mechanical id is taken from the first half only outside the duplicate flow.
				// For MELDAVEL the linked array keeps its own id.
				if (!isDuplicateFlow)
				{
					systemGroupArray.UniqueMechanicalId = isMeldavel ? systemGroupArray.UniqueMechanicalId : firstHalfSystemGroupArray.UniqueMechanicalId;
				}
			}

			if (loudSpeaker != null)
			{
				loudSpeaker.HAngle = hAngle;
				loudSpeaker.RollAngle = firstHalfSystemGroupArray.LoudSpeakerAiming.LoudSpeakerRollAngle;
				loudSpeaker.InputGain = firstHalfSystemGroupArray.InputGain;
				loudSpeaker.Predelay = firstHalfSystemGroupArray.Delay;
				loudSpeaker.LockPredelay = firstHalfSystemGroupArray.LockDelay;
				loudSpeaker.Boundary = firstHalfSystemGroupArray.Boundary;
				loudSpeaker.BoundaryOffset = firstHalfSystemGroupArray.Offset;
				loudSpeaker.OffAxisAngle = firstHalfSystemGroupArray.OffAxisAngle;
				loudSpeaker.OffAxisVAngle = firstHalfSystemGroupArray.OffAxisVAngle;
			}
		}

		/// <summary>
		/// Sets the roll angle and new mechanical id and picks the matching off-axis angle pair.
		/// The array definition gets the roll and off-axis values but not the mechanical id.
		/// </summary>
		public void UpdateSpeakerRAngle(string systemGroupArrayId, double rAngle, string newUniqueMechanicalId)
		{
			var loudSpeakerDto = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
			string loudSpeakerArrayId = _loudspeakersDataAccess.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
			double offAxisAngle = 0, offAxisVAngle = 0;
			// Only exactly 90 or -90 counts as rolled, so 270 or 89.9 use the unrolled branch.
			bool isRorated = rAngle == 90 || rAngle == -90;
			// If no DTO is found, orientation is null, which takes the else branch.
			var orientation = loudSpeakerDto?.HornOrientation;
			var offAxisValues = _predictionAcousticsAPIs.GetArrayOffAxisAngles(loudSpeakerArrayId);

			// A Rotated horn swaps which pair applies. Example: rAngle 90 on a non-Rotated horn
			// uses the WhenRolledObs90Deg values, while on a Rotated horn it uses the plain
			// OffAxisAngle and OffAxisVAngle.
			if(orientation == HornOrientation.Rotated)
			{
				offAxisAngle = isRorated ? offAxisValues.OffAxisAngle : offAxisValues.OffAxisAngleWhenRolledObs90Deg;
				offAxisVAngle = isRorated ? offAxisValues.OffAxisVAngle : offAxisValues.OffAxisVAngleWhenRolledObs90Deg;
			}
			else
			{
				offAxisAngle = isRorated ? offAxisValues.OffAxisAngleWhenRolledObs90Deg : offAxisValues.OffAxisAngle;
				offAxisVAngle = isRorated ? offAxisValues.OffAxisVAngleWhenRolledObs90Deg : offAxisValues.OffAxisVAngle;
			}

			if (loudSpeakerDto != null)
			{
				loudSpeakerDto.LoudSpeakerAiming.LoudSpeakerRollAngle = rAngle;
				loudSpeakerDto.UniqueMechanicalId = newUniqueMechanicalId;
				loudSpeakerDto.OffAxisAngle = offAxisAngle;
				loudSpeakerDto.OffAxisVAngle = offAxisVAngle;
			}

			var loudSpeaker = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
			if(loudSpeaker != null)
			{
				loudSpeaker.RollAngle = rAngle;
				loudSpeaker.OffAxisAngle = offAxisAngle;
				loudSpeaker.OffAxisVAngle = offAxisVAngle;
			}
		}

		/// <summary>
		/// Mirrors the first half's horizontal angle. When the axis string equals the XAxis enum
		/// description, the result is -(h + C) - C = -h - 2C, with C = HANGLE_CORRECTION. Example:
		/// h = 30 gives -30 - 2C. Any other string gives -h. The result is not normalised with
		/// ComputeAngle.
		/// </summary>
		private double GetHAngleForSymmetricalArray(LoudSpeakerDTO firstHalfSystemGroupArray, string axisAlignment)
		{
			double hAngle = (axisAlignment.Equals(EnumHelper.GetEnumDescription(SymmetryAxis.XAxis))) 
						? -(firstHalfSystemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle + SystemGroupConstants.HANGLE_CORRECTION) - SystemGroupConstants.HANGLE_CORRECTION 
						: -firstHalfSystemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle;
			return hAngle;
		}

		/// <summary>
		/// Shifts the horizontal angle by HANGLE_CORRECTION: subtracting for the XAxis description
		/// and adding for any other value. It then normalises with ComputeAngle and mirrors the
		/// result to the array definition. The string comparison is ordinal and case-sensitive.
		/// </summary>
		public void UpdateHAngleOnAxisAlignmentChange(string propertyValue, LoudSpeakerDTO systemGroupArray)
		{
			if (propertyValue.Equals(EnumHelper.GetEnumDescription(SymmetryAxis.XAxis)))
			{
				systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle -= SystemGroupConstants.HANGLE_CORRECTION;
			}
			else
			{
				systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle += SystemGroupConstants.HANGLE_CORRECTION;
			}
			systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle = ArrayInfoCalc.ComputeAngle(systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle);
			var loudSpeaker = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArray.GeneratedLoudSpeakerId);
			if (loudSpeaker != null)
			{
				loudSpeaker.HAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle;
			}
		}

		/// <summary>
		/// Adds the orientation change to the horizontal angle, normalises it, and syncs the result
		/// to the array definition.
		/// </summary>
		public void UpdateHAngleOnOrientationAngleChange(int angle, LoudSpeakerDTO systemGroupArray)
		{
			systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle + angle;
			systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle = ArrayInfoCalc.ComputeAngle(systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle);
			var loudSpeaker = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArray.GeneratedLoudSpeakerId);
			if(loudSpeaker != null)
			{
				loudSpeaker.HAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle;
			}
		}

		/// <summary>
		/// Row orientation forces roll 90 and any other orientation forces roll 0. The array
		/// definition is updated only when the DTO was found.
		/// </summary>
		public void UpdateSpeakerOrientation(List<string> loudspeakerIds, SubWooferOrientation orientation)
		{
			foreach (string loudspeakerId in loudspeakerIds)
			{
				var loudSpeakerDto = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
				if (loudSpeakerDto != null)
				{
					loudSpeakerDto.Orientation = orientation;
					bool flag = orientation == SubWooferOrientation.Row;
					loudSpeakerDto.LoudSpeakerAiming.LoudSpeakerRollAngle = flag ? 90 : 0;
					var loudSpeaker = _loudspeakersDataAccess.GetArrayDefinition(loudspeakerId);
					if (loudSpeaker != null)
					{
						loudSpeaker.RollAngle = loudSpeakerDto.LoudSpeakerAiming.LoudSpeakerRollAngle;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same '_' split and integer parse as CopyArrayInputsMechanical, with the same
		/// exceptions on malformed ids.
		/// </summary>
		public void UpdateMechanicalArrayId(string currentUniqueMechanicalId, string arrayId)
		{
			var inputMechanical = _loudspeakersDataAccess.GetArrayInputsMechanical(currentUniqueMechanicalId);
			if (inputMechanical != null)
			{
				inputMechanical.MechanicalArrayId = Convert.ToInt32(arrayId.Split('_')[1]);
			}
		}

		/// <summary>
		/// Mirrors, by Position, the source's unit orientations and relative gains onto the target:
		/// target index Count-1-i takes source index i. It edits the fetched target objects in
		/// place and makes no add or remove call. If the target has fewer units than the source,
		/// the mirrored index goes out of range and throws.
		/// </summary>
		public void CopyOrientationAndGainOfSubwoofersSymmetrically(string sourceUniqueMechId, string targetUniqueMechId)
		{
			var sourceAcousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(sourceUniqueMechId).OrderBy(x => x.Position).ToList();
			var targetAcousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(targetUniqueMechId).OrderBy(x => x.Position).ToList();

			int i = 0, j = sourceAcousticUnits.Count - 1;
			while(i < sourceAcousticUnits.Count)
			{
				targetAcousticUnits[j].Orientation = sourceAcousticUnits[i].Orientation;
				i++;
				j--;
			}

			var sourceUnitRelatives = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(sourceUniqueMechId).OrderBy(x => x.Position).ToList();
			var targetUnitRelatives = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(targetUniqueMechId).OrderBy(x => x.Position).ToList();

			int p = 0, q = sourceUnitRelatives.Count - 1;
			while (p < sourceUnitRelatives.Count)
			{
				targetUnitRelatives[q].Gain = sourceUnitRelatives[p].Gain;
				p++;
				q--;
			}
		}

		/// <summary>
		/// Same as the symmetric copy but index to index, so target unit p takes source unit p's
		/// orientation and gain. It also throws if the target has fewer units than the source.
		/// </summary>
		public void CopyOrientationAndGainOfSubwoofers(string sourceUniqueMechId, string targetUniqueMechId)
		{
			var sourceAcousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(sourceUniqueMechId).OrderBy(x => x.Position).ToList();
			var targetAcousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(targetUniqueMechId).OrderBy(x => x.Position).ToList();

			for (int p = 0; p < sourceAcousticUnits.Count; p++)
			{
				targetAcousticUnits[p].Orientation = sourceAcousticUnits[p].Orientation;
			}

			var sourceUnitRelatives = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(sourceUniqueMechId).OrderBy(x => x.Position).ToList();
			var targetUnitRelatives = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(targetUniqueMechId).OrderBy(x => x.Position).ToList();

			for (int p = 0; p < sourceUnitRelatives.Count; p++)
			{
				targetUnitRelatives[p].Gain = sourceUnitRelatives[p].Gain;
			}
		}

	}
}
