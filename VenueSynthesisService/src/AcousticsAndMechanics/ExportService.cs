/*
 * Builds the export outputs for the venue's loudspeaker systems: an SGF object for the visible
 * system groups, DXF and EASE GLL exports through the mechanical layer, an XLD loudspeaker list
 * written beside the GLL files, and a .gcf text file. GetSgf puts the visible system groups in the
 * order of the loudspeaker store's linked list of group ids and loads each group's arrays. For
 * every array it combines stored positions, environment settings, per-unit geometry, mapped
 * speaker types and presets, and adds filters when the configuration supports DSP. The DXF and
 * EASE exports first map each array id to a unique mechanical id and pass both lists in the same
 * order. The XLD step runs only after a successful GLL export and leaves out the system and
 * configuration pairs that the GLL export reported as failed.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SGF;
using PredictionDTO.Ucf;
using PredictionDTO.ArrayTemplate;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System.Text;
using PredictionPDFExport;
using PredictionDTO;
using VenueSynthesisService.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.AppData;
using VenueSynthesisDataAccess.Interfaces.Venue;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.AcousticsDTO;
using Utilities;
using PredictionMechanicalConfiguration;
using PredictionSnapshots;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    /// Keeps no state besides the injected services and three constant keys, so every call reads
    /// the current contents of the data-access layers.
    /// </summary>
    public class ExportService : IExportService
    {
        private readonly IArrayLoaderDataAccess _arrayLoaderDataAccess;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IAcousticsExport _acousticsExport;
        private readonly IProjectSettingsDataAccess _projectSettingsData;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly IMechanical _mechanical;
        private readonly IMechanicsService _mechanicsService;
        private readonly IVSVenueDataAccess _venueData;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;

        private const string HUMIDITY = "Humidity";
        private const string TEMPERATURE = "Temperature";
        /// <summary>
        /// First dot-separated segment of every SRX class name that UpdateClassName builds.
        /// </summary>
        private const string DRADETIA = "dradetia";

        public ExportService(IArrayLoaderDataAccess arrayLoaderDataAccess, ILoudspeakersDataAccess loudspeakersDataAccess, IAcousticsExport acousticsExport,
            IArraySystemsService arraySystemsService, ILoudSpeakerRule loudSpeakerRule, IMechanical mechanical, IMechanicsService mechanicsService, IProjectSettingsDataAccess projectSettingsData, IVSVenueDataAccess venueData,
            IPredictionAccousticsAPIs predictionAccousticsAPIs)
        {
            // Dependencies are stored as given with no null checks, so a missing service fails
            // only when a method that uses it runs.
            _arrayLoaderDataAccess = arrayLoaderDataAccess;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _acousticsExport = acousticsExport;
            _arraySystemsService = arraySystemsService;
            _loudSpeakerRule = loudSpeakerRule;
            _mechanical = mechanical;
            _mechanicsService = mechanicsService;
            _projectSettingsData = projectSettingsData;
            _venueData = venueData;
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
        }

        /// <summary>
        /// Gets acoustics supported export formats
        /// </summary>
        /// <returns>List of AcousticExportOptionsDTO</returns>
        public List<AcousticExportOptionsDTO> GetAcousticsSupportedExportFormats()
        {
            // Returns the list from the acoustics export service unchanged, with no filtering
            // here.
            return _acousticsExport.GetAcousticsSupportedExportFormats();
        }

        /// <summary>
        /// Creates the SGF data for the arrays
        /// </summary>
        /// <param name="productType">product type</param>
        /// <param name="arraysDTO">The arrays.</param>
        /// <param name="isMeldavel">Whether gain and delay are zeroed.</param>
        /// <returns>SGF DTO.</returns>
        private IList<SGFData> CreateSgfData(CommonSgfEnums.ProductType productType, NewAceArraysDto arraysDTO, bool isMeldavel)
        {
            // The output keeps the order of arraysDTO.Arrays, with one SGFData per array.
            IList<SGFData> sgfData = new List<SGFData>();
            foreach (var array in arraysDTO.Arrays)
            {
                // The configuration string is later matched against the Configuration enum
                // descriptions, and that match decides whether filters are exported for this
                // array.
                var strConfiguration = _arraySystemsService.GetConfiguration(array.Id);
                var sgf = GetSgfData(productType, array, isMeldavel);
                // Must run after GetSgfData because it sets Id, Name, environment and
                // amplification values on the object that call creates.
                FillSGFSpecificData(sgf, array.Id);
                // Filters are read only for DSP-capable configurations; for any other
                // configuration sgf.Filters keeps the value SGFData gives it on construction.
                if (_loudSpeakerRule.IsDspSupported(EnumHelper.GetValueFromDescription<Configuration>(strConfiguration)))
                {
                    GetFiltersData(array.Id, sgf);
                }
                sgfData.Add(sgf);
            }
            return sgfData;
        }

        /// <summary>
        /// Gets the SGF data for the required array
        /// </summary>
        /// <param name="productType">product type</param>
        /// <param name="arrayDto">The array.</param>
        /// <param name="isMeldavel">Whether gain and delay are zeroed.</param>
        /// <returns>SGF DTO.</returns>
        private SGFData GetSgfData(CommonSgfEnums.ProductType productType, NewACEArrayDTO arrayDto, bool isMeldavel)
        {
            // Both position lists are read below at indexes 0, 1 and 2 as X, Y and Z, so each must
            // hold at least three values or the indexing throws.
            var topArrayPositions = _loudspeakersDataAccess.GetArrayTopPositions(arrayDto.Id);
            var bottomArrayPositions = _loudspeakersDataAccess.GetArrayBottomPositions(arrayDto.Id);
            // When isMeldavel is true, only the array-level Gain and Delay are set to 0; the
            // per-unit gain and delay copied in GetUnitRelatives keep their entered values. Angles
            // come from the input side, and the mean position comes from the computed output.
            var data = new SGFData
            {
                UnitsRelatives = ConvertToUnitsRelativeExport(arrayDto, productType),
                Gain = isMeldavel ? 0d : arrayDto.AceInput.InputGain,
                Delay = isMeldavel ? 0d : arrayDto.AceInput.Predelay,
                DirectivityMethod = arrayDto.AceInput.DirectivityMethod,
                HAngle = arrayDto.AceInput.HAngle,
                VAngle = arrayDto.AceInput.VAngle,
                RAngle = arrayDto.AceInput.RollAngle,
                TopPosX = topArrayPositions[0],
                TopPosY = topArrayPositions[1],
                TopPosZ = topArrayPositions[2],
                BottomPosX = bottomArrayPositions[0],
                BottomPosY = bottomArrayPositions[1],
                BottomPosZ = bottomArrayPositions[2],
                MeanPosX = arrayDto.AceOutput.MeanPosX,
                MeanPosY = arrayDto.AceOutput.MeanPosy,
                MeanPosZ = arrayDto.AceOutput.MeanPosZ,
            };
            return data;
        }

        /// <summary>
        /// Converts to units relative export.
        /// </summary>
        /// <param name="arrayDTO">The array.</param>
        /// <param name="productType">The product type.</param>
        /// <returns>Units Relative Input Export</returns>
        private IList<UnitsRelativeInputExport> ConvertToUnitsRelativeExport(NewACEArrayDTO arrayDTO, CommonSgfEnums.ProductType productType)
        {
            List<UnitsRelativeInputExport> unitsRelativeInputExport = new();
            // The input unit list sets how many export entries are made; the computed output list
            // is read at the same index.
            var unitRelativesCount = arrayDTO.AceInput.UnitsRelatives.Count;
            bool isSrxProduct = productType.Equals(CommonSgfEnums.ProductType.SRX);

            for (int index = 0; index < unitRelativesCount; index++)
            {
                // An empty UnitsAce list leads to a blank output object, so every position field
                // takes its default. Otherwise UnitsAce must have at least as many entries as
                // UnitsRelatives, or the index throws.
                NewUnitsAceOutput unitAceOutput = arrayDTO.AceOutput.UnitsAce.Count == 0 ? new NewUnitsAceOutput() : arrayDTO.AceOutput.UnitsAce[index];
                UnitsRelativeInputExport unitsRelativeExport = GetUnitRelatives(arrayDTO.AceInput.UnitsRelatives[index], unitAceOutput);
                UpdateClassName(unitsRelativeExport, isSrxProduct);
                UpdateSpeakerType(unitsRelativeExport);
                // UpdatePreset reads the preset string from the input unit, not from the export
                // copy, and writes the result into the export record's Preset object.
                UpdatePreset(unitsRelativeExport, arrayDTO.AceInput.UnitsRelatives[index], arrayDTO.AceInput.ArrayType);
                unitsRelativeInputExport.Add(unitsRelativeExport);
            }
            return unitsRelativeInputExport;
        }

        private static UnitsRelativeInputExport GetUnitRelatives(UnitsRelativeInput unitsRelativeInput, NewUnitsAceOutput unitsAceOutput)
        {
            // Flattens one unit into a single export record. Type, rear flag, id, gain, delay,
            // group and modes come from the input. Bottom position, acoustical center, aim, top
            // and left vectors come from the computed output, and RollAngle maps to RAngle.
            UnitsRelativeInputExport unitsRelativeInputExport = new();

            unitsRelativeInputExport.Type = unitsRelativeInput.Type;
            unitsRelativeInputExport.IsRear = unitsRelativeInput.IsRear;
            unitsRelativeInputExport.Id = unitsRelativeInput.Id;
            unitsRelativeInputExport.Gain = unitsRelativeInput.Gain;
            unitsRelativeInputExport.Delay = unitsRelativeInput.Delay;
            unitsRelativeInputExport.Cgroup = unitsRelativeInput.Cgroup;
            // Both modes are stored as strings through Convert.ToString, so the export record
            // holds text rather than the source values.
            unitsRelativeInputExport.CGMode = Convert.ToString(unitsRelativeInput.CGMode);
            unitsRelativeInputExport.AmplificationMode = Convert.ToString(unitsRelativeInput.AmplificationMode);
            unitsRelativeInputExport.HAngle = unitsRelativeInput.HAngle;
            unitsRelativeInputExport.VAngle = unitsRelativeInput.VAngle;
            unitsRelativeInputExport.RAngle = unitsRelativeInput.RollAngle;
            unitsRelativeInputExport.BottomSpkPosX = unitsAceOutput.BottomSpkPosX;
            unitsRelativeInputExport.BottomSpkPosY = unitsAceOutput.BottomSpkPosY;
            unitsRelativeInputExport.BottomSpkPosZ = unitsAceOutput.BottomSpkPosZ;
            unitsRelativeInputExport.AcousticalCenterX = unitsAceOutput.AcousticalCenterX;
            unitsRelativeInputExport.AcousticalCenterY = unitsAceOutput.AcousticalCenterY;
            unitsRelativeInputExport.AcousticalCenterZ = unitsAceOutput.AcousticalCenterZ;
            unitsRelativeInputExport.AimX = unitsAceOutput.AimX;
            unitsRelativeInputExport.AimY = unitsAceOutput.AimY;
            unitsRelativeInputExport.AimZ = unitsAceOutput.AimZ;
            unitsRelativeInputExport.TopX = unitsAceOutput.TopX;
            unitsRelativeInputExport.TopY = unitsAceOutput.TopY;
            unitsRelativeInputExport.TopZ = unitsAceOutput.TopZ;
            unitsRelativeInputExport.LeftX = unitsAceOutput.LeftX;
            unitsRelativeInputExport.LeftY = unitsAceOutput.LeftY;
            unitsRelativeInputExport.LeftZ = unitsAceOutput.LeftZ;
            return unitsRelativeInputExport;
        }

        /// <summary>
        /// Update the SpeakerType for Units Relative
        /// </summary>
        /// <param name="unitsRelative">The unit relative</param>
        private void UpdateSpeakerType(UnitsRelativeInputExport unitsRelative)
        {
            // A type that is not in the map keeps its original value.
            if (SpeakerTypeMapSGF.GetSpeakerTypeMap().TryGetValue(unitsRelative.Type, out var exportType))
            {
                unitsRelative.Type = exportType;
            }
        }

        /// <summary>Updates the SpeakerType for Units Relative</summary> 
        /// <param name="unitsRelative">The Units relative.</param> 
        /// <param name="unit">Unit Relative</param> 
        /// <param name="arrayType">Type of the array.</param>
        private void UpdatePreset(UnitsRelativeInputExport unitsRelative, UnitsRelativeInput unit, CommonSgfEnums.ArrayType arrayType)
        {
            // Each of the three fields starts with a default that stays in place unless a preset
            // substring below matches.
            string crossOver = CommonSgfEnums.Crossover.FOH_80.ToString();
            string presetType = CommonSgfEnums.PresetType.SW_5_18.ToString();
            string dependency = CommonSgfEnums.SpeakerType.Array.ToString();
            // The checks run in order, so a preset containing both "60" and "80" gets SYN_60; a
            // preset with neither gets FOH_80 again.
            if (unit.Preset.Contains("60"))
            {
                crossOver = CommonSgfEnums.Crossover.SYN_60.ToString();
            }
            else if (unit.Preset.Contains("80"))
            {
                crossOver = CommonSgfEnums.Crossover.SYN_80.ToString();
            }
            else
            {
                crossOver = CommonSgfEnums.Crossover.FOH_80.ToString();
            }

            // Special use case for FRS_5_18 where PresetType should be FRS_5_18 in SGF
            if (arrayType.Equals(CommonSgfEnums.ArrayType.SuspendedSubwooferArray))
            {
                presetType = CommonSgfEnums.PresetType.FRS_5_18.ToString();

                //if preset contains MON, preset type should be FRS_5_18_MON else FRS_5_18
                if (unit.Preset.Contains("MON"))
                {
                    presetType = CommonSgfEnums.PresetType.FRS_5_18_MON.ToString();
                }
            }
            else
            {
                // In this first chain the first matching substring wins, so "SA" beats "FL" and
                // the LT counts; with no match presetType stays SW_5_18.
                if (unit.Preset.Contains("SA"))
                {
                    presetType = CommonSgfEnums.PresetType.SW_5_18_CBT.ToString();
                }
                else if (unit.Preset.Contains("FL"))
                {
                    presetType = CommonSgfEnums.PresetType.FRS_5_18.ToString();
                }
                else if (unit.Preset.Contains("1x_2W_LT"))
                {
                    presetType = CommonSgfEnums.PresetType.SW_1X_115HP.ToString();
                }
                else if (unit.Preset.Contains("2x_2W_LT"))
                {
                    presetType = CommonSgfEnums.PresetType.SW_2X_115HP.ToString();
                }
                else if (unit.Preset.Contains("3x_2W_LT"))
                {
                    presetType = CommonSgfEnums.PresetType.SW_3X_115HP.ToString();
                }

                // This is a separate chain, so an ST match overrides anything set above. For
                // example, a preset containing both "SA" and "2x_2W_ST" ends as SW_2X_115, not
                // SW_5_18_CBT.
                if (unit.Preset.Contains("1x_2W_ST"))
                {
                    presetType = CommonSgfEnums.PresetType.SW_1X_115.ToString();
                }
                else if (unit.Preset.Contains("2x_2W_ST"))
                {
                    presetType = CommonSgfEnums.PresetType.SW_2X_115.ToString();
                }
                else if (unit.Preset.Contains("3x_2W_ST"))
                {
                    presetType = CommonSgfEnums.PresetType.SW_3X_115.ToString();
                }
            }

            // Dependency stays Array unless a marker matches; "_928_" is checked first, so a
            // preset holding both markers gets Main2W_219.
            if (unit.Preset.Contains("_928_"))
            {
                dependency = CommonSgfEnums.SpeakerType.Main2W_219.ToString();
            }
            else if (unit.Preset.Contains("_932LA_"))
            {
                dependency = CommonSgfEnums.SpeakerType.Main2W_319.ToString();
            }

            // Only the properties of Preset are assigned, so the export record's Preset object
            // must already exist when this runs.
            unitsRelative.Preset.CrossOver = crossOver;
            unitsRelative.Preset.Type = presetType;
            unitsRelative.Preset.Dependency = dependency;
        }

        /// <summary>
        /// Updates the Class Name for the json download
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <param name="isSrxProduct">if set to <c>true</c> [is SRX product].</param>
        private void UpdateClassName(UnitsRelativeInputExport unit, bool isSrxProduct)
        {
            if (isSrxProduct)
            {
                // Type must contain at least one '_', or indexing strArray[1] throws. For example,
                // "Ab_Cd_Ef" becomes "dradetia.ab.cd" and the third part is ignored. This runs
                // before UpdateSpeakerType, so the class name comes from the unmapped type.
                var strArray = unit.Type.Split('_');
                unit.ClassName = string.Join('.', DRADETIA, Convert.ToString(strArray[0]).ToLower(), Convert.ToString(strArray[1]).ToLower());
            }
        }

        /// <summary>
        /// Gets the filters data.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <param name="sgf">The SGF.</param>
        private void GetFiltersData(string systemGroupArrayId, SGFData sgf)
        {
            // Only the Filters member of the loaded result is used, and the conversion replaces
            // any filters already on sgf.
            var filters = _arrayLoaderDataAccess.ConsiderMasterBypassAndGetFiltersData(systemGroupArrayId).Filters;
            sgf.Filters = ConvertToSGFFilters(filters);
        }

        /// <summary>
        /// Converts to SGF filters.
        /// </summary>
        /// <param name="filters">The filters.</param>
        /// <returns>Filter Export</returns>
        private FiltersExport ConvertToSGFFilters(Filters filters)
        {
            // Array size compensation is copied field by field. Atmospheric absorption, and each
            // circuit group's throw-distance filter, are wrapped in FilterForExport.
            return new FiltersExport
            {
                ArraySizeCompensation = new ArraySizeCompensation
                {
                    DbValue = filters.ArraySizeCompensation.DbValue,
                    IsEnabled = filters.ArraySizeCompensation.IsEnabled,
                },
                AtmosphericAbsorptionCompensation = new FilterForExport(filters.AtmosphericAbsorptionCompensation),
                CircuitGroup = ConvertToSgfCircuitGroup(filters.CircuitGroup)
            };
        }

        /// <summary>
        /// Convert the UCF CircuitGroup to SGF CircuitGroup
        /// </summary>
        /// <param name="circuitGroup">The Ucf CircuitGroup.</param>
        /// <returns>Circuit Group Export</returns>
        private IList<CircuitGroupExport> ConvertToSgfCircuitGroup(IList<CircuitGroup> circuitGroup)
        {
            IList<CircuitGroupExport> circuitGroupExport = new List<CircuitGroupExport>();
            foreach (var cg in circuitGroup)
            {
                // Adds one export entry per circuit group in input order. The group Id is
                // converted with Convert.ToInt32, and each group's user filter list is converted
                // on its own.
                circuitGroupExport.Add(new CircuitGroupExport()
                {
                    Id = Convert.ToInt32(cg.Id),
                    Name = cg.Name,
                    ThrowDistanceCompensation = new FilterForExport(cg.ThrowDistanceCompensation),
                    User = ConvertToUserFiltersForExport(cg.User)
                });
            }
            return circuitGroupExport;
        }

        /// <summary>
        /// Method to convert different filter type of in SGF file.
        /// This because for SGF file, user filter will neglect coefficient and will have type and value paramer
        /// </summary>
        /// <param name="user">Filter from UCF file.</param>
        /// <returns>User filter to be added in SGF file.</returns>
        private List<FilterForExport> ConvertToUserFiltersForExport(List<PredictionDTO.Ucf.Filter> user)
        {
            // Keeps the order and count of the input filters; an empty input gives an empty list.
            List<FilterForExport> userFiltersExport = new List<FilterForExport>();
            foreach (var filter in user)
            {
                userFiltersExport.Add(new FilterForExport(filter));
            }
            return userFiltersExport;
        }

        /// <summary>
        /// Fills the SGF specific data.
        /// </summary>
        /// <param name="sgf">The SGF.</param>
        private void FillSGFSpecificData(SGFData sgf, string loudspeakerId)
        {
            // The SGF Id is the value GetGuidForArray returns, not the array id passed in; Name is
            // looked up by the same array id.
            sgf.Id = _loudspeakersDataAccess.GetGuidForArray(loudspeakerId);
            sgf.Name = _arrayLoaderDataAccess.GetSystemGroupArrayName(loudspeakerId);
            // Humidity and temperature are the project's current environment settings, read again
            // for each array, so all arrays in one export normally carry the same values.
            sgf.Humidity = Convert.ToDouble(_projectSettingsData.getCurrentEnvironmentSetting(HUMIDITY));
            sgf.Temperature = Convert.ToDouble(_projectSettingsData.getCurrentEnvironmentSetting(TEMPERATURE));
            sgf.AmplificationType = Convert.ToString(_arrayLoaderDataAccess.GetAmplificationType(loudspeakerId));
            sgf.SubwooferOrientation = _arrayLoaderDataAccess.GetPositionOrientation(loudspeakerId);
            sgf.SpeakersInArray = _arrayLoaderDataAccess.GetNoOfSpeakers(loudspeakerId);
        }

        /// <summary>
        /// Gets the SGF file. 
        /// </summary>
        /// <returns>SGF DTO.</returns>
        public SGF GetSgf()
        {
            // Maps each visible system group id to the ids of its arrays.
            var systemGroupArrayDict = _arrayLoaderDataAccess.GetArraysFromVisibleSystemGroups();
            // Rebuilds the mapping in the creation order kept by the loudspeaker store; a visible
            // group missing from that stored id list drops out here.
            var systemGrpsDictOrderedBySystemGrpCreatedOrder = GetSystemGroupsInOrder(systemGroupArrayDict);
            var sgf = new PredictionDTO.SGF.SGF();

            // Spat is a special geometry so lets get it first then sort the sgf
            sgf.SpatAxis = GetSpat();

            foreach (var systemGroupArray in systemGrpsDictOrderedBySystemGrpCreatedOrder)
            {
                // Loads the full array data for this group's array ids from the local store.
                var arrayDTO = _arrayLoaderDataAccess.GetArraysDataFromLocal(systemGroupArray.Value);

                // Group keys come from the reordered dictionary, so the SgfGroups list is filled
                // in creation order.
                var systemGroup = _arraySystemsService.GetSystemGroupDetailsForSGF(systemGroupArray.Key, out var isMeldavel);

                // The product type of the group drives the class name of every unit in it, and
                // isMeldavel decides whether array gain and delay are exported.
                IList<SGFData> listOfSgfData = CreateSgfData(systemGroup.ProductType, arrayDTO, isMeldavel);
                sgf.SgfGroups.Add(ConvertToSgfGroup(systemGroup, listOfSgfData));
            }

            // When no system group is visible, the result has only SpatAxis filled and no groups
            // added.
            return sgf;
        }

        private SpatAxis GetSpat()
        {
            // Since the list will always have one element, we can use FirstOrDefault method
            // to get the first element in the list.
            var spat = _venueData.GetSpecialGeometriesClone().FirstOrDefault().Value;
            // If the first entry's value is null, or the clone is empty so the default entry is
            // taken, the axis keeps its default coordinates.
            var spatAxis = new SpatAxis();
            if (spat != null)
            {
                spatAxis.X = spat.X;
                spatAxis.Y = spat.Y;
                spatAxis.Z = spat.Z;
                // Theta is taken from the geometry's horizontal angle.
                spatAxis.Theta = spat.HAngle;
            }
            return spatAxis;
        }

        private Dictionary<string, IEnumerable<string>> GetSystemGroupsInOrder(Dictionary<string, IEnumerable<string>> systemGroupArrayDict)
        {
            // The linked list holds system group ids in the order the groups were created.
            var systemGroupsIdLinkedList = _loudspeakersDataAccess.GetSystemGroupsIdLinkedList();
            // LINQ Intersect yields the distinct elements of the first sequence in that sequence's
            // order, so each id appears once and the Add below never meets a duplicate key.
            // Example: the list [C, A, B] with visible keys {A, C, D} yields C then A, and D is
            // dropped.
            var systemGroupsOrderedInCreatedOrder = systemGroupsIdLinkedList.Intersect(systemGroupArrayDict.Keys);
            var systemGroupsDictOrderedBySystemGroupCreatedOrder = new Dictionary<string, IEnumerable<string>>();
            foreach (var systemGroupId in systemGroupsOrderedInCreatedOrder)
            {
                systemGroupsDictOrderedBySystemGroupCreatedOrder.Add(systemGroupId, systemGroupArrayDict[systemGroupId]);
            }
            return systemGroupsDictOrderedBySystemGroupCreatedOrder;
        }

        /// <summary>
        /// Converts to SGF group.
        /// </summary>
        /// <param name="groupDetails">The group details.</param>
        /// <param name="listOfSgfData">The list of SGF data.</param>
        /// <returns>SGF group.</returns>
        private SGFGroups ConvertToSgfGroup(SgfGroupModel groupDetails, IList<SGFData> listOfSgfData)
        {
            // Symmetry and ProductType are converted with ToString. NoOfArrays comes from the
            // group's container count, not from the number of entries in listOfSgfData.
            return new SGFGroups
            {
                Id = groupDetails.Guid,
                Name = groupDetails.Name,
                Color = groupDetails.Color,
                Symmetry = groupDetails.Symmetry.ToString(),
                ProductType = groupDetails.ProductType.ToString(),
                NoOfArrays = groupDetails.NoOfContainers,
                Type = groupDetails.Type,
                Gain = groupDetails.Gain,
                Delay = groupDetails.Delay,
                SgfDataList = listOfSgfData
            };
        }

        /// <summary>
        /// Export for DXF file generation
        /// </summary>
        /// <param name="dxfExportRequestModel">DXF export request model.</param>
        /// <param name="systemGroupArrayIds">System group array ids.</param>
        /// <returns>True or False.</returns>
        private bool ExportToDXF(DxfExportRequestModel dxfExportRequestModel, List<string> systemGroupArrayIds)
        {
            // Builds one unique mechanical id per array id in the same order, so the two lists
            // passed on line up index by index.
            List<string> uniqueSystemIds = new();
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                uniqueSystemIds.Add(_mechanicsService.GetUniqueMechanicalId(systemGroupArrayId));
            }
            // The mechanical layer performs the DXF export and reports success as a bool; the
            // request model is passed through unchanged.
            var isDXFExport = _mechanical.GetDXFDataFromME(dxfExportRequestModel, uniqueSystemIds, systemGroupArrayIds);
            return isDXFExport;
        }

        /// <summary>
        /// Gets the system group array ids for the DXF Export
        /// </summary>
        /// <param name="exportAllGroups">True/False to export individual array or groups</param>
        /// <returns>The systemGroupArray List</returns>
        public List<string> GetSystemGroupArrayIdsToExportToDxf(bool exportAllGroups)
        {
            // To get different array ids based on various combination for enabling and disabling dropdown
            var systemGroupArray = exportAllGroups ? _loudspeakersDataAccess.GetAllSystemGroupArrayIds()
                                                   : _arrayLoaderDataAccess.GetArrayIdsFromVisibleSystemGroups();

            // True returns every system group array id; false returns only the array ids of
            // visible system groups.
            return systemGroupArray;
        }

        /// <summary>
        /// Export for EASE GLL file generation
        /// </summary>
        /// <param name="folderPath">Folder path.</param>
        /// <param name="projectName">Project name.</param>
        /// <param name="systemGroupArrayIds">System group array ids.</param>
        /// <param name="failedSystemIdAndConfiguration">Systems and configurations that failed to export.</param>
        /// <returns>True or False.</returns>
        private bool ExportToEaseGLL(string folderPath, string projectName, List<string> systemGroupArrayIds, out Dictionary<string, List<string>> failedSystemIdAndConfiguration)
        {
            // As in ExportToDXF, the mechanical ids line up index by index with
            // systemGroupArrayIds.
            List<string> uniqueSystemIds = new();
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                uniqueSystemIds.Add(_mechanicsService.GetUniqueMechanicalId(systemGroupArrayId));
            }

            // The mechanical layer fills failedSystemIdAndConfiguration, keyed by loudspeaker
            // system id with a list of configurations; EaseExport passes it on to the XLD step.
            var isEaseExport = _mechanical.ExportEaseGllDataFromME(folderPath, projectName, uniqueSystemIds, systemGroupArrayIds, out failedSystemIdAndConfiguration);
            return isEaseExport;
        }

        /// <summary>
        /// Gets the SystemGroupArrayIds to export ease gl
        /// </summary>
        /// <param name="exportAllGroups">True/False indicating whether to export single array or group</param>
        /// <returns>List of systemGroupArrayIds</returns>
        public List<string> GetSystemGroupArrayIdsToExportToEaseGLL(bool exportAllGroups)
        {
            // Ids are appended group by group in the dictionary's enumeration order, and the flag
            // decides how much of each group is added.
            var systemGroupArray = new List<string>();

            // True - ExportAllGroups true, means all System group where Export in EASE is enabled
            // False - ExportAllGroups false, means only the visible System groups
            // Boolean indicate whether to use this System Group or not
            // Gets Ids mapping even if export is not supported
            var systemGroupDictionary = exportAllGroups ? _loudspeakersDataAccess.GetValidSystemGroupIdsForEase()          // Returns all System Group Id with Boolean flag for all System groups, except true line and full stg params
                                                        : _arrayLoaderDataAccess.GetValidVisibleSystemGroupIdsForEase();  // Returns all System Group Id with Boolean flag for Visible System groups, except true line and full stg params

            foreach (var systemGroup in systemGroupDictionary)
            {
                // A true flag adds only the first half of the group's array ids, as the
                // loudspeaker rule chooses them; a false flag adds every loudspeaker id in the
                // group.
                if (systemGroup.Value)
                {
                    systemGroupArray.AddRange(_loudSpeakerRule.GetFirstHalfOfSystemGroupArrayIds(systemGroup.Key));
                }
                else
                {
                    systemGroupArray.AddRange(_loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroup.Key));
                }
            }

            return systemGroupArray;
        }

        /// <summary>
        /// Saves Snapshot file in given path
        /// </summary>
        /// <param name="filePath">File path to save file</param>
        /// <param name="gcf">Gcf data</param>
        /// <returns>Save Status as string</returns>
        public async Task<string> SaveFile(string filePath, string gcf)
        {
            string status;
            // The comparison is ordinal and case-sensitive, so a path ending in ".GCF" returns
            // FAILURE and nothing is written.
            if (Path.GetExtension(filePath).Equals(".gcf"))
            {
                status = "SUCCESS";
                // WriteAllTextAsync creates or overwrites the file; if the write throws, the
                // exception reaches the caller and no status is returned.
                await File.WriteAllTextAsync(filePath, gcf);
            }
            else
            {
                status = "FAILURE";
            }
            return status;
        }

        public bool DxfExport(DxfExportRequestModel dxfExportRequestModel, List<string> systemGroupArrayIds)
        {
            // Public entry point that returns the result of ExportToDXF unchanged.
            var isDxf = ExportToDXF(dxfExportRequestModel, systemGroupArrayIds);
            return isDxf;
        }

        public bool EaseExport(EaseExportRequestModel easeExportRequestModel, string projectName, List<string> systemGroupArrayIds, out Dictionary<string, List<string>> failedSystemIdAndConfiguration)
        {
            // The GLL export assigns failedSystemIdAndConfiguration before any XLD work, so the
            // caller gets it even when the XLD step is skipped.
            var isGll = ExportToEaseGLL(easeExportRequestModel.Path, projectName, systemGroupArrayIds, out failedSystemIdAndConfiguration);

            // The XLD file is attempted only when the GLL export succeeded and OnlyXGLC is false;
            // the return value reflects the GLL export alone.
            if (isGll && !easeExportRequestModel.OnlyXGLC)
            {
                ExportToXLD(easeExportRequestModel, projectName, failedSystemIdAndConfiguration);
            }
            return isGll;
        }
        private void ExportToXLD(EaseExportRequestModel easeExportRequestModel, string projectName, Dictionary<string, List<string>> failedSystemIdAndConfiguration)
        {
            List<LoudspeakerXLDData> loudspeakerXLDArray = new();
            // True when the request's ExportAllGroups is false; in that case groups whose IsHidden
            // is On are skipped below.
            bool isAllSystemsGroup = !easeExportRequestModel.ExportAllGroups;
            // Groups with the F15WithSubs configuration, or with either of the two listed
            // loudspeaker system ids, are never written to the XLD file.
            var systemGroupsList = _loudspeakersDataAccess.GetSystemGroups().Where(x => x.Value.Configuration != EnumHelper.GetEnumDescription(Configuration.F15WithSubs)
                                                                                    && x.Value.LoudSpeakerSystemId != "VTX_F12"
                                                                                    && x.Value.LoudSpeakerSystemId != "VTX_F15");
            foreach (var systemGroup in systemGroupsList)
            {
                var shouldExportFlag = isAllSystemsGroup ? systemGroup.Value.IsHidden != ButtonState.On : true;                            //it will export only visible systemGroups when 'ExportAllGroups' is false.

                // A group is also skipped when the GLL export recorded its configuration as failed
                // under its loudspeaker system id.
                if (failedSystemIdAndConfiguration.TryGetValue(systemGroup.Value.LoudSpeakerSystemId, out var failedConfiguration)
                        && failedConfiguration.Contains(systemGroup.Value.Configuration))
                {
                    shouldExportFlag = false;
                }

                if (shouldExportFlag)
                {
                    // The GLL model name is looked up once per group and shared by every array in
                    // it.
                    var speakerValue = _predictionAcousticsAPIs.GetGllModelName(systemGroup.Value.LoudSpeakerSystemId);
                    var systemGroupName = systemGroup.Value.SystemGroupName;

                    foreach (var array in systemGroup.Value.LoudSpeakerDTO)
                    {
                        // Each array gives one XLD entry, labelled "<group name>/<array name>".
                        var labelValue = systemGroupName + "/" + array.SystemGroupLoudSpeakerName;
                        var db1MValue = GetDb1mValueForXLD(array.InputGain);
                        var positionValue = GetPositionForXLD(systemGroup, array);

                        // VerHorRot joins the vertical, horizontal and roll angles. Vertical is
                        // the group's angle, and horizontal adds the array angle, the group
                        // orientation and 180 with no wrapping, so an array angle of 10 and an
                        // orientation of 30 give 220. Phase and watts are fixed at 0.
                        XLDFileInput loudspeakerDataValues = new()
                        {
                            LabelValue = labelValue,
                            PositionValue = positionValue,
                            VerHorRotValue = $"{systemGroup.Value.SystemGroupVAngle},{array.LoudSpeakerAiming.LoudSpeakerHAngle + systemGroup.Value.OrientationAngle + 180},{array.LoudSpeakerAiming.LoudSpeakerRollAngle}",
                            SpeakerValue = speakerValue,
                            DelayAlignValue = GetDelayForXLD(array.Delay),
                            Db1mValue = db1MValue,
                            PhaseValue = 0,
                            WattsValue = 0,
                        };
                        LoudspeakerXLDData loudspeakerXldData = new(loudspeakerDataValues);
                        loudspeakerXLDArray.Add(loudspeakerXldData);
                    }
                }
            }
            // No file is created when every group was filtered out.
            if (loudspeakerXLDArray.Count != 0)
            {
                // The file is named after the project and placed in the request's export folder;
                // XLDFileGenerator does the writing.
                var finalPath = Path.Combine(easeExportRequestModel.Path, projectName + ".xld");
                XLDFileGenerator xldFileGenerator = new XLDFileGenerator(loudspeakerXLDArray, finalPath);
                xldFileGenerator.CreateXLDFile();
            }
        }

        private string GetDelayForXLD(double delay)
        {
            // The cast truncates toward zero, so delay1 is the whole part. The remaining fraction
            // is rounded to two decimals and scaled by 1000. Example: 3.25 gives 3 and 250,
            // written as "3,250"; -1.5 gives "-1,-500".
            int delay1 = (int)delay;
            int delay2 = (int)(Math.Round(delay - delay1, 2) * 1000);
            string delayValueForXLD = $"{delay1},{delay2}";
            return delayValueForXLD;
        }

        private string GetPositionForXLD(KeyValuePair<string, SystemGroupDTO> systemGroup, LoudSpeakerDTO array)
        {
            // The configuration string is mapped to its enum, and the loudspeaker rule decides
            // whether the top or the bottom absolute position is written. All three axes use the
            // same choice.
            bool isTopPositionUsed = _loudSpeakerRule.UseTopPosition(EnumHelper.GetValueFromDescription<Configuration>(systemGroup.Value.Configuration));
            // Each coordinate passes through TruncateValue before it is joined.
            double posX = isTopPositionUsed ? array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX.TruncateValue() :
                                                                    array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX.TruncateValue();
            double posY = isTopPositionUsed ? array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY.TruncateValue() :
                                                                    array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY.TruncateValue();
            double posZ = isTopPositionUsed ? array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ.TruncateValue() :
                                                                    array.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ.TruncateValue();

            // Produces "x,y,z"; string interpolation formats each double with the current culture.
            string positionXYZForXLD = $"{posX},{posY},{posZ}";
            return positionXYZForXLD;
        }

        private string GetDb1mValueForXLD(double inputGain)
        {
            var dBValueForXLD = 0.0;
            StringBuilder db1mValueForXLD = new();
            // Produces 21 values, all 0, joined by commas: the loop appends twenty "0," pieces and
            // one final 0 closes the list, giving "0,0,...,0".
            for (var i = 0; i < 20; i++)
            {
                //[0] ...... [19]
                db1mValueForXLD.Append(dBValueForXLD);
                db1mValueForXLD.Append(",");
            }
            db1mValueForXLD.Append(dBValueForXLD);
            return db1mValueForXLD.ToString();
        }
    }
}
