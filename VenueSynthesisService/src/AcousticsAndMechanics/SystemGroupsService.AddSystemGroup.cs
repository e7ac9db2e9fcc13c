/*
 * Builds a new loudspeaker system group and computes the guide lines for its mechanical top and
 * front views. AddSystemGroupTransaction runs a fixed sequence on one SystemGroupDTO: it assigns
 * identity and defaults, creates arrays, fills MechanicalData, saves the group, then adds circuit,
 * filter, viewpoint and cabinet mute/solo data that read what the earlier steps wrote. The
 * view-line path keeps per-loudspeaker view geometry in the shared ViewPoints store, copies it
 * onto each loudspeaker and computes end positions. It then sorts the loudspeakers and draws lines
 * across each gap between neighbours. MoveSystemGroup passes a reposition straight to the data
 * access layer.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Common.MELDAVEL;
using Common.Mechanics;
using PredictionAdapter;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Meldavel;
using Utilities;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public partial class SystemGroupsService : IArraySystemsService
    {
		/// <summary>
		/// The distributed subwoofer check runs once, and its result picks the default parameters,
		/// the mechanical defaults and how cabinet circuit groups are looked up. Later steps read
		/// MechanicalData and the loudspeaker ids created earlier, so the order of calls matters.
		/// </summary>
		public void AddSystemGroupTransaction(SystemGroupDTO systemGroupDto)
        {
            try
            {
                // A fresh Guid is set on every call and replaces any value the caller supplied.
                systemGroupDto.Guid = Guid.NewGuid().ToString();
                //Verify whether the system group is a distributed subwoofer system.
                var isMeldavel = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroupDto.Configuration);
                
                // An empty preferred name makes the display name follow the numeric id, for
                // example "Group 5" for "sg_5".
                AssignNextAvailableGroupId(systemGroupDto, string.Empty);
                AddColor(systemGroupDto);
                AddDefaultSysGrpParameters(systemGroupDto, isMeldavel);
                SetIsPointSourceWithAFFlag(systemGroupDto);
                //Create arrays in the system group.
                CreateArraysInSystemGroup(systemGroupDto);

                //Create the mechanical data for the 'systemGroup'.
                if (isMeldavel)
                {
                    // Both branches fill systemGroupDto.MechanicalData, which the relational
                    // update, circuit assignment and viewpoint seeding below all read.
                    _mechanical.GetDefaultArraysForMeldavel(systemGroupDto);
                }
                else
                {
                    _mechanical.GetDefaultArrays(systemGroupDto);
                }

                //Add new system group and underlying arrays to the database.
                _loudspeakersDataAccess.AddSystem(systemGroupDto, systemGroupDto.Configuration, false);

                //Adding the parameters to the underlying relational tree
                UpdateMechanicalUnitIdsInUnitRelatives(systemGroupDto.MechanicalData);
                //Adding the circuit information to the cabinet.
                var loudSpeakerIds = systemGroupDto.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId);
                // Circuit information is keyed by the first loudspeaker only, so an empty
                // LoudSpeakerDTO list throws here and the catch below logs and rethrows it.
                UpdateCircuitInformationOnAdd(systemGroupDto.LoudSpeakerDTO[0].GeneratedLoudSpeakerId, systemGroupDto.MechanicalData.Keys.ToList());
                // loudSpeakerIds is a deferred Select, so the ids are read when the filter code
                // enumerates it, after the database insert has set them.
                AddGALNELIXFiltersDataForNewArray(systemGroupDto, loudSpeakerIds);
                // Only distributed subwoofer groups get viewpoints, because this method repeats
                // the configuration check.
                AddViewPointsForNewArray(systemGroupDto);
                // Runs last so each cabinet entry can use the loudspeaker ids and circuit group
                // colors saved above.
                AddCabinetsMuteSoloState(systemGroupDto, isMeldavel);
            }
            catch (Exception exception)
            {
                // Every failure is logged and rethrown, so the caller can tell the add failed.
                // Steps that completed before the exception, such as the database insert, are not
                // undone.
                PredictionLogger.Error(exception, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Creates one mute/solo entry per cabinet for each loudspeaker, numbered from 1 to
        /// NoOfCabinets. With NoOfCabinets 3 a loudspeaker gets acousticunit_1 to acousticunit_3
        /// and uRel_1 to uRel_3, each unmuted and not soloed. The entries are added to the DTO and
        /// then saved.
        /// </summary>
        private void AddCabinetsMuteSoloState(SystemGroupDTO systemGroupDto, bool isMeldavel)
        {
            var primaryAcousticUnitName = _predictionAcousticsAPIs.GetDefaultPrimaryAcousticUnitName(systemGroupDto.LoudSpeakerSystemId);
            List<AcousticUnitCircuitGroupModel>? sharedCircuitGroups = null;
            // For non-MELDAVEL groups every array shares the first array's circuit groups, so they are
            // fetched once. MELDAVEL groups leave this null, so each array fetches its own. An empty
            // LoudSpeakerDTO list skips the fetch, and the loop below does nothing.
            if (!isMeldavel && systemGroupDto.LoudSpeakerDTO.Count > 0)
            {
                sharedCircuitGroups = _loudspeakersDataAccess.GetCircuitGroupInfo(
                    systemGroupDto.LoudSpeakerDTO[0].UniqueMechanicalId);
            }
            // Loudspeakers are handled in parallel. Each iteration writes only to its own
            // loudspeaker's CabinetsMuteSoloStates list, while the data access calls can overlap.
            Parallel.ForEach(systemGroupDto.LoudSpeakerDTO, loudSpeaker =>
            {
                var circuitGroups = sharedCircuitGroups ??
                    _loudspeakersDataAccess.GetCircuitGroupInfo(loudSpeaker.UniqueMechanicalId);
                // A NoOfCabinets of zero or less adds no entries, but the save below still runs
                // with the existing list.
                for (var acousticUnitId = 1; acousticUnitId <= systemGroupDto.NoOfCabinets; acousticUnitId++)
                {
                    var acousticUnitCircuitGroup = $"acousticunit_{acousticUnitId}";
                    // The color comes from the circuit group whose AcousticUnitId matches this
                    // cabinet; a missing match or a null list gives an empty string.
                    var color = circuitGroups
                        ?.FirstOrDefault((cg) => cg.AcousticUnitId == acousticUnitCircuitGroup)?.Color ?? string.Empty;
                    var cabinetsMuteSoloState = new AcousticUnitMuteSoloStateModel
                    {
                        AcousticUnitId = acousticUnitCircuitGroup,
                        UnitRelativeId = $"uRel_{acousticUnitId}",
                        DisplayName = $"{primaryAcousticUnitName}{' '}{acousticUnitId}",
                        LoudSpeakerId = loudSpeaker.GeneratedLoudSpeakerId,
                        IsMute = false,
                        IsSolo = false,
                        Color = color
                    };
                    // Entries are appended, so any states already in the list are kept in front of
                    // the new ones.
                    loudSpeaker.CabinetsMuteSoloStates.Add(cabinetsMuteSoloState);
                }
                _loudspeakersDataAccess.AddCabinetsMuteSoloState(loudSpeaker.GeneratedLoudSpeakerId, loudSpeaker.CabinetsMuteSoloStates);
            });
        }

        /// <summary>
        /// Sets the same horn orientation on every loudspeaker in the list, in parallel.
        /// </summary>
        private void UpdateHornOrientation(List<LoudSpeakerDTO> loudSpeakerDTO, CommonSgfEnums.HornOrientation hornOrientation)
        {
            Parallel.ForEach(loudSpeakerDTO, (loudSpeaker) =>
            {
                loudSpeaker.HornOrientation = hornOrientation;
            });
        }

        /// <summary>
        /// Changes the position of a system, i.e. reassigns its SYS_GROUP_POSITION field to to 'value'
        /// in the database, as well as the position of all
        /// the other system groups in the same dimension.
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="newPosition"></param>
        /// <returns>A boolean whether the move operation is possible</returns>
        public bool MoveSystemGroup(string systemGroupId, int newPosition)
        {
            // Any exception is logged and turned into false, so the caller sees the same result as
            // a move that was refused.
            try
            {
                return _loudspeakersDataAccess.MoveSystemGroup(systemGroupId, newPosition);
            }
            catch (Exception exception)
            {
                PredictionLogger.Error(exception, $"Exception in {System.Reflection.MethodBase.GetCurrentMethod()?.Name}");
                return false;
            }
        }

        /// <summary>
        /// Adds viewpoints for the new array to show in MELDAVEL for Top and Front view.
        /// </summary>
        /// <param name="systemGroupDto">System group associated with array</param>
        private void AddViewPointsForNewArray(SystemGroupDTO systemGroupDto)
        {
            // This repeats the configuration check rather than taking the flag computed by the
            // caller.
            if (_predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroupDto.Configuration))
            {
                // Passing true seeds the shared ViewPoints store from the new group's mechanical
                // data before the lines are built.
                AddViewPointsForMechView(systemGroupDto, true);
            }
        }
        /// <summary>
        /// Adds Galnelix filters data for newly created array in the system group.
        /// This method determines the appropriate amplification type based on the first loudspeaker ID
        /// and then calls the AddGALNELIXFiltersDataForNewArray method to store filter data.
        /// </summary>
        /// <param name="systemGroupDto">The DTO representing the system group and its configuration.</param>
        /// <param name="loudspeakerIds">A sequence of loudspeaker IDs associated with the new array.</param>
        private void AddGALNELIXFiltersDataForNewArray(SystemGroupDTO systemGroupDto, IEnumerable<string> loudspeakerIds)
        {
            // The configuration string is matched to the enum through its description, and filters
            // are added only for configurations that support DSP.
            if (_loudSpeakerRule.IsDspSupported(Utilities.EnumHelper.GetValueFromDescription<PredictionSystems.Configuration>(systemGroupDto.Configuration)))
            {
                // The amplification type comes from the first id alone; an empty sequence passes
                // null.
                var amplificationType = _newArrayLoaderService.GetAmplificationType(loudspeakerIds.FirstOrDefault());
                // Adds the Default LPF and HPF data for the new array created
                AddGALNELIXFiltersDataForNewArray(loudspeakerIds, amplificationType);
            }
        }

        /// <summary>
        /// Assigns the next available group id to the systemGroupDto,
        /// as well as changing its displayed name to have the same id.
        /// </summary>
        /// <param name="systemGroupDto"></param>
        private void AssignNextAvailableGroupId(SystemGroupDTO systemGroupDto, string preferredName)
        {
            // The next id is one more than the last stored index, so a last index of 4 gives
            // "sg_5".
            var lastSysGroupIndex = _loudspeakersDataAccess.GetLastSystemGroupIndex();
            lastSysGroupIndex++;

            systemGroupDto.SystemGroupId = "sg_" + lastSysGroupIndex.ToString();
            if (string.IsNullOrEmpty(preferredName))
            {
                systemGroupDto.SystemGroupName = "Group " + lastSysGroupIndex.ToString();
            }
            else
            {
                // A preferred name changes only the display name; the id is still numbered.
                systemGroupDto.SystemGroupName = preferredName;
            }

        }

        /// <summary>
        /// Method to Add viewPoints for Eg. Top View and Front View
        /// </summary>
        /// <param name="systemGroupDto"></param>
        /// <param name="isAddSystemGroup"></param>
        /// <returns> containerEdge dictionary for Top View and front View</returns>
        public ViewPointModel AddViewPointsForMechView(SystemGroupDTO systemGroupDto, bool isAddSystemGroup = false)
        {
            // When a group is added, every loudspeaker gets the ViewPoints of the first
            // MechanicalData entry. An empty MechanicalData stores null for each loudspeaker.
            if (isAddSystemGroup)
            {
                var view = systemGroupDto.MechanicalData.Values.FirstOrDefault()?.OtherDetails.ViewPoints;
                foreach (var speaker in systemGroupDto.LoudSpeakerDTO)
                {
                    // AddOrUpdate replaces any earlier entry for the same loudspeaker id.
                    ViewPoints.AddOrUpdate(speaker.GeneratedLoudSpeakerId, view);
                }
            }
            // Update speakers' ViewPoints; exit early if any speaker lacks view points
            if (!UpdateViewPointsIfAvailable(systemGroupDto.LoudSpeakerDTO)) return null;

            // Check if the symmetry axis is along the X-axis
            var isYAxisAligned = systemGroupDto.AxisAlignment.Equals(Utilities.EnumHelper.GetEnumDescription<SystemGroupConstants.SymmetryAxis>(SystemGroupConstants.SymmetryAxis.XAxis));

            // Update end-point coordinates based on axis alignment
            UpdateEndPositions(systemGroupDto.LoudSpeakerDTO, isYAxisAligned);

            // A true flag orders loudspeakers by zero-rotation bottom X, otherwise by bottom Y, so
            // the loop over neighbours sees them in spatial order.
            if (isYAxisAligned)
            {
                systemGroupDto.LoudSpeakerDTO = systemGroupDto.LoudSpeakerDTO.OrderBy(x => x.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosX).ToList();
            }
            else
            {
                systemGroupDto.LoudSpeakerDTO = systemGroupDto.LoudSpeakerDTO.OrderBy(x => x.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY).ToList();
            }

            // A new model replaces any earlier lines, and the line builders below fill it in.
            systemGroupDto.ViewPoints = new ViewPointModel();
            // Lines are drawn only between neighbouring loudspeakers, so a single loudspeaker
            // returns an empty model.
            if (systemGroupDto.LoudSpeakerDTO.Count > 1)
            {
                CreateFrontViewLines(systemGroupDto, isYAxisAligned);

                CreateTopViewLines(systemGroupDto, isYAxisAligned);
            }
            // After the lines are built, groups with the flag set are reordered by descending
            // absolute bottom X. The caller gets that order, while other groups keep the ascending
            // Y order.
            if (isYAxisAligned)
            {
                systemGroupDto.LoudSpeakerDTO = systemGroupDto.LoudSpeakerDTO.OrderByDescending(x => x.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX).ToList();
            }
            // The returned model is the same instance now held in systemGroupDto.ViewPoints.
            return systemGroupDto.ViewPoints;
        }

        /// <summary>
        /// A true flag selects the X-axis updaters for both bottom and top end positions.
        /// Loudspeakers are updated in parallel, and each update writes only to its own DTO.
        /// </summary>
        private static void UpdateEndPositions(List<LoudSpeakerDTO> loudSpeakerDTOs,
            bool isXAxisAligned)
        {
            if (isXAxisAligned)
            {
                Parallel.ForEach(loudSpeakerDTOs, (loudspeaker) =>
                {
                    UpdateBottomEndPositionsXAxis(loudspeaker);
                    UpdateTopEndPositionsXAxis(loudspeaker);
                });
            }
            else
            {
                Parallel.ForEach(loudSpeakerDTOs, (loudspeaker) =>
                {
                    UpdateBottomEndPositionsYAxis(loudspeaker);
                    UpdateTopEndPositionsYAxis(loudspeaker);
                });
            }
        }

        /// <summary>
        /// Copies stored view geometry onto each loudspeaker in list order and stops at the first
        /// one with no entry. Loudspeakers already copied keep their new values. An empty list
        /// returns true.
        /// </summary>
        private bool UpdateViewPointsIfAvailable(List<LoudSpeakerDTO> loudSpeakerDTOs)
        {
            var hasViewPoints = true;
            Dictionary<string, Dictionary<string, ContainerEdge>>? viewPoints;

            foreach (var loudSpeaker in loudSpeakerDTOs)
            {
                if (ViewPoints.TryGetValue(loudSpeaker.GeneratedLoudSpeakerId, out viewPoints))
                {
                    loudSpeaker.ViewPoints = viewPoints;
                }
                else
                {
                    hasViewPoints = false;
                    break;
                }
            }

            return hasViewPoints;
        }

        /// <summary>
        /// Chooses the X-axis or Y-axis top-view builder from the flag.
        /// </summary>
        private static void CreateTopViewLines(SystemGroupDTO systemGroupDto, bool isXAxisAligned)
        {
            if (isXAxisAligned)
            {
                CreateTopViewLinesOnXAxis(systemGroupDto);
            }
            else
            {
                CreateTopViewLinesOnYAxis(systemGroupDto);
            }
        }

        /// <summary>
        /// Chooses the X-axis or Y-axis front-view builder from the flag.
        /// </summary>
        private static void CreateFrontViewLines(SystemGroupDTO systemGroupDto, bool isXAxisAligned)
        {
            if (isXAxisAligned)
            {
                CreateFrontViewLinesOnXAxis(systemGroupDto);
            }
            else
            {
                CreateFrontViewLinesOnYAxis(systemGroupDto);
            }
        }
        /// <summary>
        /// Draws top-view lines for loudspeakers laid out along X, which the caller has sorted by
        /// ascending X. The caller calls it only with two or more loudspeakers, so the Max and Min
        /// calls below always have values.
        /// </summary>
        private static void CreateTopViewLinesOnXAxis(SystemGroupDTO systemGroupDto)
        {
            var topLeftPosYs = new List<double>();
            foreach (var loudSpeakerDTOs in systemGroupDto.LoudSpeakerDTO)
            {
                topLeftPosYs.Add(loudSpeakerDTOs.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY);
            }

            var ys1 = new List<float>();
            var ys2 = new List<float>();
            foreach (var loudSpeakerDTOs in systemGroupDto.LoudSpeakerDTO)
            {
                // Only the first edge in each loudspeaker's TOP_VIEW dictionary is read, and a
                // missing TOP_VIEW key throws.
                ys1.Add(loudSpeakerDTOs.ViewPoints["TOP_VIEW"].Values.First().GetMinY());
                ys2.Add(loudSpeakerDTOs.ViewPoints["TOP_VIEW"].Values.First().GetMaxY());
            }

            // Each band limit can combine values from different loudspeakers, so it covers all of
            // them. With TopPosY values 0 and 2 and local maximum Y values 0.5 and 0.4, y2top is 2
            // + 0.5 + VERTICALOFFSET.
            var y2 = ys2.Max();
            var y1 = ys1.Min();
            var y2top = (float)(topLeftPosYs.Max() + y2 + MeldavelConstants.VERTICALOFFSET);
            var y1bottom = (float)(topLeftPosYs.Min() + y1 - MeldavelConstants.VERTICALOFFSET);

            // Each pass handles the gap between loudspeaker i and the next, so n loudspeakers give
            // n - 1 gaps.
            for (var i = 0; i < systemGroupDto.LoudSpeakerDTO.Count - 1; i++)
            {
                // These are the greatest-X point of loudspeaker i and the smallest-X point of the
                // next one, which are the two facing sides of the gap.
                var minValueTL = systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxX(Point3DModel.MaxXPoint);
                var minValueBL = systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxX(Point3DModel.MinXPoint);
                // x2 is the right side of loudspeaker i and x1 is the left side of the next one,
                // in zero-rotation coordinates. TopPosX 0 with local max X 0.3 gives x2 = 0.3, and
                // TopPosX 1 with local min X -0.3 gives x1 = 0.7.
                var x2 = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX + minValueTL.X;
                var yMinTL = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY + systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetMinY();
                var yMaxTL = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY + systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetMaxY();
                var x1 = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX + minValueBL.X;
                var yMinBL = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY + systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetMinY();
                var yMaxBL = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY + systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetMaxY();

                // These are the far-side extreme points of each loudspeaker, passed on for the
                // vertical lines.
                var minPointTL = systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxX(Point3DModel.MinXPoint);
                var minPointBL = systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxX(Point3DModel.MaxXPoint);
                // Collects the gap's bounds and the four extreme points for the vertical solid
                // line builder.
                var viewPointsMinMaxModel = new ViewPointsMinMaxModel()
                {
                    MaxX1 = x2,
                    MinY1 = yMinTL,
                    MinX2 = x1,
                    MaxY2 = yMaxBL,
                    MinPoint1 = minPointTL,
                    MaxPoint1 = minValueTL,
                    MinPoint2 = minValueBL,
                    MaxPoint2 = minPointBL
                };

                // Each gap gets a line at the top band y2top, vertical solid lines between the two
                // loudspeakers, and a line at the bottom band y1bottom.
                AddTopViewTopLinesXAxis(systemGroupDto, y2top, i, x2, x1, minValueTL, minValueBL);
                AddTopViewVerticalSolidLinesXAxis(i, systemGroupDto, yMaxTL, yMinBL, viewPointsMinMaxModel);
                AddTopViewBelowLinesXAxis(systemGroupDto, y1bottom, i);
            }
        }

        /// <summary>
        /// Without a TOP_VIEW entry nothing is changed. Otherwise the same local top-view extremes
        /// are added once to the absolute position and once to the zero-rotation position. Left and
        /// right X come from the minimum and maximum X; TopPosX 5 with local X from -0.2 to 0.2
        /// gives 4.8 and 5.2.
        /// </summary>
        private static void UpdateTopEndPositionsXAxis(LoudSpeakerDTO loudSpeakerDTO)
        {
            if (loudSpeakerDTO.ViewPoints.TryGetValue("TOP_VIEW", out var topViewPoints))
            {
                var maxVerticalSolidLineOfX = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + topViewPoints.Values.First().GetMinX();
                var minVerticalSolidLineOfX = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + topViewPoints.Values.First().GetMaxX();

                var maxVerticalSolidLineOfMaxY = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + topViewPoints.Values.First().GetPointWithMinMaxX(Point3DModel.MaxXPoint).Y;

                var minVerticalSolidLineOfMinZ = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ + topViewPoints.Values.First().GetMinZ();
                var maxVerticalSolidLineOfMaxZ = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ + topViewPoints.Values.First().GetMaxZ();
                var labelPositionCoordinate = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + topViewPoints.Values.First().GetMinY();

                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopLeftPosX = maxVerticalSolidLineOfX;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopRightPosX = minVerticalSolidLineOfX;
                // The left and right Y values are the Y of the smallest-X and greatest-X points,
                // not the overall minimum and maximum Y.
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopLeftPosY = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + topViewPoints.Values.First().GetPointWithMinMaxX(Point3DModel.MinXPoint).Y;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopRightPosY = maxVerticalSolidLineOfMaxY;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopLeftPosZ = minVerticalSolidLineOfMinZ;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopRightPosZ = maxVerticalSolidLineOfMaxZ;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.PositionLabelCoordinate = labelPositionCoordinate;

                // The zero-rotation end positions repeat the absolute ones, offset from
                // LoudSpeakerZeroGroupRotationPosition instead of the absolute top position.
                var maxVerticalSolidLineOfXBL = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX + topViewPoints.Values.First().GetMinX();
                var minVerticalSolidLineOfXBL = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX + topViewPoints.Values.First().GetMaxX();

                var maxVerticalSolidLineOfMaxYBL = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY + topViewPoints.Values.First().GetPointWithMinMaxX(Point3DModel.MaxXPoint).Y;

                var minVerticalSolidLineOfMinZBL = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosZ + topViewPoints.Values.First().GetMinZ();
                var maxVerticalSolidLineOfMaxZBL = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosZ + topViewPoints.Values.First().GetMaxZ();
                var labelPositionCoordinateBL = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY + topViewPoints.Values.First().GetMinY();

                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions.TopLeftPosX = maxVerticalSolidLineOfXBL;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions.TopRightPosX = minVerticalSolidLineOfXBL;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions.TopLeftPosY = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY + topViewPoints.Values.First().GetPointWithMinMaxX(Point3DModel.MinXPoint).Y;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions.TopRightPosY = maxVerticalSolidLineOfMaxYBL;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions.TopLeftPosZ = minVerticalSolidLineOfMinZBL;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions.TopRightPosZ = maxVerticalSolidLineOfMaxZBL;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions.PositionLabelCoordinate = labelPositionCoordinateBL;
            }
        }
    }
}
