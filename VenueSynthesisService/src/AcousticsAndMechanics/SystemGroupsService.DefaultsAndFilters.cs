/*
 * Helper part of the system-group service that builds front-view dimension lines, sets defaults
 * for new system groups and their arrays, and seeds filter data. The Y-axis border methods read
 * each array's absolute top or bottom positions and append "Distance" and "Offset" line segments
 * to the group's Front view points. The filter methods ask the defaults provider and the
 * prediction APIs for defaults, expand them per loudspeaker id and per circuit, and write them to
 * `_loudspeakersDataAccess` in batches. Array creation numbers arrays after the last stored index,
 * notifies the loaders and persists the arrays. Post-processing and solo reset finish or undo
 * group-level state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using PredictionAdapter;
using Common;
using Common.MELDAVEL;
using Common.Mechanics;
using VenueSynthesisDataAccess.Acoustics;
using VenueSynthesisDataAccess.Interfaces;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Infrastructure.Interfaces;
using Newtonsoft.Json;
using PredictionPDFExport;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Meldavel;
using PredictionSystems;
using PredictionSystems.Interfaces;
using PredictionSnapshots;
using Utilities;
using VenueSynthesisService.Interfaces;
using PredictionDTO.Mechanics;
using PredictionDTO.Ucf;
using VenueSynthesisService.Models;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    public partial class SystemGroupsService : IArraySystemsService
    {
        #region Front View Border YAxis
        /// <summary>
        /// Adds a distance line for each consecutive pair of arrays whose top Y differs, in the
        /// plane Z = topOffset, plus an offset leader from array i's own top Z up or down to that
        /// plane. The loop only draws a leader for the first array of each pair, so the last
        /// array's leader is added after the loop. Example: top Y values 0, 5, 10 give two distance
        /// lines of 5 each, leaders for arrays 0 and 1 inside the loop, and the leader for array 2
        /// afterwards.
        /// </summary>
        private static void AddFrontViewTopLinesYAxis(SystemGroupDTO systemGroupDto, float topOffset)
        {
            // Stopping at Count - 1 keeps i + 1 in range; for zero or one array the loop body
            // never runs.
            for (int i = 0; i < systemGroupDto.LoudSpeakerDTO.Count - 1; i++)
            {
                // Any nonzero Y gap counts, with no tolerance, so arrays at exactly the same top Y
                // produce no lines for that pair.
                if (Math.Abs(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY) > 0)
                {
                    // Distance line: both ends sit at topOffset, and Distance is the absolute Y
                    // gap passed through TruncateValue.
                    systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                    {
                        StartPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                            Z = topOffset
                        },
                        EndPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                            Z = topOffset
                        },
                        Distance = Math.Abs(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY).TruncateValue(),
                        Type = BorderType.Distance.ToString()
                    });

                    // Offset leader: same X and Y at both ends, running from the array's real top
                    // Z to the topOffset plane where the distance line is drawn.
                    systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                    {
                        StartPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                            Z = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                        },
                        EndPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                            Z = topOffset
                        },
                        Type = BorderType.Offset.ToString()
                    });
                }
            }

            // The Count > 1 guard is needed because SkipLast(1).Last() throws on a one-element
            // list and Last() throws on an empty one. The last array's leader depends only on
            // whether it differs in Y from the array before it.
            if (systemGroupDto.LoudSpeakerDTO.Count > 1 && Math.Abs(systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY - systemGroupDto.LoudSpeakerDTO.SkipLast(1).Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY) > 0)
            {
                systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                        Y = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                        Y = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = topOffset
                    },
                    Type = BorderType.Offset.ToString()
                });
            }
        }

        /// <summary>
        /// Draws one overall distance line from minYFirstArray to maxYLastArray at Z = belowOffset,
        /// and a leader from each end array's bottom Z to that plane, using each array's bottom X.
        /// Nothing is added when the span is zero. Example: minYFirstArray -2 and maxYLastArray 8
        /// give a distance of 10 and two leaders.
        /// </summary>
        private static void AddFrontViewBelowLinesYAxis(SystemGroupDTO systemGroupDto, float belowOffset, LoudSpeakerDTO firstPosition, LoudSpeakerDTO lastPosition, float minYFirstArray, float maxYLastArray)
        {
            if (Math.Abs(maxYLastArray - minYFirstArray) > 0f)
            {
                systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                        Y = minYFirstArray,
                        Z = belowOffset
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                        Y = maxYLastArray,
                        Z = belowOffset
                    },
                    Distance = Math.Abs(maxYLastArray - minYFirstArray).TruncateValue(),
                    Type = BorderType.Distance.ToString()
                });

                // Leader for the first array at the minimum Y end.
                systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                        Y = minYFirstArray,
                        Z = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                        Y = minYFirstArray,
                        Z = belowOffset
                    },
                    Type = BorderType.Offset.ToString()
                });

                // Leader for the last array at the maximum Y end.
                systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                        Y = maxYLastArray,
                        Z = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX,
                        Y = maxYLastArray,
                        Z = belowOffset
                    },
                    Type = BorderType.Offset.ToString()
                });
            }
        }

        /// <summary>
        /// Computes the array's bottom end positions from the extents of the first entry of its
        /// "FRONT_VIEW" view points. The axes are crossed: the view's Y extents shift the bottom X,
        /// and its X extents shift the bottom Y. Example: BottomPosX 3 with GetMinY -1 and GetMaxY
        /// 1 gives BottomLeftPosX 2 and BottomRightPosX 4. Without a "FRONT_VIEW" key the existing
        /// end positions are left unchanged.
        /// </summary>
        private static void UpdateBottomEndPositionsYAxis(LoudSpeakerDTO loudspeakerDto)
        {
            if (loudspeakerDto.ViewPoints.TryGetValue("FRONT_VIEW", out var frontView))
            {
                // Values.First() throws if the front view holds no entries.
                var minXValue = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX + frontView.Values.First().GetMinY();
                var maxXValue = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX + frontView.Values.First().GetMaxY();
                var minYValue = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + frontView.Values.First().GetMinX();
                var maxYValue = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + frontView.Values.First().GetMaxX();
                var minZValue = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ + frontView.Values.First().GetMinZ();
                var maxZValue = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ + frontView.Values.First().GetMaxZ();
                // Replaces the whole end-positions object, so any other values set on the old
                // object are dropped.
                loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions = new LoudSpeakerEndPositions
                {
                    BottomLeftPosX = minXValue,
                    BottomRightPosX = maxXValue,
                    BottomLeftPosY = minYValue,
                    BottomRightPosY = maxYValue,
                    BottomLeftPosZ = minZValue,
                    BottomRightPosZ = maxZValue
                };
            }
        }
        #endregion

        /// <summary>
        /// Mechanical data, acoustic units, array index and configuration are all looked up from
        /// the first loudspeaker id only, and the resulting circuits are applied to every id. For
        /// each id and each circuit it adds one "tdc" filter and one "ufN" filter per user filter,
        /// then writes them all in one batch. Example: 2 ids, 3 circuits and 2 user filters give 2
        /// × 3 × (1 + 2) = 18 filters.
        /// </summary>
        private void AddDefaultCGFilterData(IEnumerable<string> loudspeakerIds, CircuitGroup circuitFilters)
        {
            var loudspeakerId = loudspeakerIds.FirstOrDefault();
            var uniqueMechId = _loudspeakersDataAccess.GetUniqueMechIdUsingLoudspeakerId(loudspeakerId);
            var acousticUnitModels = _mechanicalConfigurationService.GetAcousticUnits(uniqueMechId);
            var arrayIndex = GetArrayIdUsingSystemGroupArrayId(loudspeakerId);
            var config = GetConfiguration(loudspeakerId);
            var acousticUnits = _predictionAcousticsAPIs.GetAllAcousticUnitsOfArray(arrayIndex, config);
            // Deferred query: it is re-evaluated each time the product-id filter below enumerates
            // it.
            var subwoofers = acousticUnits.Where(x => x.AcousticUnitType.Equals(AcousticUnitType.Subwoofer));
            // To avoid adding subw tdc
            var acousticUnitModel = acousticUnitModels.Where(x => !subwoofers.Select(y => y.ProductId).Contains(x.ProductId));
            // Each circuit group supplies its name and id from its first unit, so units sharing a
            // CircuitId are expected to share a CircuitName.
            var acousticUnitModelsBasedOnCircuit = acousticUnitModel.GroupBy(x => x.CircuitId);
            var filterDatas = new List<Filter>();
            foreach (var loudspeakerIdItem in loudspeakerIds)
            {
                foreach (var acousticUnitModelCircuit in acousticUnitModelsBasedOnCircuit)
                {
                    filterDatas.Add(new Filter(loudspeakerIdItem, "tdc", circuitFilters.ThrowDistanceCompensation.IsEnabled, circuitFilters.ThrowDistanceCompensation.Type, circuitFilters.ThrowDistanceCompensation.Frequency, circuitFilters.ThrowDistanceCompensation.Gain, circuitFilters.ThrowDistanceCompensation.QOrSlope, acousticUnitModelCircuit.First().CircuitName, acousticUnitModelCircuit.First().CircuitId));
                    for (var i = 0; i < circuitFilters.User.Count; i++)
                    {
                        // User filter names are 1-based: index 0 becomes "uf1".
                        filterDatas.Add(new Filter(loudspeakerIdItem, $"uf{i + 1}", circuitFilters.User[i].IsEnabled, circuitFilters.User[i].Type, circuitFilters.User[i].Frequency, circuitFilters.User[i].Gain, circuitFilters.User[i].QOrSlope, acousticUnitModelCircuit.First().CircuitName, acousticUnitModelCircuit.First().CircuitId));
                    }
                }
            }

            // Single batch write after both loops.
            _loudspeakersDataAccess.AddGalnelixFilters(filterDatas);
        }

        /// <summary>
        /// Public entry point for a circuit-group change; each listed array id is reset to default
        /// filters.
        /// </summary>
        public void RemoveAndAddDefaultCGFilterDataOnCGChange(List<string> systemGroupArrayIds)
        {
            HandleRemoveAndAddFilterData(systemGroupArrayIds);
        }

        private void HandleRemoveAndAddFilterData(List<string> systemGroupArrayIds)
        {
            // Each id is handled on its own: its circuit-group filters are removed, then the
            // defaults are re-added.
            foreach (var systemGroupArray in systemGroupArrayIds)
            {
                RemoveAndAddCGFilterDataOnCGChange(systemGroupArray);
            }
        }

        /// <summary>
        /// Builds a Filters object from the defaults for the amplification type, keyed by filter
        /// name. It creates one circuit group with two placeholder user filters so "uf1" and "uf2"
        /// can be set by index. Keys not listed in the switch are ignored, and missing keys keep
        /// their placeholders. Returns false with a null result when the provider has no defaults.
        /// </summary>
        private bool GetDefaultFilters(CommonSgfEnums.AmplificationType amplificationType, out Filters filterModelObject)
        {
            if (_cas.GetDefaultFilters(amplificationType, out var relativeFilters))
            {
                filterModelObject = new Filters();
                filterModelObject.CircuitGroup.Add(new CircuitGroup());
                // Projects the two null slots of a fresh array into two new Filter instances.
                filterModelObject.CircuitGroup[0].User = new Filter[2].Select(eachItem => new Filter()).ToList();
                // Default filter datas
                foreach (var relativeFilter in relativeFilters)
                {
                    switch (relativeFilter.Key)
                    {
                        case "asc":
                            var ascFilter = relativeFilter.Value;
                            // ConvertToAsc takes a ref argument, and a dictionary entry's Value
                            // property cannot be passed by ref, so it goes through a local copy
                            // first.
                            filterModelObject.ArraySizeCompensation = DtoConverter.ConvertToAsc(relativeFilter.Value.SystemGroupArrayId, ref ascFilter);
                            break;
                        case "aac":
                            filterModelObject.AtmosphericAbsorptionCompensation = relativeFilter.Value;
                            break;
                        case "tdc":
                            filterModelObject.CircuitGroup[0].ThrowDistanceCompensation = relativeFilter.Value;
                            break;
                        case "uf1":
                            filterModelObject.CircuitGroup[0].User[0] = relativeFilter.Value;
                            break;
                        case "uf2":
                            filterModelObject.CircuitGroup[0].User[1] = relativeFilter.Value;
                            break;
                    }
                }
                return true;
            }
            filterModelObject = null;
            return false;
        }

        /// <summary>
        /// Removal happens first, so if no defaults exist for the amplification type, the array is
        /// left with no circuit-group filters.
        /// </summary>
        private void RemoveAndAddCGFilterDataOnCGChange(string systemGroupArrayId)
        {
            _loudspeakersDataAccess.RemoveCGFiltersData(systemGroupArrayId);
            var amplificationType = _newArrayLoaderService.GetAmplificationType(systemGroupArrayId);
            // The Count check guards the [0] index used on the next line.
            if (GetDefaultFilters(amplificationType, out var filterModelObject) && filterModelObject.CircuitGroup.Count > 0)
            {
                // Wraps the single array id in a collection so the multi-id method can be reused.
                AddDefaultCGFilterData([systemGroupArrayId], filterModelObject.CircuitGroup[0]);
            }
        }

        /// <summary>
        /// For each id it adds one array-size compensation entry and one "aac" filter, then writes
        /// each list in a batch. The "aac" filter is stored at array level with an empty circuit
        /// name and circuit id 0, unlike the per-circuit "tdc" and user filters.
        /// </summary>
        private void AddDefaultArraysFilterData(IEnumerable<string> loudspeakerIds, Filters filters)
        {
            var arraySizeCompensationDatas = new List<ArraySizeCompensation>();
            var filterDatas = new List<Filter>();
            foreach (var loudspeakerId in loudspeakerIds)
            {
                arraySizeCompensationDatas.Add(new ArraySizeCompensation(loudspeakerId, filters.ArraySizeCompensation.IsEnabled, filters.ArraySizeCompensation.DbValue));
                filterDatas.Add(new Filter(loudspeakerId, "aac", filters.AtmosphericAbsorptionCompensation.IsEnabled, filters.AtmosphericAbsorptionCompensation.Type, filters.AtmosphericAbsorptionCompensation.Frequency, filters.AtmosphericAbsorptionCompensation.Gain, filters.AtmosphericAbsorptionCompensation.QOrSlope, string.Empty, 0));
            }

            _loudspeakersDataAccess.AddArraySizeCompensation(arraySizeCompensationDatas);
            _loudspeakersDataAccess.AddGalnelixFilters(filterDatas);
        }

        /// <summary>
        /// For acoustic unit relatives only, it rewrites MechanicalUnitId to "acousticunit_" plus
        /// the second underscore-separated segment of UnitRelativeId. Example: "x_7" and "x_7_2"
        /// both give "acousticunit_7". An id with no underscore makes the [1] index throw.
        /// </summary>
        private void UpdateMechanicalUnitIdsInUnitRelatives(Dictionary<string, MechanicalData> mechanicalDatas)
        {
            foreach (var mechanicalData in mechanicalDatas)
            {
                foreach (var unitRelative in mechanicalData.Value.UnitsRelativeDTO)
                {
                    if (unitRelative.UnitType == (int)UnitType.Acoustic)
                    {
                        unitRelative.MechanicalUnitId = $"acousticunit_{unitRelative.UnitRelativeId.Split('_')[1]}";
                    }
                }
            }
        }

        /// <summary>
        /// Symmetry and layout method depend on how many arrays the group holds, so LoudSpeakerDTO
        /// must already be filled when this runs.
        /// </summary>
        private void AddDefaultSysGrpParameters(SystemGroupDTO systemGroupDto, bool isMeldavel)
        {
            systemGroupDto.IsMute = ButtonState.Off;
            systemGroupDto.CoverageAngle = _defaultCoverageAngle;
            systemGroupDto.SystemGroupVAngle = SystemGroupConstants.SYSTEMGROUPVANGLE;
            AddDefaultSpacingMethod(systemGroupDto);
            AddDefaultSpacing(systemGroupDto, isMeldavel);
            AddDefaultSymmetry(systemGroupDto);
            AddDefaultLayoutMethod(systemGroupDto);
        }

        /// <summary>
        /// Only ever sets the flag to true; a system with no array suspensions leaves the existing
        /// value unchanged.
        /// </summary>
        private void SetIsPointSourceWithAFFlag(SystemGroupDTO systemGroupDto)
        {
            var pointSourceSystem = _predictionAcousticsAPIs.GetPointSourceSystem(systemGroupDto.LoudSpeakerSystemId);
            if (pointSourceSystem != null && pointSourceSystem.ArraySuspensions != null && pointSourceSystem.ArraySuspensions.Count > 0)
            {
                systemGroupDto.IsPointSourceWithAF = true;
            }
        }

        private void AddDefaultSpacingMethod(SystemGroupDTO systemGroupDto)
        {
            systemGroupDto.SpacingMethod = "Center to Center";
        }

        private void AddDefaultLayoutMethod(SystemGroupDTO systemGroupDto)
        {
            // A single array uses the Manual method, and several arrays use Auto.
            systemGroupDto.Method = systemGroupDto.LoudSpeakerDTO.Count == 1
                ? SystemGroupConstants.Method.Manual.GetEnumDescription()
                : SystemGroupConstants.Method.Auto.GetEnumDescription();
        }

        private void AddDefaultSymmetry(SystemGroupDTO systemGroupDto)
        {
            // Symmetry is on for every count except exactly one array, including an empty group.
            systemGroupDto.SymmetryState = systemGroupDto.LoudSpeakerDTO.Count != 1;
            systemGroupDto.AxisAlignment = SystemGroupConstants.SymmetryAxis.XAxis.GetEnumDescription();
        }

        private void AddDefaultSpacing(SystemGroupDTO systemGroupDto, bool isMeldavel)
        {
            // The default spacing is 2.5 for MELDAVEL groups and 5 otherwise.
            systemGroupDto.LoudSpeakerSpacing = isMeldavel ? SystemGroupConstants.ARRAYSPACING_MELDAVEL : SystemGroupConstants.ARRAYSPACING;
        }

        /// <summary>
        /// Resets horizontal and roll angles to zero and unmutes the array.
        /// </summary>
        private void AddDefaultAnglesAndMute(LoudSpeakerDTO arrayDto)
        {
            arrayDto.LoudSpeakerAiming.LoudSpeakerHAngle = 0;
            arrayDto.LoudSpeakerAiming.LoudSpeakerRollAngle = 0;
            arrayDto.LoudSpeakerProperties.IsMute = ButtonState.Off;
        }

        /// <summary>
        /// Each call takes the next color from the shared picker, so groups get colors in creation
        /// order.
        /// </summary>
        private void AddColor(SystemGroupDTO systemGroupDto)
        {
            var color = ColorPicker.GetNextColor();
            systemGroupDto.Color = color;
        }

        /// <summary>
        /// Numbers arrays after the last stored index and fills every array with system-wide values
        /// fetched once before the loop. Example: last index 4 and three arrays give ids a_5, a_6
        /// and a_7, names "&lt;display name&gt; 1" to "3", and positions 1 to 3. Distributed
        /// subwoofer systems instead get the name "Position N", boundary "Below" and Column
        /// orientation. Loaders are notified, then the arrays are persisted.
        /// </summary>
        private void CreateArraysInSystemGroup(SystemGroupDTO systemGroupDto)
        {
            var generatedLoudSpeakerIndex = _loudspeakersDataAccess.GetLastSystemGroupArrayIndex();
            var isDistributedSubwoofer = _predictionAcousticsAPIs.IsDistributedSubwooferSystem(systemGroupDto.Configuration);
            var name = isDistributedSubwoofer ? "Position" : _predictionAcousticsAPIs.GetDisplayNameBySystemId(systemGroupDto.LoudSpeakerSystemId);
            var amplifierType = _predictionAcousticsAPIs.GetAmplifierType(systemGroupDto.LoudSpeakerSystemId, systemGroupDto.Configuration);
            var position = 1;
            var isAutoSplayDisabled = _predictionAcousticsAPIs.IsAutoSplayDisabled(systemGroupDto.LoudSpeakerSystemId, systemGroupDto.Configuration);
            var hornOrientation = _predictionAcousticsAPIs.GetHornOrientation(systemGroupDto.LoudSpeakerSystemId, systemGroupDto.Configuration);
            var arrayOffAxisAngles = _predictionAcousticsAPIs.GetArrayOffAxisAngles(systemGroupDto.LoudSpeakerSystemId);
            foreach (var lineArrayDto in systemGroupDto.LoudSpeakerDTO)
            {
                // Pre-increment, so the first new id is one past the last stored index.
                lineArrayDto.GeneratedLoudSpeakerId = $"a_{++generatedLoudSpeakerIndex}";
                lineArrayDto.Guid = Guid.NewGuid().ToString();
                lineArrayDto.Amplifier = amplifierType;
                // Must run before UniqueMechanicalId is computed below, since that id uses the
                // roll angle this resets to zero.
                AddDefaultAnglesAndMute(lineArrayDto);
                lineArrayDto.SystemGroupLoudSpeakerName = $"{name} {position}";
                // Post-increment: the array gets the current position and the next array gets one
                // more.
                lineArrayDto.Position = position++;
                lineArrayDto.Boundary = isDistributedSubwoofer ? "Below" : Attachments.None.ToString();
                lineArrayDto.Offset = LoudSpeakerConstants.DEFAULT_OFFSET;
                lineArrayDto.Orientation = isDistributedSubwoofer ? CommonSgfEnums.SubWooferOrientation.Column : CommonSgfEnums.SubWooferOrientation.Row;
                lineArrayDto.NoOfCabinets = systemGroupDto.NoOfCabinets;
                lineArrayDto.IsAutoSplayDisabled = isAutoSplayDisabled;
                lineArrayDto.UniqueMechanicalId = PredictionSystemGroupBusinessLogic.GetUniqueMechanicalDataId(systemGroupDto.SystemGroupId, lineArrayDto.LoudSpeakerAiming.LoudSpeakerRollAngle, lineArrayDto.GeneratedLoudSpeakerId, isDistributedSubwoofer);
                lineArrayDto.HornOrientation = hornOrientation;
                lineArrayDto.OffAxisAngle = arrayOffAxisAngles.OffAxisAngle;
                lineArrayDto.OffAxisVAngle = arrayOffAxisAngles.OffAxisVAngle;
                lineArrayDto.SystemGroupId = systemGroupDto.SystemGroupId;
                UpdateMasterBypassInLocal(lineArrayDto.GeneratedLoudSpeakerId,
                    lineArrayDto.IsMasterBypassEnabled);
            }

            // The notifier receives the new ids before the arrays are written to data access.
            _loadArraysNotifier.Add(systemGroupDto.LoudSpeakerDTO.Select(x => x.GeneratedLoudSpeakerId).ToList());
            _loudspeakersDataAccess.AddSystemGroupArrays(systemGroupDto.LoudSpeakerDTO, systemGroupDto.SystemGroupId, systemGroupDto.NoOfCabinets, systemGroupDto.Configuration);
        }

        /// <summary>
        /// The single-group overload catches and logs its own exceptions, so a failure in one group
        /// does not stop the others. The outer catch only sees errors from the loop itself.
        /// </summary>
        public void PostProcessingAddSystemsGrpTransaction(List<SystemGroupDTO> systemGroupDtos)
        {
            try
            {
                foreach (var systemGroupDto in systemGroupDtos)
                {
                    PostProcessingAddSystemsGrpTransaction(systemGroupDto);
                }

            }
            catch (Exception ex)
            {
                // Logs the name of the executing method taken from reflection.
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodInfo.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Frame options are skipped for duplicated groups. The remaining steps run in order, and
        /// an exception is logged and swallowed, so a throw from AddArrayLevelData also skips
        /// SetFrameDetailsME.
        /// </summary>
        public void PostProcessingAddSystemsGrpTransaction(SystemGroupDTO systemGroupDto)
        {
            try
            {
                //If its a duplicate action then the frame data must be already copied while duplicating
                if (!systemGroupDto.IsDuplicate)
                    _mechanicsService.AddArrayFrameOptions(systemGroupDto);
                AddArrayLevelData(systemGroupDto);
                SetFrameDetailsME(systemGroupDto);
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {System.Reflection.MethodInfo.GetCurrentMethod()?.Name}");
            }

        }

        /// <summary>
        /// Clears the group solo and then the array solo, each only when a non-empty id is stored,
        /// so both can be cleared in one call. The same response object is passed to both unsolo
        /// calls.
        /// </summary>
        public void ResetSoloOnSystemGroupOrArray(SoloResponse soloResponse)
        {
            var groupSoloId = _loudspeakersDataAccess.GetSoloSystemGroupId();
            if (!string.IsNullOrEmpty(groupSoloId))
            {
                _loudspeakersDataAccess.UnsoloGroup(groupSoloId, soloResponse);
            }
            var arraySoloId = _loudspeakersDataAccess.GetSoloSystemGroupArrayId();
            if (!string.IsNullOrEmpty(arraySoloId))
            {
                _loudspeakersDataAccess.UnsoloArray(arraySoloId, soloResponse);
            }
        }
    }
}
