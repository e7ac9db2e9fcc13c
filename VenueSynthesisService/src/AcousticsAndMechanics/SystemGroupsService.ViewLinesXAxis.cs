/*
 * Builds the X-axis measurement lines between the loudspeakers of a system group for the top and
 * front views, and fills in the bottom corner positions of a single loudspeaker. Each measurement
 * is appended as a ViewPointInfoModel to systemGroupDto.ViewPoints.Top or .Front: one
 * LowFrequency-typed line carrying a truncated Distance, followed by NONE-typed connector lines
 * that join the loudspeaker geometry to that line. The lists are only appended to, never cleared,
 * so repeated calls add duplicate entries. The top-view helpers work on the adjacent pair i and
 * i+1, so callers must keep i+1 inside LoudSpeakerDTO. CreateFrontViewLinesOnXAxis derives shared
 * Z offsets from every loudspeaker, then adds the overall below line before the per-pair top
 * lines. UpdateBottomEndPositionsXAxis works on its own and writes results back onto the
 * loudspeaker rather than into the view lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.MELDAVEL;
using Common.Mechanics;
using Newtonsoft.Json;
using PredictionAdapter;
using PredictionDTO.ArrayTemplate;
using Utilities;
using VenueSynthesisService.Interfaces;
using BorderType = PredictionDTO.Meldavel.BorderType;
using ViewPointInfoModel = PredictionDTO.Meldavel.ViewPointInfoModel;

namespace VenueSynthesisService.AcousticsAndMechanics {
    public partial class SystemGroupsService : IArraySystemsService {
        /// <summary>
        /// Adds a measured line running along Y between loudspeakers i and i+1 in the top view. Its
        /// X is the midpoint of MaxX1 and MinX2, and its ends sit at each loudspeaker's Y midpoint.
        /// For example, MinY1=0 and maxY1=2 give a start Y of 1, and minY2=4 and MaxY2=6 give an
        /// end Y of 5, so Distance is the truncation of 4. Each end's Z is that loudspeaker's own
        /// height (TopPosZ minus BottomPosZ), not an absolute Z.
        /// </summary>
        private static void AddTopViewVerticalSolidLinesXAxis(int i, SystemGroupDTO systemGroupDto, float maxY1,
            float minY2, ViewPointsMinMaxModel minMaxModel)
        {
            // The gate uses the same truncated expression that is stored as Distance below, so
            // lines are added only when the recorded Distance would be positive.
            if (DoubleExtensions.TruncateValue(Math.Abs((minY2 + minMaxModel.MaxY2) / 2 - (minMaxModel.MinY1 + maxY1) / 2)) > 0)
            {
                // The measured line. The start and end X expressions list their operands in
                // different orders but compute the same midpoint, so the line is exactly parallel
                // to Y.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (minMaxModel.MaxX1 + minMaxModel.MinX2) / 2,
                        Y = (minMaxModel.MinY1 + maxY1) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (minMaxModel.MinX2 + minMaxModel.MaxX1) / 2,
                        Y = (minY2 + minMaxModel.MaxY2) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    Distance = DoubleExtensions.TruncateValue(
                        Math.Abs((minY2 + minMaxModel.MaxY2) / 2 - (minMaxModel.MinY1 + maxY1) / 2)),
                    Type = BorderType.LowFrequency.ToString()
                });
                // Connector for loudspeaker i: a horizontal line at its Y midpoint from its own X
                // centre (TopPosX plus the midpoint of MinPoint1.X and MaxPoint1.X) across to the
                // X of the measured line.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                                .TopPosX +
                            (minMaxModel.MinPoint1.X + minMaxModel.MaxPoint1.X) / 2,
                        Y = (minMaxModel.MinY1 + maxY1) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (minMaxModel.MaxX1 + minMaxModel.MinX2) / 2,
                        Y = (minMaxModel.MinY1 + maxY1) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    Type = BorderType.NONE.ToString()
                });
                // Matching connector for loudspeaker i+1, built the same way from MinPoint2 and
                // MaxPoint2 at that loudspeaker's Y midpoint.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                                .TopPosX +
                            (minMaxModel.MinPoint2.X + minMaxModel.MaxPoint2.X) / 2,
                        Y = (minY2 + minMaxModel.MaxY2) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (minMaxModel.MinX2 + minMaxModel.MaxX1) / 2,
                        Y = (minY2 + minMaxModel.MaxY2) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    Type = BorderType.NONE.ToString()
                });
            }
        }

        /// <summary>
        /// Adds a top-view measurement of the X gap between the TopPosX values of loudspeakers i
        /// and i+1, drawn at Y = belowOffset. Two vertical connectors drop from each loudspeaker's
        /// (TopPosX, TopPosY) to that line. For example, TopPosX values of 1.0 and 3.5 give a line
        /// from X 1.0 to X 3.5 with Distance the truncation of 2.5.
        /// </summary>
        private static void AddTopViewBelowLinesXAxis(SystemGroupDTO systemGroupDto, float belowOffset, int i)
        {
            // Unlike the vertical helper, this gates on the raw difference before truncation. Any
            // nonzero gap passes, and two loudspeakers at the same X get no lines.
            if (Math.Abs(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                    .TopPosX -
                systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX) > 0)
            {
                // The measured line. Both ends share Y = belowOffset, and Z is each loudspeaker's
                // height (TopPosZ minus BottomPosZ).
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                            .TopPosX,
                        Y = belowOffset,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                            .LoudSpeakerZeroGroupRotationPosition.TopPosX,
                        Y = belowOffset,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ)
                    },
                    Distance = Math.Abs(
                            systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                                .TopPosX -
                            systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX)
                        .TruncateValue(),
                    Type = BorderType.LowFrequency.ToString()
                });
                // Connector for loudspeaker i: it keeps X fixed and runs from the loudspeaker's
                // own TopPosY to belowOffset.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                            .TopPosX,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                            .TopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                            .TopPosX,
                        Y = belowOffset,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                .LoudSpeakerBottomPosZ)
                    },
                    Type = BorderType.NONE.ToString()
                });
                // Connector for loudspeaker i+1, built the same way from its own TopPosX and
                // TopPosY.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                            .LoudSpeakerZeroGroupRotationPosition.TopPosX,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                            .LoudSpeakerZeroGroupRotationPosition.TopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ)
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                            .LoudSpeakerZeroGroupRotationPosition.TopPosX,
                        Y = belowOffset,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ -
                            systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ)
                    },
                    Type = BorderType.NONE.ToString()
                });
            }
        }

        /// <summary>
        /// Adds a top-view measurement of the X gap from maxX1 (on loudspeaker i) to minX2 (on
        /// loudspeaker i+1), drawn at Y = topOffset. Here Z comes from each loudspeaker's ZVal
        /// rather than from its height. For example, maxX1=2 and minX2=5 give Distance the
        /// truncation of 3.
        /// </summary>
        private static void AddTopViewTopLinesXAxis(SystemGroupDTO systemGroupDto, float topOffset, int i, float maxX1,
            float minX2, Point3DModel maxXPoint1, Point3DModel minXPoint2)
        {
            // Because of Math.Abs, overlapping extents (minX2 below maxX1) still pass and produce
            // a positive Distance. Only exactly equal values are skipped.
            if (Math.Abs(minX2 - maxX1) > 0)
            {
                // The measured line. It joins the two edge X values at the common topOffset Y.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = maxX1,
                        Y = topOffset,
                        Z = systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.ZVal
                    },
                    EndPoint = new Point3DModel
                    {
                        X = minX2,
                        Y = topOffset,
                        Z = systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.ZVal
                    },
                    Distance = DoubleExtensions.TruncateValue(Math.Abs(minX2 - maxX1)),
                    Type = BorderType.LowFrequency.ToString()
                });
                // Connector at maxX1: it starts at loudspeaker i's TopPosY offset by maxXPoint1.Y,
                // the Y of the point that supplied maxX1, and runs to topOffset.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = maxX1,
                        Y = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                                .TopPosY +
                            maxXPoint1.Y),
                        Z = systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.ZVal
                    },
                    EndPoint = new Point3DModel
                    {
                        X = maxX1,
                        Y = topOffset,
                        Z = systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.ZVal
                    },
                    Type = BorderType.NONE.ToString()
                });
                // Connector at minX2: it starts at loudspeaker i+1's TopPosY plus minXPoint2.Y.
                // Its Z is taken from loudspeaker i's ZVal, unlike the measured line's end, which
                // uses i+1.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = minX2,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                                .TopPosY +
                            minXPoint2.Y,
                        Z = systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.ZVal
                    },
                    EndPoint = new Point3DModel
                    {
                        X = minX2,
                        Y = topOffset,
                        Z = systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.ZVal
                    },
                    Type = BorderType.NONE.ToString()
                });
            }
        }

        /// <summary>
        /// Builds all front-view X-axis lines for the group. It needs at least one loudspeaker,
        /// because Max/Min on the empty coordinate lists and the [0] index would throw. The first
        /// and last loudspeakers also need a FRONT_VIEW entry with at least one edge, since
        /// Values.First() is called on both.
        /// </summary>
        private static void CreateFrontViewLinesOnXAxis(SystemGroupDTO systemGroupDto)
        {
            // The lists collect every loudspeaker's top and bottom Z, so the offset lines clear
            // the whole group and not just the pair being measured.
            var topZCoordinates = new List<double>();
            var bottomZCoordinates = new List<double>();

            // Every loudspeaker is visited here, even though only the first and last are used for
            // the X extents below.
            foreach (var loudspeaker in systemGroupDto.LoudSpeakerDTO)
            {
                topZCoordinates.Add(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ);
                bottomZCoordinates.Add(loudspeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                    .LoudSpeakerBottomPosZ);
            }

            // topOffset sits VERTICALOFFSET above the highest top Z. The per-pair top lines are
            // drawn at this height.
            var topOffset = (float)(topZCoordinates.Max() + MeldavelConstants.VERTICALOFFSET);
            // belowOffset sits VERTICALOFFSET below the lowest bottom Z. The single overall span
            // line is drawn at this height.
            var belowOffset = (float)(bottomZCoordinates.Min() - MeldavelConstants.VERTICALOFFSET);

            // The first and last entries in list order are taken as the two ends of the span, so
            // the overall width assumes LoudSpeakerDTO is ordered along X.
            var firstPosition = systemGroupDto.LoudSpeakerDTO[0];
            var lastPosition = systemGroupDto.LoudSpeakerDTO.Last();
            // The left extent is the first loudspeaker's zero-rotation BottomPosX plus the minimum
            // X of its first FRONT_VIEW edge. For example, 0 plus -0.3 gives -0.3.
            var minXFirstArray = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition
                                     .BottomPosX +
                                 firstPosition.ViewPoints["FRONT_VIEW"].Values.First().GetMinX();
            // The right extent is the last loudspeaker's BottomPosX plus the maximum X of its
            // first edge. For example, 4 plus 0.3 gives 4.3, so with the left extent above the
            // span Distance is the truncation of 4.6.
            var maxXLastArray = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosX +
                                lastPosition.ViewPoints["FRONT_VIEW"].Values.First().GetMaxX();
            // Called before the top lines, so in ViewPoints.Front the overall span entries come
            // ahead of the per-pair entries.
            AddFrontViewBelowLinesXAxis(systemGroupDto, belowOffset, firstPosition, lastPosition, minXFirstArray,
                maxXLastArray);

            // The top lines use only topOffset; they recompute X positions per pair from TopPosX.
            AddFrontViewTopLinesXAxis(systemGroupDto, topOffset);
        }

        /// <summary>
        /// For each adjacent pair with different TopPosX, adds a measured line at Z = topOffset
        /// between the two (TopPosX, TopPosY) points. It also adds a vertical connector from the
        /// left loudspeaker's TopPosZ up to topOffset. The loop gives a connector only to
        /// loudspeaker i, so the last loudspeaker's connector is added separately after the loop.
        /// </summary>
        private static void AddFrontViewTopLinesXAxis(SystemGroupDTO systemGroupDto, float topOffset)
        {
            // Count - 1 keeps i+1 in range. With zero or one loudspeaker the loop does not run.
            for (int i = 0; i < systemGroupDto.LoudSpeakerDTO.Count - 1; i++)
            {
                // Distance uses the TopPosX values only; TopPosY differences between the pair are
                // not measured.
                double distance = Math.Abs(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                    .LoudSpeakerZeroGroupRotationPosition.TopPosX -
                                           systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                               .LoudSpeakerZeroGroupRotationPosition.TopPosX);
                // Pairs at the same X are skipped entirely, including speaker i's connector. For
                // example, TopPosX values 0, 0, 2 skip pair (0,1), then pair (1,2) adds a line of
                // Distance 2 and a connector at loudspeaker 1.
                if (distance > 0)
                {
                    // The measured line. Both ends share Z = topOffset, so it is horizontal in the
                    // front view.
                    systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                    {
                        StartPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosY,
                            Z = topOffset
                        },
                        EndPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosY,
                            Z = topOffset
                        },
                        Distance = distance.TruncateValue(),
                        Type = BorderType.LowFrequency.ToString()
                    });
                    // Connector for loudspeaker i, from its absolute TopPosZ up to topOffset at
                    // fixed X and Y.
                    systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                    {
                        StartPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosY,
                            Z = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                .LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                        },
                        EndPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout
                                .LoudSpeakerZeroGroupRotationPosition.TopPosY,
                            Z = topOffset
                        },
                        Type = BorderType.NONE.ToString()
                    });
                }
            }

            // The Count check is required because, with a single loudspeaker, SkipLast(1) yields
            // an empty sequence and Last() would throw.
            if (systemGroupDto.LoudSpeakerDTO.Count > 1)
            {
                // Mirrors the loop's gate for the final pair (second-to-last and last). The last
                // loudspeaker gets its connector only when that pair's TopPosX values differ; in
                // the 0, 0, 2 example, 2 minus 0 passes.
                if (Math.Abs(systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX -
                             systemGroupDto.LoudSpeakerDTO.SkipLast(1).Last().LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX) > 0)
                {
                    // Closing connector for the last loudspeaker, from its TopPosZ up to
                    // topOffset.
                    systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                    {
                        StartPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY,
                            Z = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ
                        },
                        EndPoint = new Point3DModel
                        {
                            X = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosX,
                            Y = (float)systemGroupDto.LoudSpeakerDTO.Last().LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.TopPosY,
                            Z = topOffset
                        },
                        Type = BorderType.NONE.ToString()
                    });
                } 
            }
      
        }

        /// <summary>
        /// Adds one front-view line spanning the whole group at Z = belowOffset, from
        /// minXFirstArray to maxXLastArray, plus vertical connectors from each end loudspeaker's
        /// BottomPosZ down to that line. The Y values come from the first and last loudspeakers'
        /// BottomPosY, so the span can slope in Y.
        /// </summary>
        private static void AddFrontViewBelowLinesXAxis(SystemGroupDTO systemGroupDto, float belowOffset,
            LoudSpeakerDTO firstPosition, LoudSpeakerDTO lastPosition, float minXFirstArray, float maxXLastArray)
        {
            // The gate compares bottom centre X positions, while Distance uses the edge-extended X
            // values. A single loudspeaker, where first and last are the same object, yields zero
            // and adds nothing.
            if (Math.Abs(lastPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosX -
                         firstPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosX) > 0)
            {
                // The measured span. Its Distance is the truncated absolute width between the
                // outer edges.
                systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = minXFirstArray,
                        Y = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY,
                        Z = belowOffset
                    },
                    EndPoint = new Point3DModel
                    {
                        X = maxXLastArray,
                        Y = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY,
                        Z = belowOffset
                    },
                    Distance = DoubleExtensions.TruncateValue(Math.Abs(minXFirstArray - maxXLastArray)),
                    Type = BorderType.LowFrequency.ToString()
                });
                // Left connector, from the first loudspeaker's absolute BottomPosZ down to
                // belowOffset at minXFirstArray.
                systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = minXFirstArray,
                        Y = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY,
                        Z = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ
                    },
                    EndPoint = new Point3DModel
                    {
                        X = minXFirstArray,
                        Y = (float)firstPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY,
                        Z = belowOffset
                    },
                    Type = BorderType.NONE.ToString()
                });
                // Right connector, from the last loudspeaker's BottomPosZ down to belowOffset at
                // maxXLastArray.
                systemGroupDto.ViewPoints.Front.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = maxXLastArray,
                        Y = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY,
                        Z = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ
                    },
                    EndPoint = new Point3DModel
                    {
                        X = maxXLastArray,
                        Y = (float)lastPosition.LoudSpeakerLayout.LoudSpeakerZeroGroupRotationPosition.BottomPosY,
                        Z = belowOffset
                    },
                    Type = BorderType.NONE.ToString()
                });
            }
        }

        /// <summary>
        /// Computes the bottom-left and bottom-right corner positions of one loudspeaker from its
        /// first FRONT_VIEW edge, in two frames: the absolute position and the zero-group-rotation
        /// position. Left corners take the edge's minimum X and Y, and right corners take its
        /// maximum. Both corners share the Z from the edge's minimum Z. For example, BottomPosX 2
        /// with an edge spanning X from -0.4 to 0.4 gives left 1.6 and right 2.4.
        /// </summary>
        private static void UpdateBottomEndPositionsXAxis(LoudSpeakerDTO loudspeakerDto)
        {
            // Without a FRONT_VIEW entry the method returns without changes, so any earlier end
            // positions stay as they were.
            if (loudspeakerDto.ViewPoints.TryGetValue("FRONT_VIEW",
                    out Dictionary<string, ContainerEdge> frontView))
            {
                // Only the first edge in the FRONT_VIEW dictionary is used; any other edges are
                // ignored for the corner extents.
                var bottomLeftPosX = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                         .LoudSpeakerBottomPosX +
                                     frontView.Values.First().GetMinX();
                var bottomRightPosX = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                          .LoudSpeakerBottomPosX +
                                      frontView.Values.First().GetMaxX();
                var bottomLeftPosY = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                         .LoudSpeakerBottomPosY +
                                     frontView.Values.First().GetMinY();
                var bottomRightPosY = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                          .LoudSpeakerBottomPosY +
                                      frontView.Values.First().GetMaxY();
                // Both the left and right corner take this one Z value, the bottom Z plus the
                // edge's minimum Z.
                var bottomLeftAndRightPosZ = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition
                                                 .LoudSpeakerBottomPosZ +
                                             frontView.Values.First().GetMinZ();
                // A new LoudSpeakerEndPositions object replaces the existing one, so every corner
                // field is reset together rather than updated one by one.
                loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions =
                    new LoudSpeakerEndPositions
                    {
                        BottomLeftPosX = bottomLeftPosX,
                        BottomRightPosX = bottomRightPosX,
                        BottomLeftPosY = bottomLeftPosY,
                        BottomRightPosY = bottomRightPosY,
                        BottomLeftPosZ = bottomLeftAndRightPosZ,
                        BottomRightPosZ = bottomLeftAndRightPosZ
                    };

                // The same edge offsets are reapplied, this time to the zero-group-rotation bottom
                // position rather than the absolute one.
                var bottomLeftPosXZeroRotation = (float)loudspeakerDto.LoudSpeakerLayout
                                                     .LoudSpeakerZeroGroupRotationPosition.BottomPosX +
                                                 frontView.Values.First().GetMinX();
                var bottomRightPosXZeroRotation = (float)loudspeakerDto.LoudSpeakerLayout
                                                      .LoudSpeakerZeroGroupRotationPosition.BottomPosX +
                                                  frontView.Values.First().GetMaxX();
                var bottomLeftPosYZeroRotation = (float)loudspeakerDto.LoudSpeakerLayout
                                                     .LoudSpeakerZeroGroupRotationPosition.BottomPosY +
                                                 frontView.Values.First().GetMinY();
                var bottomRightPosYZeroRotation = (float)loudspeakerDto.LoudSpeakerLayout
                                                      .LoudSpeakerZeroGroupRotationPosition.BottomPosY +
                                                  frontView.Values.First().GetMaxY();
                var bottomLeftAndRightPosZZeroRotation = (float)loudspeakerDto.LoudSpeakerLayout
                                                             .LoudSpeakerZeroGroupRotationPosition.BottomPosZ +
                                                         frontView.Values.First().GetMinZ();
                // Stored on LoudSpeakerLayout itself, not on LoudSpeakerAbsolutePosition, so the
                // two frames' end positions stay separate.
                loudspeakerDto.LoudSpeakerLayout.LoudSpeakerZeroRotationEndPositions = new LoudSpeakerEndPositions
                {
                    BottomLeftPosX = bottomLeftPosXZeroRotation,
                    BottomRightPosX = bottomRightPosXZeroRotation,
                    BottomLeftPosY = bottomLeftPosYZeroRotation,
                    BottomRightPosY = bottomRightPosYZeroRotation,
                    BottomLeftPosZ = bottomLeftAndRightPosZZeroRotation,
                    BottomRightPosZ = bottomLeftAndRightPosZZeroRotation
                };
            }
        }
    }
}
