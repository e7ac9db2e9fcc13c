/*
 * Works out the mechanical results for one loudspeaker array model and writes them into the
 * model's output object. Calculate picks a path by array kind. Point-source arrays go to
 * handlePointSourceArray. Flown arrays run geometry, a centre-of-gravity check against stored or
 * picked suspension points, and a load calculation. Mixed ground stacks and MELDAVEL arrays run
 * ground geometry with their own extents and view outlines. The non-point-source paths then set
 * overall height and depth, build rendering entries with highlight, cable and label points for
 * frame-type units, check box counts, and fill total weight, CoG, safety-factor text and status.
 * Fields such as geoData, loadData, SuspPntsRot, DualSpan and isCoGWithin are reset or filled here
 * and read between the helper calls.
 */
using System;
using System.Drawing;
using System.Linq;
using Utilities;

namespace MechEngLib;

public partial class MechEngine
{

    /// <summary>
    /// Returns false only when GeometricCalcs or GeometricCalcsGS fails, after clearing geoData;
    /// every other exit returns true. For a flown array, forPrintPDF ends the call right after the
    /// first successful geometry pass, so no CoG check, load data, safety-factor text or rendering
    /// units are produced. Only the flown path creates arrayModel.output when it is missing. The
    /// ground-stack and MELDAVEL paths assign output.otherDetails directly, so output must already
    /// exist for them. The RC_500 interference check at the end runs for point-source arrays too.
    /// </summary>
    private bool Calculate(ArrayModel arrayModel, bool forPrintPDF = false)
    {
        // Safety-factor text for the user. It stays empty for frameless and ground arrays, becomes
        // "CoG Error" when balance fails, or becomes a ratio string such as "7.8 : 1" for a
        // balanced rigged flown array.
        string sfMsg = string.Empty;
        // Only PickRiggingPointsForKnownCoG assigns this, in the flown frame path when no
        // suspension points are stored, and the V20/V25 checks may set it back to null. On the
        // ground-stack path it is still null when handed to GetFrameUnitDetailsForAfEb.
        SelectedPointsForOutput addedRiggingPoints = null;
        // The extents start at zero rather than at the first geometry point, so the origin always
        // lies inside the box used for ArrayHeight and ArrayDepth.
        float xMax = 0, yMax = 0, xMin = 0, yMin = 0;

        // Cleared on every call, so a span left by an earlier calculation is not reported as
        // AttachmentSpan for DUAL_POINT_SIDE_BY_SIDE arrays.
        DualSpan = 0f;

        // For a point-source array whose first unit is SRX_922_AF, arrayType is switched to
        // SuspendedArray before IsPointSource is read again in the next test.
        if (arrayModel.IsPointSource && arrayModel[0].ProductId == "SRX_922_AF")
        {
            arrayModel.arrayType = CommonSgfEnums.ArrayType.SuspendedArray;
        }

        if (arrayModel.IsPointSource == true)
        {
            var angle = arrayModel[0].RollAngle;
            // Point-source arrays are handled wholly by handlePointSourceArray. None of the flown
            // or ground logic runs for them, and only the RC_500 interference check at the end
            // still applies.
            handlePointSourceArray(ref arrayModel);
        }
        else
        {
            if (arrayModel.IsFlown)
            {
                // Output containers are created only when absent. Existing ones are kept and
                // written into, so riggingErrors and TT_Points already present are added to, not
                // replaced.
                if (arrayModel.output == null)
                {
                    arrayModel.output = new ArrayOutput(arrayModel);
                }
                if (arrayModel.output.otherDetails == null)
                {
                    arrayModel.output.otherDetails = new OtherDetails(ProductStore.GetUnitType(arrayModel.First));
                }
                // Everything below reads per-unit points (A, B, H, O, S) and the weight P from
                // geoData, so a failed geometry pass stops here with geoData cleared.
                if (!GeometricCalcs(arrayModel, forPrintPDF))
                {
                    geoData = null;
                    return false;
                }
                else
                {
                    // In PDF mode the flown path returns after geometry alone. The later reset of
                    // acoustical unit angles therefore never runs for flown arrays.
                    if (forPrintPDF)
                    {
                        return true;
                    }
                }

                // Balance defaults to true. Flown arrays whose first unit is frameless skip every
                // check that could clear it, so they keep this default in the safety-factor step.
                isCoGWithin = true;
                // Holds 1-based rigging point labels; later code subtracts 1 to index the point
                // arrays. It is copied to angleLabelsForRigging only when one of the frame paths
                // fills it.
                int[] suspPointsForLabels = null;
                // With PullBack the end height comes from the unit before the last one rather than
                // from the last unit.
                if (arrayModel.PullBack)
                {
                    arrayModel.output.otherDetails.Z_EndOfArray = geoData[arrayModel.IndexOfLast - 1].H.Y;
                }
                else
                {
                    arrayModel.output.otherDetails.Z_EndOfArray = geoData[arrayModel.IndexOfLast].H.Y;
                }
                // Rigging checks apply only when the first unit is a frame or bar. Frameless flown
                // arrays go straight to the load calculation.
                if (!ProductStore.IsNoFrameUnit(arrayModel.First))
                {
                    // Suspension-bar path: the bar hangs from its own suspension point, and its
                    // tilt must bring the array CoG under that point.
                    if (ProductStore.IsSuspensionBarUnit(arrayModel.First))
                    {
                        // True when the second unit is one of the three listed bar products and
                        // the first unit has two bars. The same test is repeated in the rendering
                        // section below.
                        bool isAfEBarMounted = (arrayModel[1].ProductId == "VTX_B18" || arrayModel[1].ProductId == "VTX_B15" || arrayModel[1].ProductId == "VTX_B35") && arrayModel.First.numBar == 2;

                        //Suspension bar units
                        if (!ProductStore.IsSuspensionBarUnit(arrayModel.Last) && !isAfEBarMounted)
                        {
                            // If the first unit's AngleLabel reaches SB_AngleLabelForMESuggestion,
                            // the bar angle is solved instead of checked. AngleAbsolute is zeroed
                            // now and replaced by the solved angle afterwards.
                            bool isAngleLabelForCoG = false;
                            if (arrayModel.First.AngleLabel >= LoudSpeakerConstants.SB_AngleLabelForMESuggestion)
                            {
                                isAngleLabelForCoG = true;
                                arrayModel.First.AngleAbsolute = 0;
                            }
                            float angleAbs = arrayModel.First.AngleAbsoluteInRad;
                            SelectedPointsForOutput addedRiggingPoints1 = new SelectedPointsForOutput();
                            PointF[] suspensionPoints2 = GetSuspensionPoints(arrayModel[0]);

                            // Initial guess: dx and dy run from the array CoG to the suspension
                            // point, which is geoData[0].A shifted by the bar's first suspension
                            // point. atan(dx/dy) is the tilt in radians, and dividing by
                            // DEG_TO_RAD gives degrees. Example: dx 0.1 and dy 1.0 give atan ≈
                            // 0.0997 rad, about 5.7°.
                            float xDiff = (geoData[0].A.X + suspensionPoints2[0].X) - arrayModel.ArrayCoG.X;
                            float dim = (geoData[0].A.Y + suspensionPoints2[0].Y) - arrayModel.ArrayCoG.Y;
                            float angle_Sus = (float)Math.Atan(xDiff / dim) / MathHelper.DEG_TO_RAD;
                            // CG_CalcsSB returns the array CoG for a trial bar angle. The next
                            // steps compare it with where the second unit hangs at that angle.
                            var pt = CG_CalcsSB(arrayModel, angle_Sus);

                            // Only the X of the second unit's bottom rear connection point is
                            // kept. It is rotated by the trial angle about the bar origin and
                            // shifted by the suspension point, which gives the hanging point at
                            // that tilt.
                            var tmpPt = GetBottomRearConnectionPoint(arrayModel[1]);
                            var bottomRearPoint = PointRotate(new PointF(tmpPt.X, 0), MathHelper.Deg2Rad(angle_Sus)) + new SizeF(suspensionPoints2[0]);

                            // Correction step: the horizontal offset left between the hanging
                            // point and the CoG becomes an extra angle, worked out like the
                            // initial guess, and is added to the trial angle.
                            xDiff = bottomRearPoint.X - pt.X;
                            dim = bottomRearPoint.Y - pt.Y;
                            angle_Sus += (float)Math.Atan(xDiff / dim) / MathHelper.DEG_TO_RAD;

                            // Up to ten more passes of the same correction, stopping once the
                            // horizontal offset drops below 0.0001. Each pass adds its correction
                            // before the tolerance test, so the final angle includes the last
                            // step, even if all ten passes run without converging.
                            for (int i = 0; i < 10; i++)
                            {
                                tmpPt = GetBottomRearConnectionPoint(arrayModel[1]);
                                bottomRearPoint = PointRotate(new PointF(tmpPt.X, 0), MathHelper.Deg2Rad(angle_Sus)) + new SizeF(suspensionPoints2[0]);
                                pt = CG_CalcsSB(arrayModel, angle_Sus);
                                xDiff = bottomRearPoint.X - pt.X;
                                dim = bottomRearPoint.Y - pt.Y;
                                angle_Sus += (float)Math.Atan(xDiff / dim) / MathHelper.DEG_TO_RAD;
                                if (Math.Abs(xDiff) < 0.0001)
                                {
                                    break;
                                }
                            }

                            // Solve mode: the balance angle becomes the first unit's absolute and
                            // relative angle and is reported as PreferredSuspensionAngle. Unit 1
                            // is given the same absolute angle so it hangs in line with the bar.
                            if (isAngleLabelForCoG)
                            {
                                arrayModel.First.AngleAbsolute = angle_Sus;
                                arrayModel.First.AngleRelative = arrayModel.First.AngleAbsolute;
                                arrayModel.output.otherDetails.PreferredSuspensionAngle = arrayModel.First.AngleAbsolute;
                                arrayModel.unitsInArray[1].AngleAbsolute = arrayModel.unitsInArray[0].AngleAbsolute;
                            }
                            else if (Math.Abs(arrayModel.First.AngleAbsolute - angle_Sus) > 0.1f)
                            {
                                // Check mode: a user angle more than 0.1° from the balance angle
                                // is a CoG error. The safety-factor step later looks for this
                                // exact key and message so that it does not add it a second time.
                                arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Invalid CG Location"));
                                sfMsg = "CoG Error";
                                isCoGWithin = false;
                            }

                            // Re-chains absolute angles from unit 2 onward: each unit's angle is
                            // the previous unit's absolute angle minus its own relative angle.
                            // Example: previous 5° and relative 2° give 3°. Units 0 and 1 keep the
                            // values set above.
                            if (arrayModel.NumberOfObjects > 1)
                            {
                                for (int jk = 2; jk < arrayModel.NumberOfObjects; jk++)
                                {
                                    arrayModel.unitsInArray[jk].AngleAbsolute = arrayModel.unitsInArray[(jk - 1)].AngleAbsolute - arrayModel.unitsInArray[jk].AngleRelative;
                                }
                            }
                            // Geometry is recomputed with the new angles. Z_EndOfArray is then
                            // taken from the last unit with no pullback adjustment.
                            if (!GeometricCalcs(arrayModel, forPrintPDF))
                            {
                                geoData = null;
                                return false;
                            }
                            else
                            {
                                arrayModel.output.otherDetails.Z_EndOfArray = geoData[arrayModel.IndexOfLast].H.Y;
                            }
                        }
                        else
                        {
                            if (isAfEBarMounted)
                            {
                                // AfE bar: M is the second unit's O point, and C is the special
                                // connection point rotated by the first unit's angle. If
                                // GetConnectionPointIfSpecial returns false, C keeps whatever it
                                // already held.
                                arrayModel.M = geoData[1].O;
                                SizeF connectionPoint = new SizeF();
                                // For VTX_B35, config is forced to 1 only for the lookup and set
                                // back to null right after, so later calculations see the unit
                                // unconfigured again.
                                if (arrayModel[1].ProductId == "VTX_B35")
                                {
                                    arrayModel[1].config = 1; // to account for only one bend conn point
                                    if (GetConnectionPointIfSpecial(arrayModel[1], ref connectionPoint))
                                    {
                                        arrayModel.C = PointRotate(new PointF(connectionPoint.Width, connectionPoint.Height), arrayModel.First.AngleAbsoluteInRad);
                                    }
                                    arrayModel[1].config = null;
                                }
                                else
                                {
                                    if (GetConnectionPointIfSpecial(arrayModel[1], ref connectionPoint))
                                    {
                                        arrayModel.C = PointRotate(new PointF(connectionPoint.Width, connectionPoint.Height), arrayModel.First.AngleAbsoluteInRad);
                                    }
                                }
                                // Balance needs M.X greater than C.X as well as the CoG X between
                                // them, so a reversed pair counts as out of balance whatever
                                // IsWithin reports.
                                isCoGWithin = arrayModel.M.X > arrayModel.C.X && MathHelper.IsWithin(arrayModel.ArrayCoG.X, arrayModel.M.X, arrayModel.C.X);
                            }
                            else
                            {
                                // When the last unit is also a suspension bar, the attachment
                                // points are the A points of the first and last units, with the
                                // same ordering requirement.
                                arrayModel.M = geoData[arrayModel.IndexOfFirst].A;
                                arrayModel.C = geoData[arrayModel.IndexOfLast].A;
                                isCoGWithin = arrayModel.M.X > arrayModel.C.X && MathHelper.IsWithin(arrayModel.ArrayCoG.X, arrayModel.M.X, arrayModel.C.X);
                            }
                        }
                    }
                    else
                    {
                        //Possible rigging points
                        PointF[] tmp = GetSuspensionPoints(arrayModel[0]); //Points when unit angle = 0

                        // flip tells whether candidate point order is reversed for the frame's
                        // orientation. It is passed to point picking and decides the
                        // label-to-index mapping in the rendering step.
                        bool flip = FlipForOrientation(arrayModel.First);
                        int lastIndex = tmp.Count() - 1;

                        // SuspPntsRot is a field. Besides the balance test and point picking here,
                        // it is read later for the V20/V25 checks and for the array extents.
                        SuspPntsRot = new PointF[tmp.Count()]; //Points rotated according to array angle

                        float angleAbs = arrayModel.First.AngleAbsolute;
                        int orientation = (int)ProductStore.GetFrameOrientation(arrayModel.First);
                        // VTX_A12_AF in frame orientation 1 has the angle from
                        // GetAngleForFirstNonSubWoofer added, so its candidate points are rotated
                        // further than the unit angle alone.
                        if (arrayModel.First.ProductId == "VTX_A12_AF" && orientation == 1)
                        {
                            angleAbs += ProductStore.GetAngleForFirstNonSubWoofer(arrayModel.First.ProductId, arrayModel.IsFlown);
                        }
                        for (int it = 0; it < tmp.Count(); it++)
                        {
                            //Rotation account for the array angle                        
                            SuspPntsRot[it] = PointRotate(tmp[it], MathHelper.Deg2Rad(angleAbs));
                        }

                        // Stored suspension points from the user: these are validated and used as
                        // the attachment pair M and C instead of picking points from the CoG.
                        if (arrayModel.suspensionPoints != null)
                        {
                            var orientationToUse = ProductStore.GetFrameOrientation(arrayModel.First);

                            // For A6_MF and A8_MF frames facing FRONT, points are validated only
                            // when the front point is negative, and the front point is then forced
                            // to a fixed index of 30 or 22. A non-negative front point is used as
                            // stored. All other frames are always validated.
                            if ((arrayModel.First.ProductId == "VTX_A6_MF" || arrayModel.First.ProductId == "VTX_A8_MF") && orientationToUse == _Orientation.FRONT)
                            {
                                if (arrayModel.suspensionPoints.GetFrontPoint() < 0)
                                {
                                    validateAndSetSuspensionPoints(arrayModel, ref arrayModel.suspensionPoints);

                                    if (arrayModel.First.ProductId == "VTX_A6_MF")
                                    {
                                        arrayModel.suspensionPoints.UpdateFrontPoint(30);
                                    }
                                    else
                                    {
                                        arrayModel.suspensionPoints.UpdateFrontPoint(22);
                                    }
                                }
                            }
                            else
                            {
                                validateAndSetSuspensionPoints(arrayModel, ref arrayModel.suspensionPoints);
                            }
                            // The labels come from the stored points here, because no picking
                            // takes place on this path.
                            suspPointsForLabels = arrayModel.suspensionPoints.GetSuspensionPoints();

                            // orientationToUse is reused for the external bar orientation. Only
                            // the A12 block below reads it.
                            orientationToUse = ProductStore.GetExternalBarOrientation(arrayModel.First);

                            arrayModel.M = PointRotate(GetSuspPoint1(arrayModel), arrayModel.First.AngleAbsoluteInRad); //Position of suspension point1
                            // C is chosen in this order. First, pullback without compression and a
                            // DF pull index other than -1 uses that unit's S. Second, any other
                            // pullback without compression, or userWantsPullBackAsSuspension, uses
                            // the DF pull S when its index is above 0, or else the last unit's S.
                            // Otherwise C is the second stored point rotated like M.
                            if (arrayModel.PullBack && arrayModel.IndexOfDFpull != -1 && !arrayModel.IsFlownCompression) // Pullback array
                            {
                                arrayModel.C = geoData[arrayModel.IndexOfDFpull].S;
                            }
                            else if ((arrayModel.PullBack && !arrayModel.IsFlownCompression) || userWantsPullBackAsSuspension) // Pullback array but compression was not pressed
                            {
                                if (arrayModel.IndexOfDFpull > 0)
                                {
                                    arrayModel.C = geoData[arrayModel.IndexOfDFpull].S;
                                }
                                else
                                {
                                    arrayModel.C = geoData[arrayModel.IndexOfLast].S;
                                }
                            }
                            else
                            {
                                arrayModel.C = PointRotate(GetSuspPoint2(arrayModel), arrayModel.First.AngleAbsoluteInRad); //Position of suspension point2
                            }
                            // For A12_AF frames with a FRONT external bar, M and C are taken again
                            // from the frame's own point list at index 21 minus the stored point;
                            // a front point of 3 reads index 18. When the frame itself faces
                            // FRONT, the rotation adds the first-non-subwoofer angle.
                            if (arrayModel.First.ProductId == "VTX_A12_AF" || arrayModel.First.ProductId == "VTX_A12_AF_MkII")
                            {
                                if (orientationToUse == _Orientation.FRONT)
                                {
                                    float subwooferAngle = 0;
                                    if (ProductStore.GetFrameOrientation(arrayModel.First) == _Orientation.FRONT)
                                    {
                                        subwooferAngle = MathHelper.Deg2Rad(ProductStore.GetAngleForFirstNonSubWoofer(arrayModel.First.ProductId, arrayModel.IsFlown));
                                    }

                                    arrayModel.M = PointRotate(((MechanicalFrameUnit)productStore[arrayModel.First]).GetSuspensionPoint(21 - arrayModel.suspensionPoints.GetFrontPoint()), arrayModel.First.AngleAbsoluteInRad + subwooferAngle); //Position of suspension point1
                                    // The pullback choice for C repeats the rule above but skips
                                    // the compression test.
                                    if (arrayModel.PullBack || userWantsPullBackAsSuspension)
                                    {
                                        if (arrayModel.IndexOfDFpull > 0)
                                        {
                                            arrayModel.C = geoData[arrayModel.IndexOfDFpull].S;
                                        }
                                        else
                                        {
                                            arrayModel.C = geoData[arrayModel.IndexOfLast].S;
                                        }
                                    }
                                    else
                                    {
                                        arrayModel.C = PointRotate(((MechanicalFrameUnit)productStore[arrayModel.First]).GetSuspensionPoint(21 - arrayModel.suspensionPoints.GetRearPoint()), arrayModel.First.AngleAbsoluteInRad + subwooferAngle);
                                    }
                                }
                            }
                            // Stored points only need the CoG X between M.X and C.X. There is no
                            // ordering condition like the one used for suspension bars.
                            isCoGWithin = MathHelper.IsWithin(arrayModel.ArrayCoG.X, arrayModel.M.X, arrayModel.C.X);
                        }
                        else
                        {
                            // Without stored points, balance is tested against the span of the
                            // outermost candidates, the first and last rotated points.
                            isCoGWithin = MathHelper.IsWithin(arrayModel.ArrayCoG.X, SuspPntsRot[0].X, SuspPntsRot[lastIndex].X);

                            float proximity = 0.2f;
                            if (ProductStore.IsLabelTrue(arrayModel.First, "SINGLE_PICK_POINT"))
                            {
                                proximity = 0.5f;
                            }
                            //Select rigging points for compensation 0.2 inch or 0.5" for single pick point unit
                            PickRiggingPointsForKnownCoG(in SuspPntsRot, in tmp, arrayModel.ArrayCoG.X, flip, proximity, out suspPointsForLabels, out addedRiggingPoints);

                            // For V20_AF and V25_AF, a CoG that falls between the listed adjacent
                            // candidates for the bar orientation drops the picked points and
                            // records "Invalid Point Location". isCoGWithin stays true, so a
                            // safety-factor ratio is still produced.
                            if (isCoGWithin)
                            {
                                var orientationToUse2 = ProductStore.GetExternalBarOrientation(arrayModel.First);
                                if (arrayModel.First.ProductId == "VTX_V20_AF")
                                {
                                    if ((orientationToUse2 == _Orientation.NOT_DEFINED && MathHelper.IsWithin(arrayModel.ArrayCoG.X, SuspPntsRot[10].X, SuspPntsRot[11].X)) ||
                                        (orientationToUse2 == _Orientation.FRONT && MathHelper.IsWithin(arrayModel.ArrayCoG.X, SuspPntsRot[2].X, SuspPntsRot[3].X)))
                                    {
                                        addedRiggingPoints = null;
                                        arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Invalid Point Location"));
                                    }
                                }
                                else if (arrayModel.First.ProductId == "VTX_V25_AF")
                                {
                                    if ((orientationToUse2 == _Orientation.NOT_DEFINED && MathHelper.IsWithin(arrayModel.ArrayCoG.X, SuspPntsRot[8].X, SuspPntsRot[9].X)) ||
                                        (orientationToUse2 == _Orientation.FRONT && MathHelper.IsWithin(arrayModel.ArrayCoG.X, SuspPntsRot[1].X, SuspPntsRot[2].X)))
                                    {
                                        addedRiggingPoints = null;
                                        arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Invalid Point Location"));
                                    }
                                }
                            }
                        }

                        // The rigging-point radius from ProductStore is used when set. A zero
                        // radius is replaced by 0.0101 so the highlight stays visible.
                        if (addedRiggingPoints != null)
                        {
                            addedRiggingPoints.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                            if (addedRiggingPoints.radius == 0)
                            {
                                addedRiggingPoints.radius = 0.0101f;
                            }
                        }

                        // GetFrameUnitDetailsForAfEb is called on every frame path, including when
                        // the picked points are null.
                        GetFrameUnitDetailsForAfEb(arrayModel, addedRiggingPoints);

                    }
                } // Valid Flown Array

                //Load Calculations
                loadData = new LoadData();
                // loadData is rebuilt on each call. The compression and standard calculations fill
                // it, and its LoadL and LoadS become the front and rear loads below.
                if (arrayModel.IsFlownCompression)
                {
                    LoadCalcFlown_Compression(arrayModel);
                }
                else
                {
                    LoadCalcFlown(arrayModel);
                }

                // Labels are overwritten only when a frame path produced them. The suspension-bar
                // path leaves angleLabelsForRigging as it was.
                if (suspPointsForLabels != null)
                {
                    arrayModel.output.otherDetails.angleLabelsForRigging = suspPointsForLabels;
                }
                // A first unit whose id is NO_FRAME gets no safety-factor text. This also clears a
                // "CoG Error" set by the suspension-bar solve.
                if (arrayModel.First.ProductId == "NO_FRAME")
                {
                    sfMsg = string.Empty;
                }
                else // rigged units array
                {
                    //SF calc
                    float margin = (int)(arrayModel.SafetyFactor * 10) / 10.0f;

                    // margin truncates the safety factor to one decimal: 7.89 gives 7.8 and "7.8 :
                    // 1"; 3.99 gives 3.9 and "< 4 : 1"; exactly 10.0 gives "10 : 1", since only
                    // values above 10 show "> 10 : 1". Front and rear loads are reported only when
                    // balanced.
                    if (isCoGWithin)
                    {
                        arrayModel.output.otherDetails.FrontLoad = loadData.LoadL;
                        arrayModel.output.otherDetails.RearLoad = loadData.LoadS;
                        if (margin > 10)
                        {
                            sfMsg = "> 10 : 1";
                        }
                        else if (margin < 4)
                        {
                            sfMsg = "< 4 : 1";
                        }
                        else
                        {
                            sfMsg = margin.ToString("0.#") + " : 1";
                        }
                    }
                    else
                    {
                        // Out of balance: "Invalid CG Location" is added only if the
                        // suspension-bar check has not already recorded it. sfMsg becomes "CoG
                        // Error" either way.
                        bool pushCoGErrorLocError = true;
                        foreach (RiggingErrors ri in arrayModel.output.riggingErrors)
                        {
                            if (ri.key == "COG" && ri.displayMsg == "Invalid CG Location")
                            {
                                pushCoGErrorLocError = false;
                            }
                        }
                        if (pushCoGErrorLocError)
                        {
                            arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Invalid CG Location"));
                        }
                        sfMsg = "CoG Error";
                    }
                }
                // && binds before ||. The span is |M.X − C.X| when stored points exist, for a
                // suspension bar with PullBack, or in DUAL_POINT_FRONT_BACK mode. Otherwise it is
                // 0.
                if (arrayModel.suspensionPoints != null || (ProductStore.IsSuspensionBarUnit(arrayModel.First) && arrayModel.PullBack || arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_FRONT_BACK))
                {
                    arrayModel.output.otherDetails.AttachmentSpan = Math.Abs(arrayModel.M.X - arrayModel.C.X);
                }
                else
                {
                    arrayModel.output.otherDetails.AttachmentSpan = 0;
                }

                // Side-by-side dual point replaces the span with DualSpan and splits the weight
                // evenly. Example: P 200 plus cable 20 gives 110 for both front and rear load.
                if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
                {
                    arrayModel.output.otherDetails.AttachmentSpan = DualSpan;
                    arrayModel.output.otherDetails.FrontLoad = (geoData[0].P + arrayModel.CableWeight) / 2;
                    arrayModel.output.otherDetails.RearLoad = (float)arrayModel.output.otherDetails.FrontLoad;
                }
                // Extents cover each unit's O, H, A and B points.
                for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                {
                    xMax = Math.Max(Math.Max(Math.Max(Math.Max(xMax, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);
                    yMax = Math.Max(Math.Max(Math.Max(Math.Max(yMax, geoData[i].O.Y), geoData[i].H.Y), geoData[i].A.Y), geoData[i].B.Y);

                    xMin = Math.Min(Math.Min(Math.Min(Math.Min(xMin, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);
                    yMin = Math.Min(Math.Min(Math.Min(Math.Min(yMin, geoData[i].O.Y), geoData[i].H.Y), geoData[i].A.Y), geoData[i].B.Y);

                    // depth·cos(angle) is the horizontal reach of the unit's depth. O.X and H.X
                    // are moved back by it to include the rear face. Example: depth 0.6 at 60°
                    // gives 0.3.
                    float depth = (float)(ProductStore.GetDepth(arrayModel.unitsInArray[i].ProductId) * Math.Cos(arrayModel[i].AngleAbsoluteInRad));
                    float xO = geoData[i].O.X - depth;
                    float xH = geoData[i].H.X - depth;
                    xMin = Math.Min(Math.Min(xMin, xO), xH);
                }
                // For rigged frames, every rotated candidate point is added to the extents, so the
                // frame hardware counts in height and depth.
                if (!ProductStore.IsNoFrameUnit(arrayModel.First) && !ProductStore.IsSuspensionBarUnit(arrayModel.First))
                {
                    for (int i = 0; i < SuspPntsRot.Count(); i++)
                    {
                        xMax = Math.Max(xMax, SuspPntsRot[i].X);
                        yMax = Math.Max(yMax, SuspPntsRot[i].Y);

                        xMin = Math.Min(xMin, SuspPntsRot[i].X);
                        yMin = Math.Min(yMin, SuspPntsRot[i].Y);
                    }
                }
            } // if (arrayModel.isFlown == true)

            else if (arrayModel.IsMixedGroundStack)
            {

                // Mixed ground stack: ground geometry, push-force check, the same extents, and
                // frame details with no picked points.
                if (!GeometricCalcsGS(arrayModel, forPrintPDF))
                {
                    geoData = null;
                    return false;
                }

                // otherDetails is always replaced here, so details left by an earlier calculation
                // are dropped.
                arrayModel.output.otherDetails = new OtherDetails(ProductStore.GetUnitType(arrayModel.First));
                arrayModel.output.otherDetails.Z_EndOfArray = arrayModel.array_top.Z;

                // Push force is evaluated at 1.5, or at the array top if that is lower. A top of
                // 1.2 gives 1.2.
                float pFrceheight = 1.5f;

                if (pFrceheight > arrayModel.array_top.Z)
                {
                    pFrceheight = arrayModel.array_top.Z;
                }
                CheckPushForce(pFrceheight, ref arrayModel);
                for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                {
                    xMax = Math.Max(Math.Max(Math.Max(Math.Max(xMax, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);
                    yMax = Math.Max(Math.Max(Math.Max(Math.Max(yMax, geoData[i].O.Y), geoData[i].H.Y), geoData[i].A.Y), geoData[i].B.Y);

                    xMin = Math.Min(Math.Min(Math.Min(Math.Min(xMin, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);
                    yMin = Math.Min(Math.Min(Math.Min(Math.Min(yMin, geoData[i].O.Y), geoData[i].H.Y), geoData[i].A.Y), geoData[i].B.Y);

                    float depth = (float)(ProductStore.GetDepth(arrayModel.unitsInArray[i].ProductId) * Math.Cos(arrayModel[i].AngleAbsoluteInRad));
                    float xO = geoData[i].O.X - depth;
                    float xH = geoData[i].H.X - depth;
                    xMin = Math.Min(Math.Min(xMin, xO), xH);
                }
                GetFrameUnitDetailsForAfEb(arrayModel, addedRiggingPoints);
            } // Ground (mix with AF) or Case 3 (Loudspeaker Stand)
            else if (arrayModel.IsMELDAVEL) // 01/26/2021 add MELDAVEL support
            {
                // MELDAVEL arrays: ground geometry plus top- and front-view outlines for a single
                // footprint rotated by HorizontalAngle.
                if (!GeometricCalcsGS(arrayModel, forPrintPDF))
                {
                    geoData = null;
                    return false;
                }

                arrayModel.output.otherDetails = new OtherDetails(CommonSgfEnums.ArrayType.DistributedSubwooferArray);

                // Need Height of whole array
                float meldavelWidth = ProductStore.GetWidth(arrayModel.First.ProductId);
                float meldavelDepth = ProductStore.GetDepth(arrayModel.First.ProductId);

                // The unit's width and depth set the footprint. Half the width is the lateral
                // reach from the centre line.
                float meldavelWidth_2 = meldavelWidth / 2.0f;

                // The result is in radians, as PointRotate expects.
                float arrayAngle = (-arrayModel.HorizontalAngle) * MathHelper.DEG_TO_RAD; // rotation is CW instead of CCW


                // Both outlines carry the array id. Their four corners are filled below and
                // registered with AddViewPoints.
                var topView = new ContainerEdge(arrayModel.ArrayId); // top view
                var frontView = new ContainerEdge(arrayModel.ArrayId); // front view

                PointF p1, p2, p3, p4;
                float arrayHeight1;

                // Upright: the front edge lies at x 0 across ±half width, and the rear edge at x
                // −depth. The height is the output's array top.
                if (arrayModel.SubWooferOrientation == CommonSgfEnums.SubWooferOrientation.Column) // upright position
                {
                    p1 = PointRotate(new PointF(0, -meldavelWidth_2), arrayAngle);
                    p2 = PointRotate(new PointF(0, meldavelWidth_2), arrayAngle);
                    p3 = PointRotate(new PointF(-meldavelDepth, -meldavelWidth_2), arrayAngle);
                    p4 = PointRotate(new PointF(-meldavelDepth, meldavelWidth_2), arrayAngle);
                    arrayHeight1 = arrayModel.output.array_top.Z;

                    for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                    {
                        xMax = Math.Max(Math.Max(Math.Max(Math.Max(xMax, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);
                        yMax = Math.Max(Math.Max(Math.Max(Math.Max(yMax, geoData[i].O.Y), geoData[i].H.Y), geoData[i].A.Y), geoData[i].B.Y);

                        xMin = Math.Min(Math.Min(Math.Min(Math.Min(xMin, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);
                        yMin = Math.Min(Math.Min(Math.Min(Math.Min(yMin, geoData[i].O.Y), geoData[i].H.Y), geoData[i].A.Y), geoData[i].B.Y);

                        float depth = (float)(ProductStore.GetDepth(arrayModel.unitsInArray[i].ProductId) * Math.Cos(arrayModel[i].AngleAbsoluteInRad));
                        float xO = geoData[i].O.X - depth;
                        float xH = geoData[i].H.X - depth;
                        xMin = Math.Min(Math.Min(xMin, xO), xH);
                    }
                }
                else // Sitting
                {
                    // Sitting: half the stacked height is used as the lateral half-extent, because
                    // the stack lies along that axis.
                    float arrayHeight = arrayModel.output.array_top.Z / 2;
                    Point3D[] position = new Point3D[arrayModel.NumberOfObjects];
                    Point3D[] acousticalCenter = new Point3D[arrayModel.NumberOfObjects];
                    // Positions and acoustical centres are copied first, so the rewrite pass below
                    // reads unmodified values.
                    for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                    {
                        position[i] = arrayModel.output[i].GetPosition();
                        acousticalCenter[i] = arrayModel.output[i].GetAcousticalCenter();
                    }
                    for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                    {
                        // Units are recentred: Y goes to minus half the width and Z drops by half
                        // the stack height. A unit at Z 1.5 in a stack of 2.0 moves to 0.5.
                        arrayModel.output[i].SetPosition3D(new Point3D(position[i].X, -(meldavelWidth_2), position[i].Z - arrayHeight));
                        arrayModel.output[i].SetAcousticalCenter3D(acousticalCenter[i].Y, -(meldavelWidth_2), (acousticalCenter[i].Z - arrayHeight));
                    }

                    // The CoG keeps its X, and its Y becomes half the width.
                    arrayModel.ArrayCoG = new PointF(arrayModel.ArrayCoG.X, meldavelWidth / 2);

                    p1 = PointRotate(new PointF(0, -arrayHeight), arrayAngle);
                    p2 = PointRotate(new PointF(0, arrayHeight), arrayAngle);
                    p3 = PointRotate(new PointF(-meldavelDepth, -arrayHeight), arrayAngle);
                    p4 = PointRotate(new PointF(-meldavelDepth, arrayHeight), arrayAngle);
                    // Lying down, the overall height is the unit width, so array_top and
                    // Z_EndOfArray are set to it.
                    arrayHeight1 = meldavelWidth;
                    arrayModel.output.array_top = new PointForOutput(new Point3D(0, 0, meldavelWidth));
                    arrayModel.output.otherDetails.Z_EndOfArray = meldavelWidth;

                    for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                    {
                        xMax = Math.Max(Math.Max(Math.Max(Math.Max(xMax, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);

                        xMin = Math.Min(Math.Min(Math.Min(Math.Min(xMin, geoData[i].O.X), geoData[i].H.X), geoData[i].A.X), geoData[i].B.X);

                        float depth = (float)(ProductStore.GetDepth(arrayModel.unitsInArray[i].ProductId) * Math.Cos(arrayModel[i].AngleAbsoluteInRad));
                        float xO = geoData[i].O.X - depth;
                        float xH = geoData[i].H.X - depth;
                        xMin = Math.Min(Math.Min(xMin, xO), xH);
                    }
                    // yMin is pinned to 0, and xMax is set to the unit width after the loop.
                    yMin = 0;
                    xMax = meldavelWidth;
                }

                // The front silhouette takes the two corners farthest apart across the view. At 0°
                // these are p1 and p2. A positive angle uses p1 and p4, and a negative angle uses
                // p3 and p2. Each corner gets a top point at arrayHeight1 and a ground point.
                if (arrayModel.HorizontalAngle == 0)
                {
                    frontView.frontLeft = new PointForOutput(new Point3D(p1.X, p1.Y, arrayHeight1));
                    frontView.rearLeft = new PointForOutput(new Point3D(p1.X, p1.Y, 0));
                    frontView.frontRight = new PointForOutput(new Point3D(p2.X, p2.Y, arrayHeight1));
                    frontView.rearRight = new PointForOutput(new Point3D(p2.X, p2.Y, 0));
                }
                else if (arrayModel.HorizontalAngle > 0) // rotating object
                {
                    frontView.frontLeft = new PointForOutput(new Point3D(p1.X, p1.Y, arrayHeight1));
                    frontView.rearLeft = new PointForOutput(new Point3D(p1.X, p1.Y, 0));
                    frontView.frontRight = new PointForOutput(new Point3D(p4.X, p4.Y, arrayHeight1));
                    frontView.rearRight = new PointForOutput(new Point3D(p4.X, p4.Y, 0));
                }
                else
                {
                    frontView.frontLeft = new PointForOutput(new Point3D(p3.X, p3.Y, arrayHeight1));
                    frontView.rearLeft = new PointForOutput(new Point3D(p3.X, p3.Y, 0));
                    frontView.frontRight = new PointForOutput(new Point3D(p2.X, p2.Y, arrayHeight1));
                    frontView.rearRight = new PointForOutput(new Point3D(p2.X, p2.Y, 0));
                }

                arrayModel.output.otherDetails.AddViewPoints(_View.FRONT_VIEW, frontView);

                // The top view lists all four footprint corners at ground level.
                topView.frontLeft = new PointForOutput(new Point3D(p1.X, p1.Y, 0));
                topView.frontRight = new PointForOutput(new Point3D(p2.X, p2.Y, 0));
                topView.rearLeft = new PointForOutput(new Point3D(p3.X, p3.Y, 0));
                topView.rearRight = new PointForOutput(new Point3D(p4.X, p4.Y, 0));
                arrayModel.output.otherDetails.AddViewPoints(_View.TOP_VIEW, topView);

                // Z_EndOfArray is finally set from arrayModel.array_top.Z, which replaces the
                // values assigned earlier in this branch.
                arrayModel.output.otherDetails.Z_EndOfArray = arrayModel.array_top.Z;
            }

            // Overall size comes from the extents gathered by whichever branch ran.
            arrayModel.output.otherDetails.ArrayHeight = yMax - yMin;
            arrayModel.output.otherDetails.ArrayDepth = xMax - xMin;

            getZeroAngleBasedCoordinatesForRendering(ref arrayModel);

            // Flown arrays return before this point in PDF mode, so only ground and MELDAVEL
            // arrays get their acoustical unit angles, labels and output angles zeroed.
            if (forPrintPDF)
            {
                for (int i = 0; i < arrayModel.NumberOfObjects; i++)
                {
                    if (ProductStore.IsAcousticalUnit(arrayModel[i]))
                    {
                        arrayModel.output[i].AngleForUnitInDeg = 0;
                        arrayModel.unitsInArray[i].AngleAbsolute = 0;
                        arrayModel.unitsInArray[i].AngleLabel = 0;
                        arrayModel.unitsInArray[i].AngleRelative = 0;
                    }
                }
            }

            // j is shared by both passes. For flown arrays the first unit gets special handling
            // and the loop starts at 1; otherwise the loop starts at 0.
            int j = 0;
            bool errorCountExceeded = false;
            if (arrayModel.IsFlown)
            {
                // numberOfBars gates the picked-point and cable-point rendering, which happens
                // only when the frame has no extension bars.
                int numberOfBars = ProductStore.GetExtensionBarCount(arrayModel.First);
                if (ProductStore.GetUnitType(arrayModel[j]) != _UnitType.NO_FRAME)
                {
                    MechanicalUnitOutput mufOut = GetMechanicalUnitOutput(arrayModel, j);

                    // Units not integrated with AF_EB get highlight points from the rigging
                    // result. Integrated ones use their connecting points.
                    if (!ProductStore.IsAF_EB_Integrated(arrayModel[j].ProductId))
                    {
                        if (arrayModel.suspensionPoints != null)
                        {
                            // With stored suspension points, addedRiggingPoints is handed over as
                            // it stands, since no picking took place.
                            mufOut.AddHighlightPoints(addedRiggingPoints, true);
                        }
                        else if (ProductStore.IsSuspensionBarUnit(arrayModel.First) && addedRiggingPoints == null)
                        {
                            // A suspension bar with no picked points gets highlights built from
                            // the bar's first suspension point.
                            SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                            PointF[] suspensionPoints2 = GetSuspensionPoints(arrayModel[0]);

                            // AfE bar: X is negated. QUAD_POINT gives two points at ±0.312, or
                            // ±0.21 for VTX_B15; other modes give one centred point.
                            if ((arrayModel[1].ProductId == "VTX_B18" || arrayModel[1].ProductId == "VTX_B15" || arrayModel[1].ProductId == "VTX_B35") && arrayModel.First.numBar == 2)
                            {
                                if (arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                {
                                    float offset = 0.312f;
                                    if (arrayModel[1].ProductId == "VTX_B15")
                                    {
                                        offset = 0.21f;
                                    }
                                    hlp1.Add(new Point3D(-suspensionPoints2[0].X, offset, suspensionPoints2[0].Y));
                                    hlp1.Add(new Point3D(-suspensionPoints2[0].X, -offset, suspensionPoints2[0].Y));
                                }
                                else
                                {
                                    hlp1.Add(new Point3D(new PointF(-suspensionPoints2[0].X, suspensionPoints2[0].Y), 0));
                                }
                            }
                            else if (arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE || arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                            {
                                // Lateral offset depends on the bar product and is 0 for unlisted
                                // ones, so both points then coincide. Side-by-side span is twice
                                // the offset; 0.47 gives 0.94.
                                float offset = 0;
                                if (arrayModel[j].ProductId == "VTX_A6_SB")
                                {
                                    offset = 0.21f;
                                }
                                else if (arrayModel[j].ProductId == "VTX_A8_SB")
                                {
                                    offset = 0.312f;
                                }
                                else if (arrayModel[j].ProductId == "VTX_A12_SB")
                                {
                                    offset = 0.47f;
                                }
                                else if (arrayModel[j].ProductId == "VTX_B28_SB")
                                {
                                    offset = 0.485f;
                                }
                                hlp1.Add(new Point3D(suspensionPoints2[0].X, offset, suspensionPoints2[0].Y));
                                hlp1.Add(new Point3D(suspensionPoints2[0].X, -offset, suspensionPoints2[0].Y));
                                if (arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
                                {
                                    arrayModel.output.otherDetails.AttachmentSpan = offset * 2;
                                }
                            }
                            else
                            {
                                hlp1.Add(new Point3D(suspensionPoints2[0], 0));
                            }
                            // VTX_B28_SB uses a fixed radius of 0.0101. Others take ProductStore's
                            // radius.
                            if (mufOut.productId == "VTX_B28_SB")
                            {
                                hlp1.SetRadius(0.0101f);
                            }
                            else
                            {
                                hlp1.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                            }
                            hlp1.VisualLinesNeeded = true;
                            mufOut.AddHighlightPoints(hlp1, false);

                            // The TT point is the unit position (X, Z) rotated by the first unit's
                            // angle, then shifted by the suspension point.
                            var tmp1 = mufOut.GetPosition();
                            var tmp2 = PointRotate(new PointF(tmp1.X, tmp1.Z), arrayModel.First.AngleAbsoluteInRad);
                            arrayModel.output.otherDetails.TT_Points.Add(new PointForOutput(new PointF(tmp2.X + suspensionPoints2[0].X, tmp2.Y + suspensionPoints2[0].Y)));
                        }
                        else if (addedRiggingPoints != null && numberOfBars < 1) // No Extension Bars and no suspension points
                        {
                            // Mini frames get two points at orangeDotCoordinates, ±frameYOffset
                            // sideways, with no visual lines.
                            if (MEConstants.IsMiniFrame(arrayModel[j].ProductId))
                            {
                                SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                                float frameYOffset = GetFrameYOffset(arrayModel.First);
                                PointF pt = orangeDotCoordinates;
                                hlp1.Add(new Point3D(pt.X, frameYOffset, pt.Y));
                                hlp1.Add(new Point3D(pt.X, -frameYOffset, pt.Y));
                                hlp1.SetRadius(ProductStore.GetRiggingPointRadiusSpreader(arrayModel.First));
                                hlp1.VisualLinesNeeded = false;
                                hlp1.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                                mufOut.AddHighlightPoints(hlp1, true);
                            }
                            else if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE) // dual point mode
                            {
                                // Side-by-side dual point: two mirrored copies of the first picked
                                // point's Y and Z at ±frameYOffset, with span 2·frameYOffset.
                                SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                                float frameYOffset = GetFrameYOffset(arrayModel.First);
                                hlp1.Add(new Point3D(addedRiggingPoints.points[0].Y, frameYOffset, addedRiggingPoints.points[0].Z));
                                hlp1.Add(new Point3D(addedRiggingPoints.points[0].Y, -frameYOffset, addedRiggingPoints.points[0].Z));
                                hlp1.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                                mufOut.AddHighlightPoints(hlp1, true);
                                mufOut.highlightPoints[0].VisualLinesNeeded = true;
                                arrayModel.output.otherDetails.AttachmentSpan = frameYOffset * 2;
                            }
                            else
                            {
                                mufOut.AddHighlightPoints(addedRiggingPoints, true);
                                mufOut.highlightPoints[0].VisualLinesNeeded = true;
                            }
                        }
                    }
                    else
                    {
                        // AF_EB integrated units: the two SRX LA frames use the SRX connecting
                        // points. Others use the orientation-based points.
                        if (mufOut.id == "SRX_906LA_AF" || mufOut.id == "SRX_910LA_AF")
                        {
                            mufOut.AddHighlightPoints(GetConnectingPointsSRX(arrayModel[j]), true);
                        }
                        else
                        {
                            mufOut.AddHighlightPoints(GetConnectingPoints(arrayModel[j], mufOut.Orientation), true);
                        }
                    }

                    // Drawing angle: minus the bar angle for suspension bars; the
                    // first-non-subwoofer angle for A12_AF in orientation 1 and for VRX frames
                    // above a non-subwoofer; otherwise 0.
                    if (ProductStore.IsSuspensionBarUnit(arrayModel.First))
                    {
                        mufOut.AbsAngleInDeg = -arrayModel.First.AngleAbsolute;
                    }
                    else if (mufOut.id == "VTX_A12_AF" && mufOut.Orientation == 1)
                    {
                        mufOut.AbsAngleInDeg = ProductStore.GetAngleForFirstNonSubWoofer(mufOut.id, arrayModel.IsFlown);
                    }
                    else if ((mufOut.id == "VRX_AF" || mufOut.id == "VRX_AF_II" || mufOut.id == "VRX_SMAF") && !ProductStore.IsSubwoofer(arrayModel[1]))
                    {
                        mufOut.AbsAngleInDeg = ProductStore.GetAngleForFirstNonSubWoofer(mufOut.productId, arrayModel.IsFlown);
                    }
                    else
                    {
                        mufOut.AbsAngleInDeg = 0;
                    }

                    // Cable points appear only when there is cable weight, no extension bars and
                    // no suspension bar. Mini frames get a mirrored pair.
                    if (arrayModel.CableWeight > 0 && numberOfBars < 1 && !ProductStore.IsSuspensionBarUnit(arrayModel.First))
                    {
                        if (MEConstants.IsMiniFrame(mufOut.id))
                        {
                            float frameYOffset = GetFrameYOffset(arrayModel.First);
                            PointF pt = GetCablePoint(arrayModel.First);
                            mufOut.SetCablePoint(new Point3D(pt.X, frameYOffset, pt.Y));
                            mufOut.SetCablePoint(new Point3D(pt.X, -frameYOffset, pt.Y));
                        }
                        else
                        {
                            mufOut.SetCablePoint(new Point3D(GetCablePoint(arrayModel.First), 0));
                        }
                    }

                    // The box count is compared with the product's MAX_BOX. errorCountExceeded
                    // stops the later checks from adding the same message, so at most one is added
                    // per call.
                    int n = arrayModel.GetNumberOfBoxesInArray();
                    int maxBox = (int)ProductStore.GetValueFor(arrayModel[j], "MAX_BOX");
                    if (n > maxBox)
                    {
                        arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Configuration exceeds the maximum number of boxes allowed"));
                        errorCountExceeded = true;
                    }

                    var tmptype = ProductStore.GetUnitType(arrayModel.First);
                    // The angle matches the rotation used for SuspPntsRot, plus the VRX
                    // adjustment, so label points land where the candidates were drawn.
                    float angleToUse = arrayModel.First.AngleAbsolute;
                    int orientation1 = (int)ProductStore.GetFrameOrientation(arrayModel.First);
                    if (arrayModel.First.ProductId == "VTX_A12_AF" && orientation1 == 1)
                    {
                        angleToUse += ProductStore.GetAngleForFirstNonSubWoofer(arrayModel.First.ProductId, arrayModel.IsFlown);
                    }
                    else if ((mufOut.id == "VRX_AF" || mufOut.id == "VRX_AF_II" || mufOut.id == "VRX_SMAF") && !ProductStore.IsSubwoofer(arrayModel[1]))
                    {
                        angleToUse += ProductStore.GetAngleForFirstNonSubWoofer(mufOut.productId, arrayModel.IsFlown);
                    }
                    float angleAbs = MathHelper.Deg2Rad(angleToUse);

                    LabeledPointForOutput[] susPoint11 = getSuspensionPointsForFrameRendering(arrayModel.First, null);

                    if (arrayModel.output.otherDetails.angleLabelsForRigging != null)
                    {
                        // Labels are 1-based. When flipped, index i maps to Length − i − 1: with
                        // 22 points, label 3 gives index 2, which becomes 19. Only
                        // MECHANICAL_FRAME units whose id lacks "MF" add TT points, one per label,
                        // for up to two labels.
                        int index = arrayModel.output.otherDetails.angleLabelsForRigging[0] - 1;
                        if (FlipForOrientation(arrayModel.First))
                        {
                            index = susPoint11.Length - index - 1;
                        }

                        if (tmptype == _UnitType.MECHANICAL_FRAME && !mufOut.id.Contains("MF"))
                        {
                            PointF pnt = new PointF(susPoint11[index].Y, susPoint11[index].Z);
                            PointForOutput tmp = new PointForOutput(PointRotate(pnt, angleAbs));
                            arrayModel.output.otherDetails.TT_Points.Add(tmp);
                            if (arrayModel.output.otherDetails.angleLabelsForRigging.Length > 1)
                            {
                                index = arrayModel.output.otherDetails.angleLabelsForRigging[1] - 1;
                                if (FlipForOrientation(arrayModel.First))
                                {
                                    index = susPoint11.Length - index - 1;
                                }

                                PointF pnt1 = new PointF(susPoint11[index].Y, susPoint11[index].Z);
                                PointForOutput tmp1 = new PointForOutput(PointRotate(pnt1, angleAbs));
                                arrayModel.output.otherDetails.TT_Points.Add(tmp1);
                            }
                        }
                    }
                    arrayModel.output.AddFrameUnits(mufOut);

                    tmptype = ProductStore.GetUnitType(arrayModel.Last);
                    // Units flagged HAS_ADDITIONAL_OBJ get a second rendering object, with
                    // settings per product.
                    if (ProductStore.IsLabelTrue(arrayModel.unitsInArray[j], "HAS_ADDITIONAL_OBJ"))
                    {
                        MechanicalUnitOutput mufOut1 = GetAdditionalObjForRendering(arrayModel, j);

                        bool isAngleWithMinusSign = true;
                        if (mufOut1.id == "VTX_A12_VT")
                        {
                            // The VTX_A12_VT angle is the unit's AngleLabel plus 15: a label of 5
                            // gives 20°.
                            float addedAngle = arrayModel.unitsInArray[j].AngleLabel + 15;
                            mufOut1.AbsAngleInDeg = addedAngle;
                        }
                        else if (mufOut1.id == "VTX_A8_MF_SP")
                        {
                            if (isAngleWithMinusSign)
                            {
                                // Spreader highlights at the object's position at a fixed height.
                                // Dual and quad modes give a mirrored pair, and side-by-side also
                                // sets the span to twice the offset.
                                SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                                if (arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE || arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                {
                                    float offset = 0.305f;
                                    hlp1.Add(new Point3D(mufOut1.position.Y, offset, 0.0774f));
                                    hlp1.Add(new Point3D(mufOut1.position.Y, -offset, 0.0774f));
                                    if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
                                    {
                                        arrayModel.output.otherDetails.AttachmentSpan = offset * 2;
                                    }
                                }
                                else
                                {
                                    hlp1.Add(new Point3D(new PointF(mufOut1.position.Y, 0.0774f), 0));
                                }

                                if (arrayModel.output.otherDetails.angleLabelsForRigging != null)
                                {
                                    int index = arrayModel.output.otherDetails.angleLabelsForRigging[0] - 1;
                                    // Here the flip depends on the connected frame or bar facing
                                    // FRONT, not on FlipForOrientation.
                                    int finalIndex = ProductStore.GetConnectedFrameOrBarOrientation(arrayModel.First) == _Orientation.FRONT ? susPoint11.Length - index - 1 : index;
                                    PointF pnt = new PointF(susPoint11[finalIndex].Y, susPoint11[finalIndex].Z);
                                    PointF rotatedPoint = PointRotate(pnt, arrayModel.First.AngleAbsoluteInRad);
                                    // The TT point is the rotated label point raised by a fixed
                                    // 0.0394.
                                    PointForOutput tmp = new PointForOutput(new PointF(rotatedPoint.X, rotatedPoint.Y + 0.0394f));
                                    arrayModel.output.otherDetails.TT_Points.Add(tmp);
                                }
                                hlp1.SetRadius(ProductStore.GetRiggingPointRadiusSpreader(arrayModel.First));
                                hlp1.VisualLinesNeeded = true;
                                mufOut1.AddHighlightPoints(hlp1, true);
                            }
                            mufOut1.AbsAngleInDeg = -arrayModel.First.AngleAbsolute;
                        }
                        else if (mufOut1.id == "VTX_A6_MF_SP")
                        {
                            if (isAngleWithMinusSign)
                            {
                                // Same layout as the A8 spreader, with smaller offsets and a raise
                                // of 0.027.
                                SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                                if (arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE || arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                {
                                    float offset = 0.2075f;
                                    hlp1.Add(new Point3D(mufOut1.position.Y, offset, 0.055f));
                                    hlp1.Add(new Point3D(mufOut1.position.Y, -offset, 0.055f));
                                    if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
                                    {
                                        arrayModel.output.otherDetails.AttachmentSpan = offset * 2;
                                    }
                                }
                                else
                                {
                                    hlp1.Add(new Point3D(new PointF(mufOut1.position.Y, 0.055f), 0));
                                }

                                if (arrayModel.output.otherDetails.angleLabelsForRigging != null)
                                {
                                    int index = arrayModel.output.otherDetails.angleLabelsForRigging[0] - 1;
                                    int finalIndex = ProductStore.GetConnectedFrameOrBarOrientation(arrayModel.First) == _Orientation.FRONT ? susPoint11.Length - index - 1 : index;
                                    PointF pnt = new PointF(susPoint11[finalIndex].Y, susPoint11[finalIndex].Z);
                                    PointF rotatedPoint = PointRotate(pnt, arrayModel.First.AngleAbsoluteInRad);
                                    PointForOutput tmp = new PointForOutput(new PointF(rotatedPoint.X, rotatedPoint.Y + 0.027f));
                                    arrayModel.output.otherDetails.TT_Points.Add(tmp);
                                }
                                hlp1.SetRadius(ProductStore.GetRiggingPointRadiusSpreader(arrayModel.First));
                                hlp1.VisualLinesNeeded = true;
                                mufOut1.AddHighlightPoints(hlp1, true);
                            }
                            mufOut1.AbsAngleInDeg = -arrayModel.First.AngleAbsolute;
                        }
                        arrayModel.output.AddFrameUnits(mufOut1);
                    }
                    // AfE bar mounted: an extra frame object at the origin with orientation 0. For
                    // a suspension-bar first unit it also gets bar highlights and a TT point.
                    if ((arrayModel[1].ProductId == "VTX_B18" || arrayModel[1].ProductId == "VTX_B15" || arrayModel[1].ProductId == "VTX_B35") && arrayModel.First.numBar == 2)
                    {
                        MechanicalUnitOutput mufOut1 = GetMechanicalUnitOutput(arrayModel, j);
                        mufOut1.SetPosition(new PointF());
                        mufOut1.Orientation = 0;

                        if (ProductStore.IsSuspensionBarUnit(arrayModel.First))
                        {
                            SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                            PointF[] suspensionPoints2 = GetSuspensionPoints(arrayModel[0]);
                            if (arrayModel[j].suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                            {
                                float offset = 0.312f;
                                if (arrayModel[1].ProductId == "VTX_B15")
                                {
                                    offset = 0.21f;
                                }
                                hlp1.Add(new Point3D(suspensionPoints2[0].X, offset, suspensionPoints2[0].Y));
                                hlp1.Add(new Point3D(suspensionPoints2[0].X, -offset, suspensionPoints2[0].Y));
                            }
                            else
                            {
                                hlp1.Add(new Point3D(suspensionPoints2[0], 0));
                            }
                            hlp1.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                            hlp1.VisualLinesNeeded = true;
                            mufOut1.AddHighlightPoints(hlp1, false);

                            var tmp1 = mufOut1.GetPosition();
                            var tmp2 = PointRotate(new PointF(tmp1.X, tmp1.Z), arrayModel.First.AngleAbsoluteInRad);
                            arrayModel.output.otherDetails.TT_Points.Add(new PointForOutput(new PointF(tmp2.X + suspensionPoints2[0].X, tmp2.Y + suspensionPoints2[0].Y)));
                        }
                        arrayModel.output.AddFrameUnits(mufOut1);
                        mufOut1.AbsAngleInDeg = -arrayModel.First.AngleAbsolute;
                    }
                }
                j = j + 1;
            }
            // Remaining units. Only A-frame types produce output; all others are skipped.
            for (; j < arrayModel.unitsInArray.Length; j++)
            {
                _UnitType tmptype = ProductStore.GetUnitType(arrayModel.unitsInArray[j]);
                PointF oldPoint = new PointF();
                if (MEConstants.IsAFrameUnit(tmptype))
                {
                    MechanicalUnitOutput mufOut = GetMechanicalUnitOutput(arrayModel, j);

                    // Pullback or adapter units in a compression pullback get the compression link
                    // and LH point. Their angle is taken relative to the first unit.
                    if (tmptype == _UnitType.MECHANICAL_PULLBACK || tmptype == _UnitType.MECHANICAL_ADAPTER)
                    {
                        if (arrayModel.PullBack && arrayModel.IsFlownCompression)
                        {
                            mufOut.SetCompressionLink(arrayModel.CompLink);
                            arrayModel.output.otherDetails.LHPoint = new PointForOutput(arrayModel.CompressionLH);
                            if (arrayModel.IsFlownCompression)
                            {
                                mufOut.AbsAngleInDeg = -arrayModel.First.AngleAbsolute + arrayModel[j - 1].AngleAbsolute;
                            }
                            else
                            {
                                mufOut.AbsAngleInDeg = 0;
                            }
                        }
                    }

                    // The baseplate and adapter branches below are else-ifs of this test, so they
                    // apply only when the unit is not IndexOfLast.
                    if ((j == arrayModel.IndexOfLast))
                    {
                        // A last pullback unit, without compression or used as suspension, copies
                        // the previous unit's output angle. VRX frames subtract the
                        // first-non-subwoofer angle, and the two SRX LA pullbacks keep theirs.
                        if (arrayModel.PullBack && (!arrayModel.IsFlownCompression || userWantsPullBackAsSuspension)) // Last Unit
                        {
                            if (mufOut.id == "VRX_AF" || mufOut.id == "VRX_AF_II" || mufOut.id == "VRX_SMAF")
                            {
                                mufOut.AbsAngleInDeg = arrayModel.output[(j - 1)].AngleForUnitInDeg - ProductStore.GetAngleForFirstNonSubWoofer(mufOut.productId, arrayModel.IsFlown);
                            }
                            else if (mufOut.id == "SRX_906LA_PB" || mufOut.id == "SRX_910LA_PB")
                            {
                                // this affects front array 1 only pbk
                            }
                            else
                            {
                                mufOut.AbsAngleInDeg = arrayModel.output[(j - 1)].AngleForUnitInDeg;
                            }
                            // code to add triangles

                            if (ProductStore.IsSuspensionBarUnit(arrayModel.Last))
                            {
                                if (ProductStore.IsSuspensionBarUnit(arrayModel.First) || ProductStore.IsMechanicalFrame(arrayModel.First))
                                {
                                    SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                                    PointF[] bracketsLocation = GetSuspensionPoints(arrayModel.Last);

                                    // Each bar product has its own X for the bracket, and oldPoint
                                    // keeps that 2D point for the TT point. VTX_A6_SB shifts the
                                    // bracket 0.03 forward.
                                    if (arrayModel.Last.ProductId == "VTX_A8_SB")
                                    {
                                        if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                        {
                                            float offset = 0.312f;
                                            hlp1.Add(new Point3D((-0.0049f), offset, bracketsLocation[0].Y));
                                            hlp1.Add(new Point3D((-0.0049f), -offset, bracketsLocation[0].Y));
                                        }
                                        else
                                        {
                                            hlp1.Add(new Point3D(new PointF((-0.0049f), bracketsLocation[0].Y), 0));
                                        }

                                        oldPoint = new PointF((-0.0049f), bracketsLocation[0].Y);
                                    }
                                    else if (arrayModel.Last.ProductId == "VTX_A12_SB")
                                    {
                                        if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                        {
                                            float offset = 0.47f;
                                            hlp1.Add(new Point3D((-0.0028f), offset, bracketsLocation[0].Y));
                                            hlp1.Add(new Point3D((-0.0028f), -offset, bracketsLocation[0].Y));
                                        }
                                        else
                                        {
                                            hlp1.Add(new Point3D(new PointF((-0.0028f), bracketsLocation[0].Y), 0));
                                        }
                                        oldPoint = new PointF((-0.0028f), bracketsLocation[0].Y);
                                    }
                                    else if (arrayModel.Last.ProductId == "VTX_A6_SB")
                                    {
                                        float xOffset = 0.03f;
                                        PointF tmpPoint = bracketsLocation[0] + new SizeF(xOffset, 0);
                                        if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                        {
                                            float offset = 0.21f;
                                            hlp1.Add(new Point3D(tmpPoint.X, offset, tmpPoint.Y));
                                            hlp1.Add(new Point3D(tmpPoint.X, -offset, tmpPoint.Y));
                                        }
                                        else
                                        {
                                            hlp1.Add(new Point3D(tmpPoint, 0));
                                        }
                                        oldPoint = tmpPoint;
                                    }
                                    else
                                    {
                                        hlp1.Add(new Point3D(bracketsLocation[0], 0));
                                        oldPoint = bracketsLocation[0];
                                    }
                                    hlp1.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.Last));
                                    hlp1.VisualLinesNeeded = true;
                                    mufOut.AddHighlightPoints(hlp1, false);

                                    var tmp1 = mufOut.GetPosition();
                                    var tmp2 = PointRotate(new PointF(tmp1.X, tmp1.Z), arrayModel.First.AngleAbsoluteInRad);
                                    arrayModel.output.otherDetails.TT_Points.Add(new PointForOutput(tmp2 + new SizeF(oldPoint)));
                                }
                                mufOut.AbsAngleInDeg = -arrayModel.First.AngleAbsolute;
                            }
                            else
                            {
                                // Any other last unit is highlighted at arrayModel.S. QUAD_POINT
                                // spreads the pair ±0.377 for VTX_V20_PB and ±0.533 otherwise.
                                SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                                if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                {
                                    float offset = arrayModel.Last.ProductId == "VTX_V20_PB" ? 0.377f : 0.533f;
                                    hlp1.Add(new Point3D(arrayModel.S, offset));
                                    hlp1.Add(new Point3D(arrayModel.S, -offset));
                                }
                                else
                                {
                                    hlp1.Add(arrayModel.S);
                                }
                                hlp1.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                                hlp1.VisualLinesNeeded = true;
                                mufOut.AddHighlightPoints(hlp1, true);

                                // The TT point is the rotated unit position plus the first
                                // highlight point (its Y and Z). That point is rotated by an angle
                                // chosen per product: VRX takes the last angle minus the
                                // first-non-subwoofer angle, the SRX LA pullbacks take the first
                                // plus last angle, SRX_922_PB the first angle, and others the last
                                // angle.
                                var tmp1 = mufOut.GetPosition();
                                var tmp2 = PointRotate(new PointF(tmp1.X, tmp1.Z), arrayModel.First.AngleAbsoluteInRad);
                                var val = mufOut.highlightPoints[0].points[0];

                                PointF oldpnt;
                                if ((mufOut.id == "VRX_AF" || mufOut.id == "VRX_AF_II" || mufOut.id == "VRX_SMAF") && !ProductStore.IsSubwoofer(arrayModel[1]))
                                {
                                    oldpnt = PointRotate(new PointF(val.Y, val.Z), arrayModel.Last.AngleAbsoluteInRad - MathHelper.Deg2Rad(ProductStore.GetAngleForFirstNonSubWoofer(mufOut.productId, arrayModel.IsFlown)));
                                }
                                else if (mufOut.id == "SRX_906LA_PB" || mufOut.id == "SRX_910LA_PB")
                                {
                                    oldpnt = PointRotate(new PointF(val.Y, val.Z), arrayModel.First.AngleAbsoluteInRad + arrayModel.Last.AngleAbsoluteInRad);
                                }
                                else if (mufOut.id == "SRX_922_PB")
                                {
                                    oldpnt = PointRotate(new PointF(val.Y, val.Z), arrayModel.First.AngleAbsoluteInRad);
                                }
                                else
                                {
                                    oldpnt = PointRotate(new PointF(val.Y, val.Z), arrayModel.Last.AngleAbsoluteInRad);
                                }

                                arrayModel.output.otherDetails.TT_Points.Add(new PointForOutput(tmp2 + new SizeF(oldpnt)));

                                if (mufOut.productId == "SRX_906LA_PB" || mufOut.productId == "SRX_910LA_PB")
                                {
                                    // this is done to render a different bracket for 900LA PBK in render js
                                    mufOut.productId = "SRX_900LA_PB";
                                    mufOut.id = "SRX_900LA_PB";
                                }
                            }
                        }
                    }
                    else if (tmptype == _UnitType.MECHANICAL_BASEPLATE)
                    {
                        // Baseplates: A6, A8 and A12 get a mirrored pair at the previous unit's B
                        // point, shifted by OffsetVal, using per-product spacing and radius.
                        if (arrayModel.unitsInArray[j].ProductId == "VTX_A6_BP" || arrayModel.unitsInArray[j].ProductId == "VTX_A8_BP" || arrayModel.unitsInArray[j].ProductId == "VTX_A12_BP")
                        {
                            SelectedPointsForOutput pnts = new SelectedPointsForOutput();
                            float yOffset = 0;
                            float offset = 0;
                            if (arrayModel.unitsInArray[j].ProductId == "VTX_A6_BP")
                            {
                                yOffset = 0.247f;
                                offset = 0.0035f;
                            }
                            else if (arrayModel.unitsInArray[j].ProductId == "VTX_A8_BP")
                            {
                                yOffset = 0.3605f;
                                offset = 0.0038f;
                            }
                            else if (arrayModel.unitsInArray[j].ProductId == "VTX_A12_BP")
                            {
                                yOffset = 0.5207f;
                                offset = 0.005f;
                            }
                            var pnt = new Point3D(geoData[j - 1].B, yOffset);
                            pnt.Offset3D(OffsetVal);
                            pnts.Add(pnt);
                            pnt = new Point3D(geoData[j - 1].B, -yOffset);
                            pnt.Offset3D(OffsetVal);
                            pnts.Add(pnt);
                            pnts.SetRadius(offset);
                            mufOut.AddHighlightPoints(pnts, true);
                        }
                        else if(arrayModel.unitsInArray[j].ProductId == "VTX_V20_BP")
                        {
                            // VTX_V20_BP uses fixed coordinates with no OffsetVal shift and passes
                            // false to AddHighlightPoints.
                            SelectedPointsForOutput pnts = new SelectedPointsForOutput();
                            float yOffset = 0.427f;
                            float offset = 0.005f;
                            var pnt = new Point3D(new PointF(-0.22f, 0.155f), yOffset);
                            pnts.Add(pnt);
                            pnt = new Point3D(new PointF(-0.22f, 0.155f), -yOffset);
                            pnts.Add(pnt);
                            pnts.SetRadius(offset);
                            mufOut.AddHighlightPoints(pnts, false);
                        }
                        else if (arrayModel.unitsInArray[j].ProductId == "SRX_906LA_BP" || arrayModel.unitsInArray[j].ProductId == "SRX_910LA_BP")
                        {
                            // The SRX LA baseplates get one centred point at the previous unit's
                            // B, shifted by OffsetVal.
                            SelectedPointsForOutput pnts = new SelectedPointsForOutput();
                            float offset = 0.004f;
                            var pnt = new Point3D(geoData[j - 1].B, 0);
                            pnt.Offset3D(OffsetVal);
                            pnts.Add(pnt);
                            pnts.SetRadius(offset);
                            mufOut.AddHighlightPoints(pnts, true);
                        }
                    }
                    else if (tmptype == _UnitType.MECHANICAL_ADAPTER && arrayModel.PullBack) // 8/22/2021
                    {

                        // A non-last adapter in a pullback is highlighted at S under tension, or
                        // under compression used as suspension. QUAD_POINT mirrors it at
                        // ±frameYOffset.
                        if (arrayModel.IsFlownTension || (arrayModel.IsFlownCompression && userWantsPullBackAsSuspension))
                        {
                            SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                            if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                            {
                                float yOffset = GetFrameYOffset(arrayModel.First);
                                Point3D hlp = new Point3D(arrayModel.S, yOffset);
                                hlp1.Add(hlp);
                                hlp = new Point3D(arrayModel.S, -yOffset);
                                hlp1.Add(hlp);
                            }
                            else
                            {
                                Point3D hlp = new Point3D(arrayModel.S, 0);
                                hlp1.Add(hlp);
                            }

                            hlp1.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                            hlp1.VisualLinesNeeded = true;
                            mufOut.AddHighlightPoints(hlp1, true);
                        }
                    }
                    if (arrayModel.IsMixedGroundStack)
                    {
                        // In a mixed ground stack these frames are turned over: 180° plus the
                        // first unit's angle, and orientation 1. Highlights sit at mirrored
                        // suspension X, at a fixed height and lateral spread.
                        if (arrayModel.unitsInArray[j].ProductId == "VTX_V20_AF" || arrayModel.unitsInArray[j].ProductId == "VTX_V25_AF")
                        {
                            mufOut.AbsAngleInDeg = 180 + arrayModel.First.AngleAbsolute;
                            mufOut.Orientation = 1;
                            SelectedPointsForOutput hlp1 = new SelectedPointsForOutput();
                            PointF[] tmp = GetSuspensionPoints(arrayModel.First);
                            float yPos = 0.27f;
                            float zPos = 0.12f;
                            if (arrayModel.First.ProductId == "VTX_V25_AF")
                            {
                                yPos = 0.429f;
                            }
                            Point3D pnt = new Point3D(new PointF(-tmp[0].X, zPos), yPos);
                            hlp1.Add(pnt);
                            pnt = new Point3D(new PointF(-tmp[0].X, zPos), -yPos);
                            hlp1.Add(pnt);
                            // Frames without extension bars also show the second suspension point
                            // pair.
                            if (ProductStore.GetExtensionBarCount(arrayModel.First) == 0)
                            {
                                pnt = new Point3D(new PointF(-tmp[1].X, zPos), yPos);
                                hlp1.Add(pnt);
                                pnt = new Point3D(new PointF(-tmp[1].X, zPos), -yPos);
                                hlp1.Add(pnt);
                            }
                            hlp1.SetRadius(0.01f);
                            hlp1.VisualLinesNeeded = true;
                            mufOut.AddHighlightPoints(hlp1, false);
                        }
                        else if (arrayModel.unitsInArray[j].ProductId == "VRX_AF" || arrayModel.unitsInArray[j].ProductId == "VRX_AF_II" || arrayModel.unitsInArray[j].ProductId == "VRX_SMAF" || arrayModel.unitsInArray[j].ProductId == "VT_4889_AF" || arrayModel.unitsInArray[j].ProductId == "VT_4889_SF")
                        {
                            mufOut.AbsAngleInDeg = 180;
                            mufOut.Orientation = 1;
                        }
                        else if (arrayModel.unitsInArray[j].ProductId == "VTX_A12_VT_GND")
                        {
                            PointF[] tmp = GetSuspensionPoints(arrayModel.First);
                            Point3D pos = mufOut.GetPosition();
                            // VTX_A12_VT_GND is moved by an offset built from the first suspension
                            // point, added to its X and Z position.
                            PointF offsetInInches = new PointF(tmp[0].X - 0.2774f, tmp[0].Y + 0.2688f);
                            PointF newPositionInMeters = new PointF(pos.X + offsetInInches.X, pos.Z + offsetInInches.Y);
                            mufOut.SetPosition(newPositionInMeters);
                        }
                    }

                    // Boxes counted against the limit: normally those matching this unit's
                    // product, VTX_V20 for VTX_V20_DF, and the previous unit's product for
                    // baseplate, frame and ground units.
                    int bxInGrnd1 = arrayModel.GetBoxesInArray(arrayModel.unitsInArray[j].ProductId);
                    int max = GetMaxNumberOfBoxes(arrayModel, j);
                    if (mufOut.productId == "VTX_V20_DF")
                    {
                        bxInGrnd1 = arrayModel.GetBoxesInArray("VTX_V20");
                    }
                    else if (tmptype == _UnitType.MECHANICAL_BASEPLATE || tmptype == _UnitType.MECHANICAL_FRAME || tmptype == _UnitType.MECHANICAL_GROUND)
                    {
                        bxInGrnd1 = arrayModel.GetBoxesInArray(arrayModel.unitsInArray[j - 1].ProductId);
                        // For those types, an array top above 3 also reports the box-limit
                        // message, if it has not been reported yet.
                        if (arrayModel.array_top.Z > 3 && !errorCountExceeded)
                        {
                            arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Configuration exceeds the maximum number of boxes allowed"));
                            errorCountExceeded = true;
                        }
                    }
                    // A max of 0 or less disables the count check.
                    if (bxInGrnd1 > max && max > 0 && !errorCountExceeded)
                    {
                        arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Configuration exceeds the maximum number of boxes allowed"));
                        errorCountExceeded = true;
                    }

                    arrayModel.output.AddFrameUnits(mufOut);
                    if (ProductStore.IsLabelTrue(arrayModel.unitsInArray[j], "HAS_ADDITIONAL_OBJ"))
                    {
                        MechanicalUnitOutput mufOut1 = GetAdditionalObjForRendering(arrayModel, j);
                        // GetAdditionalObjForRendering may return null here, and then nothing
                        // extra is added.
                        if (mufOut1 != null)
                        {
                            if (mufOut1.id == "VTX_A12_VT")
                            {
                                float addedAngle = arrayModel.unitsInArray[j].AngleLabel + 15;
                                mufOut1.AbsAngleInDeg = addedAngle;
                            }
                            arrayModel.output.AddFrameUnits(mufOut1);
                        }
                    }
                }
            }
            // Total weight is geoData[0].P plus any positive cable weight.
            arrayModel.output.otherDetails.TotalWeight = geoData[0].P;
            if (arrayModel.CableWeight > 0)
            {
                arrayModel.output.otherDetails.TotalWeight += arrayModel.CableWeight;
            }

            arrayModel.output.otherDetails.ArrayCoG = new PointForOutput(arrayModel.ArrayCoG);

            arrayModel.output.otherDetails.SafetyFactorString = sfMsg;
            // Ground-stack CoG is shifted by OffsetVal to match the highlight points shifted by
            // the same offset.
            if (arrayModel.IsMixedGroundStack)
            {
                arrayModel.output.otherDetails.ArrayCoG.Offset3D(new PointForOutput(OffsetVal));
            }
            // Status is OK only with no rigging errors and a safety factor not shown as "< 4 : 1".
            // A CoG error always adds a rigging error, so it also fails.
            arrayModel.output.otherDetails.status = (arrayModel.output.riggingErrors.Count == 0 && sfMsg != "< 4 : 1");
        }
        // Interference is reset on every call and set only for RC_500 units in single or
        // side-by-side dual mode.
        arrayModel.output.otherDetails.MechanicalInterference = false;
        if (ProductStore.IsLabelTrue(arrayModel.First, "RC_500"))
        {
            if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.SINGLE_POINT || arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
            {
                // Under 500 total weight, the first rigging label picks the allowed angle range.
                // At 500 or more, interference is reported outright.
                if (arrayModel.output.otherDetails.TotalWeight < 500)
                {
                    // Labels are 1-based, so label 4 looks up range index 3. The flag is set when
                    // the first unit's absolute angle lies outside that range.
                    int pbIndex0 = arrayModel.output.otherDetails.angleLabelsForRigging[0];
                    if (pbIndex0 > 0)
                    {
                        productStore.GetAngleMinMaxForSingle(arrayModel.First, pbIndex0 - 1, out float minRelAngle, out float maxRelAngle);
                        arrayModel.output.otherDetails.MechanicalInterference = !MathHelper.IsWithin(arrayModel.First.AngleAbsolute, minRelAngle, maxRelAngle);
                    }
                }
                else
                {
                    arrayModel.output.otherDetails.MechanicalInterference = true;
                }
            }
        }
        return true;
    }
}
