/*
 * Stores and rebuilds the mechanical layout of loudspeaker arrays: the cabinet (acoustic) units,
 * the rigging (mechanical) units, their configs and the circuit group records, all keyed by a
 * unique mechanical id in ILoudspeakersDataAccess. On save, an ArrayInputs unit list is flattened
 * into separate records with generated ids such as "acousticunit_n" and "mechunit_n", and a
 * position counter that advances only on cabinets. On read, the records are sorted by id, cabinets
 * are laid out first, and each mechanical unit is inserted back either at a place found from its
 * parent product or at its stored position. Cabinet count changes either append missing cabinet
 * records (suspended arrays) or delete and rebuild all unit records while carrying circuit ids
 * over from a snapshot taken before the delete. _predictionAcousticsAPIs decides how a
 * configuration string is treated and lists the acoustic units of an array.
 */
using System;
using System.Collections.Generic;
using Infrastructure.Interfaces;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Settings;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System.Linq;
using CommonSgfEnums;
using Utilities;
using PredictionAdapter;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    /// <summary>
    /// Holds no state of its own beyond the three injected services; the records it reads and edits
    /// are those returned by ILoudspeakersDataAccess.
    /// </summary>
    public class MechanicalConfigurationDataAccess : IMechanicalConfigurationDataAccess
    {
        /// <summary>
        /// Used to classify a configuration string as suspended or point source and to list the
        /// acoustic units of an array with their types.
        /// </summary>
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        /// <summary>
        /// Read only by IsImperialUnitSelected to find the selected unit system.
        /// </summary>
        private readonly IPredictionData _predictionData;
        /// <summary>
        /// Record store for array inputs, unit records, unit configs, circuit group info, frame
        /// options, loudspeakers and system groups.
        /// </summary>
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        public MechanicalConfigurationDataAccess(IPredictionAccousticsAPIs predictionAcousticsAPIs, IPredictionData predictionData, ILoudspeakersDataAccess acousticsDataAccess)
        {
            _predictionAcousticsAPIs = predictionAcousticsAPIs;
            _predictionData = predictionData;
            _loudspeakersDataAccess = acousticsDataAccess;
        }
        /// <summary>
        /// Clears every record kind for the id before writing, so a save with fewer units than
        /// before leaves no records from the old list; passing false means positions come from the
        /// order of UnitsInArray, not from each unit's Position.
        /// </summary>
        public void SaveArrayInputs(ArrayInputs arrayInputs, string uniqueMechanicalId)
        {
            RemoveMechanicalInputData(uniqueMechanicalId);
            SaveMechanicalInputToME(arrayInputs, uniqueMechanicalId, false);
        }
        /// <summary>
        /// Removes array inputs, mechanical unit records, acoustic unit records, mechanical unit
        /// configs and circuit group info for one id; SaveMechanicalInputToME writes all of these
        /// back except that configs are only written for units with a Config.
        /// </summary>
        private void RemoveMechanicalInputData(string uniqueMechanicalId)
        {
            _loudspeakersDataAccess.RemoveArrayInputsMechanical(uniqueMechanicalId);
            _loudspeakersDataAccess.RemoveMechanicalUnitInputToME(uniqueMechanicalId);
            _loudspeakersDataAccess.RemoveAcousticsUnitInputToME(uniqueMechanicalId);
            _loudspeakersDataAccess.RemoveMechanicalUnitConfig(uniqueMechanicalId);
            _loudspeakersDataAccess.RemoveCircuitGroupInfo(uniqueMechanicalId);
        }
        /// <summary>
        /// Rebuilds the editable ArrayInputs: reads the array record and both unit lists, sorts the
        /// units, takes orientation and horizontal angle from the loudspeaker, merges the units,
        /// then overlays frame options when they exist.
        /// </summary>
        public ArrayInputs GetArrayInputs(string systemGroupArrayId, string uniqueMechanicalId, string configuration)
        {
            ArrayInputsMechanical arrayInputsMechanical = _loudspeakersDataAccess.GetArrayInputsMechanical(uniqueMechanicalId);

            var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            // Mechanical units are inserted in this order by ConvertToUnitsModel, and each insert
            // shifts the list for the next, so the order of this sort changes where later units
            // land.
            mechanicalUnits = mechanicalUnits.OrderBy(x => x.MechanicalUnitId.PadNumbers()).ToList();

            // Sorted with the same PadNumbers key so cabinets are laid out in id order before any
            // mechanical unit is inserted among them.
            var acousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
            acousticUnits = acousticUnits.OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();

            LoudSpeakerDTO systemGroupArray = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            // Orientation travels as an int and is cast to SubWooferOrientation in the converter.
            var speakerOrientation = (int)systemGroupArray.Orientation;

            // Used as stored; GetArrayInputsForEaseGll instead adds the system group's orientation
            // angle.
            double? hAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle;

            // May be null, in which case the pick point passed to every mechanical unit is null
            // and CableWeight and ModeType keep the values ArrayInputs starts with.
            var portsAndframeOptions = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            var arrayInputs = ConvertToArrayInputsModel(arrayInputsMechanical, mechanicalUnits, acousticUnits, uniqueMechanicalId, configuration, speakerOrientation, hAngle, portsAndframeOptions?.PickPoint);

            if (portsAndframeOptions != null)
            {
                arrayInputs.CableWeight = portsAndframeOptions.CableWeight;
                arrayInputs.ModeType = portsAndframeOptions.SuspensionMode;
            }

            return arrayInputs;
        }
        /// <summary>
        /// Same reads as GetArrayInputs, but the result also carries the group name and an absolute
        /// position, and its ArrayId is parsed from the loudspeaker's generated id instead of the
        /// stored mechanical array id.
        /// </summary>
        public ArrayInputsForDxf GetArrayInputsForDxf(string sgName, string systemGroupArrayId, string uniqueMechanicalId, string configuration)
        {
            ArrayInputsMechanical arrayInputsMechanical = _loudspeakersDataAccess.GetArrayInputsMechanical(uniqueMechanicalId);

            var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            mechanicalUnits = mechanicalUnits.OrderBy(x => x.MechanicalUnitId.PadNumbers()).ToList();

            var acousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
            acousticUnits = acousticUnits.OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();

            LoudSpeakerDTO systemGroupArray = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            var speakerOrientation = (int)systemGroupArray.Orientation;

            double? hAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle;

            var arrayInputs = ConvertToArrayInputsForDxfModel(sgName, systemGroupArray, arrayInputsMechanical, mechanicalUnits, acousticUnits, uniqueMechanicalId, configuration, speakerOrientation, hAngle);
            // Fetched again here after the converter, which reads the same options to get the pick
            // point.
            var portsAndframeOptions = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            if (portsAndframeOptions != null)
            {
                arrayInputs.CableWeight = portsAndframeOptions.CableWeight;
                arrayInputs.ModeType = portsAndframeOptions.SuspensionMode;
            }

            return arrayInputs;
        }
        /// <summary>
        /// Variant for the EaseGll export: it also loads the system group so the array's horizontal
        /// angle is given relative to the group's orientation and adds gain, delay, roll and
        /// per-unit relative data.
        /// </summary>
        public ArrayInputsForEaseGll GetArrayInputsForEaseGll(string systemGroupArrayId, string uniqueMechanicalId, string configuration)
        {
            ArrayInputsMechanical arrayInputsMechanical = _loudspeakersDataAccess.GetArrayInputsMechanical(uniqueMechanicalId);

            var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            mechanicalUnits = mechanicalUnits.OrderBy(x => x.MechanicalUnitId.PadNumbers()).ToList();

            var acousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
            acousticUnits = acousticUnits.OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();

            LoudSpeakerDTO systemGroupArray = _loudspeakersDataAccess.GetLoudspeaker(systemGroupArrayId);
            SystemGroupDTO sg = _loudspeakersDataAccess.GetSystemGroup(systemGroupArray.SystemGroupId);
            var speakerOrientation = (int)systemGroupArray.Orientation;

            // Nullable addition: if the loudspeaker's aiming angle is null, hAngle is null
            // whatever the group angle is.
            double? hAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerHAngle + sg.OrientationAngle;
            var arrayInputs = ConvertToArrayInputsForEaseGll(systemGroupArray, arrayInputsMechanical, mechanicalUnits, acousticUnits, uniqueMechanicalId, configuration, speakerOrientation, hAngle);

            var portsAndframeOptions = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            if (portsAndframeOptions != null)
            {
                arrayInputs.CableWeight = portsAndframeOptions.CableWeight;
                arrayInputs.ModeType = portsAndframeOptions.SuspensionMode;
            }

            return arrayInputs;
        }
        /// <summary>
        /// Suspended and point source configurations report the top position of the loudspeaker
        /// layout, any other configuration reports the bottom position.
        /// </summary>
        private ArrayInputsForDxf ConvertToArrayInputsForDxfModel(string sgName, LoudSpeakerDTO systemGroupArray, ArrayInputsMechanical arrayInputsMechanical, List<MechanicalUnitsInputToME> mechanicalUnits, List<AcousticUnitsInputToME> acousticUnits, string uniqueMechanicalId, string configuration, int speakerOrientation, double? hAngle)
        {
            var isSuspended = _predictionAcousticsAPIs.IsSuspendedSystem(configuration) || _predictionAcousticsAPIs.IsPointSourceSystem(configuration);
            // Only the pick point is taken from these options here; cable weight and mode are set
            // by the caller.
            var portsAndframeOptions = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);

            // ArrayId is the text after the first underscore of GeneratedLoudSpeakerId, e.g. "a_7"
            // gives 7; SaveAllArrayInputs builds ids in that same "a_{ArrayId}" form, and
            // Convert.ToInt32 throws if that part is not numeric.
            ArrayInputsForDxf aInputs = new()
            {
                GroupName = sgName,
                ArrayId = (uint)Convert.ToInt32(systemGroupArray.GeneratedLoudSpeakerId.Split('_')[1]),
                ArrayType = arrayInputsMechanical.ArrayType,
                HasPullBack = arrayInputsMechanical.HasPullBack,
                SubWooferOrientation = (SubWooferOrientation)speakerOrientation,
                HAngle = hAngle,
                PositionX = isSuspended ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                PositionY = isSuspended ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY,
                PositionZ = isSuspended ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ,
                UnitsInArray = ConvertToUnitsModel(mechanicalUnits, acousticUnits, uniqueMechanicalId, configuration, portsAndframeOptions?.PickPoint)
            };
            return aInputs;
        }
        /// <summary>
        /// Same position rule as the DXF model, plus roll angle, input gain, delay and horn
        /// orientation from the loudspeaker, and units that carry per-unit delay, gain and preset.
        /// </summary>
        private ArrayInputsForEaseGll ConvertToArrayInputsForEaseGll(LoudSpeakerDTO systemGroupArray, ArrayInputsMechanical arrayInputsMechanical, List<MechanicalUnitsInputToME> mechanicalUnits, List<AcousticUnitsInputToME> acousticUnits, string uniqueMechanicalId, string configuration, int speakerOrientation, double? hAngle)
        {
            var isSuspended = _predictionAcousticsAPIs.IsSuspendedSystem(configuration) || _predictionAcousticsAPIs.IsPointSourceSystem(configuration);
            ArrayInputsForEaseGll aInputs = new()
            {
                ArrayId = (uint)Convert.ToInt32(systemGroupArray.GeneratedLoudSpeakerId.Split('_')[1]),
                ArrayType = arrayInputsMechanical.ArrayType,
                HasPullBack = arrayInputsMechanical.HasPullBack,
                SubWooferOrientation = (SubWooferOrientation)speakerOrientation,
                HAngle = hAngle,
                RAngle = systemGroupArray.LoudSpeakerAiming.LoudSpeakerRollAngle,
                PositionX = isSuspended ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                PositionY = isSuspended ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY,
                PositionZ = isSuspended ? systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ : systemGroupArray.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ,
                UnitsInArray = ConvertToEaseGllUnitsModel(mechanicalUnits, acousticUnits, uniqueMechanicalId, configuration),
                Gain = systemGroupArray.InputGain,
                Delay = systemGroupArray.Delay,
                HornOrientation = systemGroupArray.HornOrientation
            };
            return aInputs;
        }
        /// <summary>
        /// Returns true when the first unit entry marked IsSelected is not the default one; it
        /// relies on some entry being selected.
        /// </summary>
        public bool IsImperialUnitSelected()
        {
            return !_predictionData.Units.FirstOrDefault(x => x.IsSelected.Equals(true)).IsDefault;
        }
        /// <summary>
        /// ArrayId here comes from the stored MechanicalArrayId, cast to uint.
        /// </summary>
        private ArrayInputs ConvertToArrayInputsModel(ArrayInputsMechanical arrayInputsMechanical, List<MechanicalUnitsInputToME> mechanicalUnits, List<AcousticUnitsInputToME> acousticUnits, string uniqueMechanicalId, string configuration, int speakerOrientation, double? hAngle, string pickPoint)
        {
            ArrayInputs aInputs = new()
            {
                ArrayId = (uint)arrayInputsMechanical.MechanicalArrayId,
                ArrayType = arrayInputsMechanical.ArrayType,
                HasPullBack = arrayInputsMechanical.HasPullBack,
                SubWooferOrientation = (SubWooferOrientation)speakerOrientation,
                HAngle = hAngle,
                UnitsInArray = ConvertToUnitsModel(mechanicalUnits, acousticUnits, uniqueMechanicalId, configuration, pickPoint)
            };
            return aInputs;
        }
        /// <summary>
        /// Builds the merged unit list in two passes: all cabinets are appended in the given order,
        /// then each mechanical unit is inserted into that growing list, so each insert shifts the
        /// indices seen by later ones.
        /// </summary>
        private List<UnitInArray> ConvertToUnitsModel(List<MechanicalUnitsInputToME> mechanicalUnits, List<AcousticUnitsInputToME> acousticUnits, string uniqueMechanicalId, string configuration, string pickPoint)
        {
            List<UnitInArray> unitsInArray = new();
            foreach (var acousticUnit in acousticUnits)
            {
                unitsInArray.Add(new UnitInArray
                {
                    AngleLabel = acousticUnit.AngleLabel,
                    ProductId = acousticUnit.ProductId,
                    unitType = (UnitType)acousticUnit.UnitType,
                    Orientation = acousticUnit.Orientation,
                    Position = acousticUnit.Position
                });
            }

            foreach (var mechUnit in mechanicalUnits)
            {
                // A unit without a stored config gets a null Config.
                var config = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId, mechUnit.MechanicalUnitId);

                int? position = null;
                // Only units that name a parent product have their place derived from the list;
                // others go straight to their stored position.
                if (!string.IsNullOrEmpty(mechUnit.ParentProductId))
                {
                    position = GetPositionOfMechanicalUnit(unitsInArray, mechUnit, configuration);
                }

                // Without a derived place, stored position p maps to index p - 1. Example: with
                // three cabinets and a mechanical unit stored at position 3, it is inserted at
                // index 2, before the third cabinet, matching how SaveMechanicalInputToME numbered
                // it.
                var indexToInsert = position.HasValue ? Convert.ToInt32(position) : mechUnit.PositionBasedOnAcousticUnit - 1;
                // Position keeps the stored value even when the unit was placed by its parent, so
                // the index in the list and the Position field can differ.
                unitsInArray.Insert(indexToInsert, new UnitInArray
                {
                    AngleLabel = mechUnit.AngleLabel,
                    RollAngle = mechUnit.RollAngle,
                    ProductId = mechUnit.ProductId,
                    unitType = (UnitType)mechUnit.UnitType,
                    SuspensionPoints = GetSuspensionPoints(mechUnit.RearSuspensionPoint, mechUnit.FrontSuspensionPoint),
                    Config = config != null ? ConvertConfigToModel(config) : null,
                    ParentProductId = mechUnit.ParentProductId,
                    Position = mechUnit.PositionBasedOnAcousticUnit,
                    FrameBarCount = mechUnit.FrameBarCount,
                    PickPoint = pickPoint
                });
            }

            return unitsInArray;
        }
        /// <summary>
        /// Same two-pass merge as ConvertToUnitsModel, but each cabinet also gets delay, gain and
        /// preset from its relative record, and mechanical units get no pick point.
        /// </summary>
        private List<UnitInArrayForEaseGll> ConvertToEaseGllUnitsModel(List<MechanicalUnitsInputToME> mechanicalUnits, List<AcousticUnitsInputToME> acousticUnits, string uniqueMechanicalId, string configuration)
        {
            List<UnitInArrayForEaseGll> unitsInArray = new();
            // Relative records are matched to cabinets by number, not by position.
            var unitsRelative = _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId);
            foreach (var acousticUnit in acousticUnits)
            {
                // Takes the number after the first underscore of the cabinet id, e.g.
                // "acousticunit_4" gives 4, and looks up the record with id "uRel_4"; each cabinet
                // needs such a record because its fields are read without a null check.
                var index = Convert.ToInt32(acousticUnit.AcousticUnitId.Split('_')[1]);
                var uRel = unitsRelative.FirstOrDefault(x => x.Id.Equals("uRel_" + index.ToString()));
                unitsInArray.Add(new UnitInArrayForEaseGll
                {
                    AngleLabel = acousticUnit.AngleLabel,
                    ProductId = acousticUnit.ProductId,
                    unitType = (UnitType)acousticUnit.UnitType,
                    Orientation = acousticUnit.Orientation,
                    Position = acousticUnit.Position,
                    Delay = uRel.Delay,
                    Gain = uRel.Gain,
                    Preset = uRel.Preset,
                });
            }

            // Mechanical units are inserted with the same index rule as ConvertToUnitsModel, using
            // the EaseGll overload of GetPositionOfMechanicalUnit.
            foreach (var mechUnit in mechanicalUnits)
            {
                var config = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId, mechUnit.MechanicalUnitId);

                int? position = null;
                if (!string.IsNullOrEmpty(mechUnit.ParentProductId))
                {
                    position = GetPositionOfMechanicalUnit(unitsInArray, mechUnit, configuration);
                }

                var indexToInsert = position.HasValue ? Convert.ToInt32(position) : mechUnit.PositionBasedOnAcousticUnit - 1;
                unitsInArray.Insert(indexToInsert, new UnitInArrayForEaseGll
                {
                    AngleLabel = mechUnit.AngleLabel,
                    RollAngle = mechUnit.RollAngle,
                    ProductId = mechUnit.ProductId,
                    unitType = (UnitType)mechUnit.UnitType,
                    SuspensionPoints = GetSuspensionPoints(mechUnit.RearSuspensionPoint, mechUnit.FrontSuspensionPoint),
                    Config = config != null ? ConvertConfigToModel(config) : null,
                    ParentProductId = mechUnit.ParentProductId,
                    Position = mechUnit.PositionBasedOnAcousticUnit,
                    FrameBarCount = mechUnit.FrameBarCount,
                });
            }

            return unitsInArray;
        }
        /// <summary>
        /// Looks up the configuration string stored for a loudspeaker id; used where the caller
        /// passes no configuration.
        /// </summary>
        private string GetConfiguration(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetConfigurationString(systemGroupArrayId);
        }
        /// <summary>
        /// Used by TryGettingMechUnitUsingIdenticalSpeaker to get the array id from the loudspeaker
        /// id.
        /// </summary>
        private string GetArrayIdBasedOnSystemGroupArrayId(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
        }
        /// <summary>
        /// Used by the GetPositionOfMechanicalUnit overloads to get the array id whose product id a
        /// parent product id is compared with.
        /// </summary>
        private string GetArrayIdBasedOnUniqueMechanicalId(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetArrayIdUsingUniqueMechId(uniqueMechanicalId);
        }
        /// <summary>
        /// Returns null when both points are null; otherwise a two-item list, front then rear,
        /// where either value may still be null. GetFrontRearSuspensionPoints reverses this.
        /// </summary>
        private List<SuspensionPoints> GetSuspensionPoints(int? rearSuspensionPoint, int? frontSuspensionPoint)
        {
            List<SuspensionPoints> suspensionPoints = null;
            if (rearSuspensionPoint != null || frontSuspensionPoint != null)
            {
                suspensionPoints = new List<SuspensionPoints>();
                suspensionPoints.Add(new FrontPointLabel() { Front = frontSuspensionPoint });
                suspensionPoints.Add(new RearPointLabel() { Rear = rearSuspensionPoint });
            }
            return suspensionPoints;
        }
        /// <summary>
        /// Copies the stored config fields one to one into the Config model;
        /// ConvertToMechanicalUnitConfigDBModel does the reverse.
        /// </summary>
        private Config ConvertConfigToModel(MechanicalUnitConfig config)
        {
            return new Config
            {
                ExtBarCount = config.ExtBarCount,
                ExtBarOrientation = config.ExtBarOrientation,
                ExtBarPosition = config.ExtBarPosition,
                FrameOrientation = config.FrameOrientation,
                FrameOrientationDisplayValue = config.FrameOrientationDisplayValue
            };
        }
        /// <summary>
        /// Walks UnitsInArray once: mIndex and aIndex number mechanical and acoustic ids
        /// separately, while positionIndex advances only after a cabinet, so a mechanical unit is
        /// stored at one more than the count of cabinets before it. Example: [cab, mech, cab] gives
        /// acousticunit_1 at 1, mechunit_1 at 2, acousticunit_2 at 2.
        /// </summary>
        private void SaveMechanicalInputToME(ArrayInputs arrayInputs, string uniqueMechanicalId, bool isOpenProject)
        {
            int mIndex = 1, aIndex = 1, positionIndex = 1;

            foreach (var unit in arrayInputs.UnitsInArray)
            {
                // Units whose type is neither Mechanical nor Acoustic are skipped and take no id
                // or position.
                if (unit.unitType.Equals(UnitType.Mechanical))
                {
                    _loudspeakersDataAccess.AddMechanicalUnitInputToME(ConvertToMechanicalUnitInputToMEDBModel(unit, uniqueMechanicalId, $"mechunit_{mIndex}", positionIndex, isOpenProject));

                    if (unit.Config != null)
                    {
                        // The config is keyed by the same generated mechanical id so
                        // GetMechanicalUnitConfig can find it on read.
                        _loudspeakersDataAccess.AddMechanicalUnitConfig(ConvertToMechanicalUnitConfigDBModel($"mechunit_{mIndex}", uniqueMechanicalId, unit.Config));
                    }
                    mIndex++;
                }
                else if (unit.unitType.Equals(UnitType.Acoustic))
                {
                    var unitId = $"acousticunit_{aIndex}";
                    _loudspeakersDataAccess.AddAcousticUnitInputToME(ConvertToAcousticUnitsInputToMEDBModel(unit, uniqueMechanicalId, unitId, positionIndex, isOpenProject));
                    // Each cabinet gets a circuit group record with the same id, product and
                    // position; only those fields are set here.
                    _loudspeakersDataAccess.AddCircuitGroupInfo(ConvertToCircuitGroupInfoModel(unit, uniqueMechanicalId, unitId, positionIndex, isOpenProject));
                    aIndex++;
                    positionIndex++;
                }
            }

            // The array-level record is written last, after all unit records.
            var arrayInputsMechanical = new ArrayInputsMechanical()
            {
                UniqueMechanicalId = uniqueMechanicalId,
                ArrayType = arrayInputs.ArrayType,
                HasPullBack = arrayInputs.HasPullBack,
                MechanicalArrayId = Convert.ToInt32(arrayInputs.ArrayId),
            };

            _loudspeakersDataAccess.AddArrayInputsMechanical(arrayInputsMechanical, uniqueMechanicalId);
        }
        /// <summary>
        /// When opening a project the unit's own Position is kept; otherwise the running cabinet
        /// index is used.
        /// </summary>
        private AcousticUnitCircuitGroupModel ConvertToCircuitGroupInfoModel(UnitInArray unit, string uniqueMechanicalId, string unitId, int position, bool isOpenProject)
        {
            return new AcousticUnitCircuitGroupModel
            {
                AcousticUnitId = unitId,
                ProductId = unit.ProductId,
                UniqueMechanicalId = uniqueMechanicalId,
                Position = isOpenProject ? unit.Position : position
            };
        }
        /// <summary>
        /// Writes mechanical unit, config and cabinet records as it walks the units, with the same
        /// numbering as SaveMechanicalInputToME but without circuit group records, then returns the
        /// array record for the caller to add.
        /// </summary>
        private ArrayInputsMechanical ConvertToArrayInputsMechanicalDBModel(ArrayInputs arrayInputs, string uniqueMechanicalId, bool isOpenProject)
        {
            int mIndex = 1, aIndex = 1, positionIndex = 1;
            foreach (var unit in arrayInputs.UnitsInArray)
            {
                if (unit.unitType.Equals(UnitType.Mechanical))
                {
                    _loudspeakersDataAccess.AddMechanicalUnitInputToME(ConvertToMechanicalUnitInputToMEDBModel(unit, uniqueMechanicalId, $"mechunit_{mIndex}", positionIndex, isOpenProject));

                    if (unit.Config != null)
                    {
                        _loudspeakersDataAccess.AddMechanicalUnitConfig(ConvertToMechanicalUnitConfigDBModel($"mechunit_{mIndex}", uniqueMechanicalId, unit.Config));
                    }
                    mIndex++;
                }
                else if (unit.unitType.Equals(UnitType.Acoustic))
                {
                    _loudspeakersDataAccess.AddAcousticUnitInputToME(ConvertToAcousticUnitsInputToMEDBModel(unit, uniqueMechanicalId, $"acousticunit_{aIndex}", positionIndex, isOpenProject));
                    aIndex++;
                    positionIndex++;
                }
            }


            return new ArrayInputsMechanical()
            {
                UniqueMechanicalId = uniqueMechanicalId,
                ArrayType = arrayInputs.ArrayType,
                HasPullBack = arrayInputs.HasPullBack,
                MechanicalArrayId = Convert.ToInt32(arrayInputs.ArrayId),
            };
        }
        /// <summary>
        /// Builds the stored config for one mechanical unit id; FrameOrientationDisplayValue is
        /// copied from the model as is.
        /// </summary>
        private MechanicalUnitConfig ConvertToMechanicalUnitConfigDBModel(string mechanicalUnitId, string uniqueMechanicalId, Config config)
        {
            return new MechanicalUnitConfig
            {
                MechanicalUnitId = mechanicalUnitId,
                ExtBarOrientation = config.ExtBarOrientation,
                ExtBarPosition = config.ExtBarPosition,
                ExtBarCount = config.ExtBarCount,
                FrameOrientation = config.FrameOrientation,
                UniqueMechanicalId = uniqueMechanicalId,
                FrameOrientationDisplayValue = config.FrameOrientationDisplayValue
            };
        }
        /// <summary>
        /// The optional parentProductId overrides the unit's own parent when it is non-empty;
        /// AddOrUpdateMechanicalUnit uses this because the unit it builds has no parent set.
        /// </summary>
        private MechanicalUnitsInputToME ConvertToMechanicalUnitInputToMEDBModel(UnitInArray unit, string uniqueMechanicalId, string nextMechanicalUnitId, int position, bool isOpenProject, string parentProductId = "")
        {
            // Flattens the suspension point list into two nullable ints for the record.
            GetFrontRearSuspensionPoints(unit, out int? frontSuspensionPoint, out int? rearSuspensionPoint);
            return new MechanicalUnitsInputToME
            {
                MechanicalUnitId = nextMechanicalUnitId,
                AngleLabel = unit.AngleLabel,
                RollAngle = unit.RollAngle,
                ProductId = unit.ProductId,
                UnitType = Convert.ToInt32(unit.unitType),
                FrontSuspensionPoint = frontSuspensionPoint,
                RearSuspensionPoint = rearSuspensionPoint,
                UniqueMechanicalId = uniqueMechanicalId,
                ParentProductId = string.IsNullOrEmpty(parentProductId) ? unit.ParentProductId : parentProductId,
                PositionBasedOnAcousticUnit = isOpenProject ? unit.Position : position,
                FrameBarCount = unit.FrameBarCount
            };
        }

        /// <summary>
        /// Reads the front and rear values from a list built by GetSuspensionPoints. The exact
        /// runtime type is compared, so a subclass of either label falls into the else branch; a
        /// later item of a kind overwrites an earlier one, and any other item clears both values
        /// found so far.
        /// </summary>
        private static void GetFrontRearSuspensionPoints(UnitInArray unit, out int? frontSuspensionPoint, out int? rearSuspensionPoint)
        {
            frontSuspensionPoint = null;
            rearSuspensionPoint = null;
            if (unit.SuspensionPoints != null)
            {
                foreach (var suspensionPoint in unit.SuspensionPoints)
                {
                    if (suspensionPoint.GetType() == typeof(FrontPointLabel))
                    {
                        frontSuspensionPoint = (suspensionPoint as FrontPointLabel).Front;
                    }
                    else if (suspensionPoint.GetType() == typeof(RearPointLabel))
                    {
                        rearSuspensionPoint = (suspensionPoint as RearPointLabel).Rear;
                    }
                    else
                    {
                        frontSuspensionPoint = null;
                        rearSuspensionPoint = null;
                    }
                }
            }
        }

        /// <summary>
        /// Position follows the same rule as the other converters: the unit's own Position on
        /// project open, else the running cabinet index.
        /// </summary>
        private AcousticUnitsInputToME ConvertToAcousticUnitsInputToMEDBModel(UnitInArray unit, string uniqueMechanicalId, string nextUnitId, int position, bool isOpenProject)
        {
            return new AcousticUnitsInputToME
            {
                AcousticUnitId = nextUnitId,
                AngleLabel = unit.AngleLabel,
                ProductId = unit.ProductId,
                UnitType = (int)unit.unitType,
                UniqueMechanicalId = uniqueMechanicalId,
                Orientation = unit.Orientation,
                Position = isOpenProject ? unit.Position : position
            };
        }

        /// <summary>
        /// Changes a cabinet's product in both its record and its circuit group record, which are
        /// matched by the same unit id. If the current angle is not allowed for the new product,
        /// the first allowed angle is taken, or 0 when possibleAngles is empty.
        /// </summary>
        public void UpdateCabinetSpeakerType(string mechUnitId, string value, IList<double> possibleAngles, string uniqueMechanicalId)
        {
            var acousticUnit = _loudspeakersDataAccess.GetAcousticUnitInputToME(uniqueMechanicalId, mechUnitId);
            var circuitGroupInfos = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId);
            var circuitGroupInfo = circuitGroupInfos.FirstOrDefault(x => x.AcousticUnitId.Equals(mechUnitId));
            if (acousticUnit != null)
            {
                acousticUnit.ProductId = value;
                circuitGroupInfo.ProductId = value;
                if (!possibleAngles.Contains(acousticUnit.AngleLabel))
                {
                    acousticUnit.AngleLabel = possibleAngles.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Assigns the angle to the record returned for the id; the record must exist.
        /// </summary>
        public void UpdateCabinetAngles(string acousticUnitId, double value, string uniqueMechanicalId)
        {
            var acousticUnit = _loudspeakersDataAccess.GetAcousticUnitInputToME(uniqueMechanicalId, acousticUnitId);
            acousticUnit.AngleLabel = value;
        }
        /// <summary>
        /// An empty id is ignored; otherwise the record must exist.
        /// </summary>
        public void UpdateMechanicalUnitAngles(string mechUnitId, double value, string uniqueMechanicalId)
        {
            if (!string.IsNullOrEmpty(mechUnitId))
            {
                var mechUnit = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId, mechUnitId);
                mechUnit.AngleLabel = value;
            }
        }
        /// <summary>
        /// Passes straight through to the store.
        /// </summary>
        public List<PresetsAndCircuitGroup> GetPresetAndCircuitGroup(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetPresetsAndCircuitGroupsUsingUniqueMechId(uniqueMechanicalId);
        }
        /// <summary>
        /// Rebuilds ArrayInputs for each distinct stored mechanical id that still has a
        /// loudspeaker, using the configuration of that loudspeaker's system group.
        /// </summary>
        public List<ArrayInputs> GetAllSavedArrayInputs()
        {
            List<ArrayInputs> arrayInputsList = new List<ArrayInputs>();
            // ToHashSet drops duplicate ids so an array is not rebuilt twice.
            var uniqueMechIds = _loudspeakersDataAccess.GetAllUniqueMechIds().ToHashSet();

            foreach (var uniqueMechId in uniqueMechIds)
            {
                var speaker = _loudspeakersDataAccess.GetLoudspeakerUsingUniqueMechId(uniqueMechId);

                if (speaker != null)
                {
                    var sg = _loudspeakersDataAccess.GetSystemGroup(speaker.SystemGroupId);
                    var configuration = sg.Configuration;
                    arrayInputsList.Add(GetArrayInputs(speaker.GeneratedLoudSpeakerId, uniqueMechId, configuration));
                }
            }

            return arrayInputsList;
        }

        /// <summary>
        /// Writes each array's units and array record without first removing what is stored for
        /// that id, unlike SaveArrayInputs.
        /// </summary>
        public void SaveAllArrayInputs(List<ArrayInputs> arrayInputs, List<SystemGroupDTO> systemGroups, bool isOpenProject)
        {
            foreach (ArrayInputs arrayInput in arrayInputs)
            {
                // Rebuilds the generated loudspeaker id from ArrayId in the "a_{id}" form that the
                // DXF and EaseGll converters parse back.
                var systemGroupArrayId = $"a_{arrayInput.ArrayId}";
                var uniqueMechanicalId = GetUniqueMechanicalId(systemGroups, systemGroupArrayId);
                _loudspeakersDataAccess.AddArrayInputsMechanical(ConvertToArrayInputsMechanicalDBModel(arrayInput, uniqueMechanicalId, isOpenProject), uniqueMechanicalId);
            }
        }

        /// <summary>
        /// Returns the unique mechanical id of the first speaker, across groups in list order,
        /// whose generated id matches, or string.Empty when none does.
        /// </summary>
        private string GetUniqueMechanicalId(List<SystemGroupDTO> systemGroups, string systemGroupArrayId)
        {
            string uniqueMechId = string.Empty;
            foreach (var systemGroup in systemGroups)
            {
                foreach (var speaker in systemGroup.LoudSpeakerDTO)
                {
                    if (speaker.GeneratedLoudSpeakerId == systemGroupArrayId)
                    {
                        uniqueMechId = speaker.UniqueMechanicalId;
                        // This break only leaves the inner loop; the check below stops the outer
                        // one.
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(uniqueMechId))
                {
                    break;
                }

            }

            return uniqueMechId;
        }

        /// <summary>
        /// Converts the stored mechanical units to models in PadNumbers id order.
        /// </summary>
        public List<MechanicalUnitModel> GetMechanicalUnits(string uniqueMechanicalId)
        {
            var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            var mechUnits = new List<MechanicalUnitModel>();
            foreach (var mechUnit in mechanicalUnits.OrderBy(x => x.MechanicalUnitId.PadNumbers()))
            {
                mechUnits.Add(mechUnit.ConvertToMechanicalUnitModel());
            }
            return mechUnits;
        }

        /// <summary>
        /// Pairs cabinets with circuit group records by index after sorting both by the same id
        /// key, so the two lists must hold the same ids one to one; a missing circuit record would
        /// make the pairing fail or shift.
        /// </summary>
        public List<AcousticUnitModel> GetAcousticUnits(string uniqueMechanicalId)
        {
            List<AcousticUnitModel> units = new List<AcousticUnitModel>();

            var acousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId).OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();
            var circuitGroupInfos = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();

            //Since positions for acoustic units are not consecutive for point source.
            var count = acousticUnits.Count;

            for (int index = 0; index < count; index++)
            {
                units.Add(acousticUnits[index].ConvertToAcousticUnitModel(circuitGroupInfos[index]));
            }

            return units;
        }

        /// <summary>
        /// Same list as GetAcousticUnits, with each model replaced by the result of its Clone().
        /// </summary>
        public List<AcousticUnitModel> GetAcousticUnitsClone(string uniqueMechanicalId)
        {
            var units = GetAcousticUnits(uniqueMechanicalId);
            return units.ConvertAll(x => (AcousticUnitModel)x.Clone());
        }

        /// <summary>
        /// Concatenates the cabinets of every array in the system group, array by array, pairing
        /// each with its circuit group record by index as GetAcousticUnits does.
        /// </summary>
        public List<AcousticUnitModel> GetAcousticUnitsUnderSystemGroup(string systemGroupId)
        {
            List<AcousticUnitModel> units = new List<AcousticUnitModel>();
            var systemGroupArrays = _loudspeakersDataAccess.GetArraysInGroup(systemGroupId);
            foreach (var systemGroupArray in systemGroupArrays)
            {
                var acousticUnits = _loudspeakersDataAccess.GetAcousticsUnitInputToME(systemGroupArray.UniqueMechanicalId).OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();
                var circuitGroupInfos = _loudspeakersDataAccess.GetCircuitGroupInfo(systemGroupArray.UniqueMechanicalId).OrderBy(x => x.AcousticUnitId.PadNumbers()).ToList();

                //Since positions for acoustic units are not consecutive for point source.
                var count = acousticUnits.Count;

                for (int index = 0; index < count; index++)
                {
                    units.Add(acousticUnits[index].ConvertToAcousticUnitModel(circuitGroupInfos[index]));
                }
            }

            return units;
        }

        /// <summary>
        /// Builds one list of cabinets and mechanical units from the stored records. Each
        /// mechanical unit is placed with GetPositionOfMechanicalUnit; units with no place (-1) are
        /// left out.
        /// </summary>
        public List<AcousticUnitModel> GetAllUnits(string uniqueMechanicalId, string systemGroupArrayId)
        {
            var acousticUnits = GetAcousticUnits(uniqueMechanicalId);
            var mechUnits = GetMechanicalUnits(uniqueMechanicalId);

            var configuration = GetConfiguration(systemGroupArrayId);

            foreach (var mechUnit in mechUnits)
            {
                var mechUnitPosition = GetPositionOfMechanicalUnit(acousticUnits, mechUnit, configuration);

                if (mechUnitPosition != -1)
                {
                    // The inserted model carries only angle, product, type and the mechanical id
                    // as its unit id.
                    acousticUnits.Insert(mechUnitPosition, new AcousticUnitModel
                    {
                        AngleLabel = mechUnit.AngleLabel,
                        ProductId = mechUnit.ProductId,
                        UnitType = mechUnit.UnitType,
                        AcousticUnitId = mechUnit.MechanicalUnitId
                    });

                    // Finds the first unit whose Position is one less than the mechanical unit's,
                    // skips it, and adds 1 to every unit after it in list order. Example:
                    // positions 1, 2, 3 and a mechanical unit at position 2 leave the first unit
                    // as is and raise the rest; if no unit has that Position, nothing changes.
                    foreach (var acoustic in acousticUnits.SkipWhile(x => x.Position != mechUnit.Position - 1).Skip(1))
                    {
                        acoustic.Position += 1;
                    }
                }
            }

            return acousticUnits;
        }
        /// <summary>
        /// Suspended configurations place the unit at the first cabinet with its parent product,
        /// i.e. before it. Every other configuration asks for the array's units as point source and
        /// places it after the later of the last parent cabinet and, when the parent is the array
        /// itself, the last identical-primary cabinet. Returns -1 when nothing is found.
        /// </summary>
        private int GetPositionOfMechanicalUnit(List<AcousticUnitModel> acousticUnits, MechanicalUnitModel mechUnit, string configuration)
        {
            var positions = -1;

            if (_predictionAcousticsAPIs.IsSuspendedSystem(configuration))
            {
                // IndexOf of a null match gives -1, which GetAllUnits treats as no place.
                positions = acousticUnits.IndexOf(acousticUnits.FirstOrDefault(x => x.ProductId.Equals(mechUnit.ParentProductId)));
            }
            else
            {
                var arrayId = GetArrayIdBasedOnUniqueMechanicalId(mechUnit.UniqueMechanicalId);

                if (!string.IsNullOrEmpty(arrayId))
                {
                    // The configuration is fixed to point source here whatever was passed in.
                    List<ArrayAcousticUnit> units = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, Configuration.PointSource.GetEnumDescription());
                    // SingleOrDefault throws if the array reports more than one identical primary
                    // speaker.
                    ArrayAcousticUnit identicalPrimarySpeaker = units.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

                    var parentUnitsPositions = new List<int>();

                    var mechUnitParent = acousticUnits.LastOrDefault(x => x.ProductId.Equals(mechUnit.ParentProductId));
                    if (mechUnitParent != null)
                    {
                        parentUnitsPositions.Add(acousticUnits.IndexOf(mechUnitParent));
                    }

                    // When the parent product id is the array id itself, the identical primary
                    // speaker also counts as a parent.
                    if (mechUnit.ParentProductId.Equals(arrayId) && identicalPrimarySpeaker != null)
                    {
                        var primarySpeaker = acousticUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                        if (primarySpeaker != null)
                        {
                            parentUnitsPositions.Add(acousticUnits.IndexOf(primarySpeaker));
                        }
                    }

                    // Example: cabinets [X, X, Y] with parent X give index 1, so the unit goes at
                    // 2, after the last X.
                    positions = parentUnitsPositions.Count > 0 ? parentUnitsPositions.Max() + 1 : -1;
                }
            }
            return positions;
        }

        /// <summary>
        /// Overload for UnitInArray lists. Unlike the model overload it starts from 0, so
        /// configurations that are neither suspended nor point source, or a point source array with
        /// no array id, put the unit at index 0.
        /// </summary>
        private int? GetPositionOfMechanicalUnit(List<UnitInArray> unitsInArray, MechanicalUnitsInputToME mechUnit, string configuration)
        {
            int? position = 0;

            if (_predictionAcousticsAPIs.IsSuspendedSystem(configuration))
            {
                // As in the model overload, this is the index of the first unit with the parent
                // product, so the mechanical unit is inserted before it.
                position = unitsInArray.IndexOf(unitsInArray.FirstOrDefault(x => x.ProductId.Equals(mechUnit.ParentProductId)));
            }
            else if (configuration.Equals(Configuration.PointSource.GetEnumDescription()))
            {
                var arrayId = GetArrayIdBasedOnUniqueMechanicalId(mechUnit.UniqueMechanicalId);

                if (!string.IsNullOrEmpty(arrayId))
                {
                    // Parent and primary search follows the same steps as the model overload; the
                    // largest index found plus one places the unit after them.
                    List<ArrayAcousticUnit> units = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, Configuration.PointSource.GetEnumDescription());
                    ArrayAcousticUnit identicalPrimarySpeaker = units.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

                    var parentUnitsPositions = new List<int>();

                    var mechUnitParent = unitsInArray.LastOrDefault(x => x.ProductId.Equals(mechUnit.ParentProductId));
                    if (mechUnitParent != null)
                    {
                        parentUnitsPositions.Add(unitsInArray.IndexOf(mechUnitParent));
                    }

                    if (mechUnit.ParentProductId.Equals(arrayId) && identicalPrimarySpeaker != null)
                    {
                        var primarySpeaker = unitsInArray.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                        if (primarySpeaker != null)
                        {
                            parentUnitsPositions.Add(unitsInArray.IndexOf(primarySpeaker));
                        }
                    }

                    // When neither a parent nor a primary speaker is found in the list, no
                    // position is given and the stored position is used.
                    position = parentUnitsPositions.Count > 0 ? parentUnitsPositions.Max() + 1 : null;
                }
            }
            return position;
        }

        /// <summary>
        /// Same placement rules as the UnitInArray overload, applied to the EaseGll unit list.
        /// </summary>
        private int? GetPositionOfMechanicalUnit(List<UnitInArrayForEaseGll> unitsInArray, MechanicalUnitsInputToME mechUnit, string configuration)
        {
            int? position = 0;

            if (_predictionAcousticsAPIs.IsSuspendedSystem(configuration))
            {
                position = unitsInArray.IndexOf(unitsInArray.FirstOrDefault(x => x.ProductId.Equals(mechUnit.ParentProductId)));
            }
            else if (configuration.Equals(Configuration.PointSource.GetEnumDescription()))
            {
                var arrayId = GetArrayIdBasedOnUniqueMechanicalId(mechUnit.UniqueMechanicalId);

                if (!string.IsNullOrEmpty(arrayId))
                {
                    List<ArrayAcousticUnit> units = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, Configuration.PointSource.GetEnumDescription());
                    ArrayAcousticUnit identicalPrimarySpeaker = units.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

                    var parentUnitsPositions = new List<int>();

                    var mechUnitParent = unitsInArray.LastOrDefault(x => x.ProductId.Equals(mechUnit.ParentProductId));
                    if (mechUnitParent != null)
                    {
                        parentUnitsPositions.Add(unitsInArray.IndexOf(mechUnitParent));
                    }

                    if (mechUnit.ParentProductId.Equals(arrayId) && identicalPrimarySpeaker != null)
                    {
                        var primarySpeaker = unitsInArray.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                        if (primarySpeaker != null)
                        {
                            parentUnitsPositions.Add(unitsInArray.IndexOf(primarySpeaker));
                        }
                    }

                    // Null makes ConvertToEaseGllUnitsModel fall back to the stored position.
                    position = parentUnitsPositions.Count > 0 ? parentUnitsPositions.Max() + 1 : null;
                }
            }
            return position;
        }

        /// <summary>
        /// Sets the stored position on the first mechanical unit with the given product and returns
        /// its id, or string.Empty when no unit has that product.
        /// </summary>
        public string UpdatePrimaryMechanicalUnitPosition(string hardwareId, string uniqueMechanicalId, int position)
        {
            string mechUnitId = string.Empty;
            var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            var mechUnit = mechanicalUnits.FirstOrDefault(x => x.ProductId.Equals(hardwareId));
            if (mechUnit != null)
            {
                mechUnit.PositionBasedOnAcousticUnit = position;
                mechUnitId = mechUnit.MechanicalUnitId;
            }
            return mechUnitId;
        }

        /// <summary>
        /// Does nothing when no cabinet record has that id.
        /// </summary>
        public void UpdateOrientation(string acousticUnitId, string uniqueMechanicalId, int orientation)
        {
            var acousticUnit = _loudspeakersDataAccess.GetAcousticUnitInputToME(uniqueMechanicalId, acousticUnitId);
            if (acousticUnit != null)
            {
                acousticUnit.Orientation = orientation;
            }
        }
        /// <summary>
        /// Creates records only for cabinets that do not exist yet. Cabinets in arrayInputs are
        /// numbered "acousticunit_n" in order, mechanical units are skipped, and each new cabinet
        /// gets the next circuit id after the highest existing one. Example: circuits 1 to 4 and
        /// six cabinets give acousticunit_5 and acousticunit_6 circuits 5 and 6.
        /// </summary>
        public void AddUnitsToSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs)
        {
            int aIndex = 1;
            int positionIndex = 1;
            // Last() throws when the array has no circuit group records, so at least one must
            // exist.
            int circuitIdIndex = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x => x.CircuitId).Last().CircuitId;
            foreach (var unit in arrayInputs.UnitsInArray)
            {
                if (unit.unitType.Equals(UnitType.Acoustic))
                {
                    var unitId = $"acousticunit_{aIndex}";
                    var acousticUnitInputToMeRecord = _loudspeakersDataAccess.GetAcousticUnitInputToME(uniqueMechanicalId, unitId);
                    if (acousticUnitInputToMeRecord == null)
                    {
                        circuitIdIndex++;
                        var acU = new AcousticUnitsInputToME()
                        {
                            AcousticUnitId = unitId,
                            AngleLabel = unit.AngleLabel,
                            ProductId = unit.ProductId,
                            UnitType = (int)unit.unitType,
                            UniqueMechanicalId = uniqueMechanicalId,
                            Position = positionIndex,
                            Orientation = unit.Orientation
                        };

                        var circuitInfo = new AcousticUnitCircuitGroupModel()
                        {
                            CircuitId = circuitIdIndex,
                            UniqueMechanicalId = uniqueMechanicalId,
                            CircuitName = "Circuit " + circuitIdIndex,
                            Color = "#181C21",
                            ProductId = unit.ProductId,
                            AcousticUnitId = unitId,
                            Position = positionIndex
                        };
                        _loudspeakersDataAccess.AddAcousticUnitInputToME(acU);
                        _loudspeakersDataAccess.AddCircuitGroupInfo(circuitInfo);
                    }

                    aIndex++;
                    positionIndex++;
                }
            }
        }

        /// <summary>
        /// Removes the cabinets with the highest positions, and the same number of circuit group
        /// records by position, then drops rigging whose parent product no longer appears among the
        /// remaining cabinets.
        /// </summary>
        public void RemoveUnitsFromSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, int numberOfCabinetsRemoved)
        {
            var cabinetsToRemove = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId).OrderBy(x => x.Position).TakeLast(numberOfCabinetsRemoved).ToList();
            var circuitGroupInfoToRemove = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x => x.Position).TakeLast(numberOfCabinetsRemoved).ToList();
            if (cabinetsToRemove.Count > 0)
            {
                _loudspeakersDataAccess.RemoveAcousticsUnitsInputToME(cabinetsToRemove);
                _loudspeakersDataAccess.RemoveCircuitGroupInfoForUnits(uniqueMechanicalId, circuitGroupInfoToRemove);

                foreach (var unit in cabinetsToRemove)
                {
                    // Reread on each pass so a mechanical unit removed for an earlier cabinet is
                    // not found again.
                    var mechanicalUnitsList = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
                    var mechUnit = mechanicalUnitsList.FirstOrDefault(x => x.ParentProductId != null && x.ParentProductId.Equals(unit.ProductId));
                    var acousticUnitWithIdenticalProductId = _loudspeakersDataAccess.GetAcousticUnitWithProductId(uniqueMechanicalId, unit.ProductId);

                    //If the mech unit parent id matches the product id of the cab to be removed 
                    //and if this product id has no existence in ISF[this product id could be primary one with 
                    //default in ISF from loudspeaker level]
                    if (mechUnit != null && acousticUnitWithIdenticalProductId == null)
                    {
                        // Only the first mechanical unit whose parent matches is removed for each
                        // cabinet.
                        _loudspeakersDataAccess.RemoveMechanicalUnitsInputToME(new List<MechanicalUnitsInputToME>() { mechUnit });

                        var mechanicalUnitConfigList = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId, mechUnit.MechanicalUnitId);
                        if (mechanicalUnitConfigList != null)
                        {
                            _loudspeakersDataAccess.RemoveMechanicalUnitConfig(new List<MechanicalUnitConfig>() { mechanicalUnitConfigList });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears every unit record of the array, then rebuilds them from arrayInputs with circuits
        /// carried over from the snapshot taken before the clear.
        /// </summary>
        public void AddUnitsToGSArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs, int newlyAddedCabinetCount)
        {
            var acousticsInputToME = DeleteAcousticMechanicalInputToME(uniqueMechanicalId, out var circuitGroupInfos);
            AddMechanicalDataOnCabinetIncrement(uniqueMechanicalId, arrayInputs, newlyAddedCabinetCount, circuitGroupInfos);
        }

        /// <summary>
        /// Same clear and rebuild as AddUnitsToGSArray, but circuit ids are taken from cabinets
        /// further along in the old array.
        /// </summary>
        public void RemoveUnitsFromGSArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs, int numberOfCabinetsRemoved)
        {
            var acousticsInputToME = DeleteAcousticMechanicalInputToME(uniqueMechanicalId, out var circuitGroupInfos);
            AddMechanicalDataOnCabinetDecrement(uniqueMechanicalId, arrayInputs, numberOfCabinetsRemoved, circuitGroupInfos);
        }

        /// <summary>
        /// When primary/any cabinets are added
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="arrayInputs"></param>
        /// <param name="newlyAddedCabinetCount"></param>
        /// <param name="circuitGroupInfos"></param>
        private void AddMechanicalDataOnCabinetIncrement(string uniqueMechanicalId, ArrayInputs arrayInputs, int newlyAddedCabinetCount, List<AcousticUnitCircuitGroupModel> circuitGroupInfos)
        {
            // Ids and positions restart at 1 because DeleteAcousticMechanicalInputToME has already
            // removed the old records; positionIndex counts cabinets only, as in
            // SaveMechanicalInputToME.
            int aIndex = 1, mIndex = 1, positionIndex = 1, circuitIndex = 1;
            foreach (var unit in arrayInputs.UnitsInArray)
            {
                if (unit.unitType.Equals(UnitType.Mechanical))
                {
                    _loudspeakersDataAccess.AddMechanicalUnitInputToME(ConvertToMechanicalUnitInputToMEDBModel(unit, uniqueMechanicalId, $"mechunit_{mIndex}", positionIndex, false));

                    if (unit.Config != null)
                    {
                        _loudspeakersDataAccess.AddMechanicalUnitConfig(ConvertToMechanicalUnitConfigDBModel($"mechunit_{mIndex}", uniqueMechanicalId, unit.Config));
                    }
                    mIndex++;
                }
                else if (unit.unitType.Equals(UnitType.Acoustic))
                {
                    // This compares the cabinet's index among cabinets only, so mechanical units
                    // are not counted. Cabinets below that index keep the running circuitIndex, counting up
                    // from 1. Later cabinets borrow the circuit of the old position p - N and
                    // shift it by N. Example: with N = 2, position 3 takes the circuit of old
                    // position 1 plus 2.
                    if (positionIndex - 1 >= newlyAddedCabinetCount)
                    {
                        // Looks up the old record at position p - N in the snapshot; First()
                        // throws if the old array had no cabinet at that position. Full example:
                        // old circuits 1, 2, 3 at positions 1 to 3 with N = 2 give new circuits 1,
                        // 2, 3, 4, 5.
                        var circuitGroupInfo = circuitGroupInfos.First(x => x.UniqueMechanicalId.Equals(uniqueMechanicalId) && x.Position.Equals((positionIndex - newlyAddedCabinetCount)));
                        circuitIndex = circuitGroupInfo.CircuitId + newlyAddedCabinetCount;
                    }
                    var unitId = $"acousticunit_{aIndex}";
                    var acousticUnitInputToME = new AcousticUnitsInputToME()
                    {
                        UniqueMechanicalId = uniqueMechanicalId,
                        AcousticUnitId = unitId,
                        AngleLabel = unit.AngleLabel,
                        ProductId = unit.ProductId,
                        UnitType = (int)unit.unitType,
                        Position = positionIndex,
                        Orientation = unit.Orientation
                    };

                    var circuitInfo = new AcousticUnitCircuitGroupModel()
                    {
                        CircuitId = circuitIndex,
                        UniqueMechanicalId = uniqueMechanicalId,
                        CircuitName = "Circuit " + circuitIndex,
                        Color = "#181C21",
                        ProductId = unit.ProductId,
                        AcousticUnitId = unitId,
                        Position = positionIndex
                    };

                    _loudspeakersDataAccess.AddCircuitGroupInfo(circuitInfo);
                    _loudspeakersDataAccess.AddAcousticUnitInputToME(acousticUnitInputToME);
                    aIndex++;
                    positionIndex++;
                    // Raised after every cabinet so the next one continues from the id just used,
                    // whether that id was counted or borrowed.
                    circuitIndex++;
                }
            }
        }
        /// <summary>
        /// When cabinets are removedatleast 1 primary cabinet almost will be present
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="arrayInputs"></param>
        /// <param name="numberOfCabinetsRemoved"></param>
        /// <param name="circuitGroupInfos"></param>
        private void AddMechanicalDataOnCabinetDecrement(string uniqueMechanicalId, ArrayInputs arrayInputs, int numberOfCabinetsRemoved, List<AcousticUnitCircuitGroupModel> circuitGroupInfos)
        {
            // Each new cabinet at position p takes the circuit id of the old cabinet at p + N, so
            // the circuits of the first N old cabinets drop out. Example: old circuits 1 to 5, N =
            // 2 give new cabinets circuits 3, 4, 5.
            int aIndex = 1, mIndex = 1, positionIndex = 1;
            foreach (var unit in arrayInputs.UnitsInArray)
            {
                if (unit.unitType.Equals(UnitType.Mechanical))
                {
                    _loudspeakersDataAccess.AddMechanicalUnitInputToME(ConvertToMechanicalUnitInputToMEDBModel(unit, uniqueMechanicalId, $"mechunit_{mIndex}", positionIndex, false));

                    if (unit.Config != null)
                    {
                        _loudspeakersDataAccess.AddMechanicalUnitConfig(ConvertToMechanicalUnitConfigDBModel($"mechunit_{mIndex}", uniqueMechanicalId, unit.Config));
                    }
                    mIndex++;
                }
                else if (unit.unitType.Equals(UnitType.Acoustic))
                {
                    // First() throws if the old array had no cabinet at position p + N, so
                    // arrayInputs must hold at most the old count minus N cabinets.
                    var circuitGroupInfo = circuitGroupInfos.First(x => x.UniqueMechanicalId.Equals(uniqueMechanicalId) && x.Position.Equals((positionIndex + numberOfCabinetsRemoved)));
                    var circuitId = circuitGroupInfo.CircuitId;

                    var unitId = $"acousticunit_{aIndex}";
                    var acousticUnitInputToME = new AcousticUnitsInputToME()
                    {
                        UniqueMechanicalId = uniqueMechanicalId,
                        AcousticUnitId = unitId,
                        AngleLabel = unit.AngleLabel,
                        ProductId = unit.ProductId,
                        UnitType = (int)unit.unitType,
                        Position = positionIndex,
                        Orientation = unit.Orientation
                    };

                    var circuitInfo = new AcousticUnitCircuitGroupModel()
                    {
                        CircuitId = circuitId,
                        UniqueMechanicalId = uniqueMechanicalId,
                        CircuitName = "Circuit " + circuitId,
                        Color = "#181C21",
                        ProductId = unit.ProductId,
                        AcousticUnitId = unitId,
                        Position = positionIndex
                    };

                    _loudspeakersDataAccess.AddCircuitGroupInfo(circuitInfo);
                    _loudspeakersDataAccess.AddAcousticUnitInputToME(acousticUnitInputToME);
                    aIndex++;
                    positionIndex++;
                }
            }

            //When all cabinets are removed from the left
            //After all removal operations , if the circuit group ids are not sequential eg:2 6 8 ,rearrange them to follw order 2 3 4.

            if (!AreCircuitGroupIdsSequential(uniqueMechanicalId))
            {
                // Runs only after every record is written, because the check reads the stored
                // circuit group records.
                _loudspeakersDataAccess.ReArrangeCircuitGroupIds(uniqueMechanicalId);
            }
        }

        /// <summary>
        /// Takes the distinct circuit ids in position order and tests that they count up by one
        /// from the first. Example: 3, 4, 5 matches the range 3 to 5 and returns true; 2, 6, 8 does
        /// not match 2 to 8 and returns false.
        /// </summary>
        private bool AreCircuitGroupIdsSequential(string uniqueMechanicalId)
        {
            var circuitGroupInfosList = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId)
                 .OrderBy(x => x.Position)
                 .Select(x => x.CircuitId)
                 .Distinct()
                 .ToList();

            return circuitGroupInfosList.SequenceEqual(Enumerable.Range(circuitGroupInfosList[0], circuitGroupInfosList.Last() - circuitGroupInfosList[0] + 1));
        }

        /// <summary>
        /// Snapshots cabinet and circuit group records sorted by position, then removes cabinets,
        /// circuit groups (only when there are any), mechanical units and their configs. The out
        /// snapshot is what the increment and decrement methods read circuit ids from.
        /// </summary>
        private List<AcousticUnitsInputToME> DeleteAcousticMechanicalInputToME(string uniqueMechanicalId, out List<AcousticUnitCircuitGroupModel> circuitGroupInfos)
        {
            var acousticsInputToME = _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId).OrderBy(x => x.Position).ToList();
            circuitGroupInfos = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x => x.Position).ToList();
            _loudspeakersDataAccess.RemoveAcousticsUnitInputToME(uniqueMechanicalId);

            if (circuitGroupInfos.Count > 0)
            {
                _loudspeakersDataAccess.RemoveCircuitGroupInfoForUnits(uniqueMechanicalId, circuitGroupInfos);
            }

            _loudspeakersDataAccess.RemoveMechanicalUnitInputToME(uniqueMechanicalId);
            _loudspeakersDataAccess.RemoveMechanicalUnitConfig(uniqueMechanicalId);

            return acousticsInputToME;
        }
        /// <summary>
        /// Keeps one mechanical unit per parent product: an existing one only gets its position
        /// updated, otherwise a new unit with angle 0 and that parent is added. isNewAddition tells
        /// the caller which case ran.
        /// </summary>
        public string AddOrUpdateMechanicalUnit(string uniqueMechanicalId, string productId, string parentProductId, int position, out bool isNewAddition)
        {
            isNewAddition = false;
            string mechUnitId = string.Empty;
            var mechUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            var mechUnit = mechUnits.FirstOrDefault(x => x.ParentProductId != null && x.ParentProductId.Equals(parentProductId));
            if (mechUnit == null)
            {
                var unit = new UnitInArray
                {
                    ProductId = productId,
                    unitType = UnitType.Mechanical,
                    AngleLabel = 0
                };

                // The next id follows the highest existing id number, so an id that still
                // exists is not repeated after a deletion.
                var mIndex = mechUnits.Select(x => Convert.ToInt32(x.MechanicalUnitId.Split('_')[1])).DefaultIfEmpty(0).Max() + 1;
                mechUnitId = $"mechunit_{mIndex}";
                // false makes the passed position the stored one, and parentProductId overrides
                // the empty parent of the new unit.
                _loudspeakersDataAccess.AddMechanicalUnitInputToME(ConvertToMechanicalUnitInputToMEDBModel(unit,
                    uniqueMechanicalId, mechUnitId, position, false, parentProductId));
                isNewAddition = true;
            }
            else
            {
                mechUnit.PositionBasedOnAcousticUnit = position;
                mechUnitId = mechUnit.MechanicalUnitId;
            }

            return mechUnitId;
        }
        /// <summary>
        /// For each product id, removes the first mechanical unit with that product and drops its
        /// config from the list GetMechanicalUnitConfig returned.
        /// </summary>
        public void RemoveMechanicalUnit(string uniqueMechanicalId, List<string> productIds)
        {
            var mechUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);

            foreach (var productId in productIds)
            {
                // Searches the list read before the loop.
                var mechUnit = mechUnits.FirstOrDefault(x => x.ProductId.Equals(productId));
                if (mechUnit != null)
                {
                    _loudspeakersDataAccess.RemoveMechanicalUnitsInputToME(new List<MechanicalUnitsInputToME>() { mechUnit });

                    var mechUnitConfigs = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId);
                    var mechUnitConfig = mechUnitConfigs.FirstOrDefault(x => x.MechanicalUnitId.Equals(mechUnit.MechanicalUnitId));
                    if (mechUnitConfig != null)
                    {
                        mechUnitConfigs.Remove(mechUnitConfig);
                    }
                }
            }

        }
        /// <summary>
        /// Removes the mechanical unit attached to the given parent product and, when one exists,
        /// its stored config.
        /// </summary>
        public void RemoveMechanicalUnit(string uniqueMechanicalId, string parentProductId)
        {
            var mechUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            var mechUnit = mechUnits.FirstOrDefault(x => x.ParentProductId != null && x.ParentProductId.Equals(parentProductId));
            if (mechUnit != null)
            {
                _loudspeakersDataAccess.RemoveMechanicalUnitsInputToME(new List<MechanicalUnitsInputToME>() { mechUnit });

                var mechUnitConfig = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId, mechUnit.MechanicalUnitId);
                if (mechUnitConfig != null)
                {
                    _loudspeakersDataAccess.RemoveMechanicalUnitConfig(new List<MechanicalUnitConfig>() { mechUnitConfig });
                }
            }

        }
        /// <summary>
        /// Suspended and suspended subwoofer arrays return only units with a parent product; point
        /// source returns all units; any other configuration returns an empty list. The result is
        /// in PadNumbers id order.
        /// </summary>
        public List<MechanicalUnitModel> GetUpdatableMechanicalUnits(string UniqueMechanicalId, string configuration)
        {
            var mechUnitApplicationModels = new List<MechanicalUnitsInputToME>();
            var mechUnits = new List<MechanicalUnitModel>();

            if (configuration.Equals(Configuration.SuspendedArray.GetEnumDescription()) ||
                configuration.Equals(Configuration.SuspendedSubwooferArray.GetEnumDescription()))
            {
                var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(UniqueMechanicalId);
                mechUnitApplicationModels = mechanicalUnits.Where(x => !string.IsNullOrEmpty(x.ParentProductId)).ToList();
            }
            else if (configuration.Equals(Configuration.PointSource.GetEnumDescription()))
            {
                mechUnitApplicationModels = _loudspeakersDataAccess.GetMechanicalUnitInputToME(UniqueMechanicalId);
            }

            foreach (var mechUnit in mechUnitApplicationModels.OrderBy(x => x.MechanicalUnitId.PadNumbers()))
            {
                mechUnits.Add(mechUnit.ConvertToMechanicalUnitModel());
            }

            return mechUnits;
        }

        /// <summary>
        /// Returns null when no mechanical unit has the product or when the match has no parent.
        /// </summary>
        public string GetParentProductId(string uniqueMechanicalId, string productId)
        {
            var mechUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            var mechUnit = mechUnits.FirstOrDefault(x => x.ProductId.Equals(productId));
            return mechUnit?.ParentProductId;
        }

        /// <summary>
        /// Swaps the product of the unit attached to parentProductId and returns its id; such a
        /// unit must exist.
        /// </summary>
        public string UpdateMechanicalUnitType(string uniqueMechanicalId, string parentProductId, string hardwareId)
        {
            var mechUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);

            var mechUnit = mechUnits.FirstOrDefault(x => x.ParentProductId != null && x.ParentProductId.Equals(parentProductId));
            mechUnit.ProductId = hardwareId;
            return mechUnit.MechanicalUnitId;
        }

        /// <summary>
        /// Orientation names are parsed with Enum.Parse into the Orientation enum, which throws on
        /// an unknown name; an empty string gives 0.
        /// </summary>
        public void AddMechanicalUnitConfig(string uniqueMechanicalId, string mechanicalUnitId, string extensionBarLocation, string extensionBarPosition, int extBarCount, string frameOrientation)
        {
            var config = new Config { ExtBarCount = extBarCount, ExtBarOrientation = string.IsNullOrEmpty(extensionBarLocation) ? 0 : (int)Enum.Parse(typeof(Orientation), extensionBarLocation), ExtBarPosition = extensionBarPosition, FrameOrientation = string.IsNullOrEmpty(frameOrientation) ? 0 : (int)Enum.Parse(typeof(Orientation), frameOrientation) };
            _loudspeakersDataAccess.AddMechanicalUnitConfig(ConvertToMechanicalUnitConfigDBModel(mechanicalUnitId, uniqueMechanicalId, config));
        }

        /// <summary>
        /// Takes the first mechanical unit in the order the store returns, not sorted by id; at
        /// least one must exist.
        /// </summary>
        public void UpdateMechanicalUnitParent(string uniqueMechanicalId, string productId)
        {
            var mechUnit = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId).FirstOrDefault();
            mechUnit.ParentProductId = productId;
        }

        /// <summary>
        /// Returns 0 when no mechanical unit has the product.
        /// </summary>
        public int GetMechanicalUnitPosition(string hardwareId, string uniqueMechanicalId)
        {
            var position = 0;
            var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            var mechUnit = mechanicalUnits.FirstOrDefault(x => x.ProductId.Equals(hardwareId));
            if (mechUnit != null)
            {
                position = mechUnit.PositionBasedOnAcousticUnit;
            }
            return position;
        }
        public void RemoveMechanicalUnitConfig(string uniqueMechanicalId, string mechUnitId)
        {
            var mechUnitConfig = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId, mechUnitId);
            if (mechUnitConfig != null)
            {
                _loudspeakersDataAccess.RemoveMechanicalUnitConfig(new List<MechanicalUnitConfig>() { mechUnitConfig });
            }
        }
        /// <summary>
        /// Looks for the unit attached to the product; failing that, looks for the unit attached to
        /// the array's primary speaker when the array has an identical primary speaker. One of the
        /// two must succeed because the result is read without a null check.
        /// </summary>
        public string GetSupportedMechanicalUnitId(string systemGroupArrayId, string uniqueMechanicalId, string productId)
        {
            var mechUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
            var mechUnit = mechUnits.FirstOrDefault(x => x.ParentProductId != null && x.ParentProductId.Equals(productId));
            if (mechUnit == null)
            {
                TryGettingMechUnitUsingIdenticalSpeaker(uniqueMechanicalId, systemGroupArrayId, out mechUnit);
            }
            return mechUnit.MechanicalUnitId;
        }

        /// <summary>
        /// Unlike the position helpers, this asks for the array's units with the loudspeaker's own
        /// configuration and uses FirstOrDefault, so several identical primary speakers do not
        /// throw. mechUnit is null when there is no identical primary speaker or no unit attached
        /// to the primary speaker.
        /// </summary>
        private void TryGettingMechUnitUsingIdenticalSpeaker(string uniqueMechanicalId, string systemGroupArrayId, out MechanicalUnitsInputToME mechUnit)
        {
            var arrayId = GetArrayIdBasedOnSystemGroupArrayId(systemGroupArrayId);
            var configuration = GetConfiguration(systemGroupArrayId);
            List<ArrayAcousticUnit> units = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
            ArrayAcousticUnit identicalPrimarySpeaker = units.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            if (identicalPrimarySpeaker != null)
            {
                ArrayAcousticUnit primaryAcousticUnit = units.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
                var mechanicalUnits = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId);
                mechUnit = mechanicalUnits.FirstOrDefault(x => x.ParentProductId != null && x.ParentProductId.Equals(primaryAcousticUnit.ProductId));
            }
            else
            {
                mechUnit = null;
            }
        }

        /// <summary>
        /// True only when the loudspeaker is in row orientation and its system group has symmetry
        /// on; the &amp; evaluates both sides.
        /// </summary>
        public bool IsSymmetryOnAndRowOrientation(string loudspeakerId)
        {
            var loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
            var symmetryState = _loudspeakersDataAccess.GetSystemGroup(loudspeaker.SystemGroupId).SymmetryState;
            return loudspeaker.Orientation.Equals(SubWooferOrientation.Row) & symmetryState;
        }

        /// <summary>
        /// Lists each cabinet product id of the array once.
        /// </summary>
        public IEnumerable<string> GetExistingUniqueAcousticUnits(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId).Select(x => x.ProductId).Distinct().ToList();
        }
    }
}
