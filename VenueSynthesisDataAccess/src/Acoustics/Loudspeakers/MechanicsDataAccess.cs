/*
 * Wraps the loudspeaker data access with mechanical operations on loudspeaker arrays, mostly keyed
 * by a unique mechanical id. It covers frame options, array statistics, unit relatives, mechanical
 * unit configs, vertical angles and absolute positions. Most methods fetch a record and either
 * return it or assign new values onto the returned object; no separate save call follows those
 * assignments here. Replacement writes first remove the rows stored for the id and then add the
 * new ones. Unit relatives are split by UnitType into acoustic and mechanical records, with the
 * prediction acoustics API supplying subwoofer flags and off-axis angles.
 */
using CommonSgfEnums;
using PredictionAdapter;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems;
using PredictionSystems.Interfaces;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public class MechanicsDataAccess : IMechanicsDataAccess
    {
        /// <summary>
        /// Used only while adding acoustic unit relatives, for the subwoofer checks and per-product
        /// off-axis angles.
        /// </summary>
        readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        /// <summary>
        /// Every read and write in this class goes through this store.
        /// </summary>
        readonly ILoudspeakersDataAccess _loudspeakersDataAccess;

        public MechanicsDataAccess(IPredictionAccousticsAPIs predictionAccousticsAPIs, ILoudspeakersDataAccess acousticsDataAccess)
        {
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
            _loudspeakersDataAccess = acousticsDataAccess;
        }

        /// <summary>
        /// Sorted by the key HelperMethods.PadNumbers builds from each Id, not by the raw string,
        /// so the order differs from plain string ordering when ids embed numbers.
        /// </summary>
        public IList<UnitsRelativeAcoustics> GetSystemGroupArraysUnitRelative(string uniqueMechanicalId)
        {
            var result = _loudspeakersDataAccess
                .GetUnitsRelativeAcoustics(uniqueMechanicalId)
                .OrderBy(x => HelperMethods.PadNumbers(x.Id)).ToList();
            return result;
        }

        /// <summary>
        /// Adds unconditionally under the DTO's own UniqueMechanicalId. Unlike the list overload,
        /// it does not check for or remove an existing entry first.
        /// </summary>
        public void AddArrayFrameOptionsToDB(ArrayFrameOptionsDTO arrayFrameOption)
        {
            _loudspeakersDataAccess.AddArrayFrameOptions(arrayFrameOption, arrayFrameOption.UniqueMechanicalId);
        }

        /// <summary>
        /// Upserts each item by its UniqueMechanicalId. When options already exist for that id,
        /// they are removed before the new ones are added, so at most one entry per id is left by
        /// each iteration.
        /// </summary>
        public void AddArrayFrameOptionsToDB(List<ArrayFrameOptionsDTO> arrayFrameOptionsDTOs)
        {
            foreach (var arrayFrameOption in arrayFrameOptionsDTOs)
            {
                var existingArrayFrameOptions = _loudspeakersDataAccess.GetArrayFrameOptions(arrayFrameOption.UniqueMechanicalId);
                if (existingArrayFrameOptions == null)
                    _loudspeakersDataAccess.AddArrayFrameOptions(arrayFrameOption, arrayFrameOption.UniqueMechanicalId);
                else
                {
                    _loudspeakersDataAccess.RemoveArrayFrameOptions(arrayFrameOption.UniqueMechanicalId);
                    _loudspeakersDataAccess.AddArrayFrameOptions(arrayFrameOption, arrayFrameOption.UniqueMechanicalId);
                }

            }
        }

        public ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechanicalId)
        {
            var arrayFrameOption = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            return arrayFrameOption;
        }

        /// <summary>
        /// Returns whatever the store holds for the id. The caller receives null-handling from the
        /// store, since this method adds no default.
        /// </summary>
        public OtherDetails GetArrayStatistics(string uniqueMechanicalId)
        {
            var arrayStatistics = _loudspeakersDataAccess.GetArrayStatistics(uniqueMechanicalId);
            return arrayStatistics;
        }

        /// <summary>
        /// Applies one property change, chosen by an exact, case-sensitive match on propertyKey.
        /// Unknown keys and an id with no frame options leave everything unchanged. Enum values are
        /// parsed by name through Enum.Parse, which throws on an unknown name. Numbers and booleans
        /// use Convert, which throws on malformed text. The new value is assigned onto the object
        /// returned by the store, and nothing further is called.
        /// </summary>
        public void UpdateArrayFrameOptionsTable(string uniqueMechanicalId, string propertyKey, string propertyValue)
        {
            var arrayFrameOption = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            if (arrayFrameOption != null)
            {
                switch (propertyKey)
                {
                    case "addCableWeight":
                        arrayFrameOption.CableWeight = (float)Convert.ToDouble(propertyValue);
                        break;
                    case "suspensionMode":
                        // Parsed as the ModeType enum but stored as its integer value, because
                        // SuspensionMode holds an int.
                        arrayFrameOption.SuspensionMode = (int)(ModeType)Enum.Parse(typeof(ModeType), propertyValue);
                        break;
                    case "suspensionPoint":
                        // SuspensionPoints keeps the enum type itself, unlike the int-backed
                        // SuspensionMode and MakeType.
                        arrayFrameOption.SuspensionPoints = (ArrayFrameSuspensionType)Enum.Parse(typeof(ArrayFrameSuspensionType), propertyValue);
                        break;
                    case "arrayFrameType":
                        arrayFrameOption.ArrayFrameType = propertyValue;
                        break;
                    case "pullBackFrame":
                        arrayFrameOption.PullbackFrame = propertyValue;
                        break;
                    case "makeType":
                        // Stored as the integer value of the parsed ArrayMakeType, in the same way
                        // as SuspensionMode.
                        arrayFrameOption.MakeType = (int)(ArrayMakeType)Enum.Parse(typeof(ArrayMakeType), propertyValue);
                        break;
                    case "PickPoint":
                        arrayFrameOption.PickPoint = propertyValue;
                        break;
                    case "isRC500Compatible":
                        arrayFrameOption.IsRC500Compatible = Convert.ToBoolean(propertyValue);
                        break;
                }
            }
        }

        /// <summary>
        /// Used by BulkUpdateMechanicalUnitConfigs. It turns an Orientation name into its integer
        /// value. Null or an empty string gives null, while a non-empty unknown name makes
        /// Enum.Parse throw.
        /// </summary>
        private int? GetFrameOrientation(string propertyValue)
        {
            int? result = null;
            if (!string.IsNullOrEmpty(propertyValue))
            {
                result = (int)(Orientation)Enum.Parse(typeof(Orientation), propertyValue);
            }
            return result;
        }

        public string GetArrayId(string uniqueMechanicalId)
        {
            var id = _loudspeakersDataAccess.GetArrayIdUsingUniqueMechId(uniqueMechanicalId);
            return id;
        }

        /// <summary>
        /// A null otherDetails is ignored. When statistics exist for the id, each field is copied
        /// onto the stored object, and a null ArrayCoG is replaced by the origin point (0, 0, 0).
        /// When none exist, the caller's otherDetails is stamped with the id and handed to
        /// AddArrayStatistics, so a null ArrayCoG is kept as null in that branch.
        /// </summary>
        public void AddOrUpdateArrayStatistics(string uniqueMechanicalId, OtherDetails otherDetails)
        {
            if (otherDetails != null)
            {
                var currentArrayStat = _loudspeakersDataAccess.GetArrayStatistics(uniqueMechanicalId);
                if (currentArrayStat != null)
                {
                    currentArrayStat.UniqueMechanicalId = uniqueMechanicalId;
                    currentArrayStat.TotalWeight = otherDetails.TotalWeight;
                    currentArrayStat.FrontLoad = otherDetails.FrontLoad;
                    currentArrayStat.RearLoad = otherDetails.RearLoad;
                    currentArrayStat.AttachmentSpan = otherDetails.AttachmentSpan;
                    currentArrayStat.ArrayDepth = otherDetails.ArrayDepth;
                    currentArrayStat.SafetyFactor = otherDetails.SafetyFactor;
                    currentArrayStat.ArrayHeight = otherDetails.ArrayHeight;
                    currentArrayStat.MinPullBackLoad = otherDetails.MinPullBackLoad;
                    currentArrayStat.ArrayCoG = otherDetails.ArrayCoG != null ? otherDetails.ArrayCoG : new Common.Mechanics.Point3DModel() { X = 0, Y = 0, Z = 0 };
                    currentArrayStat.SafetyFactorString = otherDetails.SafetyFactorString;
                    currentArrayStat.angleLabelsForRigging = otherDetails.angleLabelsForRigging;
                    currentArrayStat.PreferredSuspensionAngle = otherDetails.PreferredSuspensionAngle;
                    currentArrayStat.SuspensionFrameType = otherDetails.SuspensionFrameType;
                    currentArrayStat.Z_EndOfArray = otherDetails.Z_EndOfArray;
                    currentArrayStat.LHPoint = otherDetails.LHPoint;
                    currentArrayStat.Width = otherDetails.Width;
                    currentArrayStat.LoadLimit = otherDetails.LoadLimit;
                    currentArrayStat.Status = otherDetails.Status;
                    currentArrayStat.ext_bar_position = otherDetails.ext_bar_position;
                    currentArrayStat.MechanicalInterference = otherDetails.MechanicalInterference;
                    currentArrayStat.TT_Points = otherDetails.TT_Points;
                }
                else
                {
                    otherDetails.UniqueMechanicalId = uniqueMechanicalId;
                    _loudspeakersDataAccess.AddArrayStatistics(otherDetails, uniqueMechanicalId);
                }
            }
        }
        /// <summary>
        /// Clears both acoustic and mechanical unit relatives for the id, so a following
        /// AddUnitRelative starts from an empty set.
        /// </summary>
        private void RemoveUnitRelative(string uniqueMechanicalId)
        {
            _loudspeakersDataAccess.RemoveUnitsRelativeAcoustics(uniqueMechanicalId);
            _loudspeakersDataAccess.RemoveUnitsRelativeMechanical(uniqueMechanicalId);
        }

        /// <summary>
        /// Walks the prediction response in its given order. UnitType 2 becomes an acoustic record
        /// (uRel_1, uRel_2, ...) and UnitType 1 becomes a mechanical record (uRelM_1, ...); any
        /// other type is skipped. Only acoustic units advance acousticsPosition, so a mechanical
        /// unit takes the position of the next acoustic unit. For types [2, 1, 2] this gives uRel_1
        /// at 1, uRelM_1 at 2 and uRel_2 at 2.
        /// </summary>
        private void AddUnitRelative(string uniqueMechanicalId, List<UnitRelativeResponseDTO> unitRelatives, string configuration)
        {
            // Both subwoofer flags depend only on the configuration string, so they are computed
            // once for the whole list.
            var isSubwoofer = _predictionAcousticsAPIs.IsSubwooferSystem(configuration);
            var isDistributedSubwoofer = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(configuration);
            SubwooferUnitsRelativeParams subwooferUnitsRelativeParams = new SubwooferUnitsRelativeParams();
            subwooferUnitsRelativeParams.CurrentUnitRelativeInPosition = 0;
            // The total counts only acoustic units. CurrentUnitRelativeInPosition is incremented
            // before each conversion, so the converter sees 1..N out of N.
            subwooferUnitsRelativeParams.TotalUnitRelativesInPosition = unitRelatives.Count(x => x.UnitType == 2);
            int acousticsPosition = 1;
            int acousticsUnitRelativeCounter = 1;
            int mechanicalUnitRelativeCounter = 1;
            foreach (var unitRelative in unitRelatives)
            {
                if (unitRelative.UnitType == 2)
                {
                    // Off-axis angles are fetched per acoustic unit from its ProductId, so each
                    // acoustic unit costs one API call.
                    ArrayOffAxisAngles offAxisAngles = _predictionAcousticsAPIs.GetArrayOffAxisAngles(unitRelative.ProductId);
                    subwooferUnitsRelativeParams.CurrentUnitRelativeInPosition++;
                    _loudspeakersDataAccess.AddUnitsRelativeAcoustics(uniqueMechanicalId, AcousticsModelConverter.ConvertToUnitsRelativeAcousticModel(uniqueMechanicalId, unitRelative, acousticsPosition, "uRel_" + acousticsUnitRelativeCounter, isSubwoofer, isDistributedSubwoofer, subwooferUnitsRelativeParams, offAxisAngles));
                    acousticsPosition++;
                    acousticsUnitRelativeCounter++;
                }
                else if (unitRelative.UnitType == 1)
                {
                    _loudspeakersDataAccess.AddUnitsRelativeMechanical(uniqueMechanicalId, AcousticsModelConverter.ConvertToUnitsRelativeMechanicalModel(uniqueMechanicalId, unitRelative, acousticsPosition, "uRelM_" + mechanicalUnitRelativeCounter));
                    mechanicalUnitRelativeCounter++;
                }
            }
        }

        /// <summary>
        /// Performs a full replace: removal must come first, since removing after the add would
        /// delete the records just written.
        /// </summary>
        public void UpdateSystemGroupArraysUnitRelative(string uniqueMechanicalId, List<UnitRelativeResponseDTO> unitRelatives, string configuration)
        {
            RemoveUnitRelative(uniqueMechanicalId);
            AddUnitRelative(uniqueMechanicalId, unitRelatives, configuration);
        }

        /// <summary>
        /// Falls back to Front when no frame options are stored for the id.
        /// </summary>
        public ArrayFrameSuspensionType GetCurrentSuspensionPoint(string uniqueMechanicalId)
        {
            ArrayFrameSuspensionType arrayFrameSuspensionType = ArrayFrameSuspensionType.Front;
            var arrayFrameOptions = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            if (arrayFrameOptions != null)
            {
                arrayFrameSuspensionType = arrayFrameOptions.SuspensionPoints;
            }
            return arrayFrameSuspensionType;
        }

        /// <summary>
        /// Gathers the distinct UniqueMechanicalIds from all stored frame options, then fetches one
        /// options entry per id through GetArrayFrameOptions. Duplicates per id therefore collapse
        /// to a single result, and the order follows HashSet enumeration rather than the store's
        /// order.
        /// </summary>
        public List<ArrayFrameOptionsDTO> GetArrayFrames()
        {
            List<ArrayFrameOptionsDTO> result = new List<ArrayFrameOptionsDTO>();
            HashSet<string> uniqueMechIdSet = new HashSet<string>();
            var arrayFrames = _loudspeakersDataAccess.GetArrayFrameOptions();
            foreach (var item in arrayFrames)
            {
                uniqueMechIdSet.Add(item.UniqueMechanicalId);
            }
            foreach (var uniqueMechId in uniqueMechIdSet)
            {
                result.Add(GetArrayFrameOptions(uniqueMechId));
            }
            return result;
        }

        /// <summary>
        /// Points the mechanical unit at the chosen frame by overwriting its ProductId. A null
        /// frameBarCount is stored as null, and a missing unit is ignored.
        /// </summary>
        public void UpdateArrayFrameIdInMechanicalUnitTable(string uniqueMechanicalId, string mechanicalUnitId, string arrayFrameID, int? frameBarCount)
        {
            var mechanicalUnit = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId, mechanicalUnitId);
            if(mechanicalUnit != null)
            {
                mechanicalUnit.ProductId = arrayFrameID;
                mechanicalUnit.FrameBarCount= frameBarCount;
            }
        }

        public string GetSystemGroupId(string assetId)
        {
            var systemGroupID = _loudspeakersDataAccess.GetSystemGroupIdByLoudSpeakerId(assetId);
            return systemGroupID;
        }

        /// <summary>
        /// Sorts the acoustic unit inputs and the circuit groups by the same padded AcousticUnitId
        /// key and pairs them by index. The nth unit is therefore combined with the nth circuit
        /// group. The circuit group list needs at least as many entries as there are units, or the
        /// indexing throws.
        /// </summary>
        public List<AcousticUnitModel> GetAcousticUnits(string uniqueMechanicalId)
        {
            List<AcousticUnitModel> acousticUnitModels = new List<AcousticUnitModel>();
            var initialLoudSpeakerModels = GetAcousticsUnitInputToME(uniqueMechanicalId).OrderBy(x => HelperMethods.PadNumbers(x.AcousticUnitId)).ToList();
            var circuitGroupModels = _loudspeakersDataAccess.GetCircuitGroupInfo(uniqueMechanicalId).OrderBy(x => HelperMethods.PadNumbers(x.AcousticUnitId)).ToList();
            var totalCount = initialLoudSpeakerModels.Count;
            for (int i = 0; i < totalCount; i++)
            {
                acousticUnitModels.Add(AcousticsModelConverter.ConvertToAcousticUnitModel(initialLoudSpeakerModels[i], circuitGroupModels[i]));
            }
            return acousticUnitModels;
        }

        /// <summary>
        /// Replaces the stored frame unit output for the id with frameUnits: old rows are removed
        /// before the new ones are added.
        /// </summary>
        public void UpdateFrameUnits(string uniqueMechanicalId, List<MechanicalUnitOutput> frameUnits)
        {
            _loudspeakersDataAccess.RemoveFrameUnitsMEOutput(uniqueMechanicalId);
            _loudspeakersDataAccess.AddFrameUnitsOutput(frameUnits, uniqueMechanicalId);
        }

        /// <summary>
        /// HasPullBack is stored as an int, so true becomes 1 and false becomes 0.
        /// </summary>
        public void UpdateHasPullBackInArrayInputsMechanical(string uniqueMechanicalId, bool hasPullBack)
        {
            var arrayInputMechanical = _loudspeakersDataAccess.GetArrayInputsMechanical(uniqueMechanicalId);
            if (arrayInputMechanical != null)
            {
                arrayInputMechanical.HasPullBack = Convert.ToInt32(hasPullBack);
            }
        }

        /// <summary>
        /// Both points are nullable and written as given, so passing null clears a point. A missing
        /// mechanical unit is ignored.
        /// </summary>
        public void UpdateSuspensionPointsInMechanicalUnit(string uniqueMechanicalId, string mechanicalUnitId, int? frontPoint, int? rearPoint)
        {
            var mechanicalUnitInputToME = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId, mechanicalUnitId);
            if (mechanicalUnitInputToME != null)
            {
                mechanicalUnitInputToME.FrontSuspensionPoint = frontPoint;
                mechanicalUnitInputToME.RearSuspensionPoint = rearPoint;
            }
        }

        /// <summary>
        /// Projects the mechanical unit inputs into the UnitsRelativeAcoustics shape, ordered by
        /// PositionBasedOnAcousticUnit. AngleLabel becomes VAngle and MechanicalUnitId becomes Id,
        /// so callers can treat mechanical and acoustic relatives alike.
        /// </summary>
        public IList<UnitsRelativeAcoustics> GetUnitsRelativeMechanical(string uniqueMechanicalId)
        {
            IList<UnitsRelativeAcoustics> result = new List<UnitsRelativeAcoustics>();
            var mechanicalUnitInputToME = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId).OrderBy(x => x.PositionBasedOnAcousticUnit);
            foreach (var unitRelative in mechanicalUnitInputToME)
            {
                result.Add(new UnitsRelativeAcoustics() { ProductId = unitRelative.ProductId, VAngle = unitRelative.AngleLabel, Position = unitRelative.PositionBasedOnAcousticUnit,
                    Id = unitRelative.MechanicalUnitId, ParentProductId = unitRelative.ParentProductId, UniqueMechanicalId= unitRelative.UniqueMechanicalId });
            }
            return result;
        }

        /// <summary>
        /// Applies each dictionary entry in turn; unknown keys are ignored, and a missing config
        /// ignores the whole dictionary.
        /// </summary>
        public void BulkUpdateMechanicalUnitConfigs(string uniqueMechanicalId, string mechanicalUnitId, Dictionary<string, string> propertyUpdate)
        {
            var mechanicalUnitConfig = _loudspeakersDataAccess.GetMechanicalUnitConfig(uniqueMechanicalId, mechanicalUnitId);
            if (mechanicalUnitConfig != null)
            {
                foreach (var item in propertyUpdate)
                {
                    switch (item.Key)
                    {
                        case "extensionBarLocation":
                            // Goes through GetFrameOrientation, so an empty value clears the
                            // orientation to null.
                            mechanicalUnitConfig.ExtBarOrientation = GetFrameOrientation(item.Value);
                            break;
                        case "extensionBarPosition":
                            // Null or empty input is stored as string.Empty, so ExtBarPosition is
                            // never set to null by this method.
                            mechanicalUnitConfig.ExtBarPosition = !string.IsNullOrEmpty(item.Value) ? item.Value : string.Empty;
                            break;
                        case "frameOrientation":
                            mechanicalUnitConfig.FrameOrientation = GetFrameOrientation(item.Value);
                            // The raw text is kept beside the parsed integer, so the display value
                            // survives even when the parsed orientation is null.
                            mechanicalUnitConfig.FrameOrientationDisplayValue = item.Value;
                            break;
                        case "extBarCount":
                            // Empty means zero bars; any other text must be an integer, or
                            // Convert.ToInt32 throws.
                            mechanicalUnitConfig.ExtBarCount = !string.IsNullOrEmpty(item.Value) ? Convert.ToInt32(item.Value) : 0;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Derives the bottom point by adding the unit-relative offset to the stored top point on
        /// each axis. For example, a top Z of 10 with UnitRelativePosZ of -3 gives a bottom Z of 7.
        /// It expects the loudspeaker to exist, since the result is dereferenced without a check.
        /// </summary>
        public void UpdateArrayBottomPositions(string loudSpeakerId, UnitRelativeResponseDTO unitRelativeResponseDTO)
        {
            var loudSpeaker = _loudspeakersDataAccess.GetLoudspeaker(loudSpeakerId);
            loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ = loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ + unitRelativeResponseDTO.UnitRelativePosZ;
            loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX = loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + unitRelativeResponseDTO.UnitRelativePosX;
            loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY = loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + unitRelativeResponseDTO.UnitRelativePosY;
        }

        /// <summary>
        /// Inverse of UpdateArrayBottomPositions: top = bottom + relative offset per axis. For
        /// example, a bottom X of 2 with LoudSpeakerPosXRelative of 1.5 gives a top X of 3.5.
        /// </summary>
        public void UpdateArrayTopPositions(string loudSpeakerId, LoudSpeakerRelativePosition speakerRelativePosition)
        {
            var loudSpeaker  = _loudspeakersDataAccess.GetLoudspeaker(loudSpeakerId);
            loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ = loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ + speakerRelativePosition.LoudSpeakerPosZRelative;
            loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX = loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX + speakerRelativePosition.LoudSpeakerPosXRelative;
            loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY = loudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + speakerRelativePosition.LoudSpeakerPosYRelative;
        }

        public void UpdateVAngleInArrayDefinition(List<string> systemGroupArrayIds, string value)
        {
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                var arrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
                if (arrayDefinition != null)
                {
                    arrayDefinition.VAngle = Convert.ToDouble(value);
                }
            }
        }

        /// <summary>
        /// Applies the same parsing rules as UpdateVAngleInArrayDefinition, but to a single system
        /// group.
        /// </summary>
        public void UpdateVAngleInSystemGroup(string systemGroupId, string vAngle)
        {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            if(systemGroup != null)
            {
                systemGroup.SystemGroupVAngle = Convert.ToDouble(vAngle);
            }
        }

        /// <summary>
        /// A null config is a no-op; otherwise the matching mechanical unit input receives the
        /// array angle as its AngleLabel.
        /// </summary>
        public void UpdateVAngleInMechanicalUnitsInputToME(MechanicalUnitConfig mechanicalUnitConfig, double arrayVAngle)
        {
            if(mechanicalUnitConfig != null)
            {
                var mechanicalUnitsInputToME = _loudspeakersDataAccess.GetMechanicalUnitInputToME(mechanicalUnitConfig.UniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId);
                mechanicalUnitsInputToME.AngleLabel = arrayVAngle;
            } 
        }

        /// <summary>
        /// Returns null when no frame options exist for the id.
        /// </summary>
        public string GetPullBackFrame(string uniqueMechanicalId)
        {
            var arrayFrame = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            return arrayFrame?.PullbackFrame;
        }

        /// <summary>
        /// Acoustic inputs are paired by index with the stored acoustic units sorted by Position,
        /// so the nth Acoustic entry of unitsInArray sets the nth unit's angle. unitsInArray must
        /// not hold more acoustic entries than are stored.
        /// </summary>
        public void UpdateInputDataForAutoSplay(string uniqueMechanicalId, bool isSuspended, string systemGroupArrayId, List<UnitInArray> unitsInArray)
        {
            var acousticUnitsInputToME = GetAcousticsUnitInputToME(uniqueMechanicalId).OrderBy(x => x.Position).ToList();
            var mechanicalUnitsInputToME = _loudspeakersDataAccess.GetMechanicalUnitInputToME(uniqueMechanicalId).OrderBy(x => x.PositionBasedOnAcousticUnit).ToList();

            var acousticUnitsInputs = unitsInArray.Where(x => x.unitType.Equals(PredictionDTO.Mechanics.UnitType.Acoustic)).ToList();
            for (int i = 0; i < acousticUnitsInputs.Count; i++)
            {
                acousticUnitsInputToME[i].AngleLabel = acousticUnitsInputs[i].AngleLabel;
            }

            // Mechanical inputs are matched by ProductId instead of by index. Because the stored
            // list is sorted by PositionBasedOnAcousticUnit, the unit with the lowest position
            // wins when several share a product id.
            var mechanicalInputs = unitsInArray.Where(x => x.unitType.Equals(PredictionDTO.Mechanics.UnitType.Mechanical)).ToList();
            for (int i = 0; i < mechanicalInputs.Count; i++)
            {
                var mechanicalUnit = mechanicalUnitsInputToME.FirstOrDefault(x => x.ProductId.Equals(mechanicalInputs[i].ProductId));
                mechanicalUnit.AngleLabel = mechanicalInputs[i].AngleLabel;

                // Update systemgroup Angle when parent speaker is updated
                if (isSuspended && mechanicalUnit.ParentProductId == null)
                {
                    // Only a suspended array's top-level frame, one with no ParentProductId,
                    // propagates its angle. That angle goes to both the system group and the array
                    // definition, and the definition is skipped when it is absent.
                    var systemGroupForLoudSpeaker = _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(systemGroupArrayId);
                    ArrayDefinition arrayDefinition = _loudspeakersDataAccess.GetArrayDefinition(systemGroupArrayId);
                    systemGroupForLoudSpeaker.SystemGroupVAngle = mechanicalInputs[i].AngleLabel;
                    if (arrayDefinition != null)
                    {
                        arrayDefinition.VAngle = mechanicalInputs[i].AngleLabel;
                    }
                }
            }
        }

        public List<MechanicalUnitOutput> GetFrameUnitsMEOutput(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetFrameUnitsMEOutput(uniqueMechanicalId);
        }

        /// <summary>
        /// Sets one numeric angle on the system group and on every listed array definition. Missing
        /// records are skipped individually, so a partial update is possible.
        /// </summary>
        public void UpdateSpeakerVAngle(string systemGroupId, List<string> systemGroupArrayIds, double vAngle)
        {
            var systemGroupSpeaker = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            if (systemGroupSpeaker != null)
            {
                systemGroupSpeaker.SystemGroupVAngle = vAngle;
            }
            foreach (var systemArrayId in systemGroupArrayIds)
            {
                var arrayDefinition =_loudspeakersDataAccess.GetArrayDefinition(systemArrayId);
                if (arrayDefinition != null)
                {
                    arrayDefinition.VAngle = vAngle;
                }
            }
        }

        public Configuration GetConfigurationEnum(string systemGroupArrayId)
        {
            return _loudspeakersDataAccess.GetConfigurationEnum(systemGroupArrayId);
        }

        /// <summary>
        /// Sorts the same way as GetSystemGroupArraysUnitRelative, but returns a concrete List.
        /// </summary>
        public List<UnitsRelativeAcoustics> GetUnitRelativesAcoustics(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId).OrderBy(x => HelperMethods.PadNumbers(x.Id)).ToList();
        }

        /// <summary>
        /// Defaults to false when the id has no frame options.
        /// </summary>
        public bool GetPullBack(string uniqueMechanicalId)
        {
            bool result = false;
            var arrayFrame = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            if (arrayFrame != null)
            {
                result = arrayFrame.Pullback;
            }
            return result;
        }

        /// <summary>
        /// Only the exact, case-sensitive text "Yes" sets pullback to true; any other value,
        /// including "yes", sets it to false. A null value throws before any change is made.
        /// </summary>
        public void UpdatePullBackInArrayFrameOptions(string uniqueMechanicalId, string value)
        {
            var arrayFrame = _loudspeakersDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            if (arrayFrame != null )
            {
                arrayFrame.Pullback = value.Equals("Yes");
            }
        }

        public string GetUniqueMechIdUsingLoudspeakerId(string generatedLoudSpeakerId)
        {
            var uniqueMechId = _loudspeakersDataAccess.GetUniqueMechIdUsingLoudspeakerId(generatedLoudSpeakerId);
            return uniqueMechId;
        }

        public SystemGroupDTO GetSystemGroupForLoudSpeaker(string systemGroupArrayId)
        {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(systemGroupArrayId);
            return systemGroup;
        }

        public LoudSpeakerDTO GetLoudspeaker(string loudspeakerId)
        {
            var loudspeaker = _loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
            return loudspeaker;
        }

        public SystemGroupDTO GetSystemGroup(string systemGroupId)
        {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroup(systemGroupId);
            return systemGroup;
        }

        /// <summary>
        /// Returns an empty string when no system group holds the id. Otherwise the group's
        /// loudspeakers are sorted by the padded GeneratedLoudSpeakerId key, and the id of the
        /// first one with this UniqueMechanicalId is returned.
        /// </summary>
        public string GetFirstLoudspeakerIdFromUniqueMechId(string currentUniqueMechanicalId)
        {
            string firstloudspeakerId = string.Empty;
            var systemGroup = _loudspeakersDataAccess.GetSystemGroupUsingUniqueMechId(currentUniqueMechanicalId);
            if (systemGroup != null)
            {
                var loudspeakers = systemGroup.LoudSpeakerDTO.OrderBy(x => HelperMethods.PadNumbers(x.GeneratedLoudSpeakerId)).ToList();
                firstloudspeakerId = loudspeakers.FirstOrDefault(x => x.UniqueMechanicalId.Equals(currentUniqueMechanicalId)).GeneratedLoudSpeakerId;
            }
            return firstloudspeakerId;
        }

        /// <summary>
        /// Several loudspeakers can share a UniqueMechanicalId; the HashSet keeps each id once.
        /// </summary>
        public List<string> GetUniqueMechanicalIdsOfSystemGroup(string systemGroupId)
        {
            var loudspeakers = _loudspeakersDataAccess.GetArraysInGroup(systemGroupId);
            var uniqueMechanicalIds = loudspeakers.Select(x => x.UniqueMechanicalId).ToHashSet();
            return uniqueMechanicalIds.ToList();
        }

        /// <summary>
        /// The result is a lazy LINQ query, so the filter runs each time the caller enumerates it
        /// rather than here.
        /// </summary>
        public IEnumerable<string> GetLoudspeakerIdsWithSameUniqueMechId(string uniqueMechanicalId)
        {
            var systemGroup = _loudspeakersDataAccess.GetSystemGroupUsingUniqueMechId(uniqueMechanicalId);
            var loudspeakers = systemGroup.LoudSpeakerDTO.Where(x => x.UniqueMechanicalId.Equals(uniqueMechanicalId)).Select(x=>x.GeneratedLoudSpeakerId);
            return loudspeakers;
        }

        /// <summary>
        /// Unsorted; GetAcousticUnits and UpdateInputDataForAutoSplay apply their own ordering
        /// before pairing by index.
        /// </summary>
        public List<AcousticUnitsInputToME> GetAcousticsUnitInputToME(string uniqueMechanicalId)
        {
            return _loudspeakersDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);
        }
    }
}
