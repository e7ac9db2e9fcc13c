/*
 * Works out the side-view rigging geometry of an array of stacked units. It then writes each
 * unit's position, acoustic centre and transport points into the array's output, and finds the
 * combined centre of gravity. It first fills a new geoData array with cumulative hanging weights
 * from the bottom up. It then walks the units from the top down, chaining each unit's points from
 * the previous unit's bottom connection point (H) or rear point (B). Next it optionally builds the
 * compression-link geometry and adds its weights. Last it averages the units' centres of gravity
 * by weight. The geometry pass must finish before the weight-averaging pass, because that pass
 * reads the G points and P sums stored in geoData.
 */
using System;
using System.Drawing;
using System.Linq;

namespace MechEngLib;

public partial class MechEngine
{
    /// <summary>
    /// Returns true after computing everything, or, when forPrintPDF is set, the result of
    /// GeometricCalcsPDF run on the freshly built geoData. It assumes at least two units wherever
    /// unit 1 is read directly.
    /// </summary>
    public bool GeometricCalcs(ArrayModel arrayModel, bool forPrintPDF = false)
    {
        // Replaces geoData on every call with one freshly constructed GeometricData per unit, so
        // no values from an earlier call are reused.
        geoData = new GeometricData[arrayModel.NumberOfObjects].Select((eachItem) =>
        {
            return new GeometricData();
        }).ToArray();

        // P is the weight hanging from a unit: its own weight plus everything below it. The bottom
        // unit starts the sum with only its own weight.
        geoData[arrayModel.IndexOfLast].P = GetWeight(arrayModel[arrayModel.IndexOfLast]);

        // -1 means "no mechanical adapter found". It is reset here because the loops below only
        // ever set it to a unit index.
        arrayModel.IndexOfDFpull = -1;
        if (ProductStore.IsMechanicalAdapterUnit(arrayModel.unitsInArray[arrayModel.IndexOfLast]))
            arrayModel.IndexOfDFpull = arrayModel.IndexOfLast;

        // When the step is one, P[i] = P[i+1] + weight(i). For example, weights 10, 20, 30 give P
        // = 60, 50, 30. Because the walk goes upward, IndexOfDFpull ends at the highest adapter
        // met.
        for (int i = arrayModel.IndexOfLast - 1; arrayModel.IsWithinBoundary(i); i -= arrayModel.TraverseOneBox())
        {
            geoData[i].P = geoData[i + 1].P + GetWeight(arrayModel[i]);
            if (ProductStore.IsMechanicalAdapterUnit(arrayModel.unitsInArray[i]))
                arrayModel.IndexOfDFpull = i;
        }

        UnitModel Lup = new UnitModel();

        // In flown compression the user's pullback choice is saved, and PullBack is forced on.
        // This makes the last-unit pullback branch below run for the bottom hardware.
        userWantsPullBackAsSuspension = false;
        if (arrayModel.IsFlownCompression)
        {
            userWantsPullBackAsSuspension = arrayModel.PullBack;
            arrayModel.PullBack = true;
        }

        // The output object is created lazily. Every SetPosition and SetTTPoints call below needs
        // it to exist.
        if (arrayModel.output == null)
            arrayModel.output = new ArrayOutput(in arrayModel);

        bool forSubFly = false;
        bool forChecking = false;

        if (ProductStore.IsLabelTrue(arrayModel[arrayModel.IndexOfFirstNonSubWoofer], "ANGLE_OFFSET"))
            MathHelper.Deg2Rad(ProductStore.GetAngleOffsetV20(arrayModel[arrayModel.IndexOfFirstNonSubWoofer].ProductId));

        // Top-down geometry pass. Unit 0 is placed relative to the origin, and every later unit is
        // offset by H_Prev, the chaining point taken from the unit above.
        for (int i = 0; i < arrayModel.NumberOfObjects; i++)
        {
            int indexOfPrevious = i - 1;
            int indexOfNext = i;
            var H_Prev = new SizeF();
            // Every rotation in this loop is in radians about the unit's own origin. Angles are
            // absolute, not relative to the previous unit.
            var angleAbsRad = arrayModel[i].AngleAbsoluteInRad;

            if (i == 0)
            {
                geoData[0].O = new PointF(0, 0);
                // For a suspension bar, the origin is moved to unit 1's bottom-rear connection
                // point, rotated by unit 1's angle. This needs a unit at index 1.
                if (ProductStore.IsSuspensionBarUnit(arrayModel.First))
                {
                    var tmpB15 = new SizeF();

                    if (GetConnectionPointIfSpecial(arrayModel[1], ref tmpB15))
                    {
                        // For these three products hung from a two-bar frame, the special
                        // connection offset is used for both X and Y. In every other case only the
                        // bottom-rear X is used, with Y set to 0.
                        if ((arrayModel[1].ProductId == "VTX_B18" || arrayModel[1].ProductId == "VTX_B15" || arrayModel[1].ProductId == "VTX_B35")
                            && arrayModel.First.numBar == 2)
                            geoData[0].O = PointRotate(new PointF(tmpB15.Width, tmpB15.Height), arrayModel[1].AngleAbsoluteInRad);
                        else
                            geoData[0].O = PointRotate(new PointF(GetBottomRearConnectionPoint(arrayModel[1]).X, 0), arrayModel[1].AngleAbsoluteInRad);
                    }
                    else
                        geoData[0].O = PointRotate(new PointF(GetBottomRearConnectionPoint(arrayModel[1]).X, 0), arrayModel[1].AngleAbsoluteInRad);


                    // The bar's A and G are offsets from B that are not rotated, unlike the framed
                    // case below.
                    geoData[0].B = geoData[0].O;
                    var suspPts = GetSuspensionPoints(arrayModel.First);
                    geoData[0].A = geoData[0].B + new SizeF(suspPts[0]);
                    geoData[0].G = geoData[0].B + new SizeF(GetCoG(arrayModel[0]));

                }
                else if (ProductStore.IsNoFrameUnit(arrayModel.First))
                {
                    // A no-frame top unit sits at the origin. Its A is left at its constructed
                    // value.
                    geoData[0].B = new PointF(0, 0);
                    geoData[0].G = new PointF(0, 0);
                }
                else
                {
                    // A framed top unit has its points rotated by its own angle about (0,0). A
                    // equals B because the frame is the pickup point.
                    geoData[0].B = PointRotate(GetBottomRearConnectionPoint(arrayModel[0]), arrayModel[0].AngleAbsoluteInRad);
                    geoData[0].G = PointRotate(GetCoG(arrayModel[0]), arrayModel[0].AngleAbsoluteInRad);
                    geoData[0].A = geoData[0].B;
                }
            }
            else
            {
                // A front-facing unit starts at the previous unit's bottom connection point H.
                if (ProductStore.GetUnitOrientation(arrayModel.unitsInArray[i]) == _Orientation.FRONT)
                {
                    H_Prev = new SizeF(geoData[indexOfPrevious].H);
                    geoData[i].O = new PointF(H_Prev.Width, H_Prev.Height);

                    // When two front-facing units stack, the origin instead chains from the
                    // previous unit's origin. It adds this product's bottom connection point in
                    // default front configuration, and that new origin becomes the offset for A, B
                    // and G.
                    if (ProductStore.GetUnitOrientation(arrayModel.unitsInArray[indexOfPrevious]) == _Orientation.FRONT)
                    {
                        UnitModel ummFront = new UnitModel
                        {
                            ProductId = arrayModel.unitsInArray[i].ProductId,
                            orientation = _Orientation.FRONT,
                            config = (int)_Frame.DEFAULT
                        };

                        geoData[i].O = geoData[indexOfPrevious].O + new SizeF(PointRotate(GetBottomConnectionPoint(ummFront), arrayModel[i].AngleAbsoluteInRad));
                        H_Prev = new SizeF(geoData[i].O);
                    }


                    geoData[i].A = PointRotate(GetTopRearConnectionPoint(arrayModel[i]), arrayModel[i].AngleAbsoluteInRad) + H_Prev;

                    geoData[i].B = PointRotate(GetBottomRearConnectionPoint(arrayModel[i]), arrayModel[i].AngleAbsoluteInRad) + H_Prev;

                    geoData[i].G = PointRotate(GetCoG(arrayModel[i]), arrayModel[i].AngleAbsoluteInRad) + H_Prev;

                    // AB is the previous unit's B minus this unit's A, the gap across the joint.
                    // Both branches give the same vector, because indexOfPrevious is 0 only when i
                    // is 1. For example, prev B (0.10, -0.50) and A (0.10, -0.48) give AB (0,
                    // -0.02).
                    if (indexOfPrevious == 0)
                    {
                        geoData[0].AB = new PointF(-geoData[1].A.X + geoData[0].B.X, -geoData[1].A.Y + geoData[0].B.Y);
                    }
                    else
                    {
                        geoData[indexOfPrevious].AB = new PointF(-geoData[i].A.X + geoData[indexOfPrevious].B.X, -geoData[i].A.Y + geoData[indexOfPrevious].B.Y);
                    }

                    arrayModel.output[i].Orientation = (int)_Orientation.FRONT;

                }
                else
                {
                    //prev circle changed as front the new prev needed to be from behind so + H_Prev

                    if (ProductStore.GetUnitOrientation(arrayModel.unitsInArray[indexOfPrevious]) == _Orientation.FRONT && ProductStore.IsAcousticalUnit(arrayModel.unitsInArray[indexOfPrevious]))
                    {
                        H_Prev = new SizeF(geoData[indexOfPrevious].H);
                        geoData[i].O = geoData[indexOfPrevious].H;
                    }
                    else if (forSubFly)
                    {
                        //prev circle happens to be sub, and we are starting a new fly from index i, prev was sub
                        H_Prev = new SizeF(0, 0);
                        geoData[i].O = new PointF(0, 0);
                        forSubFly = false;
                    }
                    else
                    {
                        H_Prev = new SizeF(geoData[indexOfPrevious].H);
                        geoData[i].O = geoData[indexOfPrevious].H;
                    }

                    // Only for VTX_V20, B is taken from another unit's bottom-rear point, chosen
                    // by indexOfNext, but rotated by this unit's angle. The last unit uses the
                    // adapter, or the first non-sub if there is none. The last acoustical box uses
                    // the unit after the adapter, or the first non-sub. Any other V20 uses the
                    // next unit. For all other products indexOfNext stays i.
                    if (arrayModel[i].ProductId == "VTX_V20")
                    {
                        if (i == arrayModel.IndexOfLast)
                        {
                            indexOfNext = ((arrayModel.IndexOfDFpull == -1) ? arrayModel.IndexOfFirstNonSubWoofer : arrayModel.IndexOfDFpull);
                        }
                        else if (i == arrayModel.IndexOfLastAcousticalBoxInArray)
                        {
                            indexOfNext = ((arrayModel.IndexOfDFpull == -1) ? arrayModel.IndexOfFirstNonSubWoofer : arrayModel.IndexOfDFpull + 1);
                        }
                        else
                        {
                            indexOfNext = i + 1;
                        }
                    }

                    geoData[i].A = PointRotate(GetTopRearConnectionPoint(arrayModel[i]), angleAbsRad) + H_Prev;

                    geoData[i].B = PointRotate(GetBottomRearConnectionPoint(arrayModel[indexOfNext]), angleAbsRad) + H_Prev;

                    if (indexOfPrevious == 0)
                    {
                        geoData[0].AB = new PointF(-geoData[1].A.X + geoData[0].B.X, -geoData[1].A.Y + geoData[0].B.Y);
                    }
                    else
                    {
                        geoData[indexOfPrevious].AB = new PointF(-geoData[i].A.X + geoData[indexOfPrevious].B.X, -geoData[i].A.Y + geoData[indexOfPrevious].B.Y);
                    }

                    geoData[i].G = PointRotate(GetCoG(arrayModel[i]), angleAbsRad) + H_Prev;
                }
            }

            // The acoustic centre L is rotated and offset like the other points. For unit 0,
            // H_Prev is zero, so L stays relative to the origin.
            geoData[i].L = PointRotate(GetAcousticCenterPoint(arrayModel[i]), angleAbsRad) + H_Prev;

            //  Cluster special rule
            if (arrayModel.First.ProductId == "SRX_922_AF")
            {
                forChecking = true;
                var fpRoll = arrayModel[0].RollAngle;
                PointF acousticalCenter = GetAcousticCenterPoint(arrayModel[1]);
                var fpWidth = ProductStore.GetWidth(arrayModel[1].ProductId);
                var fpCOMbottom = GetBottomConnectionPoint(arrayModel[1]);


                if (fpRoll.HasValue)
                {
                    // A roll of 0 or any value not listed keeps the 2D centre, and ±180 mirrors Y.
                    // ±90 writes a 3D centre offset sideways by half the width, with the sign
                    // following the roll. For example, a width of 0.6 at 90 gives (0, 0.3, acY -
                    // bottomY/2).
                    switch (fpRoll.Value)
                    {
                        case 0:
                        default:
                            arrayModel.output[1].SetAcousticalCenter(acousticalCenter);
                            break;
                        case 180:
                        case -180:
                            arrayModel.output[1].SetAcousticalCenter(new PointF(acousticalCenter.X, -acousticalCenter.Y));
                            break;
                        case 90:
                            var fpOffsetAcuC = new PointF(fpWidth / 2, acousticalCenter.Y - fpCOMbottom.Y / 2);
                            arrayModel.output[1].SetAcousticalCenter3D(0, fpOffsetAcuC.X, fpOffsetAcuC.Y);
                            break;
                        case -90:
                            var fpOffsetAcuCleft = new PointF(-fpWidth / 2, acousticalCenter.Y - fpCOMbottom.Y / 2);
                            arrayModel.output[1].SetAcousticalCenter3D(0, fpOffsetAcuCleft.X, fpOffsetAcuCleft.Y);
                            break;
                    }
                }
                else
                {
                    arrayModel.output[1].SetAcousticalCenter(acousticalCenter);
                }
            }

            // Only unit 0 decides here where its reported position comes from. Later units are
            // handled by the branches that follow.
            if (i == 0)
            {
                if (ProductStore.IsSuspensionBarUnit(arrayModel.First))
                {
                    // In this branch and the next, unit 0's H keeps its freshly constructed value,
                    // and unit 1 chains from that.
                    arrayModel.output[i].SetPosition(geoData[i].B);
                }
                else if ((arrayModel.First.ProductId == "VTX_A6_MF" || arrayModel.First.ProductId == "VTX_A8_MF" || arrayModel.First.ProductId == "VT_4889_AF")
                    && ProductStore.GetFrameOrientation(arrayModel.First) == _Orientation.FRONT)
                {

                    // For these front-facing MF frames, the position is the unrotated bottom
                    // connection point shifted right by the bottom-rear X.
                    var ttFB0 = GetBottomRearConnectionPoint(arrayModel[i]);
                    var ttX = ttFB0.X;

                    arrayModel.output[i].SetPosition(GetBottomConnectionPoint(arrayModel[i]) + new SizeF(ttX, 0));
                }
                else
                {
                    geoData[i].H = PointRotate(GetBottomConnectionPoint(arrayModel[i]), arrayModel[i].AngleAbsoluteInRad);
                    arrayModel.output[i].SetPosition(geoData[i].H);

                    // These two frames shift the reported position by config. Configs 2 and 5
                    // shift by one dx, and 3 and 6 by two. For example, 910LA in config 6 gives H
                    // + (0.030, 0). Other configs give H unchanged.
                    if (arrayModel.First.ProductId == "SRX_906LA_AF" || arrayModel.First.ProductId == "SRX_910LA_AF")
                    {
                        float dx = 0.012f;
                        if (arrayModel.First.ProductId == "SRX_910LA_AF")
                            dx = 0.015f;

                        switch (arrayModel.First.config)
                        {
                            case 2:
                            case 5:
                                arrayModel.output[0].SetPosition(geoData[0].H + new SizeF(dx, 0));
                                break;
                            case 3:
                            case 6:
                                arrayModel.output[0].SetPosition(geoData[0].H + new SizeF(dx * 2, 0));
                                break;
                            default:
                                arrayModel.output[0].SetPosition(geoData[0].H);
                                break;
                        }
                    }


                }
            }
            else if (i == arrayModel.IndexOfLast && arrayModel.PullBack && !ProductStore.IsAcousticalUnit(arrayModel.unitsInArray[i]))
            {
                if (ProductStore.IsMechanicalAdapterUnit(arrayModel.unitsInArray[i]))
                {
                    // This S uses the compression link point without rotation. The adapter branch
                    // further down rotates it by the unit's angle.
                    geoData[i].H = PointRotate(GetBottomConnectionPoint(arrayModel[i]), angleAbsRad) + new SizeF(geoData[i].O);
                    geoData[i].S = geoData[i].O + new SizeF(GetCompressionLinkPoint(arrayModel[i]));
                    arrayModel.IndexOfDFpull = i;
                }
                else if (arrayModel.unitsInArray[i].ProductId == "VTX_V20_PB" || arrayModel.unitsInArray[i].ProductId == "VTX_V25_PB")
                {
                    // A pullback bar hangs from the previous unit's rear point B. A is the
                    // top-rear point without rotation. S is the centre of gravity projected onto
                    // the bar's own horizontal axis, (CoG.X, 0), rotated and then stored on the
                    // array as S.
                    geoData[i].O = geoData[indexOfPrevious].B;
                    H_Prev = new SizeF(geoData[indexOfPrevious].B);
                    geoData[i].A = GetTopRearConnectionPoint(arrayModel[i]) + H_Prev;
                    geoData[i].B = PointRotate(GetBottomRearConnectionPoint(arrayModel[i]), angleAbsRad) + H_Prev;
                    if (indexOfPrevious == 0)
                    {
                        geoData[0].AB = new PointF(-geoData[1].A.X + geoData[0].B.X, -geoData[1].A.Y + geoData[0].B.Y);
                    }
                    else
                    {
                        geoData[indexOfPrevious].AB = new PointF(-geoData[i].A.X + geoData[indexOfPrevious].B.X, -geoData[i].A.Y + geoData[indexOfPrevious].B.Y);
                    }
                    geoData[i].G = geoData[i].O + new SizeF(PointRotate(GetCoG(arrayModel[i]), angleAbsRad));
                    var CoG0 = GetCoG(arrayModel[i]);
                    geoData[i].S = geoData[i].O + new SizeF(PointRotate(new PointF(CoG0.X, 0), angleAbsRad));
                    arrayModel.S = geoData[i].S;
                }
                else if (arrayModel.unitsInArray[i].ProductId == "VT_4889_SF")
                {
                    // For this frame the Y of the connection, centre-of-gravity and suspension
                    // points is flipped before rotation, so it hangs below. S uses suspension
                    // point index 5, so that list must hold at least six points. H_Prev here is
                    // whatever the branches above set for this unit.
                    geoData[i].O = geoData[indexOfPrevious].H;
                    var ttFB0 = GetBottomRearConnectionPoint(arrayModel[i]);
                    geoData[i].A = PointRotate(new PointF(ttFB0.X, -ttFB0.Y), arrayModel[i].AngleAbsoluteInRad) + H_Prev;
                    geoData[indexOfPrevious].AB = new PointF(-geoData[i].A.X + geoData[indexOfPrevious].B.X, -geoData[i].A.Y + geoData[indexOfPrevious].B.Y);
                    var CoG0 = GetCoG(arrayModel[i]);
                    geoData[i].G = PointRotate(new PointF(CoG0.X, -CoG0.Y), arrayModel[i].AngleAbsoluteInRad) + H_Prev;
                    var suspPts = GetSuspensionPoints(arrayModel.Last);
                    geoData[i].S = geoData[i].O + new SizeF(PointRotate(new PointF(suspPts[5].X, -suspPts[5].Y), arrayModel[i].AngleAbsoluteInRad));
                }
                else
                {
                    // xTabFixing is a horizontal offset from the previous unit's B. It is 0 unless
                    // one of the products below sets it.
                    var xTabFixing = 0f;
                    if (arrayModel.unitsInArray[i].ProductId == "VTX_A8_SB")
                    {
                        xTabFixing = -0.0203f; //if it is last A8_SB, xTabFixing is -0.0203

                        // After a B18 (or a B15 for A6_SB), half the width of that unit's pullback
                        // point is added. For example, A8_SB with a width of 0.05 gives -0.0203 +
                        // 0.025 = 0.0047.
                        if (arrayModel.unitsInArray[arrayModel.IndexOfLast - 1].ProductId == "VTX_B18")
                        {
                            SizeF tmpB18 = new SizeF();
                            if (GetPullBackPointB18_B15(arrayModel[i - 1], ref tmpB18))
                                xTabFixing += tmpB18.Width / 2;
                        }
                    }
                    else if (arrayModel.unitsInArray[i].ProductId == "VTX_A6_SB")
                    {
                        if (arrayModel.unitsInArray[arrayModel.IndexOfLast - 1].ProductId == "VTX_B15")
                        {
                            var tmpB18 = new SizeF();
                            if (GetPullBackPointB18_B15(arrayModel[i - 1], ref tmpB18))
                                xTabFixing += tmpB18.Width / 2;
                        }

                    }
                    else if (arrayModel.unitsInArray[i].ProductId == "VTX_A12_SB")
                    {
                        xTabFixing = -0.0333f;
                    }

                    //PointRotate added May 15th 2016 for pullback sub rear mounting
                    geoData[i].B = geoData[indexOfPrevious].B + new SizeF(PointRotate(new PointF(xTabFixing, 0), angleAbsRad));
                    geoData[i].O = geoData[i].B;

                    // The pullback point is added without rotation. G, and S which equals G, are
                    // rotated by the last unit's angle.
                    geoData[i].A = geoData[i].B + new SizeF(GetPBPoint(arrayModel.Last));

                    if (indexOfPrevious == 0)
                        geoData[0].AB = new PointF(-geoData[1].A.X + geoData[0].B.X, -geoData[1].A.Y + geoData[0].B.Y);
                    else
                        geoData[indexOfPrevious].AB = new PointF(-geoData[i].A.X + geoData[indexOfPrevious].B.X, -geoData[i].A.Y + geoData[indexOfPrevious].B.Y);

                    geoData[i].G = geoData[i].B + new SizeF(PointRotate(GetCoG(arrayModel[i]), arrayModel.Last.AngleAbsoluteInRad));
                    geoData[i].S = geoData[i].G;

                    //  Pokemon special rule
                    if (arrayModel.unitsInArray[i].ProductId == "SRX_906LA_PB" || arrayModel.unitsInArray[i].ProductId == "SRX_910LA_PB" || arrayModel.unitsInArray[i].ProductId == "SRX_922_PB")
                    {
                        // For these PB products, the generic B, O, A, AB and G found just above
                        // are replaced.
                        geoData[i].B = geoData[indexOfPrevious].B; // Predator PullBack Tab is placed right under the adaptor assembly
                        geoData[i].O = geoData[i].B;


                        // Below -38 degrees, the line is drawn at -38, and the angle is rewritten
                        // as -(angle + 38). For example, -40 becomes 2. Otherwise, and always for
                        // SRX_922_PB, the angle is reset to 0. Both paths change the model's
                        // angle.
                        if (arrayModel.Last.AngleAbsolute > -38 || arrayModel.unitsInArray[i].ProductId == "SRX_922_PB")  // if side is not -38 degree then default side will be 0 degree : same as normal product
                        {
                            geoData[i].A = geoData[i].B + new SizeF(PointRotate(GetPBPoint(arrayModel.Last), arrayModel.Last.AngleAbsoluteInRad));
                            arrayModel.Last.AngleAbsolute = 0;
                        }
                        else   //default side will be -38 degree and PB hanging line direction will be rotate in reverse
                        {
                            geoData[i].A = geoData[i].B + new SizeF(PointRotate(GetPBPoint(arrayModel.Last), MathHelper.Deg2Rad(-38)));
                            arrayModel.Last.AngleAbsolute = -(arrayModel.Last.AngleAbsolute + 38); // front -38 + pullback enabled( 38) = 0
                        }

                        if (indexOfPrevious == 0)
                        {
                            geoData[0].AB = new PointF(-geoData[1].A.X + geoData[0].B.X, -geoData[1].A.Y + geoData[0].B.Y);
                        }
                        else
                        {
                            geoData[indexOfPrevious].AB = new PointF(-geoData[i].A.X + geoData[indexOfPrevious].B.X, -geoData[i].A.Y + geoData[indexOfPrevious].B.Y);
                        }

                        // G is computed after AngleAbsolute has been rewritten above, and reads
                        // AngleAbsoluteInRad at that point.
                        geoData[i].G = geoData[i].B + new SizeF(PointRotate(GetCoG(arrayModel[i]), arrayModel.Last.AngleAbsoluteInRad));
                    }

                }
            }
            else if (ProductStore.IsMechanicalAdapterUnit(arrayModel.unitsInArray[i]))
            {
                // An adapter anywhere in the array records itself as the DF pull unit. After the
                // loop this holds the lowest adapter reached going downward.
                geoData[i].H = PointRotate(GetBottomConnectionPoint(arrayModel[i]), angleAbsRad) + new SizeF(geoData[i].O);
                geoData[i].S = geoData[i].O + new SizeF(PointRotate(GetCompressionLinkPoint(arrayModel[i]), angleAbsRad));
                arrayModel.IndexOfDFpull = i;
            }
            else
            {
                // An ordinary unit chains H from its own origin. The next unit starts from this H.
                geoData[i].H = PointRotate(GetBottomConnectionPoint(arrayModel[i]), angleAbsRad) + new SizeF(geoData[i].O);

                var SpecialPoint = new SizeF();
                if (GetConnectionPointIfSpecial(arrayModel[i], ref SpecialPoint))
                {
                    //  for ArcusD application, Dx/Dy is for producing a front side flown array wifh ArcusD, not to make the flown ArcusD Trim but make Trim of its adaptor
                    if (ProductStore.GetUnitOrientation(arrayModel.unitsInArray[i]) == _Orientation.FRONT && ProductStore.IsAcousticalUnit(arrayModel.unitsInArray[i]))
                    {
                        var ttH = PointRotate(new PointF(SpecialPoint.Width, SpecialPoint.Height), angleAbsRad);
                        arrayModel.output[i].SetPosition(geoData[i].H + new SizeF(ttH));
                    }
                    else
                        arrayModel.output[i].SetPosition(geoData[i].H);
                }
                else
                    arrayModel.output[i].SetPosition(geoData[i].H);
            }


            // For acoustical units only, the four transport points are rotated by the unit's
            // absolute angle in radians. The 3D reference point is -H, with Y put in the third
            // coordinate.
            switch (ProductStore.GetUnitType(arrayModel.unitsInArray[i]))
            {
                case _UnitType.ACOUSTICAL_NON_SUB:
                case _UnitType.ACOUSTICAL_SUB:
                case _UnitType.ACOUSTICAL_SUB_GROUND_ONLY:
                case _UnitType.ACOUSTICAL_POINT_SOURCE:
                    {
                        var PtFT = new PointF();
                        GetTTpointFT(arrayModel[i], ref PtFT);

                        var PtFB = new PointF();
                        GetTTpointFB(arrayModel[i], ref PtFB);

                        var PtRT = new PointF();
                        GetTTpointRT(arrayModel[i], ref PtRT);

                        var PtRB = new PointF();
                        GetTTpointRB(arrayModel[i], ref PtRB);

                        var rotateDeg = arrayModel[i].AngleAbsoluteInRad;


                        arrayModel.output[i].SetTTPoints(PointRotate(PtFT, rotateDeg), PointRotate(PtFB, rotateDeg), PointRotate(PtRT, rotateDeg), PointRotate(PtRB, rotateDeg), new Utilities.Point3D(-geoData[i].H.X, 0, -geoData[i].H.Y));
                        break;
                    }
            }

            // forChecking is true when the SRX_922_AF rule above has already written the acoustic
            // centre.
            if (!forChecking)
                arrayModel.output[i].SetAcousticalCenter(geoData[i].L);
        }

        // The spreader weight is added only to the top unit's P. It therefore enters only the
        // denominator of unit 0's combined centre of gravity.
        if (arrayModel.First.ProductId == "VTX_A6_MF" || arrayModel.First.ProductId == "VTX_A8_MF")
            geoData[0].P += ProductStore.GetSpeaderWeight(arrayModel.First.ProductId);

        float CoGx = 0, CoGy = 0;
        // With a no-frame top unit, the combined centres start at unit 1, because unit 0 only sits
        // at the origin.
        var n = ProductStore.IsNoFrameUnit(arrayModel.First) ? 1 : 0;
        var CableG = new PointF();
        var G_last = new PointF();
        var UpStart = new UnitModel();
        var CoGend = new PointF();
        var CoGlift = new PointF();
        var CoGfpull = new PointF();

        //FOR COMPRESSION MODE LATER
        if (arrayModel.IsFlownCompression)
        {
            bool isLastSoundFieldCtrl = false;
            // A SUB_DOLLY frame is switched to DEFAULT just long enough to read its cable point,
            // then restored. Without the restore, the model's config would stay changed.
            if (arrayModel.First.config == (int)_Frame.SUB_DOLLY)
            {
                isLastSoundFieldCtrl = true;
                arrayModel.First.config = (int)_Frame.DEFAULT;
            }
            CableG = PointRotate(GetCablePoint(arrayModel.First), arrayModel.First.AngleAbsoluteInRad);
            if (isLastSoundFieldCtrl)
                arrayModel.First.config = (int)_Frame.SUB_DOLLY;

            // With no adapter, the link attaches at the bottom unit's B and has no extra link
            // weight. Otherwise it attaches at the adapter's S and uses the length and weight of a
            // VTX_V25_PB LH-link.
            if (arrayModel.IndexOfDFpull == -1)
            {
                G_last = geoData[arrayModel.IndexOfLast].B;
                arrayModel.Compression_L3 = GetTopRearConnectionPoint(arrayModel[arrayModel.IndexOfLast]).Y;
                arrayModel.Compression_W3 = 0;
            }
            else
            {
                G_last = geoData[arrayModel.IndexOfDFpull].S;

                UnitModel LHlink = new UnitModel
                {
                    ProductId = "VTX_V25_PB",
                    config = (int)_Pullback.LHLINK
                };

                arrayModel.Compression_L3 = GetTopRearConnectionPoint(LHlink).Y;
                arrayModel.Compression_W3 = GetWeight(LHlink);
            }

            // Vector from the bottom attachment up to the top cable point. Its length is the total
            // compression-link length. For example, dx 0.3 and dy 0.4 give 0.5.
            float dx1 = CableG.X - G_last.X;
            float dy1 = CableG.Y - G_last.Y;

            // PBind is the first adapter from index 1 onward, or the last unit if there is none.
            PBind = arrayModel.IndexOfLast;
            for (int i = 1; i < arrayModel.NumberOfObjects; i++)
            {
                if ((ProductStore.IsMechanicalAdapterUnit(arrayModel.unitsInArray[i])))
                {
                    PBind = i;
                    break;
                }
            }

            arrayModel.CompressionLink_L = (float)Math.Sqrt((double)(dx1 * dx1 + dy1 * dy1));

            if (arrayModel.unitsInArray[arrayModel.IndexOfFirstNonSubWoofer].ProductId == "VTX_V25_CS")
                UpStart.ProductId = "VTX_V25_LH";
            else
                UpStart.ProductId = "VTX_V20_LH";

            arrayModel.Compression_W2 = GetWeight(UpStart);
            var LHpos = GetTopRearConnectionPoint(UpStart);


            // AnglePB is the link's tilt from vertical. In float arithmetic, dy1 = 0 makes the
            // ratio infinite and gives ±π/2, or NaN when dx1 is also 0.
            arrayModel.AnglePB = (float)Math.Atan(-dx1 / dy1);


            ProductStore.GetUnitType(arrayModel.Last);

            var PullBackCoG = new PointF();
            var LiftPoint = new PointF();

            // Points along the tilted link. LiftPoint is L3 up from the attachment, the LH part
            // starts there, and the two centres of gravity sit at their rotated offsets.
            LiftPoint = PointRotate(new PointF(0, arrayModel.Compression_L3), arrayModel.AnglePB) + new SizeF(G_last);
            CoGlift = PointRotate(GetCoG(arrayModel.Last), arrayModel.AnglePB) + new SizeF(G_last);

            //Adjust the position of LH Link to LH Link Link
            PullBackCoG = PointRotate(LHpos, arrayModel.AnglePB) + new SizeF(LiftPoint);
            CoGend = PointRotate(GetCoG(UpStart), arrayModel.AnglePB) + new SizeF(LiftPoint);

            arrayModel.Compression_L2 = LHpos.Y;
            // LHlength runs to the midpoint of the LH part, so it is L3 plus half of L2.
            arrayModel.LHlength = arrayModel.Compression_L3 + arrayModel.Compression_L2 / 2;

            if (ProductStore.IsLabelTrue(UpStart, "MAX_LENGTH"))
            {
                // When the full link is longer than L3 plus the maximum LH length, L2 is capped
                // and the rest becomes L1. Its centre of gravity sits halfway along, beyond
                // PullBackCoG. For example, L = 5, L3 = 0.3 and max = 2 give L1 = 2.7, centred at
                // 1.35.
                float maxlensLH = ProductStore.GetMaxLengthLH(UpStart.ProductId);
                if (arrayModel.Compression_L3 + maxlensLH < arrayModel.CompressionLink_L)
                {
                    arrayModel.Compression_L2 = maxlensLH;
                    arrayModel.LHlength = arrayModel.Compression_L3 + arrayModel.Compression_L2 / 2;
                    arrayModel.Compression_L1 = arrayModel.CompressionLink_L - arrayModel.Compression_L2 - arrayModel.Compression_L3;
                    CoGfpull = PointRotate(new PointF(0, arrayModel.Compression_L1 / 2), arrayModel.AnglePB) + new SizeF(PullBackCoG);
                }
                else
                {
                    // If the link is too short even for the LH part, an error is logged. The LH
                    // part still takes whatever length remains and L1 is 0.
                    if (arrayModel.CompressionLink_L - arrayModel.Compression_L3 < LHpos.Y)
                    {
                        arrayModel.output.riggingErrors.Add(new RiggingErrors("", "Array is not long enough for compression mode"));
                    }

                    arrayModel.Compression_L2 = arrayModel.CompressionLink_L - arrayModel.Compression_L3;
                    arrayModel.LHlength = arrayModel.Compression_L3 + arrayModel.Compression_L2 / 2;
                    arrayModel.Compression_L1 = 0;
                }
            }
            else
            {
                // Without a maximum, the LH keeps its own length. A link shorter than L2 + L3 logs
                // an error and has no L1 part.
                if (arrayModel.Compression_L2 + arrayModel.Compression_L3 > arrayModel.CompressionLink_L)
                {
                    arrayModel.output.riggingErrors.Add(new RiggingErrors("", "Array is not long enough for compression mode"));
                    arrayModel.Compression_L1 = 0;
                }
                else
                {
                    arrayModel.Compression_L1 = arrayModel.CompressionLink_L - arrayModel.Compression_L2 - arrayModel.Compression_L3;
                    CoGfpull = PointRotate(new PointF(0, arrayModel.Compression_L1 / 2), arrayModel.AnglePB) + new SizeF(PullBackCoG);
                }
            }
            // The L1 weight scales linearly with its length by 1.06. Zero length gives zero
            // weight, so that part is skipped in the centre-of-gravity sums.
            arrayModel.Compression_W1 = 1.06f * arrayModel.Compression_L1;
            float TotalW = arrayModel.Compression_W1 + arrayModel.Compression_W2 + arrayModel.Compression_W3;

            //TotalW is added to all component
            for (int i = 0; i < arrayModel.NumberOfObjects; i++)
            {
                // The whole link weight is added to every unit's P, because each sub-stack carries
                // the full link.
                geoData[i].P += TotalW;
            }
        }
        // For each start unit, the weighted average of G is taken over that unit and all units
        // below. For example, weights 10 and 30 at G.X 0 and 1 with P = 40 give 0.75.
        for (int iterI = n; iterI < arrayModel.NumberOfObjects; iterI++)
        {
            CoGx = 0;
            CoGy = 0;

            for (int j = iterI; j < arrayModel.NumberOfObjects; j++)
            {
                //  CoG from the front pick-up point of each unit
                var tmpW = GetWeight(arrayModel[j]);

                CoGx += geoData[j].G.X * tmpW;
                CoGy += geoData[j].G.Y * tmpW;
            }

            if (arrayModel.IsFlownCompression)
            {
                // The link parts are added at their own centres of gravity. The lift weight W3
                // counts in the sum only when the adapter index is above 0.
                if (arrayModel.Compression_W1 > 0)
                {
                    CoGx += CoGfpull.X * arrayModel.Compression_W1;
                    CoGy += CoGfpull.Y * arrayModel.Compression_W1;
                }
                CoGx += CoGend.X * arrayModel.Compression_W2;
                CoGy += CoGend.Y * arrayModel.Compression_W2;
                if (arrayModel.IndexOfDFpull > 0)
                {
                    CoGx += CoGlift.X * arrayModel.Compression_W3;
                    CoGy += CoGlift.Y * arrayModel.Compression_W3;
                }
            }

            var tG = geoData[iterI].P;
            // Cable weight is added only for the first start unit, and not for a suspension bar.
            // It is added to both the weighted sum and the divisor.
            if (iterI == n && arrayModel.CableWeight > 0 && !ProductStore.IsSuspensionBarUnit(arrayModel.First))
            {
                var CableGpos = PointRotate(GetCablePoint(arrayModel.First), arrayModel.First.AngleAbsoluteInRad);
                CoGx += CableGpos.X * arrayModel.CableWeight;
                CoGy += CableGpos.Y * arrayModel.CableWeight;
                tG += arrayModel.CableWeight;
            }

            // The divisor is P from the first pass, including any link and spreader weight, not a
            // fresh sum of the weights used above.
            geoData[iterI].Ga = new PointF(CoGx / tG, CoGy / tG);
        }

        // The array's centre of gravity is the one for the whole stack, starting at n.
        arrayModel.ArrayCoG = geoData[n].Ga;


        return !forPrintPDF || GeometricCalcsPDF(arrayModel);
    }
}
