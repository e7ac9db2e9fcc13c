/*
 * Gathers the values that describe one loudspeaker array and its system group as codes, counts,
 * angles and strings. These values include project details truncated to fixed lengths and speaker
 * and accessory lists in rigging order. Initialize must run first: it fills the inherited _data
 * through the base class, then loads the group's arrays, the array's accessories and the project
 * details that the getters read. GetSpeakerAndAccessoryDetails relies on GetAllUnitsInOrder, which
 * merges the accessories held in Accessories into a new list of the acoustic units. Suspended and
 * ground-stack configurations take different insertion rules.
 */
using Infrastructure.Interfaces;
using PredictionAdapter;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Mechanics;
using PredictionDTO.Projects;
using PredictionDTO.QRCode;
using PredictionSystems;
using PredictionSystems.Interfaces;
using System.Text.RegularExpressions;
using Utilities;
using VenueSynthesisDataAccess.Acoustics.Loudspeakers;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.AppData;
using static Utilities.QrCodeEnums;

namespace VenueSynthesisDataAccess.Acoustics
{
    public class QRCodeGeneratorDataAccess : ArraysInfoDataAccess, IQRCodeGeneratorDataAccess 
    {
        #region Private Fields

        /// <summary>
        /// Appended to a speaker's ProductId in the QR type field when its Orientation is not 1.
        /// </summary>
        private const string REAR_EXTENSION_CODE = "_C";

        /// <summary>
        /// UnitType value that marks a unit as a speaker in GetSpeakerAndAccessoryDetails; every
        /// other type is listed as an accessory.
        /// </summary>
        private const int SPEAKER_UNIT_TYPE = 2;

        private ProjectDetailsDto ProjectDetails { get; set; }

        /// <summary>
        /// When true, GetAuthor, GetDescription and GetProjectLocation return full text instead of
        /// truncating it.
        /// </summary>
        private bool IsSaveProject { get; set; }

        /// <summary>
        /// A circuit group's color is sent as its position in this list, so the order is part of
        /// the output; a color not in the list gives -1.
        /// </summary>
        private readonly List<string> CGColors = new List<string>()
        {
            "#181C21" ,
            "#903c0a"  ,
            "#f90202"  ,
            "#fc9c07"  ,
            "#fff90a"  ,
            "#3ac03b"  ,
            "#3367ff"  ,
            "#c89cfe"  ,
            "#c1c0be" ,
            "#ffffff" ,
            "#903c0a,#000000",
            "#903c0a,#903c0a",
            "#903c0a,#f90202"
        };
        
        /// <summary>
        /// Mechanical units from GetUpdatableMechanicalUnits, in MechanicalUnitId order;
        /// GetAllUnitsInOrder inserts them into the unit sequence.
        /// </summary>
        private List<MechanicalUnitModel> Accessories = new List<MechanicalUnitModel>();

        #endregion

        #region Constructor

        public QRCodeGeneratorDataAccess(IPredictionData predictionData, IPredictionAccousticsAPIs predictionAccousticsAPIs,
            ILoudspeakersDataAccess loudspeakersDataAccess, IProjectSettingsDataAccess projectSettingsDataAccess) 
            : base(predictionData, predictionAccousticsAPIs, loudspeakersDataAccess, projectSettingsDataAccess)
        {
        }

        #endregion

        #region Initialization

        public bool Initialize(string uniqueMechanicalId, string systemGroupArrayId)
        {
            return Initialize(uniqueMechanicalId, systemGroupArrayId, false);
        }

        /// <summary>
        /// IsSaveProject is set after Uninitialize, which resets it to false. Accessories are
        /// loaded after base.Initialize because they need _data.SystemGroup. Returns false and
        /// leaves the new state empty when the base cannot initialize.
        /// </summary>
        public bool Initialize(string uniqueMechanicalId, string systemGroupArrayId, bool isSaveProject)
        {
            Uninitialize();

            IsSaveProject = isSaveProject;

            if (base.Initialize(uniqueMechanicalId, systemGroupArrayId))
            {
                // Arrays are sorted on the PadNumbers form of GeneratedLoudSpeakerId, so index 0
                // is the first array of the group, as GetHornOrientation and GetAllUnitsInOrder
                // expect.
                _data.AllArraysInSystemGroup = _loudspeakerDataAccess.GetArraysInGroup(_data.SystemGroup.SystemGroupId).OrderBy(x => x.GeneratedLoudSpeakerId.PadNumbers()).ToList();

                Accessories = GetUpdatableMechanicalUnits(uniqueMechanicalId, _data.SystemGroup.Configuration);

                ProjectDetails = _projectSettingsDataAccess.GetProjectDetails();

                return true;
            }

            return false;
        }


