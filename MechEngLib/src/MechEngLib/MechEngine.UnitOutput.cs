/*
 * Turns an ArrayModel of stacked or flown units into render output for the mechanical parts. The
 * geometry pass walks the units in order and chains each unit's connection points onto the
 * previous unit's GeometricData. It writes positions and angles into arrayModel.output and sets
 * the array's S, CompLink and CompressionLH points. Other methods read the positions stored in
 * arrayModel.output to build MechanicalUnitOutput objects for units, for extension bars under a
 * bottom frame and for extra renderable parts. Rigging points become highlight sets on those bars,
 * and label dots are collected per labelled unit into CoordinatesForLabelArray.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Utilities;
using Newtonsoft.Json;


namespace MechEngLib


{
    public partial class MechEngine
    {
        #region BOTTOM_FRAME_EB_SUPPORT
        /// <summary>
        /// This method will get you all the attachment to be drawn for the bottom frame (AF/MFAF) 
        /// based on the number of Extensions bar attached.
        /// </summary>
        /// <param name="arrayModel"></param>
        /// <param name="autoSelectedRiggingPoints"></param>
        private void GetFrameUnitDetailsForAfEb(ArrayModel arrayModel, SelectedPointsForOutput autoSelectedRiggingPoints)
        {
            // The bar count decides the whole method: a count of zero adds nothing, and a count of
            // DUAL_FRAME adds a second, mirrored bar behind the first.
            int numberOfExtensionBars = ProductStore.GetExtensionBarCount(arrayModel.First);

            if (numberOfExtensionBars > 0)
            {
                // For a flown-compression array in config 31, config reads 13 while the front bar
                // is built and 1 afterwards. This dual mode also moves the cable point to the back
                // bar and forces the compression link further down.
                bool dualModeForAFConfig31 = false;
                if (arrayModel.IsFlownCompression && arrayModel.First.config == 31)
                {
                    dualModeForAFConfig31 = true;
                    arrayModel.First.config = 13;
                }

                MechanicalUnitOutput sfEBackExRod = GetExtensionBarOutput(arrayModel);

                // Stays null unless two extension bars are counted, so several later steps guard
                // it with a null check or the ?. operator.
                MechanicalUnitOutput sfEBackExRodInTheBack = null;

                // From here the first unit reads config 1 until it is set back to 31 after both
                // bars are added.
                if (dualModeForAFConfig31)
                {
                    arrayModel.First.config = 1;
                }

                // We should process requirement for another Extension Bar since we support up to two extension bars
                if (numberOfExtensionBars == DUAL_FRAME)
                {
                    // Additional Bar for EBackExRod
                    sfEBackExRodInTheBack = GetEBInTheBackForQuadMode(arrayModel);
                    // The back bar starts unrotated; only the mixed-ground-stack and A12 blocks
                    // below change its angle.
                    sfEBackExRodInTheBack.AbsAngleInDeg = 0;

                    // Find the Dual Point that needs to be drawn between two bars
                    // This span is used only when the suspensions points mode is Dual side-by-side
                    // and it draws one Dual Point in the center.
                    if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_SIDE_BY_SIDE)
                    {
                        // The front bar's X is doubled, which is its distance mirrored about x =
                        // 0; a bar at X = 0.4 gives DualSpan = 0.8.
                        DualSpan = sfEBackExRod.position.X * 2;
                    }
                }

                // Outside dual mode the compression link needs the label, PullBack and flown
                // compression. In dual mode it is set unconditionally further down, after the
                // mixed-ground-stack repositioning.
                if (ProductStore.IsLabelTrue(arrayModel.First, "SHOW_COMPRESSION_LINK") &&
                    arrayModel.PullBack &&
                    arrayModel.IsFlownCompression && !dualModeForAFConfig31)
                {
                        CompressionLinkEB = new PointForOutput(new Point3D(GetCablePoint(arrayModel.First), 0));
                        sfEBackExRod.SetCompressionLink(new Point3D(GetCablePoint(arrayModel.First), 0));
                }

                // A positive cable weight attaches the first unit's cable point to the back bar in
                // dual mode and to the front bar otherwise.
                if (arrayModel.CableWeight > 0)
                {
                    if (dualModeForAFConfig31)
                    {
                        sfEBackExRodInTheBack.SetCablePoint(new Point3D(GetCablePoint(arrayModel.First), 0));
                    }
                    else
                    {
                        sfEBackExRod.SetCablePoint(new Point3D(GetCablePoint(arrayModel.First), 0));
                    }
                }

                // Auto-selected points are flagged to need visual lines and are highlighted on
                // both bars. The back bar receives them with the second argument false.
                if (autoSelectedRiggingPoints != null)
                {
                    autoSelectedRiggingPoints.VisualLinesNeeded = true;
                    sfEBackExRod.AddHighlightPoints(autoSelectedRiggingPoints);
                    sfEBackExRodInTheBack?.AddHighlightPoints(autoSelectedRiggingPoints, false);
                }
                else
                {
                    // Without auto-selected points, user-selected points are derived and
                    // highlighted only on the back bar, and only outside dual mode. When the array
                    // has no suspension points, TryAutoSetUserSelectedRiggingPoints returns false
                    // and nothing is highlighted.
                    SelectedPointsForOutput userSelectedRiggingPoints;
                    if (!dualModeForAFConfig31 && (sfEBackExRodInTheBack != null) &&
                        TryAutoSetUserSelectedRiggingPoints(arrayModel, out userSelectedRiggingPoints))
                    {
                        sfEBackExRodInTheBack.AddHighlightPoints(
                            userSelectedRiggingPoints);
                    }
                }

                // The front bar's angle is reset to 0. Only a front-facing A12 AF bar with element
                // orientation 1 takes the angle of the first non-subwoofer unit.
                sfEBackExRod.AbsAngleInDeg = 0;
                if ((sfEBackExRod.id == "VTX_A12_AF_EB") && (sfEBackExRod.Orientation == 1) &&
                    (ProductStore.GetFrameOrientation(arrayModel.First)  == _Orientation.FRONT))
                {
                    sfEBackExRod.AbsAngleInDeg= ProductStore.GetAngleForFirstNonSubWoofer(arrayModel.First.ProductId, 
                        arrayModel.IsFlown);
                }
                // In a mixed ground stack, V20 and V25 AF bars are moved onto the first unit's
                // rotated extension-bar origin plus that unit's O point. They keep their lateral
                // offset and take the first unit's absolute angle.
                if (arrayModel.IsMixedGroundStack   )
                {
                    // This is for V20 AF and V25 AF
                    if (arrayModel.First.ProductId == "VTX_V20_AF" ||
                          arrayModel.First.ProductId == "VTX_V25_AF")
                    {
                        // The origin point is rotated by the first unit's absolute angle in
                        // radians, then shifted by geoData's O entry at the first unit's index.
                        PointF lPoint = PointRotate(GetOriginPointForExtensionBar(arrayModel.First),
                                arrayModel.First.AngleAbsoluteInRad) + new SizeF(geoData[arrayModel.IndexOfFirst].O);
                        // The 2D drawing point is read back from a Point3D's X and Z in
                        // GetAdditionalObjForRendering, so Y holds the lateral offset from
                        // GetFrameYOffset. It is saved before SetPosition replaces the position
                        // and passed to GetYShiftedVal afterwards.
                        float yVal = sfEBackExRod.GetPosition().Y;
                        sfEBackExRod.SetPosition(lPoint);
                        sfEBackExRod.GetToSetPosition().Offset3D(OffsetVal);
                        sfEBackExRod.SetPosition3D(sfEBackExRod.GetPosition().GetYShiftedVal(yVal));
                        sfEBackExRod.AbsAngleInDeg = arrayModel.First.AngleAbsolute;
                        if (sfEBackExRodInTheBack != null)
                        {
                            sfEBackExRodInTheBack.AbsAngleInDeg = arrayModel.First.AngleAbsolute;
                            sfEBackExRodInTheBack.SetPosition(lPoint);
                            sfEBackExRodInTheBack.GetToSetPosition().Offset3D(OffsetVal);
                            // The back bar uses the negated Y, keeping both bars mirrored across
                            // the centre as GetExtensionBarOutput built them.
                            sfEBackExRodInTheBack.SetPosition3D(sfEBackExRodInTheBack.GetPosition().GetYShiftedVal(-yVal));
                            sfEBackExRodInTheBack.AbsAngleInDeg = arrayModel.First.AngleAbsolute;
                        }
                        // One small extra highlight point (radius 0.01) goes on both bars. Its X
                        // is the first unit's second suspension point measured from the
                        // extension-bar origin, its Y is fixed at -0.13, and it is rotated by the
                        // first unit's angle.
                        SelectedPointsForOutput selectedPointForA12EBLet = new SelectedPointsForOutput();

                        float xVal = GetSuspensionPoints(arrayModel.First)[1].X - GetOriginPointForExtensionBar(arrayModel.First).X;
                        float yValForA12 = -0.13f;
                        PointF suspLet = PointRotate(new PointF(xVal, yValForA12), arrayModel.First.AngleAbsoluteInRad);
                        selectedPointForA12EBLet.Add(new Point3D(suspLet, 0));
                        selectedPointForA12EBLet.SetRadius(0.01f);
                        selectedPointForA12EBLet.VisualLinesNeeded = true;
                        sfEBackExRod.AddHighlightPoints(selectedPointForA12EBLet, false);
                        sfEBackExRodInTheBack?.AddHighlightPoints(selectedPointForA12EBLet, false);
                    }
                }

                // Dual mode gets the compression link at the cable point regardless of the
                // SHOW_COMPRESSION_LINK label and PullBack.
                if (dualModeForAFConfig31)
                {
                    CompressionLinkEB = new PointForOutput(new Point3D(GetCablePoint(arrayModel.First), 0));
                    sfEBackExRod.SetCompressionLink(new Point3D(GetCablePoint(arrayModel.First), 0));
                }

                // The front bar is added before the back bar, so the frame units keep that order
                // in the output.
                arrayModel.output.AddFrameUnits(sfEBackExRod);
                if (sfEBackExRodInTheBack != null)
                {
                    // The back bar gets the same A12 angle rule as the front bar, checked here
                    // because its angle was forced to 0 when it was built.
                    if ((sfEBackExRodInTheBack.id == "VTX_A12_AF_EB") &&
                        (_Orientation.FRONT == ProductStore.GetFrameOrientation(arrayModel.First)) && 
                        (sfEBackExRodInTheBack.Orientation == 1))
                    {
                        sfEBackExRodInTheBack.AbsAngleInDeg = ProductStore.GetAngleForFirstNonSubWoofer(arrayModel.First.ProductId, arrayModel.IsFlown);    
                    }
                    arrayModel.output.AddFrameUnits(sfEBackExRodInTheBack);
                    // Setting it back to the original configuration 31
                    if (dualModeForAFConfig31)
                    {
                        // Config returns to 31 once both bars are in the output; it read 1 since
                        // the front bar was built.
                        arrayModel.First.config = 31;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Extension Bar
        /// </summary>
        private MechanicalUnitOutput GetEBInTheBackForQuadMode(in ArrayModel arrayModel)
        {
            // Builds the same extension bar as the front one but with the Y offset negated, so it
            // sits opposite the front bar.
            return GetExtensionBarOutput(arrayModel,true);
        }

        /// <summary>
        /// Gets the mechanical unit OUTPUT for Extension Bar
        /// </summary>
        private MechanicalUnitOutput GetExtensionBarOutput(in ArrayModel arrayModel,bool applyNegativeOffsetForDualFrame = false)

        {
            // The bar is built from the first unit. Its id is the product id plus
            // EB_EXTENSION_FOR_AF, its element is the external bar orientation cast to int, its
            // angle is the unit's absolute angle, and its position is the extension-bar origin
            // with the frame Y offset as the third value.
            UnitModel lSunit = arrayModel.First;
            float lYoffset = GetFrameYOffset(lSunit);
            if (applyNegativeOffsetForDualFrame)
            {
                // Negating mirrors the bar: an offset of 0.25 becomes -0.25 for the bar in the
                // back.
                lYoffset *= -1;
            }
            int lElement = (int)ProductStore.GetExternalBarOrientation(lSunit);

            return new MechanicalUnitOutput(lSunit.ProductId + EB_EXTENSION_FOR_AF, lElement,
                lSunit.AngleAbsolute, new Point3D(GetOriginPointForExtensionBar(lSunit), lYoffset));
        }
        #endregion


        #region COMMON_METHODS


        /// <summary>
        /// Create additional renderable object and angle calculation for certain
        /// product series list
        /// </summary>
        private MechanicalUnitOutput GetAdditionalObjForRendering(in ArrayModel arrayModel, int indexOfMEUnitInArray)
        {

            // Starts from the unit's rendering point shifted by geoData's O entry at the same
            // index. XOffsetGS is added only when positive, so a zero or negative offset leaves X
            // unchanged.
            PointF lPoint = GetAdditionalObjRenderingPoint(arrayModel, indexOfMEUnitInArray) +
                                                   new SizeF(geoData[indexOfMEUnitInArray].O);
            if (XOffsetGS > 0)
            {
                lPoint.X += XOffsetGS;
            }

            // GetUnitAngle gives the default angle; the V20_DF branch replaces it with the unit's
            // angle relative to the first unit.
            float lAngle = GetUnitAngle(arrayModel[indexOfMEUnitInArray]);
            
            if (arrayModel[indexOfMEUnitInArray].ProductId.Equals("VTX_V20_DF"))
            {
                // A V20_DF that is the last unit gets no additional object, and the caller
                // receives null.
                if (indexOfMEUnitInArray == arrayModel.IndexOfLast)
                    return null;

                // Reads the position already stored for this unit in arrayModel.output, with X and
                // Z forming the 2D point. The bottom connection point is subtracted and a fixed
                // offset of (0.0555, -0.061) is added, replacing the O shift and XOffsetGS applied
                // above.
                Point3D lPoint3D = arrayModel.output[indexOfMEUnitInArray].GetPosition();
                lPoint = (new PointF(lPoint3D.X, lPoint3D.Z)) - new SizeF(
                    GetBottomConnectionPoint(arrayModel[indexOfMEUnitInArray])) + new SizeF(0.0555f, -0.061f);
                lAngle = arrayModel[indexOfMEUnitInArray].AngleAbsolute - arrayModel[0].AngleAbsolute;
                
            }
            else if (MEConstants.IsMiniFrame(arrayModel[indexOfMEUnitInArray].ProductId))
            {
                // Mini frames use the raw rendering point, dropping both the O shift and
                // XOffsetGS.
                lPoint = GetAdditionalObjRenderingPoint(arrayModel, indexOfMEUnitInArray);
            }
            
            MechanicalUnitOutput lMechanicalUnit;
            // The object id comes from GetAdditionalObjIfAny for the unit, with element 0.
            lMechanicalUnit = new MechanicalUnitOutput(GetAdditionalObjIfAny
                        (arrayModel[indexOfMEUnitInArray]), 0, lAngle,
                        lPoint
                        );
            // The mixed-ground-stack offset is applied only when OffsetVal is set.
            if (arrayModel.IsMixedGroundStack && OffsetVal != null)
            {
                lMechanicalUnit.GetToSetPosition().Offset3D(OffsetVal);
            }

            return lMechanicalUnit;
        }

        /// <summary>
        /// Builds one unit's output using the position stored in arrayModel.output at the same
        /// index. Adapters take the previous unit's angle relative to the first unit, which needs
        /// an index of at least 1. Suspension bars keep angle 0, and other units use their absolute
        /// angle. The V20_DF (front) and VRX_SMAF (0) overrides replace the frame orientation.
        /// </summary>
        private MechanicalUnitOutput GetMechanicalUnitOutput(in ArrayModel arrayModel,int indexOfMEUnitInArray,bool applyNegativeOffsetForDualFrame = false)
        {
            
            UnitModel lUnitModel = arrayModel[indexOfMEUnitInArray];
            
            float angle = 0f;
            int lOrientation = (int)ProductStore.GetFrameOrientation(lUnitModel);
            
            if (lUnitModel.ProductId == "VTX_V20_DF")
            {
                lOrientation = (int)_Orientation.FRONT;
            }
            if (ProductStore.IsMechanicalAdapterUnit(lUnitModel))
            {
                angle = arrayModel[indexOfMEUnitInArray - 1].AngleAbsolute - arrayModel[0].AngleAbsolute;
            }
            else if (ProductStore.IsSuspensionBarUnit(lUnitModel))
            {
                // The last suspension bar of a pulled-back array is drawn facing rear.
                if (arrayModel.PullBack && indexOfMEUnitInArray == arrayModel.IndexOfLast)
                {
                    lOrientation = (int)_Orientation.REAR;
                }

                // Need to Change orientation to BACK because we have selected the orientation to be FRONT
                // just to make the Shadow macros to have their shadow depends on the Second Bar
                if ((arrayModel.First.numBar ?? 0) == 2)
                {
                    if (indexOfMEUnitInArray == 0)
                        lOrientation = (int)_Orientation.REAR;
                }

            }
            else
            {
                angle = lUnitModel.AngleAbsolute;
            }

            // VRX_SMAF ends with orientation 0, overriding every rule above.
            if (lUnitModel.ProductId == "VRX_SMAF")
            {
                lOrientation = 0;
            }
            MechanicalUnitOutput lMechanicalUnit =
                                new MechanicalUnitOutput(lUnitModel.ProductId, lOrientation, angle, arrayModel.output[indexOfMEUnitInArray].GetPosition());
            return lMechanicalUnit;
        }

        /// <summary>
        /// Returns true with one or two points when the array has suspension points, otherwise
        /// false with a null out value. For a front-facing A12 AF or A12 AF MkII with two extension
        /// bars, the selection is mirrored as 21 minus the chosen number, so front point 5 reads
        /// suspension point 16 of the frame. Other products use GetSuspPoint1 and GetSuspPoint2.
        /// </summary>
        private bool TryAutoSetUserSelectedRiggingPoints(in ArrayModel arrayModel, out SelectedPointsForOutput userSelectedRiggingPointCoordinates)
        {

            if (arrayModel.suspensionPoints != null)
            {
                userSelectedRiggingPointCoordinates = new SelectedPointsForOutput();
                _Orientation orientation = ProductStore.GetExternalBarOrientation(arrayModel.First);
                int numberOfExtensionBars = ProductStore.GetExtensionBarCount(arrayModel.First);
                 
                if ((arrayModel.First.ProductId == "VTX_A12_AF" || arrayModel.First.ProductId == "VTX_A12_AF_MkII") &&
                    orientation == _Orientation.FRONT && numberOfExtensionBars == DUAL_FRAME)
                {
                    PointF auto1 = ((MechanicalFrameUnit)productStore[arrayModel.First]).GetSuspensionPoint(21 - arrayModel.suspensionPoints.GetFrontPoint());
                    userSelectedRiggingPointCoordinates.Add(new Point3D(auto1, 0));
                    // A second point is added only when more than one suspension point is
                    // selected.
                    if (arrayModel.suspensionPoints.Count() > 1)
                    {
                        PointF auto2 = ((MechanicalFrameUnit)productStore[arrayModel.First]).GetSuspensionPoint(21 - arrayModel.suspensionPoints.GetRearPoint());
                        userSelectedRiggingPointCoordinates.Add(new Point3D(auto2, 0));
                    }
                }
                else
                {
                    userSelectedRiggingPointCoordinates.Add(new Point3D(GetSuspPoint1(arrayModel), 0));
                    if (arrayModel.suspensionPoints.Count() > 1)
                    {
                        userSelectedRiggingPointCoordinates.Add(new Point3D(GetSuspPoint2(arrayModel), 0));
                    }
                }
                // The radius for every collected point comes from the first unit's product.
                userSelectedRiggingPointCoordinates.SetRadius(ProductStore.GetRiggingPointRadius(arrayModel.First));
                return true;
            }
            userSelectedRiggingPointCoordinates = null;
            return false;
        }

        /// <summary>
        /// Finds the orange coordinate for the labels when angle is zero.
        /// CoG is shifted to center. So that the radius of the circles always match for all currentSubunits
        /// </summary>
        /// <param name="arrayModel"></param>
        public void GetCoordinatesForLabels(ArrayModel arrayModel)
        {
            // The list is rebuilt on each call, and one array of dots is appended per labelled
            // unit, so entries follow labelled units rather than unit indices. Each unit's
            // geometry yields pairs of end points. These are rotated by the unit's angle and
            // turned into orange dots according to each label's type.
            CoordinatesForLabelArray = new List<PointF?[]>();


            // lLabelIndex counts only units that are not skipped. Units in arrayModel are
            // indexed by their own position, which differs once a unit has been skipped.
            int lLabelIndex = 0;
            foreach (var singleUnit in arrayModel.unitsInArray)
            {

                HashSet<_LabelData> lLabelData = singleUnit.labels;
                _ConfigProperties lCfgProd = productStore.GetConfigProperty(singleUnit.ProductId);
                // Spectrus units and units without labels add no entry to
                // CoordinatesForLabelArray.
                if (ProductStore.IsSpectrus(singleUnit))
                {
                    continue;
                }

                if (lLabelData.Count == 0)
                {
                    continue;
                }

                List<PointF?> pointsForOrange = new List<PointF?>();
                // lUnitIndex is the unit's position in the full array and is used for every
                // arrayModel lookup below; IndexOf returns the first matching element.
                int lUnitIndex = arrayModel.unitsInArray.IndexOf(singleUnit);

                PointF[] pointsRot = new PointF[] { };

                PointF[] points;
                float angle;
                switch (singleUnit.ProductId)
                {
                    // For V20 AF/MFAF Labels will be places on Extension Bar.            
                    case ProductStore.PRODUCTID_VTX_A12_AF:
                    case ProductStore.PRODUCTID_VTX_A12_MKII_AF:
                    case ProductStore.PRODUCTID_VTX_A12W_MKII_AF:
                    case ProductStore.PRODUCTID_VTX_A10T_MKII_AF:
                    case ProductStore.PRODUCTID_VTX_A6_AF:
                    case ProductStore.PRODUCTID_VTX_A8_AF:
                    case ProductStore.PRODUCTID_VTX_A10T_AF:
                    case ProductStore.PRODUCTID_VTX_A10_AF:
                    case ProductStore.PRODUCTID_VTX_A12W_AF:
                    case ProductStore.PRODUCTID_VTX_V20_AF:
                    case ProductStore.PRODUCTID_VX_4889_MF_AF:
                    case ProductStore.PRODUCTID_VTX_V25_AF:
                    case ProductStore.PRODUCTID_VTX_A7_AF:
                    case ProductStore.PRODUCTID_VTX_A5_AF:
                    case ProductStore.PRODUCTID_VTX_A3_AF:
                        // For bottom-frame products the orange geometry is taken against a partner
                        // unit: the last unit when it has two bars, otherwise the first unit.
                        if (arrayModel.Last.numBar == 2)
                        {
                            points = LabelRelatedShapes.GetGeometryForOrangeCircles(singleUnit, arrayModel.Last);
                        }
                        else
                        {
                            points = LabelRelatedShapes.GetGeometryForOrangeCircles(singleUnit, arrayModel.First);
                        }
                        break;
                    default:
                        points = LabelRelatedShapes.GetGeometryForOrangeCircles(singleUnit);
                        break;
                }

                // This test checks the array's first unit, not the unit being labelled, so it
                // applies to every labelled unit when the array starts with a rear-facing
                // A12-family AF. Both end points are put on y = 0, and the right end moves to the
                // X of the first unit's second suspension point.
                if (ProductStore.GetExternalBarOrientation(arrayModel.First) == _Orientation.REAR &&
                    (arrayModel.First.ProductId == ProductStore.PRODUCTID_VTX_A12_MKII_AF ||
                    arrayModel.First.ProductId == ProductStore.PRODUCTID_VTX_A12W_MKII_AF ||
                    arrayModel.First.ProductId == ProductStore.PRODUCTID_VTX_A10T_MKII_AF ||
                    arrayModel.First.ProductId == ProductStore.PRODUCTID_VTX_A12W_AF ||
                    arrayModel.First.ProductId == ProductStore.PRODUCTID_VTX_A12_AF))
                {
                    points[1] = new PointF(GetSuspensionPoints(arrayModel.First)[1].X, 0f);
                    points[0] = new PointF(points[0].X, 0f);

                }

                // For a pulled-back or pulled-up last suspension bar other than F40H and F121H,
                // the right end becomes the left end plus the unit's CoG. That CoG is rotated by
                // the unit's angle relative to the first unit.
                if (ProductStore.IsSuspensionBarUnit(singleUnit) &&
                    (arrayModel.PullBack || arrayModel.PullUp) &&
                    arrayModel.IndexOfLast == arrayModel.unitsInArray.IndexOf(singleUnit) &&
                    singleUnit.ProductId != ProductStore.PRODUCTID_VTX_F40H &&
                    singleUnit.ProductId != ProductStore.PRODUCTID_VTX_F121H)
                {
                    PointF lCoG = GetCoG(arrayModel[lUnitIndex]);
                    angle = arrayModel.unitsInArray[lUnitIndex].AngleAbsoluteInRad - arrayModel.First.AngleAbsoluteInRad;

                    points[1] = points[0] + new SizeF(PointRotate(lCoG, angle));
                }

                // The angle is the absolute angle for the last unit of a pulled-back array and
                // otherwise the angle including the sub-angle; the A12 AF is never rotated.
                angle = arrayModel.PullBack && arrayModel.IndexOfLast == lUnitIndex ?
                        arrayModel.unitsInArray[lUnitIndex].AngleAbsoluteInRad : singleUnit.AngleIncludeSubAngleRad;



                angle = singleUnit.ProductId == ProductStore.PRODUCTID_VTX_A12_AF ? 0 : angle;
                // pointsRot is fixed here. Changes to angle inside the label loop only affect the
                // CoG rotation and the pull-back left-end case.
                pointsRot = RelatedAlgorithms.MultiplyByRotationMatrix(points, angle);

                foreach (_LabelData data in lLabelData)
                {
                    // A HORZ shadow or a rear-facing A12-family bar sets the angle to 0. Because
                    // angle is not reset per label, it stays 0 for the unit's remaining labels.
                    if (lCfgProd != null && lCfgProd.shadowSpecial != null && lCfgProd.shadowSpecial == "HORZ")
                    {
                        angle = 0;
                    }

                    if ((singleUnit.ProductId == ProductStore.PRODUCTID_VTX_A12_MKII_AF ||
                        singleUnit.ProductId == ProductStore.PRODUCTID_VTX_A12W_MKII_AF ||
                        singleUnit.ProductId == ProductStore.PRODUCTID_VTX_A10T_MKII_AF ||
                        singleUnit.ProductId == ProductStore.PRODUCTID_VTX_A12W_AF ||
                        singleUnit.ProductId == ProductStore.PRODUCTID_VTX_A12_AF) &&
                        (ProductStore.GetExternalBarOrientation(arrayModel.First) == _Orientation.REAR))
                    {
                        angle = 0;
                    }

                    if ((singleUnit.ProductId == ProductStore.PRODUCTID_VTX_A12_AF) &&
                        (ProductStore.GetExternalBarOrientation(arrayModel.First) == _Orientation.REAR))
                    {
                        angle = 0;
                    }

                    // The CoG is rotated by the current angle and passed by reference to
                    // MEUtility.GetCOGData, which returns the label type. The label text falls
                    // back to the unit id when empty.
                    PointF cog = PointRotate(GetCoG(arrayModel[lUnitIndex]), angle);
                    string LabelText = Utilities.TextHelper.IsNullOrEmpty(data.label_text) ? singleUnit.id : data.label_text;
                    switch (MEUtility.GetCOGData(LabelText, ref cog, singleUnit.COGRotationIndependent))
                    {
                        // We do not have enough points to find the orange cicles..
                        case LabelData_Type.LEFT_END_POINTS_COORDINATE:
                            {
                                // Left-end labels use the right end point. For the pulled-back
                                // last unit, that point is first rotated back by the first unit's
                                // angle, then rotated by the unit's angle relative to the first.
                                if (!arrayModel.PullBack || (arrayModel.IndexOfLast != lUnitIndex))
                                {
                                    pointsForOrange.Add(points[1]);
                                }
                                else
                                {
                                    float angleRel = -arrayModel.First.AngleAbsoluteInRad;
                                    angle = arrayModel.unitsInArray[lUnitIndex].AngleAbsoluteInRad + angleRel;
                                    PointF ptTest = RelatedAlgorithms.MultiplyByRotationMatrix(points[1], angleRel);
                                    pointsForOrange.Add(PointRotate(ptTest, (float)angle));
                                }
                                break;
                            }

                        case LabelData_Type.MIDDLE_COORDINATE:
                            {
                                // When the rotated pair is vertical to four decimals,
                                // interpolation would divide by zero, so the unrotated right point
                                // is used instead.
                                if (Math.Round(pointsRot[1].X - pointsRot[0].X, 4) == 0)
                                {
                                    pointsForOrange.Add(points[1]);
                                }
                                else
                                {
                                    pointsForOrange.Add(getCoordinatesForSingleOrangeDot(0, pointsRot, points, cog.X));
                                }

                                break;
                            }

                        case LabelData_Type.EVEN_COORDINATE:
                            {
                                // Points are read in pairs (0,1), (2,3) and so on, one dot per
                                // pair, so the geometry must hold an even number of points.
                                for (int i = 0; i < points.Length; i += 2)
                                {
                                    if (Math.Round(pointsRot[i + 1].X - pointsRot[i].X, 4) == 0)
                                    {
                                        pointsForOrange.Add(points[i + 1]);
                                    }
                                    else
                                    {
                                        pointsForOrange.Add(getCoordinatesForSingleOrangeDot(i, pointsRot, points, cog.X));
                                    }
                                }

                                break;
                            }
                    }

                }

                // These Orange points are in accordance with percentage specified in parameter automation file.
                CoordinatesForLabelArray.Add(pointsForOrange.ToArray());
                lLabelIndex++;
            }
        }

        /// <summary>
        /// Finds the specific point out of two points based on the Cog
        /// </summary>
        /// <param name="labelIndex"></param>
        /// <param name="pointsRot">Rotated Left and Right points</param>
        /// <param name="points">Original Points</param>
        /// <param name="cogX">X value for center point</param>
        /// <returns>A single point which tells the dot location in center </returns>
        private PointF getCoordinatesForSingleOrangeDot(int labelIndex, PointF[] pointsRot, PointF[] points, float cogX)
        {
            // Finds where the rotated segment from A to B crosses x = cogX as a fraction of its
            // length, then applies that fraction to the unrotated points. Rotated X values 0 and 2
            // with cogX 0.5 give 0.25, so unrotated A (0,0) and B (4,1) yield (1, 0.25). The
            // caller avoids a zero denominator by first checking that the rotated X values differ.
            PointF pointA = points[labelIndex];
            PointF pointB = points[labelIndex + 1];
            PointF pointARot = pointsRot[labelIndex];
            PointF pointBRot = pointsRot[labelIndex + 1];

            float percentage = (pointARot.X - cogX) / (pointARot.X - pointBRot.X);
            return new PointF(pointA.X + (percentage * (pointB.X - pointA.X)),
                                pointA.Y + (percentage * (pointB.Y - pointA.Y)));
        }

        /// <summary>
        /// Gets the coordinates and angles for making data to sent over to Renderer.
        /// </summary>
        /// <param name="arrayModel">Array holding the set of Products</param>
        private void getZeroAngleBasedCoordinatesForRendering(ref ArrayModel arrayModel)
        {
            // Geometry is computed as if the first unit sat at the origin with absolute angle
            // zero, so every rotation uses the unit's angle relative to the first unit. Fresh
            // GeometricData entries are created for this call, and each unit builds on the
            // previous entry, mostly by adding the previous H point as diff. Positions go into
            // arrayModel.output, and pulled-back last units or adapters also set the array's S,
            // CompLink and CompressionLH.
            GeometricData[] geoData = new GeometricData[arrayModel.NumberOfObjects].Select(eachItem => new GeometricData()).ToArray();
            // flag marks a front-facing A12 AF first unit; the unit after it restarts at the
            // origin and clears the flag.
            bool flag = false;
            // All these calulcation happens thinking the First Item is at (0,0) and Absolute angle is zero
            for (int i = 0; i < arrayModel.NumberOfObjects; i++)
            {
                int indexOfPreviousItem = i - 1;
                int indexOfCurrentItem = i;

                SizeF diff = new SizeF();
                // The angle is in radians; a unit at 10 degrees under a first unit at 4 degrees is
                // rotated by about 0.105 radians (6 degrees).
                float dAngleAbsFromFirst = arrayModel[i].AngleAbsoluteInRad - arrayModel[0].AngleAbsoluteInRad;
                if (i == 0)
                {
                    arrayModel.output[0].AngleForUnitInDeg = 0;

                    // A suspension bar at index 0 is placed from the next unit's connection point,
                    // so this branch needs at least two units.
                    if (ProductStore.IsSuspensionBarUnit(arrayModel.First))
                    {
                        SizeF lConnectionPoint =new SizeF();
                        bool lSpecialPointSet = false;
                        // A B18, B15 or B35 under a two-bar frame uses its special connection
                        // point, rotated by that unit's angle relative to the first. Otherwise
                        // that unit's rear X on y = 0 is rotated the same way.
                        if (GetConnectionPointIfSpecial(arrayModel[1], ref lConnectionPoint))
                        {
                            // Handles corner case for VTX B18/B15 
                            if (arrayModel[1].ProductId == "VTX_B18"
                                || arrayModel[1].ProductId == "VTX_B15"
                                || arrayModel[1].ProductId == "VTX_B35")
                            {
                                if (arrayModel.First.numBar == 2)
                                {
                                    geoData[0].B = PointRotate(new PointF(lConnectionPoint.Width, lConnectionPoint.Height),
                                        arrayModel[1].AngleAbsoluteInRad - arrayModel[0].AngleAbsoluteInRad);
                                    lSpecialPointSet = true;
                                }
                            }
                        }

                        if (!lSpecialPointSet)
                        {
                            geoData[0].B = PointRotate(new PointF(GetBottomRearConnectionPoint(arrayModel[1]).X,0),
                            arrayModel[1].AngleAbsoluteInRad - arrayModel[0].AngleAbsoluteInRad);
                        }
                        arrayModel.output[0].SetPosition(geoData[i].B);
                    }
                    else if (arrayModel.First.ProductId == "VTX_A12_AF" &&
                        ProductStore.GetUnitOrientation(arrayModel.First) == _Orientation.FRONT)
                    {
                        // A front-facing A12 AF keeps its rear connection point as O, puts A and B
                        // at the origin, and uses O as its output position.
                        GetBottomRearConnectionPoint(arrayModel[i], out geoData[0].O);
                        geoData[0].A = new PointF(0, 0);
                        geoData[0].B = new PointF(0, 0);

                        flag = true;
                        arrayModel.output[0].SetPosition(geoData[i].O);
                    }
                    else if (arrayModel.First.ProductId == "VTX_A6_MF" &&
                        ProductStore.GetFrameOrientation(arrayModel.First) == _Orientation.FRONT)
                    {
                        // The front-facing A6 MF and A8 MF are placed at their bottom connection
                        // point shifted by fixed X offsets, -0.2848 and -0.3586 respectively, and
                        // leave B at its default.
                        float xOffset = -0.2848f;
                        PointF lPoint = GetBottomConnectionPoint(arrayModel[i]) + new SizeF(xOffset, 0);
                        arrayModel.output[0].SetPosition(lPoint);
                    }
                    else if (arrayModel.First.ProductId == "VTX_A8_MF" &&
                        ProductStore.GetFrameOrientation(arrayModel.First) == _Orientation.FRONT)
                    {
                        float xOffset = -0.3586f;
                        PointF lPoint = GetBottomConnectionPoint(arrayModel[i]) + new SizeF(xOffset, 0);
                        arrayModel.output[0].SetPosition(lPoint);
                    }
                    else if (ProductStore.IsNoFrameUnit(arrayModel.First))
                    {
                        // Units without a frame start B at the origin.
                        geoData[0].B = new PointF(0, 0);
                    }
                    else
                    {
                        GetBottomRearConnectionPoint(arrayModel[i], out geoData[0].B);
                    }

                    
                }
                // Mechanical Adapter Unit's Front point connects with Rear Point of Suspension Bar
                else if (ProductStore.GetUnitOrientation(arrayModel.unitsInArray[i]) == _Orientation.FRONT)
                {
                    // When the previous output faces front, diff jumps by twice the previous
                    // unit's rear X along the rotated axis, and B uses the mirrored X of this
                    // unit's rear point. With a previous rear X of 0.1 at zero angle, diff lands
                    // 0.2 to the right of the previous H.
                    if (arrayModel.output[indexOfPreviousItem].Orientation == (int)_Orientation.FRONT)
                    {
                        GetBottomRearConnectionPoint(arrayModel[indexOfPreviousItem], out PointF pointBRear);
                        diff = new SizeF(geoData[indexOfPreviousItem].H) + new SizeF(PointRotate(new PointF(pointBRear.X * 2, 0), dAngleAbsFromFirst));

                        GetBottomRearConnectionPoint(arrayModel[i], out PointF pointB);
                        geoData[i].B = PointRotate(new PointF(-pointB.X, pointB.Y), dAngleAbsFromFirst) + diff;
                    }
                    else
                    {
                        diff = new SizeF(geoData[indexOfPreviousItem].H);
                    }
                    geoData[i].O = geoData[indexOfPreviousItem].H;

                    // A front-facing unit's output is marked rear, and the next unit's orientation
                    // test at the top of this branch reads that value.
                    arrayModel.output[i].Orientation = (int)_Orientation.REAR;
                }
                else if (ProductStore.GetUnitOrientation(arrayModel.unitsInArray[indexOfPreviousItem]) == _Orientation.FRONT &&
                    ProductStore.IsAcousticalUnit(arrayModel.unitsInArray[indexOfPreviousItem]))
                {
                    // After a front-facing acoustical unit, diff moves back by twice that unit's
                    // rear X, and B is this unit's rotated rear point plus diff.
                    GetBottomRearConnectionPoint(arrayModel[indexOfPreviousItem], out PointF lPointARear);
                    diff = new SizeF(geoData[indexOfPreviousItem].H) + new SizeF(PointRotate(new PointF(-lPointARear.X * 2, 0), dAngleAbsFromFirst));
                    geoData[i].B = PointRotate(GetBottomRearConnectionPoint(arrayModel[i]), dAngleAbsFromFirst) + diff;
}
                else if (flag)
                {
                    // The unit after a front-facing A12 AF first unit starts from the origin with
                    // no diff.
                    diff = new SizeF();
                    geoData[i].O = new PointF();
                    geoData[i].B = PointRotate(GetBottomRearConnectionPoint(arrayModel[i]), dAngleAbsFromFirst);
                    flag = false;
                }
                else
                {
                    diff = new SizeF(geoData[indexOfPreviousItem].H);
                    // A V20 takes its B from another unit's connection point: the DF pull unit or
                    // first non-subwoofer when it is last, and the unit after the DF pull or first
                    // non-subwoofer when it is the last acoustical box. Any other V20 uses the
                    // next unit. An IndexOfDFpull of -1 selects the first non-subwoofer.
                    if(arrayModel[i].ProductId == "VTX_V20")
                {
                        if(i == arrayModel.IndexOfLast)
                        {
                            indexOfCurrentItem = arrayModel.IndexOfDFpull == -1 ? arrayModel.IndexOfFirstNonSubWoofer : arrayModel.IndexOfDFpull;

                        } else if(i == arrayModel.IndexOfLastAcousticalBoxInArray)
                        {
                            indexOfCurrentItem = arrayModel.IndexOfDFpull == -1 ? arrayModel.IndexOfFirstNonSubWoofer : arrayModel.IndexOfDFpull + 1;
                        }
                        else
                        {
                            indexOfCurrentItem = i + 1;
                        }
                    }

                    
                    // O takes the previous H, so each unit hangs from the point where the previous
                    // one ended.
                    geoData[i].B = PointRotate(GetBottomRearConnectionPoint(arrayModel[indexOfCurrentItem]), dAngleAbsFromFirst) + diff;
                    geoData[i].O = geoData[indexOfPreviousItem].H;
                }

                // Calculate Compression Link and LH point only for Last Suspension Bar (as of now)
                if (i == arrayModel.IndexOfLast && arrayModel.PullBack &&
                    !ProductStore.IsAcousticalUnit(arrayModel.unitsInArray[i]))
                {
                    // An adapter at the end of a pulled-back array is rotated by the previous
                    // unit's angle relative to the first unit, converted with Deg2Rad(..., 4).
                    if (ProductStore.IsMechanicalAdapterUnit(arrayModel.unitsInArray[i]))
                    {
                        float lCompressionAngle = arrayModel[indexOfPreviousItem].AngleAbsolute -
                            arrayModel.First.AngleAbsolute;
                        
                        geoData[i].H = PointRotate(GetBottomConnectionPoint(arrayModel[i]),
                            MathHelper.Deg2Rad(lCompressionAngle,4)) + diff;
                        geoData[i].S = geoData[i].O + new SizeF(
                                                    GetCompressionLinkPoint(arrayModel[i]));

                        arrayModel.S = geoData[i].S;
                        arrayModel.output[i].SetPosition(geoData[i].H);
                        arrayModel.CompLink = geoData[i].O + new SizeF(
                                                                PointRotate(GetCompressionLinkPoint(arrayModel[i]),
                                                                MathHelper.Deg2Rad(lCompressionAngle, 4)));
                        PointF lCablePoint = GetCablePoint(arrayModel.First);
                        // compY holds the X difference and compX the Y difference between the
                        // cable point and the compression link, so the angle is atan of minus
                        // horizontal over vertical. A cable point (1, 3) and link (0, 1) give
                        // atan(-0.5), about -0.464 radians.
                        float compY = lCablePoint.X - arrayModel.CompLink.X;
                        float compX = lCablePoint.Y - arrayModel.CompLink.Y;
                        float lCompLinkAngle = (float)Math.Atan(-compY / compX);
                        // CompressionLH lies LHlength from CompLink, along (0, LHlength) rotated
                        // by that angle.
                        arrayModel.CompressionLH = PointRotate(new PointF(0, arrayModel.LHlength), lCompLinkAngle) + new SizeF(arrayModel.CompLink);


                    }
                    else if (arrayModel.unitsInArray[i].ProductId == "VTX_V20_PB" ||
                        arrayModel.unitsInArray[i].ProductId == "VTX_V25_PB")
                    {

                        // V20 and V25 pull-back units hang from the previous unit's B. H equals O,
                        // and G is O plus the rotated CoG.
                        geoData[i].O = geoData[indexOfPreviousItem].B;
                        geoData[i].H = geoData[i].O;
                        geoData[i].G = geoData[i].O + new SizeF(PointRotate(GetCoG(arrayModel[i]), dAngleAbsFromFirst));
                        // The S point kept in geoData sits 0.065 below G for V20 and 0.09 below
                        // for V25.
                        float shapeToCenterOfHangLoopyVal = arrayModel.unitsInArray[i].ProductId == "VTX_V20_PB"
                            ? -0.065f : -0.09f;
                        geoData[i].S = geoData[i].G + new SizeF(
                            new PointF(0, shapeToCenterOfHangLoopyVal));
                       
                        arrayModel.output[i].SetPosition(geoData[i].H);
                        // The unit's relative angle becomes the previous unit's angle relative to
                        // the first unit.
                        arrayModel[i].AngleRelative = arrayModel[indexOfPreviousItem].AngleAbsolute - arrayModel.First.AngleAbsolute;
                        
                       

                        arrayModel.S = geoData[i].S;

                        PointF lCoG = GetCoG(arrayModel[i]);
                        float lAngle = arrayModel[indexOfPreviousItem].AngleAbsolute - arrayModel.First.AngleAbsolute;
                        // arrayModel.S is overwritten here with O shifted by the CoG X, while
                        // geoData[i].S keeps the G-based point.
                        arrayModel.S = geoData[i].O + new SizeF(new PointF(lCoG.X, 0));

                        // CompLink uses the same CoG X offset rotated by the previous unit's
                        // relative angle. CompressionLH is computed only when IndexOfDFpull is -1.
                        arrayModel.CompLink = geoData[i].O +
                            new SizeF(PointRotate(new PointF(lCoG.X, 0), MathHelper.Deg2Rad(lAngle, 4)));

                        // To calculate LH for V20
                        if (arrayModel.IndexOfDFpull == -1)
                        {
                            PointF lCablePoint = GetCablePoint(arrayModel.First);
                            float compY = lCablePoint.X - arrayModel.CompLink.X;
                            float compX = lCablePoint.Y - arrayModel.CompLink.Y;

                            float LHAngle = (float)Math.Atan(-compY / compX);

                            arrayModel.CompressionLH = PointRotate(new PointF(0, arrayModel.LHlength), LHAngle)
                                                        + new SizeF(arrayModel.CompLink);
                           
                        }
                    }
                    else if (arrayModel.unitsInArray[i].ProductId == "VT_4889_SF")
                    {
                        // For VT_4889_SF, O is the previous H minus a rotated gap of twice the Y
                        // of the last unit's first suspension point. S is O plus the unrotated
                        // sixth suspension point, so at least six points are needed.
                        PointF[] lSusPoints = GetSuspensionPoints(arrayModel.Last);
                        PointF lPointGap = new PointF(0, (lSusPoints[0].Y) * 2);

                        geoData[i].O = geoData[indexOfPreviousItem].H - new SizeF(PointRotate(lPointGap, dAngleAbsFromFirst));
                        geoData[i].H = geoData[i].O;
                        geoData[i].G = geoData[i].O + new SizeF(PointRotate(GetCoG(arrayModel[i]), dAngleAbsFromFirst));
                        geoData[i].S = geoData[i].O + new SizeF(lSusPoints[5]);
                        arrayModel.S = geoData[i].S;
                        arrayModel.output[i].SetPosition(geoData[i].H);
                    }
                    else if (arrayModel.unitsInArray[i].ProductId == "VRX_AF"
                         || arrayModel.unitsInArray[i].ProductId == "VRX_AF_II"
                         || arrayModel.unitsInArray[i].ProductId == "VRX_SMAF")
                    {
                        PointF[] lSusPoints = GetSuspensionPoints(arrayModel.Last);
                        PointF lPointGap = new PointF(0, (lSusPoints[0].Y) * 2);
                        // VRX frames follow the VT_4889_SF layout but rotate the gap and CoG by an
                        // extra -7.5 degrees.
                        float lRad = (dAngleAbsFromFirst - MathHelper.Deg2Rad(7.5f, 4));
                        geoData[i].O = geoData[indexOfPreviousItem].H - new SizeF(PointRotate(lPointGap, lRad));
                        geoData[i].H = geoData[i].O;
                        geoData[i].G = geoData[i].O + new SizeF(PointRotate(GetCoG(arrayModel[i]), lRad));
                        geoData[i].S = geoData[i].O + new SizeF(lSusPoints[5]);
                        arrayModel.S = geoData[i].S;
                        arrayModel.output[i].SetPosition(geoData[i].H);
                    }
                    else
                    {
                        // Other pull-back units are placed by a fixed X shift from the previous B:
                        // -0.0301 for A8_SB, -0.0289 for A6_SB, -0.0333 for A12_SB, and 0
                        // otherwise.
                        float returnVal = 0;
                        if (arrayModel.unitsInArray[i].ProductId == "VTX_A8_SB")
                        {
                            returnVal = -0.0301f;
                            // Additional offset for Pull Back for Suspension Bar
                            if (arrayModel.unitsInArray[arrayModel.IndexOfLast - 1].ProductId == "VTX_B18")
                            {
                                SizeF rotatedPoint = new SizeF();
                                // When the unit before last is a B18, half the width of its
                                // pull-back point is added; a width of 0.1 makes returnVal -0.0301
                                // + 0.05 = 0.0199.
                                if (GetPullBackPointB18_B15(arrayModel[i - 1], ref rotatedPoint))
                                {
                                    returnVal += (rotatedPoint.Width / 2f);
                                }
                            }
                        }
                        else if (arrayModel.unitsInArray[i].ProductId == "VTX_A6_SB")
                        {
                            returnVal = -0.0289f;
                            if (arrayModel.unitsInArray[arrayModel.IndexOfLast - 1].ProductId == "VTX_B15")
                            {
                                SizeF rotatedPoint = new SizeF();

                                if (GetPullBackPointB18_B15(arrayModel[i - 1], ref rotatedPoint))
                                {
                                    returnVal += (rotatedPoint.Width / 2f);
                                }
                            }
                        }
                        else if (arrayModel.unitsInArray[i].ProductId == "VTX_A12_SB")
                        {
                            returnVal = -0.0333f;
                            if (arrayModel.unitsInArray[arrayModel.IndexOfLast - 1].ProductId == "VTX_B35")
                            {
                                SizeF rotatedPoint = new SizeF();

                                if (productStore.GetPullBackPointB35(arrayModel[i - 1].ProductId, ref rotatedPoint))
                                {
                                    // For an A12_SB under a B35, the pull-back width is added
                                    // minus the previous B's X, so the new B ends at X = width -
                                    // 0.0333.
                                    returnVal += (rotatedPoint.Width - geoData[indexOfPreviousItem].B.X);
                }
                            }
                        }

                        // O equals B, and the output position is B, so the unit sits exactly on
                        // the shifted point.
                        geoData[i].B = geoData[indexOfPreviousItem].B + new SizeF(returnVal, 0);
                        geoData[i].O = geoData[i].B;
                        arrayModel.output[i].SetPosition(geoData[i].B);
                        arrayModel.output[i].AngleForUnitInDeg = arrayModel[i].AngleAbsolute - arrayModel.First.AngleAbsolute;


                        // explicitly handling 35 lift motor here
                        if (arrayModel.unitsInArray[i].ProductId == "SRX_906LA_PB" ||
                            arrayModel.unitsInArray[i].ProductId == "SRX_910LA_PB" ||
                            arrayModel.unitsInArray[i].ProductId == "SRX_922_PB")
                        {
                            // For these lift-motor pull-back units, the array's S is B plus the
                            // last unit's PB point; other units in this branch leave arrayModel.S
                            // unchanged.
                            arrayModel.S = geoData[i].B + new SizeF(GetPBPoint(arrayModel.Last));
                        }
                    }
                }
                else if (ProductStore.IsMechanicalAdapterUnit(arrayModel.unitsInArray[i]))
                {
                    // An adapter not handled by the pull-back branch gets the same H, S, CompLink
                    // and CompressionLH computation, so it also overwrites the array's S, CompLink
                    // and CompressionLH.
                    float lCompressionAngle = arrayModel[indexOfPreviousItem].AngleAbsolute - arrayModel.First.AngleAbsolute;
                    geoData[i].H = PointRotate(GetBottomConnectionPoint(arrayModel[i]),
                        MathHelper.Deg2Rad(lCompressionAngle, 4)) + diff;
                    geoData[i].S = geoData[i].O + new SizeF(
                                                GetCompressionLinkPoint(arrayModel[i]));
                    arrayModel.S = geoData[i].S;
                    arrayModel.output[i].SetPosition(geoData[i].H);
                    arrayModel.CompLink = geoData[i].O + new SizeF(
                                                            PointRotate(GetCompressionLinkPoint(arrayModel[i]),
                                                            MathHelper.Deg2Rad(lCompressionAngle, 4)));
                    PointF lCablePoint = GetCablePoint(arrayModel.First);
                    float compY = lCablePoint.X - arrayModel.CompLink.X;
                    float compX = lCablePoint.Y - arrayModel.CompLink.Y;
                    float lCompLinkAngle = (float)Math.Atan(-compY / compX);
                    arrayModel.CompressionLH = PointRotate(new PointF(0, arrayModel.LHlength), lCompLinkAngle) + new SizeF(arrayModel.CompLink);
                }
                else
                {
                    // We found that the last one bracket with acoustical units need vertical 
                    // alignment properly for rendering purpose. 
                    geoData[i].H = PointRotate(GetBottomConnectionPoint(arrayModel[i]),
                                                            dAngleAbsFromFirst) + diff;
                    // The H just computed becomes the next unit's diff and O; the output angle is
                    // the unit's absolute angle minus the first unit's.
                    arrayModel.output[i].AngleForUnitInDeg = arrayModel[i].AngleAbsolute -
                                                            arrayModel.First.AngleAbsolute;
                }
            }

        }

#endregion

    }

}
