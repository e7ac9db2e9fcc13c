/*
 * Builds the Y-axis measurement lines for a loudspeaker system group and records each speaker's
 * top-view end positions. Each position is the speaker's absolute top or bottom position plus the
 * extents of the first container in one of its viewpoints. CreateTopViewLinesOnYAxis fixes two
 * shared X offsets just beyond the group's extent. It then walks adjacent speaker pairs and calls
 * three helpers in a fixed order; each appends to systemGroupDto.ViewPoints.Top, only when its
 * measured difference is non-zero, one arrow entry carrying a Distance and two dotted leader
 * entries. CreateFrontViewLinesOnYAxis derives Z offsets and edge Y positions from the FRONT_VIEW
 * extents and passes them to the front-view helpers.
 */
namespace VenueSynthesisService.AcousticsAndMechanics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.MELDAVEL;
    using Common.Mechanics;
    using PredictionDTO.ArrayTemplate;
    using PredictionDTO.Meldavel;
    using Utilities;
    using VenueSynthesisService.Interfaces;

    /// <summary>
    /// Class for Array Systems and Acoustics.
    /// </summary>
    public partial class SystemGroupsService : IArraySystemsService
    {
        /// <summary>
        /// Method to union the View points along the Y axis.
        /// </summary>
        /// <param name="loudSpeakerDTO">The loud speaker DTO.</param>
        private static void UpdateTopEndPositionsYAxis(
       LoudSpeakerDTO loudSpeakerDTO)
        {
            // Only the top view is handled here; a speaker without a TOP_VIEW entry keeps its
            // LoudSpeakerEndPositions unchanged.
            if (loudSpeakerDTO.ViewPoints.TryGetValue("TOP_VIEW", out var topViewContainerEdges))
            {
                // The left end uses the point GetPointWithMinMaxY returns for the MaxYPoint
                // selector, and the right end uses the MinYPoint selector. Both come from the
                // first container only, so any other containers in the view are ignored.
                var topLeftMinMaxYCoordinatePoint = topViewContainerEdges.Values.First().GetPointWithMinMaxY(Point3DModel.MaxYPoint);
                var topRightMinMaxYCoordinatePoint = topViewContainerEdges.Values.First().GetPointWithMinMaxY(Point3DModel.MinYPoint);
                // Despite its name, this offset is the plain TopPosX. It is added to the selected
                // point's X below, giving TopLeftPosX = TopPosX + maxYPoint.X.
                var topLeftMinMaxYOffset = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX;
                // The right end's Y is the absolute minimum Y of the container (TopPosY +
                // GetMinY). The left end's Y on the next line is the absolute maximum Y.
                var topRightMinMaxYOffset = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + topViewContainerEdges.Values.First().GetMinY();
                var topLeftYPosition = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + topViewContainerEdges.Values.First().GetMaxY();
                // Z ends follow the same pattern: the left end takes the container's minimum Z and
                // the right end its maximum, each shifted by TopPosZ.
                var topLeftZPosition = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ + topViewContainerEdges.Values.First().GetMinZ();
                var topRightZPosition = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ + topViewContainerEdges.Values.First().GetMaxZ();
                // The label anchors at the container's absolute left X edge, TopPosX + GetMinX.
                var labelPositionX = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + topViewContainerEdges.Values.First().GetMinX();

                // Example: TopPosX 10 and a MaxYPoint X of 0.5 give TopLeftPosX 10.5. With a
                // MinYPoint X of -0.5, TopRightPosX on the next line is 9.5.
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopLeftPosX = topLeftMinMaxYOffset + topLeftMinMaxYCoordinatePoint.X;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopRightPosX = (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + topRightMinMaxYCoordinatePoint.X;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopLeftPosY = topLeftYPosition;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopRightPosY = topRightMinMaxYOffset;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopLeftPosZ = topLeftZPosition;
                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.TopRightPosZ = topRightZPosition;

                loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerEndPositions.PositionLabelCoordinate = labelPositionX;
            }
        }

        /// <summary>
        /// Method to create the Top view lines on Y axis.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        private static void CreateTopViewLinesOnYAxis(SystemGroupDTO systemGroupDto)
        {
            // Collects each speaker's absolute TopPosX so the group's overall X range can be
            // found. An empty LoudSpeakerDTO list makes the Max call below throw
            // InvalidOperationException.
            var maxPositionX = new List<double>();

            foreach (var loudSpeakerDTO in systemGroupDto.LoudSpeakerDTO)
            {
                maxPositionX.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX);
            }

            // These hold each speaker's local X extents, relative to its own position, taken from
            // the first TOP_VIEW container.
            var minPoints = new List<float>();
            var maxPoints = new List<float>();

            foreach (var dto in systemGroupDto.LoudSpeakerDTO)
            {
                // Unlike UpdateTopEndPositionsYAxis, this indexes TOP_VIEW without a check, so
                // every speaker in the group must have that entry.
                minPoints.Add(dto.ViewPoints["TOP_VIEW"].Values.First().GetMinX());
                maxPoints.Add(dto.ViewPoints["TOP_VIEW"].Values.First().GetMaxX());
            }

            // The largest position and the largest local extent may come from different speakers.
            // topOffset is therefore at or beyond every speaker's right edge, and belowOffset at
            // or beyond every left edge.
            var maxX = maxPoints.Max();
            var minX = minPoints.Min();
            // Example: TopPosX values {1, 3} with local maxX {0.5, 0.2} give topOffset = 3 + 0.5 +
            // VERTICALOFFSET = 3.5 + VERTICALOFFSET.
            var topOffset = (float)(maxPositionX.Max() + maxX + MeldavelConstants.VERTICALOFFSET);
            var belowOffset = (float)(maxPositionX.Min() + minX - MeldavelConstants.VERTICALOFFSET);

            // Visits each adjacent pair (i, i+1) once, so n speakers yield n-1 pairs; a single
            // speaker produces no lines.
            for (int i = 0; i < systemGroupDto.LoudSpeakerDTO.Count - 1; i++)
            {
                // minYPoint1 is the MaxYPoint-selected point of speaker i, its edge facing the
                // next speaker. minYPoint2 is the MinYPoint-selected point of speaker i+1, its
                // edge facing back.
                var minYPoint1 = systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxY(Point3DModel.MaxYPoint);

                var minYPoint2 = systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxY(Point3DModel.MinYPoint);
                // The four X values are absolute left and right edges (TopPosX plus local GetMinX
                // or GetMaxX) of speaker i and speaker i+1. They feed the centre-line helper.
                var minX1 = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetMinX();

                var maxX1 = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetMaxX();

                var minY1 = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetMinY();

                // maxY1 and minY2 are the absolute Y values of the facing edge points. The gap
                // between them is what AddTopViewTopLinesYAxis measures.
                var maxY1 = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + minYPoint1.Y;
                var minX2 = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetMinX();

                var maxX2 = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetMaxX();
                // minY1 and maxY2 are the outer Y bounds of the pair: speaker i's lowest Y and
                // speaker i+1's highest. Their midpoint sets the Y of the centre-distance arrow.
                var minY2 = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + minYPoint2.Y;

                var maxY2 = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetMaxY();

                // The opposite-edge points are fetched so each speaker's Y centre can be taken
                // later as the average of its min- and max-Y points.
                var minPoint1 = systemGroupDto.LoudSpeakerDTO[i].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxY(Point3DModel.MinYPoint);
                var maxPoint2 = systemGroupDto.LoudSpeakerDTO[i + 1].ViewPoints["TOP_VIEW"].Values.First().GetPointWithMinMaxY(Point3DModel.MaxYPoint);

                // MaxPoint1 and MinPoint2 reuse the facing-edge points computed above, so the
                // model carries both Y extremes for each speaker.
                var minMaxModel = new ViewPointsMinMaxModel
                {
                    MaxX1 = maxX1,
                    MinY1 = minY1,
                    MinX2 = minX2,
                    MaxY2 = maxY2,
                    MinPoint1 = minPoint1,
                    MaxPoint1 = minYPoint1,
                    MinPoint2 = minYPoint2,
                    MaxPoint2 = maxPoint2,
                };

                // Order fixes the sequence in ViewPoints.Top: for each pair the gap lines are
                // appended first, then the centre lines, then the position lines.
                AddTopViewTopLinesYAxis(systemGroupDto, topOffset, i, maxY1, minY2, minYPoint1, minYPoint2);

                // Measures the X distance between the two speakers' X centres.
                AddTopViewVerticalSolidLinesYAxis(i, systemGroupDto, minX1, maxX2, minMaxModel);

                // Measures the difference between the two speakers' raw TopPosY values at the
                // shared belowOffset column.
                AddTopViewBelowLinesYAxis(systemGroupDto, belowOffset, i);
            }
        }

        /// <summary>
        /// Method to create the TopView vertical solid line on Y axis.
        /// </summary>
        /// <param name="index">The index number used for LoudSpeaker coordinates.</param>
        /// <param name="systemGroupDto">The system group DTO.</param>
        /// <param name="minX1">The min value of X axis first edge.</param>
        /// <param name="maxX2">The max value of X axis second edge.</param>
        /// <param name="minMaxModel">The view point min and max values.</param>
        private static void AddTopViewVerticalSolidLinesYAxis(int index, SystemGroupDTO systemGroupDto, float minX1, float maxX2, ViewPointsMinMaxModel minMaxModel)
        {
            // Any non-zero difference passes the check, so even a tiny floating-point difference
            // in X centres produces lines.
            const float defaultValue = 0f;

            // Compares the X centres, (left + right) / 2, of the two speakers. Example: speaker i
            // spans X 0..2 (centre 1) and speaker i+1 spans 4..8 (centre 6), giving an arrow of
            // Distance 5 after TruncateValue.
            if (Math.Abs(((minMaxModel.MinX2 + maxX2) / 2) - ((minX1 + minMaxModel.MaxX1) / 2)) > defaultValue)
            {
                // The arrow runs between the two X centres at the midpoint Y of the pair's outer
                // bounds. Each end's Z is that speaker's TopPosZ minus BottomPosZ.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (minMaxModel.MaxX1 + minX1) / 2,
                        Y = (minMaxModel.MinY1 + minMaxModel.MaxY2) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (maxX2 + minMaxModel.MinX2) / 2,
                        Y = (minMaxModel.MinY1 + minMaxModel.MaxY2) / 2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[index + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[index + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    Distance = DoubleExtensions.TruncateValue(Math.Abs((maxX2 + minMaxModel.MinX2) / 2 - ((minMaxModel.MaxX1 + minX1) / 2))),
                    Type = BorderType.TopRightArrow.ToString(),
                });

                // Dotted leader from speaker i's own Y centre (TopPosY plus the mean of its min-
                // and max-Y point Y values) to the arrow's Y, at speaker i's X centre. Its Z is 0.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (minX1 + minMaxModel.MaxX1) / 2,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[index].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + ((minMaxModel.MinPoint1.Y + minMaxModel.MaxPoint1.Y) / 2),
                        Z = defaultValue,
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (minX1 + minMaxModel.MaxX1) / 2,
                        Y = (minMaxModel.MinY1 + minMaxModel.MaxY2) / 2,
                        Z = defaultValue,
                    },
                    Type = BorderType.DOTTED.ToString(),
                });

                // The same dotted leader for speaker i+1, drawn from its Y centre at its X centre
                // to the arrow's Y.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (minMaxModel.MinX2 + maxX2) / 2,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[index + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY + ((minMaxModel.MinPoint2.Y + minMaxModel.MaxPoint2.Y) / 2),
                        Z = defaultValue,
                    },
                    EndPoint = new Point3DModel
                    {
                        X = (minMaxModel.MinX2 + maxX2) / 2,
                        Y = (minMaxModel.MinY1 + minMaxModel.MaxY2) / 2,
                        Z = defaultValue,
                    },
                    Type = BorderType.DOTTED.ToString(),
                });
            }
        }

        /// <summary>
        /// Method to add the below Top view lines on Y axis.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        /// <param name="belowOffset">The below edge value.</param>
        /// <param name="i">The index number used for LoudSpeaker coordinates.</param>
        private static void AddTopViewBelowLinesYAxis(SystemGroupDTO systemGroupDto, float belowOffset, int i)
        {
            // The comparison is done in double on the raw TopPosY values, before any float cast.
            const double defaultValue = 0d;

            // Lines are added only when the two speakers differ in TopPosY. Container extents are
            // not involved here; only the absolute positions are.
            if (Math.Abs(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY) > defaultValue)
            {
                // Arrow at the shared belowOffset X, spanning the two TopPosY values. Example:
                // TopPosY 2 and 5 give a Distance of TruncateValue(3).
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = belowOffset,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    EndPoint = new Point3DModel
                    {
                        X = belowOffset,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    Distance = Math.Abs(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY).TruncateValue(),
                    Type = BorderType.TopRightArrow.ToString(),
                });

                // Dotted leader from speaker i's TopPosX and TopPosY across to the belowOffset
                // column, at that speaker's top-minus-bottom Z.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    EndPoint = new Point3DModel
                    {
                        X = belowOffset,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    Type = BorderType.DOTTED.ToString(),
                });

                // The matching leader for speaker i+1, so both arrow ends connect back to their
                // speakers.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    EndPoint = new Point3DModel
                    {
                        X = belowOffset,
                        Y = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    Type = BorderType.DOTTED.ToString(),
                });
            }
        }

        /// <summary>
        /// Method to add the Top view lines on Y axis.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        /// <param name="topOffset">The top edge value.</param>
        /// <param name="i">The index number used for LoudSpeaker coordinates.</param>
        /// <param name="maxY1">The maximum value of Y axis first edge.</param>
        /// <param name="minY2">The minimum value of Y axis second edge.</param>
        /// <param name="maxYPoint1">The maximum Y point of the container edge.</param>
        /// <param name="minYPoint2">The minimum Y point of the container edge.</param>
        private static void AddTopViewTopLinesYAxis(SystemGroupDTO systemGroupDto, float topOffset, int i, float maxY1, float minY2, Point3DModel maxYPoint1, Point3DModel minYPoint2)
        {
            // As in the other helpers, any non-zero gap counts.
            const float defaultValue = 0f;

            // Math.Abs makes overlapping speakers measured the same way. maxY1 = 3 and minY2 = 4.5
            // give 1.5, and maxY1 = 5 and minY2 = 4 give 1.
            if (Math.Abs(minY2 - maxY1) > defaultValue)
            {
                // Arrow in the topOffset column from speaker i's facing edge Y to speaker i+1's
                // facing edge Y.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = topOffset,
                        Y = maxY1,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    EndPoint = new Point3DModel
                    {
                        X = topOffset,
                        Y = minY2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    Distance = DoubleExtensions.TruncateValue(Math.Abs(minY2 - maxY1)),
                    Type = BorderType.TopRightArrow.ToString(),
                });

                // Dotted leader from speaker i's facing edge point, made absolute with TopPosX,
                // across to topOffset at the same Y.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + maxYPoint1.X,
                        Y = maxY1,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    EndPoint = new Point3DModel
                    {
                        X = topOffset,
                        Y = maxY1,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    Type = BorderType.DOTTED.ToString(),
                });

                // Dotted leader from speaker i+1's facing edge point across to topOffset, closing
                // the other end of the gap arrow.
                systemGroupDto.ViewPoints.Top.Add(new ViewPointInfoModel
                {
                    StartPoint = new Point3DModel
                    {
                        X = (float)systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX + minYPoint2.X,
                        Y = minY2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    EndPoint = new Point3DModel
                    {
                        X = topOffset,
                        Y = minY2,
                        Z = (float)(systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ - systemGroupDto.LoudSpeakerDTO[i + 1].LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ),
                    },
                    Type = BorderType.DOTTED.ToString(),
                });
            }
        }

        /// <summary>
        /// Method to create the Front view lines on Y axis.
        /// </summary>
        /// <param name="systemGroupDto">The system group DTO.</param>
        private static void CreateFrontViewLinesOnYAxis(SystemGroupDTO systemGroupDto)
        {
            // Front-view offsets are taken in Z from the speakers' top and bottom positions, not
            // from container extents. An empty group makes Min or Max throw
            // InvalidOperationException.
            var topPosZValues = new List<double>();
            var bottomPosZValues = new List<double>();

            foreach (var loudSpeakerDTO in systemGroupDto.LoudSpeakerDTO)
            {
                topPosZValues.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ);
                bottomPosZValues.Add(loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ);
            }

            // belowOffset sits VERTICALOFFSET below the lowest BottomPosZ of any speaker in the
            // group.
            var belowOffset = (float)(bottomPosZValues.Min() - MeldavelConstants.VERTICALOFFSET);
            // Only the first and last speakers set the front-view Y span. With a single speaker
            // both refer to the same object.
            var loudspeakerDto = systemGroupDto.LoudSpeakerDTO[0];
            var lastLoudSpeaker = systemGroupDto.LoudSpeakerDTO[systemGroupDto.LoudSpeakerDTO.Count - 1];

            // The span starts at the first speaker's absolute minimum Y (BottomPosY + GetMinY)
            // from its first FRONT_VIEW container. That entry must exist on the first and last
            // speakers.
            var topYPosition1 = (float)loudspeakerDto.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + loudspeakerDto.ViewPoints["FRONT_VIEW"].Values.First().GetMinY();
            // The span ends at the last speaker's absolute maximum Y (BottomPosY + GetMaxY) from
            // its FRONT_VIEW container.
            var topYPosition2 = (float)lastLoudSpeaker.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY + lastLoudSpeaker.ViewPoints["FRONT_VIEW"].Values.First().GetMaxY();

            // The Y span and belowOffset are passed together; the top offset is computed
            // separately afterwards.
            AddFrontViewBelowLinesYAxis(systemGroupDto, belowOffset, loudspeakerDto, lastLoudSpeaker, topYPosition1, topYPosition2);

            // topOffset sits VERTICALOFFSET above the highest TopPosZ in the group.
            var topOffset = (float)(topPosZValues.Max() + MeldavelConstants.VERTICALOFFSET);
            AddFrontViewTopLinesYAxis(systemGroupDto, topOffset);
        }
    }
}