        #endregion

        #region Uninitialization

        public void Uninitialize()
        {
            Accessories.Clear();
            IsSaveProject = false;
            base.Uninitialize();
        }

        #endregion

        #region Public Methods

        public int GetArrayCount()
        {
            return _data.SystemGroup.NoOfLoudSpeakers;
        }

        public int GetSpeakerCount()
        {
            return _data.SystemGroupArrays.NoOfCabinets;
        }

        public int GetAccessoryCount()
        {
            return Accessories.Count;
        }

        /// <summary>
        /// Returns 0 for systems that are neither suspended nor point source, and when
        /// ArrayFrameOptions is null.
        /// </summary>
        public int GetSuspensionMode()
        {
            if (IsSuspendedSystem())
            {
                return Execute(data => data.ArrayFrameOptions?.SuspensionMode ?? 0);
            }

            return 0;
        }

        public int GetSuspensionPointType()
        {
            return Execute(data => (int)(data.ArrayFrameOptions?.SuspensionPoints ?? 0));
        }

        /// <summary>
        /// Reads the first entry of _data.Speakers, so an empty speaker list throws;
        /// GetBottomBoxVAngle reads the last entry in the same way.
        /// </summary>
        public double GetTopBoxVAngle()
        {
            var speakerDetails = _data.Speakers;

            return speakerDetails[0].VAngle;
        }

        /// <summary>
        /// A pickup point is reported only when neither a front nor a rear attachment point is set;
        /// otherwise the result is empty.
        /// </summary>
        public string GetPickupPoint()
        {
            if(string.IsNullOrEmpty(GetFrontAttachmentPoint()) && string.IsNullOrEmpty(GetRearAttachmentPoint()))
            {
                return _data.ArrayStatistics.AngleLabelsForRiggingString;
            }

            return string.Empty;
        }
        public double GetBottomBoxVAngle()
        {
            var speakerDetails = _data.Speakers;

            return speakerDetails[^1].VAngle;
        }

        public int GetHornOrientation()
        {
            return (int)_data.AllArraysInSystemGroup[0].HornOrientation;
        }

        /// <summary>
        /// Empty unless the layout is auto, so the QR data holds a spacing only for auto layouts.
        /// </summary>
        public string GetSpacing()
        {
            return IsLayoutAuto() ? _data.SystemGroup.LoudSpeakerSpacing.RoundOffToFourDigits().ToString() : string.Empty;
        }

        public bool IsLayoutAuto()
        {
            return base.IsLayoutAuto();
        }

        public string GetSpacingMethod()
        {
            var spacingMethod = _data.SystemGroup.SpacingMethod;
            // The stored description is turned back into its SpacingMethod value and sent as that
            // number; this lookup runs even when the result is discarded for a non-auto layout.
            var code = (int)Utilities.EnumHelper.GetValueFromDescription<SpacingMethod>(spacingMethod);

            return IsLayoutAuto() ? code.ToString() : string.Empty;
        }

        public List<LoudSpeakerDTO> GetArrayDetails()
        {
            return _data.AllArraysInSystemGroup;
        }

        public double GetVAngle()
        {
            return _data.SystemGroup.SystemGroupVAngle;
        }

        public SystemGroupDTO GetSystemGroupDetails()
        {
            return _data.SystemGroup;
        }

        /// <summary>
        /// Splits the ordered units into speakers and accessories. Index counts every unit, so
        /// speaker and accessory indexes share one sequence. Speaker Number counts up from 1 for
        /// suspended systems and down from the AcousticUnits count otherwise. For example, three
        /// ground-stacked speakers get 3, 2, 1. Each speaker needs a CircuitGroupInfos entry with
        /// its AcousticUnitId, or First throws.
        /// </summary>
        public List<QRCodeSpeakerDTO> GetSpeakerAndAccessoryDetails(out List<QRCodeAccessoryDTO> accessories)
        {
            var speakers = new List<QRCodeSpeakerDTO>();
            accessories = new List<QRCodeAccessoryDTO>();

            var acousticsUnitInputToME = GetAllUnitsInOrder(_data.AcousticUnits, _data.SystemGroup.LoudSpeakerSystemId, out var isSuspendedSystem);
            var index = 0;
            var number = 1;
            var reverseIndex = _data.AcousticUnits.Count;

            foreach (var unit in acousticsUnitInputToME)
            {
                var type = unit.UnitType;

                if (type.Equals(SPEAKER_UNIT_TYPE))
                {
                    speakers.Add(new QRCodeSpeakerDTO
                    {
                        Index = index,
                        Number = isSuspendedSystem ? number : reverseIndex,
                        Type = unit.Orientation == 1 ? unit.ProductId : unit.ProductId + REAR_EXTENSION_CODE,
                        Orientation = unit.Orientation,
                        Angle = Convert.ToString(unit.AngleLabel),
                        CircuitColorIndex = CGColors.IndexOf(_data.CircuitGroupInfos.First(x => x.AcousticUnitId.Equals(unit.AcousticUnitId)).Color)
                    });
                    number = number + 1;
                    reverseIndex = reverseIndex - 1;
                }
                else
                {
                    accessories.Add(new QRCodeAccessoryDTO
                    {
                        Index = index,
                        Type = isSuspendedSystem ? "DF" : "BP",
                        Name = unit.ProductId,
                        Angle = unit.AngleLabel
                    });
                }

                index = index + 1;
            }

            return speakers;
        }

