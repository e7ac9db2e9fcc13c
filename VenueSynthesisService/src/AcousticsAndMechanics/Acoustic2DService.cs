/*
 * Builds the 2D acoustics payload for the front end from an ACE response and its request, and
 * attaches the allowed angle range for each cabinet in the array. GetAcoustic2DFEResponse copies
 * the planes, falling back to ArrayIdPlanes2dCollection for Planes2D, then runs FillCabinetAngles
 * and copies the request's pass-through fields. FillCabinetAngles loads the array's acoustic
 * units, inserts the mechanical units into that list with AddMechanicalUnits, and walks a copy
 * taken before the insertion. This way only acoustic units get entries, while the neighbour checks
 * see the merged order. The private predicates read the element at index - 1 or index + 1 of that
 * merged list, so they depend on where AddMechanicalUnits placed each mechanical unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infrastructure;
using PredictionSystems;
using Utilities;
using VenueSynthesisService.Interfaces;
using PredictionSystems.Interfaces;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Mechanics;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public class Acoustic2DService : IAcoustic2DService
    {
        private readonly IMechanicalConfigurationService _mechanicalConfigurationService;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IPredictionAccousticsAPIs _predictionAcousticsAPIs;
        private readonly IMechanicsService _mechanicsService;

        /// <summary>
        /// Planes2D keyed by SystemGroupArrayId, read only when the ACE response carries no
        /// Planes2D; a missing key then makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public Dictionary<string, Acoustic2DAceResponse> ArrayIdPlanes2dCollection { get; set; } = new Dictionary<string, Acoustic2DAceResponse>();

        public Acoustic2DService(IMechanicalConfigurationService mechanicalConfigurationService,
            IArraySystemsService arraySystemsService,
            INewArrayLoaderService newArrayLoaderService,
            IPredictionAccousticsAPIs predictionAccousticsAPIs,
            IAutoSplayService autoSplayService,
            IMechanicsService mechanicsService)
        {
            _mechanicalConfigurationService = mechanicalConfigurationService;
            _arraySystemsService = arraySystemsService;
            _predictionAcousticsAPIs = predictionAccousticsAPIs;
            _mechanicsService = mechanicsService;
        }

        /// <summary>
        /// Order matters: Planes2D is resolved first, then the cabinet angles are built, then the
        /// request fields are copied onto the same object that is returned.
        /// </summary>
        public Acoustic2DPlanesToFE GetAcoustic2DFEResponse(Acoustic2DAceResponse acoustic2DAceResponse, Acoustic2DRequest acoustic2DRequest)
        {
            Acoustic2DPlanesToFE acoustic2DPlanesToFE = new Acoustic2DPlanesToFE()
            {
                ImpactPoints2D = acoustic2DAceResponse.ImpactPoints2D,
                Planes2DOffAxisPositive = acoustic2DAceResponse.Planes2DOffAxisPositive,
                Planes2DOffAxisNegative = acoustic2DAceResponse.Planes2DOffAxisNegative,
            };
            if (acoustic2DAceResponse.Planes2D != null)
            {
                acoustic2DPlanesToFE.Planes2D = acoustic2DAceResponse.Planes2D;
            }
            else
            {
                acoustic2DPlanesToFE.Planes2D = ArrayIdPlanes2dCollection[acoustic2DRequest.SystemGroupArrayId].Planes2D;
            }
            FillCabinetAngles(acoustic2DPlanesToFE, acoustic2DRequest.SystemGroupArrayId);
            UpdateVariableDataWith2DFEResponse(acoustic2DPlanesToFE, acoustic2DRequest);
            return acoustic2DPlanesToFE;
        }

        /// <summary>
        /// Copies the request's Acoustic2DData and PropertyRequestId unchanged onto the response.
        /// </summary>
        public void UpdateVariableDataWith2DFEResponse(Acoustic2DPlanesToFE acoustic2DPlanesToFE, Acoustic2DRequest acoustic2DRequest)
        {
            acoustic2DPlanesToFE.Acoustic2DData = acoustic2DRequest.Acoustic2DData;
            acoustic2DPlanesToFE.PropertyRequestId = acoustic2DRequest.PropertyRequestId;
        }

        /// <summary>
        /// Rebuilds CabinetAngles from scratch, keyed "uRel_" plus the second '_'-separated part of
        /// each acoustic unit id. Because Dictionary.Add is used, two units sharing that part throw
        /// ArgumentException, and an id without '_' throws IndexOutOfRangeException at the split.
        /// </summary>
        private void FillCabinetAngles(Acoustic2DPlanesToFE acoustic2DPlanes, string systemGroupArrayId)
        {
            acoustic2DPlanes.CabinetAngles = new Dictionary<string, CabinetAngles>();
            string uniqueMechnicalId = _mechanicsService.GetUniqueMechanicalId(systemGroupArrayId);
            List<AcousticUnitModel> acousticUnits = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechnicalId);
            // Snapshot taken before AddMechanicalUnits changes acousticUnits, so the loop below
            // gives angles only to acoustic units and never to the inserted mechanical ones.
            List<AcousticUnitModel> tempAcousticUnits = acousticUnits.ToList();
            string arrayId = _arraySystemsService.GetArrayIdUsingSystemGroupArrayId(systemGroupArrayId);
            string config = _arraySystemsService.GetConfiguration(systemGroupArrayId);
            List<MechanicalUnitModel> mechanicalUnits = _mechanicalConfigurationService.GetUpdatableMechanicalUnits(uniqueMechnicalId, config);
            List<ArrayAcousticUnit> arrayAcousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayId, config);
            bool isSuspendedOrPointSource = _predictionAcousticsAPIs.IsSuspendedSystem(config) || _predictionAcousticsAPIs.IsPointSourceSystem(config);
            AddMechanicalUnits(isSuspendedOrPointSource, acousticUnits, mechanicalUnits, arrayAcousticUnits, arrayId);
            foreach (var unit in tempAcousticUnits)
            {
                string uniqueId = unit.AcousticUnitId.Split('_')[1];
                // Suspended and point-source systems take the branch chain below, and the first
                // matching case wins. Any other configuration is handled as a stacked system
                // further down.
                if (isSuspendedOrPointSource)
                {
                    CabinetAngles cabinetAngles;
                    // The unit at position 1 drives the whole array's vertical angle, so it gets a
                    // fixed -90 to 90 range under the array-level property instead of a
                    // per-speaker one.
                    if (unit.Position.Equals(1))
                    {
                        cabinetAngles = new CabinetAngles()
                        {
                            MinAngle = -90,
                            MaxAngle = 90,
                            Angles = null,
                            PropertyName = "ArrayVAngle"
                        };
                    }
                    else if (IsAttachedToMechanicalUnit(acousticUnits, acousticUnits.IndexOf(unit), out string matchHardwareId, out string matchMechUnitId))
                    {
                        // The previous merged element is a mechanical unit (UnitType 1), so the
                        // angle list comes from that hardware's product and the property is named
                        // after the mechanical unit id.
                        string propertyName = matchMechUnitId + " SpeakerAngle";
                        cabinetAngles = GetCabinetAngles(config, matchHardwareId, propertyName);
                    }
                    else if (AreAnglesNotSupported(unit, acousticUnits, arrayAcousticUnits, arrayId, config))
                    {
                        // A zero-to-zero range with no angle list marks this cabinet's angle as
                        // fixed.
                        cabinetAngles = new CabinetAngles()
                        {
                            MinAngle = 0,
                            MaxAngle = 0,
                            Angles = null,
                            PropertyName = unit.AcousticUnitId + " SpeakerAngle"
                        };
                    }
                    else if (IsCardioidOrPartOfCardioid(acousticUnits, acousticUnits.IndexOf(unit)))
                    {
                        // Same fixed range as above, for the case IsCardioidOrPartOfCardioid
                        // accepts.
                        cabinetAngles = new CabinetAngles()
                        {
                            MinAngle = 0,
                            MaxAngle = 0,
                            Angles = null,
                            PropertyName = unit.AcousticUnitId + " SpeakerAngle"
                        };
                    }
                    else
                    {
                        // Default case: the speaker's own product decides which angles the
                        // configuration allows.
                        string propertyName = unit.AcousticUnitId + " SpeakerAngle";
                        cabinetAngles = GetCabinetAngles(config, unit.ProductId, propertyName);
                    }
                    acoustic2DPlanes.CabinetAngles.Add("uRel_" + uniqueId, cabinetAngles);
                }
                else
                {
                    // Stacked systems: a unit with a mechanical unit directly after it in the
                    // merged list takes its angles from that hardware.
                    if (IsUnitAttachedToBP(unit, acousticUnits, out string hardwareId))
                    {
                        // If no mechanical unit has this product id, the null-conditional leaves a
                        // bare " SpeakerAngle" name. The lookup on the next line has no such
                        // guard.
                        string propertyName = mechanicalUnits.FirstOrDefault(x => x.ProductId.Equals(hardwareId))?.MechanicalUnitId + " SpeakerAngle";
                        Tuple<float, float> anglesRange = _arraySystemsService.GetAnglesRangeForGroundStack(hardwareId, systemGroupArrayId,
                            mechanicalUnits.FirstOrDefault(x => x.ProductId.Equals(hardwareId)).MechanicalUnitId);
                        if (anglesRange != null)
                        {
                            // Both bounds are truncated before building the step list, so the list
                            // starts exactly at the reported minimum.
                            double truncatedMinAngleHardware = DoubleExtensions.TruncateValue(anglesRange.Item1);
                            double truncatedMaxAngleHardware = DoubleExtensions.TruncateValue(anglesRange.Item2);
                            acoustic2DPlanes.CabinetAngles.Add("uRel_" + uniqueId, new CabinetAngles()
                            {
                                MinAngle = truncatedMinAngleHardware,
                                MaxAngle = truncatedMaxAngleHardware,
                                Angles = GetStepAnglesFromRange(truncatedMinAngleHardware, truncatedMaxAngleHardware),
                                PropertyName = propertyName
                            });
                        }
                        else
                        {
                            // An empty list means no angle choices; GetCabinetAngles then marks the
                            // cabinet as fixed, as in the path below.
                            acoustic2DPlanes.CabinetAngles.Add("uRel_" + uniqueId, GetCabinetAngles(config, hardwareId, propertyName));
                        }
                    }
                    else
                    {
                        // Units that are not on a base plate use their own product's allowed
                        // angles; an empty list means the angle is fixed.
                        IList<double> cabinetAngles = _arraySystemsService.GetPossibleAnglesForSpeakerByconfiguration(unit.ProductId, config);
                        if (cabinetAngles.Count == 0)
                        {
                            acoustic2DPlanes.CabinetAngles.Add("uRel_" + uniqueId, new CabinetAngles()
                            {
                                MinAngle = 0,
                                MaxAngle = 0,
                                Angles = null,
                                PropertyName = unit.AcousticUnitId + " SpeakerAngle"
                            });
                        }
                        else
                        {
                            // For example, allowed angles {-5, 0, 5} give MinAngle -5, MaxAngle 5
                            // and that same list.
                            acoustic2DPlanes.CabinetAngles.Add("uRel_" + uniqueId, new CabinetAngles()
                            {
                                MinAngle = cabinetAngles.Min(),
                                MaxAngle = cabinetAngles.Max(),
                                Angles = cabinetAngles,
                                PropertyName = unit.AcousticUnitId + " SpeakerAngle"
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the unit's Orientation equals 0, or when it is non-zero and the previous
        /// merged element's Orientation equals 0. Inserted mechanical units always carry
        /// Orientation 1.
        /// </summary>
        private bool IsCardioidOrPartOfCardioid(List<AcousticUnitModel> acousticUnits, int index)
        {
            return !acousticUnits[index].Orientation.Equals(0) ? acousticUnits[index - 1].Orientation.Equals(0) : true;
        }

        /// <summary>
        /// Shared by several branches: an empty angle list from the service gives a fixed 0 to 0
        /// range with null Angles; otherwise the list's minimum, maximum and the list itself.
        /// </summary>
        private CabinetAngles GetCabinetAngles(string configuration, string productId, string propertyName)
        {
            CabinetAngles cabinetAngles;
            IList<double> arrayCabinetAngles = _arraySystemsService.GetPossibleAnglesForSpeakerByconfiguration(productId, configuration);
            if (arrayCabinetAngles.Count == 0)
            {
                cabinetAngles = new CabinetAngles()
                {
                    MinAngle = 0,
                    MaxAngle = 0,
                    Angles = null,
                    PropertyName = propertyName
                };
            }
            else
            {
                cabinetAngles = new CabinetAngles()
                {
                    MinAngle = arrayCabinetAngles.Min(),
                    MaxAngle = arrayCabinetAngles.Max(),
                    Angles = arrayCabinetAngles,
                    PropertyName = propertyName
                };
            }
            return cabinetAngles;
        }

        /// <summary>
        /// Always reports the previous merged element's product and unit id, even when it returns
        /// false. It expects index to be at least 1.
        /// </summary>
        private bool IsAttachedToMechanicalUnit(List<AcousticUnitModel> acousticUnits, int index,
            out string hardwareId, out string mechUnitId)
        {
            hardwareId = acousticUnits[index - 1].ProductId;
            mechUnitId = acousticUnits[index - 1].AcousticUnitId;
            return acousticUnits[index - 1].UnitType.Equals(1);
        }

        /// <summary>
        /// Builds the selectable angles from minAngle up to maxAngle in steps of 0.1, and returns
        /// an empty list when minAngle is greater than maxAngle.
        /// </summary>
        private List<double> GetStepAnglesFromRange(double minAngle, double maxAngle)
        {
            List<double> angles = new List<double>();
            double stepForRange = 0.1;
            // Each next value is the previous one plus 0.1, passed through
            // DoubleExtensions.TruncateValue before the bound check. This is the same helper used
            // on the bounds, so repeated additions are re-truncated at every step instead of
            // drifting.
            for (double angle = minAngle; angle <= maxAngle; angle = DoubleExtensions.TruncateValue(angle))
            {
                angles.Add(angle);
                angle += stepForRange;
            }
            return angles;
        }

        /// <summary>
        /// Decides whether a suspended or point-source cabinet is locked. It returns true when the
        /// cabinet sits directly below a subwoofer and the pin position is not configurable.
        /// Otherwise it depends on whether this is the reference unit chosen by type priority.
        /// </summary>
        private bool AreAnglesNotSupported(AcousticUnitModel acousticUnitModel, List<AcousticUnitModel> acousticUnits,
            List<ArrayAcousticUnit> arrayAcousticUnits, string arrayId, string config)
        {
            var primarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.PrimarySpeaker));
            var identicalPrimarySpeaker = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
            var casterSubwoofer = arrayAcousticUnits.FirstOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.CasterSubwoofer));
            // Reference unit: the first acoustic unit matching the primary speaker, then the
            // identical primary speaker, then the caster subwoofer. A missing type yields a null
            // product id, which matches nothing.
            var unitForAngle = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(primarySpeaker?.ProductId));
            if (unitForAngle == null)
            {
                unitForAngle = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker?.ProductId));
            }
            if (unitForAngle == null)
            {
                unitForAngle = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(casterSubwoofer?.ProductId));
            }
            bool isConfigurablePinPosition = _predictionAcousticsAPIs.IsConfigurablePinPosition(arrayId, config);
            var index = acousticUnits.IndexOf(acousticUnitModel);
            // The index > 0 guard avoids reading before the list start; the unit above comes from
            // the merged list, so it can be a mechanical unit.
            var isBelowSubwoofer = index > 0 && IsBelowSubwoofer(acousticUnits[index - 1].ProductId, arrayAcousticUnits) && !isConfigurablePinPosition;
            if (isBelowSubwoofer)
            {
                return true;
            }
            else
            {
                // Units are compared by AcousticUnitId, so only the chosen reference instance
                // qualifies, not every unit of the same product.
                if (unitForAngle != null && unitForAngle.AcousticUnitId.Equals(acousticUnitModel.AcousticUnitId))
                {
                    // When both primary and identical primary speakers exist, the reference unit
                    // is never locked. If either is missing, it is locked only when pin positions
                    // are not configurable.
                    return primarySpeaker == null || identicalPrimarySpeaker == null ? !isConfigurablePinPosition : false;
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the first array unit with that product id; an unknown product counts as not a
        /// subwoofer.
        /// </summary>
        private static bool IsBelowSubwoofer(string productId, List<ArrayAcousticUnit> arrayAcousticUnits)
        {
            var acousticUnit = arrayAcousticUnits.FirstOrDefault(x => x.ProductId.Equals(productId));
            if (acousticUnit != null)
            {
                return acousticUnit.AcousticUnitType.Equals(AcousticUnitType.Subwoofer);
            }
            return false;
        }

        /// <summary>
        /// hardwareId stays empty unless the unit has a next element, because &amp;&amp; skips
        /// HasBasePlateBelowIt for the last unit.
        /// </summary>
        private static bool IsUnitAttachedToBP(AcousticUnitModel acousticUnit, List<AcousticUnitModel> acousticUnits, out string hardwareId)
        {
            hardwareId = string.Empty;
            var currentUnitIndex = acousticUnits.IndexOf(acousticUnit);
            return IsNotLastUnitInArray(acousticUnits, currentUnitIndex) &&
                HasBasePlateBelowIt(acousticUnits, currentUnitIndex, out hardwareId);
        }

        private static bool IsNotLastUnitInArray(List<AcousticUnitModel> acousticUnits, int indexOfCurrentUnit)
        {
            return indexOfCurrentUnit < acousticUnits.Count - 1;
        }

        /// <summary>
        /// Mutates acousticUnits in place, so the caller's later IndexOf and neighbour lookups see
        /// the merged order.
        /// </summary>
        private void AddMechanicalUnits(bool isSuspendedorPointSource, List<AcousticUnitModel> acousticUnits,
            List<MechanicalUnitModel> mechanicalUnits,
            List<ArrayAcousticUnit> arrayAcousticUnits,
            string arrayId)
        {
            // Suspended and point-source arrays: each mechanical unit is inserted just before the
            // first acoustic unit of its parent product. The unit that follows it then sees it at
            // index - 1.
            if (isSuspendedorPointSource)
            {
                foreach (var mechanicalUnit in mechanicalUnits)
                {
                    var arrayAcousticUnit = acousticUnits.FirstOrDefault(x => x.ProductId.Equals(mechanicalUnit.ParentProductId));
                    var index = acousticUnits.IndexOf(arrayAcousticUnit);
                    acousticUnits.Insert(index, new AcousticUnitModel
                    {
                        AcousticUnitId = mechanicalUnit.MechanicalUnitId,
                        AngleLabel = mechanicalUnit.AngleLabel,
                        ProductId = mechanicalUnit.ProductId,
                        UnitType = mechanicalUnit.UnitType,
                        Orientation = 1
                    });
                }
            }
            else
            {
                // SingleOrDefault throws InvalidOperationException if the array lists more than
                // one identical primary speaker.
                var identicalPrimarySpeaker = arrayAcousticUnits.SingleOrDefault(x => x.AcousticUnitType.Equals(AcousticUnitType.IdenticalPrimarySpeaker));
                foreach (var mechanicalUnit in mechanicalUnits)
                {
                    List<int> indexes = new List<int>();
                    // Stacked arrays insert after the last unit of the parent product, so the
                    // mechanical unit lands below its parent.
                    var arrayAcousticUnit = acousticUnits.LastOrDefault(x => x.ProductId.Equals(mechanicalUnit.ParentProductId));
                    if (arrayAcousticUnit != null)
                    {
                        indexes.Add(acousticUnits.IndexOf(arrayAcousticUnit));
                    }
                    // A mechanical unit whose parent is the array itself also considers the last
                    // identical primary speaker. It goes after whichever of the two candidate
                    // units comes later.
                    if (mechanicalUnit.ParentProductId.Equals(arrayId) && identicalPrimarySpeaker != null)
                    {
                        var identicalSpeaker = acousticUnits.LastOrDefault(x => x.ProductId.Equals(identicalPrimarySpeaker.ProductId));
                        if (identicalSpeaker != null)
                        {
                            indexes.Add(acousticUnits.IndexOf(identicalSpeaker));
                        }
                    }
                    // indexes.Max() throws InvalidOperationException when neither candidate was
                    // found. For example, with parents at indexes 2 and 5, the unit is inserted at
                    // 6.
                    acousticUnits.Insert(indexes.Max() + 1, new AcousticUnitModel
                    {
                        AcousticUnitId = mechanicalUnit.MechanicalUnitId,
                        AngleLabel = mechanicalUnit.AngleLabel,
                        ProductId = mechanicalUnit.ProductId,
                        UnitType = mechanicalUnit.UnitType,
                        Orientation = 1
                    });
                }
            }
        }

        /// <summary>
        /// Reads the next merged element; a UnitType of 1 marks it as a mechanical unit, and its
        /// product id is always returned as the hardware id.
        /// </summary>
        private static bool HasBasePlateBelowIt(List<AcousticUnitModel> acousticUnits, int indexOfCurrentUnit, out string hardwareId)
        {

            hardwareId = acousticUnits.ElementAt(indexOfCurrentUnit + 1).ProductId;
            return acousticUnits.ElementAt(indexOfCurrentUnit + 1).UnitType.Equals(1);
        }
    }
}
