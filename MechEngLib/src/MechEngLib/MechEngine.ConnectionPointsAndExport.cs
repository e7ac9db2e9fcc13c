/*
 * Provides geometry lookups for rigging units (span, connection, pull-back, cable, tie and frame
 * offset points), mostly by handing off to one static ProductStore, and exports calculated arrays
 * to drawing files and to .xglc files. The drawing export reads its settings from JSON and loads
 * the converter. Then, for each array, it validates input, runs Calculate, optionally builds
 * suspension points from the frame's labeled points and the rigging angle labels, and turns the
 * array into a block. Blocks are saved as one file per group or as a single file. The .xglc export
 * walks ArrayModels beside ArraysInfo by position and collects failures per speaker system id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Drawing;
using MechEngLib;
using DORVOLIO;
using Newtonsoft.Json;


using System.Runtime.CompilerServices;
using Utilities;
namespace MechEngLib
{
    public partial class MechEngine
    {
        /// <summary>
        /// Per-array metadata: speaker system id and configuration, group and array names, and gain
        /// and delay values.
        /// </summary>
        private struct ArrayInfo
        {
            public string LoudSpeakerSystemId;
            public string Configuration;
            public string GroupName;
            public string ArrayName;
            public float Gain;
            public float Delay;
        }

        /// <summary>
        /// Static, so every MechEngine instance shares this one store for all product lookups in
        /// this class.
        /// </summary>
        static ProductStore productStore = new ProductStore();
        /// <summary>
        /// Needs exactly two elements and stores them ordered as (min, max), so {7, 3} becomes (3,
        /// 7); on null or any other length it returns false and leaves tuplePointSpan as it was.
        /// </summary>
        private bool ConvertSpanArrayToTuple(int[] pointSpan, ref Tuple<int, int> tuplePointSpan)
        {
            if (pointSpan == null || pointSpan.Length != 2)
            {
                return false;
            }
            else
            {
                tuplePointSpan = new Tuple<int, int>(pointSpan.Min(), pointSpan.Max());
                return true;
            }
        }
        /// <summary>
        /// These span getters return the store's raw int arrays; ConvertSpanArrayToTuple can turn a
        /// two-element result into an ordered tuple.
        /// </summary>
        private int[] GetFrontPointSpan(UnitModel unit)
        {
            return productStore.GetFrontPointSpan(unit);
        }
        private int[] GetRearPointSpan(UnitModel unit)
        {
            return productStore.GetRearPointSpan(unit);
        }
        private int[] GetFrontPointSpanPB(UnitModel unit)
        {
            return productStore.GetFrontPointSpanPB(unit);
        }
        /// <summary>
        /// Only mechanical frames carry a Y offset; every other unit gets 0, which keeps the
        /// quad-point X shifts in the export at zero.
        /// </summary>
        private float GetFrameYOffset(UnitModel unit)
        {
            float y = 0.0f;
            if (ProductStore.IsMechanicalFrame(unit))
            {
                y = ((MechanicalFrameUnit)(productStore[unit])).GetYOffset();
            }
            return y;
        }
        /// <summary>
        /// Casts without checking the unit type, so callers must pass a unit whose store entry is a
        /// MechanicalFrameUnit.
        /// </summary>
        private PointF GetConnectPoint(UnitModel unit)
        {
            return ((MechanicalFrameUnit)(productStore[unit])).m_compressionLinkPoint;
        }
        /// <summary>
        /// Units whose store entry is not an IPullBack get a default PointF at the origin.
        /// Suspension bars use their suspension point instead of a pull-back point.
        /// </summary>
        private PointF GetPBPoint(UnitModel unit)
        {
            PointF cPoint = new PointF();
            if (productStore[unit] is IPullBack)
            {
                if (ProductStore.IsSuspensionBarUnit(unit))
                {
                    // A suspension bar has a pull-back point only in the bottom position; any
                    // other position throws rather than returning a misleading point.
                    if (ProductStore.GetFramePosition(unit) != _Position.BOTTOM)
                    {
                        throw new ArgumentException("Pullback Points are not available when SB is not in the Bottom");
                    }
                    cPoint = ((MechanicalSuspensionBarUnit)(productStore[unit])).GetSuspensionPoint();
                }
                else
                {
                    cPoint = (((IPullBack)(productStore[unit])).GetPullBackPoint());
                }
            }
            return cPoint;
        }
        /// <summary>
        /// The offset stays a zero SizeF unless the accessory is a base plate; then it is looked up
        /// from the accessory and supporting product ids.
        /// </summary>
        private SizeF GetSupportingUnitOffset(UnitModel accessoryUnit, UnitModel supportingUnit)
        {
            SizeF point = new SizeF();
            if (ProductStore.IsBasePlate(accessoryUnit))
            {
                point = productStore.GetOffSet(accessoryUnit.ProductId, supportingUnit.ProductId);
            }
            return point;
        }

        /// <summary>
        /// A null config is passed to the store as 0; the store fills connectionPoint only when it
        /// reports true.
        /// </summary>
        private bool GetConnectionPointIfSpecial(UnitModel thisUnit, ref SizeF connectionPoint)
        {
            return productStore.GetConnectionPointIfSpecial(thisUnit.ProductId, thisUnit.config.GetValueOrDefault(0), ref connectionPoint);
        }
        private bool GetPullBackPointB18_B15(UnitModel thisUnit, ref SizeF pullbackPoint)
        {
            return productStore.GetPullBackPointB18_B15(thisUnit.ProductId, thisUnit.config.GetValueOrDefault(0), ref pullbackPoint);
        }
        /// <summary>
        /// Frame connection points are always queried with the fixed key "A". The four tie-point
        /// getters below always pass 0 as the config.
        /// </summary>
        private bool GetConnectionPointForFrame(UnitModel thisUnit, ref SizeF connectionPoint)
        {
            return productStore.GetConnectionPointForFrame(thisUnit.ProductId, "A", ref connectionPoint);
        }
        public bool GetTTpointFT(UnitModel thisUnit, ref PointF TTpointFT)
        {
            return productStore.GetTTpointFT(thisUnit.ProductId, 0, ref TTpointFT);
        }
        public bool GetTTpointFB(UnitModel thisUnit, ref PointF TTpointFB)
        {
            return productStore.GetTTpointFB(thisUnit.ProductId, 0, ref TTpointFB);
        }
        public bool GetTTpointRT(UnitModel thisUnit, ref PointF TTpointRT)
        {
            return productStore.GetTTpointRT(thisUnit.ProductId, 0, ref TTpointRT);
        }
        public bool GetTTpointRB(UnitModel thisUnit, ref PointF TTpointRB)
        {
            return productStore.GetTTpointRB(thisUnit.ProductId, 0, ref TTpointRB);
        }
        /// <summary>
        /// Both getters build the CablePoint afresh on each call, so asking for Point and then
        /// Limit does the lookup twice.
        /// </summary>
        private PointF GetCablePoint(UnitModel unit)
        {
            return GetCablePointInfo(unit).Point;
        }
        private float GetCablePointLimit(UnitModel unit)
        {
            return GetCablePointInfo(unit).Limit;
        }
        /// <summary>
        /// Non-frame units get a default CablePoint, so their point and limit are the struct or
        /// class defaults rather than an error.
        /// </summary>
        private CablePoint GetCablePointInfo(UnitModel unit)
        {
            if (ProductStore.IsMechanicalFrame(unit))
            {
                return ((MechanicalFrameUnit)(productStore[unit])).GetCablePointInfo();
            }
            return new CablePoint();
        }
        /// <summary>
        /// Returns the Acoustic Center that will be used as a reference while rendering
        /// </summary>
        /// <param name="Ind">Start at 0</param>
        /// <returns></returns>
        public PointF GetAcousticCenter(int Ind) { return geoData[Ind].L; }

        /// <summary>
        /// Exports the given arrays to drawing files as set in the export settings
        /// </summary>
        /// <param name="arrayIds"></param>
        /// <param name="isImperial"></param>
        /// <param name="dxfSettings"></param>
        public bool GetDXFDataForArray(List<UInt32> arrayIds, bool isImperial, string dxfSettings)
        {
            // status is only cleared by an exception in the per-group path; other failures return
            // false directly.
            bool status = true;
            DxfExportModel dxfData = JsonConvert.DeserializeObject<DxfExportModel>(dxfSettings);
            float scaleFactor = 1.0f;
            // Turns the numeric Unit code into the multiplier passed to Convert2Block; for example
            // code 3 gives 1000 and code 4 gives 100, and any code outside 0 to 4 falls back to 1.
            switch (dxfData.Data.Unit)
            {
                case 0:
                    scaleFactor = 39.37008f;
                    break;
                case 1:
                    scaleFactor = 3.28084f;
                    break;
                case 2:
                    scaleFactor = 1.0936133f;
                    break;
                case 3:
                    scaleFactor = 1000.0f;
                    break;
                case 4:
                    scaleFactor = 100.0f;
                    break;
                default:
                    scaleFactor = 1.0f;
                    break;
            }
            // The format is lowercased before the check, so "DXF" and "dxf" both choose file type
            // 1; any other format string chooses type 2 and is also used as the file extension.
            string format = dxfData.Data.Format.ToLower();
            int fileType = format == "dxf" ? 1 : 2;
            Obj2Dxf convertor = new Obj2Dxf();
            // If the converter library cannot be loaded, nothing is exported and false is returned
            // at once.
            if (!convertor.LoadDll(dxfData.Data.CreateLayersForAccessory))
            {
                return false;
            }
            // Per-group mode: groupNameList and IdsList are parallel lists, so the ids at
            // IdsList[i] belong to the group at groupNameList[i], with groups in the order they
            // first appear in arrayIds.
            if (!dxfData.Data.SingleFile)
            {
                List<string> groupNameList = new List<string>();
                List<List<UInt32>> IdsList = new List<List<uint>>();
                foreach (UInt32 id in arrayIds)
                {
                    ArrayModel arrayModel;

                    if (arrayDict.TryGetValue(id, out arrayModel))
                    {
                        string groupName = arrayModel.GroupName;
                        // A '/' in a group name would act as a directory separator in
                        // Path.Combine, so it is replaced with '_'. Two groups that differ only by
                        // '/' versus '_' therefore merge into one file.
                        if (arrayModel.GroupName.Contains('/'))
                        {
                            groupName = groupName.Replace('/', '_');
                        }
                        // Ids missing from arrayDict are skipped here, so an empty or all-unknown
                        // list creates no groups and no files, and the method returns true.
                        if (groupNameList.Count == 0)
                        {
                            groupNameList.Add(groupName);
                            List<UInt32> tempIds = new List<uint>();
                            tempIds.Add(arrayModel.ArrayId);
                            IdsList.Add(tempIds);
                        }
                        else
                        {
                            if (groupNameList.Contains(groupName))
                            {
                                int index = groupNameList.IndexOf(groupName);
                                IdsList[index].Add(arrayModel.ArrayId);
                            }
                            else
                            {
                                groupNameList.Add(groupName);
                                List<UInt32> tempIds = new List<uint>();
                                tempIds.Add(arrayModel.ArrayId);
                                IdsList.Add(tempIds);
                            }
                        }
                    }
                }
                try
                {
                    int groupIndex = 0;
                    foreach (string groupName in groupNameList)
                    {
                        // Block ids are reset for each group, because each group is written to its
                        // own file.
                        convertor.BlockIDsInit();
                        foreach (UInt32 id in IdsList[groupIndex++])
                        {
                            PointForOutput[] renderCablePoints = null; // array of Points for dxf
                            ArrayModel arrayModel;
                            // SetUserInput must run before Calculate, and Calculate before the
                            // suspension points are built, because the angle selectors are read
                            // from arrayModel.output, which the calculation fills.
                            if (arrayDict.TryGetValue(id, out arrayModel))
                            {
                                //Validate User Inputs
                                SetUserInput(ref arrayModel, bV20: true);

                                //perform calculation
                                Calculate(arrayModel, forPrintPDF: false);
                                // Suspension points are drawn only when the settings ask for them,
                                // the array is flown and its first unit is a mechanical frame;
                                // otherwise renderCablePoints stays null.
                                if (dxfData.Data.IncludeSuspensionPoints && arrayModel.IsFlown && ProductStore.GetEnumTypeFromClassType(productStore[arrayModel.First].GetType()) == _UnitType.MECHANICAL_FRAME)
                                {
                                    LabeledPointForOutput[] cableSuspensionLabeledPoints = getSuspensionPointsForFrameRendering(arrayModel.First);
                                    if (!MEConstants.IsMiniFrame(arrayModel.First.ProductId))
                                    {
                                        // Mini frames, and arrays without rigging angle labels,
                                        // are converted with no cable points.
                                        int[] angleSelectors = arrayModel.output.otherDetails.angleLabelsForRigging;
                                        if (angleSelectors != null)
                                        {
                                            // Quad-point mode outputs two points per selector, so
                                            // three selectors give a six-element array.
                                            if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                            {
                                                renderCablePoints = new PointForOutput[angleSelectors.Length * 2];
                                            }
                                            else
                                            {
                                                renderCablePoints = new PointForOutput[angleSelectors.Length];
                                            }
                                            float yOffset = GetFrameYOffset(arrayModel.First);
                                            for (int index = 0; index < angleSelectors.Length; index++)
                                            {
                                                int selector = angleSelectors[index];
                                                PointForOutput tPoint;
                                                // Selectors are 1-based. With 5 labeled points,
                                                // selector 1 picks index 4 when the frame is flipped
                                                // and index 0 otherwise.
                                                if (FlipForOrientation(arrayModel.First))
                                                {
                                                    tPoint = cableSuspensionLabeledPoints[cableSuspensionLabeledPoints.Length - selector];
                                                }
                                                else
                                                {
                                                    tPoint = cableSuspensionLabeledPoints[selector - 1];
                                                }
                                                // In quad mode, selector i fills slots 2i and 2i+1
                                                // with copies of the same point, shifted in X by
                                                // +yOffset and -yOffset, giving a symmetric pair.
                                                if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                                {
                                                    int offset = 2 * index;
                                                    renderCablePoints[offset] = new PointForOutput(tPoint);
                                                    renderCablePoints[offset].ShiftX(yOffset);
                                                    renderCablePoints[offset + 1] = new PointForOutput(tPoint);
                                                    renderCablePoints[offset + 1].ShiftX(-yOffset);
                                                }
                                                else
                                                {
                                                    renderCablePoints[index] = new PointForOutput(tPoint);
                                                }
                                            }

                                        }
                                    }
                                }

                                // A failed block conversion ends the whole export with false,
                                // before any file for this group is saved.
                                if (!convertor.Convert2Block(arrayModel, scaleFactor, dxfData, renderCablePoints))
                                {
                                    return false;
                                }
                            }
                        }

                        {
                            bool convertStatus = true;
                            // Files are named "<project> - <group>.<format>" in dxfData.Path; an
                            // empty project name becomes "Untitled Project".
                            if (dxfData.ProjectName == String.Empty)
                            {
                                convertStatus = convertor.Save2File(Path.Combine(dxfData.Path, "Untitled Project" + " - " + groupName + "." + format), fileType, dxfData.Data.Unit);
                            }
                            else
                            {
                                convertStatus = convertor.Save2File(Path.Combine(dxfData.Path, dxfData.ProjectName + " - " + groupName + "." + format), fileType, dxfData.Data.Unit);
                            }
                            // On a failed save the library is freed and the export stops. On
                            // success InitODA is called before the next group is built.
                            if (!convertStatus)
                            {
                                convertor.FreeDll();
                                return false;
                            }
                            else
                            {
                                convertor.InitODA();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception in the group loop ends the loop and makes the method return
                    // false.
                    status = false;
                }
                return status;
            }
            else
            {
                try
                {
                    // Single-file mode: every array is added as a block to the same converter and
                    // written once at the end.
                    foreach (UInt32 id in arrayIds)
                    {
                        PointForOutput[] renderCablePoints = null; // array of Points for dxf
                        ArrayModel arrayModel;
                        if (arrayDict.TryGetValue(id, out arrayModel))
                        {
                            //Validate User Inputs
                            SetUserInput(ref arrayModel, bV20: true);

                            //perform calculation
                            Calculate(arrayModel, forPrintPDF: false);

                            // Same suspension-point rules as the per-group path, but here only
                            // dual front-back and quad modes produce cable points.
                            if (dxfData.Data.IncludeSuspensionPoints && arrayModel.IsFlown && ProductStore.GetEnumTypeFromClassType(productStore[arrayModel.First].GetType()) == _UnitType.MECHANICAL_FRAME)
                            {
                                LabeledPointForOutput[] cableSuspensionLabeledPoints = getSuspensionPointsForFrameRendering(arrayModel.First);
                                if (!MEConstants.IsMiniFrame(arrayModel.First.ProductId))
                                {
                                    if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.DUAL_POINT_FRONT_BACK || arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                    {
                                        int[] angleSelectors = arrayModel.output.otherDetails.angleLabelsForRigging;
                                        if (angleSelectors != null)
                                        {
                                            if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                            {
                                                renderCablePoints = new PointForOutput[angleSelectors.Length * 2];
                                            }
                                            else
                                            {
                                                renderCablePoints = new PointForOutput[angleSelectors.Length];
                                            }
                                            float yOffset = GetFrameYOffset(arrayModel.First);
                                            for (int index = 0; index < angleSelectors.Length; index++)
                                            {
                                                int selector = angleSelectors[index];
                                                PointForOutput tPoint;
                                                if (FlipForOrientation(arrayModel.First))
                                                {
                                                    tPoint = cableSuspensionLabeledPoints[cableSuspensionLabeledPoints.Length - selector];
                                                }
                                                else
                                                {
                                                    tPoint = cableSuspensionLabeledPoints[selector - 1];
                                                }
                                                // For these frame ids, when the second unit is not a
                                                // subwoofer, the point's Y and Z are rotated by the
                                                // first non-subwoofer angle, converted to radians,
                                                // before any quad shifting.
                                                if (arrayModel.First.ProductId == "VRX_AF" ||
                                                    arrayModel.First.ProductId == "VRX_AF_II" ||
                                                    arrayModel.First.ProductId == "VRX_SMAF")
                                                {
                                                    if (!ProductStore.IsSubwoofer(arrayModel[1]))
                                                    {
                                                        float firstNonSWAngle = ProductStore.GetAngleForFirstNonSubWoofer(arrayModel.First.ProductId, arrayModel.IsFlown);
                                                        PointF pointForRotation = new PointF(tPoint.Y, tPoint.Z);
                                                        tPoint = new PointForOutput(PointRotate(pointForRotation, MathHelper.Deg2Rad(firstNonSWAngle, 4)));
                                                    }
                                                }
                                                if (arrayModel.First.suspensionPointsMode == _SuspensionPointsMode.QUAD_POINT)
                                                {
                                                    int offset = 2 * index;
                                                    renderCablePoints[offset] = new PointForOutput(tPoint);
                                                    renderCablePoints[offset].ShiftX(yOffset);
                                                    renderCablePoints[offset + 1] = new PointForOutput(tPoint);
                                                    renderCablePoints[offset + 1].ShiftX(-yOffset);
                                                }
                                                else
                                                {
                                                    renderCablePoints[index] = new PointForOutput(tPoint);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                            // The result of the block conversion is not checked here; the returned
                            // status comes only from the final save or an exception.
                            convertor.Convert2Block(arrayModel, scaleFactor, dxfData, renderCablePoints);
                        }
                    }

                    {
                        // The single file is named "<project> - Arrays.<format>", again using
                        // "Untitled Project" when the name is empty.
                        bool convertStatus = true;
                        if (dxfData.ProjectName == String.Empty)
                        {
                            convertStatus = convertor.Save2File(Path.Combine(dxfData.Path, "Untitled Project" + " - " + "Arrays." + format), fileType, dxfData.Data.Unit);
                        }
                        else
                        {
                            convertStatus = convertor.Save2File(Path.Combine(dxfData.Path, dxfData.ProjectName + " - " + "Arrays." + format), fileType, dxfData.Data.Unit);
                        }
                        // A failed save clears status, but the library is still freed below before
                        // returning.
                        if (!convertStatus)
                        {
                            status = false;
                        }
                    }
                }
                catch (Exception)
                {
                    // An exception frees the library before returning false, the same cleanup as
                    // the normal exit.
                    convertor.FreeDll();
                    return false;
                }
                convertor.FreeDll();
                return status;
            }
        }
        /// <summary>
        /// For exporting GLL data (.xglc) in batch mode
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="folderPath"></param>
        /// <param name="arrayIds"></param>
        /// <param name="isImperial"></param>
        /// <returns></returns>
        public Dictionary<string, List<string>> ExportEaseGllDataForArray(string projectName, string folderPath, List<UInt32> arrayIds, bool isImperial = false)
        {
            // Maps speaker system id to the configurations whose export failed; an empty
            // dictionary means every array was written.
            var FailedArrays = new Dictionary<string, List<string>>();
            string failedSkuId = string.Empty;
            string failedConfig = string.Empty;
            try
            {
                int cntr = 0;
                // ArrayModels is walked in step with ArraysInfo through cntr, so ArraysInfo[i]
                // must describe ArrayModels[i]. A shorter ArraysInfo throws and ends the loop.
                foreach (ArrayModel arrayModel in ArrayModels)
                {
                    // The id and configuration are captured before XGLC is built, so an exception
                    // during construction or writing is recorded against the array being
                    // processed.
                    failedSkuId = ArraysInfo[cntr].LoudSpeakerSystemId;
                    failedConfig = ArraysInfo[cntr].Configuration;
                    XGLC x = new XGLC(arrayModel, ArraysInfo[cntr].Gain, ArraysInfo[cntr].Delay);
                    string groupName = ArraysInfo[cntr].GroupName;
                    if (groupName.Contains('/'))
                    {
                        groupName = groupName.Replace('/', '_');
                    }
                    string arrayName = ArraysInfo[cntr].ArrayName;
                    if (arrayName.Contains('/'))
                    {
                        arrayName = arrayName.Replace('/', '_');
                    }
                    // Files are named "<project> - <group> - <array>.xglc", with '/' replaced in
                    // both names. A failed write is recorded and the loop moves on to the next
                    // array.
                    if (!x.WriteXglcFile(Path.Combine(folderPath, projectName + " - " + groupName + " - " + arrayName + ".xglc")))
                    {
                        if (!FailedArrays.ContainsKey(failedSkuId))
                        {
                            FailedArrays.Add(failedSkuId, new List<string>() { failedConfig });
                        }
                        else
                        {
                            FailedArrays[failedSkuId].Add(failedConfig);
                        }
                    }

                    cntr++;

                }
            }
            catch (Exception)
            {
                // An exception stops the loop, so only the current array is recorded as failed and
                // any later arrays are not attempted.
                if (!FailedArrays.ContainsKey(failedSkuId))
                {
                    FailedArrays.Add(failedSkuId, new List<string>() { failedConfig });
                }
                else
                {
                    FailedArrays[failedSkuId].Add(failedConfig);
                }
            }
            return FailedArrays;
        }
        /// <summary>
        /// Mixed ground stacks with a frame at unitIndex use ground limits: the extension bar count
        /// of the first unit picks MAX_BOX_GROUND for 0 bars and MAX_BOX_GROUND_EB for 1 or 2. Any
        /// other count returns 24.
        /// </summary>
        private int GetMaxNumberOfBoxes(ArrayModel arrayModel, int unitIndex)
        {
            if (arrayModel.IsMixedGroundStack && ProductStore.IsProductType(arrayModel[unitIndex], _UnitType.MECHANICAL_FRAME))
            {
                switch (ProductStore.GetExtensionBarCount(arrayModel.First))
                {
                    case 0:
                        return (int)(ProductStore.GetValueFor(arrayModel[unitIndex], "MAX_BOX_GROUND"));
                    case 1:
                    case 2:
                        return (int)(ProductStore.GetValueFor(arrayModel[unitIndex], "MAX_BOX_GROUND_EB"));
                    default:
                        return 24;
                }
            }
            else
            {
                // All other arrays read the general MAX_BOX value for the unit at unitIndex.
                return (int)(ProductStore.GetValueFor(arrayModel[unitIndex], "MAX_BOX"));
            }
        }
        /// <summary>
        /// Maps the runtime class of the unit's store entry to its _UnitType, the same check the
        /// export uses to detect mechanical frames.
        /// </summary>
        public _UnitType GetUnitType(UnitModel unit)
        {
            return ProductStore.GetEnumTypeFromClassType(productStore[unit].GetType());
        }




    }
}
