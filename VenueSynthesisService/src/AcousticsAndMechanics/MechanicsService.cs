/*
 * Keeps the mechanical (rigging) state of loudspeaker arrays in line with results from the
 * mechanical engine reached through IMechanical, and builds the panel rows that list each array's
 * cabinets, base plates and downfill units. A typical update is one of the FetchAndUpdateMEData
 * overloads or HandleCabinetCountUpdate. It asks IMechanical for MechanicalData, copies the source
 * array's error tray to the linked arrays, writes the data back through UpdateOutputFromME, then
 * updates top or bottom positions for each linked array. Persistence goes through
 * IMechanicsDataAccess and the lazily resolved array systems service. Frame options, mechanical
 * unit configs and suspension points are read back from storage by later steps, so the order of
 * writes matters.
 */
using Common.Mechanics;
using Infrastructure;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionMechanicalConfiguration;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System.Reflection;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisService.Interfaces;
using static Utilities.StatusCheck;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Every dependency arrives through the constructor and is kept in a readonly field. The array
    /// systems service is wrapped in Lazy, so it is only created on the first .Value access inside
    /// a method, not when this service is built.
    /// </summary>
    public class MechanicsService : IMechanicsService
    {
        /// <summary>
        /// Resolved on first use through .Value; most write-back paths below reach it several times
        /// per call.
        /// </summary>
        private readonly Lazy<IArraySystemsService> _arraySystemsService = null;
        private readonly IMechanicsDataAccess _mechanicsDataAccess = null;
        private readonly IPredictionAccousticsAPIs _predictionAccousticsAPIs = null;
        private readonly IAppSettingsService _appSettingsService = null;
        private readonly IMechanical _mechanical = null;
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService = null;
        private readonly ITagsService _tagsService = null;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess = null;
        private readonly ICabinetSectionCommonService _cabinetSectionCommonService = null;
        /// <summary>
        /// Joins a system group name and a loudspeaker name into the error header built by
        /// GetGlobalErrorTray, for example "Main / Left".
        /// </summary>
        private readonly string HIERARCHY_SEPARATOR = " / ";

        /// <summary>
        /// Only stores the references; nothing is called here, so the Lazy array systems service
        /// stays unresolved until a method needs it.
        /// </summary>
        public MechanicsService(IMechanicsDataAccess mechanicsDataAccess, Lazy<IArraySystemsService> arraySystemsService, IMechanical mechanical,
            IAppSettingsService appSettingsService, IPredictionAccousticsAPIs predictionAccousticsAPIs, IMechanicalConfigurationService mechanicalConfigurationService,
            ILoudspeakersDataAccess acousticsDataAccess, ICabinetSectionCommonService cabinetSectionCommonService, ITagsService tagsService)
        {
            _mechanicsDataAccess = mechanicsDataAccess;
            _predictionAccousticsAPIs = predictionAccousticsAPIs;
            _appSettingsService = appSettingsService;
            _mechanical = mechanical;
            _arraySystemsService = arraySystemsService;
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _loudspeakersDataAccess = acousticsDataAccess;
            _cabinetSectionCommonService = cabinetSectionCommonService;
            _tagsService = tagsService;
        }

        /// <summary>
        /// Supplies the unit system passed to GlobalErrorTray.GetGlobalErrorTray.
        /// </summary>
        private MeasuringUnitType GetMeasuringUnitType()
        {
            return _appSettingsService.GetMeasuringUnitType();
        }

        /// <summary>
        /// Loads the unit relatives, acoustic units and array id stored for one mechanical id, then
        /// builds the rows in the suspended or ground-stack layout. It returns null when the array
        /// id is empty, when either list is null, or when any step throws; the exception is logged
        /// and not rethrown.
        /// </summary>
        private List<SuspendedOrGroundStackArrayPanelInfo> GetPanelInfoOfSuspendedOrGroundStackArray(string uniqueMechanicalId, string configuration)
        {
            List<SuspendedOrGroundStackArrayPanelInfo> suspendedOrGroundStackArrayPanelInfos = null;
            try
            {
                IList<UnitsRelativeAcoustics> systemGroupArraysUnitRelative = _mechanicsDataAccess.GetSystemGroupArraysUnitRelative(uniqueMechanicalId);
                List<AcousticUnitModel> acousticUnits = _mechanicsDataAccess.GetAcousticUnits(uniqueMechanicalId);
                // The suspended check is done before the guard below, so a suspended configuration
                // selects GetPanelInfoForSuspendedArray and every other configuration that reaches
                // the guard uses the ground-stack builder.
                bool isSuspendedSystem = _predictionAccousticsAPIs.IsSuspendedSystem(configuration);
                string arrayId = _mechanicsDataAccess.GetArrayId(uniqueMechanicalId);

                if (!string.IsNullOrEmpty(arrayId) && systemGroupArraysUnitRelative != null && acousticUnits != null)
                {
                    if (isSuspendedSystem)
                    {
                        // Both builders insert into acousticUnits and
                        // systemGroupArraysUnitRelative in place, so the lists loaded above are
                        // changed by this call.
                        suspendedOrGroundStackArrayPanelInfos = GetPanelInfoForSuspendedArray(acousticUnits, configuration, systemGroupArraysUnitRelative, arrayId, uniqueMechanicalId);
                    }
                    else
                    {
                        suspendedOrGroundStackArrayPanelInfos = GetPanelInfoForGroundStackArray(acousticUnits, configuration, systemGroupArraysUnitRelative, arrayId, uniqueMechanicalId);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere in either builder, such as an AcousticUnitId with no numeric
                // part after '_', ends up here and makes the caller's PanelInfo null.
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
            return suspendedOrGroundStackArrayPanelInfos;
        }

        /// <summary>
        /// Merges the ground-stack mechanical units (base plates) into the acoustic unit list and
        /// the unit relative list, then emits one panel row per entry. Cabinets are numbered
        /// downward from the cabinet count, and base plate rows are labelled "BP".
        /// </summary>
        private List<SuspendedOrGroundStackArrayPanelInfo> GetPanelInfoForGroundStackArray(List<AcousticUnitModel> acousticUnits, string configuration,
            IList<UnitsRelativeAcoustics> systemGroupArraysUnitRelative, string arrayId, string uniqueMechanicalId)
        {
            List<MechanicalUnitModel> groundStackUnits = _mechanicalConfigurationService.GetMechanicalUnits(uniqueMechanicalId);
            // unitRelative[i] is read in step with groundStackUnits[i] below, so the two lists are
            // expected to share order and length.
            IList<UnitsRelativeAcoustics> unitRelative = _mechanicsDataAccess.GetUnitsRelativeMechanical(uniqueMechanicalId);

            for (int i = 0; i < groundStackUnits.Count; i++)
            {
                MechanicalUnitModel unit = groundStackUnits[i];
                // -1 means no parent unit was found in acousticUnits; such a mechanical unit is
                // left out of both lists and gets no row.
                int position = GetPositionOfMechanicalUnit(arrayId, acousticUnits, groundStackUnits[i]);
                if (position != -1)
                {
                    // The inserted model copies id, angle label, product, type and Position from
                    // the mechanical unit; Orientation keeps its default, so a base plate row
                    // never gets the " - REAR" suffix.
                    acousticUnits.Insert(position, new AcousticUnitModel() { AcousticUnitId = unit.MechanicalUnitId, AngleLabel = unit.AngleLabel, ProductId = unit.ProductId, UnitType = unit.UnitType, Position = unit.Position });
                    // Renumbers everything after the first entry whose Position equals the
                    // insertion index. For example, inserting at index 3 finds the first unit with
                    // Position 3, skips it, and adds 1 to the Position of each later unit. Later
                    // lookups use these shifted values.
                    IEnumerable<AcousticUnitModel> acousticUnitsAfterBasePlate = acousticUnits.SkipWhile(x => x.Position != position).Skip(1);
                    foreach (var acousticUnit in acousticUnitsAfterBasePlate)
                    {
                        acousticUnit.Position = acousticUnit.Position + 1;
                    }

                    // The unit relative list gets the same insertion index and the same Position
                    // shift, so the two lists stay aligned entry for entry.
                    systemGroupArraysUnitRelative.Insert(position, unitRelative[i]);
                    IEnumerable<UnitsRelativeAcoustics> unitRelativesAfterBasePlate = systemGroupArraysUnitRelative.SkipWhile(x => x.Position != position).Skip(1);
                    foreach (var unitRelative1 in unitRelativesAfterBasePlate)
                    {
                        unitRelative1.Position = unitRelative1.Position + 1;
                    }
                }
            }

            List<SuspendedOrGroundStackArrayPanelInfo> panelInfo = new();
            // Counts only acoustic entries, so base plate rows do not use up numbers. With 4
            // cabinets, the first acoustic row is "4", the next "3", and the last "1".
            int cabinetCount = acousticUnits.Count(x => x.UnitType.Equals((int)UnitType.Acoustic));
            foreach (var acousticUnit in acousticUnits)
            {
                SuspendedOrGroundStackArrayPanelInfo info = new();
                if (acousticUnit.UnitType == (int)UnitType.Acoustic)
                {
                    info.CabinetPosition = (cabinetCount--).ToString();
                    string speakerName = _predictionAccousticsAPIs.GetAcousticUnitName(arrayId, configuration, acousticUnit.ProductId);
                    // Rear-facing cabinets keep the catalog name with " - REAR" appended.
                    info.SpeakerType = (acousticUnit.Orientation.Equals((int)Orientation.Rear)) ? speakerName + " - REAR" : speakerName;

                    // The number after the first '_' in the unit id picks the unit relative
                    // "uRel_<n>"; an id whose second part is 7 reads "uRel_7". A missing or
                    // non-numeric part throws, and the caller catches it.
                    int unitIdIndex = Convert.ToInt32(acousticUnit.AcousticUnitId.Split('_')[1]);
                    var cabinetUnitRelative = systemGroupArraysUnitRelative.FirstOrDefault(x => x.Id.Equals($"uRel_{unitIdIndex}"));
                    // When no unit relative matches, the row keeps empty pin position and angle
                    // values.
                    if (cabinetUnitRelative != null)
                    {
                        info.PinPosition = cabinetUnitRelative.PinPosition;
                        info.AngleTotal = cabinetUnitRelative.VAngle.TruncateValue();
                    }
                }
                else
                {
                    // Rows for non-acoustic entries take their name from GetBasePlateName, which
                    // also reports the ground-stack array's IsBPPinPositionNotAvailable flag.
                    info.CabinetPosition = "BP";
                    info.SpeakerType = GetBasePlateName(configuration, arrayId, uniqueMechanicalId, acousticUnit.AcousticUnitId, out bool isIdenticalSpeaker);
                    // When that flag is set the pin column shows "0"; otherwise it shows the
                    // unit's AngleLabel.
                    info.PinPosition = (isIdenticalSpeaker) ? "0" : Convert.ToString(acousticUnit.AngleLabel);
                }
                panelInfo.Add(info);
            }
            return panelInfo;
        }

        /// <summary>
        /// Finds the index where a ground-stack mechanical unit goes: one past the last acoustic
        /// unit whose product is the unit's parent. When the parent is the array itself and the
        /// catalog has an IdenticalPrimarySpeaker, the last unit of that product is also a
        /// candidate, and the larger index wins. Parent at index 2 and identical primary at index 5
        /// gives 6; no candidate gives -1.
        /// </summary>
        private int GetPositionOfMechanicalUnit(string arrayId, List<AcousticUnitModel> acousticUnits, MechanicalUnitModel mechUnit)
        {
            int position = -1;
            if (!string.IsNullOrEmpty(arrayId))
            {
                // The catalog is always queried with the GroundStackArray configuration
                // description, whatever configuration the caller holds.
                List<ArrayAcousticUnit> arrayAcousticUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, Utilities.EnumHelper.GetEnumDescription(Configuration.GroundStackArray));
                // SingleOrDefault expects at most one IdenticalPrimarySpeaker entry in the
                // catalog.
                var identicalPrimarySpeaker = arrayAcousticUnits.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

                List<int> positions = new();

                var acousticUnitForProductId = acousticUnits.LastOrDefault(x => x.ProductId.Equals(mechUnit.ParentProductId));
                if (acousticUnitForProductId != null)
                {
                    positions.Add(acousticUnits.IndexOf(acousticUnitForProductId));
                }

                if (mechUnit.ParentProductId.Equals(arrayId) && identicalPrimarySpeaker != null)
                {
                    var identicalPrimaryAcousticUnit = acousticUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                    if (identicalPrimaryAcousticUnit != null)
                    {
                        positions.Add(acousticUnits.IndexOf(identicalPrimaryAcousticUnit));
                    }
                }
                position = positions.Count > 0 ? positions.Max() + 1 : -1;
            }
            return position;
        }

        /// <summary>
        /// Inserts the updatable mechanical units of a mechanical id into the caller's
        /// acousticUnits list, which is changed in place; Position is not set on the inserted
        /// models. Suspended arrays place each unit at the index of the first unit of its parent
        /// product, which puts it ahead of that unit. Other arrays place it after the last parent
        /// or identical-primary unit, the same way GetPositionOfMechanicalUnit does.
        /// </summary>
        public void GetAllUnitsOfArray(List<AcousticUnitModel> acousticUnits, string arrayId, bool isSuspendedArray, string uniqueMechanicalId, string configuration)
        {
            List<MechanicalUnitModel> groundStackUnits = _mechanicalConfigurationService.GetUpdatableMechanicalUnits(uniqueMechanicalId, configuration);
            List<ArrayAcousticUnit> arrayAcousticUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);

            if (isSuspendedArray)
            {
                foreach (var unit in groundStackUnits)
                {
                    string parentId = unit.ParentProductId;
                    // The parent product must already be in the list. Otherwise IndexOf returns -1
                    // and Insert throws ArgumentOutOfRangeException.
                    int position = acousticUnits.IndexOf(acousticUnits.FirstOrDefault(x => x.ProductId.Equals(parentId)));
                    acousticUnits.Insert(position, new AcousticUnitModel() { AcousticUnitId = unit.MechanicalUnitId, AngleLabel = unit.AngleLabel, ProductId = unit.ProductId, UnitType = unit.UnitType, Orientation = (int)Orientation.Front });
                }
            }
            else
            {
                var identicalPrimarySpeaker = arrayAcousticUnits.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

                foreach (var unit in groundStackUnits)
                {
                    List<int> positions = new();
                    string parentId = unit.ParentProductId;
                    var acousticUnit = acousticUnits.LastOrDefault(x => x.ProductId.Equals(parentId));
                    if (acousticUnit != null)
                    {
                        positions.Add(acousticUnits.IndexOf(acousticUnit));
                    }

                    // A unit hung from the array itself can also sit after the last
                    // identical-primary cabinet, as in GetPositionOfMechanicalUnit.
                    if (parentId.Equals(arrayId) && identicalPrimarySpeaker != null)
                    {
                        var xAcousticUnit = acousticUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                        if (xAcousticUnit != null)
                        {
                            positions.Add(acousticUnits.IndexOf(xAcousticUnit));
                        }
                    }
                    // Needs at least one candidate, because Max on an empty list throws. Units are
                    // processed in order, so each insertion shifts the indices found for the next
                    // unit.
                    acousticUnits.Insert(positions.Max() + 1, new AcousticUnitModel() { AcousticUnitId = unit.MechanicalUnitId, AngleLabel = unit.AngleLabel, ProductId = unit.ProductId, UnitType = unit.UnitType, Orientation = (int)Orientation.Front });
                }
            }
        }

        /// <summary>
        /// Resolves the ground-stack array definition and its IsBPPinPositionNotAvailable flag,
        /// then finds the mechanical unit config for acousticUnitId and matches it to a catalog
        /// base plate through GetBasePlate. In the panel builder, acousticUnitId is the mechanical
        /// unit id copied into the inserted model.
        /// </summary>
        public string GetBasePlateName(string configuration, string arrayId, string uniqueMechanicalId, string acousticUnitId, out bool isBPPinPositionNotAvailable)
        {
            GroundStackArray groundStackArray = GetGroundStackArray(uniqueMechanicalId, arrayId, configuration);
            isBPPinPositionNotAvailable = groundStackArray.IsBPPinPositionNotAvailable;
            MechanicalUnitConfig mechanicalUnitConfig = _arraySystemsService.Value.GetMechanicalUnitConfig(uniqueMechanicalId, acousticUnitId);
            BasePlate basePlate = GetBasePlate(uniqueMechanicalId, configuration, arrayId, groundStackArray, mechanicalUnitConfig);
            return basePlate.BasePlateName;
        }

        /// <summary>
        /// Builds panel rows for a suspended array. Updatable mechanical units are inserted at
        /// their Position minus one, cabinets are numbered upward from 1, and non-acoustic rows are
        /// labelled "DF" with a downfill name. When a secondary speaker product is present, the
        /// downfill's unit relative is also added so its row can be matched.
        /// </summary>
        private List<SuspendedOrGroundStackArrayPanelInfo> GetPanelInfoForSuspendedArray(List<AcousticUnitModel> acousticUnits, string configuration,
            IList<UnitsRelativeAcoustics> systemGroupArraysUnitRelative, string arrayId, string uniqueMechanicalId)
        {
            List<SuspendedOrGroundStackArrayPanelInfo> suspendedOrGroundStackArrayPanelInfos = new();
            int position = 1;

            List<MechanicalUnitModel> suspensionUnits = _mechanicalConfigurationService.GetUpdatableMechanicalUnits(uniqueMechanicalId, configuration);
            foreach (var unit in suspensionUnits)
            {
                // Units are inserted in list order at Position-1, and each stored Position is also
                // lowered by one; a unit with Position 3 lands at index 2, ahead of the entry that
                // was there. Earlier insertions shift the indices seen by later ones.
                acousticUnits.Insert(unit.Position - 1, new AcousticUnitModel() { AcousticUnitId = unit.MechanicalUnitId, AngleLabel = unit.AngleLabel, ProductId = unit.ProductId, UnitType = unit.UnitType, Position = unit.Position - 1 });
            }

            IList<UnitsRelativeAcoustics> unitRelative = _mechanicsDataAccess.GetUnitsRelativeMechanical(uniqueMechanicalId);

            List<ArrayAcousticUnit> arrayAcousticUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
            ArrayAcousticUnit secondarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.SecondarySpeaker));
            // Maps each acoustic unit type present in this array to a unit name, keyed by the
            // type's description; the downfill lookups below use it to pick names.
            Dictionary<string, string> uniqueAcousticUnitType = GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);

            if (secondarySpeaker != null && acousticUnits.FirstOrDefault(x => x.ProductId.Equals(secondarySpeaker.ProductId)) is not null)
            {
                // Only the first key of the returned downfill map is used to find the downfill's
                // unit relative by product id.
                Dictionary<string, string> productIdDownFillCombo = _predictionAccousticsAPIs.GetDownfill(arrayId, configuration, uniqueAcousticUnitType, arrayId);
                var unitRelativeOfDF = unitRelative.FirstOrDefault(x => x.ProductId.Equals(productIdDownFillCombo.Keys.FirstOrDefault()));
                if (unitRelativeOfDF != null)
                {
                    // Inserted at its Position-1 index, the same rule used for the mechanical
                    // units above.
                    systemGroupArraysUnitRelative.Insert(unitRelativeOfDF.Position - 1, unitRelativeOfDF);
                }
            }

            foreach (var acousticUnit in acousticUnits)
            {
                SuspendedOrGroundStackArrayPanelInfo info = new();
                if (acousticUnit.UnitType == (int)UnitType.Acoustic)
                {
                    // Counting runs from the top: the first acoustic row is "1", the next "2", and
                    // so on; downfill rows do not advance it.
                    info.CabinetPosition = (position++).ToString();
                    string speakerName = _predictionAccousticsAPIs.GetAcousticUnitName(arrayId, configuration, acousticUnit.ProductId);
                    info.SpeakerType = (acousticUnit.Orientation.Equals((int)Orientation.Rear)) ? speakerName + " - REAR" : speakerName;

                    // Same id rule as the ground-stack builder: the number after '_' selects
                    // "uRel_<n>".
                    int unitIdIndex = Convert.ToInt32(acousticUnit.AcousticUnitId.Split('_')[1]);
                    string unitRelativeId = $"uRel_{unitIdIndex}";
                    var unitRelative1 = systemGroupArraysUnitRelative.FirstOrDefault(x => x.Id.Equals(unitRelativeId));
                    if (unitRelative1 != null)
                    {
                        info.PinPosition = Convert.ToString(unitRelative1?.PinPosition);
                        info.AngleTotal = unitRelative1.VAngle.TruncateValue();
                        // Only suspended rows carry a CGroup value; ground-stack rows leave it
                        // unset.
                        info.CGroup = unitRelative1.Cgroup;
                    }
                }
                else
                {
                    info.CabinetPosition = "DF";
                    info.SpeakerType = _predictionAccousticsAPIs.GetDownfillName(arrayId, configuration, uniqueAcousticUnitType, acousticUnit.ProductId);
                    // Downfill rows show the unit's AngleLabel in the pin column.
                    info.PinPosition = Convert.ToString(acousticUnit.AngleLabel);
                }
                suspendedOrGroundStackArrayPanelInfos.Add(info);
            }
            return suspendedOrGroundStackArrayPanelInfos;
        }

        /// <summary>
        /// Writes one engine result back to storage in a fixed order. Frame units, statistics,
        /// viewpoints and frame details come first. Cabinet data follows when unit relatives exist,
        /// using the count-change path when isCabinetCountUpdate is set. Then the preferred
        /// suspension angle is applied to the whole system group. Last, arrays that are neither
        /// MELDAVEL nor ground stack get single-point angle, pick point and extension bar handling.
        /// </summary>
        public void UpdateOutputFromME(string systemGroupArrayId, string uniqueMechanicalId, MechanicalData mechanicalData, bool isMeldavel, bool isGroundStack, string configuration, bool isCabinetCountUpdate = false)
        {
            UpdateMechanicalDataInDB(systemGroupArrayId, uniqueMechanicalId, mechanicalData);

            if (mechanicalData.UnitsRelativeDTO.Count > 0)
            {
                if (isCabinetCountUpdate)
                {
                    // The count-change path also rebuilds circuit data and moves gains to new
                    // positions before writing them back.
                    UpdateCabinetsDataOnCabinetCountChange(mechanicalData.UnitsRelativeDTO, uniqueMechanicalId, configuration, systemGroupArrayId, isMeldavel, isGroundStack);
                }
                else
                {
                    UpdateCabinetsData(mechanicalData.UnitsRelativeDTO, uniqueMechanicalId, configuration);
                }
            }

            if (mechanicalData.OtherDetails is not null)
            {
                if (mechanicalData.OtherDetails.PreferredSuspensionAngle.HasValue)
                {
                    // The preferred angle goes to every loudspeaker in the system group, not just
                    // this array.
                    string systemGroupId = _arraySystemsService.Value.GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
                    UpdateArrayVAngle(systemGroupId, Convert.ToDouble(mechanicalData.OtherDetails.PreferredSuspensionAngle));
                }
            }

            if (!isMeldavel && !isGroundStack)
            {
                string systemGroupId = _arraySystemsService.Value.GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
                var unitRelative = mechanicalData.UnitsRelativeDTO.FirstOrDefault(x => x.UnitType.Equals((int)UnitType.Acoustic));
                var arrayFrameOption = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
                // In single-point suspension, the array's vertical angle follows the first
                // cabinet's relative angle. unitRelative is dereferenced without a null
                // check here.
                bool isWhenSuspensionPointIsSinglePoint = arrayFrameOption != null && (arrayFrameOption.SuspensionPoints == ArrayFrameSuspensionType.SinglePoint || arrayFrameOption.SuspensionPoints == ArrayFrameSuspensionType.SinglePointLow);
                // This runs after the preferred-angle update above, so for single-point frames the
                // first cabinet's relative angle is the value that remains.
                if (isWhenSuspensionPointIsSinglePoint)
                {
                    UpdateArrayVAngle(systemGroupId, unitRelative.UnitRelativeVAngle);
                }

                // Both helpers return at once when OtherDetails is null or the frame is not single
                // point or single point low.
                UpdatePickPointFromMEOutput(uniqueMechanicalId, mechanicalData.OtherDetails);
                UpdateExtBarPositionFromMEOutput(uniqueMechanicalId, mechanicalData.OtherDetails);
            }
        }

        /// <summary>
        /// Only for frames whose suspension is SinglePoint or SinglePointLow, builds the pick point
        /// from the engine's rigging angle labels plus a non-numeric extension bar position, and
        /// stores it in the "PickPoint" column of the frame options.
        /// </summary>
        private void UpdatePickPointFromMEOutput(string uniqueMechanicalId, OtherDetails otherDetails)
        {
            if (otherDetails == null)
            {
                return;
            }

            var arrayFrameOption = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            bool isWhenSuspensionPointIsSinglePoint = arrayFrameOption != null && (arrayFrameOption.SuspensionPoints == ArrayFrameSuspensionType.SinglePoint || arrayFrameOption.SuspensionPoints == ArrayFrameSuspensionType.SinglePointLow);
            if (!isWhenSuspensionPointIsSinglePoint)
            {
                return;
            }

            string angleLabel = otherDetails.AngleLabelsForRiggingString ?? string.Empty;
            // Uses the extension bar position already stored on the mechanical unit with the array
            // frame, or empty when there is no such unit.
            string extBarPosition = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId)?.ExtBarPosition ?? string.Empty;

            string pickPoint = GetPickPoint(otherDetails, angleLabel, extBarPosition);
            _mechanicsDataAccess.UpdateArrayFrameOptionsTable(uniqueMechanicalId, "PickPoint", pickPoint);
        }

        /// <summary>
        /// Prefers the engine's ext_bar_position, then the stored position, and appends whichever
        /// is first to contain a non-digit character. With angle label "3" and ext_bar_position "B"
        /// the result is "3B". A value like "12" is all digits and is ignored. If neither
        /// qualifies, the angle label alone is returned.
        /// </summary>
        private static string GetPickPoint(OtherDetails otherDetails, string angleLabel, string extBarPosition)
        {
            if (!string.IsNullOrEmpty(otherDetails.ext_bar_position))
            {
                // All over an empty string would be true, which the IsNullOrEmpty check above
                // already rules out; only values with at least one non-digit are appended.
                bool isThereNoIntegerInPosition = !otherDetails.ext_bar_position.All(char.IsDigit);
                if (isThereNoIntegerInPosition)
                {
                    return angleLabel + otherDetails.ext_bar_position;
                }
            }
            if (!string.IsNullOrEmpty(extBarPosition))
            {
                bool isThereNoIntegerInPosition = !extBarPosition.All(char.IsDigit);
                if (isThereNoIntegerInPosition)
                {
                    return angleLabel + extBarPosition;
                }
            }
            return angleLabel;
        }

        /// <summary>
        /// For single-point frames, stores the engine's ext_bar_position on the mechanical unit
        /// with the array frame under "extensionBarPosition". Unlike the pick point, an all-digit
        /// value is stored too; an empty value leaves the stored one unchanged.
        /// </summary>
        private void UpdateExtBarPositionFromMEOutput(string uniqueMechanicalId, OtherDetails otherDetails)
        {
            if (otherDetails == null)
            {
                return;
            }

            var arrayFrameOption = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            bool isWhenSuspensionPointIsSinglePoint = arrayFrameOption != null && (arrayFrameOption.SuspensionPoints == ArrayFrameSuspensionType.SinglePoint || arrayFrameOption.SuspensionPoints == ArrayFrameSuspensionType.SinglePointLow);
            if (!isWhenSuspensionPointIsSinglePoint)
            {
                return;
            }

            if (!string.IsNullOrEmpty(otherDetails.ext_bar_position))
            {
                BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, new Dictionary<string, string>()
                {
                    {"extensionBarPosition", otherDetails.ext_bar_position },
                });
            }
        }

        /// <summary>
        /// Stores array statistics, then viewpoints (only when the list has entries), then frame
        /// units, front and rear suspension points, and frame details. LoudSpeakerFrames is read
        /// without a check, so it must be present in every MechanicalData passed here.
        /// </summary>
        private void UpdateMechanicalDataInDB(string systemGroupArrayId, string uniqueMechanicalId, MechanicalData mechanicalData)
        {
            if (mechanicalData.OtherDetails is not null)
            {
                AddOrUpdateArrayStatistics(uniqueMechanicalId, mechanicalData.OtherDetails);
                if (mechanicalData.OtherDetails.ViewPoints?.Count > 0)
                {
                    // Viewpoints are kept in the shared MELDAVEL store keyed by system group array
                    // id, not in the mechanical tables.
                    Common.MELDAVEL.ViewPoints.AddOrUpdate(systemGroupArrayId, mechanicalData.OtherDetails.ViewPoints);
                }
            }
            _mechanicsDataAccess.UpdateFrameUnits(uniqueMechanicalId, mechanicalData.LoudSpeakerFrames.FrameUnits);

            UpdateFrontRearSuspensionPointInMechanicalUnit(uniqueMechanicalId, mechanicalData.LoudSpeakerFrames.FrontPoint, mechanicalData.LoudSpeakerFrames.RearPoint);
            _mechanical.SetFrameDetailsME(uniqueMechanicalId, mechanicalData.LoudSpeakerFrames.FrameDetailsME);
        }

        /// <summary>
        /// Arrays that are neither MELDAVEL nor ground stack take their bottom position from the
        /// last unit relative. The others take their top position from LoudSpeakerRelativePosition.
        /// Each path does nothing for a null input and otherwise recomputes the group's center
        /// positions.
        /// </summary>
        private void HandleArrayPositionUpdate(string systemGroupArrayId, MechanicalData mechanicalData, bool isMeldavel, bool isGroundStack)
        {
            if (!isMeldavel && !isGroundStack)
            {
                UpdateArrayBottomPositions(systemGroupArrayId, mechanicalData.UnitsRelativeDTO.LastOrDefault());
            }
            else
            {
                UpdateArrayTopPositions(systemGroupArrayId, mechanicalData.LoudSpeakerRelativePosition);
            }
        }

        /// <summary>
        /// Writes both points onto the mechanical unit that carries the array frame; when none is
        /// found nothing is written.
        /// </summary>
        public void UpdateFrontRearSuspensionPointInMechanicalUnit(string uniqueMechanicalId, int? frontPoint, int? rearPoint)
        {
            MechanicalUnitConfig mechanicalUnitConfig = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
            if (mechanicalUnitConfig is not null)
            {
                _mechanicsDataAccess.UpdateSuspensionPointsInMechanicalUnit(uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId, frontPoint, rearPoint);
            }
        }

        /// <summary>
        /// Reads the per-position gains before the unit relatives are replaced, recomputes CG
        /// groups, and then writes the same gains back by position, so each position keeps its gain
        /// across the rewrite.
        /// </summary>
        private void UpdateCabinetsData(List<UnitRelativeResponseDTO> unitsRelatives, string uniqueMechanicalId, string configuration)
        {
            IDictionary<int, UnitRelativeModel> positionAndGain = _arraySystemsService.Value.GetGainForUnits(uniqueMechanicalId);
            UpdateSystemGroupArraysUnitRelative(uniqueMechanicalId, unitsRelatives, configuration);
            _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(uniqueMechanicalId);
            _arraySystemsService.Value.UpdateCabinetGain(uniqueMechanicalId, positionAndGain);
        }

        /// <summary>
        /// Same order as UpdateCabinetsData, with circuit data rebuilt and gains re-keyed by
        /// ModifyPositionOnCabinetCountChange between the rewrite and the gain write-back.
        /// </summary>
        private void UpdateCabinetsDataOnCabinetCountChange(List<UnitRelativeResponseDTO> unitsRelatives, string uniqueMechanicalId, string configuration, string systemGroupArrayId, bool isMeldavel, bool isGroundStack)
        {
            IDictionary<int, UnitRelativeModel> positionAndGain = _arraySystemsService.Value.GetGainForUnits(uniqueMechanicalId);
            UpdateSystemGroupArraysUnitRelative(uniqueMechanicalId, unitsRelatives, configuration);
            _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(uniqueMechanicalId);
            UpdateCircuitInformationOnCabinetCountChange(uniqueMechanicalId, systemGroupArrayId, isMeldavel);
            positionAndGain = ModifyPositionOnCabinetCountChange(isMeldavel, isGroundStack, unitsRelatives, positionAndGain);
            _arraySystemsService.Value.UpdateCabinetGain(uniqueMechanicalId, positionAndGain);
        }

        /// <summary>
        /// Arrays that are not MELDAVEL delegate the circuit rebuild to the array systems service.
        /// MELDAVEL arrays rewrite each circuit group model returned for the mechanical id and then
        /// recompute CG groups.
        /// </summary>
        private void UpdateCircuitInformationOnCabinetCountChange(string uniqueMechanicalId, string systemGroupArrayId, bool isMeldavel)
        {
            if (!isMeldavel)
            {
                _arraySystemsService.Value.UpdateCircuitInformationOnCabinetCountChange(uniqueMechanicalId, systemGroupArrayId);
            }
            else
            {
                IEnumerable<AcousticUnitCircuitGroupModel> circuitGroupModels = _arraySystemsService.Value.GetCircuitGroupInfo(uniqueMechanicalId);
                foreach (var circuit in circuitGroupModels)
                {
                    // Circuit id and name both come from the position: position 3 becomes circuit
                    // 3, "Circuit 3".
                    circuit.CircuitId = circuit.Position;
                    circuit.CircuitName = "Circuit " + circuit.Position;
                    // For MELDAVEL arrays every circuit is reset to one circuit per position, with a
                    // fixed colour and the name "Circuit <position>".
                    circuit.Color = "#181C21";
                }
                // CG groups are recomputed after the circuit fields are reassigned.
                _cabinetSectionCommonService.UpdateCGGroupInUnitsRelative(uniqueMechanicalId);
            }
        }

        /// <summary>
        /// For ground-stack and MELDAVEL arrays, gains stay attached to the bottom cabinets when the
        /// count changes, and cabinets are added or removed at the top. If there were 3 gains and
        /// there are now 5 cabinets, the difference is 2: new positions 3 to 5 take old positions 1
        /// to 3, and positions 1 and 2 get a fresh UnitRelativeModel. Going from 5 cabinets to 3,
        /// new position 1 takes old position 3. Other configurations return the map unchanged.
        /// </summary>
        private IDictionary<int, UnitRelativeModel> ModifyPositionOnCabinetCountChange(bool isMeldavel, bool isGroundStack, List<UnitRelativeResponseDTO> unitsRelatives, IDictionary<int, UnitRelativeModel> positionAndGain)
        {
            Dictionary<int, UnitRelativeModel> dictPositionAndGain = new Dictionary<int, UnitRelativeModel>();
            // Only acoustic entries count; mechanical entries in the response do not affect the
            // new cabinet count.
            int cabinetCount = unitsRelatives.Count(x => x.UnitType.Equals((int)UnitType.Acoustic));
            // The old cabinet count is taken as positionAndGain.Count, so the map is expected to
            // have keys 1 to n with no gaps.
            if (isGroundStack | isMeldavel)
            {
                if (cabinetCount > positionAndGain.Count)
                {
                    var diffInCabinet = cabinetCount - positionAndGain.Count;
                    for (int i = 1; i <= cabinetCount; i++)
                    {
                        // Keys at or below zero are not in the map, so the top diffInCabinet
                        // positions fall back to a new UnitRelativeModel.
                        bool isValue = positionAndGain.TryGetValue(i - diffInCabinet, out var unitToCorrespondingPosition);
                        unitToCorrespondingPosition = isValue ? unitToCorrespondingPosition : new UnitRelativeModel();
                        dictPositionAndGain.Add(i, unitToCorrespondingPosition);
                    }
                }
                else
                {
                    // Also handles equal counts: diffInCabinet is 0, each position maps to itself,
                    // and only missing keys get a new model.
                    var diffInCabinet = positionAndGain.Count - cabinetCount;
                    for (int i = 1; i <= cabinetCount; i++)
                    {
                        bool isValue = positionAndGain.TryGetValue(i + diffInCabinet, out var unitToCorrespondingPosition);
                        unitToCorrespondingPosition = isValue ? unitToCorrespondingPosition : new UnitRelativeModel();
                        dictPositionAndGain.Add(i, unitToCorrespondingPosition);
                    }
                }

                // Only ground-stack and MELDAVEL arrays get the rebuilt map; suspended arrays keep
                // gains on their original positions.
                positionAndGain = dictPositionAndGain;
            }

            return positionAndGain;
        }

        public ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechanicalId)
        {
            return _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
        }

        public List<ArrayFrameOptionsDTO> GetArrayFrames()
        {
            return _mechanicsDataAccess.GetArrayFrames();
        }
        /// <summary>
        /// Passes the whole list to AddArrayFrameOptionsToDB, the same method AddArrayFrameOptions
        /// uses for a single entry.
        /// </summary>
        public void SetArrayFrames(List<ArrayFrameOptionsDTO> arrayFrames)
        {
            _mechanicsDataAccess.AddArrayFrameOptionsToDB(arrayFrames);
        }

        public string GetSystemGroupId(string systemGroupArrayId)
        {
            return _arraySystemsService.Value.GetSGIdUsingSystemGroupArrayId(systemGroupArrayId);
        }

        private void AddOrUpdateArrayStatistics(string uniqueMechanicalId, OtherDetails otherDetails)
        {
            _mechanicsDataAccess.AddOrUpdateArrayStatistics(uniqueMechanicalId, otherDetails);
        }

        /// <summary>
        /// Replaces the stored unit relatives of the mechanical id with the engine response; both
        /// cabinet update paths call it after reading the old gains.
        /// </summary>
        private void UpdateSystemGroupArraysUnitRelative(string uniqueMechanicalId, List<UnitRelativeResponseDTO> unitsRelative, string configuration)
        {
            _mechanicsDataAccess.UpdateSystemGroupArraysUnitRelative(uniqueMechanicalId, unitsRelative, configuration);
        }

        /// <summary>
        /// Looks up every loudspeaker id in the system group and gives them all the same vertical
        /// angle.
        /// </summary>
        public void UpdateArrayVAngle(string systemGroupId, double vAngle)
        {
            List<string> systemGroupArrayIds = _arraySystemsService.Value.GetLoudspeakerIdsInSystemGroup(systemGroupId);
            UpdateSpeakerVAngle(systemGroupId, vAngle, systemGroupArrayIds);
        }

        /// <summary>
        /// Writes the angle on the listed loudspeakers, then on the mechanical input of each
        /// distinct mechanical id in the group; ToHashSet makes sure a shared mechanical id is
        /// written only once.
        /// </summary>
        public void UpdateSpeakerVAngle(string systemGroupId, double vAngle, List<string> systemGroupArrayIds)
        {
            _mechanicsDataAccess.UpdateSpeakerVAngle(systemGroupId, systemGroupArrayIds, vAngle);

            var uniqueMechanicalIds = GetUniqueMechanicalIdsOfSystemGroup(systemGroupId).ToHashSet();
            foreach (var uniqueMechanicalId in uniqueMechanicalIds)
            {
                MechanicalUnitConfig mechanicalUnitConfig = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
                _mechanicsDataAccess.UpdateVAngleInMechanicalUnitsInputToME(mechanicalUnitConfig, vAngle);
            }
        }

        /// <summary>
        /// Single-array form of the second step above; it writes nothing when no mechanical unit
        /// with an array frame exists.
        /// </summary>
        public void UpdateVAngleInMechanicalUnit(string uniqueMechanicalId, double arrayVAngle)
        {
            MechanicalUnitConfig mechanicalUnitConfig = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
            if (mechanicalUnitConfig is not null)
            {
                _mechanicsDataAccess.UpdateVAngleInMechanicalUnitsInputToME(mechanicalUnitConfig, arrayVAngle);
            }
        }

        /// <summary>
        /// Returns an empty ArrayPanelInfo for a null or empty id. Otherwise it fills the
        /// configuration as both string and enum, and fills PanelInfo only for suspended or
        /// ground-stack configurations; every other configuration gets null PanelInfo.
        /// </summary>
        public ArrayPanelInfo GetArrayPanelInformation(string systemGroupArrayId)
        {
            ArrayPanelInfo arrayPanelInfo = new();

            if (!string.IsNullOrEmpty(systemGroupArrayId))
            {
                LoudSpeakerDTO arrayIdDetails = _mechanicsDataAccess.GetLoudspeaker(systemGroupArrayId);
                string configuration = _mechanicsDataAccess.GetSystemGroup(arrayIdDetails.SystemGroupId).Configuration;

                arrayPanelInfo.Config = configuration;
                // Turns the stored configuration description back into the Configuration enum
                // value.
                arrayPanelInfo.Configuration = Utilities.EnumHelper.GetValueFromDescription<Configuration>(configuration);

                if (_predictionAccousticsAPIs.IsSuspendedSystem(configuration) || configuration.Equals(Utilities.EnumHelper.GetEnumDescription(Configuration.GroundStackArray)))
                {
                    arrayPanelInfo.PanelInfo = GetPanelInfoOfSuspendedOrGroundStackArray(arrayIdDetails.UniqueMechanicalId, configuration);
                }
                else
                {
                    arrayPanelInfo.PanelInfo = null;
                }
            }

            return arrayPanelInfo;
        }
        public void UpdateFrameUnits(string assetId, List<MechanicalUnitOutput> frameUnits)
        {
            _mechanicsDataAccess.UpdateFrameUnits(assetId, frameUnits);
        }

        /// <summary>
        /// Stores the last entry of suspensionPoints as the front point and the first as the rear
        /// point, then re-runs the engine for all arrays in the same group. [2, 5] stores front 5
        /// and rear 2, and a one-element list stores the same value twice. An empty list or any
        /// thrown error is logged and returns Failure.
        /// </summary>
        public Status UpdateSuspensionPointsTransaction(string systemGroupArrayId, List<int?> suspensionPoints)
        {
            Status result = Status.Failure;
            try
            {
                string uniqueMechanicalId = GetUniqueMechanicalId(systemGroupArrayId);
                MechanicalUnitConfig unitConfig = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
                if (unitConfig is not null)
                {
                    _mechanicsDataAccess.UpdateSuspensionPointsInMechanicalUnit(uniqueMechanicalId, unitConfig.MechanicalUnitId, suspensionPoints.Last(), suspensionPoints[0]);
                }

                IEnumerable<string> linkedSystemGroupArrayIds = _arraySystemsService.Value.GetAllSameGroupArrayIds(systemGroupArrayId);
                // The default KeyValuePair has a null key, so this run is never treated as
                // viewpoint-only or as a switch to single point.
                Status incomingStatus = FetchAndUpdateMEData(linkedSystemGroupArrayIds, systemGroupArrayId, uniqueMechanicalId, new KeyValuePair<string, string>());
                if (incomingStatus.IsSuccess())
                {
                    result = Status.Success;
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }

            return result;
        }

        /// <summary>
        /// Adds readable context to the global error tray. Errors whose id starts with "a_" get a
        /// header of the group name and loudspeaker name. For all other errors, each detail's
        /// comma-separated plane ids are replaced by their tag names with duplicates removed, as
        /// "In tagA, tagB". The list is then sorted by header.
        /// </summary>
        public List<GlobalErrorsDTO> GetGlobalErrorTray(string projectId)
        {
            List<GlobalErrorsDTO> uniqueErrors = null;
            // Caches group names within this call, so each system group name is looked up only
            // once however many errors share it.
            Dictionary<string, string> systemGroupLavelsAlreadyFetched = new();

            List<GlobalErrorsDTO> errorsInSGArrays = GlobalErrorTray.GetGlobalErrorTray(GetMeasuringUnitType());
            foreach (var eachItem in errorsInSGArrays)
            {
                if (eachItem.ErrorId.StartsWith("a_"))
                {
                    LoudSpeakerDTO loudSpeakerInfo = _mechanicsDataAccess.GetLoudspeaker(eachItem.ErrorId);
                    if (loudSpeakerInfo is not null)
                    {
                        if (!systemGroupLavelsAlreadyFetched.ContainsKey(loudSpeakerInfo.SystemGroupId))
                        {
                            systemGroupLavelsAlreadyFetched[loudSpeakerInfo.SystemGroupId] = _arraySystemsService.Value.GetSystemGroupNameFromId(loudSpeakerInfo.SystemGroupId);
                        }
                        eachItem.ErrorHeader = systemGroupLavelsAlreadyFetched[loudSpeakerInfo.SystemGroupId] + HIERARCHY_SEPARATOR + loudSpeakerInfo.SystemGroupLoudSpeakerName;
                    }
                }
                else
                {
                    foreach (var item in eachItem.ErrorDetails)
                    {
                        HashSet<string> tags = new HashSet<string>();

                        // Split(",") keeps any spaces around the ids, and each piece is passed as
                        // it stands to GetTagNameFromPlaneId.
                        var initialTags = item.displayMessage.Split(",");

                        foreach (var tag in initialTags)
                        {
                            tags.Add(_tagsService.GetTagNameFromPlaneId(tag));
                        }

                        item.displayMessage = "In " + string.Join(", ", tags);
                    }
                }
            }
            // OrderBy keeps the original order for equal headers, and errors with a null header
            // sort ahead of the others.
            uniqueErrors = errorsInSGArrays.OrderBy(eachItem => eachItem.ErrorHeader).ToList();
            return uniqueErrors;
        }

        /// <summary>
        /// For each mechanical id in the system group, stores default frame options for its
        /// configuration and copies the frame's RC500 flag into the engine's OtherDetails. Arrays
        /// that are neither MELDAVEL nor ground stack also get their pick point stored.
        /// </summary>
        public void AddArrayFrameOptions(SystemGroupDTO systemGroup)
        {
            bool isMeldavel = _predictionAccousticsAPIs.IsDistributedSubwooferSystem(systemGroup.Configuration);
            bool isGroundStackArray = _predictionAccousticsAPIs.IsGroundStackArray(systemGroup.Configuration);

            foreach (var mechanicalDataItem in systemGroup.MechanicalData)
            {
                string uniqueMechanicalId = mechanicalDataItem.Key;
                ArrayFrameOptionsDTO frameOptions = GetLoudSpeakerFrameOptions(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration, uniqueMechanicalId);
                _mechanicsDataAccess.AddArrayFrameOptionsToDB(frameOptions);

                if (mechanicalDataItem.Value.OtherDetails is not null)
                {
                    mechanicalDataItem.Value.OtherDetails.IsRC500Compatible = frameOptions.IsRC500Compatible;

                    // Only SinglePoint counts here; SinglePointLow frames leave WithinWeightLimit
                    // unchanged.
                    bool isSinglePoint = frameOptions.SuspensionPoints == ArrayFrameSuspensionType.SinglePoint;
                    if (isSinglePoint && frameOptions.IsRC500Compatible)
                    {
                        // The comparison is strict, so a TotalWeight of exactly 500 sets
                        // WithinWeightLimit to false.
                        mechanicalDataItem.Value.OtherDetails.WithinWeightLimit = mechanicalDataItem.Value.OtherDetails.TotalWeight < 500f;
                    }
                }

                if (!isMeldavel && !isGroundStackArray)
                {
                    UpdatePickPointFromMEOutput(uniqueMechanicalId, mechanicalDataItem.Value.OtherDetails);
                }
            }
        }

        /// <summary>
        /// Checks suspended first, then ground stack, then point source. A configuration that
        /// matches none of them gets a new DTO with only UniqueMechanicalId set.
        /// </summary>
        private ArrayFrameOptionsDTO GetLoudSpeakerFrameOptions(string loudSpeakerSystemId, string configuration, string uniqueMechanicalId)
        {
            ArrayFrameOptionsDTO arrayFrameOptions = new();
            if (_predictionAccousticsAPIs.IsSuspendedSystem(configuration))
            {
                arrayFrameOptions = GetSuspendedArrayDefaultFrameOptions(loudSpeakerSystemId, configuration);
            }
            else if (_predictionAccousticsAPIs.IsGroundStackArray(configuration))
            {
                arrayFrameOptions = GetGSArrayDefaultFrameOptions(loudSpeakerSystemId, configuration);
            }
            else if (_predictionAccousticsAPIs.IsPointSourceSystem(configuration))
            {
                arrayFrameOptions = GetPointSourceFrameOptions(loudSpeakerSystemId);
            }

            arrayFrameOptions.UniqueMechanicalId = uniqueMechanicalId;
            return arrayFrameOptions;
        }

        /// <summary>
        /// Defaults for a point-source system: standard cable weight, the default suspension type,
        /// its frame name, the bottom frame type and the pullback flag. IsRC500Compatible is false
        /// when there is no default frame.
        /// </summary>
        private ArrayFrameOptionsDTO GetPointSourceFrameOptions(string arrayId)
        {
            ArrayFrameOptionsDTO arrayFrameOptions = new();
            PointSource pointSource = _predictionAccousticsAPIs.GetPointSourceSystem(arrayId);
            arrayFrameOptions.CableWeight = PredictionConstants.DefaultCableWeight;
            arrayFrameOptions.SuspensionPoints = pointSource.DefaultSuspensionType;
            arrayFrameOptions.ArrayFrameType = pointSource.GetDefaultArrayFrameName(pointSource.DefaultSuspensionType);
            arrayFrameOptions.PullbackFrame = pointSource.GetArrayFramePropertyDefault(pointSource.GetDefaultArrayFrame(), ArrayFrameOptionType.BottomFrameType);
            string pullback = pointSource.GetArrayFramePropertyDefault(pointSource.GetDefaultArrayFrame(), ArrayFrameOptionType.PullBack);
            // An empty pullback default means false; any other text goes through
            // Convert.ToBoolean, which throws unless it reads as true or false.
            arrayFrameOptions.Pullback = !string.IsNullOrEmpty(pullback) && Convert.ToBoolean(pullback);
            ArrayFrame? arrayFrame = pointSource.GetDefaultArrayFrame();
            arrayFrameOptions.IsRC500Compatible = arrayFrame is not null && arrayFrame.RC500Compatible;
            return arrayFrameOptions;
        }

        /// <summary>
        /// Ground-stack defaults set only MakeType; all other fields keep their DTO defaults.
        /// </summary>
        private ArrayFrameOptionsDTO GetGSArrayDefaultFrameOptions(string arrayId, string configuration)
        {
            ArrayFrameOptionsDTO arrayFrameOptions = new();
            GroundStackArray groundStackArray = _predictionAccousticsAPIs.GetDefaultGroundStackArray(arrayId: arrayId, configuration: configuration);
            arrayFrameOptions.MakeType = (int)groundStackArray.ArrayMake;
            return arrayFrameOptions;
        }

        /// <summary>
        /// Suspended defaults add mode and make to the same frame fields as the point-source case,
        /// all taken from the catalog's default suspended array.
        /// </summary>
        private ArrayFrameOptionsDTO GetSuspendedArrayDefaultFrameOptions(string arrayId, string configuration)
        {
            ArrayFrameOptionsDTO arrayFrameOptions = new();
            SuspendedArray suspendedArray = _predictionAccousticsAPIs.GetDefaultSuspendedArray(arrayId: arrayId, configuration: configuration);
            arrayFrameOptions.CableWeight = PredictionConstants.DefaultCableWeight;
            arrayFrameOptions.SuspensionMode = (int)suspendedArray.ArrayMode;
            arrayFrameOptions.MakeType = (int)suspendedArray.ArrayMake;
            arrayFrameOptions.SuspensionPoints = suspendedArray.DefaultSuspensionType;
            arrayFrameOptions.ArrayFrameType = suspendedArray.GetDefaultArrayFrameName(suspendedArray.DefaultSuspensionType);
            arrayFrameOptions.PullbackFrame = suspendedArray.GetArrayFramePropertyDefault(suspendedArray.GetDefaultArrayFrame(), ArrayFrameOptionType.BottomFrameType);
            string pullback = suspendedArray.GetArrayFramePropertyDefault(suspendedArray.GetDefaultArrayFrame(), ArrayFrameOptionType.PullBack);
            arrayFrameOptions.Pullback = !string.IsNullOrEmpty(pullback) && Convert.ToBoolean(pullback);
            arrayFrameOptions.IsRC500Compatible = suspendedArray.GetDefaultArrayFrame().RC500Compatible;
            return arrayFrameOptions;
        }

        /// <summary>
        /// Loads the mechanical configuration's acoustic units for the mechanical id and builds the
        /// type-to-name map from them.
        /// </summary>
        public Dictionary<string, string> GetUniqueAcousticUnitType(string uniqueMechanicalId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            List<AcousticUnitModel> acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechanicalId);
            return GetUniqueAcousticUnitType(arrayAcousticUnits, acousticUnits);
        }

        /// <summary>
        /// Keeps one name per acoustic unit type: the name of the first input unit, in list order,
        /// whose product is in the array catalog. Two different products of type Subwoofer give one
        /// entry named after the first. Units whose product is not in the catalog are skipped. Keys
        /// are the enum descriptions, the form the catalog lookups expect.
        /// </summary>
        private static Dictionary<string, string> GetUniqueAcousticUnitType(List<ArrayAcousticUnit> arrayAcousticUnits, List<AcousticUnitModel> acousticInputs)
        {
            Dictionary<AcousticUnitType, string> backendResponse = new();

            foreach (var units in acousticInputs)
            {
                ArrayAcousticUnit arrayAcousticUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(units.ProductId));
                if (arrayAcousticUnit is not null && !backendResponse.ContainsKey(arrayAcousticUnit.AcousticUnitType))
                {
                    backendResponse.Add(arrayAcousticUnit.AcousticUnitType, arrayAcousticUnit.AcousticUnitName);
                }
            }

            Dictionary<string, string> uniqueTypes = new();

            foreach (var keyValuePair in backendResponse)
            {
                uniqueTypes.Add(Utilities.EnumHelper.GetEnumDescription(keyValuePair.Key), keyValuePair.Value);
            }
            return uniqueTypes;
        }

        /// <summary>
        /// Applies a base plate chosen by name (value) to one mechanical unit. The plate is looked
        /// up under the name of the unit's parent speaker, then among the first dependents group if
        /// that fails. Its extension bar location, position, count and frame orientation are stored
        /// on that unit. An unknown name stores nothing.
        /// </summary>
        public void HandleBasePlateOptionChange(string uniqueMechanicalId, string sgrrayId, string mechanicalUnitId, string value)
        {
            Dictionary<string, string> propertyToBeUpdated = new();
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(sgrrayId);
            string configuration = systemGroup.Configuration;

            GroundStackArray groundStackArray = GetGroundStackArray(uniqueMechanicalId, systemGroup.LoudSpeakerSystemId, configuration);

            MechanicalUnitsInputToME mechanicalUnitInput = _arraySystemsService.Value.GetMechanicalUnitInputToME(uniqueMechanicalId, mechanicalUnitId);
            // A mechanical unit with no stored input gives a null parent product, which is passed
            // as it is to the name lookup.
            string speakerProductId = mechanicalUnitInput?.ParentProductId;
            string speakerName = _predictionAccousticsAPIs.GetAcousticUnitName(systemGroup.LoudSpeakerSystemId, configuration, speakerProductId);
            BasePlate selectedBasePlate = groundStackArray.GetBasePlate(speakerName, value);
            GetBaseplateFromDependents(value, groundStackArray, ref selectedBasePlate);

            if (selectedBasePlate is not null)
            {
                string extensionBarLocation = groundStackArray.GetArrayFramePropertyDefault(selectedBasePlate, ArrayFrameOptionType.ExtensionBarLocation);
                string extensionBarPosition = groundStackArray.GetArrayFramePropertyDefault(selectedBasePlate, ArrayFrameOptionType.ExtensionBarPosition);
                string frameOrientation = groundStackArray.GetArrayFramePropertyDefault(selectedBasePlate, ArrayFrameOptionType.ArrayFrameOrientation);
                int extensionBarCount = selectedBasePlate.ExtBarCount;

                propertyToBeUpdated.Add("extensionBarLocation", extensionBarLocation);
                propertyToBeUpdated.Add("extensionBarPosition", extensionBarPosition);
                propertyToBeUpdated.Add("extBarCount", extensionBarCount.ToString());
                propertyToBeUpdated.Add("frameOrientation", frameOrientation);

                _mechanicsDataAccess.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, mechanicalUnitId, propertyToBeUpdated);
            }
        }

        /// <summary>
        /// Only used when the direct lookup found nothing and the array has dependents; it matches
        /// by BasePlateName within the first dependents group only.
        /// </summary>
        private static void GetBaseplateFromDependents(string value, GroundStackArray groundStackArray, ref BasePlate basePlate)
        {
            if (basePlate is null && groundStackArray.DependentBasePlates is not null)
            {
                List<BasePlate> bPs = groundStackArray.DependentBasePlates.Dependents.Values.FirstOrDefault()?.Values.ToList();
                basePlate = bPs.FirstOrDefault(x => x.BasePlateName.Equals(value));
            }
        }

        /// <summary>
        /// Builds the type-to-name map for this mechanical id first, because the ground-stack
        /// definition returned depends on which unit types the array holds.
        /// </summary>
        public GroundStackArray GetGroundStackArray(string uniqueMechanicalId, string arrayId, string configuration)
        {
            List<ArrayAcousticUnit> arrayAcousticUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
            Dictionary<string, string> uniqueAcousticUnitType = GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
            return _predictionAccousticsAPIs.GetGroundStackArray(arrayId, configuration, uniqueAcousticUnitType);
        }

        /// <summary>
        /// Suspended counterpart of GetGroundStackArray, with the suspension mode passed through.
        /// </summary>
        public SuspendedArray GetSuspendedArray(string uniqueMechanicalId, string arrayId, string configuration, int suspensionMode)
        {
            List<ArrayAcousticUnit> arrayAcousticUnits = _predictionAccousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, configuration);
            Dictionary<string, string> uniqueAcousticUnitType = GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);
            return _predictionAccousticsAPIs.GetSuspendedArray(arrayId, configuration, suspensionMode: suspensionMode, uniqueAcousticUnitType);
        }

        /// <summary>
        /// Matches a mechanical unit config to a catalog base plate. It finds the parent speaker's
        /// name, matches on both ExtBarCount and product id, and falls back to the first dependents
        /// group. The result is null when the config is null or nothing matches.
        /// </summary>
        public BasePlate GetBasePlate(string uniqueMechanicalId, string configuration, string loudSpeakerSystemId, GroundStackArray groundStackArray, MechanicalUnitConfig mechanicalUnitConfig)
        {
            BasePlate basePlate = null;
            if (mechanicalUnitConfig is not null)
            {
                MechanicalUnitsInputToME mechanicalUnitInput = _arraySystemsService.Value.GetMechanicalUnitInputToME(uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId);
                string speakerName = _predictionAccousticsAPIs.GetAcousticUnitName(loudSpeakerSystemId, configuration, mechanicalUnitInput.ParentProductId);

                // If the speaker is the caster subwoofer of a caster-supported unit, base plates
                // are looked up under the array's Subwoofer unit name.
                var selectedIdenticalSpeaker = groundStackArray.AcousticUnits.FirstOrDefault(x => x.Value.IsCasterSupported && x.Value.CasterSubwoofer.AcousticUnitName.Equals(speakerName));
                // With no match, FirstOrDefault returns the default pair, whose Key is null, and
                // the name stays as it was.
                if (selectedIdenticalSpeaker.Key is not null)
                {
                    speakerName = groundStackArray.AcousticUnits.FirstOrDefault(x => x.Value.AcousticUnitType.Equals(AcousticUnitType.Subwoofer)).Value.AcousticUnitName;
                }

                List<BasePlate> basePlates = groundStackArray.GetBasePlates(speakerName);

                foreach (var bp in basePlates)
                {
                    if (bp.ExtBarCount == mechanicalUnitConfig.ExtBarCount && bp.BasePlateID.Equals(mechanicalUnitInput.ProductId))
                    {
                        basePlate = bp;
                        break;
                    }
                }

                if (basePlate is null)
                {
                    basePlates = groundStackArray.DependentBasePlates.Dependents.Values.First().Values.ToList();
                    foreach (var bp in basePlates)
                    {
                        if (bp.ExtBarCount == mechanicalUnitConfig.ExtBarCount && bp.BasePlateID.Equals(mechanicalUnitInput.ProductId))
                        {
                            basePlate = bp;
                            break;
                        }
                    }
                }
            }
            return basePlate;
        }

        public MechanicalUnitConfig GetMechanicalUnitWithArrayFrame(string uniqueMechanicalId)
        {
            return GetMechanicalUnitWithArrayFrameFromLocal(uniqueMechanicalId);
        }

        /// <summary>
        /// With exactly one config, that config is returned whatever its ExtBarCount. Otherwise the
        /// first config with ExtBarCount above zero is returned, or null when there is none, an
        /// empty list included.
        /// </summary>
        public MechanicalUnitConfig GetMechanicalUnitWithArrayFrameFromLocal(string uniqueMechanicalId)
        {
            MechanicalUnitConfig mechanicalUnitConfig = null;
            List<MechanicalUnitConfig> mechCollection = _arraySystemsService.Value.GetMechanicalUnitConfig(uniqueMechanicalId);
            if (mechCollection.Count == 1)
            {
                mechanicalUnitConfig = mechCollection.FirstOrDefault();
            }
            else
            {
                foreach (var mechConfig in mechCollection)
                {
                    if (mechConfig.ExtBarCount > 0)
                    {
                        mechanicalUnitConfig = mechConfig;
                        break;
                    }
                }
            }
            return mechanicalUnitConfig;
        }

        /// <summary>
        /// The range depends on the mechanical unit's product and its extension bar count; the
        /// product id is null when no input is stored.
        /// </summary>
        public Tuple<float, float> GetAnglesRangeForGroundStack(MechanicalUnitConfig mechanicalUnitConfig)
        {
            string productId = _arraySystemsService.Value.GetMechanicalUnitInputToME(mechanicalUnitConfig.UniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId)?.ProductId;
            return _mechanical.GetAnglesRangeForGroundStack(productId, mechanicalUnitConfig.ExtBarCount);
        }

        /// <summary>
        /// Stores the bottom position from the given unit relative, then recomputes center
        /// positions for the whole system group, since one array's change moves the group center.
        /// </summary>
        private void UpdateArrayBottomPositions(string sgArrayId, UnitRelativeResponseDTO unitRelativeResponseDTO)
        {
            if (unitRelativeResponseDTO is not null)
            {
                _mechanicsDataAccess.UpdateArrayBottomPositions(sgArrayId, unitRelativeResponseDTO);
                string systemGroupId = _arraySystemsService.Value.GetSGIdUsingSystemGroupArrayId(sgArrayId);
                _arraySystemsService.Value.UpdateCenterPositions(systemGroupId);
            }
        }

        /// <summary>
        /// Top-position counterpart used for MELDAVEL and ground-stack arrays, followed by the same
        /// center recomputation.
        /// </summary>
        private void UpdateArrayTopPositions(string sgArrayId, LoudSpeakerRelativePosition speakerRelativePosition)
        {
            if (speakerRelativePosition is not null)
            {
                _mechanicsDataAccess.UpdateArrayTopPositions(sgArrayId, speakerRelativePosition);
                string systemGroupId = _arraySystemsService.Value.GetSGIdUsingSystemGroupArrayId(sgArrayId);
                _arraySystemsService.Value.UpdateCenterPositions(systemGroupId);
            }
        }

        /// <summary>
        /// Resolves configuration flags from the stored system group and asks the engine for fresh
        /// data. Whether angle suggestions are needed and whether the change switches to single
        /// point both come from the changed property. A null result returns Failure and writes
        /// nothing. Otherwise the error tray is copied to the linked arrays before the data is
        /// written back.
        /// </summary>
        public Status FetchAndUpdateMEData(IEnumerable<string> linkedSystemGroupArrayIds, string systemGroupArrayId, string uniqueMechanicalId, KeyValuePair<string, string> property, bool anglesUpdated = false, bool isAddArray = false)
        {
            Status result = Status.Success;
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayId);
            string configuration = systemGroup.Configuration;
            bool isMeldavel = _predictionAccousticsAPIs.IsDistributedSubwooferSystem(configuration);
            bool isGroundStack = _predictionAccousticsAPIs.IsGroundStackArray(configuration);
            bool isAngleSuggestionNeededFromME = IsAngleSuggestionNeededFromME(property, uniqueMechanicalId);
            bool isSwitchingToSinglePoint = IsSwitchingToSinglePoint(property);
            MechanicalData mechanicalData = _mechanical.GetDataFromME(systemGroupArrayId, isAngleSuggestionNeededFromME, configuration, systemGroup.LoudSpeakerSystemId, uniqueMechanicalId, isSwitchingToSinglePoint, anglesUpdated, isAddArray);
            if (mechanicalData is not null)
            {
                CopyGlobalErrorTrayForLinkedArrayIds(linkedSystemGroupArrayIds, systemGroupArrayId);

                // For MELDAVEL arrays, these property keys only change viewpoints, so the rest of the
                // output is not written back.
                if (IsOnlyViewPointsUpdateRequired(property, isMeldavel))
                {
                    Common.MELDAVEL.ViewPoints.AddOrUpdate(systemGroupArrayId, mechanicalData.OtherDetails.ViewPoints);
                }
                else
                {
                    UpdateOutputFromME(systemGroupArrayId, uniqueMechanicalId, mechanicalData, isMeldavel, isGroundStack, configuration);
                    // The full update runs once for the source array; after that only positions
                    // are written for each linked id, all from the same engine result.
                    foreach (var arrayId in linkedSystemGroupArrayIds.ToList())
                    {
                        HandleArrayPositionUpdate(arrayId, mechanicalData, isMeldavel, isGroundStack);
                    }
                }
            }
            else
            {
                result = Status.Failure;
            }
            return result;
        }

        /// <summary>
        /// Same flow as the overload above, but the caller supplies configuration, array id and
        /// catalog units. Array inputs are built here from the stored frame options, and no system
        /// group lookup is made.
        /// </summary>
        public Status FetchAndUpdateMEData(IEnumerable<string> linkedSystemGroupArrayIds, string loudSpeakerId, string uniqueMechanicalId, KeyValuePair<string, string> property, string arrayId, string configuration, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            Status result = Status.Success;

            bool isMeldavel = _predictionAccousticsAPIs.IsDistributedSubwooferSystem(configuration);
            bool isGroundStack = _predictionAccousticsAPIs.IsGroundStackArray(configuration);
            bool isAngleSuggestionNeededFromME = IsAngleSuggestionNeededFromME(property, uniqueMechanicalId);
            bool isSwitchingToSinglePoint = IsSwitchingToSinglePoint(property);
            ArrayFrameOptionsDTO arrayFrameOptions = GetArrayFrameOptions(uniqueMechanicalId);

            ArrayInputs arrayInput = _mechanical.GetArrayInputs(loudSpeakerId, configuration, arrayId, uniqueMechanicalId, false, false, arrayFrameOptions, isSwitchingToSinglePoint, false);
            MechanicalData mechanicalData = _mechanical.GetDataFromME(loudSpeakerId, isAngleSuggestionNeededFromME, configuration, arrayId, uniqueMechanicalId, arrayInput, arrayAcousticUnits);
            if (mechanicalData is not null)
            {
                CopyGlobalErrorTrayForLinkedArrayIds(linkedSystemGroupArrayIds, loudSpeakerId);

                if (IsOnlyViewPointsUpdateRequired(property, isMeldavel))
                {
                    Common.MELDAVEL.ViewPoints.AddOrUpdate(loudSpeakerId, mechanicalData.OtherDetails.ViewPoints);
                }
                else
                {
                    UpdateOutputFromME(loudSpeakerId, uniqueMechanicalId, mechanicalData, isMeldavel, isGroundStack, configuration);
                    foreach (var arrayIds in linkedSystemGroupArrayIds.ToList())
                    {
                        HandleArrayPositionUpdate(arrayIds, mechanicalData, isMeldavel, isGroundStack);
                    }
                }
            }
            else
            {
                result = Status.Failure;
            }
            return result;
        }

        /// <summary>
        /// True only for MELDAVEL arrays when the key is "totalArrays", "axisAlignmentTabSwitch" or
        /// "symmetryState", or contains "hAngle". A null key gives false.
        /// </summary>
        private bool IsOnlyViewPointsUpdateRequired(KeyValuePair<string, string> property, bool isMeldavel)
        {
            return isMeldavel && property.Key != null && (property.Key.Equals("totalArrays") || property.Key.Equals("axisAlignmentTabSwitch") ||
                                            property.Key.Equals("symmetryState") || property.Key.Contains("hAngle"));
        }

        /// <summary>
        /// Only a "suspensionPoint" key with a non-empty value counts. The value is read as a
        /// suspension type description, and SinglePoint or SinglePointLow gives true.
        /// </summary>
        private bool IsSwitchingToSinglePoint(KeyValuePair<string, string> property)
        {
            if (property.Key == "suspensionPoint" && !string.IsNullOrEmpty(property.Value))
            {
                ArrayFrameSuspensionType suspensionPoint = Utilities.EnumHelper.GetValueFromDescription<ArrayFrameSuspensionType>(property.Value);
                return suspensionPoint is ArrayFrameSuspensionType.SinglePoint || suspensionPoint is ArrayFrameSuspensionType.SinglePointLow;
            }
            return false;
        }

        private void CopyGlobalErrorTrayForLinkedArrayIds(IEnumerable<string> linkedSystemGroupArrayIds, string systemGroupArrayId)
        {
            List<string> linkedSGArrayIds = linkedSystemGroupArrayIds.ToList();
            // Works on a copy, so the caller's sequence is not changed; List.Remove drops only the
            // first occurrence of the source id.
            linkedSGArrayIds.Remove(systemGroupArrayId);

            //Needed, bcause each SGArray has its own ERROR TRAY, the global error tray below is passed for rest of the linked SGArrayIds
            foreach (var linkedArrayId in linkedSGArrayIds)
            {
                GlobalErrorTray.CopyAndUpdateMechanicalErrorTray(systemGroupArrayId, linkedArrayId);
            }
        }

        /// <summary>
        /// Asks the engine for new cabinet data for every linked loudspeaker at the new count and
        /// returns whether it accepted the change. When it does, the full count-change update runs
        /// once per distinct mechanical id, and every loudspeaker, including those sharing that id,
        /// gets a position update.
        /// </summary>
        public bool HandleCabinetCountUpdate(string systemGroupArrayId, List<string> linkedArrayIds, string newCabinetCount)
        {
            List<LoudSpeakerDTO> linkedSystemGroupArrayIds = GetCabinetsDataFromME(systemGroupArrayId, linkedArrayIds, newCabinetCount, out bool canHandleCabinetCountUpdate, out Dictionary<string, MechanicalData> mechanicalData);
            if (canHandleCabinetCountUpdate)
            {
                CopyGlobalErrorTrayForLinkedArrayIds(linkedArrayIds, systemGroupArrayId);

                // The configuration of the source array is used for all linked arrays.
                string configuration = _arraySystemsService.Value.GetConfiguration(systemGroupArrayId);
                bool isMeldavel = _predictionAccousticsAPIs.IsDistributedSubwooferSystem(configuration);
                bool isGroundStack = _predictionAccousticsAPIs.IsGroundStackArray(configuration);
                List<string> updatedUniqueMechanicalIds = new List<string>();
                foreach (var generatedLoudSpeakerId in linkedSystemGroupArrayIds)
                {
                    // The list of done mechanical ids stops shared mechanical data from being
                    // rewritten, and its gains remapped, more than once.
                    if (!updatedUniqueMechanicalIds.Contains(generatedLoudSpeakerId.UniqueMechanicalId) && mechanicalData.TryGetValue(generatedLoudSpeakerId.UniqueMechanicalId, out MechanicalData value))
                    {
                        UpdateDataOnCabinetCountChange(value, configuration, isMeldavel, isGroundStack, generatedLoudSpeakerId.GeneratedLoudSpeakerId);
                        HandleArrayPositionUpdate(generatedLoudSpeakerId.GeneratedLoudSpeakerId, value, isMeldavel, isGroundStack);
                        updatedUniqueMechanicalIds.Add(generatedLoudSpeakerId.UniqueMechanicalId);
                    }
                    else if (mechanicalData.TryGetValue(generatedLoudSpeakerId.UniqueMechanicalId, out MechanicalData value1))
                    {
                        HandleArrayPositionUpdate(generatedLoudSpeakerId.GeneratedLoudSpeakerId, value1, isMeldavel, isGroundStack);
                    }
                }
            }
            return canHandleCabinetCountUpdate;
        }

        /// <summary>
        /// Looks up the mechanical id again from the loudspeaker id and runs UpdateOutputFromME
        /// with the cabinet-count flag set.
        /// </summary>
        private void UpdateDataOnCabinetCountChange(MechanicalData mechanicalData, string configuration, bool isMeldavel, bool isGroundStack, string loudSpeakerId)
        {
            string uniqueMechanicalId = GetUniqueMechanicalId(loudSpeakerId);
            UpdateOutputFromME(loudSpeakerId, uniqueMechanicalId, mechanicalData, isMeldavel, isGroundStack, configuration, isCabinetCountUpdate: true);
        }

        /// <summary>
        /// Combines the changed property key with the stored suspension type and frame id, and
        /// leaves the decision to SbAngleSuggestionLogic.
        /// </summary>
        public bool IsAngleSuggestionNeededFromME(KeyValuePair<string, string> property, string uniqueMechanicalId)
        {
            ArrayFrameOptionsDTO frameOptions = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);

            string keyToCheck = property.Key;
            ArrayFrameSuspensionType suspensionType = frameOptions.SuspensionPoints;
            string arrayFrameId = frameOptions.ArrayFrameType;

            return SbAngleSuggestionLogic.IsAngleSuggestionNeededFromME(keyToCheck, suspensionType, arrayFrameId);
        }

        /// <summary>
        /// Pairs each linked loudspeaker id with its mechanical id and passes the list to the
        /// engine with the parsed count. Angle suggestion comes from the source array's frame
        /// options with no property key. Convert.ToInt32 throws on non-numeric text.
        /// </summary>
        private List<LoudSpeakerDTO> GetCabinetsDataFromME(string systemGroupArrayId, List<string> linkedSystemGroupArrayIds, string value, out bool canHandleCabinetCountUpdate, out Dictionary<string, MechanicalData> mechanicalData)
        {
            LoudSpeakerDTO loudSpeakerIdDetails = _mechanicsDataAccess.GetLoudspeaker(systemGroupArrayId);
            List<LoudSpeakerDTO> loudSpeakers = new List<LoudSpeakerDTO>();

            int cabinetCount = Convert.ToInt32(value);
            foreach (var generatedLoudSpeakerId in linkedSystemGroupArrayIds)
            {
                string uniqueMechanicalId = GetUniqueMechanicalId(generatedLoudSpeakerId);
                loudSpeakers.Add(new LoudSpeakerDTO { GeneratedLoudSpeakerId = generatedLoudSpeakerId, UniqueMechanicalId = uniqueMechanicalId });
            }

            var frameOptions = _mechanicsDataAccess.GetArrayFrameOptions(loudSpeakerIdDetails.UniqueMechanicalId);
            bool isAngleSuggestionNeededFromME = SbAngleSuggestionLogic.IsAngleSuggestionNeededFromME(frameOptions.SuspensionPoints, frameOptions.ArrayFrameType);
            canHandleCabinetCountUpdate = _mechanical.HandleCabinetsCountUpdate(loudSpeakers, cabinetCount, isAngleSuggestionNeededFromME, out mechanicalData);
            return loudSpeakers;
        }

        /// <summary>
        /// Returns a suspension point response only for Custom suspension or the A6A8Mf frame
        /// special case, and null otherwise. partialView is always created with acoustic rendering
        /// off; the special case then turns on both rendering and frame-changed.
        /// </summary>
        public SuspensionPointsResponseDTO GetSuspensionPointsResponseDTO(string systemGroupArrayId, out PartialViewUpdateDTO partialView)
        {
            partialView = new PartialViewUpdateDTO { AcousticRendering = false };

            string uniqueMechanicalId = GetUniqueMechanicalId(systemGroupArrayId);
            ArrayFrameOptionsDTO arrayFrameOptions = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            bool hasA6A8MfFrameSpecialCase = _mechanical.HasA6A8MfFrameSpecialCase(arrayFrameOptions.ArrayFrameType, arrayFrameOptions.SuspensionPoints, isSuspendedSystem: true);

            if (ArrayFrameSuspensionType.Custom == arrayFrameOptions.SuspensionPoints || hasA6A8MfFrameSpecialCase)
            {
                List<MechanicalUnitOutput> frameUnits = _mechanicsDataAccess.GetFrameUnitsMEOutput(uniqueMechanicalId);
                SuspensionPointsUpdateDTO suspensionPointsUpdateDTO = new()
                {
                    SystemGroupArrayId = systemGroupArrayId,
                    SystemGroupId = _mechanicsDataAccess.GetSystemGroupId(systemGroupArrayId),
                    FrameUnits = frameUnits
                };

                UpdatePartialView(hasA6A8MfFrameSpecialCase, partialView);

                // The topic key and status string are what the caller sends back with the stored
                // frame units.
                return new SuspensionPointsResponseDTO(suspensionPointsUpdateDTO,
                    "prediction.geometry.updatesuspensionpoint", "SUCCESS", $"{string.Empty}", partialView);
            }
            else
            {
                return null;
            }
        }

        private void UpdatePartialView(bool hasA6A8MfFrameSpecialCase, PartialViewUpdateDTO partialView)
        {
            if (hasA6A8MfFrameSpecialCase)
            {
                partialView.AcousticRendering = true;
                partialView.FrameChanged = true;
            }
        }

        /// <summary>
        /// Compares the set of distinct product ids now in the mechanical input with
        /// existingUniqueAcousticUnits, both ways. {A, B} against {A} differs; duplicates do not
        /// matter. Only a difference triggers a reset: full frame defaults for suspended systems,
        /// and only the make type otherwise.
        /// </summary>
        public void HandleMakeTypeChange(string uniqueMechanicalId, string systemGroupArrayId, Dictionary<string, string> uniqueAcousticUnitType, IEnumerable<string> existingUniqueAcousticUnits)
        {
            var uniqueProductIdList = _mechanicsDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId).Select(x => x.ProductId).Distinct();

            if (uniqueProductIdList.Except(existingUniqueAcousticUnits).Any() || existingUniqueAcousticUnits.Except(uniqueProductIdList).Any())
            {
                string systemGroupArrayConfig = _mechanicsDataAccess.GetSystemGroupForLoudSpeaker(systemGroupArrayId).Configuration;
                if (_predictionAccousticsAPIs.IsSuspendedSystem(systemGroupArrayConfig))
                {
                    HandleSuspendedArrayMakeTypeChange(systemGroupArrayId, uniqueMechanicalId, uniqueAcousticUnitType);
                    return;
                }
                HandleGSArrayMakeTypeChange(uniqueMechanicalId, uniqueAcousticUnitType);
            }
        }

        /// <summary>
        /// Resets a suspended array to the catalog defaults for its new make. It writes five frame
        /// option fields, four fields on the mechanical unit with the array frame, and the pullback
        /// flag. Last it writes the frame id, bar count and default suspension points.
        /// </summary>
        private void HandleSuspendedArrayMakeTypeChange(string systemGroupArrayId, string uniqueMechanicalId, Dictionary<string, string> uniqueAcousticUnitType)
        {
            ArrayMakeType arrayMake = _predictionAccousticsAPIs.GetArrayMakeType(uniqueAcousticUnitType.Keys.ToList());
            Dictionary<string, string> arrayFrameProperties = new();
            Dictionary<string, string> mechanicalUnitProperties = new();

            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayId);
            SuspendedArray suspendedArray = _predictionAccousticsAPIs.GetSuspendedArray(systemGroup.LoudSpeakerSystemId, systemGroup.Configuration, null, uniqueAcousticUnitType);

            arrayFrameProperties.Add("makeType", arrayMake.ToString());
            arrayFrameProperties.Add("suspensionPoint", suspendedArray.DefaultSuspensionType.ToString());
            arrayFrameProperties.Add("suspensionMode", suspendedArray.ArrayMode.ToString());
            arrayFrameProperties.Add("arrayFrameType", suspendedArray.GetDefaultArrayFrameName(suspendedArray.DefaultSuspensionType));
            arrayFrameProperties.Add("pullBackFrame", suspendedArray.GetArrayFramePropertyDefault(suspendedArray.GetDefaultArrayFrame(), ArrayFrameOptionType.BottomFrameType));

            mechanicalUnitProperties.Add("extensionBarLocation", suspendedArray.GetArrayFramePropertyDefault(suspendedArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarLocation));
            mechanicalUnitProperties.Add("extensionBarPosition", suspendedArray.GetArrayFramePropertyDefault(suspendedArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ExtensionBarPosition));
            mechanicalUnitProperties.Add("frameOrientation", suspendedArray.GetArrayFramePropertyDefault(suspendedArray.GetDefaultArrayFrame(), ArrayFrameOptionType.ArrayFrameOrientation));
            mechanicalUnitProperties.Add("extBarCount", Convert.ToString(suspendedArray.GetDefaultArrayFrame().ExtBarCount));

            string arrayFrameId = suspendedArray.GetDefaultArrayFrame().ArrayFrameID;
            int? frameBarCount = suspendedArray.GetDefaultArrayFrame().FrameBarCount;

            // Frame options are written first because UpdateDefaultSuspensionPoints, reached
            // through UpdateMechanicalInputToMe, reads the suspension type back from the frame
            // options table.
            BulkUpdateArrayFrameOptions(uniqueMechanicalId, arrayFrameProperties);
            BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, mechanicalUnitProperties);
            UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, suspendedArray.HasBottomFrame(suspendedArray.GetDefaultArrayFrame()));
            UpdateMechanicalInputToMe(uniqueMechanicalId, suspendedArray.DefaultSuspensionType, arrayFrameId, frameBarCount);
        }

        private void HandleGSArrayMakeTypeChange(string uniqueMechanicalId, Dictionary<string, string> uniqueAcousticUnitType)
        {
            ArrayMakeType arrayMake = _predictionAccousticsAPIs.GetArrayMakeType(uniqueAcousticUnitType.Keys.ToList());
            _mechanicsDataAccess.UpdateArrayFrameOptionsTable(uniqueMechanicalId, "makeType", arrayMake.ToString());
        }

        /// <summary>
        /// Writes one column at a time, one data access call per entry.
        /// </summary>
        public void BulkUpdateArrayFrameOptions(string uniqueMechanicalId, Dictionary<string, string> propertyUpdate)
        {
            foreach (var property in propertyUpdate)
            {
                _mechanicsDataAccess.UpdateArrayFrameOptionsTable(uniqueMechanicalId, property.Key, property.Value);
            }
        }

        /// <summary>
        /// Targets the mechanical unit with the array frame; when there is none the properties are
        /// dropped without an error.
        /// </summary>
        public void BulkUpdateMechanicalUnitConfigs(string uniqueMechanicalId, Dictionary<string, string> propertyUpdateFrameOption)
        {
            MechanicalUnitConfig mechanicalUnitConfig = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);

            if (mechanicalUnitConfig is not null)
            {
                _mechanicsDataAccess.BulkUpdateMechanicalUnitConfigs(uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId, propertyUpdateFrameOption);
            }
        }

        public void UpdateHasPullBackInArrayInputsMechanical(string uniqueMechanicalId, bool hasPullBack)
        {
            _mechanicsDataAccess.UpdateHasPullBackInArrayInputsMechanical(uniqueMechanicalId, hasPullBack);
        }

        /// <summary>
        /// Stores the frame id and bar count on the framed mechanical unit, then recomputes its
        /// default front and rear points; does nothing when no such unit exists.
        /// </summary>
        public void UpdateMechanicalInputToMe(string uniqueMechanicalId, ArrayFrameSuspensionType arrayFrameSuspensionType, string arrayFrameId, int? frameBarCount)
        {
            MechanicalUnitConfig mechanicalUnitConfig = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);
            if (mechanicalUnitConfig is not null)
            {
                UpdateArrayFrameIdInMechanicalUnitTable(uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId, arrayFrameId, frameBarCount);
                UpdateDefaultSuspensionPoints(uniqueMechanicalId);
            }
        }

        private void UpdateArrayFrameIdInMechanicalUnitTable(string uniqueMechanicalId, string mechanicalUnitId, string arrayFrameId, int? frameBarCount)
        {
            _mechanicsDataAccess.UpdateArrayFrameIdInMechanicalUnitTable(uniqueMechanicalId, mechanicalUnitId, arrayFrameId, frameBarCount);
        }

        /// <summary>
        /// Reads the stored suspension type, asks IMechanical for that type's suspension points,
        /// and stores the front and rear values on the framed mechanical unit.
        /// </summary>
        public void UpdateDefaultSuspensionPoints(string uniqueMechanicalId)
        {
            ArrayFrameOptionsDTO frameOptions = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
            var suspensionType = frameOptions.SuspensionPoints;
            MechanicalUnitConfig mechanicalUnitConfig = GetMechanicalUnitWithArrayFrame(uniqueMechanicalId);

            if (mechanicalUnitConfig is not null)
            {
                List<SuspensionPoints> suspensionPoints = _mechanical.GetSuspensionPointsForArrayFrame(suspensionType);
                GetSuspensionPoints(suspensionPoints, out int? frontPoint, out int? rearPoint);
                _mechanicsDataAccess.UpdateSuspensionPointsInMechanicalUnit(uniqueMechanicalId, mechanicalUnitConfig.MechanicalUnitId, frontPoint, rearPoint);
            }
        }

        /// <summary>
        /// Walks the list with exact type checks, so subclasses of the two labels are not matched.
        /// Later entries override earlier ones, and any other point type clears both. [Front 2,
        /// Rear 4] gives 2 and 4; [Front 2, other] gives null and null; a null list gives null and
        /// null.
        /// </summary>
        private void GetSuspensionPoints(List<SuspensionPoints> suspensionPoints, out int? frontPoint, out int? rearPoint)
        {
            rearPoint = frontPoint = null;
            if (suspensionPoints == null)
            {
                return;
            }
            foreach (var point in suspensionPoints)
            {
                if (point.GetType() == typeof(FrontPointLabel))
                {
                    frontPoint = (point as FrontPointLabel).Front;
                }
                else if (point.GetType() == typeof(RearPointLabel))
                {
                    rearPoint = (point as RearPointLabel).Rear;
                }
                else
                {
                    rearPoint = frontPoint = null;
                }
            }
        }

        public void CopyAndUpdateRiggingData(string uniqueMechIdToCopy, string uniqueMechIdToPaste)
        {
            _mechanical.CopyAndUpdateFrameDetailsME(uniqueMechIdToCopy, uniqueMechIdToPaste);
        }
        /// <summary>
        /// A null list is passed as it is to ClearFrameDetailsME.
        /// </summary>
        public void ClearFrameDetailsME(List<string> uniqueMechanicalId = null)
        {
            _mechanical.ClearFrameDetailsME(uniqueMechanicalId);
        }
        public FrameDetailsME GetFrameDetailsME(string uniqueMechanicalId)
        {
            return _mechanical.GetFrameDetailsME(uniqueMechanicalId);
        }

        /// <summary>
        /// MELDAVEL groups get their length from ArrayInfoCalc using the first and last loudspeaker
        /// ids. Others use array statistics: one mechanical id gives its own width, and two give
        /// half of each. Widths 1.2 and 0.8 give 0.6 + 0.4 = 1.0. The sequence must not be empty.
        /// </summary>
        public float GetWidthForLengthProperty(IEnumerable<LoudSpeakerDTOBase> systemGroupArrays)
        {
            var firstArray = systemGroupArrays.First();

            if (IsMeldavel(firstArray.GeneratedLoudSpeakerId))
            {
                return Common.ArrayInfoCalc.GetSumOfLeftHalfAndRightHalf(firstArray.GeneratedLoudSpeakerId, systemGroupArrays.LastOrDefault().GeneratedLoudSpeakerId);
            }

            return GetWidthForLengthProperty(firstArray.UniqueMechanicalId, systemGroupArrays?.LastOrDefault()?.UniqueMechanicalId);
        }

        private float GetWidthForLengthProperty(string firstArrayIdUniqueMechanicalId, string lastArrayIdUniqueMechanicalId)
        {
            OtherDetails firstArray = _mechanicsDataAccess.GetArrayStatistics(firstArrayIdUniqueMechanicalId);

            if (firstArrayIdUniqueMechanicalId == lastArrayIdUniqueMechanicalId)
            {
                return firstArray.Width;
            }

            OtherDetails lastArray = _mechanicsDataAccess.GetArrayStatistics(lastArrayIdUniqueMechanicalId);
            return firstArray.Width / 2 + lastArray.Width / 2;
        }

        /// <summary>
        /// Only DistributedSubwooferArray configurations have viewpoints to clone, and the other
        /// configurations do nothing.
        /// </summary>
        public void CopyViewPointsForNewArray(string generatedLoudSpeakerId, string linkedSystemGroupArrayId, int configuration)
        {
            if (configuration.Equals((int)Configuration.DistributedSubwooferArray))
            {
                Common.MELDAVEL.ViewPoints.CloneViewPointsFromArrayId(generatedLoudSpeakerId, linkedSystemGroupArrayId);
            }
        }

        /// <summary>
        /// Returns the stored array statistics wrapped in a response, or null when there are none.
        /// </summary>
        public OtherDetailsResponseDTO GetOtherDetails(string systemGroupArrayId)
        {
            string uniqueMechanicalId = GetUniqueMechanicalId(systemGroupArrayId);
            OtherDetails otherDetails = _mechanicsDataAccess.GetArrayStatistics(uniqueMechanicalId);

            if (otherDetails is not null)
            {
                ArrayFrameOptionsDTO arrFrameOptions = _mechanicsDataAccess.GetArrayFrameOptions(uniqueMechanicalId);
                CommonSgfEnums.ModeType suspensionMode = (CommonSgfEnums.ModeType)arrFrameOptions.SuspensionMode;

                // MinPullBackLoad is kept only in Compression mode and is set to -1 otherwise; the
                // loaded object is changed before it is returned.
                otherDetails.MinPullBackLoad = suspensionMode.Equals(CommonSgfEnums.ModeType.Compression) ? otherDetails.MinPullBackLoad : -1;
                return new(systemGroupArrayId, otherDetails, "prediction.geometry.otherdetails", "SUCCESS", "");
            }
            return null;
        }

        public string GetUniqueMechanicalId(string generatedLoudSpeakerId)
        {
            return _mechanicsDataAccess.GetUniqueMechIdUsingLoudspeakerId(generatedLoudSpeakerId);
        }

        public List<string> GetUniqueMechanicalIdsOfSystemGroup(string systemGroupId)
        {
            return _mechanicsDataAccess.GetUniqueMechanicalIdsOfSystemGroup(systemGroupId);
        }

        public bool IsMeldavel(string systemGroupArrayId)
        {
            return _arraySystemsService.Value.IsMeldavel(systemGroupArrayId);
        }

        /// <summary>
        /// Wraps the single id in a list for the bulk delete method.
        /// </summary>
        public void DeleteMechanicalData(string currentUniqueMechanicalId)
        {
            _arraySystemsService.Value.DeleteMechanicalData(new List<string> { currentUniqueMechanicalId });
        }

        public string GetFirstArrayIdFromUniqueMechId(string currentUniqueMechanicalId)
        {
            return _mechanicsDataAccess.GetFirstLoudspeakerIdFromUniqueMechId(currentUniqueMechanicalId);
        }

        /// <summary>
        /// Collects data for the other arrays in the same group, leaving out the given one; returns
        /// null when no other array remains.
        /// </summary>
        public ArrayDataInfo GetArrayDataForIdenticalArrays(string systemGroupArrayId)
        {
            ArrayDataInfo arrayData = null;
            List<string> linkedArrayIds = _arraySystemsService.Value.GetAllSameGroupArrayIds(systemGroupArrayId);
            linkedArrayIds.Remove(systemGroupArrayId);

            if (linkedArrayIds.Count > 0)
            {
                arrayData = _arraySystemsService.Value.GetArraysData(linkedArrayIds);
            }

            return arrayData;
        }

        public Configuration GetConfigurationEnum(string arrayId)
        {
            return _mechanicsDataAccess.GetConfigurationEnum(arrayId);
        }

        public List<UnitsRelativeAcoustics> GetUnitRelativesAcoustics(string uniqueMechanicalId)
        {
            return _mechanicsDataAccess.GetUnitRelativesAcoustics(uniqueMechanicalId);
        }

        /// <summary>
        /// Fetches rigging data from the engine, keeps only its acoustic unit relatives, pairs them
        /// with the stored ones to build CG group lines, and packages both with the mechanical id
        /// in a FrontViewCGDTO.
        /// </summary>
        public FrontViewCGDTO GetRiggingManualDataFromME(string systemGroupArrayId)
        {
            string uniqueMechanicalId = GetUniqueMechanicalId(systemGroupArrayId);
            SystemGroupDTO systemGroup = _loudspeakersDataAccess.GetSystemGroupWithSystemGroupIdOrLoudspeakerId(systemGroupArrayId);
            string configuration = systemGroup.Configuration;
            MechanicalData mechanicalData = _mechanical.GetRiggingManualDataFromME(systemGroupArrayId, false, configuration, systemGroup.LoudSpeakerSystemId, uniqueMechanicalId);
            List<UnitRelativeResponseDTO> acousticUnits = mechanicalData.UnitsRelativeDTO.Where(x => x.UnitType.Equals((int)UnitType.Acoustic)).ToList();

            List<UnitsRelativeAcoustics> unitRelative = _mechanicsDataAccess.GetUnitRelativesAcoustics(uniqueMechanicalId);
            // OtherDetails is read without a check, so the rigging result must include it.
            float width = mechanicalData.OtherDetails.Width;
            bool hasCustomCircuit = _arraySystemsService.Value.HasCustomCircuitGrouping(uniqueMechanicalId);
            List<KeyValuePair<Point3DModel, Point3DModel>> points = GetCGLinesData(acousticUnits, unitRelative, width, hasCustomCircuit);

            ArrayDataInfo arrayData = new ArrayDataInfo
            {
                LoudSpeakerDTO = new List<LoudSpeakerDTO> { new LoudSpeakerDTO { UniqueMechanicalId = uniqueMechanicalId } }
            };
            arrayData.MechanicalData.Add(uniqueMechanicalId, mechanicalData);

            return new FrontViewCGDTO
            {
                ArrayData = arrayData,
                Points = points
            };
        }

        /// <summary>
        /// Collects front view data per id. A null or empty list returns an empty map, an id that
        /// throws is logged and left out, and a repeated id overwrites its earlier entry.
        /// </summary>
        public Dictionary<string, FrontViewCGDTO> GetMultipleFrontViewData(List<string> systemGroupArrayIds)
        {
            var frontViewDataDict = new Dictionary<string, FrontViewCGDTO>();

            if (systemGroupArrayIds == null || systemGroupArrayIds.Count == 0)
                return frontViewDataDict;

            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                try
                {
                    var frontViewData = GetRiggingManualDataFromME(systemGroupArrayId);
                    frontViewDataDict[systemGroupArrayId] = frontViewData;
                }
                catch (Exception ex)
                {
                    // Log error but continue with other array IDs
                    PredictionLogger.Error(ex, $"Error fetching front view data for array {systemGroupArrayId}");
                }
            }

            return frontViewDataDict;
        }

        /// <summary>
        /// Draws CG group brackets. Response units are first paired with stored unit relatives by
        /// index. For each Cgroup with more than one unit, in ascending key order, a short
        /// horizontal tick is drawn left of each unit's acoustic center, and the tick ends are then
        /// joined one by one. The ticks are the caller's line segments.
        /// </summary>
        private List<KeyValuePair<Point3DModel, Point3DModel>> GetCGLinesData(List<UnitRelativeResponseDTO> acousticUnits, List<UnitsRelativeAcoustics> unitRelative, float width, bool hasCustomCircuit)
        {
            for (int i = 0; i < acousticUnits.Count; i++)
            {
                // Index pairing assumes both lists share order and unitRelative is at least as
                // long as acousticUnits.
                acousticUnits[i].UnitRelativeId = unitRelative[i].Id;
            }

            double xOffset = 0.1;
            double increaseValue = 0.2;
            List<KeyValuePair<Point3DModel, Point3DModel>> points = new List<KeyValuePair<Point3DModel, Point3DModel>>();
            IEnumerable<IGrouping<int, UnitsRelativeAcoustics>> groups = unitRelative.GroupBy(x => x.Cgroup).OrderBy(x => x.Key);
            List<Point3DModel> mergedPoint = new List<Point3DModel>();
            foreach (var group in groups)
            {
                if (group.Count() > 1)
                {
                    foreach (var item in group)
                    {
                        var unitRelativeResponse = acousticUnits.First(x => x.UnitRelativeId.Equals(item.Id));
                        // X is shifted to be measured from the array center. With center X 0.5 and
                        // width 1.0 it becomes 0.0, point1 sits at -0.1 and point2 at -0.3.
                        float acousticalCenterX = (unitRelativeResponse.AcousticalCenterX - width / 2).Value;

                        var point1 = new Point3DModel { X = (float)(acousticalCenterX - xOffset), Z = (float)unitRelativeResponse.AcousticalCenterZ };
                        var point2 = new Point3DModel { X = (float)(point1.X - increaseValue), Z = (float)unitRelativeResponse.AcousticalCenterZ };
                        mergedPoint.Add(point2);

                        points.Add(new KeyValuePair<Point3DModel, Point3DModel>(point1, point2));
                    }

                    // Joins consecutive tick ends in the group's order, so a group of three units
                    // gets two connecting segments.
                    for (int i = 0; i < mergedPoint.Count - 1; i++)
                    {
                        points.Add(new KeyValuePair<Point3DModel, Point3DModel>(mergedPoint[i], mergedPoint[i + 1]));
                    }
                    // Cleared so that the joining segments never run from one group into the next.
                    mergedPoint.Clear();

                    // After a custom group whose positions have a gap, the ticks for later groups
                    // get 0.1 longer: 0.2 becomes 0.3 and point2 moves to -0.4 in the example
                    // above.
                    increaseValue = hasCustomCircuit && HasCustomCGAndUnitsNotInSequence(hasCustomCircuit, group) ? increaseValue + xOffset : increaseValue;
                }
            }

            return points;
        }

        /// <summary>
        /// Checks neighbouring entries in the group's enumeration order. Positions 1, 2, 4 have a
        /// gap and give true; 1, 2, 3 give false. The result is true only when hasCustomCircuit is
        /// also set.
        /// </summary>
        private bool HasCustomCGAndUnitsNotInSequence(bool hasCustomCircuit, IGrouping<int, UnitsRelativeAcoustics> group)
        {
            bool itemsNotInSequence = false;
            for (int i = 1; i < group.Count(); i++)
            {
                if (group.ElementAt(i).Position - group.ElementAt(i - 1).Position > 1)
                {
                    itemsNotInSequence = true;
                    break;
                }
            }
            return hasCustomCircuit && itemsNotInSequence;
        }

        /// <summary>
        /// Groups the impacted loudspeaker ids by mechanical id, mapping each mechanical id to all
        /// loudspeakers that share it. An id already covered by an earlier group is skipped. If one
        /// mechanical id's loudspeakers are exactly the impacted set, that single pair is returned
        /// at once.
        /// </summary>
        public Dictionary<string, IEnumerable<string>> GetUniqueMechIdArrayIdsPairs(List<string> impactedSystemGroupArrayIds)
        {
            var arrayIds = new Dictionary<string, IEnumerable<string>>();
            var linkedArrays = new List<string>();
            foreach (var arrayId in impactedSystemGroupArrayIds)
            {
                if (!linkedArrays.Contains(arrayId))
                {
                    var uniqueMechanicalId = GetUniqueMechanicalId(arrayId);
                    var loudSpeakerIds = _mechanicsDataAccess.GetLoudspeakerIdsWithSameUniqueMechId(uniqueMechanicalId);
                    arrayIds.Add(uniqueMechanicalId, loudSpeakerIds);
                    // Both sides are sorted by the same PadNumbers key, so the comparison ignores
                    // the order in which the ids were given.
                    if (impactedSystemGroupArrayIds.OrderBy(x => Utilities.HelperMethods.PadNumbers(x)).SequenceEqual(loudSpeakerIds.OrderBy(x => Utilities.HelperMethods.PadNumbers(x))))
                    {
                        return arrayIds;
                    }
                    linkedArrays.AddRange(loudSpeakerIds);
                }
            }

            return arrayIds;
        }

        /// <summary>
        /// Passes the raw pullback value to data access without parsing it.
        /// </summary>
        public void UpdatePullBackInArrayFrameOptions(string uniqueMechanicalId, string value)
        {
            _mechanicsDataAccess.UpdatePullBackInArrayFrameOptions(uniqueMechanicalId, value);
        }
    }
}
