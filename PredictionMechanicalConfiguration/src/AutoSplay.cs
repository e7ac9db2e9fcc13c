/*
 * Prepares the input of the CalcSplay base class for a splay calculation. Each unit in the array
 * becomes an ArrayObject that holds its center point and the angles it may take. Each 2D venue
 * plane is clipped to the marker's R range, lifted by the audience height and kept only if it
 * meets the marker's Z limits. SetUserInput drives this path and hands the results to
 * base.SetUserInput. It also passes a ground point at the loudspeaker's top Z and the JSON text of
 * the array inputs, which serves as the array name.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MechEngLib;
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Settings;
using PredictionSystems;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace PredictionMechanicalConfiguration;

public class AutoSplay : CalcSplay
{
    private readonly IMechanical _mechanical;
    private readonly IVSVenueDataAccess _venueDataAccess;
    /// <summary>
    /// Gives the mechanical unit config, from which the extension bar count of a ground-stacked
    /// mechanical unit is read.
    /// </summary>
    private readonly ILoudspeakersDataAccess _acousticsDataAccess;

    public AutoSplay(IMechanical mechanical, IVSVenueDataAccess venueDataAccess,
        ILoudspeakersDataAccess acousticsDataAccess)
    {
        _mechanical = mechanical;
        _venueDataAccess = venueDataAccess;
        _acousticsDataAccess = acousticsDataAccess;
    }

    /// <summary>
    /// The base input is always set. status is Success when at least one plane passed the limits,
    /// otherwise Failure. A product missing from allArrayAcousticUnits makes First throw rather
    /// than set a status.
    /// </summary>
    public void SetUserInput(out Utilities.StatusCheck.Status status, LoudSpeakerDTO loudSpeakerDTO,
        AutoSplayMarkerModel autoSplayMarker, ArrayInputs arrayInputs,
        List<Acoustic2DPlaneFromAce> planes2d, bool isSuspended, List<ArrayAcousticUnit> allArrayAcousticUnits,
        IList<UnitsRelativeAcoustics> unitsRelativeAcoustic, IList<UnitsRelativeAcoustics> unitsRelativeMechanical,
        AudienceHeights audienceHeights)
    {
        var arrayObjects = new ArrayObject[arrayInputs.UnitsInArray.Count];

        // Acoustic and mechanical units read their center points from two separate lists, each
        // with its own counter. Each list must therefore follow the order of its kind in
        // UnitsInArray. Example: units [A, M, A] use acoustic entries 0 and 1 and mechanical entry
        // 0.
        var countOfAcousticalUnits = 0;
        var countOfMechanicalUnits = 0;

        for (var index = 0; index < arrayInputs.UnitsInArray.Count; index++)
        {
            float[] possibleAngles = null;
            var centerPoint = default(PointF);
            bool isSubWoofer = false;
            var isMechanicalUnit = arrayInputs.UnitsInArray[index].unitType.Equals(UnitType.Mechanical);
            if (!isMechanicalUnit)
            {
                var arrAcousticUnit =
                    allArrayAcousticUnits.First(x => x.ProductId.Equals(arrayInputs.UnitsInArray[index].ProductId));
                isSubWoofer = arrAcousticUnit.AcousticUnitType.Equals(AcousticUnitType.Subwoofer);
                centerPoint = new PointF((float)unitsRelativeAcoustic[countOfAcousticalUnits].AcousticalCenterX.Value,
                    (float)unitsRelativeAcoustic[countOfAcousticalUnits].AcousticalCenterZ.Value);
                countOfAcousticalUnits++;
            }
            else
            {
                centerPoint = new PointF((float)unitsRelativeMechanical[countOfMechanicalUnits].PosX, (float)unitsRelativeMechanical[countOfMechanicalUnits].PosZ);
                countOfMechanicalUnits++;
            }

            // new float[1] holds one zero, so a subwoofer gets only the angle 0.
            if (isSubWoofer)
            {
                possibleAngles = new float[1];
            }
            else
            {
                possibleAngles = GetPossibleAnglesBasedOnConfig(arrayInputs, isSuspended, loudSpeakerDTO, index,
                    isMechanicalUnit);
            }

            arrayObjects[index] = new ArrayObject
            {
                CenterPnt = centerPoint,
                Angles = possibleAngles,
                isAcousticalUnit = !isMechanicalUnit
            };
        }

        var planes = new List<Plane>();
        for (int index = 0; index < planes2d.Count; index++)
        {
            var plane = planes2d[index];
            //Check if the plane given by ACE is within D, if yes add to input
            if (IsPlaneWithinRequiredLimits(in plane, out var mePlane, autoSplayMarker, audienceHeights))
            {
                // Details are fetched only for planes that passed. Any listening height type other
                // than "Standing" counts as not standing.
                var planeData = _venueDataAccess.GetPlaneDetails(plane.Id);
                mePlane.IsStandingHt = planeData.ListeningHeightType.Equals("Standing");

                mePlane.PlaneType = PlaneTypeEnum.Listening;
                planes.Add(mePlane);
            }
        }

        var groundCenterPoint = new PointF(0, (float)loudSpeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition
            .LoudSpeakerTopPosZ);
        var arrayName = JsonConvert.SerializeObject(arrayInputs);
        base.SetUserInput(arrayName, arrayObjects, planes.ToArray(), groundCenterPoint, isSuspended);
        status = planes.Any() ? Utilities.StatusCheck.Status.Success : Utilities.StatusCheck.Status.Failure;
    }

    /// <summary>
    /// Clips both ends to the marker's R range and orders them. The plane is kept only if both ends
    /// pass IsZInRange and the ends do not coincide. A plane lying wholly below both marker R
    /// values, or wholly at or beyond EndPointR, clips both ends to the same point and so is
    /// dropped.
    /// </summary>
    private bool IsPlaneWithinRequiredLimits(in Acoustic2DPlaneFromAce plane, out Plane planeWithinD,
        AutoSplayMarkerModel autoSplayMarker, AudienceHeights audienceHeights)
    {
        planeWithinD = new Plane();
        var start = GetPointsForPlane(autoSplayMarker, plane.P1RZiPhi, plane, audienceHeights);
        planeWithinD.P1F.Set((float)start.Key, (float)start.Value);
        var end = GetPointsForPlane(autoSplayMarker, plane.P2RZiPhi, plane, audienceHeights);
        planeWithinD.P2F.Set((float)end.Key, (float)end.Value);

        // A vertical segment is swapped so that P1 to P2 runs in the same Z direction as the
        // marker. Example: ends at Z 4 then 2, with the marker rising from Z 1 to 5, become 2 then
        // 4.
        if (planeWithinD.P1F.X == planeWithinD.P2F.X &&
            (planeWithinD.P1F.Y > planeWithinD.P2F.Y && autoSplayMarker.StartPointZ < autoSplayMarker.EndPointZ ||
             planeWithinD.P1F.Y < planeWithinD.P2F.Y && autoSplayMarker.StartPointZ > autoSplayMarker.EndPointZ))
        {
            planeWithinD.P1F.Set((float)end.Key, (float)end.Value);
            planeWithinD.P2F.Set((float)start.Key, (float)start.Value);
        }

        var isZInRequiredRange = IsZInRange(planeWithinD, autoSplayMarker);
        return isZInRequiredRange && !(planeWithinD.P1F.X == planeWithinD.P2F.X &&
                                       planeWithinD.P1F.Y == planeWithinD.P2F.Y);
    }

    /// <summary>
    /// Without CanExecute every plane passes. Otherwise both ends, after Truncate, must lie at or
    /// below the larger of StartPointZ and EndPointZ, and there is no lower bound. Example: for a
    /// marker from Z 3 to 8, ends at Z 1 and 6 pass and an end at 9 fails.
    /// </summary>
    private static bool IsZInRange(Plane planeWithinD, AutoSplayMarkerModel autoSplayMarker)
    {
        var isPlaneInRange = false;
        if (!autoSplayMarker.CanExecute)
        {
            isPlaneInRange = true;
        }
        else if (autoSplayMarker.StartPointZ > autoSplayMarker.EndPointZ)
        {
            if (planeWithinD.P1F.Y.Truncate() <= autoSplayMarker.StartPointZ &&
                planeWithinD.P2F.Y.Truncate() <= autoSplayMarker.StartPointZ)
            {
                isPlaneInRange = true;
            }
        }
        else
        {
            if (planeWithinD.P1F.Y.Truncate() <= autoSplayMarker.EndPointZ &&
                planeWithinD.P2F.Y.Truncate() <= autoSplayMarker.EndPointZ)
            {
                isPlaneInRange = true;
            }
        }

        return isPlaneInRange;
    }

    /// <summary>
    /// pointOfPlane is [R, Z]. An end below StartPointR moves to the smaller marker R. An end
    /// before EndPointR keeps its R and Z plus the audience height. Any other end moves to
    /// EndPointR. A moved end takes its Z from the plane's line. Example: for a marker from R 5 to
    /// 20, R 3 becomes 5, R 10 stays and R 25 becomes 20.
    /// </summary>
    private KeyValuePair<double, double> GetPointsForPlane(AutoSplayMarkerModel autoSplayMarker,
        List<double> pointOfPlane, Acoustic2DPlaneFromAce plane,
        AudienceHeights audienceHeights)
    {
        if (autoSplayMarker.StartPointR > pointOfPlane[0])
        {
            if (autoSplayMarker.StartPointR < autoSplayMarker.EndPointR)
            {
                var xPoint = autoSplayMarker.StartPointR;
                var yPoint = GetYOnLine(plane, xPoint, audienceHeights);
                return new KeyValuePair<double, double>(xPoint, yPoint);
            }
            else
            {
                var xPoint = autoSplayMarker.EndPointR;
                var yPoint = GetYOnLine(plane, xPoint, audienceHeights);
                return new KeyValuePair<double, double>(xPoint, yPoint);
            }
        }

        if (pointOfPlane[0] < autoSplayMarker.EndPointR)
        {
            var planeHeight = GetPlaneHeight(plane, audienceHeights);
            return new KeyValuePair<double, double>(pointOfPlane[0], pointOfPlane[1] + planeHeight);
        }
        else
        {
            var xPoint = autoSplayMarker.EndPointR;
            var yPoint = GetYOnLine(plane, xPoint, audienceHeights);
            return new KeyValuePair<double, double>(xPoint, yPoint);
        }
    }

    /// <summary>
    /// Evaluates the line through the plane's ends at xOnLine, then adds the audience height.
    /// Example: ends (0, 1) and (10, 3) at x 5 give slope 0.2 and Z = 3 − 0.2 × 5 = 2. When both
    /// ends are the same point the slope is 0/0, which is NaN and becomes 0, giving P2's Z.
    /// </summary>
    private static double GetYOnLine(Acoustic2DPlaneFromAce plane, double xOnLine, AudienceHeights audienceHeights)
    {
        var planeHeight = GetPlaneHeight(plane, audienceHeights);
        var slopeOfLine = (plane.P2RZiPhi[1] + -plane.P1RZiPhi[1]) /
                          (plane.P2RZiPhi[0] - plane.P1RZiPhi[0]);
        slopeOfLine = double.IsNaN(slopeOfLine) ? 0 : slopeOfLine;
        var yOnLine = plane.P2RZiPhi[1] - slopeOfLine * (plane.P2RZiPhi[0] - xOnLine);
        return yOnLine + planeHeight;
    }

    /// <summary>
    /// IsAudience 1 adds the sitting height and 2 adds the standing height. Any other value adds 0.
    /// </summary>
    private static double GetPlaneHeight(Acoustic2DPlaneFromAce plane, AudienceHeights audienceHeights)
    {
        double planeHeight = 0;
        if (plane.IsAudience == 1)
        {
            planeHeight = audienceHeights.Sitting;
        }
        else if (plane.IsAudience == 2)
        {
            planeHeight = audienceHeights.Standing;
        }

        return planeHeight;
    }

    /// <summary>
    /// Suspended arrays and acoustic units use the product's fixed angle list. A ground-stacked
    /// mechanical unit asks the engine for an angle range, using its config's extension bar count,
    /// or 0 if it has no config. The range is rounded to two decimals and then stepped. Without a
    /// range the unit falls back to the fixed list.
    /// </summary>
    private float[] GetPossibleAnglesBasedOnConfig(ArrayInputs arrayInputs, bool isSuspended, LoudSpeakerDTO systemGroupArray,
        int index, bool isAccessory)
    {
        if (isSuspended)
        {
            return GetPossibleAngles(arrayInputs, index);
        }

        if (isAccessory)
        {
            var mechanicalUnitInputs = _acousticsDataAccess.GetMechanicalUnitInputToME(systemGroupArray.UniqueMechanicalId);
            var mechanicalUnitModelFromDb =
                mechanicalUnitInputs.FirstOrDefault(x => x.ProductId.Equals(arrayInputs.UnitsInArray[index].ProductId));

            var mechanicalUnitConfig =
                _acousticsDataAccess.GetMechanicalUnitConfig(systemGroupArray.UniqueMechanicalId, mechanicalUnitModelFromDb.MechanicalUnitId);
            int extBarCount = mechanicalUnitConfig != null ? mechanicalUnitConfig.ExtBarCount : 0;

            var anglesRange = _mechanical.GetAnglesRangeForGroundStack(arrayInputs.UnitsInArray[index].ProductId, extBarCount);
            if (anglesRange != null)
            {
                var minAngle = System.Math.Round(anglesRange.Item1, 2);
                var maxAngle = System.Math.Round(anglesRange.Item2, 2);

                return GetStepAnglesFromRange(minAngle, maxAngle);
            }
            return GetPossibleAngles(arrayInputs, index);
        }

        return GetPossibleAngles(arrayInputs, index);
    }

    private float[] GetPossibleAngles(ArrayInputs arrayInputs, int index)
    {
        // A product with no listed angles gets the single angle 0.
        var listOfAngles = _mechanical.GetAnglesForSpeakerType(arrayInputs.UnitsInArray[index].ProductId);
        float[] angles;
        if (listOfAngles.Any())
        {
            angles = listOfAngles.Select(x => (float)x).ToArray();
        }
        else
        {
            angles = new float[1];
        }

        return angles;
    }

    /// <summary>
    /// Steps from minAngle by 0.1 and stops once a value exceeds maxAngle. Each value is rounded to
    /// two decimals after the step, so float error does not build up. Example: min 1 and max 1.35
    /// give 1, 1.1, 1.2 and 1.3.
    /// </summary>
    private float[] GetStepAnglesFromRange(double minAngle, double maxAngle)
    {
        var anglestoPass = new List<float>();

        const float stepAngle = 0.1F;

        for (var index = (float)minAngle; index <= maxAngle; index = (float)System.Math.Round(index, 2))
        {
            anglestoPass.Add(index);
            index += stepAngle;
        }

        return anglestoPass.ToArray();
    }
}
