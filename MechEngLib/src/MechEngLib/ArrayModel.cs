/*
 * Parses JSON describing arrays of stacked units into ArrayModel objects, and works out each
 * unit's angle label and rigging config id through ProductStore lookups. GetArray reads the
 * array-level fields first. GetUnitsInArray then fills a full-length array with placeholder units
 * and calls GetUnit for each JSON entry in order, so the per-unit logic can read the array type,
 * the mode, IndexOfFirstNonSubWoofer and the units already built. The index helpers cover the fact
 * that flown arrays keep the top unit at index 0, while the other array types keep it at the last
 * index. GetUnit can also write default keys back into the caller's JSON.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utilities;
using System.Numerics;
using CommonSgfEnums;
using System.Linq;
using static MechEngLib.MEConstants;

namespace MechEngLib
{

    public class ArrayModel
    {
        //FOR HANGABLE ARRAYS
        public uint ArrayId;

        /// <summary>
        /// Stays null unless a frame unit's JSON carries a suspensionPoints entry; GetUnit replaces
        /// it with a new instance each time it meets such an entry.
        /// </summary>
        public SuspensionPointLabels suspensionPoints; //only for hangable units

        public bool IsAddArray;
        public bool SwitchedToSingle;
        public bool AnglesUpdated;

        public PointF M;
        public PointF C;
        public ArrayType arrayType = ArrayType.SuspendedArray;
        public ModeType suspendedModeType = ModeType.Tension;

        public bool PullBack; //knows if there is a pullback mech in the hangable array or not
        public bool PullUp;

        public float CableWeight;

        public HornOrientation HornOrientation;
        public SubWooferOrientation SubWooferOrientation;
        public float HorizontalAngle;

        public PointF ArrayCoG;
        public UnitModel[] unitsInArray;
        public ArrayOutput output;

        public string GroupName = string.Empty; //a.k.a array title

        public Point3D origin;

        /// <summary>
        /// Stays at -1 when the key is absent. Unit indices are never negative, so GetUnit's
        /// first-non-subwoofer branches then never match.
        /// </summary>
        public int IndexOfFirstNonSubWoofer = -1; //hang specific

        /// <summary>
        /// Starts at 100; GetArray never reads it from JSON.
        /// </summary>
        public float SafetyFactor = 100f;

        //FOR GROUNDSTACK ARRAYS
        public float Xbotr;
        public float Xbotl;
        public float Ybot;

        //FOR COMPRESSION ARRAYS
        public float CompressionLink_L;
        public float Compression_L1;
        public float Compression_L2;
        public float Compression_L3;
        public float Compression_Ws;
        public float Compression_W1;
        public float Compression_W2;
        public float Compression_W3;
        public float LHlength;
        public PointF CompressionLH;

        //ERROR
        public string ErrorMessage = string.Empty;

        public PointF S;

        public PointF CompLink;

        public float AnglePB;

        public int IndexOfDFpull = -1;

        /// <summary>
        /// JSON key names read by GetArray, GetUnit and GetRiggingConfigId. UNIT_ORIENTATION and
        /// UNIT_POSITION equal the lowercased names of _ConfigKeys.ORIENTATION and
        /// _ConfigKeys.UNIT_POSITION, which GetUnit relies on when it writes defaults into a
        /// rigging config object.
        /// </summary>
        private const string ARRAY_ID = "ArrayId";
        private const string ARRAY_TYPE = "ArrayType";
        private const string SUSPENDED_MODE_TYPE = "ModeType";
        private const string HAS_PULL_BACK = "HasPullBack";
        private const string UNITS_IN_ARRAY = "unitsInArray";
        private const string CABLE_WEIGHT = "CableWeight";
        private const string PRODUCT_ID = "ProductId";
        private const string ANGLE_LABEL = "AngleLabel";
        private const string INDEX_OF_FIRST_NON_SUBWOOFER = "IndexOfFirstNonSubWoofer";
        private const string HORN_ORIENTATION = "HornOrientation";
        private const string SUBWOOFER_ORIENTATION = "SubWooferOrientation";
        private const string ROLL_ANGLE = "RollAngle";
        private const string HORIZONTAL_ANGLE = "HAngle";
        private const string POS_X = "PositionX";
        private const string POS_Y = "PositionY";
        private const string POS_Z = "PositionZ";
        private const string GROUP_NAME = "GroupName";
        private const string PICK_POINT = "pick_point";
        private const string IS_ADD_ARRAY = "IsAddArray";
        private const string SWITCHED_TO_SINGLE = "SwitchedToSingle";
        private const string ANGLES_UPDATED = "AnglesUpdated";
        private const string UNIT_ORIENTATION = "orientation";
        private const string UNIT_POSITION = "unit_position";

        //all local coordinates (origin at 0,0,0) are bottom point of the array (hung array), or containing corner (groundstack array)
        public Point3D array_top => this.output.array_top; //point for the top of the array in global coordinates (global origin 0,0,0)

        /// <summary>
        /// Counts placeholder slots too, because GetUnitsInArray allocates the full length before
        /// any unit is parsed.
        /// </summary>
        public int NumberOfObjects => this.unitsInArray.Length;

        /// <summary>
        /// The top unit is at index 0 for flown arrays and at the last index otherwise. For
        /// example, a 5-unit ground stack has First at index 4 and Last at index 0.
        /// </summary>
        public int IndexOfFirst => this.interpretIndex(IsFlown);

        public int IndexOfLast => this.interpretIndex(!IsFlown);

        /// <summary>
        /// When PullBack is set, the unit in the Last slot is taken to be the pullback and is
        /// skipped. A flown 6-unit array with a pullback gives 5 - 1 = 4.
        /// </summary>
        public int IndexOfLastAcousticalBoxInArray => IndexOfLast - (this.PullBack ? 1 : 0);

        private int interpretIndex(bool decider)
        {
            if (decider)
            {
                return 0;
            }
            else
            {
                return this.NumberOfObjects - 1;
            }
        }

        public UnitModel this[int index] => unitsInArray[index];

        //get first element (first element is the top of the array)
        public UnitModel First => this[IndexOfFirst];

        //get last element (last element is the bottom of the array)
        public UnitModel Last => this[IndexOfLast];

        /// <summary>
        /// Steps from First toward Last. Flown arrays move +1 from index 0 downward; other arrays
        /// move -1 from the high index. The default refIndex of 0 suits flown arrays, where 0 is
        /// First.
        /// </summary>
        public int TraverseOneBox(int refIndex = 0) //will return the index in which to traverse to regardless of direction
        {
            if (this.IsFlown == false)
            {
                return refIndex - 1;
            }
            return refIndex + 1;
        }

        /// <summary>
        /// Subwoofer-only suspended arrays count as flown here, but IsFlownTension and
        /// IsFlownCompression only accept SuspendedArray.
        /// </summary>
        public bool IsFlown => this.arrayType == ArrayType.SuspendedArray || this.arrayType == ArrayType.SuspendedSubwooferArray;

        public bool IsFlownTension =>
            this.arrayType == ArrayType.SuspendedArray &&
            this.suspendedModeType == ModeType.Tension;

        public bool IsPointSource => this.arrayType == ArrayType.PointSource;

        public bool IsFlownCompression =>
            this.arrayType == ArrayType.SuspendedArray &&
            this.suspendedModeType == ModeType.Compression;

        public bool IsMELDAVEL => this.arrayType == ArrayType.DistributedSubwooferArray;

        public bool IsMixedGroundStack => this.arrayType == ArrayType.GroundStackArray;

        public bool IsWithinBoundary(int index)
        {
            // Accepts 0 through NumberOfObjects - 1.
            return MathHelper.InRangeExcludingMax(0, index, this.NumberOfObjects);
        }

        /// <summary>
        /// JToken.Parse throws on malformed JSON. If the root is valid JSON but not an object, this
        /// returns false and leaves arrayMdl unchanged.
        /// </summary>
        public static bool GetArrayModel(string jsonInput, ref ArrayModel arrayMdl)
        {
            //try to parse
            var jToken = JToken.Parse(jsonInput);

            //determine if object
            if (jToken.Type == JTokenType.Object)
            {
                arrayMdl = GetArray((JObject)jToken);
                return true;
            }
            return false;
        }

        //This method is intended for users to just get back a dict of arrays from the calling object, without having to access the the one at a time
        public static void GetArrays(string jsonInput, ref Dictionary<uint, ArrayModel> arrays)
        {
            //try to parse
            var jToken = JToken.Parse(jsonInput);

            //determine if array
            if (jToken.Type == JTokenType.Array)
            {
                // Each child is cast to JObject, so any non-object element in the array throws
                // InvalidCastException.
                foreach (var jObj in ((JArray)jToken).Children())
                {
                    var arrayMdl = GetArray((JObject)jObj);
                    // Entries are keyed by ArrayId, so a later array with the same id replaces an
                    // earlier one, and existing dictionary contents are kept.
                    arrays[arrayMdl.ArrayId] = arrayMdl;
                }
            }
            else if (jToken.Type == JTokenType.Object)
            {
                var arrayMdl = GetArray((JObject)jToken);
                arrays[arrayMdl.ArrayId] = arrayMdl;
            }
        }

        /// <summary>
        /// Each missing position key leaves its axis at 0, so an object with no position keys gives
        /// the origin (0, 0, 0).
        /// </summary>
        private static void getArrayOriginCoordinates(JObject objInput, out Point3D point3D)
        {
            float x = 0;
            float y = 0;
            float z = 0;

            if (objInput.TryGetValue(POS_X, out var jPx))
                x = jPx.Value<float>();
            if (objInput.TryGetValue(POS_Y, out var jPy))
                y = jPy.Value<float>();
            if (objInput.TryGetValue(POS_Z, out var jPz))
                z = jPz.Value<float>();

            point3D = new Point3D(x, y, z);
        }

        public static ArrayModel GetArray(JObject objInput)
        {
            ArrayModel arrayModel = new ArrayModel();

            //common
            arrayModel.ArrayId = objInput.Value<uint>(ARRAY_ID);
            arrayModel.GroupName = objInput.Value<string>(GROUP_NAME);
            // arrayType and suspendedModeType must be set before the orientation checks below and
            // before the units are parsed, because IsPointSource, IsMELDAVEL, IsFlown and the mode
            // all steer GetUnit.
            arrayModel.arrayType = (ArrayType)objInput.Value<uint>(ARRAY_TYPE);
            arrayModel.suspendedModeType = (ModeType)objInput.Value<uint>(SUSPENDED_MODE_TYPE);
            // Any positive integer counts as having a pullback; 0 or a negative value means none.
            arrayModel.PullBack = objInput.Value<int>(HAS_PULL_BACK) > 0;
            arrayModel.IsAddArray = objInput.Value<bool>(IS_ADD_ARRAY);
            arrayModel.SwitchedToSingle = objInput.Value<bool>(SWITCHED_TO_SINGLE);
            arrayModel.AnglesUpdated = objInput.Value<bool>(ANGLES_UPDATED);
            getArrayOriginCoordinates(objInput, out arrayModel.origin);

            //hangable array
            if (objInput.TryGetValue(CABLE_WEIGHT, out var jCableWt))
                arrayModel.CableWeight = jCableWt.Value<float>();

            // Must be read before GetUnitsInArray, because GetUnit compares each unit's index
            // against it.
            if (objInput.TryGetValue(INDEX_OF_FIRST_NON_SUBWOOFER, out var jIndexOfFirstNonSubWoofer))
                arrayModel.IndexOfFirstNonSubWoofer = jIndexOfFirstNonSubWoofer.Value<int>();

            // Horn orientation is read only for point sources, and subwoofer orientation only for
            // MELDAVEL arrays.
            if (arrayModel.IsPointSource && objInput.TryGetValue(HORN_ORIENTATION, out var jHornOrientation))
                arrayModel.HornOrientation = (HornOrientation)jHornOrientation.Value<int>();

            if (arrayModel.IsMELDAVEL && objInput.TryGetValue(SUBWOOFER_ORIENTATION, out var jSubOrientation))
                arrayModel.SubWooferOrientation = (SubWooferOrientation)jSubOrientation.Value<int>();

            if (objInput.TryGetValue(HORIZONTAL_ANGLE, out var jHAngle))
                arrayModel.HorizontalAngle = jHAngle.Value<float>();

            // Runs last so that every array-level field GetUnit consults is already populated.
            GetUnitsInArray(objInput.Value<JArray>(UNITS_IN_ARRAY), ref arrayModel);

            return arrayModel;
        }

        private static void GetUnitsInArray(JArray jUnitArray, ref ArrayModel arrayModel)
        {
            int indexOfUnit = 0;
            // Fills every slot with a distinct placeholder before parsing. NumberOfObjects,
            // IndexOfFirst and IndexOfLast then reflect the final count, and GetUnit can write
            // ahead into the next slot.
            arrayModel.unitsInArray = new UnitModel[jUnitArray.Count].Select(eachItem => new UnitModel()).ToArray();

            foreach (var jUnit in jUnitArray.Children())
            {
                // Units are parsed strictly in JSON order. Any logic that reads neighbours sees
                // real units only at lower indices; higher slots still hold placeholders.
                GetUnit((JObject)jUnit, indexOfUnit, ref arrayModel);
                indexOfUnit++;
            }
        }

        /// <summary>
        /// Counts only the four acoustical unit types. Any other type hits the default branch and
        /// continues past the increment, so mechanical parts are never counted.
        /// </summary>
        public int GetNumberOfBoxesInArray()
        {
            int nBoxes = 0;

            foreach (var unitObj in this.unitsInArray)
            {
                var unitType = ProductStore.GetUnitType(unitObj);

                switch (unitType)
                {
                    case _UnitType.ACOUSTICAL_NON_SUB:
                        break;
                    case _UnitType.ACOUSTICAL_SUB:
                        break;
                    case _UnitType.ACOUSTICAL_SUB_GROUND_ONLY:
                        break;
                    case _UnitType.ACOUSTICAL_POINT_SOURCE:
                        break;
                    default:
                        continue;
                }
                nBoxes++;
            }
            return nBoxes;
        }

        public int GetBoxesInArray(string ID)
        {
            int Boxes = 0;
            foreach (var unitObj in this.unitsInArray)
            {
                // An exact, case-sensitive match on ProductId.
                if (unitObj.ProductId == ID)
                    Boxes++;
            }
            return Boxes;
        }

        /// <summary>
        /// Resolves one unit's angle label, then its rigging config, and finally stores the new
        /// UnitModel in its slot, replacing the placeholder.
        /// </summary>
        private static void GetUnit(JObject objInput, int indexOfUnit, ref ArrayModel arrayModel)
        {
            UnitModel unit = new UnitModel();

            unit.ProductId = objInput.Value<string>(PRODUCT_ID);

            //get angle label
            if (arrayModel.IsMixedGroundStack) //if mixed groundstack
            {
                // For this product the label is taken straight from JSON. It is written both to
                // the placeholder slot and to the new unit, and the new unit replaces the slot at
                // the end of the method.
                if (unit.ProductId == "VTX_V25")
                {
                    arrayModel.unitsInArray[indexOfUnit].AngleLabel = objInput.Value<float>(ANGLE_LABEL);
                    unit.AngleLabel = objInput.Value<float>(ANGLE_LABEL);
                }
                else if (indexOfUnit <= arrayModel.IndexOfFirstNonSubWoofer
                    && indexOfUnit < arrayModel.IndexOfFirst) //below the table
                {

                    // Below the table each JSON label is shifted one slot down by writing it into
                    // the next placeholder, which the next call then reads back. For example, with
                    // labels 5 and 3 at indices 0 and 1, unit 1 gets 5 and slot 2 receives 3.
                    arrayModel.unitsInArray[indexOfUnit + 1].AngleLabel = objInput.Value<float>(ANGLE_LABEL);

                    if (indexOfUnit == 0)
                    {
                        if (unit.ProductId == "SRX_910LA" || unit.ProductId == "SRX_906LA")
                        {
                            if (arrayModel.NumberOfObjects > 2)
                            {
                                // Slot 1 was just given this unit's own JSON label, so with more
                                // than two units these two products keep the label they were sent
                                // with.
                                unit.AngleLabel = arrayModel.unitsInArray[1].AngleLabel;
                            }
                            else
                            {
                                unit.AngleLabel = ProductStore.GetAngleForFirstNonSubWoofer(unit.ProductId, arrayModel.IsFlown);
                            }
                        }
                        else
                        {
                            unit.AngleLabel = ProductStore.GetAngleForFirstNonSubWoofer(unit.ProductId, arrayModel.IsFlown);
                        }
                    }
                    else
                    {
                        // Reads the label the previous call shifted into this slot.
                        unit.AngleLabel = arrayModel.unitsInArray[indexOfUnit].AngleLabel;
                    }
                }
                else
                {
                    unit.AngleLabel = objInput.Value<float>(ANGLE_LABEL);
                }
            }
            else if (arrayModel.IsFlown) //if flown array
            {
                if (indexOfUnit == arrayModel.IndexOfFirstNonSubWoofer)
                {
                    if (unit.ProductId == "VTX_A12" || unit.ProductId == "VTX_A12W")
                    {
                        // When the first unit's config is 13, 14 or 15, the first non-subwoofer of
                        // these products gets a fixed 0.25.
                        if (arrayModel.First.config == 13 || arrayModel.First.config == 14 || arrayModel.First.config == 15)
                        {
                            unit.AngleLabel = 0.25f;
                        }
                        else if (ProductStore.IsSubwoofer(arrayModel[indexOfUnit - 1]) ||
                            (indexOfUnit == 1 && arrayModel[0].ProductId == "VTX_A12_AF_MkII"))
                        {
                            unit.AngleLabel = ProductStore.GetAngleForFirstNonSub_UnderSub(unit.ProductId);
                        }
                        else
                        {
                            unit.AngleLabel = ProductStore.GetAngleForFirstNonSubWoofer(unit.ProductId, arrayModel.IsFlown);
                        }
                    }
                    else if (unit.ProductId == "VTX_V25")
                    {
                        unit.AngleLabel = objInput.Value<float>(ANGLE_LABEL);
                    }
                    else if (unit.ProductId == "VTX_V20" && arrayModel.suspendedModeType == ModeType.Compression)
                    {
                        unit.AngleLabel = objInput.Value<float>(ANGLE_LABEL);
                    }
                    else if (unit.ProductId.Contains("VRX"))
                    {
                        unit.AngleLabel = 0;
                    }
                    else
                    {
                        unit.AngleLabel = ProductStore.GetAngleForFirstNonSubWoofer(unit.ProductId, arrayModel.IsFlown);
                    }
                }
                else
                {
                    // Every flown unit other than the first non-subwoofer keeps its JSON label
                    // unchanged.
                    unit.AngleLabel = objInput.Value<float>(ANGLE_LABEL);
                }
            }
            else if (arrayModel.IsPointSource)
            {
                unit.AngleLabel = objInput.Value<float>(ANGLE_LABEL);
            }

            //get rigging/de-rigging config
            var unitType = ProductStore.GetUnitType(unit);
            switch (unitType)
            {
                case _UnitType.MECHANICAL_SUSPENSION_BAR:
                    if (ProductStore.HasConfigInfo(unit.ProductId, out var supBarKeys))
                    {
                        var supBarConfigKeyValuePairOverrides = new Dictionary<_ConfigKeys, object>();

                        //electro-mech bars only have unit position which is 0 for 1st bar and 1 for 2nd bar
                        if (supBarKeys.Count == 1 && supBarKeys[0] == _ConfigKeys.UNIT_POSITION)
                        {
                            // The only key for this bar is position, set to 0 for the unit at
                            // index 0 and to 1 for any later index.
                            supBarConfigKeyValuePairOverrides.Add(_ConfigKeys.UNIT_POSITION, indexOfUnit > 0 ? 1 : 0);
                        }
                        unit.config = ProductStore.GetRiggingConfigIdForKnownKeys(unit.ProductId, supBarConfigKeyValuePairOverrides);
                    }

                    if (objInput.TryGetValue("num_frame_bar", out var jBarNum))
                        unit.numBar = jBarNum.Value<int>();

                    if (objInput.TryGetValue("suspension_points_mode", out var jSupMode))
                    {
                        unit.suspensionPointsMode = (_SuspensionPointsMode)jSupMode.Value<int>();
                    }

                    break;
                case _UnitType.MECHANICAL_FRAME:

                    if (ProductStore.HasConfigInfo(unit.ProductId, out var supKeys))
                    {
                        var supConfigKeyValuePairOverrides = new Dictionary<_ConfigKeys, object>();

                        // rigConfig is null when the unit JSON has no "config" object. In that
                        // case the override dictionary below is used instead of the JSON.
                        objInput.TryGetValue("config", out var rigConfig);

                        //mech with panels or plates only have orientation
                        if (supKeys.Contains(_ConfigKeys.ORIENTATION))
                        {
                            if (rigConfig == null)
                            {
                                // The front orientation is the default, both as an override and,
                                // just below, as a key written into an existing config object.
                                supConfigKeyValuePairOverrides.Add(_ConfigKeys.ORIENTATION, (int)_Orientation.FRONT);
                            }
                            else
                            {
                                // This writes into the caller's JSON object, so the default stays
                                // in the input after parsing.
                                if (!((JObject)rigConfig).TryGetValue(UNIT_ORIENTATION, out var orientation))
                                {
                                    ((JObject)rigConfig)[_ConfigKeys.ORIENTATION.ToString().ToLower()] = (int)_Orientation.FRONT;
                                }
                            }
                        }

                        //mech with dual mode install only have unit position depend on flown or ground stack
                        if (supKeys.Contains(_ConfigKeys.UNIT_POSITION)
                            && DUAL_MODE.Contains(unit.ProductId))
                        {
                            if (rigConfig == null)
                            {
                                // Position 0 is used for flown arrays and 1 for the others.
                                supConfigKeyValuePairOverrides.Add(_ConfigKeys.UNIT_POSITION, arrayModel.IsFlown ? 0 : 1);
                            }
                            else
                            {
                                if (!((JObject)rigConfig).TryGetValue(UNIT_POSITION, out var unitPosition))
                                {
                                    ((JObject)rigConfig)[_ConfigKeys.UNIT_POSITION.ToString().ToLower()] = arrayModel.IsFlown ? 0 : 1;
                                    //for compression mode bars, outer position of ext bar is position 2 and it should be 0 in any other case.
                                    if (arrayModel.IsFlownCompression && ((JObject)rigConfig).TryGetValue("num_ext_bar", out var numExtBars)
                                        && numExtBars.Value<int>() >= 2)
                                    {
                                        ((JObject)rigConfig)[_ConfigKeys.UNIT_POSITION.ToString().ToLower()] = 2;
                                    }
                                }

                            }
                        }

                        if (rigConfig != null)
                        {
                            // When a config object exists, the overrides built above are ignored
                            // and the id comes from the (possibly amended) JSON.
                            unit.config = ProductStore.GetRiggingConfigId(unit.ProductId, rigConfig);
                        }
                        else
                        {
                            unit.config = ProductStore.GetRiggingConfigIdForKnownKeys(unit.ProductId, supConfigKeyValuePairOverrides);
                        }
                    }

                    if (objInput.TryGetValue("suspension_points_mode", out var jSupMode1))
                    {
                        unit.suspensionPointsMode = (_SuspensionPointsMode)jSupMode1.Value<int>();
                    }

                    if (objInput.TryGetValue("suspensionPoints", out var suspensionPoints))
                    {
                        // Labels come from an array of objects. Each property becomes one label,
                        // and RecordSuspensionPoint throws if the same label appears twice,
                        // because it uses Dictionary.Add.
                        arrayModel.suspensionPoints = new SuspensionPointLabels();
                        foreach (var unitEntries in suspensionPoints.Children())
                        {
                            foreach (JProperty eachItem in ((JObject)unitEntries).Properties())
                            {
                                arrayModel.suspensionPoints.RecordSuspensionPoint(eachItem.Name, eachItem.Value.Value<int>());
                            }
                        }
                    }

                    var pickPointStr = objInput.Value<string>(PICK_POINT);
                    var branchPosition = string.Empty;
                    var pickPtAssumption = false;
                    var pickPoint = -1;
                    unit.ExtBarPos = false;
                    // Only the first matching letter in the order A, B, C is taken, and only
                    // trailing copies are trimmed. "12B" gives branch B and pick point 12. "B12"
                    // keeps the letter, fails to parse and gives -1, though ExtBarPos is still
                    // set.
                    if (pickPointStr != null)
                    {
                        if (pickPointStr.Contains('A'))
                        {
                            branchPosition = "A";
                            pickPointStr = pickPointStr.TrimEnd('A');
                        }
                        else if (pickPointStr.Contains('B'))
                        {
                            branchPosition = "B";
                            pickPointStr = pickPointStr.TrimEnd('B');
                        }
                        else if (pickPointStr.Contains('C'))
                        {
                            branchPosition = "C";
                            pickPointStr = pickPointStr.TrimEnd('C');
                        }
                        if (branchPosition.Length > 0)
                        {
                            unit.ExtBarPos = true;
                        }
                        pickPtAssumption = int.TryParse(pickPointStr, out pickPoint);
                    }
                    // A missing key or unparsable text leaves PickPoint at -1.
                    unit.PickPoint = pickPtAssumption ? pickPoint : -1;

                    break;

                case _UnitType.MECHANICAL_PULLBACK:
                    if (ProductStore.HasConfigInfo(unit.ProductId, out var pullbackKeys))
                    {
                        var pullbackConfigKeyValuePairOverrides = new Dictionary<_ConfigKeys, object>();
                        //mech with dual mode install only have unit position depend on flown or ground stack
                        if (pullbackKeys[0] == _ConfigKeys.MODE_TYPE)
                        {
                            // The mode is 1 only for flown tension arrays. Compression, ground and
                            // other array types all get 2.
                            pullbackConfigKeyValuePairOverrides.Add(_ConfigKeys.MODE_TYPE, arrayModel.IsFlownTension ? 1 : 2);
                        }
                        if (pullbackKeys.Count == 2)
                        {
                            bool useDFClamp = false;
                            // Units after this one are still placeholders at this point, so the
                            // adapter scan only sees real product ids for earlier units.
                            foreach (var eachItem in arrayModel.unitsInArray)
                            {
                                if (ProductStore.GetUnitType(eachItem) == _UnitType.MECHANICAL_ADAPTER)
                                {
                                    useDFClamp = true;
                                    break;
                                }
                            }
                            if (pullbackKeys[1] == _ConfigKeys.USE_DF)
                            {
                                pullbackConfigKeyValuePairOverrides.Add(_ConfigKeys.USE_DF, useDFClamp ? 1 : 0);
                            }
                        }

                        unit.config = ProductStore.GetRiggingConfigIdForKnownKeys(unit.ProductId, pullbackConfigKeyValuePairOverrides);
                    }

                    break;

                case _UnitType.ACOUSTICAL_NON_SUB:
                case _UnitType.MECHANICAL_BASEPLATE:
                case _UnitType.MECHANICAL_GROUND:
                case _UnitType.ACOUSTICAL_SUB:

                    if (ProductStore.HasConfigInfo(unit.ProductId, out var configKeys))
                    {
                        // arrayModel[1] requires at least two units. In this case the config is
                        // looked up as tension even though the array is in compression.
                        if (arrayModel.suspendedModeType == ModeType.Compression && unit.ProductId == "VTX_V20" && arrayModel[1].ProductId == "VTX_V25_CS")
                        {
                            GetRiggingConfigId(objInput, configKeys, ModeType.Tension, arrayModel.IsFlown, ref unit);
                        }
                        else
                        {
                            GetRiggingConfigId(objInput, configKeys, arrayModel.suspendedModeType, arrayModel.IsFlown, ref unit);
                        }
                    }

                    break;

                case _UnitType.MECHANICAL_ADAPTER:

                    if (ProductStore.HasConfigInfo(unit.ProductId, out var adapterKeys))
                    {
                        var adapterConfigKeyValuePairOverrides = new Dictionary<_ConfigKeys, object>();

                        foreach (var key in adapterKeys)
                        {
                            if (key == _ConfigKeys.ANGLE)
                            {
                                // Uses the angle label resolved above. For array types that skip
                                // every label branch, the label is whatever the unit was
                                // constructed with.
                                adapterConfigKeyValuePairOverrides.Add(key, unit.AngleLabel);
                            }
                            else if (key == _ConfigKeys.USE_SIDES)
                            {
                                // Side usage is 1 for every adapter except the one at IndexOfLast,
                                // which gets 0.
                                adapterConfigKeyValuePairOverrides.Add(_ConfigKeys.USE_SIDES, indexOfUnit != arrayModel.IndexOfLast ? 1 : 0);
                            }
                        }

                        unit.config = ProductStore.GetRiggingConfigIdForKnownKeys(unit.ProductId, adapterConfigKeyValuePairOverrides);
                    }

                    break;

                case _UnitType.NO_FRAME:

                    if (arrayModel.arrayType == ArrayType.PointSource)
                    {
                        if (objInput.TryGetValue(ROLL_ANGLE, out var aRoll))
                        {
                            // Only point sources read a roll angle; a missing key gives 0. Other
                            // array types leave RollAngle null.
                            unit.RollAngle = aRoll.Value<float>();
                        }
                        else
                        {
                            unit.RollAngle = 0;
                        }
                    }
                    break;
            }

            arrayModel.unitsInArray[indexOfUnit] = unit;
        }

        /// <summary>
        /// Builds a key-value set for exactly the keys the product declares, and stores the
        /// looked-up id in arrayUnit.config. Keys other than angle, orientation and mode are left
        /// out of the lookup.
        /// </summary>
        private static void GetRiggingConfigId(JObject objInput, List<_ConfigKeys> listOfConfigKeys, ModeType suspendedModeType, bool IsFlown, ref UnitModel arrayUnit)
        {
            var keyValuePair = new Dictionary<_ConfigKeys, object>();

            foreach (var key in listOfConfigKeys)
            {
                if (key == _ConfigKeys.ANGLE)
                {
                    if (arrayUnit.ProductId == "VTX_V20" && suspendedModeType == ModeType.Compression &&
                        arrayUnit.AngleLabel > 0)
                    {
                        // For this product in compression mode, any positive label is lowered by
                        // half a step before the lookup. For example, 2.0 looks up 1.5, while 0
                        // stays 0.
                        keyValuePair.Add(key, arrayUnit.AngleLabel - 0.5f);
                    }
                    else
                    {
                        keyValuePair.Add(key, arrayUnit.AngleLabel);
                    }
                }
                else if (key == _ConfigKeys.ORIENTATION)
                {
                    // The orientation comes from the unit's top-level JSON, not from a nested
                    // config, and falls back to front when none is set.
                    if (objInput.TryGetValue(UNIT_ORIENTATION, out var orientation))
                        arrayUnit.orientation = (_Orientation)orientation.Value<int>();

                    keyValuePair.Add(key, arrayUnit.orientation ?? _Orientation.FRONT);
                }
                else if (key == _ConfigKeys.MODE_TYPE)
                {
                    // The mode here depends only on flown versus not (1 or 2), unlike the pullback
                    // case, which also requires tension.
                    keyValuePair.Add(key, IsFlown ? 1 : 2);
                }
            }

            arrayUnit.config = ProductStore.GetRiggingConfigIdForKnownKeys(arrayUnit.ProductId, keyValuePair);
        }

        //After SetProductConfig from API, if arrayUnit's angle label is changed, the config mapped to that combination needs to be updated.
        public static bool UpdateConfigIdIfDependentOnAngleLabel(in UnitModel arrayUnit, ref int configId)
        {
            // Only products whose config keys include an angle are recomputed. Otherwise configId
            // is left untouched and false is returned.
            if (ProductStore.HasConfigInfo(arrayUnit.ProductId, out var configKeys))
            {
                if (configKeys.Contains(_ConfigKeys.ANGLE))
                {
                    var keyValuePairOverrides = new Dictionary<_ConfigKeys, object>();

                    foreach (var key in configKeys)
                    {
                        if (key == _ConfigKeys.ANGLE)
                        {
                            keyValuePairOverrides.Add(key, arrayUnit.AngleLabel);
                        }
                        else if (key == _ConfigKeys.ORIENTATION)
                        {
                            keyValuePairOverrides.Add(key, arrayUnit.orientation ?? _Orientation.FRONT);
                        }
                        else if (key == _ConfigKeys.USE_SIDES)
                        {
                            // Side usage is always 1 here, whereas GetUnit sets 0 for the last
                            // unit in the array.
                            keyValuePairOverrides.Add(_ConfigKeys.USE_SIDES, 1);
                        }
                    }

                    var configUpdated = ProductStore.GetRiggingConfigIdForKnownKeys(arrayUnit.ProductId, keyValuePairOverrides);

                    // A null lookup also returns false without changing configId.
                    if (configUpdated != null)
                    {
                        configId = (int)configUpdated;
                        return true;
                    }

                }
            }
            return false;
        }

    }

    /// <summary>
    /// Maps a suspension point label to a point number. labels stays null until the first
    /// RecordSuspensionPoint, and the other members expect it to exist by then.
    /// </summary>
    public class SuspensionPointLabels
    {
        public Dictionary<string, int> labels;

        public int Count()
        {
            return labels.Count();
        }

        private int? getSuspensionPoint(string key)
        {
            if (labels.TryGetValue(key, out var suspensionPoint))
            {
                return suspensionPoint;
            }

            return null;
        }

        public int? GetFrontPoint() => getSuspensionPoint("front");

        public int? GetRearPoint() => getSuspensionPoint("rear");

        private void updateSuspensionPoint(string key, int point)
        {
            // Uses the indexer, so this adds a missing label or overwrites an existing one.
            // RecordSuspensionPoint instead throws on a duplicate.
            labels[key] = point;
        }

        public void UpdateFrontPoint(int frontPoint)
        {
            updateSuspensionPoint("front", frontPoint);
        }

        public void UpdateRearPoint(int rearPoint)
        {
            updateSuspensionPoint("rear", rearPoint);
        }

        public void RemoveRearPoint()
        {
            labels.Remove("rear");
        }

        public int[] GetSuspensionPoints()
        {
            // Drops zero and negative points. The order follows the dictionary's enumeration of
            // its values.
            return labels.Values.Where(eachItem => eachItem > 0).ToArray();
        }

        public void RecordSuspensionPoint(string label, int point)
        {
            if (labels == null)
            {
                labels = new Dictionary<string, int>();
            }
            // Dictionary.Add throws ArgumentException when the label is already present.
            labels.Add(label, point);
        }
    }

    public partial class UnitModel
    {
        public string ProductId;
        public float AngleRelative;
        private float angleLabel;
        public int? config;
        /// <summary>
        /// Converts AngleAbsolute from degrees; for example, 90 gives about 1.5708.
        /// </summary>
        public float AngleAbsoluteInRad => MathHelper.Deg2Rad(AngleAbsolute);
        public int? numBar;
        public _SuspensionPointsMode? suspensionPointsMode;
        public _Orientation? orientation;
        public float? RollAngle;
        public float AngleAbsolute;
        public float TotalAngle;
        public float Gain;
        public float Delay;
        public string Preset;
        public int PickPoint;
        public bool ExtBarPos;

        /// <summary>
        /// Writes go through setAngleLabel rather than straight to the backing field, so setting a
        /// label may do more than store the value.
        /// </summary>
        public float AngleLabel { get => angleLabel; set => setAngleLabel(value); }
    }

    public class RiggingErrors
    {
        //"?" after the type means field can be nullable
        public string key;
        public string displayMsg;
        /// <summary>
        /// Stays null when the two-argument constructor is used.
        /// </summary>
        public float? numValue;

        public RiggingErrors(string key, string value)
        {
            this.key = key;
            this.displayMsg = value;
        }

        public RiggingErrors(string key, string value, float numValue)
        {
            this.key = key;
            this.displayMsg = value;
            this.numValue = numValue;
        }
    }

    //A no object class that defines an object unit in the array and its needed values
    public class ArrayObject
    {
        public PointF CenterPnt;
        public float ObjectAngle;
        public float[] Angles;
        /// <summary>
        /// Defaults to true, so an object counts as acoustical unless it is set otherwise.
        /// </summary>
        public bool isAcousticalUnit = true;
    }
}
