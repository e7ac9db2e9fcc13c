/*
 * Chooses splay angles so the aim rays of an array's acoustic boxes spread along a set of 2D venue
 * plane segments, and writes each choice into both the box objects and the parsed array model.
 * SetUserInput must run first, because only it fills arrayModel, and every calculation reads
 * Objects, VenuePlanes, TopArray and arrayModel without null checks. CalculateSplay then takes the
 * flown path or the IsFlown == false path. Each path aims a reference box at the first plane,
 * orders and joins the planes, places targets along them, and walks box by box, picking the entry
 * of that box's Angles list whose ray lands at its target. After each angle change mechEngine
 * recomputes the geometry and the acoustic centres are read back, so later boxes aim from updated
 * positions; GetAdjustedAngles then gathers one angle per unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Utilities;

namespace MechEngLib;

public class CalcSplay
{
  /// <summary>
  /// Box count used as a loop bound. Both calculation paths reset it from Objects.Length. The flown
  /// path then lowers it by one for each non-acoustic unit from the first non-sub onward, and
  /// raises it again for each box it skips after a mechanical adapter.
  /// </summary>
  private int NumberOfBoxes;

  /// <summary>
  /// Per-box data shared with the caller when set through SetUserInput. Each box's Angles list is
  /// searched, and the chosen value is written to ObjectAngle. CenterPnt holds the acoustic centre
  /// relative to TopArray.
  /// </summary>
  public ArrayObject[]? Objects;

  private int NumberOfPlanes;

  private Plane[]? VenuePlanes;

  /// <summary>
  /// Reference point added to every box's CenterPnt to get absolute positions. The flown path only
  /// reads it. The other path rebuilds it from BottomArray plus the engine's array_top after each
  /// geometry pass.
  /// </summary>
  private PointF TopArray;

  /// <summary>
  /// Recomputed at the start of CalculateSplayGS as TopArray minus array_top's (Y, Z), so a value
  /// set earlier through SetBottomArray is replaced there.
  /// </summary>
  private PointF BottomArray;

  /// <summary>
  /// Aim of the top acoustic box in degrees, with the opposite sign to the radian elevation angle
  /// it comes from. A plane end 0.4636 rad below the origin gives ArrayAngle -26.57.
  /// </summary>
  public float ArrayAngle;

  public bool IsFlown = true;

  /// <summary>
  /// Convergence tolerance for the point-spreading loops. The flown path resets it to 0.1 when the
  /// total plane length is at most 100, and to 0.2 above that.
  /// </summary>
  private float DistLim = 0.5f;

  private float DegToRad = 0.017453292f;

  private float RadToDeg = 57.29578f;

  /// <summary>
  /// Target points on the planes, one per acoustic box counted from the top acoustic box. Index 0
  /// is the aim end of the first ordered plane.
  /// </summary>
  private PointF[]? PointsAS;

  /// <summary>
  /// For each entry of PointsAS, the index of the ordered plane (not of VenuePlanes) the point lies
  /// on.
  /// </summary>
  private int[] PointsASnum;

  /// <summary>
  /// One flag per ordered plane. When true, the plane's endpoints are swapped in the working copy,
  /// and points are measured from P1L forward instead of back from P2L.
  /// </summary>
  private bool[]? bRevPlane;

  /// <summary>
  /// PlaneOrder[k] is the VenuePlanes index of the k-th plane in aiming order, filled by a
  /// selection sort on elevation angle.
  /// </summary>
  private int[]? PlaneOrder;

  /// <summary>
  /// Origin of the first aim rays. It is first set at the highest plane height, then at the top
  /// box's real acoustic centre.
  /// </summary>
  private PointF ArrayCnt;

  /// <summary>
  /// Held per instance, so each instance has its own engine and model, created or set through its
  /// own calls.
  /// </summary>
  private MechEngine? mechEngine;

  /// <summary>
  /// Null until SetUserInput parses the JSON. The engine and the calculations then mutate it in
  /// place through ref calls and AngleLabel writes.
  /// </summary>
  private ArrayModel? arrayModel;

  public CalcSplay()
  {
    mechEngine = new MechEngine();
  }

  /// <summary>
  /// Stores the caller's arrays by reference, so later ObjectAngle writes are visible in the
  /// caller's arrays. The fields are assigned before parsing, so a failed parse returns false with
  /// the new boxes, planes and top point already in place and arrayModel left as GetArrayModel
  /// leaves it.
  /// </summary>
  public bool SetUserInput(string jsonInput, ArrayObject[] arrayObjects, Plane[] arrayPlanes, PointF endOfArrayCoord, bool isFlown = true)
  {
    Objects = arrayObjects;
    VenuePlanes = arrayPlanes;
    IsFlown = isFlown;
    TopArray = endOfArrayCoord;

    if (!ArrayModel.GetArrayModel(jsonInput, ref arrayModel))
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// angleOS is an offset in degrees subtracted from the top box's downward aim in the flown path
  /// only. On the other path the out values stay at 0 and an empty string. Both paths end in
  /// GetAdjustedAngles, so the list follows arrayModel's unit order.
  /// </summary>
  public List<float> CalculateSplay(float angleOS, out int angleLabelForRigging, out string extBarPosition)
  {
    angleLabelForRigging = 0;
    extBarPosition = string.Empty;

    if (IsFlown)
    {
      CalculateSplayFlown(angleOS, out angleLabelForRigging, out extBarPosition);

      // For single-point or side-by-side dual-point suspension whose first unit is a mechanical
      // frame, the engine's automatic top angle replaces the rigging label, bar position and
      // ArrayAngle computed by the plane fit.
      if ((arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.SINGLE_POINT || arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE) && ProductStore.GetUnitType(arrayModel.First) == _UnitType.MECHANICAL_FRAME)
      {
        mechEngine.GetAutoTopAngleForSingle(arrayModel);
        angleLabelForRigging = arrayModel.output.otherDetails.angleLabelsForRigging[0];
        extBarPosition = arrayModel.output.otherDetails.ext_bar_position;
        ArrayAngle = arrayModel.First.AngleLabel;
      }
    }
    else
    {
      CalculateSplayGS();
    }

    return GetAdjustedAngles();
  }

  /// <summary>
  /// Runs in stages that each depend on the last. It aims the top acoustic box at the lowest-angle
  /// plane end, orders the planes, builds trimmed and lowered working copies, joins neighbours that
  /// meet, spreads distance-weighted target points, and then picks each box's splay in turn. It
  /// needs at least one plane, since VenuePlanes[0] is read unguarded, and it re-runs the engine
  /// several times so box centres follow each new angle.
  /// </summary>
  public void CalculateSplayFlown(float angleOS, out int angleLabelForRigging, out string extBarPosition)
  {
    angleLabelForRigging = 0;
    extBarPosition = string.Empty;
    NumberOfBoxes = Objects.Length;
    NumberOfPlanes = VenuePlanes.Length;

    mechEngine.SetUserInput(ref arrayModel, bV20: false);
    mechEngine.GeometricCalcs(arrayModel, forPrintPDF: false);

    // Sentinel larger than any Atan2 result (which lies between -π and π), so the first plane
    // always replaces it.
    float minAngle = 100f;
    int planeCount = 0;
    PlaneOrder = new int[NumberOfPlanes];
    bRevPlane = new bool[NumberOfPlanes];
    float angleToStart;
    float angleToEnd;
    float[] planeLengths = new float[NumberOfPlanes];
    float totalLength = 0f;
    float[] planeAngles = new float[NumberOfPlanes];
    Plane plane = default(Plane);
    // Exponent of the distance weighting in the spreading loop. Because it is not above 0.5, the
    // step correction there uses the plain length ratio, not its square root.
    float power = 0.5f;

    // Y grows upward here: the largest P2L.Y among the planes is taken, and raised to TopArray.Y
    // if the array top is higher. This height becomes the first aim origin.
    float highestPlaneY = VenuePlanes[0].P2L.Y;
    for (int i = 1; i < NumberOfPlanes; i++)
    {
      if (highestPlaneY < VenuePlanes[i].P2L.Y)
      {
        highestPlaneY = VenuePlanes[i].P2L.Y;
      }
    }

    if (highestPlaneY < TopArray.Y)
    {
      highestPlaneY = TopArray.Y;
    }

    // Counts acoustic boxes from the first non-sub to the end. For 10 objects, a first non-sub at
    // index 2 and one non-acoustic unit after it, acousticBoxCount is 7, NumberOfBoxes 9 and
    // lastBox 8.
    int acousticBoxCount = NumberOfBoxes - arrayModel.IndexOfFirstNonSubWoofer;
    for (int i = arrayModel.IndexOfFirstNonSubWoofer; i < Objects.Length; i++)
    {
      if (!Objects[i].isAcousticalUnit)
      {
        acousticBoxCount--;
        NumberOfBoxes--;
      }
    }

    int lastBox = NumberOfBoxes - 1;
    int firstBox = arrayModel.IndexOfFirstNonSubWoofer;
    for (int i = firstBox; i < NumberOfBoxes; i++)
    {
      Objects[i].CenterPnt = mechEngine.GetAcousticCenter(i);
    }

    // Temporary origin: the top box's horizontal position at the height of the highest plane, used
    // only to rank planes by angle.
    ArrayCnt = new PointF(TopArray.X + Objects[firstBox].CenterPnt.X, highestPlaneY);

    // planeCount counts every plane here, so it equals NumberOfPlanes. planeAngles are taken from
    // this temporary origin and reused later by the ordering loop.
    for (int i = 0; i < NumberOfPlanes; i++)
    {
      planeCount++;
      planeLengths[i] = VenuePlanes[i].Length();

      plane = VenuePlanes[i];
      // Elevation to the plane's P2L with the Y difference negated, so positive means below the
      // origin. Origin (0,10) and P2L (20,0) give atan2(10,20) = 0.4636 rad.
      planeAngles[i] = (float)Math.Atan2(ArrayCnt.Y - plane.P2L.Y, plane.P2L.X - ArrayCnt.X);

      if (minAngle > planeAngles[i])
      {
        minAngle = planeAngles[i];
        // The smallest angle, which is the end needing the least downward tilt, becomes the first
        // plane. An exact tie goes to the plane whose P2L lies at larger X.
        PlaneOrder[0] = i;
      }
      else if (minAngle == planeAngles[i])
      {
        if (plane.P2L.X > VenuePlanes[PlaneOrder[0]].P2L.X)
        {
          PlaneOrder[0] = i;
        }
      }

      totalLength += planeLengths[i];
    }

    ArrayAngle = -minAngle / MathHelper.DEG_TO_RAD;
    Objects[firstBox].ObjectAngle = -ArrayAngle;

    // config is read before AngleLabel is written and assigned back afterwards, so it keeps its
    // value across the label change.
    int? config = arrayModel.First.config;
    arrayModel.First.AngleLabel = ArrayAngle;
    arrayModel.First.config = config;

    // Second engine pass with the first aim, so the centres re-read below reflect the tilted top
    // box.
    mechEngine.SetUserInput(ref arrayModel, bV20: false);
    mechEngine.GeometricCalcs(arrayModel, forPrintPDF: false);
    for (int i = firstBox; i < NumberOfBoxes; i++)
    {
      Objects[i].CenterPnt = mechEngine.GetAcousticCenter(i);
    }

    plane = VenuePlanes[PlaneOrder[0]];

    // From here the origin is the top box's real acoustic centre, not the height-of-highest-plane
    // point.
    ArrayCnt = new PointF(TopArray.X + Objects[firstBox].CenterPnt.X, TopArray.Y + Objects[firstBox].CenterPnt.Y);

    angleToStart = (float)Math.Atan2(ArrayCnt.Y - plane.P1L.Y, plane.P1L.X - ArrayCnt.X);
    angleToEnd = (float)Math.Atan2(ArrayCnt.Y - plane.P2L.Y, plane.P2L.X - ArrayCnt.X);

    // For a plane running in +X (P1 left of P2) the end with the smaller downward angle is aimed
    // at; for a plane running the other way, the end with the larger angle.
    bool useStart = false;
    if (plane.P1L.X <= plane.P2L.X)
    {
      useStart = angleToStart < angleToEnd;
    }
    else
    {
      useStart = angleToStart > angleToEnd;
    }

    minAngle = (useStart ? angleToStart : angleToEnd);
    // Clamped to π/2, straight down, before the offset is taken off. An angle of 0.40 rad with
    // angleOS 2 becomes 0.40 - 0.0349 = 0.365 rad, giving ArrayAngle -20.9.
    if (minAngle > (float)Math.PI / 2f)
    {
      minAngle = (float)Math.PI / 2f;
    }

    minAngle -= angleOS * MathHelper.DEG_TO_RAD;
    ArrayAngle = -minAngle / MathHelper.DEG_TO_RAD;
    Objects[firstBox].ObjectAngle = -ArrayAngle;
    arrayModel.First.AngleLabel = ArrayAngle;
    arrayModel.First.config = config;

    // Third engine pass, with the final top-box aim that every later ray starts from.
    mechEngine.SetUserInput(ref arrayModel, bV20: false);
    mechEngine.GeometricCalcs(arrayModel, forPrintPDF: false);
    for (int i = firstBox; i < NumberOfBoxes; i++)
    {
      Objects[i].CenterPnt = mechEngine.GetAcousticCenter(i);
    }

    // Selection sort filling PlaneOrder[1..] by ascending planeAngles, skipping indexes already
    // placed. A candidate whose angle is larger than the current pick by under 0.01 rad replaces
    // it only when its nearer endpoint lies farther from the top-box centre than the pick's nearer
    // endpoint.
    if (planeCount > 1)
    {
      for (int k = 1; k < NumberOfPlanes; k++)
      {
        float nextMin = 100f;
        for (int i = 0; i < NumberOfPlanes; i++)
        {
          bool alreadyOrdered = false;

          for (int m = 0; m < k; m++)
          {
            if (i == PlaneOrder[m])
            {
              alreadyOrdered = true;
              break;
            }
          }

          if (alreadyOrdered)
          {
            continue;
          }

          if (nextMin > planeAngles[i])
          {
            nextMin = planeAngles[i];
            PlaneOrder[k] = i;
          }
          else if (nextMin == planeAngles[i])
          {
            if (plane.P2L.X > VenuePlanes[PlaneOrder[0]].P2L.X)
            {
              PlaneOrder[k] = i;
            }
          }
          else if (Math.Abs(nextMin - planeAngles[i]) < 0.01)
          {
            // plane is pointed at the current pick so its endpoint distances can be compared with
            // the candidate's.
            plane = VenuePlanes[PlaneOrder[k]];

            PointF arrayCenter = new PointF(TopArray.X + Objects[firstBox].CenterPnt.X, TopArray.Y + Objects[firstBox].CenterPnt.Y);

            float distanceToStart = Distance(arrayCenter, plane.P1L);
            float distanceToEnd = Distance(arrayCenter, plane.P2L);
            float nearest = distanceToStart < distanceToEnd ? distanceToStart : distanceToEnd;

            plane = VenuePlanes[i];

            distanceToStart = Distance(arrayCenter, plane.P1L);
            distanceToEnd = Distance(arrayCenter, plane.P2L);
            if ((distanceToStart < distanceToEnd ? distanceToStart : distanceToEnd) > nearest)
            {
              PlaneOrder[k] = i;
            }
          }
        }
      }
    }

    // Working copies of the planes in aiming order. Indexes here are positions in PlaneOrder, not
    // VenuePlanes indexes, and planeLengths is reused with the same ordered indexing further down.
    PlanesGMS[] planes = new PlanesGMS[planeCount];
    // Ear heights subtracted from the Y of the P1F/P2F points. Each plane's IsStandingHt picks the
    // first value, otherwise the second.
    float standingHeight = 1.7f;
    float seatedHeight = 1.2f;
    PointF lineStart = default(PointF);
    PointF lineEnd = default(PointF);
    PointF rayStart = default(PointF);
    PointF rayEnd = default(PointF);
    double u;
    float centerX = TopArray.X + Objects[firstBox].CenterPnt.X;
    float centerY = TopArray.Y + Objects[firstBox].CenterPnt.Y;
    // Ray direction in radians for the top box, rebuilt from the degree value that was just set.
    float rayAngle = MathHelper.Deg2Rad(-ArrayAngle, 4);
    Plane orderedPlane = VenuePlanes[PlaneOrder[0]];
    // This angle uses the standard orientation (Y difference not negated), unlike the elevation
    // angles above. It is positive when P2L lies above the top-box centre.
    double angleFromCenter = Math.Atan2(orderedPlane.P2L.Y - centerY, orderedPlane.P2L.X - centerX);
    double planeSlope = Math.Atan2(orderedPlane.P2L.Y - orderedPlane.P1L.Y, orderedPlane.P2L.X - orderedPlane.P1L.X);
    bRevPlane[0] = false;
    // A plane is reversed when the direction from the centre to its P2L rises more steeply than
    // the plane itself. Its points are then laid out from the other end.
    if (angleFromCenter > 0.0 && angleFromCenter > planeSlope)
    {
      bRevPlane[0] = true;
    }

    for (int i = 1; i < planeCount; i++)
    {
      orderedPlane = VenuePlanes[PlaneOrder[i]];
      angleFromCenter = Math.Atan2(orderedPlane.P2L.Y - centerY, orderedPlane.P2L.X - centerX);
      planeSlope = Math.Atan2(orderedPlane.P2L.Y - orderedPlane.P1L.Y, orderedPlane.P2L.X - orderedPlane.P1L.X);

      if (angleFromCenter > 0.0 && angleFromCenter > planeSlope)
      {
        bRevPlane[i] = true;
      }
    }

    for (int p = 0; p < planeCount; p++)
    {
      orderedPlane = VenuePlanes[PlaneOrder[p]];

      float earHeight = (orderedPlane.IsStandingHt ? standingHeight : seatedHeight);
      SizeF size = new SizeF(0f, earHeight);

      PointF aimPoint = default(PointF);
      // With a nonzero offset, the first plane is cut where the top box's aim ray, 100 units long
      // from ArrayCnt, meets it. The spread then starts at the offset aim point instead of the
      // plane's end.
      if (angleOS != 0f && p == 0)
      {
        float rayEndX = (float)(ArrayCnt.X + 100.0 * Math.Cos(rayAngle));
        float rayEndY = (float)(ArrayCnt.Y - 100.0 * Math.Sin(rayAngle));
        rayStart.X = ArrayCnt.X;
        rayStart.Y = ArrayCnt.Y;
        rayEnd.X = rayEndX;
        rayEnd.Y = rayEndY;

        if (bRevPlane[p])
        {
          lineStart = orderedPlane.P2L;
          lineEnd = orderedPlane.P1L;
        }
        else
        {
          lineStart = orderedPlane.P1L;
          lineEnd = orderedPlane.P2L;
        }

        // u is the parameter along the plane segment and is used whatever LineSLineS returns. For
        // a ray parallel to the plane, u is 0 and the aim point falls on lineStart.
        LineSLineS(lineStart, lineEnd, rayStart, rayEnd, out u);
        aimPoint.X = (float)(lineStart.X + u * (lineEnd.X - lineStart.X));
        aimPoint.Y = (float)(lineStart.Y + u * (lineEnd.Y - lineStart.Y));
        if (bRevPlane[p])
        {
          // Reversed planes are stored with P2 as the first point, so after this every working
          // plane runs in aiming order.
          planes[p].P1L = orderedPlane.P2L;
          planes[p].P2L = aimPoint;
          planes[p].P1F = orderedPlane.P2F.Get() - size;
          planes[p].P2F = orderedPlane.P1F.Get() - size;
        }
        else
        {
          planes[p].P1L = orderedPlane.P1L;
          planes[p].P2L = aimPoint;
          planes[p].P1F = orderedPlane.P1F.Get() - size;
          planes[p].P2F = orderedPlane.P2F.Get() - size;
        }
      }
      else if (bRevPlane[p])
      {
        planes[p].P1L = orderedPlane.P2L;
        planes[p].P2L = orderedPlane.P1L;
        planes[p].P1F = orderedPlane.P2F.Get() - size;
        planes[p].P2F = orderedPlane.P1F.Get() - size;
      }
      else
      {
        planes[p].P1L = orderedPlane.P1L;
        planes[p].P2L = orderedPlane.P2L;
        planes[p].P1F = orderedPlane.P1F.Get() - size;
        planes[p].P2F = orderedPlane.P2F.Get() - size;
      }
    }

    // Join pass over neighbouring ordered planes. A joined pair is treated as one continuous
    // stretch when points are spread, and an unjoined break costs one box interval.
    bool[] joined = new bool[NumberOfPlanes];
    PointF crossing = default(PointF);

    for (int i = 0; i < planeCount; i++)
    {
      lineStart = planes[i].P1L;
      joined[i] = false;
      if (i >= planeCount - 1)
      {
        continue;
      }

      int next = i + 1;
      // Both angles are measured from the top-box centre with Y negated, so gap is positive when
      // the next plane's far end sits lower than this plane's start.
      double startAngle = Math.Atan2(centerY - lineStart.Y, lineStart.X - centerX);
      double nextEndAngle = Math.Atan2(centerY - planes[next].P2L.Y, planes[next].P2L.X - centerX);
      double gap = nextEndAngle - startAngle;
      // Gap below 0.0349 rad (two degrees) and endpoints closer than one fiftieth of the two
      // lengths means joined. Lengths 20 and 30 allow a gap of up to 1.0 unit.
      if (gap >= 0.0 && gap < 0.03490658503988659)
      {
        float jointDistance = Distance(planes[i].P1L, planes[next].P2L);
        float length = Distance(planes[i].P1L, planes[i].P2L);
        float nextLength = Distance(planes[next].P1L, planes[next].P2L);
        if (jointDistance < (length + nextLength) / 50f)
        {
          joined[i] = true;
        }
      }

      // A negative gap means the two planes overlap in angle. The ray from the centre through this
      // plane's start end is extended onto the next plane; u of 1 or more means the crossing lies
      // past that end, so the next plane is trimmed to it.
      if (gap < 0.0)
      {
        rayStart = new PointF(centerX, centerY);
        rayEnd = (bRevPlane[i] ? planes[i].P2L : planes[i].P1L);
        LineSLineS(rayStart, rayEnd, planes[next].P1L, planes[next].P2L, out u);
        if (u >= 1.0)
        {
          crossing.X = (float)(rayStart.X + u * (rayEnd.X - rayStart.X));
          crossing.Y = (float)(rayStart.Y + u * (rayEnd.Y - rayStart.Y));
          if (bRevPlane[next])
          {
            planes[next].P1L = crossing;
          }
          else
          {
            planes[next].P2L = crossing;
          }
        }
        else
        {
          // Otherwise the ray through the next plane's end cuts this plane, and this plane is
          // trimmed instead. The join test is then repeated on the trimmed ends.
          rayEnd = (bRevPlane[next] ? planes[next].P1L : planes[next].P2L);
          LineSLineS(rayStart, rayEnd, planes[i].P1L, planes[i].P2L, out u);
          crossing.X = (float)(rayStart.X + u * (rayEnd.X - rayStart.X));
          crossing.Y = (float)(rayStart.Y + u * (rayEnd.Y - rayStart.Y));
          if (bRevPlane[i])
          {
            planes[i].P2L = crossing;
          }
          else
          {
            planes[i].P1L = crossing;
          }
        }

        float jointDistance = Distance(planes[i].P1L, planes[next].P2L);
        float length = Distance(planes[i].P1L, planes[i].P2L);
        float nextLength = Distance(planes[next].P1L, planes[next].P2L);
        if (jointDistance < (length + nextLength) / 50f)
        {
          joined[i] = true;
        }
      }

      // The last plane skips this update because of the continue above. All lengths are recomputed
      // together before spreading.
      planeLengths[i] = Distance(planes[i].P1L, planes[i].P2L);
    }

    // A single acoustic box has nothing left to splay; only the top box's aim has been set.
    if (acousticBoxCount == 1)
    {
      return;
    }

    // With fewer acoustic boxes than twice the plane count, all planes are joined, so the boxes
    // are spread over the whole profile as one line.
    if (acousticBoxCount < planeCount * 2)
    {
      for (int i = 0; i < planeCount; i++)
      {
        joined[i] = true;
      }
    }

    // The last plane never joins forward, and the spreading loop relies on this to stop carrying
    // past it.
    joined[planeCount - 1] = false;

    // Advances startBox to the first acoustic non-sub after the top box, but stops on a mechanical
    // adapter, which takes its own splay in the per-box loop below. Each check reads
    // arrayModel[startBox], not arrayModel[box].
    int startBox = firstBox + 1;
    float currentAngle = minAngle;
    for (int box = startBox; box < NumberOfBoxes; box++)
    {
      if (mechEngine.GetUnitType(arrayModel[startBox]) == _UnitType.MECHANICAL_ADAPTER)
      {
        continue;
      }

      if (mechEngine.GetUnitType(arrayModel[startBox]) == _UnitType.ACOUSTICAL_NON_SUB)
      {
        break;
      }

      startBox++;
    }

    // One interval per box after the first, minus one for each unjoined break between planes.
    // Eight acoustic boxes over three planes with one break give 6.
    int segmentsToFill = acousticBoxCount - 1;
    for (int i = 0; i < planeCount - 1; i++)
    {
      if (!joined[i])
      {
        segmentsToFill--;
      }
    }

    totalLength = 0f;
    for (int i = 0; i < planeCount; i++)
    {
      planeLengths[i] = Distance(planes[i].P1L, planes[i].P2L);
      totalLength += planeLengths[i];
    }

    // Initial spacing is half of an even share. For example, length 60 over 6 intervals gives 5;
    // the iterations below enlarge it.
    float step = totalLength / (2 * segmentsToFill);
    PointsAS = new PointF[acousticBoxCount];
    PointsASnum = new int[acousticBoxCount];
    for (int i = 0; i < acousticBoxCount; i++)
    {
      PointsASnum[i] = 0;
    }

    // The first target is the aim end of the first plane, and its distance from TopArray is the
    // reference for the weighting.
    PointsAS[0] = planes[0].P2L;

    DistLim = (totalLength <= 100f ? 0.1f : 0.2f);

    float firstPointDistance = Distance(TopArray, PointsAS[0]);

    // At most 100 passes. Each pass walks the planes placing acousticBoxCount - 1 points, then
    // rescales step until the last point lands within DistLim of the last plane's far end.
    for (int iteration = 0; iteration < 100; iteration++)
    {
      float covered = 0f;
      int segment = 0;
      lineStart = planes[segment].P1L;
      lineEnd = planes[segment].P2L;
      float coveredTotal = 0f;
      for (int i = 1; i < acousticBoxCount; i++)
      {
        float target = covered + step;
        float deltaX = lineEnd.X - lineStart.X;
        float deltaY = lineEnd.Y - lineStart.Y;
        float fraction = target / planeLengths[segment];
        PointF probe = (bRevPlane[segment] ? new PointF(lineStart.X + fraction * deltaX, lineStart.Y + fraction * deltaY) : new PointF(lineEnd.X - fraction * deltaX, lineEnd.Y - fraction * deltaY));
        float probeDistance = Distance(TopArray, probe);
        // Farther probes get shorter increments. With the first point 10 away and a probe 40 away,
        // the weight is (10/40)^0.5 = 0.5, so that increment is half a step.
        float weight = (float)Math.Pow(firstPointDistance / probeDistance, power);
        float increment = step * weight;
        covered += increment;
        coveredTotal += increment;
        // Leftover distance carries onto the next plane. It then skips up to four more planes in a
        // row, but only while they are joined and shorter than what remains.
        if (covered > planeLengths[segment] && segment < planeCount - 1)
        {
          covered -= planeLengths[segment];
          segment++;
          lineStart = planes[segment].P1L;
          lineEnd = planes[segment].P2L;
          for (int skip = 0; skip < 4 && segment < planeCount - 1 && covered > planeLengths[segment] && joined[segment]; skip++)
          {
            covered -= planeLengths[segment];
            segment++;
            lineStart = planes[segment].P1L;
            lineEnd = planes[segment].P2L;
          }
        }

        deltaX = lineEnd.X - lineStart.X;
        deltaY = lineEnd.Y - lineStart.Y;
        fraction = covered / planeLengths[segment];
        if (bRevPlane[segment])
        {
          PointsAS[i] = new PointF(lineStart.X + fraction * deltaX, lineStart.Y + fraction * deltaY);
        }
        else
        {
          PointsAS[i] = new PointF(lineEnd.X - fraction * deltaX, lineEnd.Y - fraction * deltaY);
        }

        PointsASnum[i] = segment;
      }

      if (Distance(planes[planeCount - 1].P1L, PointsAS[acousticBoxCount - 1]) < DistLim)
      {
        break;
      }

      // Step correction from the length actually covered. A total of 60 with 48 covered gives
      // ratio 1.25, and the step grows by 1.25^0.5 ≈ 1.118.
      float ratio = (power > 0.5f ? (float)Math.Sqrt(totalLength / coveredTotal) : (totalLength / coveredTotal));
      step *= (float)Math.Pow(ratio, power);
    }

    // Walks the boxes below the top one. pointIndex = box - firstBox maps each to its target, and
    // firstAngleIndex is the lower bound in its Angles list, carried between boxes so splay only
    // grows within a stretch.
    int previousSegment = 0;
    int firstAngleIndex = 0;
    bool reachedMaxAngle = false;
    for (int box = startBox; box <= lastBox; box++)
    {
      // When the unit before this box is a mechanical adapter, the box is skipped. firstBox,
      // lastBox and NumberOfBoxes all grow by one, so the box-to-point mapping stays aligned and
      // the loop reaches one box further.
      if (mechEngine.GetUnitType(arrayModel[box - 1]) == _UnitType.MECHANICAL_ADAPTER)
      {
        firstBox++;
        NumberOfBoxes++;
        lastBox++;
        continue;
      }

      int pointIndex = box - firstBox;
      int segment = PointsASnum[pointIndex];
      lineStart = planes[segment].P1L;
      lineEnd = planes[segment].P2L;
      // Moving onto a new plane resets the lower bound to 0 only when the previous plane was not
      // joined to the next one.
      if (previousSegment != segment)
      {
        if (!joined[previousSegment])
        {
          firstAngleIndex = 0;
        }

        previousSegment = segment;
      }

      if (mechEngine.GetUnitType(arrayModel[box]) == _UnitType.MECHANICAL_ADAPTER)
      {
        firstAngleIndex = 0;
      }

      int lastAngleIndex = Objects[box].Angles.Length - 1;
      // The aim is still upward and the whole plane lies below the box centre. The lower bound is
      // then raised to the first angle that turns the ray downward; if none does, it ends at the
      // last index.
      if (currentAngle < 0f && Math.Max(lineStart.Y, lineEnd.Y) < TopArray.Y + Objects[box].CenterPnt.Y)
      {
        for (int a = firstAngleIndex; a <= lastAngleIndex; a++)
        {
          rayAngle = currentAngle + MathHelper.Deg2Rad(Objects[box].Angles[a], 4);
          firstAngleIndex = a;
          if (rayAngle > 0f)
          {
            break;
          }
        }
      }

      // Rays 100 units long from the box centre at the accumulated aim plus each candidate angle
      // are intersected with the current plane's line, using u even outside the segment.
      for (int a = firstAngleIndex; a <= lastAngleIndex; a++)
      {
        rayAngle = currentAngle + MathHelper.Deg2Rad(Objects[box].Angles[a], 4);
        float boxX = TopArray.X + Objects[box].CenterPnt.X;
        float boxY = TopArray.Y + Objects[box].CenterPnt.Y;
        rayStart.X = boxX;
        rayStart.Y = boxY;
        rayEnd.X = (float)(boxX + 100.0 * Math.Cos(rayAngle));
        rayEnd.Y = (float)(boxY - 100.0 * Math.Sin(rayAngle));

        LineSLineS(lineStart, lineEnd, rayStart, rayEnd, out u);
        float hitX = (float)(lineStart.X + u * (lineEnd.X - lineStart.X));
        int chosen = a;
        // On a reversed plane the search stops at the first hit past the target in +X. It keeps
        // that angle when it is the lower bound, or when the overshoot is under 0.5% of hitX;
        // otherwise it steps back one entry.
        if (bRevPlane[segment])
        {
          if (hitX > PointsAS[pointIndex].X)
          {
            if (a == firstAngleIndex && box > 1)
            {
              chosen = a;
              Objects[box].ObjectAngle = Objects[box].Angles[a];
            }
            else if (hitX - PointsAS[pointIndex].X < hitX * 0.005f)
            {
              chosen = a;
              Objects[box].ObjectAngle = Objects[box].Angles[a];
            }
            else
            {
              chosen = ((a == firstAngleIndex) ? a : (a - 1));
              Objects[box].ObjectAngle = Objects[box].Angles[chosen];
            }

            arrayModel[box].AngleLabel = Objects[box].ObjectAngle;

            if (chosen > firstAngleIndex)
            {
              firstAngleIndex = chosen;
            }

            break;
          }
        }
        else if (hitX < PointsAS[pointIndex].X)
        {
          if (a == firstAngleIndex && box > 1)
          {
            chosen = a;
            Objects[box].ObjectAngle = Objects[box].Angles[a];
          }
          else
          {
            float tolerance = hitX * 0.05f;
            if (arrayModel[box].ProductId == "VTX_V20_DF")
            {
              tolerance = hitX * 0.1f;
            }

            if (PointsAS[pointIndex].X - hitX < tolerance)
            {
              chosen = a;
              Objects[box].ObjectAngle = Objects[box].Angles[a];
            }
            else
            {
              chosen = ((a == firstAngleIndex) ? a : (a - 1));
              Objects[box].ObjectAngle = Objects[box].Angles[chosen];
            }
          }

          arrayModel[box].AngleLabel = Objects[box].ObjectAngle;

          if (chosen > firstAngleIndex)
          {
            firstAngleIndex = chosen;
          }

          // After a box fell back to its largest angle, the next box's search starts again from
          // index 0.
          if (reachedMaxAngle)
          {
            firstAngleIndex = 0;
          }

          if (PointsASnum[pointIndex] != PointsASnum[pointIndex - 1] && !joined[PointsASnum[pointIndex - 1]])
          {
            firstAngleIndex = 0;
          }

          reachedMaxAngle = false;
          break;
        }

        // No candidate reached the target, so the largest list entry is used. The flag makes the
        // following box restart its search from the beginning.
        if (a == lastAngleIndex)
        {
          Objects[box].ObjectAngle = Objects[box].Angles[lastAngleIndex];
          arrayModel[box].AngleLabel = Objects[box].Angles[lastAngleIndex];
          if (arrayModel[box].ProductId == "VTX_V20")
          {
            arrayModel[box].AngleRelative = Objects[box].Angles[lastAngleIndex];
          }

          reachedMaxAngle = true;
          break;
        }
      }

      // Splay is cumulative: each box's chosen angle is added to the aim the next box starts from.
      currentAngle += MathHelper.Deg2Rad(Objects[box].ObjectAngle, 4);

      if (arrayModel[box].ProductId != "VTX_V20" && arrayModel[box].ProductId != "VTX_V20_DF")
      {
        mechEngine.SetUserInput(ref arrayModel, bV20: false);
      }

      // Engine pass after each box, then acoustic centres are re-read for every acoustic unit, so
      // the next box's ray starts from its updated position.
      mechEngine.SetUserInput(ref arrayModel, bV20: false);
      mechEngine.GeometricCalcs(arrayModel, forPrintPDF: false);
      for (int i = 0; i < NumberOfBoxes; i++)
      {
        if (ProductStore.IsAcousticalUnit(arrayModel[i]))
        {
          Objects[i].CenterPnt = mechEngine.GetAcousticCenter(i);
        }
      }
    }
  }

  /// <summary>
  /// Spreads points over the working planes from segment iC for the units from nBst up to nBend,
  /// and returns the index of the plane the last point lies on. joinedLength sums plane lengths
  /// from iC through the first unjoined one and is the length the steps are rescaled toward. Each
  /// of up to 100 passes weights steps by (L0/distance)^Pow, and stops when the last point lies
  /// left of its plane's P1L and within DistLim of it.
  /// </summary>
  private int CalcPoints(PlanesGMS[] PlaneGMS, float dL0, float L0, float[] l, bool[] bCnt, int iC, int nBst, int nBend, int nTopBox0, float Pow, int[] NumberBoxes)
  {
    float step = dL0;
    int firstPoint = nBst - nTopBox0;
    int pointIndex = firstPoint;
    float covered = 0f;
    PointF lineStart = PlaneGMS[iC].P1L;
    PointF lineEnd = PlaneGMS[iC].P2L;
    float coveredTotal = 0f;
    float ratio = 1.05f;
    float joinedLength = 0f;
    for (int i = iC; i < PlaneGMS.Length; i++)
    {
      joinedLength += l[i];
      if (!bCnt[i])
      {
        break;
      }
    }

    // The first point sits at the aim-side end of plane iC, chosen by its reversed flag.
    PointsAS[pointIndex] = (bRevPlane[iC] ? PlaneGMS[iC].P1L : PlaneGMS[iC].P2L);
    PointsASnum[pointIndex] = iC;
    int segment = iC;
    float endDistance = 0f;
    // The range is widened to at least one unit. It is capped at the last unit, or the one before
    // it when the final unit is not acoustic.
    if (nBend == nBst)
    {
      nBend++;
    }

    int unitCount = arrayModel.unitsInArray.Count();
    if (!ProductStore.IsAcousticalUnit(arrayModel.Last))
    {
      unitCount--;
    }

    if (nBend > unitCount - 1)
    {
      nBend = unitCount - 1;
    }

    int lastSegment = PlaneGMS.Length - 1;
    int lastPoint = PointsASnum.Length - 1;
    for (int iteration = 0; iteration < 100; iteration++)
    {
      segment = iC;
      pointIndex = firstPoint + 1;
      covered = 0f;
      lineStart = PlaneGMS[segment].P1L;
      lineEnd = PlaneGMS[segment].P2L;
      float deltaX = lineEnd.X - lineStart.X;
      float deltaY = lineEnd.Y - lineStart.Y;
      coveredTotal = 0f;
      for (int box = nBst; box < nBend; box++)
      {
        if (ProductStore.IsAcousticalUnit(arrayModel[box]))
        {
          float fraction = (covered + step) / l[segment];
          // Probes are always measured back from P2L, while the stored points below follow each
          // plane's reversed flag.
          PointF probe = new PointF(lineEnd.X - fraction * deltaX, lineEnd.Y - fraction * deltaY);
          float probeDistance = Distance(TopArray, probe);
          float weight = (float)Math.Pow(L0 / probeDistance, Pow);
          covered += step * weight;
          coveredTotal += step * weight;
          if (segment < PlaneGMS.Length - 1 && covered > l[segment] && bCnt[segment])
          {
            covered -= l[segment];
            if (segment < lastSegment)
            {
              segment++;
            }

            lineStart = PlaneGMS[segment].P1L;
            lineEnd = PlaneGMS[segment].P2L;
            // A plane with no boxes assigned skips placing a point for this unit, so pointIndex
            // does not advance.
            if (NumberBoxes[segment] == 0)
            {
              continue;
            }

            if (covered > l[segment] && bCnt[segment])
            {
              covered -= l[segment];
              segment++;
              if (segment < lastSegment)
              {
                segment++;
              }

              lineStart = PlaneGMS[segment].P1L;
              lineEnd = PlaneGMS[segment].P2L;
            }

            deltaX = lineEnd.X - lineStart.X;
            deltaY = lineEnd.Y - lineStart.Y;
          }

          fraction = covered / l[segment];
          if (bRevPlane[segment])
          {
            PointsAS[pointIndex] = new PointF(lineStart.X + fraction * deltaX, lineStart.Y + fraction * deltaY);
          }
          else
          {
            PointsAS[pointIndex] = new PointF(lineEnd.X - fraction * deltaX, lineEnd.Y - fraction * deltaY);
          }

          PointsASnum[pointIndex] = segment;
          // pointIndex stops at the last slot, so extra units overwrite the final point instead of
          // indexing past the array.
          if (pointIndex < lastPoint)
          {
            pointIndex++;
          }
        }
      }

      endDistance = Distance(PlaneGMS[segment].P1L, PointsAS[pointIndex - 1]);
      if (PointsAS[pointIndex - 1].X < PlaneGMS[segment].P1L.X && endDistance < DistLim)
      {
        break;
      }

      // Step correction by the square root of the wanted length over the covered length. For
      // example, 50 over 32 gives √1.5625 = 1.25.
      ratio = joinedLength / coveredTotal;
      step *= (float)Math.Sqrt(ratio);
    }

    return segment;
  }

  /// <summary>
  /// Returns one angle per unit, in unitsInArray order. The first non-sub unit contributes its
  /// Objects ObjectAngle, and every other unit contributes the model's AngleLabel.
  /// </summary>
  private List<float> GetAdjustedAngles()
  {
    List<float> list = new List<float>();

    int index = 0;
    float angle;
    while (index < arrayModel.unitsInArray.Length)
    {
      angle = ((arrayModel.IndexOfFirstNonSubWoofer == index) ? Objects[index].ObjectAngle : arrayModel.unitsInArray[index].AngleLabel);
      list.Add(angle);
      index++;
    }

    return list;
  }

  /// <summary>
  /// Path taken when IsFlown is false. Boxes are indexed downward from the first non-sub unit (box
  /// 0 last). The model's Y and Z become the 2D X and Y, offset by BottomArray.Y. Planes marked
  /// architectural, hidden or virtual are ignored. The outer loop repeats the whole fit until the
  /// reference angle stops changing.
  /// </summary>
  public void CalculateSplayGS()
  {
    NumberOfBoxes = Objects.Length;
    NumberOfPlanes = VenuePlanes.Length;
    mechEngine.GeometricCalcsGS(arrayModel, false);

    float maxAngle = -100f;
    int planeCount = 0;
    int[] planeOrder = new int[NumberOfPlanes];
    bool[] reversed = new bool[NumberOfPlanes];
    float[] planeDistances = new float[NumberOfPlanes];
    float[] planeLengths = new float[NumberOfPlanes];
    float[] planeAngles = new float[NumberOfPlanes];
    float totalLength = 0f;
    // Units from index 0 through the first non-sub, which is the number of boxes this path places.
    int boxCount = arrayModel.IndexOfFirstNonSubWoofer + 1;
    int topBox = arrayModel.IndexOfFirstNonSubWoofer;

    BottomArray = TopArray - new SizeF(arrayModel.array_top.Y, arrayModel.array_top.Z);

    for (int i = 0; i < NumberOfBoxes; i++)
    {
      Objects[i].CenterPnt = mechEngine.GetAcousticCenter(i);
    }

    Point3D center = arrayModel.output[topBox].GetAcousticalCenter();
    float centerX = center.Y;
    float centerY = center.Z + BottomArray.Y;
    Plane plane;
    // Angle and distance are taken to each plane's P1L, since no entry of reversed is set. The
    // largest angle, meaning the steepest downward end, picks the first plane.
    for (int i = 0; i < NumberOfPlanes; i++)
    {
      if (VenuePlanes[i].IsArchitectural || VenuePlanes[i].IsHidden || VenuePlanes[i].IsVirtual)
      {
        continue;
      }

      planeCount++;

      planeLengths[i] = VenuePlanes[i].Length();
      plane = VenuePlanes[i];
      float angleToStart = (float)Math.Atan2(centerY - plane.P1L.Y, plane.P1L.X - centerX);
      float angleToEnd = (float)Math.Atan2(centerY - plane.P2L.Y, plane.P2L.X - centerX);

      PointF pFrom = new PointF(centerX, centerY);
      float distanceToStart = Distance(pFrom, plane.P1L);
      float distanceToEnd = Distance(pFrom, plane.P2L);

      planeAngles[i] = (reversed[i] ? angleToEnd : angleToStart);
      planeDistances[i] = (reversed[i] ? distanceToEnd : distanceToStart);

      if (maxAngle < planeAngles[i])
      {
        maxAngle = planeAngles[i];
        planeOrder[0] = i;
      }

      totalLength += planeLengths[i];
    }

    Plane firstPlane = VenuePlanes[planeOrder[0]];
    int angleBox = arrayModel.IndexOfFirstNonSubWoofer;
    // The unit whose angle tilts the array is the unit after the first non-sub when that unit is a
    // base plate, mechanical frame or ground piece. Otherwise it is the model's first unit when
    // that is one of these, and otherwise the first non-sub itself.
    if (ProductStore.IsBasePlate(arrayModel[angleBox + 1]) ||
        ProductStore.IsMechanicalFrame(arrayModel[angleBox + 1]) ||
        ProductStore.IsMechanicalGround(arrayModel[angleBox + 1]))
    {
      angleBox++;
    }
    else
    {
      if (ProductStore.IsBasePlate(arrayModel[arrayModel.IndexOfFirst])
          || ProductStore.IsMechanicalFrame(arrayModel[arrayModel.IndexOfFirst])
          || ProductStore.IsMechanicalGround(arrayModel[arrayModel.IndexOfFirst]))
      {
        angleBox = arrayModel.IndexOfFirst;
      }
    }

    // Snaps the aim, converted to degrees and negated, to a value from that unit's angle list.
    SetObjectAngleBotGS(angleBox, -maxAngle / MathHelper.DEG_TO_RAD);

    arrayModel[angleBox].AngleLabel = Objects[angleBox].ObjectAngle;

    // Up to Objects.Length passes. Whenever the snapped reference angle differs from the stored
    // label, k is reset, so the loop ends only after Objects.Length - 1 further passes with the
    // angle unchanged.
    int iterations = Objects.Length;
    for (int k = 0; k < iterations; k++)
    {
      mechEngine.GeometricCalcsGS(arrayModel, false);

      // The engine recomputes array_top each pass, so TopArray is rebuilt from the fixed
      // BottomArray.
      TopArray = BottomArray + new SizeF(arrayModel.array_top.Y, arrayModel.array_top.Z);

      center = arrayModel.output[topBox].GetAcousticalCenter();
      centerX = center.Y;
      centerY = center.Z + BottomArray.Y;

      float bottomAngle;
      if (!reversed[planeOrder[0]])
      {
        bottomAngle = (float)Math.Atan2(centerY - firstPlane.P1L.Y, firstPlane.P1L.X - centerX);
      }
      else
      {
        bottomAngle = (float)Math.Atan2(centerY - firstPlane.P2L.Y, firstPlane.P2L.X - centerX);
      }

      SetObjectAngleBotGS(angleBox, -bottomAngle / MathHelper.DEG_TO_RAD);

      if (arrayModel[angleBox].AngleLabel != Objects[angleBox].ObjectAngle)
      {
        k = 0;
      }

      arrayModel[angleBox].AngleLabel = Objects[angleBox].ObjectAngle;

      mechEngine.GeometricCalcsGS(arrayModel, false);

      TopArray = BottomArray + new SizeF(arrayModel.array_top.Y, arrayModel.array_top.Z);
      int lastPlane = planeCount - 1;
      maxAngle = MathHelper.Deg2Rad(-arrayModel[angleBox].AngleLabel, 4);

      // The remaining planes are ordered by distance from the reference centre, nearest first.
      // planeDistances were measured once from the initial centre.
      if (planeCount > 1)
      {
        bool alreadyOrdered = false;
        for (int order = 1; order < NumberOfPlanes; order++)
        {
          float nearest = 10000f;
          for (int p = 0; p < NumberOfPlanes; p++)
          {
            if (!VenuePlanes[p].IsArchitectural && !VenuePlanes[p].IsHidden && !VenuePlanes[p].IsVirtual)
            {
              alreadyOrdered = false;
              for (int m = 0; m < order; m++)
              {
                if (p == planeOrder[m])
                {
                  alreadyOrdered = true;
                  break;
                }
              }

              if (!alreadyOrdered && nearest > planeDistances[p])
              {
                nearest = planeDistances[p];
                planeOrder[order] = p;
              }
            }
          }
        }
      }

      PlanesGMS[] planes = new PlanesGMS[planeCount];

      for (int p = 0; p < planeCount; p++)
      {
        Plane orderedPlane = VenuePlanes[planeOrder[p]];

        if (reversed[planeOrder[p]])
        {
          planes[p].P1L = orderedPlane.P2L;
          planes[p].P2L = orderedPlane.P1L;
        }
        else
        {
          planes[p].P1L = orderedPlane.P1L;
          planes[p].P2L = orderedPlane.P2L;
        }
      }

      bool[] joined = new bool[NumberOfPlanes];
      PointF lineStart = default(PointF);
      PointF lineEnd = default(PointF);
      PointF rayStart = default(PointF);
      PointF rayEnd = default(PointF);
      PointF crossing = default(PointF);
      double u;

      for (int i = 0; i < planeCount; i++)
      {
        lineStart = planes[i].P1L;
        lineEnd = planes[i].P2L;
        planeLengths[i] = Distance(planes[i].P1L, planes[i].P2L);
        center = arrayModel.output[topBox].GetAcousticalCenter();
        centerX = center.Y;
        centerY = center.Z + BottomArray.Y;

        joined[i] = false;
        if (i >= planeCount - 1)
        {
          continue;
        }

        int next = i + 1;
        PointF origin = new PointF(centerX, centerY);
        float endAngle = (float)Math.Atan2(origin.Y - lineEnd.Y, lineEnd.X - origin.X);

        float nextStartAngle = (float)Math.Atan2(origin.Y - planes[next].P1L.Y, planes[next].P1L.X - origin.X);

        // Same-direction gaps below 0.0524 rad (three degrees), with ends closer than one
        // twenty-fifth of the two lengths, are merged at their midpoint. Lengths 10 and 15 allow
        // up to 1.0 unit.
        float gap = endAngle - nextStartAngle;
        if (gap >= 0f && gap < 0.05235987755982988)
        {
          float jointDistance = Distance(planes[i].P2L, planes[next].P1L);
          float length = Distance(planes[i].P1L, planes[i].P2L);
          float nextLength = Distance(planes[next].P1L, planes[next].P2L);
          if (jointDistance < (length + nextLength) / 25f)
          {
            crossing.X = (planes[i].P2L.X + planes[next].P1L.X) / 2f;
            crossing.Y = (planes[i].P2L.Y + planes[next].P1L.Y) / 2f;
            planes[i].P2L = crossing;
            planes[next].P1L = crossing;
            joined[i] = true;
          }
        }
        else if (gap < 0f)
        {
          // These intersections are taken from the array centre.
          rayStart = origin;
          rayEnd = planes[next].P2L;
          // A trim happens only when this plane's segment meets the ray towards the next plane's
          // P2L, but the pair is marked joined either way.
          if (LineSLineS(lineStart, lineEnd, rayStart, rayEnd, out u))
          {
            rayEnd = planes[i].P1L;
            LineSLineS(rayStart, rayEnd, planes[next].P1L, planes[next].P2L, out u);
            if (u > 1.0)
            {
              crossing.X = (float)(rayStart.X + u * (rayEnd.X - rayStart.X));
              crossing.Y = (float)(rayStart.Y + u * (rayEnd.Y - rayStart.Y));
              planes[next].P2L = crossing;
            }
            else
            {
              rayEnd = planes[next].P2L;
              LineSLineS(rayStart, rayEnd, planes[i].P1L, planes[i].P2L, out u);
              crossing.X = (float)(rayStart.X + u * (rayEnd.X - rayStart.X));
              crossing.Y = (float)(rayStart.Y + u * (rayEnd.Y - rayStart.Y));
              planes[i].P1L = crossing;
            }
          }

          joined[i] = true;
        }
      }

      // boxCount of 1 means only the reference box exists, so the method ends after the first
      // pass.
      if (boxCount == 1)
      {
        return;
      }

      int box = topBox - 1;
      float currentAngle = maxAngle;
      totalLength = 0f;
      for (int i = 0; i < planeCount; i++)
      {
        planeLengths[i] = Distance(planes[i].P1L, planes[i].P2L);
        totalLength += planeLengths[i];
      }

      int segments = boxCount - 1;
      for (int i = 0; i < lastPlane; i++)
      {
        if (!joined[i])
        {
          segments--;
        }
      }

      // Even spacing over all planes. Unjoined breaks each remove one interval, as in the flown
      // path.
      float step = totalLength / segments;
      for (int i = 0; i < planeCount; i++)
      {
        // A plane joined to the one before it was already covered as part of that plane's joined
        // run.
        if (i > 0 && joined[i - 1])
        {
          continue;
        }

        if (box < 0)
        {
          break;
        }

        lineStart = planes[i].P1L;
        lineEnd = planes[i].P2L;

        int boxesOnPlane;
        if (joined[i])
        {
          totalLength = 0f;
          for (int p = i; p < planeCount; p++)
          {
            totalLength += planeLengths[p];
            if (!joined[p])
            {
              break;
            }
          }

          // Boxes on a plane are its length over the spacing, rounded up from .75, plus one.
          // Length 12 with step 5 gives 2 + 1 = 3.
          boxesOnPlane = (int)(totalLength / step + 0.25f) + 1;
        }
        else
        {
          boxesOnPlane = (int)(planeLengths[i] / step + 0.25f) + 1;
        }

        // The last of several planes takes every remaining box, and each plane gets at least two.
        if (i > 0 && i == planeCount - 1)
        {
          boxesOnPlane = box + 1;
        }

        if (boxesOnPlane == 1)
        {
          boxesOnPlane++;
        }

        // Each plane after the first needs a transition box that turns the aim from the previous
        // plane to this plane's start. Needed angles above the largest allowed angle are met by
        // stacking boxes at maximum splay.
        if (i > 0)
        {
          center = arrayModel.output[box].GetAcousticalCenter();
          centerX = center.Y;
          centerY = center.Z + BottomArray.Y;

          float startAngle = (float)Math.Atan2(centerY - planes[i].P1L.Y, planes[i].P1L.X - centerX);

          bool planeShortened = false;
          // A plane start above the current aim needs no extra turn, so the transition box gets 0.
          if (startAngle > currentAngle)
          {
            Objects[box].ObjectAngle = 0f;
          }
          else
          {
            float neededAngle = (currentAngle - startAngle) / MathHelper.DEG_TO_RAD;
            int maxIndex = Objects[box].Angles.Length - 1;
            // Compares the needed angle in degrees with the largest value of the angle list.
            bool exceedsMax = neededAngle > Objects[box].Angles[maxIndex];
            for (int p = 0; p < boxesOnPlane + 1 && neededAngle > Objects[box].Angles[maxIndex]; p++)
            {
              Objects[box].ObjectAngle = Objects[box].Angles[maxIndex];
              currentAngle -= MathHelper.Deg2Rad(Objects[box].ObjectAngle, 4);
              center = arrayModel.output[box].GetAcousticalCenter();
              centerX = center.Y;
              centerY = center.Z + BottomArray.Y;
              startAngle = (float)Math.Atan2(centerY - planes[i].P1L.Y, planes[i].P1L.X - centerX);
              neededAngle = (currentAngle - startAngle) / MathHelper.DEG_TO_RAD;
              box--;
              boxesOnPlane--;
              if (box < 0)
              {
                break;
              }

              maxIndex = Objects[box].Angles.Length - 1;
            }

            if (box < 0)
            {
              break;
            }

            // If stacking at maximum left less than three degrees to go, the plane is cut where
            // the current aim ray meets it. The transition box is then not consumed and
            // boxesOnPlane regains one.
            if (neededAngle < 3f && exceedsMax)
            {
              float rayEndX = (float)(centerX + 10.0 * Math.Cos(currentAngle));
              float rayEndY = (float)(centerY - 10.0 * Math.Sin(currentAngle));
              rayStart.X = centerX;
              rayStart.Y = centerY;
              rayEnd.X = rayEndX;
              rayEnd.Y = rayEndY;
              LineSLineS(lineStart, lineEnd, rayStart, rayEnd, out u);
              float hitX = (float)(lineStart.X + u * (lineEnd.X - lineStart.X));
              float hitY = (float)(lineStart.Y + u * (lineEnd.Y - lineStart.Y));
              planes[i].P2L = new PointF(hitX, hitY);
              planeLengths[i] = Distance(planes[i].P1L, planes[i].P2L);
              planeShortened = true;
              boxesOnPlane++;
              if (!joined[i])
              {
                totalLength = 0f;
                for (int p = i; p < planeCount; p++)
                {
                  totalLength += planeLengths[p];
                  if (!joined[p])
                  {
                    break;
                  }
                }
              }
            }
            else
            {
              SetObjectAngleGS(box, neededAngle);
              arrayModel[box].AngleLabel = Objects[box].ObjectAngle;
            }
          }

          // The transition box is consumed only when the plane was not shortened.
          if (!planeShortened)
          {
            currentAngle -= MathHelper.Deg2Rad(Objects[box].ObjectAngle, 4);
            box--;
          }
        }

        float spacing;
        if (joined[i])
        {
          // Interval between targets: a joined run or single plane of length 12 with 3 boxes gives
          // 6.
          spacing = totalLength / (boxesOnPlane - 1);
        }
        else
        {
          spacing = planeLengths[i] / (boxesOnPlane - 1);
        }

        // Places boxesOnPlane - 1 boxes downward from box, each aiming at a target covered units
        // from the current plane's P1L. The target moves onto following joined planes when it
        // passes a plane's end.
        int remaining = box;
        int segment = i;
        float covered = 0f;
        int lastBoxOnPlane = box - boxesOnPlane + 1;
        int current = box;
        while (remaining > lastBoxOnPlane)
        {
          if (current < 0)
          {
            break;
          }

          covered += spacing;
          for (int p = segment; p < planeCount; p++)
          {
            if (!(covered > planeLengths[segment]) || !joined[segment])
            {
              break;
            }

            covered -= planeLengths[segment];
            segment++;
            lineStart = planes[segment].P1L;
            lineEnd = planes[segment].P2L;
          }

          remaining--;
          float previousDistance = 0f;
          int minIndex = 0;
          int maxIndex = Objects[current].Angles.Length - 1;
          for (int a = minIndex; a <= maxIndex; a++)
          {
            // Candidates go through the Angles list in order, each subtracted from the accumulated
            // aim. Rays are 10 units long from the box's current acoustic centre.
            float tryAngle = currentAngle - MathHelper.Deg2Rad(Objects[current].Angles[a], 4);
            center = arrayModel.output[current].GetAcousticalCenter();
            centerX = center.Y;
            centerY = center.Z + BottomArray.Y;
            float rayEndX = (float)(centerX + 10.0 * Math.Cos(tryAngle));
            float rayEndY = (float)(centerY - 10.0 * Math.Sin(tryAngle));
            rayStart.X = centerX;
            rayStart.Y = centerY;
            rayEnd.X = rayEndX;
            rayEnd.Y = rayEndY;
            LineSLineS(lineStart, lineEnd, rayStart, rayEnd, out u);
            // An intersection behind the plane's start is skipped. One past the plane's end is
            // taken at once.
            if (u < 0.0)
            {
              continue;
            }

            float hitX = (float)(lineStart.X + u * (lineEnd.X - lineStart.X));
            float hitY = (float)(lineStart.Y + u * (lineEnd.Y - lineStart.Y));
            float offsetX = planes[segment].P1L.X - hitX;
            float offsetY = planes[segment].P1L.Y - hitY;
            float hitDistance = (float)Math.Sqrt(offsetX * offsetX + offsetY * offsetY);
            if (u > 1.0)
            {
              Objects[current].ObjectAngle = Objects[current].Angles[a];
              arrayModel[current].AngleLabel = Objects[current].Angles[a];
              break;
            }

            if (hitDistance > covered)
            {
              // Picks whichever of the two neighbouring entries lands nearer the target. Target 6
              // with hits at 5.2 and 6.5 gives 0.5 < 0.8, so the later entry is kept.
              int chosen = ((hitDistance - covered < covered - previousDistance) ? a : ((a > minIndex) ? (a - 1) : minIndex));

              Objects[current].ObjectAngle = Objects[current].Angles[chosen];
              arrayModel[current].AngleLabel = Objects[current].Angles[chosen];
              break;
            }

            previousDistance = hitDistance;
            if (a == maxIndex)
            {
              Objects[current].ObjectAngle = Objects[current].Angles[maxIndex];
              arrayModel[current].AngleLabel = Objects[current].Angles[maxIndex];
            }
          }

          // Splay accumulates downward here, subtracted from the aim the next lower box starts
          // from.
          currentAngle -= MathHelper.Deg2Rad(Objects[current].ObjectAngle, 4);

          mechEngine.GeometricCalcsGS(arrayModel, false);
          TopArray = BottomArray + new SizeF(arrayModel.array_top.Y, arrayModel.array_top.Z);
          current--;
        }

        // Continues with the next lower box on the next plane.
        box = current;
      }
    }
  }

  /// <summary>
  /// Snaps ang to the nearest entry of an ascending Angles list, clamping at both ends, and a tie
  /// goes to the lower entry. With list 0,1,2,3,5: 4.0 gives 3 and 4.2 gives 5.
  /// </summary>
  private void SetObjectAngle(int iB, float ang)
  {
    int lastIndex = Objects[iB].Angles.Length - 1;

    if (ang >= Objects[iB].Angles[lastIndex])
    {
      Objects[iB].ObjectAngle = Objects[iB].Angles[lastIndex];
      return;
    }

    if (ang < Objects[iB].Angles[0])
    {
      Objects[iB].ObjectAngle = Objects[iB].Angles[0];
      return;
    }

    for (int i = 1; i <= lastIndex; i++)
    {
      if (!(Objects[iB].Angles[i] > ang))
      {
        continue;
      }

      float upperGap = Objects[iB].Angles[i] - ang;
      float lowerGap = ang - Objects[iB].Angles[i - 1];

      Objects[iB].ObjectAngle = ((!(upperGap < lowerGap)) ? Objects[iB].Angles[i - 1] : Objects[iB].Angles[i]);
      break;
    }
  }

  /// <summary>
  /// Snaps the reference unit's angle, handling ascending or descending lists, as decided by
  /// comparing the last entry with the first. For ascending lists, an in-range value with only two
  /// entries always gives the first entry. For descending lists, it takes the first entry below ang
  /// and its predecessor. With list 10,5,0, ang 3 gives 5 and ang 1 gives 0, and a tie gives the
  /// larger entry. A two-entry descending list keeps ang unsnapped.
  /// </summary>
  private void SetObjectAngleBotGS(int iB, float ang)
  {
    int lastIndex = Objects[iB].Angles.Length - 1;
    if (Objects[iB].Angles[lastIndex] > Objects[iB].Angles[0])
    {
      if ((double)ang >= Objects[iB].Angles[lastIndex])
      {
        Objects[iB].ObjectAngle = Objects[iB].Angles[lastIndex];
        return;
      }

      if ((double)ang < Objects[iB].Angles[0])
      {
        Objects[iB].ObjectAngle = Objects[iB].Angles[0];
        return;
      }

      if (lastIndex == 1)
      {
        Objects[iB].ObjectAngle = Objects[iB].Angles[0];
        return;
      }

      for (int i = 1; i <= lastIndex; i++)
      {
        if (!(Objects[iB].Angles[i] > (double)ang))
        {
          continue;
        }

        float upperGap = Objects[iB].Angles[i] - ang;
        float lowerGap = ang - Objects[iB].Angles[i - 1];

        Objects[iB].ObjectAngle = ((!((double)upperGap < (double)lowerGap)) ? Objects[iB].Angles[i - 1] : Objects[iB].Angles[i]);
        return;
      }
    }
    else
    {
      if ((double)ang <= Objects[iB].Angles[lastIndex])
      {
        Objects[iB].ObjectAngle = Objects[iB].Angles[lastIndex];
        return;
      }

      if ((double)ang > Objects[iB].Angles[0])
      {
        Objects[iB].ObjectAngle = Objects[iB].Angles[0];
        return;
      }

      if (lastIndex == 1)
      {
        Objects[iB].ObjectAngle = ang;
        return;
      }

      for (int i = 1; i <= lastIndex; i++)
      {
        if (!(Objects[iB].Angles[i] < (double)ang))
        {
          continue;
        }

        float upperGap = Objects[iB].Angles[i] - ang;
        float lowerGap = ang - Objects[iB].Angles[i - 1];

        Objects[iB].ObjectAngle = (((double)upperGap > (double)lowerGap) ? Objects[iB].Angles[i] : Objects[iB].Angles[i - 1]);
        return;
      }
    }
  }

  /// <summary>
  /// Applies the same nearest-entry snapping and tie rule as SetObjectAngle.
  /// </summary>
  private void SetObjectAngleGS(int iB, float ang)
  {
    int lastIndex = Objects[iB].Angles.Length - 1;

    if (ang >= Objects[iB].Angles[lastIndex])
    {
      Objects[iB].ObjectAngle = Objects[iB].Angles[lastIndex];
      return;
    }

    if (ang < Objects[iB].Angles[0])
    {
      Objects[iB].ObjectAngle = Objects[iB].Angles[0];
      return;
    }

    for (int i = 1; i <= lastIndex; i++)
    {
      if (!(Objects[iB].Angles[i] > ang))
      {
        continue;
      }

      float upperGap = Objects[iB].Angles[i] - ang;
      float lowerGap = ang - Objects[iB].Angles[i - 1];

      Objects[iB].ObjectAngle = ((!(upperGap < lowerGap)) ? Objects[iB].Angles[i - 1] : Objects[iB].Angles[i]);
      break;
    }
  }

  /// <summary>
  /// Maps an integer angle through a table chosen by the unit's product id. One id uses GetAngV20,
  /// three ids share GetAngA12, and any other id returns ang unchanged.
  /// </summary>
  public int SetAngPin(ArrayModel ArrayMdl, int n, int ang)
  {
    string productId = ArrayMdl[n].ProductId;
    if (!(productId == "VTX_V20"))
    {
      if (productId == "VTX_A12" || productId == "VTX_A12W" || productId == "VTX_A8")
      {
        return GetAngA12(ArrayMdl, ang);
      }

      return ang;
    }

    return GetAngV20(ArrayMdl, n, ang);
  }

  /// <summary>
  /// Two tables selected by the preceding unit's product id, each defined for 0 to 12, with any
  /// other input giving 0. After that unit, 6 maps to 2; otherwise 6 maps to 9.
  /// </summary>
  private int GetAngV20(ArrayModel ArrayMdl, int n, int ang2)
  {
    if (n > 0 && ArrayMdl[n - 1].ProductId == "VTX_V25_II_CS")
    {
      switch (ang2)
      {
        case 0:
        case 1:
          return 0;
        case 2:
        case 3:
        case 4:
        case 5:
          return 1;
        case 6:
        case 7:
        case 8:
        case 9:
          return 2;
        case 10:
        case 11:
        case 12:
          return 3;
        default:
          return 0;
      }
    }

    switch (ang2)
    {
      case 0:
        return 0;
      case 1:
        return 3;
      case 2:
        return 5;
      case 3:
        return 7;
      case 4:
        return 8;
      case 5:
      case 6:
        return 9;
      case 7:
      case 8:
        return 10;
      case 9:
      case 10:
      case 11:
        return 11;
      case 12:
        return 12;
      default:
        return 0;
    }
  }

  /// <summary>
  /// Table for 0 to 12, non-decreasing from 0 to 10: for example 5 maps to 8 and 12 to 10. Any
  /// other input gives 0.
  /// </summary>
  private int GetAngA12(ArrayModel ArrayMdl, int ang2)
  {
    switch (ang2)
    {
      case 0:
        return 0;
      case 1:
        return 2;
      case 2:
        return 4;
      case 3:
        return 6;
      case 4:
        return 7;
      case 5:
      case 6:
        return 8;
      case 7:
      case 8:
        return 9;
      case 9:
      case 10:
      case 11:
      case 12:
        return 10;
      default:
        return 0;
    }
  }

  /// <summary>
  /// Same nearest-entry snapping and tie rule as SetObjectAngle.
  /// </summary>
  private void SetBoxAngle(int iB, float ang)
  {
    int lastIndex = Objects[iB].Angles.Length - 1;

    if (ang >= Objects[iB].Angles[lastIndex])
    {
      Objects[iB].ObjectAngle = Objects[iB].Angles[lastIndex];
      return;
    }

    if (ang < Objects[iB].Angles[0])
    {
      Objects[iB].ObjectAngle = Objects[iB].Angles[0];
      return;
    }

    for (int i = 1; i <= lastIndex; i++)
    {
      if (!(Objects[iB].Angles[i] > ang))
      {
        continue;
      }

      float upperGap = Objects[iB].Angles[i] - ang;
      float lowerGap = ang - Objects[iB].Angles[i - 1];

      Objects[iB].ObjectAngle = ((!(upperGap < lowerGap)) ? Objects[iB].Angles[i - 1] : Objects[iB].Angles[i]);
      break;
    }
  }

  /// <summary>
  /// The flown path uses this point as the origin for all box positions. The other path overwrites
  /// TopArray after each engine pass.
  /// </summary>
  public void SetTopArray(PointF TopArrayPnt)
  {
    TopArray = TopArrayPnt;
  }

  public void SetBottomArray(PointF BottomArrayPnt)
  {
    BottomArray = BottomArrayPnt;
  }

  /// <summary>
  /// Unlike SetUserInput, copies the elements into a new array of BoxesNum slots. Array.CopyTo
  /// throws if Boxes holds more elements than that. arrayModel is not set here.
  /// </summary>
  public void SetUserInputBoxes(int BoxesNum, ArrayObject[] Boxes)
  {
    NumberOfBoxes = BoxesNum;
    Objects = new ArrayObject[NumberOfBoxes];
    Boxes.CopyTo(Objects, 0);
  }

  /// <summary>
  /// Copies the planes into a new array of PlanesNum slots, with the same CopyTo length rule as the
  /// box setter.
  /// </summary>
  public void SetUserInputPlanes(int PlanesNum, Plane[] VPlanes)
  {
    NumberOfPlanes = PlanesNum;
    VenuePlanes = new Plane[NumberOfPlanes];
    VPlanes.CopyTo(VenuePlanes, 0);
  }

  public bool LineSLineS(PointF pL1A, PointF pL1B, PointF pL2A, PointF pL2B, out double u1)
  {
    double denominator = (pL2B.Y - pL2A.Y) * (pL1B.X - pL1A.X) -
                         (pL2B.X - pL2A.X) * (pL1B.Y - pL1A.Y);
    if (Math.Abs(denominator) < 0.0001)
    {
      u1 = 0.0;
      return false;
    }

    u1 = ((pL2B.X - pL2A.X) * (pL1A.Y - pL2A.Y) -
          (pL2B.Y - pL2A.Y) * (pL1A.X - pL2A.X)) / denominator;
    double u2 = ((pL1B.X - pL1A.X) * (pL1A.Y - pL2A.Y) -
                 (pL1B.Y - pL1A.Y) * (pL1A.X - pL2A.X)) / denominator;

    return !(u1 < 0.0) && !(u1 > 1.0) && !(u2 < 0.0);
  }

  /// <summary>
  /// Euclidean distance, in single precision.
  /// </summary>
  private float Distance(PointF pnt1, PointF pnt2)
  {
    float deltaX = pnt2.X - pnt1.X;
    float deltaY = pnt2.Y - pnt1.Y;
    return (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
  }

  /// <summary>
  /// Rotates a point counter-clockwise by Ang radians about the origin. For example, (1,0) by π/2
  /// gives about (0,1).
  /// </summary>
  private PointF PointRotate(PointF InPoint, float Ang)
  {
    return new PointF((float)((double)InPoint.X * Math.Cos(Ang) - (double)InPoint.Y * Math.Sin(Ang)),
      (float)((double)InPoint.X * Math.Sin(Ang) + (double)InPoint.Y * Math.Cos(Ang)));
  }

  /// <summary>
  /// Working copy of one plane in aiming order, possibly with its ends swapped, trimmed or merged.
  /// Being a struct, each planes[p] element is updated in place by field assignment. P1F/P2F are
  /// the flown path's copies lowered by ear height.
  /// </summary>
  private struct PlanesGMS
  {
    public PointF P1L;

    public PointF P2L;

    public PointF P1F;

    public PointF P2F;
  }
}
