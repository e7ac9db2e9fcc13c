/*
 * Turns unit-relative data into acoustic and mechanical models and turns those models back into
 * response DTOs. ConvertToUnitsRelativeAcousticModel and ConvertToUnitsRelativeMechanicalModel
 * first write ids, position and, for acoustics, angle and descriptor onto the passed-in
 * UnitRelativeResponseDTO, and then copy it into a new model, so the caller's DTO is changed as
 * well. ConvertToMechanicalDataDTO reverses this by converting acoustic models in list order and
 * then splicing the mechanical ones in by their 1-based Position. Subwoofer descriptors come from
 * GetABCDescriptor, which is driven by SubwooferUnitsRelativeParams.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems;
using System.Collections.Generic;


namespace PredictionAdapter
{
    public static class AcousticsModelConverter
    {
        /// <summary>
        /// Fragments that GetABCDescriptor joins into a subwoofer descriptor string.
        /// </summary>
        private const string ROW = "R";
        private const string COLUMN = "C";
        private const string POSITION = "1P1_";
        private const string ONGROUND = "_Z0";

        /// <summary>
        /// Builds one acoustic model for the unit at the given position, writing derived values
        /// back onto unitRelative before copying, so the returned model and the caller's DTO agree
        /// on id, position, HAngle and Abc.
        /// </summary>
        public static UnitsRelativeAcoustics ConvertToUnitsRelativeAcousticModel(string uniqueMechanicalId,
                                                                                 UnitRelativeResponseDTO unitRelative,
                                                                                 int position, string nextUnitRelativeId,
                                                                                 bool isSubwoofer,
                                                                                 bool isMeldavel,
                                                                                 SubwooferUnitsRelativeParams meldavelUnitsRelativeParams,
                                                                                 ArrayOffAxisAngles arrayOffAxisAngles)
        {
            // The stored horizontal angle is replaced rather than copied: it becomes 0 when
            // Orientation equals the integer 0 and 180 for any other value.
            unitRelative.HAngle = unitRelative.Orientation.Equals(0)
                ? 0
                : 180;
            unitRelative.UniqueMechanicalId = uniqueMechanicalId;
            unitRelative.UnitRelativeId = nextUnitRelativeId;
            // Non-subwoofer units always get the fixed descriptor "1U1". meldavelUnitsRelativeParams is
            // read only for subwoofers, so it can be null otherwise.
            unitRelative.Abc = isSubwoofer
                ? GetABCDescriptor(meldavelUnitsRelativeParams, isMeldavel)
                : "1U1";
            unitRelative.Position = position;
            // Type is filled from ProductId here, while the mechanical model fills Type from
            // LoudSpeakerSystemId. Both IsRear and Orientation take the same Orientation value,
            // and the off-axis angles come from the array-level argument rather than from the
            // unit.
            var urAcoustics = new UnitsRelativeAcoustics
            {
                UniqueMechanicalId = unitRelative.UniqueMechanicalId,
                Id = unitRelative.UnitRelativeId,
                LoudSpeakerSystemId = unitRelative.LoudSpeakerSystemId,
                UnitType = unitRelative.UnitType,
                PosX = unitRelative.UnitRelativePosX,
                PosY = unitRelative.UnitRelativePosY,
                PosZ = unitRelative.UnitRelativePosZ,
                AcousticalCenterX = unitRelative.AcousticalCenterX,
                AcousticalCenterY = unitRelative.AcousticalCenterY,
                AcousticalCenterZ = unitRelative.AcousticalCenterZ,
                HAngle = unitRelative.HAngle,
                VAngle = unitRelative.UnitRelativeVAngle,
                RollAngle = unitRelative.UnitRelativeRollAngle,
                ProductId = unitRelative.ProductId,
                Preset = unitRelative.Preset,
                Cgroup = unitRelative.CircuitGrouping,
                Type = unitRelative.ProductId,
                Abc = unitRelative.Abc,
                Gain = unitRelative.Gain,
                Delay = unitRelative.Delay,
                Position = unitRelative.Position,
                PinPosition = unitRelative.PinPosition,
                AmpMode = (int)unitRelative.AmplificationMode,
                IsRear = unitRelative.Orientation,
                Orientation = unitRelative.Orientation,
                FrontTop = unitRelative.FrontTop,
                FrontBottom = unitRelative.FrontBottom,
                RearTop = unitRelative.RearTop,
                RearBottom = unitRelative.RearBottom,
                OffAxis = arrayOffAxisAngles.OffAxisAngle,
                OffAxisV = arrayOffAxisAngles.OffAxisVAngle
            };

            return urAcoustics;

        }

        /// <summary>
        /// Combines a unit's own identity and placement with the colour, id and name of its circuit
        /// group, so cgInfo must be the group the unit belongs to.
        /// </summary>
        public static AcousticUnitModel ConvertToAcousticUnitModel(this AcousticUnitsInputToME unit,
            AcousticUnitCircuitGroupModel cgInfo)
        {
            return new AcousticUnitModel
            {
                UniqueMechanicalId = unit.UniqueMechanicalId,
                AcousticUnitId = unit.AcousticUnitId,
                AngleLabel = unit.AngleLabel,
                ProductId = unit.ProductId,
                Position = unit.Position,
                UnitType = unit.UnitType,
                Orientation = unit.Orientation,
                Color = cgInfo.Color,
                CircuitId = cgInfo.CircuitId,
                CircuitName = cgInfo.CircuitName
            };
        }

        public static MechanicalUnitModel ConvertToMechanicalUnitModel(this MechanicalUnitsInputToME unit)
        {
            // Position is taken from PositionBasedOnAcousticUnit, which places the mechanical unit
            // by acoustic-unit numbering.
            return new MechanicalUnitModel
            {
                MechanicalUnitId = unit.MechanicalUnitId,
                AngleLabel = unit.AngleLabel,
                ProductId = unit.ProductId,
                UniqueMechanicalId = unit.UniqueMechanicalId,
                Position = unit.PositionBasedOnAcousticUnit,
                UnitType = unit.UnitType,
                ParentProductId = unit.ParentProductId
            };
        }

        /// <summary>
        /// Mechanical counterpart of the acoustic converter. It also writes unitId, position and
        /// uniqueMechanicalId onto the caller's DTO, but it keeps UnitRelativeHAngle as given
        /// instead of deriving it from Orientation.
        /// </summary>
        public static UnitsRelativeMechanical ConvertToUnitsRelativeMechanicalModel(string uniqueMechanicalId, UnitRelativeResponseDTO unitRelative, int position, string unitId)
        {
            unitRelative.UnitRelativeId = unitId;
            unitRelative.Position = position;
            unitRelative.UniqueMechanicalId = uniqueMechanicalId;
            var urAcoustics = new UnitsRelativeMechanical
            {
                Id = unitRelative.UnitRelativeId,
                LoudSpeakerSystemId = unitRelative.LoudSpeakerSystemId,
                UnitType = unitRelative.UnitType,
                PosX = unitRelative.UnitRelativePosX,
                PosY = unitRelative.UnitRelativePosY,
                PosZ = unitRelative.UnitRelativePosZ,
                HAngle = unitRelative.UnitRelativeHAngle,
                VAngle = unitRelative.UnitRelativeVAngle,
                RollAngle = unitRelative.UnitRelativeRollAngle,
                ProductId = unitRelative.ProductId,
                Type = unitRelative.LoudSpeakerSystemId,
                UniqueMechanicalId = unitRelative.UniqueMechanicalId,
                Position = unitRelative.Position,
                PinPosition = unitRelative.PinPosition,
                ParentProductId = unitRelative.ParentProductId,
                FrontTop = unitRelative.FrontTop,
                FrontBottom = unitRelative.FrontBottom,
                RearTop = unitRelative.RearTop,
                RearBottom = unitRelative.RearBottom,
            };
            return urAcoustics;
        }

        /// <summary>
        /// systemGroupArraysUnitRelatives must not be null, because it is enumerated directly,
        /// while a null unitsRelativeMechanical list is skipped. frameUnits, frontPoint and
        /// rearPoint are passed through unchanged into LoudSpeakerFrames.
        /// </summary>
        public static MechanicalData ConvertToMechanicalDataDTO(this List<UnitsRelativeAcoustics> systemGroupArraysUnitRelatives,
         List<UnitsRelativeMechanical> unitsRelativeMechanical, OtherDetails arrayStatistics,
         List<MechanicalUnitOutput> frameUnits, int? frontPoint, int? rearPoint,CommonSgfEnums.ModeType modeType)
        {
            var arraysUnitRelatives = new List<UnitRelativeResponseDTO>();

            // Acoustic units are added first, in list order, so they form the base sequence that
            // the mechanical units are inserted into.
            foreach (var arraysUnitRelative in systemGroupArraysUnitRelatives)
            {
                arraysUnitRelatives.Add(ConvertToUnitRelativeResponseDTO(arraysUnitRelative));
            }
            if (unitsRelativeMechanical != null)
            {
                foreach (var urMechanical in unitsRelativeMechanical)
                {
                    // Position is 1-based, and each insert shifts every later item, so a Position
                    // above the current count plus one throws. For example, acoustic A, B, C plus
                    // a mechanical unit with Position 2 gives A, M, B, C. If the mechanical list
                    // is in ascending Position order, each one ends up at index Position - 1.
                    arraysUnitRelatives.Insert(urMechanical.Position - 1, ConvertToUnitRelativeResponseDTO(urMechanical));
                }
            }
            // MinPullBackLoad is kept only in compression mode and set to -1 in every other mode. Note
            // that this mutates the passed-in statistics object.
            if (arrayStatistics != null)
            {
                arrayStatistics.MinPullBackLoad = modeType.Equals(CommonSgfEnums.ModeType.Compression) ? arrayStatistics.MinPullBackLoad : -1f;
            }
            // Plain aliases. The list and frame units are handed out as they are, without copying.
            var UnitsRelativeDTO = arraysUnitRelatives;
             
            var LoudspeakerFrames = frameUnits;

            return new MechanicalData
            {
                LoudSpeakerFrames = new LoudSpeakerFrames() { FrameUnits = LoudspeakerFrames, FrontPoint = frontPoint, RearPoint = rearPoint },
                OtherDetails = arrayStatistics,
                UnitsRelativeDTO = UnitsRelativeDTO
            };

        }
        /// <summary>
        /// Copies only geometry, ids and pin or edge fields back. Preset, gain, delay, circuit
        /// grouping and acoustical centre are left at their defaults, because the mechanical model
        /// does not hold them.
        /// </summary>
        public static UnitRelativeResponseDTO ConvertToUnitRelativeResponseDTO(this UnitsRelativeMechanical unitRelative)
        {
            var arraysUnitRelative = new UnitRelativeResponseDTO
            {
                UnitRelativeId = unitRelative.Id,
                LoudSpeakerSystemId = unitRelative.LoudSpeakerSystemId,
                UnitType = unitRelative.UnitType,
                UnitRelativePosX = unitRelative.PosX,
                UnitRelativePosY = unitRelative.PosY,
                UnitRelativePosZ = unitRelative.PosZ,
                UnitRelativeHAngle = unitRelative.HAngle,
                UnitRelativeVAngle = unitRelative.VAngle,
                UnitRelativeRollAngle = unitRelative.RollAngle,
                ProductId = unitRelative.ProductId,
                UniqueMechanicalId = unitRelative.UniqueMechanicalId,
                Position = unitRelative.Position,
                ParentProductId = unitRelative.ParentProductId,
                PinPosition = unitRelative.PinPosition,
                FrontTop = unitRelative.FrontTop,
                FrontBottom = unitRelative.FrontBottom,
                RearTop = unitRelative.RearTop,
                RearBottom = unitRelative.RearBottom,
            };

            return arraysUnitRelative;
        }

        public static UnitRelativeResponseDTO ConvertToUnitRelativeResponseDTO(this UnitsRelativeAcoustics arraysUnitRelative)
        {
            // The Id must contain an underscore followed by an integer segment, or this throws
            // (IndexOutOfRange or Format). For example, "unit_3" gives index 3, and
            // MechanicalUnitId becomes "acousticunit_3".
            int unitIndex = Convert.ToInt32(arraysUnitRelative.Id.Split('_')[1]);
            // The Abc descriptor, Type and off-axis angles in the acoustic model are not carried
            // back into the DTO.
            var unitRelativeResponse = new UnitRelativeResponseDTO
            {
                UniqueMechanicalId = arraysUnitRelative.UniqueMechanicalId,
                UnitRelativeId = arraysUnitRelative.Id,
                LoudSpeakerSystemId = arraysUnitRelative.LoudSpeakerSystemId,
                UnitType = arraysUnitRelative.UnitType,
                UnitRelativePosX = arraysUnitRelative.PosX,
                UnitRelativePosY = arraysUnitRelative.PosY,
                UnitRelativePosZ = arraysUnitRelative.PosZ,
                UnitRelativeHAngle = arraysUnitRelative.HAngle,
                UnitRelativeVAngle = arraysUnitRelative.VAngle,
                UnitRelativeRollAngle = arraysUnitRelative.RollAngle,
                ProductId = arraysUnitRelative.ProductId,
                Preset = arraysUnitRelative.Preset,
                CircuitGrouping = arraysUnitRelative.Cgroup,
                Gain = arraysUnitRelative.Gain,
                Delay = arraysUnitRelative.Delay,
                Position = arraysUnitRelative.Position,
                MechanicalUnitId = $"acousticunit_{unitIndex}",
                Orientation = arraysUnitRelative.Orientation,
                AcousticalCenterX = arraysUnitRelative.AcousticalCenterX,
                AcousticalCenterY = arraysUnitRelative.AcousticalCenterY,
                AcousticalCenterZ = arraysUnitRelative.AcousticalCenterZ,
                AmplificationMode = (CommonSgfEnums.AmplificationMode)arraysUnitRelative.AmpMode,
                PinPosition = arraysUnitRelative.PinPosition,
                FrontTop = arraysUnitRelative.FrontTop,
                FrontBottom = arraysUnitRelative.FrontBottom,
                RearTop = arraysUnitRelative.RearTop,
                RearBottom = arraysUnitRelative.RearBottom,
            };
            return unitRelativeResponse;
        }

        #region Private methodes
        /// <summary>
        /// Format: "1P1_" + current index + "R" or "C" + total + "_0_0", with "_Z0" appended for
        /// MELDAVEL. For example, unit 2 of 4 in a row as MELDAVEL gives "1P1_2R4_0_0_Z0".
        /// </summary>
        private static string GetABCDescriptor(SubwooferUnitsRelativeParams meldavelUnitsRelativeParams, bool isMeldavel)
        {
            string abc;
            // Every orientation other than Row maps to the column marker "C".
            string posOrientation = meldavelUnitsRelativeParams.PositionOrientation == CommonSgfEnums.SubWooferOrientation.Row ? ROW : COLUMN;
            abc = $"{POSITION}{meldavelUnitsRelativeParams.CurrentUnitRelativeInPosition}{posOrientation}{meldavelUnitsRelativeParams.TotalUnitRelativesInPosition}_0_0";
            if (isMeldavel)
            {
                abc += ONGROUND;
            }
            return abc;
        }
        #endregion
    }

    /// <summary>
    /// Holds the per-subwoofer placement that GetABCDescriptor reads. Both counts are inserted into
    /// the descriptor exactly as given, with no range check.
    /// </summary>
    public class SubwooferUnitsRelativeParams
    {
        public CommonSgfEnums.SubWooferOrientation PositionOrientation { get; set; }
        public int CurrentUnitRelativeInPosition { get; set; }
        public int TotalUnitRelativesInPosition { get; set; }
    }

}
