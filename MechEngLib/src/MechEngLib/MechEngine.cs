/*
 * Loads product definitions into the shared productStore, either from a JSON string or from five
 * encrypted files read in a fixed order, and parses array input into arrayDict, keyed by array id.
 * SetUpArrays must run before any rendering call: it rebuilds arrayDict and arrayIds, checks each
 * array's products and, through SetUserInput, fills every unit's relative and absolute angle with
 * separate rules for mixed ground stacks, flown, point-source and MELDAVEL arrays.
 * GetArrayRenderingData and GetMELDAVELArrayRenderingData then run Calculate for each array and
 * serialize its output. GetRenderingDataForArrayFrame and GetRiggingPointSpan describe the top
 * frame, its extension bars and their numbered suspension points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Newtonsoft.Json;
using Utilities;

namespace MechEngLib
{
    public partial class MechEngine
    {
        /// <summary>
        /// Names of the five product files. SetUpProducts(path) reads them in the order they are
        /// listed in _pmdList, so its result list follows that order.
        /// </summary>
        private const string PMDT_VTX_FILENAME = "PMD_VTX.json";
        private const string PMDT_POINT_FILENAME = "PMD_POINT.json";
        private const string PMDT_VRX_FILENAME = "PMD_VRX.json";
        private const string PMDT_SRX_FILENAME = "PMD_SRX.json";
        private const string PMDT_AE_FILENAME = "PMD_AE.json";
        private const string PMD_FOLDER_NAME = "PMD_Encrypted/";
        // This is used in ajax handling. The activity folder is three levels up from the runtime folder for ajax. So add a relative path

        private readonly List<string> _pmdList = new List<string>()
        {
            PMDT_VTX_FILENAME,
            PMDT_POINT_FILENAME,
            PMDT_VRX_FILENAME,
            PMDT_SRX_FILENAME,
            PMDT_AE_FILENAME
        };

        /// <summary>
        /// Holds the arrays from the last SetUpArrays call, keyed by array id. Every lookup by id
        /// in the rendering methods goes through this dictionary.
        /// </summary>
        private  Dictionary<uint, ArrayModel> arrayDict = new Dictionary<uint, ArrayModel>();
        private const string PATH_OF_ACTIVITY_FOLDER = "../../../";
        /// <summary>
        /// Adds one more level above the activity folder, so the full value is
        /// "../../../../PMD_Encrypted/".
        /// </summary>
        public const string PATH_OF_PMD_JSON_FOLDER = "../" + PATH_OF_ACTIVITY_FOLDER + PMD_FOLDER_NAME;
        private LoadData loadData = new LoadData();
        private GeometricData[] geoData;

        /// <summary>
        /// Starts as true.
        /// </summary>
        private bool isCoGWithin = true;

        private const string EB_EXTENSION_FOR_AF = "_EB";
        private const string EB_EXTENSION_FOR_AF_1 = "_EB_1";
        private readonly int DUAL_FRAME = 2;

        /// <summary>
        /// Ids of every array parsed by the last SetUpArrays call, in dictionary order. Arrays that
        /// failed validation are included too.
        /// </summary>
        public List<uint> arrayIds = new List<uint>();

        /// <summary>
        /// Obj2Dxf.m_ObjFilePath is set through the type name, so it is shared by all instances,
        /// and the most recently constructed engine's path replaces any earlier one.
        /// </summary>
        public MechEngine(string objFilePath)
        {
            Obj2Dxf.m_ObjFilePath = objFilePath;
        }
        
        /// <summary>
        /// Leaves Obj2Dxf.m_ObjFilePath as it was, unlike the public constructor.
        /// </summary>
        internal MechEngine()
        {
            
        }


        /// <summary>
        /// Loads one JSON product description. The UI PMD state is cleared before the load and read
        /// back after it, so pmdForCaller receives the result of this call only.
        /// </summary>
        public void SetUpProducts(string jsonInput, ref string pmdForCaller)
        {
            ProductFactory productFactory = new ProductFactory();
            productStore.ClearPMDForUI();
            productFactory.GetProducts(jsonInput, productStore);
            pmdForCaller = productStore.GetPMDForUI();
        }

        /// <summary>
        /// Reads each listed file from the given folder with Hasher.GetDecryptedFileContent, then
        /// loads it the same way as the string overload. The result holds one PMD string per file,
        /// in _pmdList order. Five files give five entries.
        /// </summary>
        public List<string> SetUpProducts(string path)
        {
            List<string> pmds = new List<string>(); 

            foreach (var eachfile in _pmdList)
            {
                // The second argument 1 is passed to the helper unchanged.
                string jsonInput = Hasher.GetDecryptedFileContent(Path.Combine(path, eachfile), 1);
                ProductFactory productFactory = new ProductFactory();
                // The UI PMD state is cleared for every file, so each string added below reflects
                // only the file just loaded.
                productStore.ClearPMDForUI();
                productFactory.GetProducts(jsonInput, productStore);
                string pmd = productStore.GetPMDForUI();
                pmds.Add(pmd);
            }

            return pmds;
        }

        private System.Drawing.PointF[] SuspPntsRot;

        private int PBind;

        private Point3D OffsetVal;
        /// <summary>
        /// Defaults to false. When it is true, GetRiggingPointSpan names the rear point after the
        /// last unit and gives it no span.
        /// </summary>
        private bool userWantsPullBackAsSuspension;
        private float XOffsetGS;
        private float YOffsetGS;
        private float DualSpan;
        private List<ArrayInfo> ArraysInfo;
        List<ArrayModel> ArrayModels;
        System.Drawing.PointF orangeDotCoordinates;
        private PointForOutput CompressionLinkEB;
        
        /// <summary>
        /// Fills the front and rear rigging spans for an array's first unit. If suspensionPoints is
        /// null, neither ref argument is touched and both keep the values the caller passed in.
        /// Names are built from the product id plus a suffix ending in "_1", so a frame id P
        /// becomes "P_1" or "P_EB_1".
        /// </summary>
        public void GetRiggingPointSpan(in ArrayModel arrayModel, ref RiggingPointSpan frontPoint, ref RiggingPointSpan rearPoint)
        {
            System.Drawing.PointF[] arraySupsensionPoints;

            if (arrayModel.suspensionPoints != null)
            {
                // Integrated frame and extension bar: both points carry the "_EB_1" name.
                if (ProductStore.IsAF_EB_Integrated(arrayModel.First.ProductId))
                {
                    frontPoint = new RiggingPointSpan(arrayModel.First.ProductId + EB_EXTENSION_FOR_AF_1, GetFrontPointSpan(arrayModel.First));
                    if (!arrayModel.PullBack)
                    {
                        rearPoint = new RiggingPointSpan( arrayModel.First.ProductId + EB_EXTENSION_FOR_AF_1, GetRearPointSpan(arrayModel.First));
                    }
                    else
                    {
                         // With a pull-back, the front span just set is replaced by a range from 1
                         // to the number of suspension points, and rearPoint is left as it was
                         // passed in. For example, six suspension points give span[0] = 1 and
                         // span[1] = 6.
                         arraySupsensionPoints = GetSuspensionPoints(arrayModel.First, null);
                         frontPoint.span[0] = 1;
                         frontPoint.span[1] = arraySupsensionPoints.Count();
                    }
                }
                else
                {
                    // Both names start as the plain id. A front-facing extension bar renames the
                    // front (EB) side to "P_EB", while any other bar orientation renames the frame
                    // side. With no bars, both stay "P".
                    var productFrame = arrayModel.First.ProductId;
                    var productEB = arrayModel.First.ProductId;
                    if (ProductStore.GetExtensionBarCount(arrayModel.First) > 0)
                    {
                        if (ProductStore.GetExternalBarOrientation(arrayModel.First) == _Orientation.FRONT)
                        {
                            productEB = productEB + EB_EXTENSION_FOR_AF;
                        }
                        else
                        {
                            productFrame = productFrame + EB_EXTENSION_FOR_AF;
                        }
                    }

                    var ebCount = ProductStore.GetExtensionBarCount(arrayModel.First);

                    // A pull-back with no extension bars uses the pull-back front span, except for
                    // ids containing the checked substring, which keep the normal front span.
                    if (arrayModel.PullBack && ebCount == 0)
                    {
                        if (arrayModel.First.ProductId.Contains("VRX"))
                        {
                            frontPoint = new RiggingPointSpan(productEB + "_1", GetFrontPointSpan(arrayModel.First));
                        }
                        else
                        {
                            frontPoint = new RiggingPointSpan(productEB + "_1", GetFrontPointSpanPB(arrayModel.First));
                        }
                    }
                    else
                    {
                        frontPoint = new RiggingPointSpan(productEB + "_1", GetFrontPointSpan(arrayModel.First));
                    }

                    // If last unit is not a pullback or its a flown compression and we want to show pullback spans for suspension
                    if (arrayModel.PullBack == false || arrayModel.IsFlownCompression)
                    {
                        if (userWantsPullBackAsSuspension)
                        {
                            // Force to show last product span in view. 
                            productFrame = arrayModel.Last.ProductId;
                            // The rear point is named after the last unit, with a null span.
                            rearPoint = new RiggingPointSpan(productFrame + "_1", null);
                        }
                        else
                        {
                            // Show the usual rear point span OR null
                            rearPoint = new RiggingPointSpan(productFrame + "_1", GetRearPointSpan(arrayModel.First));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns true only when the unit has the FLIP_LABELS label set and its connected frame or
        /// bar faces front. Label numbering in getSuspensionPointsForFrameRendering then counts
        /// down.
        /// </summary>
        private bool FlipForOrientation(UnitModel unit)
        {
            return ProductStore.IsLabelTrue(unit, "FLIP_LABELS") && ProductStore.GetConnectedFrameOrBarOrientation(unit) == _Orientation.FRONT;
        }

        /// <summary>
        /// Returns the frame description as JSON, or an empty string when the id is not in
        /// arrayDict, when a flown array's first unit is not a mechanical frame, or when the array
        /// is neither flown nor a mixed ground stack. Frame specs are added in this order: the
        /// frame, then extension bars, then any additional object.
        /// </summary>
        public string GetRenderingDataForArrayFrame(uint arrayId)
        {
            var renderedData = string.Empty;
            ArrayModel arrayModel;
            if (arrayDict.TryGetValue(arrayId, out arrayModel))
            {
                if (arrayModel.IsFlown)
                {
                    // Fill Suspension points if first unit is a mechanical
                    if (ProductStore.IsMechanicalFrame(arrayModel.First))
                    {
                        RiggingPointSpan frontPoint = null;
                        RiggingPointSpan rearPoint = null;

                        var productId = arrayModel.First.ProductId;

                        GetRiggingPointSpan(in arrayModel, ref frontPoint, ref rearPoint);
                        // Populate stuff related to F
                        var frameDetails = new ArrayFrameDetails(frontPoint, rearPoint);

                        // Do for f and if needed do for b
                        FrameSpecsForOutput frame = new FrameSpecsForOutput(productId);
                        // A value of zero from the store is replaced by the fixed 0.0101 default,
                        // so a frame radius is never serialized as 0.
                        frame.radius = ProductStore.GetValueFor(arrayModel.First, "HOLE_SIZE_FRAME");

                        if (frame.radius == 0.0f)
                        {
                            frame.radius = 0.0101f;
                        }

                        // Both spans stay null when there are no extension bars. Suspension points
                        // are then fetched with a null span and numbered from 1.
                        Tuple<int, int> frontSpan = null;
                        Tuple<int, int> rearSpan = null;

                        var EBCount = ProductStore.GetExtensionBarCount(arrayModel.First);
                        bool isAF_EB_Within = ProductStore.IsAF_EB_Integrated(arrayModel.First.ProductId);
                        
                        // For an integrated frame and bar, frame.points is never set here, so the
                        // frame spec carries no points.
                        if (!isAF_EB_Within)
                        {
                            if (EBCount > 0)
                            {
                                // For a front-facing bar, frontSpan gets the front span and
                                // rearSpan the rear span. For any other orientation the two are
                                // swapped, so the frame always draws from frontSpan and the bar
                                // from rearSpan.
                                if (ProductStore.GetExternalBarOrientation(arrayModel.First) == _Orientation.FRONT)
                                {
                                    GetFrontPointSpan(arrayModel.First, ref frontSpan);
                                    GetRearPointSpan(arrayModel.First, ref rearSpan);
                                }
                                else
                                {
                                    GetFrontPointSpan(arrayModel.First, ref rearSpan);
                                    GetRearPointSpan(arrayModel.First, ref frontSpan);
                                }
                            }

                            frame.points = getSuspensionPointsForFrameRendering(arrayModel.First, frontSpan);

                            if (EBCount > 1)
                            {
                                // With more than one extension bar, every frame point is shifted
                                // along X by the value GetFrameYOffset returns.
                                var offset = GetFrameYOffset(arrayModel.First);
                                for (int i = 0; i < frame.points.Length; i++)
                                {
                                    frame.points[i].ShiftX(offset);
                                }
                            }
                        }

                        frameDetails.AddFrameSpecs(frame);

                        // Do for ebs
                        if (EBCount > 0)
                        {
                            // The bar spec is named with the "_EB" suffix, takes its hole size
                            // from HOLE_SIZE_EB, and draws its points from rearSpan.
                            FrameSpecsForOutput frontFrame = new FrameSpecsForOutput(arrayModel.First.ProductId + EB_EXTENSION_FOR_AF);
                            frontFrame.radius = ProductStore.GetValueFor(arrayModel.First, "HOLE_SIZE_EB");
                            frontFrame.points = getSuspensionPointsForFrameRendering(arrayModel.First, rearSpan);

                            frameDetails.AddFrameSpecs(frontFrame);
                            if (EBCount > 1)
                            {
                                // This is always frame. 
                                FrameSpecsForOutput extraFrame = new FrameSpecsForOutput(arrayModel.First.ProductId + EB_EXTENSION_FOR_AF);
                                extraFrame.radius = frontFrame.radius;
                                extraFrame.points = null;

                                if (arrayModel.First.config == 31)
                                {
                                    ConvertSpanArrayToTuple(new int[] { 12, 13}, ref rearSpan);
                                    extraFrame.points = getSuspensionPointsForFrameRendering(arrayModel.First, rearSpan);
                                }
                                frameDetails.AddFrameSpecs(extraFrame);
                            }
                        }

                        // Any additional object is added last, as a spec with only a name.
                        if (ProductStore.IsLabelTrue(arrayModel.First, MEConstants.HAS_ADDITIONAL_OBJ))
                        {
                            var additionalObjName = GetAdditionalObjIfAny(arrayModel.First);
                            frameDetails.AddFrameSpecs(new FrameSpecsForOutput(additionalObjName));
                        }

                        renderedData = JsonConvert.SerializeObject(frameDetails);
                    }
                }
                else if (arrayModel.IsMixedGroundStack)
                {
                    var frameDetails = new ArrayFrameDetails();
                    // Walks from one box step before the first non-subwoofer back toward
                    // IndexOfFirst. The step comes from TraverseOneBox(0) and is subtracted each
                    // turn, and the loop ends once the index leaves that range.
                    for (int i = arrayModel.IndexOfFirstNonSubWoofer - arrayModel.TraverseOneBox(0);
                            MathHelper.IsWithin(i, arrayModel.IndexOfFirst, arrayModel.IndexOfFirstNonSubWoofer);
                            i -= arrayModel.TraverseOneBox(0))
                    {
                        ref var unit = ref arrayModel.unitsInArray[i];
                        // Only the first unit whose product type should show in the ground-stack
                        // frame view is used. Every path inside this block ends with break.
                        if(MEConstants.ShouldShowUpInGroundStackForFrameView(ProductStore.GetEnumTypeFromClassType(productStore[unit].GetType())))
                        {
                            frameDetails.AddFrameSpecs(new FrameSpecsForOutput(unit.ProductId));

                            if (ProductStore.IsLabelTrue(unit, MEConstants.HAS_ADDITIONAL_OBJ))
                            {
                                // When the unit has an additional object, the loop stops right
                                // after adding it, so no extension bar spec is added for that
                                // unit.
                                var objName = GetAdditionalObjIfAny(unit);
                                frameDetails.AddFrameSpecs(new FrameSpecsForOutput(objName));
                                break;
                            }

                            // An extension bar spec is added only for a dual-mode id that is not
                            // an integrated frame and bar and that has at least one bar.
                            if (!ProductStore.IsAF_EB_Integrated(unit.ProductId) 
                                && MEConstants.DUAL_MODE.Contains(unit.ProductId) 
                                && ProductStore.GetExtensionBarCount(unit) > 0)
                            {
                                frameDetails.AddFrameSpecs(new FrameSpecsForOutput(unit.ProductId + EB_EXTENSION_FOR_AF));
                            }
                            break;
                        }
                    }
                    renderedData = JsonConvert.SerializeObject(frameDetails);
                }
            }

            return renderedData;
        }

        /// <summary>
        /// Builds numbered labels for a unit's suspension points. When flipped, the labels count
        /// down from the point count, so four points give "4","3","2","1", and the span's start is
        /// ignored. Otherwise they count up from frameSpan.Item1, or from 1 when no span is given.
        /// For example, span (3,5) with three points gives "3","4","5".
        /// </summary>
        private LabeledPointForOutput[] getSuspensionPointsForFrameRendering(UnitModel unit, Tuple<int, int> frameSpan = null)
        {
            int pointNumber = 1;
            LabeledPointForOutput[] points = null;
            if (FlipForOrientation(unit))
            {
                var suspensionPoints = GetSuspensionPoints(unit, frameSpan);
                pointNumber = suspensionPoints.Length;
                // The post-decrement runs once per point in Select order, so the first point gets
                // the full count.
                points = suspensionPoints.Select(eachItem => new LabeledPointForOutput((pointNumber--).ToString(), eachItem)).ToArray();
            }
            else
            {
                if (frameSpan != null)
                {
                    pointNumber = frameSpan.Item1;
                }
                points = GetSuspensionPoints(unit, frameSpan).Select(eachItem => new LabeledPointForOutput((pointNumber++).ToString(), eachItem)).ToArray();
            }
            return points;
        }


        /// <summary>
        /// Builds one output entry for every array in arrayDict whose Calculate call returns true,
        /// and serializes them as a JSON list. Arrays that fail are left out without any error. An
        /// empty dictionary gives an empty JSON list.
        /// </summary>
        public string GetMELDAVELArrayRenderingData(bool forPrintPDF = false)
        {
            var arrayList = new List<ArrayOutput>(arrayDict.Count);
            foreach (var eachArrayId in arrayDict.Keys)
            {
                ArrayModel arrayModel;
                // The key comes from the same dictionary, so this lookup always finds the array.
                if (arrayDict.TryGetValue(eachArrayId, out arrayModel))
                {
                    if (Calculate(eachArrayId, forPrintPDF))
                    {
                        // FetchOutputData runs only after Calculate succeeds, so the output is
                        // filled from the computed state.
                        arrayModel.output.FetchOutputData(in arrayModel);
                        arrayList.Add(arrayModel.output);
                    }
                }
            }

            return JsonConvert.SerializeObject(arrayList);
        }

        /// <summary>
        /// Returns the serialized output for one array, or an empty string when the id is unknown
        /// or Calculate returns false.
        /// </summary>
        public string GetArrayRenderingData(uint arrayId, bool forPrintPDF = false)
        {
            var renderedData = string.Empty;
            ArrayModel arrayModel;
            if (arrayDict.TryGetValue(arrayId, out arrayModel))
            {
                if (Calculate(arrayId, forPrintPDF))
                {
                    arrayModel.output.FetchOutputData(in arrayModel);
                    renderedData = JsonConvert.SerializeObject(arrayModel.output);
                }
            }
            return renderedData;
        }

        /// <summary>
        /// Same as SetUpArrays: every array already stored is dropped, not only the one being set
        /// up.
        /// </summary>
        public bool SetUpArray(string jsonInput,ref string ErrorMessageIfAny)
        {
            return SetUpArrays(jsonInput, ref ErrorMessageIfAny);
        }

        

        /// <summary>
        /// Delegates to SetUpArrays with no MELDAVEL-specific handling. The MELDAVEL angle rule is
        /// chosen inside SetUserInput.
        /// </summary>
        public bool SetUpMELDAVELArray(string jsonInput, ref string ErrorMessageIfAny)
        {
            return SetUpArrays(jsonInput, ref ErrorMessageIfAny);
        }

        /// <summary>
        /// Replaces all stored arrays with those parsed from jsonInput and validates each one.
        /// Returns false if any array fails, but keeps every array, valid or not, in arrayDict and
        /// arrayIds.
        /// </summary>
        public bool SetUpArrays(string jsonInput, ref string ErrorMessageIfAny)
        {
            var retVal = true;
            // Both collections are cleared first, so arrays from an earlier call never mix with
            // the new ones.
            arrayDict.Clear();
            arrayIds.Clear();

            ArrayModel.GetArrays(jsonInput, ref arrayDict);

            foreach (var resultingArray in arrayDict.Keys)
            {
                var arrayElement = arrayDict[resultingArray];
                var isValid = SetUserInput(ref arrayElement);
                if (!isValid)
                {
                    // Messages are appended to whatever the caller passed in. Several failing
                    // arrays are joined with no separator, each message starting with its array
                    // id.
                    ErrorMessageIfAny += "Array Id : " + arrayElement.ArrayId.ToString() + " - "+ arrayElement.ErrorMessage; // Extend this for arrays
                    retVal = false;
                }
                arrayIds.Add(arrayElement.ArrayId);
            }
            return retVal;
        }

        /// <summary>
        /// Checks the array type and its products, then sets AngleRelative and AngleAbsolute on
        /// every unit according to the array kind. Returns false without touching any angle when a
        /// product or the type fails. bV20 only gates the flown label-shifting step further down.
        /// </summary>
        public bool SetUserInput(ref ArrayModel arrayMdl, bool bV20 = true)
        {
            var isDataSetupValid = true;

            // Unknown and NumOfEnums are both rejected, so only the values strictly between them
            // go on.
            if (arrayMdl.arrayType <= CommonSgfEnums.ArrayType.Unknown || arrayMdl.arrayType >= CommonSgfEnums.ArrayType.NumOfEnums)
            {
                arrayMdl.ErrorMessage = "Unknown Array/Cluster type";
                return false; // Return Early. Do not set up the array
            }
            // Holds ids already seen on earlier units, so each distinct product is checked against
            // the store once.
            var productCheck = new HashSet<string>();

            foreach (var element in arrayMdl.unitsInArray)
            {

                // The generic pull-back id is rewritten to one of two variants. The choice depends
                // only on whether the checked id appeared on an earlier unit, so a matching unit
                // placed after the pull-back does not count.
                if (element.ProductId == "SRX_900LA_PB")
                {
                    if (productCheck.Contains("SRX_910LA"))
                    {
                        element.ProductId = "SRX_910LA_PB";
                    }
                    else
                    {
                        element.ProductId = "SRX_906LA_PB";
                    }
                }

                if (!productCheck.Contains(element.ProductId))
                {
                    // set up props
                    if (!productStore.HasProductInfo(element, ref arrayMdl.ErrorMessage))
                    {
                        isDataSetupValid = false;
                    }
                    productCheck.Add(element.ProductId);
                }
            }



            if (isDataSetupValid)
            {
                // The mixed ground stack check comes before IsFlown, so an array that reports both
                // is handled as a ground stack.
                if (arrayMdl.IsMixedGroundStack)
                {
                    // Calculate ground stack angles 

                    if (ProductStore.IsProductType(arrayMdl.First, _UnitType.MECHANICAL_BASEPLATE) || ProductStore.IsProductType(arrayMdl.First, _UnitType.MECHANICAL_GROUND))
                    {
                        // Special logic for Base Plates in which if base is 0, first box will has 0 angles
                        for (int count = arrayMdl.TraverseOneBox(arrayMdl.IndexOfFirst); count >= 0; count += arrayMdl.TraverseOneBox(0))
                        {
                            arrayMdl.unitsInArray[count].AngleRelative = arrayMdl.unitsInArray[count+1].AngleLabel;
                            arrayMdl.unitsInArray[count].AngleAbsolute = arrayMdl.unitsInArray[count+1].AngleAbsolute + arrayMdl.unitsInArray[count].AngleRelative;
                        }
                    }
                    else if (ProductStore.IsProductType(arrayMdl.First, _UnitType.MECHANICAL_FRAME))
                    {
                        if (arrayMdl.unitsInArray[0].ProductId == MEConstants.VTX_V20)
                        {
                            // The first unit takes its own label. The next box is then given
                            // relative 0 and copies the absolute angle of the unit above it.
                            arrayMdl.First.AngleRelative = arrayMdl.First.AngleLabel;
                            arrayMdl.First.AngleAbsolute = arrayMdl.First.AngleRelative;
                            // Special seutp for V2 frame
                            int indexToCheckForPointsFirstNonSubWoofer = arrayMdl.TraverseOneBox(arrayMdl.IndexOfFirst);
                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = 0;
                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer + 1].AngleAbsolute;

                            indexToCheckForPointsFirstNonSubWoofer = arrayMdl.TraverseOneBox(indexToCheckForPointsFirstNonSubWoofer);
                            if (indexToCheckForPointsFirstNonSubWoofer >= 0)
                            {
                                // Both indexes start equal and move by the same step, so each
                                // unit's relative angle comes from the label of the unit one index
                                // above it.
                                int indexToTakeAngleFrom = indexToCheckForPointsFirstNonSubWoofer; 
                                for (; indexToCheckForPointsFirstNonSubWoofer >= 0; indexToCheckForPointsFirstNonSubWoofer += (arrayMdl.TraverseOneBox(0)),
                                    indexToTakeAngleFrom += arrayMdl.TraverseOneBox(0))
                                {
                                    arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = arrayMdl.unitsInArray[indexToTakeAngleFrom+1].AngleLabel;
                                    arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer + 1].AngleAbsolute + arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative;
                                }
                            }
                        }
                        else if (arrayMdl.unitsInArray[0].ProductId == "VRX_928LA" || arrayMdl.unitsInArray[0].ProductId == "VRX_932LA-1" || arrayMdl.unitsInArray[0].ProductId == "VRX_932LAP")
                        {
                            // For the three listed ids, the first non-subwoofer gets the
                            // per-product angle a, and every lower index gets a relative angle of
                            // 2a added onto the unit above it. For example, a = 1.5 gives
                            // absolutes 1.5, 4.5, 7.5 going down.
                            int indexToCheckForPointsFirstNonSubWoofer = arrayMdl.IndexOfFirstNonSubWoofer;
                            float firstNonSubWooferAngle = ProductStore.GetAngleForFirstNonSubWoofer(arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].ProductId, arrayMdl.IsFlown);
                            float nextAngles = firstNonSubWooferAngle * 2;
                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = firstNonSubWooferAngle;
                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = firstNonSubWooferAngle;
                            // Do it for other boxes. down below
                            if (indexToCheckForPointsFirstNonSubWoofer > 0)
                            {
                                for (int deploymentArrayCount = indexToCheckForPointsFirstNonSubWoofer - 1; deploymentArrayCount >= 0; deploymentArrayCount--)
                                {
                                    arrayMdl.unitsInArray[deploymentArrayCount].AngleAbsolute = arrayMdl.unitsInArray[deploymentArrayCount + 1].AngleAbsolute + nextAngles;
                                    arrayMdl.unitsInArray[deploymentArrayCount].AngleRelative = nextAngles;
                                }
                            }
                        }
                        else
                        {
                            // The first unit and the next box both get relative 0 and the first
                            // unit's label as their absolute angle. Later boxes add their own
                            // label onto the absolute angle of the unit above them.
                            int indexToCheckForPointsFirstNonSubWoofer = arrayMdl.IndexOfFirst;
                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = 0;
                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleLabel;

                            indexToCheckForPointsFirstNonSubWoofer = arrayMdl.TraverseOneBox(arrayMdl.IndexOfFirst);


                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = 0;
                            arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[arrayMdl.IndexOfFirst].AngleLabel;

                            indexToCheckForPointsFirstNonSubWoofer = arrayMdl.TraverseOneBox(indexToCheckForPointsFirstNonSubWoofer);

                            
                            if (indexToCheckForPointsFirstNonSubWoofer >= 0)
                            {
                                for (int startAfterSecondNonSubWooferIndex = indexToCheckForPointsFirstNonSubWoofer; startAfterSecondNonSubWooferIndex >= 0; startAfterSecondNonSubWooferIndex += (arrayMdl.TraverseOneBox(0)))
                                {
                                    
                                    arrayMdl.unitsInArray[startAfterSecondNonSubWooferIndex].AngleRelative = arrayMdl.unitsInArray[startAfterSecondNonSubWooferIndex].AngleLabel;
                                    arrayMdl.unitsInArray[startAfterSecondNonSubWooferIndex].AngleAbsolute = arrayMdl.unitsInArray[startAfterSecondNonSubWooferIndex + 1].AngleAbsolute + arrayMdl.unitsInArray[startAfterSecondNonSubWooferIndex ].AngleRelative;
                                }
                            }


                        }
                    }
                    else if (arrayMdl.unitsInArray[0].ProductId == MEConstants.VTX_V20)
                    {
                        arrayMdl.First.AngleRelative = arrayMdl.First.AngleLabel;
                        arrayMdl.First.AngleAbsolute = arrayMdl.First.AngleRelative;
                        // Special seutp for V2 frame
                        int indexToCheckForPointsFirstNonSubWoofer = arrayMdl.TraverseOneBox(arrayMdl.IndexOfFirst);
                        arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = 0;
                        arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer + 1].AngleAbsolute;

                        indexToCheckForPointsFirstNonSubWoofer = arrayMdl.TraverseOneBox(indexToCheckForPointsFirstNonSubWoofer);
                        // Here the loop is entered for any index of 0 or above, as in the
                        // mixed-stack branch.
                        if (indexToCheckForPointsFirstNonSubWoofer >= 0)
                        {
                            int indexToTakeAngleFrom = indexToCheckForPointsFirstNonSubWoofer;
                            for (; indexToCheckForPointsFirstNonSubWoofer >= 0; indexToCheckForPointsFirstNonSubWoofer +=(arrayMdl.TraverseOneBox(0)),
                                indexToTakeAngleFrom += arrayMdl.TraverseOneBox(0))
                            {
                                arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = arrayMdl.unitsInArray[indexToTakeAngleFrom + 1].AngleLabel;
                                arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer + 1].AngleAbsolute + arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative;
                            }
                        }
                    }else if (arrayMdl.unitsInArray[0].ProductId == "VRX_928LA" || arrayMdl.unitsInArray[0].ProductId == "VRX_932LA-1" || arrayMdl.unitsInArray[0].ProductId == "VRX_932LAP")
                    {
                        int indexToCheckForPointsFirstNonSubWoofer = arrayMdl.IndexOfFirstNonSubWoofer;
                        float firstNonSubWooferAngle = ProductStore.GetAngleForFirstNonSubWoofer(arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].ProductId, arrayMdl.IsFlown);
                        float nextAngles = firstNonSubWooferAngle *2;
                        arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = firstNonSubWooferAngle;
                        arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = firstNonSubWooferAngle;
                        // Do it for other boxes. down below
                        if (indexToCheckForPointsFirstNonSubWoofer > 0)
                        {
                            for (int deploymentArrayCount = indexToCheckForPointsFirstNonSubWoofer - 1;  deploymentArrayCount >= 0; deploymentArrayCount--)
                            {
                                arrayMdl.unitsInArray[deploymentArrayCount].AngleAbsolute = arrayMdl.unitsInArray[deploymentArrayCount+1].AngleAbsolute + nextAngles;
                                arrayMdl.unitsInArray[deploymentArrayCount].AngleRelative = nextAngles;
                            }
                        }
                    }
                    else
                    {
                        // The basic ground stack keeps a separate index, indexToTakeAngleFrom, for
                        // the unit whose label is read.
                        arrayMdl.First.AngleRelative = arrayMdl.First.AngleLabel;
                        arrayMdl.First.AngleAbsolute = arrayMdl.First.AngleRelative;
                        // Handle Basic Ground stack and anything other than a VTXV20 at the bottom
                        int indexToCheckForPointsFirstNonSubWoofer = arrayMdl.TraverseOneBox(arrayMdl.IndexOfFirst);
                        int indexToTakeAngleFrom = indexToCheckForPointsFirstNonSubWoofer;
                        for (; indexToCheckForPointsFirstNonSubWoofer >= 0; indexToCheckForPointsFirstNonSubWoofer += (arrayMdl.TraverseOneBox(0)))
                        {
                            // When the label source is a base plate, the write moves one index
                            // lower and chains onto the absolute angle two above that slot,
                            // skipping one unit. The decrement stays in the loop variable, so
                            // every later write is also shifted down by one.
                            if (ProductStore.IsProductType(arrayMdl[indexToTakeAngleFrom], _UnitType.MECHANICAL_BASEPLATE))
                            {
                                indexToCheckForPointsFirstNonSubWoofer--;
                                arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = arrayMdl.unitsInArray[indexToTakeAngleFrom].AngleLabel;
                                arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer + 2].AngleAbsolute + arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative;
                            }
                            else
                            {
                                arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative = arrayMdl.unitsInArray[indexToTakeAngleFrom].AngleLabel;
                                arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleAbsolute = arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer + 1].AngleAbsolute + arrayMdl.unitsInArray[indexToCheckForPointsFirstNonSubWoofer].AngleRelative;
                            }

                            // The source index moves after the write, so the label always comes
                            // from the unit the loop was on before this step.
                            indexToTakeAngleFrom += (arrayMdl.TraverseOneBox(0));

                        }
                    }

                }
                else if (arrayMdl.IsFlown)
                {

                    // A first label at or above SB_AngleLabelForMESuggestion is treated as no
                    // angle at all, giving relative 0.
                    if (arrayMdl.First.AngleLabel >= LoudSpeakerConstants.SB_AngleLabelForMESuggestion)
                        arrayMdl.First.AngleRelative = 0;
                    else
                        arrayMdl.First.AngleRelative = arrayMdl.First.AngleLabel;

                    arrayMdl.First.AngleAbsolute = arrayMdl.First.AngleRelative;

                    //Second box angle relative will always be 0
                    arrayMdl.unitsInArray[1].AngleRelative = 0;
                    arrayMdl.unitsInArray[1].AngleAbsolute = arrayMdl.unitsInArray[0].AngleAbsolute;

                    if (arrayMdl.NumberOfObjects > 1)
                    {
                        // Look for angles other than first and second
                        for (int angleCounting = 2; angleCounting < arrayMdl.NumberOfObjects; angleCounting++)
                        {
                            // Units before the first non-subwoofer get relative 0, except the one
                            // id that keeps its own label.
                            if (arrayMdl.IndexOfFirstNonSubWoofer > angleCounting)
                            {
                                if (arrayMdl.unitsInArray[angleCounting].ProductId == "VTX_S28")
                                {
                                    arrayMdl.unitsInArray[angleCounting].AngleRelative = arrayMdl.unitsInArray[angleCounting].AngleLabel;
                                }
                                else
                                {
                                    arrayMdl.unitsInArray[angleCounting].AngleRelative = 0;
                                }
                            }
                            else
                            {
                                arrayMdl.unitsInArray[angleCounting].AngleRelative = arrayMdl.unitsInArray[angleCounting].AngleLabel;

                                // All Subwoofer boxes need to be considered
                                if (arrayMdl.IndexOfFirstNonSubWoofer == angleCounting)
                                {
                                    // The first non-subwoofer normally keeps its label. It is set
                                    // to 0 for the four listed ids, and to the per-product angle
                                    // for the three other ids.
                                    if (arrayMdl[angleCounting].ProductId == MEConstants.VTX_A6 || arrayMdl[angleCounting].ProductId == MEConstants.VTX_A8 || arrayMdl[angleCounting].ProductId == MEConstants.VTX_A12 || arrayMdl[angleCounting].ProductId == MEConstants.VTX_A12W)
                                    {
                                        // consider this as first non subwoofer SP 
                                        arrayMdl.unitsInArray[angleCounting].AngleRelative = 0;
                                    }
                                    else if (arrayMdl[angleCounting].ProductId == "VRX_928LA" || arrayMdl[angleCounting].ProductId == "VRX_932LA-1" || arrayMdl[angleCounting].ProductId == "VRX_932LAP")
                                    {
                                        arrayMdl.unitsInArray[angleCounting].AngleRelative = ProductStore.GetAngleForFirstNonSubWoofer(arrayMdl.unitsInArray[angleCounting].ProductId, arrayMdl.IsFlown);
                                    }
                                }
                                else if (arrayMdl[angleCounting].ProductId == "VRX_928LA" || arrayMdl[angleCounting].ProductId == "VRX_932LA-1" || arrayMdl[angleCounting].ProductId == "VRX_932LAP")
                                {
                                    // For the three ids after the first non-subwoofer, the
                                    // relative angle is twice the per-product angle, and the label
                                    // is ignored.
                                    arrayMdl.unitsInArray[angleCounting].AngleRelative = ProductStore.GetAngleForFirstNonSubWoofer(arrayMdl.unitsInArray[angleCounting].ProductId, arrayMdl.IsFlown) * 2;
                                }

                            }

                            // Flown angles are subtracted, unlike the ground-stack sums. For
                            // example, a previous absolute of -2 with relative 3 gives -5.
                            arrayMdl.unitsInArray[angleCounting].AngleAbsolute = arrayMdl.unitsInArray[angleCounting - 1].AngleAbsolute - arrayMdl.unitsInArray[angleCounting].AngleRelative;
                        }

                        // A trailing pull-back or adapter is excluded from the label shift below.
                        var lastIndex = arrayMdl.unitsInArray.Length - 1;
                        var type = ProductStore.GetUnitType(arrayMdl.Last);
                        if (type == _UnitType.MECHANICAL_PULLBACK || type == _UnitType.MECHANICAL_ADAPTER)
                        {
                            lastIndex--;
                        }

                        // Special Logic
                        if (arrayMdl.unitsInArray[arrayMdl.unitsInArray.Length - 2].ProductId == MEConstants.VTX_V20 && bV20)
                        {
                            // Starts at the first non-subwoofer, never below index 1, then moves
                            // just past the last adapter found before lastIndex.
                            int indexWithFirstMechanicalFrame = arrayMdl.IndexOfFirstNonSubWoofer;
                            if (indexWithFirstMechanicalFrame == 0)
                                indexWithFirstMechanicalFrame++;

                            for (int eachIndex = indexWithFirstMechanicalFrame; eachIndex < lastIndex; eachIndex++)
                            {
                                type = ProductStore.GetUnitType(arrayMdl[eachIndex]);
                                if (type == _UnitType.MECHANICAL_ADAPTER && indexWithFirstMechanicalFrame < (eachIndex + 1))
                                {
                                    // Always use the frame adapter incase of a mixed adapter after atleat 2 mecha frames.
                                    indexWithFirstMechanicalFrame = eachIndex + 1;
                                }
                            }
                            
                            // Each unit takes the next unit's label. config is read before the
                            // write and stored back after it, so every unit ends this step with
                            // its prior config. For example, labels 2, 4, 6 at indexes 3 to 5,
                            // with lastIndex 5, become 4, 6, 0.
                            for (int eachIndex = indexWithFirstMechanicalFrame; eachIndex < lastIndex; eachIndex++)
                            {
                                var config = arrayMdl.unitsInArray[eachIndex].config;
                                arrayMdl.unitsInArray[eachIndex].AngleLabel = arrayMdl.unitsInArray[eachIndex + 1].AngleLabel;
                                arrayMdl.unitsInArray[eachIndex].config = config;
                                
                            }

                            // special logic for V20 - as the frame will always be 0, 
                            var lastConfig = arrayMdl.unitsInArray[lastIndex].config;
                            // The last shifted unit gets label 0, or 0.5 when it carries the
                            // VTX_V20 id, the second unit's id is not the checked one, and the
                            // suspended mode is Compression.
                            arrayMdl.unitsInArray[lastIndex].AngleLabel = 0;
                            if (arrayMdl.unitsInArray[lastIndex].ProductId == MEConstants.VTX_V20 && arrayMdl.unitsInArray[1].ProductId != "VTX_V25_CS" && arrayMdl.suspendedModeType == CommonSgfEnums.ModeType.Compression)
                            {
                                arrayMdl.unitsInArray[lastIndex].AngleLabel = 0.5f;
                            }
                            arrayMdl.unitsInArray[lastIndex].config = lastConfig;
                        }
                    }
                }
                else if (arrayMdl.IsPointSource)
                {
                    // Only the first two units are set. The second copies the first unit's
                    // absolute angle with relative 0.
                    arrayMdl.unitsInArray[0].AngleRelative = arrayMdl.unitsInArray[0].AngleLabel;
                    arrayMdl.unitsInArray[0].AngleAbsolute = arrayMdl.unitsInArray[0].AngleRelative;

                    arrayMdl.unitsInArray[1].AngleRelative = 0;
                    arrayMdl.unitsInArray[1].AngleAbsolute = arrayMdl.unitsInArray[0].AngleAbsolute;
                }
                else if (arrayMdl.IsMELDAVEL)
                {
                    // MELDAVEL units are never splayed. Every angle is forced to 0 whatever the labels
                    // say.
                    for (int indexForMELDAVEL = 0; indexForMELDAVEL < arrayMdl.NumberOfObjects; indexForMELDAVEL++)
                    {
                        arrayMdl.unitsInArray[indexForMELDAVEL].AngleRelative = 0;
                        arrayMdl.unitsInArray[indexForMELDAVEL].AngleAbsolute = 0;
                    }
                }
                else
                {
                    // Any array kind not handled above fails here with its type named in the
                    // message.
                    arrayMdl.ErrorMessage = "Cluster/Array type :" + arrayMdl.arrayType.ToString() + " not supported.";
                    isDataSetupValid = false;
                }
            }

            return isDataSetupValid;
        }
    }
}
