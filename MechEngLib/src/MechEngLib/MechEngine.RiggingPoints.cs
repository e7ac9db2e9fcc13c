/*
 * Computes how an array hangs from a rigging frame. It finds the tilt at which a chosen suspension
 * hole lies at the same X as the array centre of gravity, and picks the hole nearest the CoG. With
 * extension bars it also picks which of three positions, A, B or C, to use, and it builds
 * connecting-point and point-source output. Calculate(uint?) is the entry point: for single-point
 * frames it either auto-selects through GetRealAngleForSingle or solves a user-set PickPoint
 * through GetAngleForHoleNumber, then hands the model to the ArrayModel overload of Calculate. The
 * selectors change config and AngleAbsolute on the model and call GeometricCalcs before reading
 * ArrayCoG. FlipForOrientation mirrors hole indexes in both the solver and the label code, and
 * PickRiggingPointsForKnownCoG writes the orangeDotCoordinates field.
 */
using CommonSgfEnums;
using Newtonsoft.Json;
using System;
using Utilities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Runtime.InteropServices.JavaScript;
using System.Text.Json.Serialization;
using System.ComponentModel.Design;
using Point = Utilities.Point3D;

namespace MechEngLib
{
    public partial class MechEngine
    {
        /// <summary>
        /// Solves, in place, for the tilt at which suspension hole nPP (0-based) sits at the CoG's
        /// X. It turns every unit by the same amount and brackets the sign change of offset = hole
        /// X − CoG X with steps of 1, then 0.5, then 0.1 in the unit of AngleAbsolute. It returns
        /// false as soon as a GeometricCalcs call fails, leaving the angles part-way.
        /// </summary>
        private bool GetAngleForHoleNumber(ref ArrayModel arrayModel, int nPP, bool bABC = false)
        {
            PointF[] suspensionPoints = GetSuspensionPoints(arrayModel.First);
            PointF point = new PointF();
            _Orientation extensionBarOrientation = ProductStore.GetExternalBarOrientation(arrayModel.First);
            int frameOrientation = (int)ProductStore.GetFrameOrientation(arrayModel.First);
            // On flipped frames the index is mirrored, so callers pass label-based indexes; e.g.
            // with 12 points, nPP 2 becomes 9.
            if (FlipForOrientation(arrayModel.First))
            {
                nPP = suspensionPoints.Length - 1 - nPP;
            }

            float previousOffset = 0f;
            float offset = 0f;
            float step = 1f;
            // Absolute angles are rebuilt from relative angles on each call, so angles left by an
            // earlier call are discarded. Units 0 and 1 start at 0, and each later unit is its
            // predecessor minus its own relative angle; e.g. relatives 2 and 3 on units 2 and 3
            // give −2 and −5.
            arrayModel[0].AngleAbsolute = 0f;
            float firstUnitAngle = 0f;
            // For this product in frame orientation 1 the first unit starts at a product angle,
            // and every successful return below subtracts it once again.
            if (arrayModel[0].ProductId == "VTX_A12_AF" && frameOrientation == 1)
            {
                firstUnitAngle = ProductStore.GetAngleForFirstNonSubWoofer(arrayModel[0].ProductId, arrayModel.IsFlown);
                arrayModel.First.AngleAbsolute = firstUnitAngle;
            }

            arrayModel[1].AngleAbsolute = 0f;
            for (int j = 2; j < arrayModel.NumberOfObjects; j++)
            {
                arrayModel[j].AngleAbsolute = arrayModel[j - 1].AngleAbsolute - arrayModel[j].AngleRelative;
            }

            if (!GeometricCalcs(arrayModel))
            {
                return false;
            }

            // The hole is rotated by the first unit's current angle so its X can be compared with
            // ArrayCoG.
            point = PointRotate(suspensionPoints[nPP], arrayModel.First.AngleAbsoluteInRad);
            // The coarse step direction follows which side of the hole the CoG lies on: a CoG at
            // greater X gives −1, otherwise +1.
            if (arrayModel.ArrayCoG.X > point.X)
            {
                step = -1f;
            }

            offset = point.X - arrayModel.ArrayCoG.X;

            // if both coefficients have the same sign then
            // we are on the same side of the zero of the function
            do
            {
                // Coarse pass: all units turn by step until the offset changes sign or becomes
                // zero, since a product of zero or less ends the loop.
                previousOffset = offset;
                for (int k = 0; k < arrayModel.NumberOfObjects; k++)
                {
                    arrayModel[k].AngleAbsolute += step;
                }

                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                point = PointRotate(suspensionPoints[nPP], arrayModel.First.AngleAbsoluteInRad);
                offset = point.X - arrayModel.ArrayCoG.X;
            }
            while (offset * previousOffset > 0f);

            // Halving and subtracting walks back across the crossing in half steps; e.g. step 1
            // becomes 0.5, taken off on each pass.
            step /= 2f;
            do
            {
                previousOffset = offset;
                for (int l = 0; l < arrayModel.NumberOfObjects; l++)
                {
                    arrayModel[l].AngleAbsolute -= step;
                }

                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                point = PointRotate(suspensionPoints[nPP], arrayModel.First.AngleAbsoluteInRad);
                offset = point.X - arrayModel.ArrayCoG.X;
            }
            while (offset * previousOffset > 0f);

            // Dividing by 5 turns ±0.5 into ±0.1 and the pass turns forward again, so the angle
            // ends one 0.1 step past the last crossing.
            step /= 5f;
            do
            {
                previousOffset = offset;
                for (int m = 0; m < arrayModel.NumberOfObjects; m++)
                {
                    arrayModel[m].AngleAbsolute += step;
                }

                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                point = PointRotate(suspensionPoints[nPP], arrayModel.First.AngleAbsoluteInRad);
                offset = point.X - arrayModel.ArrayCoG.X;
            }
            while (offset * previousOffset > 0f);

            // The branches below decide, by hole position and product, whether to take the last
            // fine step back.
            int lastIndex = suspensionPoints.Length - 1;
            // For hole 0, a negative offset removes the last fine step from every unit;
            // GeometricCalcs is not rerun after it.
            if (nPP == 0)
            {
                if (offset < 0)
                {
                    for (int n = 0; n < arrayModel.NumberOfObjects; n++)
                    {
                        arrayModel[n].AngleAbsolute -= step;
                    }
                }

                if (arrayModel[0].ProductId == "VTX_A12_AF" && frameOrientation == 1)
                {
                    arrayModel.First.AngleAbsolute -= firstUnitAngle;
                }

                return true;
            }

            // For the last hole only a positive offset undoes the step and returns here; a zero or
            // negative offset falls to the shared tail and skips the middle-hole comparison.
            if (nPP == lastIndex)
            {
                if (offset > 0)
                {
                    for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                    {
                        arrayModel[i].AngleAbsolute -= step;
                    }

                    if (arrayModel[0].ProductId == "VTX_A12_AF" && frameOrientation == 1)
                    {
                        arrayModel.First.AngleAbsolute -= firstUnitAngle;
                    }

                    return true;
                }
            }
            else if (Math.Abs(offset) > Math.Abs(previousOffset))
            {
                for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                {
                    arrayModel[i].AngleAbsolute -= step;
                }

                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                point = PointRotate(suspensionPoints[nPP], arrayModel.First.AngleAbsoluteInRad);
                offset = point.X - arrayModel.ArrayCoG.X;
                step = 0f - step;
            }

            // Removes the first-unit start angle for middle holes and for the last hole with a
            // non-positive offset, matching the removals in the early returns.
            if (arrayModel[0].ProductId == "VTX_A12_AF" && frameOrientation == 1)
            {
                arrayModel.First.AngleAbsolute -= firstUnitAngle;
            }

            // For these two products, set hole pairs, chosen by extension bar orientation, take
            // the last step back depending on the offset's sign; no GeometricCalcs follows.
            if (arrayModel[0].ProductId == "VTX_V20_AF")
            {
                if (extensionBarOrientation == _Orientation.REAR)
                {
                    if ((nPP == 10 && offset > 0f) || (nPP == 11 && offset < 0f))
                    {
                        for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                        {
                            arrayModel[i].AngleAbsolute -= step;
                        }
                    }
                }
                else if ((nPP == 2 && offset > 0f) || (nPP == 3 && offset < 0f))
                {
                    for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                    {
                        arrayModel[i].AngleAbsolute -= step;
                    }
                }
            }
            else if (arrayModel[0].ProductId == "VTX_V25_AF")
            {
                if (extensionBarOrientation == _Orientation.REAR)
                {
                    if ((nPP == 8 && offset > 0f) || (nPP == 9 && offset < 0f))
                    {
                        for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                        {
                            arrayModel[i].AngleAbsolute -= step;
                        }
                    }
                }
                else if ((nPP == 1 && offset > 0f) || (nPP == 2 && offset < 0f))
                {
                    for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                    {
                        arrayModel[i].AngleAbsolute -= step;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Calculates one array by id, or every array when arrayId is null; an id not in arrayDict
        /// leaves flag true and does nothing. For single-point and side-by-side mechanical frames
        /// the angles are set first, then the ArrayModel overload of Calculate is run.
        /// </summary>
        private bool Calculate(uint? arrayId, bool forPrintPDF = false)
        {
            bool flag = true;
            ArrayModel arrayModel;
            if (arrayId.HasValue)
            {
                if (arrayDict.ContainsKey(arrayId.Value))
                {
                    arrayModel = arrayDict[arrayId.Value];
                    // This product as a point source is reclassified as a suspended array before
                    // the suspension checks below.
                    if (arrayModel.IsPointSource && arrayModel[0].ProductId == "SRX_922_AF")
                    {
                        arrayModel.arrayType = CommonSgfEnums.ArrayType.SuspendedArray;
                    }

                    if (
                        arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.SINGLE_POINT
                        || arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
                    {
                        if (ProductStore.GetUnitType(arrayModel.First) == _UnitType.MECHANICAL_FRAME)
                        {
                            SizeF rearConnectionPoint = default(SizeF);
                            bool ABC = false;
                            // ABC becomes true when GetConnectionPointForFrame succeeds, and it
                            // selects the A/B/C extension-bar search in GetRealAngleForSingle.
                            if (GetConnectionPointForFrame(arrayModel.First, ref rearConnectionPoint))
                            {
                                ABC = true;
                            }

                            // Added arrays, a switch to single point, or changed angles get an
                            // automatic hole choice. Output must exist first, because
                            // GetRealAngleForSingle writes into output.otherDetails; the
                            // ArrayModel overload's result becomes this method's result.
                            if (arrayModel.IsAddArray || arrayModel.SwitchedToSingle || arrayModel.AnglesUpdated)
                            {
                                if (arrayModel.output == null)
                                {
                                    arrayModel.output = new ArrayOutput(in arrayModel);
                                    arrayModel.output.otherDetails = new OtherDetails(ProductStore.GetUnitType(arrayModel.First));
                                }

                                if (!GeometricCalcs(arrayModel))
                                {
                                    return false;
                                }

                                GetRealAngleForSingle(ref arrayModel, ABC);
                                return Calculate(arrayModel);
                            }

                            // Otherwise a user-set 1-based PickPoint is solved as hole PickPoint −
                            // 1, e.g. 3 solves hole index 2; zero or less skips solving.
                            if (arrayModel.First.PickPoint > 0 && !GetAngleForHoleNumber(ref arrayModel, arrayModel[0].PickPoint - 1, ABC))
                            {
                                return false;
                            }
                        }
                    }

                    flag = Calculate(arrayModel, forPrintPDF);
                }
            }
            else
            {
                // The &= on bool does not short-circuit, so every array is calculated even after
                // one fails, and the result is false if any failed.
                foreach (ArrayModel value in arrayDict.Values)
                {
                    flag &= Calculate(value, forPrintPDF);
                }
            }

            return flag;
        }

        /// <summary>
        /// Runs the ArrayModel Calculate first and then the automatic hole choice, the reverse of
        /// the order inside Calculate(uint?). It returns nothing, so callers see only the changes
        /// made to arrayModel.
        /// </summary>
        public void GetAutoTopAngleForSingle(ArrayModel arrayModel)
        {
            SizeF rearConnectionPoint = default(SizeF);
            bool ABC = false;
            if (GetConnectionPointForFrame(arrayModel.First, ref rearConnectionPoint))
            {
                ABC = true;
            }

            if (arrayModel.output == null)
            {
                arrayModel.output = new ArrayOutput(in arrayModel);
                arrayModel.output.otherDetails = new OtherDetails(ProductStore.GetUnitType(arrayModel.First));
            }

            Calculate(arrayModel);
            GetRealAngleForSingle(ref arrayModel, ABC);

            return;
        }

        /// <summary>
        /// Chooses the hole nearest the CoG and, with bABC, the bar position A, B or C. It writes
        /// ext_bar_position and one 1-based hole label into output.otherDetails, then solves the
        /// angle for that hole. Output and otherDetails must already exist. The scans treat rotated
        /// points as ordered by decreasing X and look for the first point left of the CoG.
        /// </summary>
        private bool GetRealAngleForSingle(ref ArrayModel arrayModel, bool bABC = false)
        {
            int holeIndex = 0;
            float distanceBefore = 0f;
            float distanceAfter = 0f;
            arrayModel.output.otherDetails.ext_bar_position = null;
            arrayModel.output.otherDetails.angleLabelsForRigging = new int[1];
            PointF[] suspensionPoints = GetSuspensionPoints(arrayModel[0]);
            PointF[] rotatedPoints = new PointF[suspensionPoints.Length];
            // pointCount is taken once and reused after config changes re-fetch the points, so
            // every config needs the same number of points.
            int pointCount = suspensionPoints.Length;

            if (bABC)
            {
                float offsetA = 0f;
                float offsetB = 0f;
                float offsetC = 0f;
                // Configs come in groups of three numbered from 1, with A, B and C at offsets 1, 2
                // and 3 in the group; e.g. config 5 gives index 4, group 1, so A = 4, B = 5, C =
                // 6.
                int? configIndex = arrayModel.First.config - 1;
                int configGroup = (int)(configIndex.Value / 3f);

                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                for (int j = 0; j < pointCount; j++)
                {
                    rotatedPoints[j] = PointRotate(suspensionPoints[j], arrayModel.First.AngleAbsoluteInRad);
                }

                // A CoG past the first point has no bracketing hole, so position C is set and the
                // end hole is solved directly.
                if (arrayModel.ArrayCoG.X > rotatedPoints[0].X)
                {
                    arrayModel.First.config = configGroup * 3 + 3;

                    // This solve at hole 0 comes before the label is set. The flip-aware solve
                    // that follows rebuilds all absolute angles, so its result is the one kept.
                    if (!GetAngleForHoleNumber(ref arrayModel, 0, false))
                    {
                        return false;
                    }

                    arrayModel.output.otherDetails.ext_bar_position = "C";
                    if (FlipForOrientation(arrayModel.First))
                    {
                        // The label is the passed index plus one: flipped frames pass pointCount −
                        // 1, which GetAngleForHoleNumber mirrors back to internal index 0.
                        arrayModel.output.otherDetails.angleLabelsForRigging[0] = pointCount;
                        if (!GetAngleForHoleNumber(ref arrayModel, pointCount - 1, bABC))
                        {
                            return false;
                        }

                        return true;
                    }

                    arrayModel.output.otherDetails.angleLabelsForRigging[0] = 1;
                    if (!GetAngleForHoleNumber(ref arrayModel, 0, bABC))
                    {
                        return false;
                    }

                    return true;
                }

                // Mirror case: a CoG past the last point selects position A and solves at the
                // other end.
                if (arrayModel.ArrayCoG.X < rotatedPoints[pointCount - 1].X)
                {
                    arrayModel.First.config = configGroup * 3 + 1;
                    if (!GetAngleForHoleNumber(ref arrayModel, pointCount - 1, false))
                    {
                        return false;
                    }

                    arrayModel.output.otherDetails.ext_bar_position = "A";
                    if (FlipForOrientation(arrayModel.First))
                    {
                        arrayModel.output.otherDetails.angleLabelsForRigging[0] = 1;
                        if (!GetAngleForHoleNumber(ref arrayModel, 0, bABC))
                        {
                            return false;
                        }

                        return true;
                    }

                    arrayModel.output.otherDetails.angleLabelsForRigging[0] = pointCount;
                    if (!GetAngleForHoleNumber(ref arrayModel, pointCount - 1, bABC))
                    {
                        return false;
                    }

                    return true;
                }

                // Otherwise A, B and C are tried in turn. Config changes the suspension points, so
                // for each one they are fetched again, the geometry is recomputed and the points
                // are rotated again.
                arrayModel.First.config = configGroup * 3 + 1;
                suspensionPoints = GetSuspensionPoints(arrayModel[0]);
                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                for (int q = 0; q < pointCount; q++)
                {
                    rotatedPoints[q] = PointRotate(suspensionPoints[q], arrayModel.First.AngleAbsoluteInRad);
                }

                if (arrayModel.ArrayCoG.X > rotatedPoints[pointCount - 1].X)
                {
                    // holeIndex is the point just before the first one left of the CoG. offsetA
                    // keeps the smaller distance to the holes on either side, and holeIndex moves
                    // to the nearer hole; e.g. distances 0.03 and 0.01 give offsetA 0.01 and
                    // holeIndex + 1.
                    for (int k = 0; k < pointCount; k++)
                    {
                        if (arrayModel.ArrayCoG.X > rotatedPoints[k].X)
                        {
                            holeIndex = k - 1;
                            break;
                        }
                    }

                    distanceBefore = rotatedPoints[holeIndex].X - arrayModel.ArrayCoG.X;
                    distanceAfter = arrayModel.ArrayCoG.X - rotatedPoints[holeIndex + 1].X;
                    offsetA = ((!(distanceBefore < distanceAfter)) ? distanceAfter : distanceBefore);
                    if (distanceBefore > distanceAfter)
                    {
                        holeIndex++;
                    }

                    // A distance under 0.0001 counts as the CoG sitting on a hole, so A is final
                    // and the method returns without calling GetAngleForHoleNumber.
                    if (distanceBefore < 0.0001f || distanceAfter < 0.0001f)
                    {
                        arrayModel.First.config = configGroup * 3 + 1;
                        arrayModel.output.otherDetails.ext_bar_position = "A";
                        if (FlipForOrientation(arrayModel.First))
                        {
                            arrayModel.output.otherDetails.angleLabelsForRigging[0] = pointCount - holeIndex;
                        }
                        else
                        {
                            arrayModel.output.otherDetails.angleLabelsForRigging[0] = holeIndex + 1;
                        }

                        return true;
                    }
                }
                else
                {
                    // offsetC is still 0 here, so offsetA becomes 1.
                    offsetA = offsetC + 1f;
                }

                // config++ moves from A to B within the same group.
                arrayModel.First.config++;
                suspensionPoints = GetSuspensionPoints(arrayModel[0]);
                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                for (int l = 0; l < pointCount; l++)
                {
                    rotatedPoints[l] = PointRotate(suspensionPoints[l], arrayModel.First.AngleAbsoluteInRad);
                }

                if (arrayModel.ArrayCoG.X > rotatedPoints[pointCount - 1].X)
                {
                    for (int m = 1; m < pointCount; m++)
                    {
                        if (arrayModel.ArrayCoG.X > rotatedPoints[m].X)
                        {
                            holeIndex = m - 1;
                            break;
                        }
                    }

                    distanceBefore = rotatedPoints[holeIndex].X - arrayModel.ArrayCoG.X;
                    distanceAfter = arrayModel.ArrayCoG.X - rotatedPoints[holeIndex + 1].X;
                    offsetB = ((!(distanceBefore < distanceAfter)) ? distanceAfter : distanceBefore);
                    if (distanceBefore > distanceAfter)
                    {
                        holeIndex++;
                    }

                    if (distanceBefore < 0.0001f || distanceAfter < 0.0001f)
                    {
                        arrayModel.First.config = configGroup * 3 + 2;
                        arrayModel.output.otherDetails.ext_bar_position = "B";
                        if (FlipForOrientation(arrayModel.First))
                        {
                            arrayModel.output.otherDetails.angleLabelsForRigging[0] = pointCount - holeIndex;
                        }
                        else
                        {
                            arrayModel.output.otherDetails.angleLabelsForRigging[0] = holeIndex + 1;
                        }

                        return true;
                    }
                }
                else
                {
                    // Without a bracketing hole, offsetB is set one above offsetA.
                    offsetB = offsetA + 1f;
                }

                // config++ moves from B to C.
                arrayModel.First.config++;
                suspensionPoints = GetSuspensionPoints(arrayModel[0]);
                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                for (int n = 0; n < pointCount; n++)
                {
                    rotatedPoints[n] = PointRotate(suspensionPoints[n], arrayModel.First.AngleAbsoluteInRad);
                }

                if (arrayModel.ArrayCoG.X > rotatedPoints[pointCount - 1].X)
                {
                    for (int i = 1; i < pointCount; i++)
                    {
                        if (arrayModel.ArrayCoG.X > rotatedPoints[i].X)
                        {
                            holeIndex = i - 1;
                            break;
                        }
                    }

                    distanceBefore = rotatedPoints[holeIndex].X - arrayModel.ArrayCoG.X;
                    distanceAfter = arrayModel.ArrayCoG.X - rotatedPoints[holeIndex + 1].X;
                    offsetC = ((!(distanceBefore < distanceAfter)) ? distanceAfter : distanceBefore);
                    if (distanceBefore > distanceAfter)
                    {
                        holeIndex++;
                    }

                    if (distanceBefore < 0.0001f || distanceAfter < 0.0001f)
                    {
                        arrayModel.First.config = configGroup * 3 + 3;
                        arrayModel.output.otherDetails.ext_bar_position = "C";
                        if (FlipForOrientation(arrayModel.First))
                        {
                            arrayModel.output.otherDetails.angleLabelsForRigging[0] = pointCount - holeIndex;
                        }
                        else
                        {
                            arrayModel.output.otherDetails.angleLabelsForRigging[0] = holeIndex + 1;
                        }

                        return true;
                    }
                }
                else
                {
                    offsetC = offsetA + 1f;
                }

                // Picks the smallest offset, with ties going to the later position; e.g. offsetA
                // 0.02, offsetB 0.01, offsetC 0.01 gives C. The chosen config then goes to the
                // shared hole search below.
                if (offsetA < offsetB && offsetA < offsetC)
                {
                    distanceBefore = offsetA;
                    arrayModel.output.otherDetails.ext_bar_position = "A";
                    arrayModel.First.config = configGroup * 3 + 1;
                }
                else if(offsetB < offsetC)
                {
                    distanceBefore = offsetB;
                    arrayModel.output.otherDetails.ext_bar_position = "B";
                    arrayModel.First.config = configGroup * 3 + 2;
                }
                else
                {
                    distanceBefore = offsetC;
                    arrayModel.output.otherDetails.ext_bar_position = "C";
                    arrayModel.First.config = configGroup * 3 + 3;
                }
            }
            else
            {
                // Without bABC the config stays as it is, and the end cases hang from the first or
                // last hole. For flipped frames with 12 points and the CoG past the first point,
                // the label is 12 and index 11 is passed.
                suspensionPoints = GetSuspensionPoints(arrayModel[0]);
                for (int i = 0; i < pointCount; i++)
                {
                    rotatedPoints[i] = PointRotate(suspensionPoints[i], arrayModel.First.AngleAbsoluteInRad);
                }

                if (!GeometricCalcs(arrayModel))
                {
                    return false;
                }

                if (arrayModel.ArrayCoG.X > rotatedPoints[0].X)
                {
                    if (!GetAngleForHoleNumber(ref arrayModel, FlipForOrientation(arrayModel.First) ? pointCount - 1 : 0, bABC))
                    {
                        return false;
                    }

                    arrayModel.output.otherDetails.angleLabelsForRigging[0] = FlipForOrientation(arrayModel.First) ? pointCount : 1;
                    return true;
                }

                if (arrayModel.ArrayCoG.X < rotatedPoints[pointCount - 1].X)
                {
                    if (!GetAngleForHoleNumber(ref arrayModel, FlipForOrientation(arrayModel.First) ? 0 : pointCount - 1, bABC))
                    {
                        return false;
                    }

                    arrayModel.output.otherDetails.angleLabelsForRigging[0] = FlipForOrientation(arrayModel.First) ? 1 : pointCount;
                    return true;
                }
            }

            // Shared tail for both modes: finds the nearest hole under the current config and
            // solves it. If no point lies left of the CoG, holeIndex stays 0.
            suspensionPoints = GetSuspensionPoints(arrayModel[0]);
            for (int i = 0; i < pointCount; i++)
            {
                rotatedPoints[i] = PointRotate(suspensionPoints[i], arrayModel.First.AngleAbsoluteInRad);
            }

            if (!GeometricCalcs(arrayModel))
            {
                return false;
            }

            for (int i = 1; i < pointCount; i++)
            {
                if (arrayModel.ArrayCoG.X > rotatedPoints[i].X)
                {
                    holeIndex = i - 1;
                    break;
                }
            }

            // These distances only decide between holeIndex and holeIndex + 1; equal distances
            // keep the earlier hole.
            distanceBefore = rotatedPoints[holeIndex].X - arrayModel.ArrayCoG.X;
            distanceAfter = arrayModel.ArrayCoG.X - rotatedPoints[holeIndex + 1].X;
            if (distanceBefore > distanceAfter)
            {
                holeIndex++;
            }

            // Flipped frames store the mirrored label and pass label − 1, which the solver mirrors
            // back; e.g. 12 points and holeIndex 3 give label 9 and pass 8, solved internally as
            // 3.
            if (FlipForOrientation(arrayModel.First))
            {
                arrayModel.output.otherDetails.angleLabelsForRigging[0] = pointCount - holeIndex;
                if (!GetAngleForHoleNumber(ref arrayModel, pointCount - holeIndex - 1, bABC))
                {
                    return false;
                }

                return true;
            }

            arrayModel.output.otherDetails.angleLabelsForRigging[0] = holeIndex + 1;
            if (!GetAngleForHoleNumber(ref arrayModel, holeIndex, bABC))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Binary search that, when cogX lies within the X span of points startIndex to endIndex as
        /// MathHelper.InBetween decides, sets outputIndex to a fractional point index. The left
        /// half is searched first, then the right, and the two halves share the midpoint. It
        /// returns true whenever the full span brackets cogX.
        /// </summary>
        private bool TryGetCogIndexPositionOnFrame(in PointF[] suspensionPoints, float cogX, int startIndex, int endIndex, ref float outputIndex)
        {
            if (MathHelper.InBetween(cogX, suspensionPoints[startIndex].X, suspensionPoints[endIndex].X))
            {
                if (Math.Abs(startIndex - endIndex) == 1)
                {
                    // Linear interpolation between adjacent points; e.g. X 0.30 at index 2 and
                    // 0.10 at index 3 with cogX 0.25 give 2 + (−0.05 / −0.20) = 2.25.
                    outputIndex = startIndex + (cogX - suspensionPoints[startIndex].X) / (suspensionPoints[endIndex].X - suspensionPoints[startIndex].X);
                    return true;
                }

                if (!TryGetCogIndexPositionOnFrame(in suspensionPoints, cogX, startIndex, (startIndex + endIndex) / 2, ref outputIndex))
                {
                    TryGetCogIndexPositionOnFrame(in suspensionPoints, cogX, (startIndex + endIndex) / 2, endIndex, ref outputIndex);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the CoG's fractional index into one 1-based hole label and one marker point, with
        /// weightage setting the threshold for moving to the next hole. Both outputs are null when
        /// no span brackets the CoG.
        /// </summary>
        private void PickRiggingPointsForKnownCoG(in PointF[] rotatedPoints, in PointF[] originalPoints, float cogX, bool flipForOrientation, float weightage, out int[] angleLabelsForRigging, out SelectedPointsForOutput autoSelectedRiggingPoints)
        {
            float outputIndex = -1f;
            int labelCount = 1;
            int pointCount = originalPoints.Length;
            if (TryGetCogIndexPositionOnFrame(in rotatedPoints, cogX, 0, pointCount - 1, ref outputIndex))
            {
                // Truncation takes the hole at or before the CoG, and adding one makes the label
                // 1-based.
                int label = (int)outputIndex + 1;
                float fraction = outputIndex - (int)outputIndex;
                angleLabelsForRigging = new int[labelCount];
                angleLabelsForRigging[0] = label;
                // The label moves up when the fraction reaches 1 − weightage; with weightage 0.5
                // an index of 2.6 gives 3, then 4, while weightage 0.3 needs a fraction of at
                // least 0.7.
                if (fraction >= 1f - weightage)
                {
                    angleLabelsForRigging[0]++;
                }

                // Flip mirrors the label; e.g. 12 points and label 4 give 12 − 3 = 9.
                if (flipForOrientation)
                {
                    angleLabelsForRigging[0] = pointCount - (angleLabelsForRigging[0] - 1);
                }

                // orangeDotCoordinates is an instance field, so this also changes shared state;
                // the marker is built from the integer part of the index.
                orangeDotCoordinates = getCoordinatesForSingleOrangeDot((int)outputIndex, rotatedPoints, originalPoints, cogX);
                autoSelectedRiggingPoints = new SelectedPointsForOutput();
                autoSelectedRiggingPoints.Add(orangeDotCoordinates);
            }
            else
            {
                angleLabelsForRigging = null;
                autoSelectedRiggingPoints = null;
            }
        }

        /// <summary>
        /// Replaces front and rear labels that are zero or negative with product defaults; null
        /// labels are left as they are.
        /// </summary>
        private void validateAndSetSuspensionPoints(in ArrayModel arrayModel, ref SuspensionPointLabels suspensionPointLabels)
        {
            int? frontPoint = suspensionPointLabels.GetFrontPoint();
            int minimumPoint = 0;
            if (frontPoint.GetValueOrDefault() <= minimumPoint && frontPoint.HasValue)
            {
                suspensionPointLabels.UpdateFrontPoint(productStore.GetDefaultFrontPoint(arrayModel.First));
            }

            // When pull-back serves as suspension, which is always the case unless the array is
            // flown compression and then only at the user's request, the rear point is removed and
            // not validated.
            if (arrayModel.PullBack && (!arrayModel.IsFlownCompression || userWantsPullBackAsSuspension))
            {
                suspensionPointLabels.RemoveRearPoint();
                return;
            }

            // frontPoint is reused here to hold the rear label.
            frontPoint = suspensionPointLabels.GetRearPoint();
            minimumPoint = 0;
            if (frontPoint.GetValueOrDefault() <= minimumPoint && frontPoint.HasValue)
            {
                suspensionPointLabels.UpdateRearPoint(productStore.GetDefaultRearPoint(arrayModel.First));
            }
        }

        /// <summary>
        /// Builds connecting-point markers only when the product label SHOW_CONNECTING_POINTS is
        /// true, otherwise returns null. The Width and Height of the connection SizeF are used as
        /// two X positions. If no connection point is found, or the bar count is neither 1 nor
        /// DUAL_FRAME, the set is returned empty rather than null.
        /// </summary>
        private SelectedPointsForOutput GetConnectingPoints(UnitModel unitModel, int Orientation)
        {
            SelectedPointsForOutput selectedPointsForOutput = null;
            if (ProductStore.IsLabelTrue(unitModel, "SHOW_CONNECTING_POINTS"))
            {
                int extensionBarCount = ProductStore.GetExtensionBarCount(unitModel);
                selectedPointsForOutput = new SelectedPointsForOutput(ProductStore.GetConnectingPointRadius(unitModel));
                SizeF rearConnectionPoint = default(SizeF);
                if (GetConnectionPointForFrame(unitModel, ref rearConnectionPoint))
                {
                    if (extensionBarCount == 1)
                    {
                        float zValue = ProductStore.GetValueFor(unitModel, "Z_VAL_FOR_ONE_BAR");
                        // In orientation 1 the height is raised by the bottom rear connection
                        // point's Y.
                        if (Orientation == 1)
                        {
                            GetBottomRearConnectionPoint(unitModel, out var Output_FB);
                            zValue += Output_FB.Y;
                        }

                        selectedPointsForOutput.Add(new Point(new PointF(rearConnectionPoint.Width, zValue)));
                        selectedPointsForOutput.Add(new Point(new PointF(rearConnectionPoint.Height, zValue)));
                    }
                    else if (extensionBarCount == DUAL_FRAME)
                    {
                        // Two bars give four points, a pair at each lateral offset ±frameYOffset,
                        // all at the same height.
                        float frameYOffset = GetFrameYOffset(unitModel);
                        float zValueTwoBars = ProductStore.GetValueFor(unitModel, "Z_VAL_FOR_TWO_BARS");
                        if (Orientation == 1)
                        {
                            GetBottomRearConnectionPoint(unitModel, out var Output_FB2);
                            zValueTwoBars += Output_FB2.Y;
                        }

                        selectedPointsForOutput.Add(new Point(rearConnectionPoint.Width, frameYOffset, zValueTwoBars));
                        selectedPointsForOutput.Add(new Point(rearConnectionPoint.Height, frameYOffset, zValueTwoBars));
                        selectedPointsForOutput.Add(new Point(rearConnectionPoint.Width, 0f - frameYOffset, zValueTwoBars));
                        selectedPointsForOutput.Add(new Point(rearConnectionPoint.Height, 0f - frameYOffset, zValueTwoBars));
                    }
                }
            }

            return selectedPointsForOutput;
        }

        /// <summary>
        /// SRX variant with four points: the front at height 0, the rear at zValue, and a pair 2 ×
        /// offsetStep apart whose first coordinate shifts with config. The set is empty if no frame
        /// connection point is found.
        /// </summary>
        private SelectedPointsForOutput GetConnectingPointsSRX(UnitModel unitModel)
        {
            SelectedPointsForOutput selectedPointsForOutput = null;
            if (ProductStore.IsLabelTrue(unitModel, "SHOW_CONNECTING_POINTS"))
            {
                selectedPointsForOutput = new SelectedPointsForOutput(ProductStore.GetConnectingPointRadius(unitModel));
                SizeF rearConnectionPoint = default(SizeF);

                float offsetStep = 0.012f;
                if (unitModel.ProductId == "SRX_910LA_AF")
                {
                    offsetStep = 0.015f;
                }
                float zOffsetOnSoftwareSupplied = 0;

                // Configs 2 and 5 shift the pair by one step, 3 and 6 by two, and any other config
                // by none; e.g. config 3 with step 0.012 puts the pair at 0.024 and 0, and config
                // 1 puts it at 0 and −0.024.
                switch (unitModel.config)
                {
                    case 2:
                    case 5:
                        zOffsetOnSoftwareSupplied = offsetStep;
                        break;
                    case 3:
                    case 6:
                        zOffsetOnSoftwareSupplied = offsetStep*2;
                        break;
                    default:
                        break;
                } 

                if (GetConnectionPointForFrame(unitModel, ref rearConnectionPoint))
                {
                    float zValue = ProductStore.GetValueFor(unitModel, "Z_VAL_FOR_ONE_BAR");

                    selectedPointsForOutput.Add(new Point(new PointF(rearConnectionPoint.Width, 0)));     // Front
                    selectedPointsForOutput.Add(new Point(new PointF(rearConnectionPoint.Height, zValue)));
                    selectedPointsForOutput.Add(new Point(new PointF(zOffsetOnSoftwareSupplied, zValue)));
                    selectedPointsForOutput.Add(new Point(new PointF(-offsetStep*2+zOffsetOnSoftwareSupplied, zValue)));
                }
            }

            return selectedPointsForOutput;
        }

        /// <summary>
        /// Fills output for a point-source array from the unit at index 1, with unit 0's roll angle
        /// choosing the layout. otherDetails is always replaced, so any earlier details are
        /// dropped.
        /// </summary>
        private void handlePointSourceArray(ref ArrayModel arrayModel)
        {
            if (arrayModel.output == null)
            {
                arrayModel.output = new ArrayOutput(in arrayModel);
            }

            arrayModel.output.otherDetails = new OtherDetails(ProductStore.GetUnitType(arrayModel.unitsInArray[0]));
            float? rollAngle = arrayModel[0].RollAngle;
            PointF point = default(PointF);
            PointF coG = GetCoG(arrayModel[1]);
            PointF acousticCenterPoint = GetAcousticCenterPoint(arrayModel[1]);
            float width = ProductStore.GetWidth(arrayModel[1].ProductId);
            point = GetBottomConnectionPoint(arrayModel[1]);
            // A null roll angle matches no case and takes the default.
            switch (rollAngle)
            {
                case 180f:
                case -180f:
                    {
                        // Upside down: the CoG Y is measured from the bottom connection and
                        // negated, e.g. bottom Y −0.5 and CoG Y −0.2 give 0.3. The unit is placed
                        // at the origin.
                        arrayModel.ArrayCoG = new PointF(coG.X, 0f - (point.Y - coG.Y));
                        arrayModel.output.otherDetails.ArrayCoG = new PointForOutput(arrayModel.ArrayCoG);

                        arrayModel.output[1].SetPosition(default(PointF));
                        arrayModel.output[1].SetAcousticalCenter(new PointF(acousticCenterPoint.X, 0f - acousticCenterPoint.Y));

                        arrayModel.output.otherDetails.Z_EndOfArray = point.Y;
                        break;
                    }
                case 90f:
                    {
                        // Rolled ±90: the outputs are 3D, shifted sideways by half the width
                        // (negative for −90) and centred vertically on half the bottom connection
                        // Y. arrayModel.ArrayCoG itself is not set in these two cases.
                        PointF cogOffset = new PointF(width / 2f, coG.Y - point.Y / 2f);
                        arrayModel.output.otherDetails.ArrayCoG = new PointForOutput(new Point(coG.X, cogOffset.X, cogOffset.Y));
                        PointF positionOffset = new PointF(width / 2f, point.Y / 2f);
                        arrayModel.output[1].SetPosition3D(new Point(0f, positionOffset.X, positionOffset.Y));
                        PointF acousticOffset = new PointF(width / 2f, acousticCenterPoint.Y - point.Y / 2f);
                        arrayModel.output[1].SetAcousticalCenter3D(0f, acousticOffset.X, acousticOffset.Y);
                        // Z_EndOfArray is the width for 90, while −90 rotates (0, width) by the
                        // unit angle.
                        arrayModel.output.otherDetails.Z_EndOfArray = width;
                        break;
                    }
                case -90f:
                    {
                        PointF cogOffset = new PointF((0f - width) / 2f, coG.Y - point.Y / 2f);

                        arrayModel.output.otherDetails.ArrayCoG = new PointForOutput(new Point(coG.X, cogOffset.X, cogOffset.Y));
                        PointF positionOffset = new PointF((0f - width) / 2f, point.Y / 2f);
                        arrayModel.output[1].SetPosition3D(new Point(0f, positionOffset.X, positionOffset.Y));
                        PointF acousticOffset = new PointF((0f - width) / 2f, acousticCenterPoint.Y - point.Y / 2f);
                        arrayModel.output[1].SetAcousticalCenter3D(0f, acousticOffset.X, acousticOffset.Y);
                        arrayModel.output.otherDetails.Z_EndOfArray = PointRotate(new PointF(0f, width), arrayModel[1].AngleAbsoluteInRad).Y;
                        break;
                    }
                // Unrolled: the unit is placed at its bottom connection, and the array end comes
                // from rotating that point by the unit angle.
                default:
                    {
                        arrayModel.ArrayCoG = coG;
                        arrayModel.output.otherDetails.ArrayCoG = new PointForOutput(arrayModel.ArrayCoG);
                        arrayModel.output[1].SetPosition(point);
                        arrayModel.output[1].SetAcousticalCenter(acousticCenterPoint);
                        arrayModel.output.otherDetails.Z_EndOfArray = PointRotate(point, arrayModel[1].AngleAbsoluteInRad).Y;
                        break;
                    }
            }

            // The total weight is unit 1's alone, and ArrayHeight is the magnitude of
            // Z_EndOfArray.
            arrayModel.output.array_top = new PointForOutput(default(PointF));
            arrayModel.output[0].SetPosition(default(PointF));
            arrayModel.output.otherDetails.TotalWeight = GetWeight(arrayModel[1]);
            arrayModel.output.otherDetails.ArrayHeight = Math.Abs((float)arrayModel.output.otherDetails.Z_EndOfArray);
            // The four TT points are rotated by unit 1's angle; the last argument puts the
            // rotated, negated bottom connection in X and Z, with Y at 0.
            PointF Output_FT = default(PointF);
            GetTTpointFT(arrayModel[1], ref Output_FT);
            PointF Output_FB = default(PointF);
            GetTTpointFB(arrayModel[1], ref Output_FB);
            PointF Output_RT = default(PointF);
            GetTTpointRT(arrayModel[1], ref Output_RT);
            PointF Output_RB = default(PointF);
            GetTTpointRB(arrayModel[1], ref Output_RB);
            float angleAbsoluteInRad = arrayModel[1].AngleAbsoluteInRad;
            PointF bottomConnection = PointRotate(GetBottomConnectionPoint(arrayModel[1]), arrayModel[1].AngleAbsoluteInRad);
            arrayModel.output[1].SetTTPoints(PointRotate(Output_FT, angleAbsoluteInRad), PointRotate(Output_FB, angleAbsoluteInRad), PointRotate(Output_RT, angleAbsoluteInRad), PointRotate(Output_RB, angleAbsoluteInRad), new Point(0f - bottomConnection.X, 0f, 0f - bottomConnection.Y));
        }
    }
}