        /// <summary>
        /// Builds a new list from the Clone results so that insertions leave _data.AcousticUnits as
        /// it is. isSuspendedSystem is taken from the array configuration and also returned to the
        /// caller.
        /// </summary>
        private List<AcousticUnitsInputToME> GetAllUnitsInOrder(List<AcousticUnitsInputToME> acousticUnits, string arrayId, out bool isSuspendedSystem)
        {
            var allUnits = new List<AcousticUnitsInputToME>();

            foreach (var unit in acousticUnits)
            {
                allUnits.Add((AcousticUnitsInputToME)unit.Clone());
            }

            var configuration = GetArrayType();
            isSuspendedSystem = _predictionAcousticsAPI.IsSuspendedSystem(configuration);
            var allAcoustics = _predictionAcousticsAPI.GetAllAcousticUnitsOfArray(arrayId, configuration);

            #region Suspended System

            if (isSuspendedSystem)
            {
                //Accessory Insert
                foreach (var accessory in Accessories)
                {
                    var parentProductId = accessory.ParentProductId;
                    var index = allUnits.IndexOf(allUnits.FirstOrDefault(x => x.ProductId.Equals(parentProductId)));
                    allUnits.Insert(index, new AcousticUnitsInputToME
                    {
                        AcousticUnitId = accessory.MechanicalUnitId,
                        AngleLabel = accessory.AngleLabel,
                        ProductId = accessory.ProductId,
                        UnitType = accessory.UnitType,
                    });
                }
            }
            #endregion
            #region Ground Stack

            else
            {
                var groundStackArray = GetGroundStackArray(_data.AllArraysInSystemGroup[0].UniqueMechanicalId, _data.SystemGroup.LoudSpeakerSystemId, configuration);
                var isBPPinPositionNotAvailable = groundStackArray.IsBPPinPositionNotAvailable;
                // SingleOrDefault throws if the array defines more than one identical primary
                // speaker unit.
                var identicalPrimarySpeaker = allAcoustics.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));

                // Each accessory goes after the later of two positions: the last unit matching its
                // parent, and, when the parent is the array itself, the last identical primary
                // speaker unit. At least one of these must be found, since Max on an empty list
                // throws. Accessories with the same parent end up in reverse order. For example,
                // [P] with a1 then a2 gives [P, a2, a1].
                foreach (var accessory in Accessories)
                {
                    var ids = new List<int>();
                    var parentProductId = accessory.ParentProductId;

                    //Inserts the accessory after the array position
                    var parentUnit = allUnits.LastOrDefault(x => x.ProductId.Equals(parentProductId));
                    if (parentUnit != null)
                    {
                        ids.Add(allUnits.IndexOf(parentUnit));
                    }


                    //Inserts the accessory after the identical primary speaker position
                    if (parentProductId.Equals(arrayId) && identicalPrimarySpeaker != null)
                    {
                        var unit = allUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                        if (unit != null)
                        {
                            ids.Add(allUnits.IndexOf(unit));
                        }
                    }

                    allUnits.Insert(ids.Max() + 1, new AcousticUnitsInputToME
                    {
                        AcousticUnitId = accessory.MechanicalUnitId,
                        AngleLabel = isBPPinPositionNotAvailable ? 0 : accessory.AngleLabel,
                        ProductId = accessory.ProductId,
                        UnitType = accessory.UnitType,
                    });
                }
            }
            #endregion

