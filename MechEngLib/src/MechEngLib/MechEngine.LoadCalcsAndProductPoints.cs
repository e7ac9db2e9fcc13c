/*
 * Checks whether a rigged array's connections can carry its weight and collects any failures.
 * LoadCalcFlown and LoadCalcFlown_Compression read per-unit geometry and hanging weights from
 * geoData and the flags isCoGWithin, PBind and userWantsPullBackAsSuspension, so those must
 * describe the current array before either runs. Both write point loads into loadData and lower
 * arrayModel.SafetyFactor to the smallest limit-to-load ratio they meet. Any check that fails adds
 * a RiggingErrors entry to arrayModel.output.riggingErrors, and many checks return at the first
 * failure. CheckPushForce runs a separate stability test for ground stacks. The helpers at the end
 * read unit weights, points and limits from productStore.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;


namespace MechEngLib
{
    public partial class MechEngine
    {
        #region Load and Angle Calculation

        /// <summary>
        /// Splits the total load (geoData[0].P plus cable weight) between the two pickups, then
        /// checks limits on one of two paths. A center-suspended array checks each unit against the
        /// weight it carries. Any other array walks the connections between neighbouring units,
        /// resolving rear and front forces from moments. A ratio below 4 means the 4:1 safety
        /// factor is not met.
        /// </summary>
        private void LoadCalcFlown(ArrayModel arrayModel)
        {
            // First connection index for the per-unit loop. It becomes 1 for a suspension bar,
            // because unit 0 has already been checked by then.
            int i = 0;
            // Once set, later checks that test !flag add nothing, so these checks add at most one
            // load error per call.
            bool flag = false;

            arrayModel.ErrorMessage = string.Empty;

            float minSafetyFactor = 0;

            // Starts high so the first limit/load ratio replaces it. If no check runs, 100 is the
            // value reported.
            arrayModel.SafetyFactor = 100;

            // When both pickups share an X, the lever formula below would divide by zero, so both
            // shares are set to 0.
            if (arrayModel.C.X - arrayModel.M.X == 0)
            {
                loadData.LoadS = loadData.LoadL = 0f;
            }
            else
            {
                // Lever rule: the C pickup's share grows with the distance of the centre of
                // gravity Ga.X from M. For example, Ga.X=0.5, M.X=0, C.X=1 and a total of 1000
                // give LoadS=500.
                loadData.LoadS = (geoData[0].Ga.X - arrayModel.M.X) * (float)(geoData[0].P + arrayModel.CableWeight) / (arrayModel.C.X - arrayModel.M.X);
                // The other pickup takes the remainder, so LoadS + LoadL equals the total load.
                loadData.LoadL = (geoData[0].P + arrayModel.CableWeight) - loadData.LoadS;
            }

            // Whether this is a center-suspended array is decided by the last unit.
            if (ProductStore.IsCenterSuspension(arrayModel.Last.ProductId))
            {
                if (ProductStore.IsNoFrameUnit(arrayModel.First))
                {
                    // With no frame there is no frame limit to test, so a large value leaves later
                    // per-unit ratios free to set the factor.
                    arrayModel.SafetyFactor = 1000;
                }
                else
                {
                    // geoData[1].P is the weight hanging below unit 0, the same indexing that
                    // geoData[k + 1].P uses in the loop further down.
                    arrayModel.SafetyFactor = GetLimitRear(arrayModel.First) / geoData[1].P;
                    if (arrayModel.SafetyFactor < 4 && !flag)
                    {
                        flag = true;

                        arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                    }


                    // Only acoustical units count in this total (see GetBoxesWeight). A ratio
                    // below 1 means the pickup limit is exceeded.
                    if (GetSuspensionPointsLimit(arrayModel.First) / GetBoxesWeight(arrayModel) < 1f && !flag)
                    {
                        flag = true;

                        arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "The number of cabinets exceeds the maximum limit for the " + arrayModel.First.ProductId));
                    }
                }

                if (arrayModel.NumberOfObjects > 1)
                {
                    for (int obj = 1; obj < arrayModel.NumberOfObjects; obj++)
                    {
                        // Each further unit's front limit is compared with geoData[obj].P, and the
                        // lowest ratio is kept.
                        minSafetyFactor = GetLimitFront(arrayModel[obj]) / geoData[obj].P;
                        if (arrayModel.SafetyFactor > minSafetyFactor)
                        {
                            arrayModel.SafetyFactor = minSafetyFactor;
                        }

                        //SRS 0.16.0.4 fix
                        if (arrayModel.SafetyFactor < 4)
                        {
                            // Stops the same message being added twice, for example when it was
                            // already added above for the first unit.
                            bool flag5 = true;
                            foreach (RiggingErrors riggingErrors in arrayModel.output.riggingErrors)
                            {
                                if (riggingErrors.displayMsg == "Frame Load Exceeds Load Limit!")
                                {
                                    flag5 = false;
                                    break;
                                }
                            }

                            if (flag5)
                            {
                                arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                            }

                            // Stops the whole calculation at the first unit that falls below 4:1.
                            return;
                        }
                    }
                }
            }
            else
            {
                // Covers frames other than suspension bars and no-frame units: the pickup limit is
                // tested against the combined load.
                if (!ProductStore.IsNoFrameUnit(arrayModel.First) && !ProductStore.IsSuspensionBarUnit(arrayModel.First))
                {
                    // The sum is the total load unless both shares were zeroed at the
                    // vertical-alignment case. The else branch then falls back to the full weight.
                    if (loadData.LoadS + loadData.LoadL > 0f)
                    {
                        if (GetSuspensionPointsLimit(arrayModel.First) / (loadData.LoadS + loadData.LoadL) < 1f && !flag)
                        {
                            flag = true;

                            arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                        }
                    }
                    else if (GetSuspensionPointsLimit(arrayModel.First) / (geoData[0].P + arrayModel.CableWeight) < 1f && !flag)
                    {
                        flag = true;

                        arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                    }
                }

                if (ProductStore.IsSuspensionBarUnit(arrayModel.First))
                {
                    // With a pullback the weight is split between the pickups. Without one, the
                    // bar carries the full weight.
                    if (arrayModel.PullBack)
                    {
                        //SRS 0.16.0.4 fix
                        if (GetSuspensionPointsLimit(arrayModel.First) / (loadData.LoadS + loadData.LoadL) < 1f && !flag)
                        {
                            flag = true;

                            arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                        }
                    }
                    //SRS 0.16.0.4 fix
                    else if (GetSuspensionPointsLimit(arrayModel.First) / (geoData[0].P + arrayModel.CableWeight) < 1f && !flag)
                    {
                        flag = true;

                        arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                    }

                    if (arrayModel.PullBack)
                    {
                        // The rear-motor and split-load checks run only when isCoGWithin is set.
                        // Otherwise the safety factor is left as it is here.
                        if (isCoGWithin)
                        {
                            // LoadS is the share on the last unit's point. Exceeding that unit's
                            // point limit ends the calculation.
                            if (GetSuspensionPointsLimit(arrayModel.Last) / loadData.LoadS < 1f)
                            {
                                //SRS 0.16.0.4 & 0.19.0.7 fix - The FrontOrRearBar Motor load and the rear motor load was swapped. Fixed both
                                arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "The load on the rear motor exceeds the maximum limit for the pull back"));
                                return;
                            }

                            // The bar (first unit) takes LoadL and the last unit takes LoadS. Each
                            // is compared with that unit's rear limit.
                            minSafetyFactor = GetLimitRear(arrayModel.First) / loadData.LoadL;
                            if (arrayModel.SafetyFactor > minSafetyFactor)
                            {
                                arrayModel.SafetyFactor = minSafetyFactor;
                            }

                            minSafetyFactor = GetLimitRear(arrayModel.Last) / loadData.LoadS;
                            if (arrayModel.SafetyFactor > minSafetyFactor)
                            {
                                arrayModel.SafetyFactor = minSafetyFactor;
                            }
                        }
                    }
                    else
                    {
                        // Without a pullback, the bar's rear limit is compared with the whole
                        // weight hanging below it.
                        minSafetyFactor = GetLimitRear(arrayModel.First) / geoData[1].P;
                        if (arrayModel.SafetyFactor > minSafetyFactor)
                        {
                            arrayModel.SafetyFactor = minSafetyFactor;
                        }
                    }

                    if (arrayModel.SafetyFactor < 4 && !flag)
                    {
                        flag = true;

                        arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));

                        return;
                    }

                    // Unit 0, the bar, is already checked, so the connection loop starts at unit
                    // 1.
                    i = 1;
                }
                else if (ProductStore.IsNoFrameUnit(arrayModel.First) || arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.SINGLE_POINT)
                {
                    // Zeroing both shares means the LoadS terms in the loop below (the pullback
                    // moment and the single-point pullback) contribute nothing.
                    loadData.LoadS = 0f;
                    loadData.LoadL = 0f;
                }

                // The four load arrays are made fresh for each call and sized to the unit count,
                // so entries for skipped connections stay zero.
                if (arrayModel.NumberOfObjects >= i)
                {
                    loadData.R = new System.Drawing.PointF[arrayModel.NumberOfObjects];
                    loadData.F = new System.Drawing.PointF[arrayModel.NumberOfObjects];
                    loadData.Rlv = new float[arrayModel.NumberOfObjects];
                    loadData.Flv = new float[arrayModel.NumberOfObjects];

                    // Single-point pullback applies only when there is a pullback and the last
                    // unit carries the SINGLE_POINT_PULLBACK label.
                    bool isHalfDF = arrayModel.PullBack ? ProductStore.IsLabelTrue(arrayModel.Last, "SINGLE_POINT_PULLBACK") : false;


                    // k is the connection between unit k and unit k + 1. The last unit has no
                    // connection below it, so k stops at NumberOfObjects - 2.
                    for (int k = i; k < arrayModel.NumberOfObjects - 1; k++)
                    {
                        // On the last connection with a single-point pullback, the whole pullback
                        // share LoadS sits on the rear point and the front takes nothing.
                        if ((arrayModel.PullBack && k == arrayModel.NumberOfObjects - 2) && isHalfDF)
                        {
                            loadData.Rlv[k] = loadData.LoadS;
                            loadData.Flv[k] = 0f;
                            float topRearSuspensionRating = ProductStore.GetLimitPoinD(arrayModel[k].ProductId);
                            // A rating of 0 means unit k has no point-D value, so the last unit's
                            // rear limit is used instead.
                            if (topRearSuspensionRating == 0)
                            {
                                topRearSuspensionRating = GetLimitRear(arrayModel.Last);
                            }
                            minSafetyFactor = topRearSuspensionRating / loadData.Rlv[k];
                            if (arrayModel.SafetyFactor > minSafetyFactor)
                            {
                                arrayModel.SafetyFactor = minSafetyFactor;
                            }
                            // This is always the final connection, so break simply ends the loop
                            // when the ratio is at least 4. Otherwise an error is added and the
                            // method returns.
                            if (!(minSafetyFactor < 4f))
                            {
                                break;
                            }
                            arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Pullback Load Exceeds Load Limit!"));
                            return;
                        }
                        else
                        {
                            // A zero AB.Y would divide by zero in both the rear-load formula and
                            // R.X. Such connections are skipped and their loads stay 0.
                            if (geoData[k].AB.Y != 0f)
                            {
                                // The weight hanging below connection k.
                                float suspensionLoad = geoData[k + 1].P;

                                if (arrayModel.PullBack)
                                {
                                    // Below the pullback unit the pullback does not act, so the
                                    // plain moment balance is used.
                                    if (arrayModel.IndexOfDFpull > 0 && k > arrayModel.IndexOfDFpull)
                                    {
                                        // Moments about H: the hanging load acts at Ga.X, and the
                                        // rear force acts at B along the direction AB, which
                                        // shortens its lever. For example, Ga.X-H.X=0.2, P=500,
                                        // B.X-H.X=0.4 and AB.X=0 give R.Y=250 and F.Y=250.
                                        loadData.R[k].Y = (geoData[k + 1].Ga.X - geoData[k].H.X) * suspensionLoad / (geoData[k].B.X - geoData[k].H.X - (geoData[k].B.Y - geoData[k].H.Y) * geoData[k].AB.X / geoData[k].AB.Y);    // .Y is the Load on Rear Point = R.Y

                                        loadData.F[k].Y = suspensionLoad - loadData.R[k].Y;                                                                                                                                             // .Y is the Load on Point Front = F.Y
                                    }
                                    else
                                    {
                                        // At or above the pullback, the pullback share LoadS at
                                        // C.X adds an opposing moment. The same share is also
                                        // taken off the front load.
                                        loadData.R[k].Y = ((geoData[k + 1].Ga.X - geoData[k].H.X) * suspensionLoad - (arrayModel.C.X - geoData[k].H.X) * loadData.LoadS) / (geoData[k].B.X - geoData[k].H.X - (geoData[k].B.Y - geoData[k].H.Y) * geoData[k].AB.X / geoData[k].AB.Y);

                                        loadData.F[k].Y = suspensionLoad - loadData.R[k].Y - loadData.LoadS;
                                    }
                                }
                                else
                                {
                                    loadData.R[k].Y = (geoData[k + 1].Ga.X - geoData[k].H.X) * suspensionLoad / (geoData[k].B.X - geoData[k].H.X - (geoData[k].B.Y - geoData[k].H.Y) * geoData[k].AB.X / geoData[k].AB.Y);  

                                    loadData.F[k].Y = suspensionLoad - loadData.R[k].Y;
                                }

                                // The rear force lies along AB, so its horizontal part follows
                                // from the slope. The front point takes the opposite horizontal
                                // force so the connection balances.
                                loadData.R[k].X = loadData.R[k].Y * geoData[k].AB.X / geoData[k].AB.Y;  //R.X
                                loadData.F[k].X = -loadData.R[k].X;                                     //F.X

                                // Resultant magnitudes of the rear and front forces, which are the
                                // values compared with the limits.
                                loadData.Rlv[k] = (float)Math.Sqrt(loadData.R[k].X * loadData.R[k].X + loadData.R[k].Y * loadData.R[k].Y);  //Rlv

                                loadData.Flv[k] = (float)Math.Sqrt(loadData.F[k].X * loadData.F[k].X + loadData.F[k].Y * loadData.F[k].Y);  //Flv

                                // When the first looped unit is a mechanical frame, both its front
                                // and rear limits are tested, and falling below 4:1 ends the
                                // calculation.
                                if (k == i && ProductStore.IsMechanicalFrame(arrayModel[i]))
                                {
                                    minSafetyFactor = GetLimitFront(arrayModel[i]) / loadData.Flv[k];
                                    if (arrayModel.SafetyFactor > minSafetyFactor)
                                    {
                                        arrayModel.SafetyFactor = minSafetyFactor;
                                    }

                                    minSafetyFactor = GetLimitRear(arrayModel[i]) / loadData.Rlv[k];
                                    if (arrayModel.SafetyFactor > minSafetyFactor)
                                    {
                                        arrayModel.SafetyFactor = minSafetyFactor;
                                    }

                                    if (arrayModel.SafetyFactor < 4f && !flag)
                                    {
                                        flag = true;

                                        arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                                        return;
                                    }
                                }

                                else if (k == i && ProductStore.IsSuspensionBarUnit(arrayModel.First))
                                {
                                    if (arrayModel.PullBack)
                                    {
                                        minSafetyFactor = GetLimitRear(arrayModel[0]) / loadData.LoadL;
                                    }
                                    else
                                    {
                                        minSafetyFactor = GetLimitRear(arrayModel[0]) / suspensionLoad;
                                    }

                                    if (arrayModel.SafetyFactor > minSafetyFactor)
                                    {
                                        arrayModel.SafetyFactor = minSafetyFactor;
                                    }
                                }
                                else if (k == arrayModel.IndexOfLast && arrayModel.PullBack)
                                {
                                    if (isCoGWithin)
                                    {
                                        minSafetyFactor = GetLimitRear(arrayModel[k]) / loadData.LoadS;

                                        if (arrayModel.SafetyFactor > minSafetyFactor)
                                        {
                                            arrayModel.SafetyFactor = minSafetyFactor;
                                        }

                                        if (minSafetyFactor < 4f) 
                                        {
                                            arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Pullback Load Exceeds Load Limit!"));
                                            return;
                                        }
                                    }

                                }
                                else
                                {
                                    // The general case compares the front limit with Flv and the
                                    // rear limit with Rlv. Mechanical adapters also compare the
                                    // front limit with Rlv.
                                    minSafetyFactor = GetLimitFront(arrayModel[k]) / loadData.Flv[k];
                                    if (arrayModel.SafetyFactor > minSafetyFactor)
                                    {
                                        arrayModel.SafetyFactor = minSafetyFactor;
                                    }

                                    minSafetyFactor = GetLimitRear(arrayModel[k]) / loadData.Rlv[k];
                                    if (arrayModel.SafetyFactor > minSafetyFactor)
                                    {
                                        arrayModel.SafetyFactor = minSafetyFactor;
                                    }

                                    if (ProductStore.GetUnitType(arrayModel[k]) == _UnitType.MECHANICAL_ADAPTER)
                                    {
                                        minSafetyFactor = GetLimitFront(arrayModel[k]) / loadData.Rlv[k];
                                        if (arrayModel.SafetyFactor > minSafetyFactor)
                                        {
                                            arrayModel.SafetyFactor = minSafetyFactor;
                                        }
                                    }
                                }

                                // Arrays whose first unit is NO_FRAME get no 4:1 message here,
                                // although their safety factor is still lowered.
                                if (arrayModel.First.ProductId!= "NO_FRAME" && arrayModel.SafetyFactor < 4f && !flag)
                                {
                                    flag = true;

                                    arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Array weight/configuration exceeds load limit conditions for 4:1 Safety Factor."));
                                    return;
                                }
                            }
                        }

                    }
                    // logic only checks last module point D with pullback
                    int indexForCheckingPointD = arrayModel.IndexOfDFpull > 0 ? arrayModel.IndexOfDFpull : arrayModel.IndexOfLast;
                    // Point D is checked on the pullback unit when IndexOfDFpull is positive, and
                    // on the last unit otherwise.
                    _UnitType unitTypeForLoadLimit = ProductStore.GetUnitType(arrayModel[indexForCheckingPointD]);

                    if (unitTypeForLoadLimit == _UnitType.MECHANICAL_PULLBACK ||
                        unitTypeForLoadLimit == _UnitType.MECHANICAL_ADAPTER || 
                        unitTypeForLoadLimit == _UnitType.MECHANICAL_SUSPENSION_BAR ||
                        (arrayModel[indexForCheckingPointD].ProductId == "VT_4889_SF"))
                    {
                        if (arrayModel.PullBack)
                        {
                            // No return follows this error, so the cable check below still runs.
                            if (isCoGWithin)
                                if (GetSuspensionPointsLimit(arrayModel[indexForCheckingPointD]) / loadData.LoadS < 1f)
                                {
                                    arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "The load on the rear motor exceeds the maximum limit for the pull back"));
                                }
                        }
                    }



                    // Runs only when there is cable weight, which is then compared with the first
                    // unit's cable point limit.
                    if (arrayModel.CableWeight > 0)
                    {
                        if (GetCablePointLimit(arrayModel.First) < arrayModel.CableWeight)
                        {
                            arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Cable Point Load Exceeds Load Limit!"));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pullback variant of LoadCalcFlown. It finds the pullback force R from a moment balance
        /// whose direction is fixed by the line from the first unit's top front connection to the
        /// rigid-arm point. It then tests the cable point, the pullback unit, the frame, and each
        /// connection above and below the pullback unit, returning at most failures.
        /// </summary>
        private void LoadCalcFlown_Compression(ArrayModel arrayModel)
        {
            // Weight below the first unit plus the two compression weights.
            float c = geoData[1].P + arrayModel.Compression_Ws + arrayModel.Compression_W1;

            // The cabinet-count check runs first and ends the calculation on failure.
            if (GetSuspensionPointsLimit(arrayModel.First) / GetBoxesWeight(arrayModel) < 1f)
            {
                arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "The number of cabinets exceeds the maximum limit for the " + arrayModel[0].ProductId));

                return;
            }

            float lv = geoData[0].P + arrayModel.CableWeight;

            // When the centre of gravity is not within, nothing past the cabinet check runs, and
            // loadData and SafetyFactor keep their earlier values.
            if (!isCoGWithin)
            {
                return;
            }

            // No return after this error, so the pullback checks still run.
            if (GetSuspensionPointsLimit(arrayModel.First) / (lv) < 1f)
            {
                arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
            }

            // Same lever split as in LoadCalcFlown, this time on the load lv.
            loadData.LoadS = (geoData[0].Ga.X - arrayModel.M.X) * (lv) / (arrayModel.C.X - arrayModel.M.X);

            loadData.LoadL = (lv) - loadData.LoadS;

            arrayModel.ErrorMessage = string.Empty;

            // Assigned rather than minimised, so the value left by any earlier call is discarded
            // here.
            arrayModel.SafetyFactor = GetLimitFront(arrayModel.First) / loadData.LoadL;

            // Rotates the first unit's connect point by its absolute angle into array coordinates.
            PointF topFrontConnectionPointF = PointRotate(GetConnectPoint(arrayModel.First), arrayModel.First.AngleAbsoluteInRad);

            PointF rigidArmConnectPoint = new PointF();
            // IndexOfDFpull of -1 means there is no pullback unit, so the last unit's B point is
            // used as the arm end.
            if (arrayModel.IndexOfDFpull == -1)
            {
                rigidArmConnectPoint = geoData[arrayModel.IndexOfLast].B;
            }
            else
            {
                rigidArmConnectPoint = geoData[arrayModel.IndexOfDFpull].S;
            }

            float dxL = 0;
            // dxL is non-zero only when the pullback is also used as a suspension. It then equals
            // the pickup share computed at LoadS.
            if(userWantsPullBackAsSuspension)
            {
                dxL = (geoData[0].Ga.X - arrayModel.M.X) * (lv) / (arrayModel.C.X - arrayModel.M.X);
            }

            //-- Derived from spreadsheet : (calSc 15 Bot cal projected scene work.xlsx / PullBack_M201)
            float tby = rigidArmConnectPoint.Y - topFrontConnectionPointF.Y;
            // tby/tbx is the slope of the line between the two connection points, and R is taken
            // to act along it. tbx is negated before use.
            float tbx = -1*(rigidArmConnectPoint.X - topFrontConnectionPointF.X);
            // Moment balance about the origin: load c at the centre of gravity and dxL at the arm
            // point, against R at the arm point with its horizontal part tied to R_Y by the slope.
            float R_Y = (c*(-arrayModel.ArrayCoG.X) - dxL*(-rigidArmConnectPoint.X))/(-rigidArmConnectPoint.X - rigidArmConnectPoint.Y/(tby/tbx));
            // The horizontal component follows from R_Y and the slope.
            float R_X = R_Y / (tby / tbx);
            float fPB = (float)Math.Sqrt(R_X * R_X + R_Y * R_Y);
            
            // The reported minimum pullback load includes neither cable weight nor dxL.
            arrayModel.output.otherDetails.MinPullBackLoad = fPB;

            float cablePointLimit = GetCablePointLimit(arrayModel.First);

            var fPB_with_cable = fPB;
            // Cable weight is added only to the vertical component. For example, R_X=300, R_Y=400
            // and a cable weight of 0 give 500.
            if(arrayModel.CableWeight > 0 )
            {
                var R_Y_cable = R_Y + arrayModel.CableWeight;
                fPB_with_cable = (float)Math.Sqrt(R_X * R_X + R_Y_cable * R_Y_cable);
            }

            // Compared directly with the cable point limit, with no safety factor applied.
            if (cablePointLimit < fPB_with_cable)
            {
                arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Cable Point Load Exceeds Load Limit!"));
                return;
            }

            var fPB_with_userWant = fPB;
            if(dxL > 0)
            {
                var R_Y_userWant = R_Y + dxL;
                fPB_with_userWant = (float)Math.Sqrt(R_X * R_X + R_Y_userWant * R_Y_userWant);
            }
            // PBind indexes the pullback unit. An adapter is tested against its point limit at
            // 1:1. Any other unit is tested with the last unit's front limit at 4:1.
            if (ProductStore.IsMechanicalAdapterUnit(arrayModel[PBind]))
            {
                if (GetSuspensionPointsLimit(arrayModel[PBind]) / fPB_with_userWant < 1f)
                {
                    arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Pullback Load Exceeds Load Limit! " + arrayModel[PBind].ProductId));
                    return;
                }
            }
            else
            {
                var safetyFactor = (GetLimitFront(arrayModel.Last) / fPB_with_userWant);
                if (safetyFactor < 4)
                {
                    arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Pullback Load Exceeds Load Limit! " + arrayModel.Last.ProductId));
                    return;
                }
                if (arrayModel.SafetyFactor > safetyFactor)
                {
                    arrayModel.SafetyFactor = safetyFactor;
                }
            }

            // R_Y is treated as the rear motor load. The front motor takes the rest of the weight
            // below unit 0, and the frame load combines that remainder with R_X.
            float loadOnRearMotor = R_Y;
            float loadOnFrontMotor = geoData[1].P - loadOnRearMotor;
            float frameLoad = (float)Math.Sqrt(R_X * R_X + loadOnFrontMotor * loadOnFrontMotor);

            float load1 = GetLimitFront(arrayModel.First) / frameLoad;
            if (arrayModel.SafetyFactor > load1)
            {
                arrayModel.SafetyFactor = load1;
            }

            if (arrayModel.SafetyFactor < 4f)
            {
                arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Frame Load Exceeds Load Limit!"));
                return;
            }

            // Only Flv is rebuilt here. R, F and Rlv keep whatever an earlier call left in them.
            loadData.Flv = new float[arrayModel.NumberOfObjects];

            // Connections above the pullback unit run up to the smaller of PBind and the last
            // connection.
            int num3 = arrayModel.NumberOfObjects - 1;
            if (PBind < num3)
            {
                num3 = PBind;
            }

            for (int i = 1; i < num3; i++)
            {
                // c and loadOnRearMotor do not change between iterations, so every connection in
                // this range gets the same Flv and only its own front limit differs.
                c = geoData[1].P + arrayModel.Compression_Ws + arrayModel.Compression_W1;

                loadData.Flv[i] = (float)Math.Sqrt(
                    (R_X * R_X)
                    + ((c - loadOnRearMotor - dxL) * (c - loadOnRearMotor - dxL)));

                load1 = GetLimitFront(arrayModel[i]) / loadData.Flv[i];
                if (arrayModel.SafetyFactor > load1)
                {
                    arrayModel.SafetyFactor = load1;
                }

                if (arrayModel.SafetyFactor < 4f)
                {
                    arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Array weight/configuration exceeds load limit conditions for 4:1 Safety Factor."));
                    return;
                }
            }

            // Connections below the pullback unit exist only when PBind is not the last
            // connection.
            if (PBind < (arrayModel.NumberOfObjects - 1))
            {
                // Moment split for the pullback unit's own connection. It has no AB correction,
                // unlike the loop below.
                loadOnRearMotor = ((geoData[PBind + 1].Ga.X - geoData[PBind].H.X) * geoData[PBind + 1].P / (geoData[PBind].B.X - geoData[PBind].H.X));

                loadOnFrontMotor = geoData[PBind + 1].P - loadOnRearMotor;

                // The absolute value makes a negative front load count by its size.
                loadData.Flv[PBind] = Math.Abs(loadOnFrontMotor);

                load1 = GetLimitFront(arrayModel[PBind]) / loadData.Flv[PBind];
                if (arrayModel.SafetyFactor > load1)
                {
                    arrayModel.SafetyFactor = load1;
                }

                if (arrayModel.SafetyFactor < 4f)
                {
                    arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Array weight/configuration exceeds load limit conditions for 4:1 Safety Factor."));
                    return;
                }

                for (int i = PBind + 1; i < (arrayModel.NumberOfObjects - 1); i++)
                {
                    if (geoData[i].AB.Y != 0f)
                    {
                        // Same AB-corrected moment balance as LoadCalcFlown uses for connections
                        // without a pullback.
                        loadOnRearMotor = (geoData[i + 1].Ga.X - geoData[i].H.X) * geoData[i + 1].P / (geoData[i].B.X - geoData[i].H.X - (geoData[i].B.Y - geoData[i].H.Y) * geoData[i].AB.X / geoData[i].AB.Y);

                        // Despite its name, this holds the horizontal force along AB. The front
                        // vertical load is P minus the rear load in the magnitude below.
                        loadOnFrontMotor = loadOnRearMotor * geoData[i].AB.X / geoData[i].AB.Y;

                        loadData.Flv[i] = (float)Math.Sqrt(
                              (loadOnFrontMotor * loadOnFrontMotor)
                              + ((geoData[i + 1].P - loadOnRearMotor) * (geoData[i + 1].P - loadOnRearMotor)));

                        load1 = GetLimitFront(arrayModel[i]) / loadData.Flv[i];
                        if (arrayModel.SafetyFactor > load1)
                        {
                            arrayModel.SafetyFactor = load1;
                        }

                        if (arrayModel.SafetyFactor < 4f)
                        {
                            arrayModel.output.riggingErrors.Add(new RiggingErrors("TOTAL_WEIGHT", "Array weight/configuration exceeds load limit conditions for 4:1 Safety Factor."));
                            return;
                        }
                    }
                }
            }
        }

        #endregion Load and Angle Calculation

        #region BoxView support

        /// <summary>
        /// Rotates a point about the origin by Ang radians, counterclockwise for positive angles.
        /// For example, (1,0) rotated by π/2 gives (0,1).
        /// </summary>
        private PointF PointRotate(PointF InPoint, float Ang)
        {
            return new PointF((float)(InPoint.X * Math.Cos(Ang) - InPoint.Y * Math.Sin(Ang)),
                            (float)(InPoint.X * Math.Sin(Ang) + InPoint.Y * Math.Cos(Ang)));
        }

        /// <summary>
        /// Sums the weight of acoustical units only, so frames and other hardware are left out.
        /// With no acoustical units it returns 0, and a float division by it gives infinity, which
        /// passes the "&lt; 1" checks.
        /// </summary>
        private float GetBoxesWeight(ArrayModel arrayModel)
        {
            float ret = 0;
            for (int index = 0; index < arrayModel.NumberOfObjects; index++)
            {
                if (ProductStore.IsAcousticalUnit(arrayModel[index]))
                    ret += GetWeight(arrayModel[index]);
            }
            return ret;
        }

        /// <summary>
        /// Tests a ground stack for tipping. The footprint comes from the ground unit's points
        /// offset by its origin, the stack is rejected if the centre of gravity lies outside it,
        /// and otherwise a warning is added when both the tipping angle and the force needed to tip
        /// it are small. H is the height the push force is divided by.
        /// </summary>
        private void CheckPushForce(float H, ref ArrayModel arrayModel)
        {
            PointF[] groundPoints = GetGroundPoints(arrayModel.unitsInArray, arrayModel.IndexOfFirst);
            int groundSupportIndex = arrayModel.IndexOfFirst;
            // A NO_FRAME unit sits on the unit before it, so that unit's geometry is used,
            // matching GetGroundPoints.
            if (arrayModel.First.ProductId == "NO_FRAME")
                groundSupportIndex--;

            // Point 0 gives the right edge and point 1 the left edge, and Ybot is the ground level
            // shared by both.
            arrayModel.Xbotr = geoData[groundSupportIndex].O.X + groundPoints[0].X; //settle points are horizonatlly average
            arrayModel.Xbotl = geoData[groundSupportIndex].O.X + groundPoints[1].X;
            arrayModel.Ybot = geoData[groundSupportIndex].O.Y + groundPoints[0].Y; //settle points are vertically the same

            // A centre of gravity outside the footprint stops the check with a COG error.
            if (MathHelper.IsNotWithin(arrayModel.ArrayCoG.X, arrayModel.Xbotl, arrayModel.Xbotr))
            {
                arrayModel.output.riggingErrors.Add(new RiggingErrors("COG", "Invalid CG Location"));
                return;
            }
            else
            {
                float d1 = Math.Abs(arrayModel.ArrayCoG.X - arrayModel.Xbotl);
                float d2 = Math.Abs(arrayModel.Xbotr - arrayModel.ArrayCoG.X);

                // The nearer edge is the one the stack would tip over.
                float d = d1 < d2 ? d1 : d2;   // distance of CG from tipping point

                // Tipping angle between the vertical through the centre of gravity and that edge.
                // For example, d=0.3 at a height of 1.0 gives about 16.7°, which does not raise
                // the warning.
                float angle = MathHelper.Rad2Deg((float)Math.Atan(d / (arrayModel.ArrayCoG.Y - arrayModel.Ybot)), 4);

                float arrayWeight = geoData[0].P;
                // The tipping moment d × weight divided by H gives the horizontal push needed to
                // turn the stack.
                float force = (d * arrayWeight) / H;  //Force to turn array down

                // The warning needs both conditions: an angle under 16 and a force under 40.
                if (angle < 16 && force < 40)
                {
                    arrayModel.output.riggingErrors.Add(new RiggingErrors("", "WARNING: Stability Hazard! - Stack could become unstable - Secure to ground"));
                }
            }
        }
        #endregion

        #region Unit Properties Access

        private float GetWeight(UnitModel unit) => productStore[unit].GetWeight();

        /// <summary>
        /// Units without an acoustic center return the point (0,0).
        /// </summary>
        public PointF GetAcousticCenterPoint(UnitModel unit) => productStore[unit] is IHasAcousticCenter ? ((IHasAcousticCenter)productStore[unit]).GetAcousticCenterPoint() : new PointF();
        /// <summary>
        /// Returns the compression link point only for mechanical adapters that define one, and
        /// (0,0) otherwise.
        /// </summary>
        public PointF GetCompressionLinkPoint(UnitModel unit)
        {
            if (ProductStore.IsMechanicalAdapterUnit(unit))
            {
                PointF? compressionLink = ((MechanicalAdapterUnit)productStore[unit]).GetCompressionLinkPoint();
                if (compressionLink.HasValue)
                {
                    return compressionLink.Value;
                }
            }
            return new PointF();
        }

        [Obsolete("Will be deprecated, please use the overloaded version.")]
        private PointF GetTopRearConnectionPoint(UnitModel unit) => productStore[unit] is IHasRearConnection iHasRearConnection ? iHasRearConnection.GetTopRearConnectionPoint().GetValueOrDefault() : new PointF();
        /// <summary>
        /// Unlike the single-value form, this reports through its return value whether a top rear
        /// connection exists.
        /// </summary>
        private bool GetTopRearConnectionPoint(UnitModel unit, out PointF pointF)
        {
            if (productStore[unit] is IHasRearConnection iHasRearConnection && iHasRearConnection.GetTopRearConnectionPoint() is PointF point)
            {
                pointF = point;
                return true;
            }

            pointF = new PointF();
            return false;
        }

        private PointF GetBottomConnectionPoint(UnitModel unit) => productStore[unit].GetPointH();

        [Obsolete("Will be deprecated, please use the overloaded version.")]
        private PointF GetBottomRearConnectionPoint(UnitModel unit) => productStore[unit].GetPointB().GetValueOrDefault();
        /// <summary>
        /// Returns whether point B is defined, and writes (0,0) when it is not.
        /// </summary>
        private bool GetBottomRearConnectionPoint(UnitModel unit, out PointF output)
        {
            var point = productStore[unit].GetPointB();
            output = point.GetValueOrDefault();
            return point.HasValue;
        }

        private PointF GetCoG(UnitModel unit) => productStore[unit].m_CoG;

        /// <summary>
        /// An undefined front limit reads as 0, so any ratio built from it is 0 and fails the 4:1
        /// checks whenever the load is positive.
        /// </summary>
        private float GetLimitFront(UnitModel unit) => productStore[unit].m_LimitFront.GetValueOrDefault();

        [Obsolete("Will be deprecated, please use the overloaded version.")]
        private float GetLimitRear(UnitModel unit) => productStore[unit].m_LimitRear.GetValueOrDefault();
        /// <summary>
        /// Same value as the single-value form, and additionally reports whether a rear limit is
        /// defined.
        /// </summary>
        private bool GetLimitRear(UnitModel unit, out float limitRear)
        {
            limitRear = productStore[unit].m_LimitRear.GetValueOrDefault();
            return productStore[unit].m_LimitRear.HasValue;
        }

        /// <summary>
        /// Ground frames and hung frames compute the extension bar origin differently. Non-frame
        /// units get (0,0).
        /// </summary>
        private PointF GetOriginPointForExtensionBar(UnitModel unit)
        {
            if (ProductStore.IsMechanicalFrame(unit))
            {
                if (productStore[unit] is IGroundUnit)
                {
                    return ((MechanicalFrameInGroundUnit)productStore[unit]).GetOriginPointForExtensionBar();
                }
                else
                {
                    return ((MechanicalFrameUnit)productStore[unit]).GetOriginPointForExtensionBar(ProductStore.GetExternalBarOrientation(unit), ProductStore.IsAF_EB_Integrated(unit.ProductId), FlipForOrientation(unit));
                }
            }

            return new PointF();
        }

        /// <summary>
        /// Needs the first unit to be a MechanicalFrameUnit, because the cast fails otherwise. It
        /// returns the frame point chosen as the front point.
        /// </summary>
        private PointF GetSuspPoint1(in ArrayModel arrayModel)
        {
            return ((MechanicalFrameUnit)productStore[arrayModel.First]).GetSuspensionPoint(arrayModel.suspensionPoints.GetFrontPoint());
        }

        /// <summary>
        /// Same as GetSuspPoint1, but for the chosen rear point.
        /// </summary>
        private PointF GetSuspPoint2(in ArrayModel arrayModel)
        {
            return ((MechanicalFrameUnit)productStore[arrayModel.First]).GetSuspensionPoint(arrayModel.suspensionPoints.GetRearPoint());
        }


        /// <summary>
        /// Picks where the unit's extra object is drawn: the base plate's A point, the third ground
        /// point, or for a mini frame a suspension point chosen by the rigging labels or by the
        /// centre of gravity.
        /// </summary>
        private PointF GetAdditionalObjRenderingPoint(in ArrayModel arrayModel, int indexOfMEUnitInArray)
        {
            var unit = arrayModel[indexOfMEUnitInArray];
            var renderPoint = new PointF();

            if (ProductStore.IsBasePlate(arrayModel[indexOfMEUnitInArray]))
            {
                renderPoint = ((MechanicalBasePlateUnit)productStore[unit]).m_A;
            }
            else if (productStore[unit] is IGroundUnit)
            {
                var groundPoints = ((IGroundUnit)productStore[unit]).GetGroundPoints();
                ProductHelper.GetGroundPoint(groundPoints, 2, ref renderPoint);
            }
            else if (MEConstants.IsMiniFrame(unit.ProductId))
            {
                var suspensionPoints = GetSuspensionPoints(arrayModel.First); // arrayModel[0] is the MiniFrame unit hence should not be null
                if (arrayModel.output.otherDetails.angleLabelsForRigging != null)
                {
                    if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.SINGLE_POINT || arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
                    {
                        // Single-point and side-by-side modes draw at orangeDotCoordinates instead
                        // of at a frame point.
                        renderPoint = orangeDotCoordinates;
                    }
                    else
                    {
                        if (ProductStore.GetConnectedFrameOrBarOrientation(arrayModel.First) == _Orientation.FRONT)
                        {
                            // Labels are 1-based. With 5 points and label 2, a front-facing frame
                            // uses index 3 and any other orientation uses index 1.
                            renderPoint = suspensionPoints[suspensionPoints.Length - arrayModel.output.otherDetails.angleLabelsForRigging[0]];
                        }
                        else
                        {
                            renderPoint = suspensionPoints[(arrayModel.output.otherDetails.angleLabelsForRigging[0] - 1)];
                        }
                    }
                }
                else
                {
                    // With no labels, the end is chosen by which side of the rotated first point
                    // the centre of gravity lies on.
                    var rotatedFirstPoint = PointRotate(suspensionPoints[0], arrayModel.First.AngleAbsoluteInRad);

                    if (arrayModel.ArrayCoG.X >= rotatedFirstPoint.X)
                    {
                        renderPoint = suspensionPoints[0];
                    }
                    else
                    {
                        renderPoint = suspensionPoints[suspensionPoints.Length - 1];
                    }
                }
            }

            return renderPoint;
        }

        /// <summary>
        /// Builds the product name of the unit's companion object from its type. Unlisted types use
        /// the ProductId itself.
        /// </summary>
        private string GetAdditionalObjIfAny(UnitModel unit)
        {
            string addObjName = string.Empty;

            switch (ProductStore.GetUnitType(unit))
            {
                case _UnitType.MECHANICAL_BASEPLATE:
                    addObjName = unit.ProductId + "_ROOSTER";
                    break;
                case _UnitType.MECHANICAL_GROUND:
                    // ProductId must contain "_GND", because IndexOf gives -1 otherwise and
                    // Substring throws.
                    addObjName = unit.ProductId.Substring(0, unit.ProductId.IndexOf("_GND"));
                    break;
                case _UnitType.MECHANICAL_FRAME:
                    addObjName = unit.ProductId + "_SP";
                    break;
                case _UnitType.MECHANICAL_ADAPTER:
                    addObjName = unit.ProductId + "_SIDE";
                    break;
                default:
                    addObjName = unit.ProductId;
                    break;
            }
            return addObjName;
        }

        /// <summary>
        /// Base plates use their rooster angle and ground units their own absolute angle. All other
        /// units get 0.
        /// </summary>
        private float GetUnitAngle(UnitModel unit)
        {
            float unitAngle = 0f;

            switch (ProductStore.GetUnitType(unit))
            {
                case _UnitType.MECHANICAL_BASEPLATE:
                    unitAngle = ((MechanicalBasePlateUnit)productStore[unit]).GetRoosterAngle();
                    break;
                case _UnitType.MECHANICAL_GROUND:
                    unitAngle = unit.AngleAbsolute;
                    break;
                default:
                    unitAngle = 0;
                    break;
            }
            return unitAngle;
        }

        /// <summary>
        /// frameSpan is passed on only for frames. A suspension bar yields a one-point array, and
        /// any unlisted type throws.
        /// </summary>
        private PointF[] GetSuspensionPoints(UnitModel unit, Tuple<int, int> frameSpan = null)
        {
            PointF[] points = null;

            _UnitType unitType = ProductStore.GetEnumTypeFromClassType(productStore[unit].GetType());

            switch (unitType)
            {
                case _UnitType.MECHANICAL_SUSPENSION_BAR:
                    var point = ((MechanicalSuspensionBarUnit)productStore[unit]).GetSuspensionPoint();
                    points = new PointF[] { point };
                    break;
                case _UnitType.MECHANICAL_FRAME:
                    points = productStore.GetFrameSuspensionPoints(unit, frameSpan);
                    break;
                case _UnitType.MECHANICAL_BASEPLATE:
                case _UnitType.MECHANICAL_GROUND:
                case _UnitType.ACOUSTICAL_SUB:
                    points = ((IGroundUnit)productStore[unit]).GetGroundPoints();
                    break;
                default:
                    throw new ArgumentException("New Unit type needing suspension points");
            }
            return points;
        }

        /// <summary>
        /// get Loads on suspension points
        /// </summary>
        private float GetSuspensionPointsLimit(UnitModel unit)
        {
            return productStore.GetSuspensionPointsLimit(unit);
        }

        /// <summary>
        /// A NO_FRAME unit takes its points from the previous unit, so unitIndex must be at least 1
        /// in that case.
        /// </summary>
        private PointF[] GetGroundPoints(in UnitModel[] unitsInAray, int unitIndex)
        {
            PointF[] points = null;

            _UnitType unitType = ProductStore.GetEnumTypeFromClassType(productStore[unitsInAray[unitIndex]].GetType());

            switch (ProductStore.GetEnumTypeFromClassType(productStore[unitsInAray[unitIndex]].GetType()))
            {
                case _UnitType.MECHANICAL_FRAME:
                    points = productStore.GetFrameSuspensionPoints(unitsInAray[unitIndex]);
                    break;
                case _UnitType.MECHANICAL_BASEPLATE:
                case _UnitType.MECHANICAL_GROUND:
                case _UnitType.ACOUSTICAL_SUB:
                    points = ((IGroundUnit)productStore[unitsInAray[unitIndex]]).GetGroundPoints();
                    break;
                case _UnitType.NO_FRAME:
                    points = ((IGroundUnit)productStore[unitsInAray[unitIndex - 1]]).GetGroundPoints();
                    break;
                default:
                    throw new ArgumentException("New Unit type needing suspension points");
            }

            return points;
        }

        /// <summary>
        /// Converts the unit's front span into framePointSpan and passes back the conversion's
        /// result.
        /// </summary>
        private bool GetFrontPointSpan(UnitModel unit, ref Tuple<int, int> framePointSpan)
        {
            return ConvertSpanArrayToTuple(GetFrontPointSpan(unit), ref framePointSpan);
        }

        /// <summary>
        /// Same as GetFrontPointSpan, but for the rear span.
        /// </summary>
        private bool GetRearPointSpan(UnitModel unit, ref Tuple<int, int> framePointSpan)
        {
            return ConvertSpanArrayToTuple(GetRearPointSpan(unit), ref framePointSpan);
        }
        #endregion Unit Properties Access
    }
}