            return allUnits;
        }

        /// <summary>
        /// Only suspended, suspended subwoofer and ground-stack configurations yield units, and any
        /// other configuration gives an empty list. Suspended configurations drop rows without a
        /// ParentProductId, while ground stacks keep every row.
        /// </summary>
        public List<MechanicalUnitModel> GetUpdatableMechanicalUnits(string UniqueMechanicalId, string configuration)
        {
            var mechanicalUnitsToME = new List<MechanicalUnitsInputToME>();
            var mechanicalUnits = new List<MechanicalUnitModel>();

            //Get current array accessories - all accessories and remve empty parent rows.
            if (configuration.Equals(Configuration.SuspendedArray.GetEnumDescription()) ||
                configuration.Equals(Configuration.SuspendedSubwooferArray.GetEnumDescription()))
            {
                var mechanicalUnitInputToME = _loudspeakerDataAccess.GetMechanicalUnitInputToME(UniqueMechanicalId);
                mechanicalUnitsToME = mechanicalUnitInputToME.Where(x => !string.IsNullOrEmpty(x.ParentProductId)).ToList();
            }

            else if (configuration.Equals(Configuration.GroundStackArray.GetEnumDescription()))
            {
                mechanicalUnitsToME = _loudspeakerDataAccess.GetMechanicalUnitInputToME(UniqueMechanicalId);
            }

            foreach (var mechanicalUnit in mechanicalUnitsToME.OrderBy(x=>x.MechanicalUnitId.PadNumbers()))
            {
                mechanicalUnits.Add(mechanicalUnit.ConvertToMechanicalUnitModel());
            }

            return mechanicalUnits;
        }

        public string GetPositionType(string uniqueMechanicalId)
        {
            // Takes the ProductId of the first relative acoustic unit, so at least one such unit
            // must exist.
            return _loudspeakerDataAccess.GetUnitsRelativeAcoustics(uniqueMechanicalId).FirstOrDefault().ProductId;
        }

        /// <summary>
        /// Cabinets are numbered from 1 in the PadNumbers order of AcousticUnitId, and each
        /// orientation is shifted by ConvertToArrayLinkOrientation.
        /// </summary>
        public List<CabinetOrientationMELDAVELModel> GetCabinetsOrientationForMELDAVEL(string uniqueMechanicalId)
        {
            var cabinets = new List<CabinetOrientationMELDAVELModel>();
            var id = 1;
            var acousticsUnitInputToME = _loudspeakerDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId).OrderBy(m => m.AcousticUnitId.PadNumbers());
            foreach(var acoustics in acousticsUnitInputToME)
            {
                                
                cabinets.Add(new CabinetOrientationMELDAVELModel
                {
                    Number = id,
                    Direction = ConvertToArrayLinkOrientation(acoustics.Orientation),
                });
                id = id + 1;
            }
            return cabinets;
        }

        /// <summary>
        /// Shifts the stored orientation up by one and uses 0 for a missing value. For example, 0
        /// becomes 1, 1 becomes 2 and null becomes 0.
        /// </summary>
        public int ConvertToArrayLinkOrientation(int? orientation)
        {
            if (!orientation.HasValue)
            {
                return 0;
            }

            return orientation.Value + 1;
        }

        #endregion

        /// <summary>
        /// Point-source systems also count as suspended here, which affects GetSuspensionMode.
        /// </summary>
        public bool IsSuspendedSystem()
        {
            var arrayType = GetArrayType();
            return _predictionAcousticsAPI.IsSuspendedSystem(arrayType) || _predictionAcousticsAPI.IsPointSourceSystem(arrayType);
        }

        public bool IsPinPositionAvailable()
        {
            var arrayType = GetArrayType();
            return _predictionAcousticsAPI.IsSuspendedSystem(arrayType) || _predictionAcousticsAPI.IsGroundStackArray(arrayType);
        }

        /// <summary>
        /// Passes GetGroundStackArray one name for each acoustic unit type present in the array, so
        /// that it can build the ground-stack layout, including IsBPPinPositionNotAvailable.
        /// </summary>
        private GroundStackArray GetGroundStackArray(string uniqueMechanicalId, string arrayId, string configuration)
        {
            var arrayAcousticUnits = _predictionAcousticsAPI.GetAllAcousticUnitsOfArray(arrayId, configuration);
            var acousticUnits = GetUniqueAcousticUnitType(uniqueMechanicalId, arrayAcousticUnits);

            return _predictionAcousticsAPI.GetGroundStackArray(arrayId, configuration, acousticUnits);
        }

        private Dictionary<string, string> GetUniqueAcousticUnitType(string uniqueMechanicalId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var units = _loudspeakerDataAccess.GetAcousticsUnitInputToME(uniqueMechanicalId);

            return GetUniqueAcousticUnitType(arrayAcousticUnits, units);
        }

        /// <summary>
        /// For each input unit, the first array unit with the same ProductId is looked up. Only the
        /// first name seen for each AcousticUnitType is kept, and input units with no match are
        /// skipped. The enum keys are then replaced by their descriptions.
        /// </summary>
        private static Dictionary<string, string> GetUniqueAcousticUnitType(List<ArrayAcousticUnit> arrayAcousticUnits, List<AcousticUnitsInputToME> acousticInputs)
        {
            var dict = new Dictionary<AcousticUnitType, string>();

            #region Unique Items By ProductId

            foreach (var units in acousticInputs)
            {
                var unit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(units.ProductId));
                if (unit != null && !dict.ContainsKey(unit.AcousticUnitType))
                {
                    dict.Add(unit.AcousticUnitType, unit.AcousticUnitName);
                }
            }

            #endregion
            #region String Conversion

            var result = new Dictionary<string, string>();
            foreach (var keyValuePair in dict)
            {
                result.Add(keyValuePair.Key.GetEnumDescription(), keyValuePair.Value);
            }
            #endregion

            return result;
        }

        public int GetGroupId()
        {
            var id = _data.SystemGroup.SystemGroupId;
            // Takes the part after the first underscore as the number. For example, "SG_4" gives
            // 4; an id without an underscore or a non-numeric part throws.
            return Convert.ToInt32(id.Split("_")[1]); 
        }

        public string GetSystemId()
        {
            return _data.SystemGroup.LoudSpeakerSystemId;
        }

        public float? GetArrayFrontPointLoadNullable()
        {
            return Execute(data => data.ArrayStatistics?.FrontLoad);
        }

        public float? GetArrayRearPointLoadNullable()
        {
            return Execute(data => data.ArrayStatistics?.RearLoad);
        }

        public string GetMeldavelArrayLength()
        {
            return base.GetMeldavelArrayLength();
        }

        /// <summary>
        /// Hex colors starting with "#" pass through unchanged. An rgb() string is turned into
        /// uppercase hex, so "rgb(255, 0, 16)" becomes "#FF0010". Any other form is returned as
        /// stored.
        /// </summary>
        public string GetSystemGroupColor()
        {
            var color = _data.SystemGroup.Color;
            if (color.StartsWith("#"))
            {
                return color;
            }

            Match match = Regex.Match(color, @"rgb\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                int r = int.Parse(match.Groups[1].Value);
                int g = int.Parse(match.Groups[2].Value);
                int b = int.Parse(match.Groups[3].Value);

                string hex = $"#{r:X2}{g:X2}{b:X2}";
                return hex;
            }

            return color;
        }

        /// <summary>
        /// When not saving a project, the author is cut to 20 characters, so a 25-character name
        /// keeps its first 20; a null author gives an empty string.
        /// </summary>
        public string GetAuthor()
        {
            return IsSaveProject ? ProjectDetails.Author ?? string.Empty : 
                (ProjectDetails.Author?.Length > 20 ? ProjectDetails.Author.Substring(0, 20) : ProjectDetails.Author) ?? string.Empty;
        }

        public string GetCreatedDate()
        {
            // ToShortDateString follows the current culture, so the text varies by machine
            // settings.
            return ProjectDetails.Date.ToShortDateString();
        }

        /// <summary>
        /// When not saving a project, comments are cut to 50 characters; null gives an empty
        /// string.
        /// </summary>
        public string GetDescription()
        {
            return IsSaveProject ? ProjectDetails.Comments ?? string.Empty :
               (ProjectDetails.Comments?.Length > 50 ? ProjectDetails.Comments.Substring(0, 50) : ProjectDetails.Comments) ?? string.Empty;
        }

        public string GetProjectName()
        {
            if (!string.IsNullOrEmpty(ProjectDetails.ProjectName))
            {
                return ProjectDetails.ProjectName;
            }

            // Used when the project name is null or empty.
            return "Untitled Project";
        }

        /// <summary>
        /// When not saving a project, the location is cut to 15 characters; null gives an empty
        /// string.
        /// </summary>
        public string GetProjectLocation()
        {
            return IsSaveProject ? ProjectDetails.Location ?? string.Empty :
                (ProjectDetails.Location?.Length > 15 ? ProjectDetails.Location.Substring(0, 15) : ProjectDetails.Location) ?? string.Empty;
        }
    }
}
