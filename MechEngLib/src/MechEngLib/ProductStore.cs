/*
 * Stores product data for units and answers lookups about a unit's type, rigging configuration,
 * geometry points and misc values. Loaders call Add to register units under 'productId;config'
 * keys, CaptureConfigInfo and CaptureMiscInfo to build one ConfigMapper per product id, and
 * AddMiscDetails to store SizeF points per detail type. The static getters then read
 * riggingConfigs through GetValueFor, which yields 0 for anything absent. productConfigs and
 * productTypes are static but reset by every constructor, while riggingConfigs and miscDetails
 * persist across instances. A per-instance dataForUI gathers angle and ground-range data that
 * GetPMDForUI serializes.
 */
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;

namespace MechEngLib
{
    public class ProductStore
    {
        /// <summary>
        /// Units keyed as product id, ';', then config id or '-1', for example 'VTX_A12_AF;3' or
        /// 'VTX_A12_AF;-1'. Static, yet reassigned by each constructor.
        /// </summary>
        private static Dictionary<string, BaseUnit> productConfigs;
        /// <summary>
        /// Unit type per product id, taken from the first unit added under that id; later adds with
        /// the same id leave it unchanged.
        /// </summary>
        private static Dictionary<string, _UnitType> productTypes;

        /// <summary>
        /// One ConfigMapper per product id, holding the configs array and misc values that
        /// GetValueFor and the config getters read. Created once and never reset by the
        /// constructor.
        /// </summary>
        private static Dictionary<string, ConfigMapper> riggingConfigs= new Dictionary<string, ConfigMapper>();
        /// <summary>
        /// Outer key is the detail type, such as OFFSET, CONNECTION_POINT or CENTER_SUSPENSION;
        /// inner key is label, ';', unit id, for example '2;VTX_A12_AF', the reverse order of
        /// productConfigs keys.
        /// </summary>
        private static Dictionary<string, Dictionary<string, SizeF>> miscDetails = new Dictionary<string, Dictionary<string, SizeF>>();
        /// <summary>
        /// Per-instance UI data keyed by product id; emptied only by ClearPMDForUI.
        /// </summary>
        private Dictionary<string, PMDForCaller> dataForUI = new Dictionary<string, PMDForCaller>();
        public ProductStore()
        {
            // Reassigning these static fields drops every unit registered through an earlier
            // instance, for static lookups as well.
            productConfigs = new Dictionary<string, BaseUnit>();
            productTypes = new Dictionary<string, _UnitType>();
            // Every new store starts with the NoFrame unit registered under its own id with no
            // config labels.
            inducePMDIfUnavailable();
        }

        public const string PRODUCTID_VTX_A12_AF = "VTX_A12_AF";
        public const string PRODUCTID_VTX_A12_MKII_AF = "VTX_A12_AF_MkII";
        public const string PRODUCTID_VTX_A12W_AF = "VTX_A12W_AF";
        public const string PRODUCTID_VTX_A12W_MKII_AF = "VTX_A12W_AF_MkII";
        public const string PRODUCTID_VTX_A10_AF = "VTX_A10_AF";
        public const string PRODUCTID_VTX_A10T_AF = "VTX_A10T_AF";
        public const string PRODUCTID_VTX_A10T_MKII_AF = "VTX_A10T_AF_MkII";
        public const string PRODUCTID_VTX_A8_AF = "VTX_A8_AF";
        public const string PRODUCTID_VTX_A7_AF = "VTX_A7_AF";
        public const string PRODUCTID_VTX_A6_AF = "VTX_A6_AF";
        public const string PRODUCTID_VTX_A5_AF = "VTX_A5_AF";
        public const string PRODUCTID_VTX_A3_AF = "VTX_A3_AF";
        public const string PRODUCTID_VTX_V20_AF = "VTX_V20_AF";
        public const string PRODUCTID_VTX_V25_AF = "VTX_V25_AF";
        public const string PRODUCTID_VX_4889_MF_AF = "VX_4889_MF_AF";
        public const string PRODUCTID_VTX_F40H = "VTX_F40H";
        public const string PRODUCTID_VTX_F121H = "VTX_F121H";

        /// <summary>
        /// Joins the parts of every composite key in this class.
        /// </summary>
        private const string KEY_DELIMITER = ";";
        /// <summary>
        /// Config part for units added without labels and for units looked up with a null config,
        /// so both land on the same key.
        /// </summary>
        private const string NO_CONFIG_SCENARIO = "-1";

        private void inducePMDIfUnavailable()
        {
            Add(new NoFrame());
        }

        public static bool IsAF_EB_Integrated(string unitId)
        {
            // True for any non-zero EB_INTEGRATED value; a product with no mapper or no such value
            // reads 0 and counts as not integrated.
            return !(GetValueFor(unitId, "EB_INTEGRATED")==0);
        }
        /// <summary>
        /// Registers or replaces a unit. configLabels is trimmed, so ' 3 ' and '3' give the same
        /// key, and it must match the text GetKeyFromUnit makes from unit.config for lookups to
        /// find the unit.
        /// </summary>
        public void Add(BaseUnit product, string configLabels = null)
        {
            string keyFromUnit = product.m_Id;
            if (!productTypes.ContainsKey(keyFromUnit))
            {
                productTypes.Add(keyFromUnit, GetEnumTypeFromClassType(product.GetType()));
            }

            if (configLabels != null)
            {

                keyFromUnit = keyFromUnit + KEY_DELIMITER + configLabels.Trim();

            }
            else
            {
                keyFromUnit += KEY_DELIMITER + NO_CONFIG_SCENARIO;
            }

            // A second Add for the same key replaces the earlier unit instead of throwing.
            if (productConfigs.ContainsKey(keyFromUnit))
            {
                productConfigs[keyFromUnit] = product;
            }
            else
            {
                productConfigs.Add(keyFromUnit, product);
            }
        }

        public BaseUnit this[UnitModel unit]
        {
            get
            {
                // Throws KeyNotFoundException when the key is absent; HasProductInfo can check
                // first.
                return productConfigs[GetKeyFromUnit(unit)];
            }
        }

        /// <summary>
        /// Appends one line to ifNotFoundMessage only when the key is missing, so repeated calls
        /// build one message across many units. A known product id with an unregistered config is
        /// reported with the full key, for example 'Unknown product configuration : VTX_A12_AF;7';
        /// an id never added is reported as an unknown type.
        /// </summary>
        public bool HasProductInfo(UnitModel unit, ref string ifNotFoundMessage)
        {
            bool found = true;
            var key = GetKeyFromUnit(unit);
            if (!productConfigs.ContainsKey(key))
            {
                found = false;

                if (productTypes.ContainsKey(unit.ProductId))
                {
                    ifNotFoundMessage = ifNotFoundMessage + " Unknown product configuration : " + key + "\n";

                }
                else
                {
                    ifNotFoundMessage = ifNotFoundMessage + " Unknown product type : " + unit.ProductId + "\n";
                }
            }
            return found;
        }

        /// <summary>
        /// Returns false with an empty list when the product has no mapper, and false as well when
        /// its mapper yields zero config keys.
        /// </summary>
        public static bool HasConfigInfo(string productId, out List<_ConfigKeys> configKeys)
        {
            if (riggingConfigs.TryGetValue(productId, out ConfigMapper cfMapper))
            {
                configKeys = cfMapper.GetConfigKeys();
                return configKeys.Count > 0;
            }
            configKeys = new List<_ConfigKeys>();
            return false;
        }

        /// <summary>
        /// Two-level lookup: the detail type picks the inner table, then label and unit id form the
        /// inner key. A missing detail type leaves the ref value as passed; a missing inner key
        /// lets TryGetValue overwrite it with an empty SizeF.
        /// </summary>
        private bool GetDataPointFromMiscForKey(string unitId, string keyWithinDataPoint, string dataPoint, ref SizeF dataPointValue)
        {
            var hasData =  miscDetails.TryGetValue(dataPoint, out Dictionary<string, SizeF> allVariants);
            if (hasData)
            {
                hasData = allVariants.TryGetValue(getKeyForOffsetDict(keyWithinDataPoint, unitId), out dataPointValue);
            }
            return hasData;
        }
        

        /// <summary>
        /// The config id becomes its decimal text, so config 2 reads the entry stored with label
        /// '2'.
        /// </summary>
        public bool GetConnectionPointIfSpecial(string unitId, int configId, ref SizeF connectionPoint)
        {
            return GetDataPointFromMiscForKey(unitId, configId.ToString(), "CONNECTION_POINT", ref connectionPoint);
        }

        /// <summary>
        /// Same CONNECTION_POINT table, but the label is a connection point name instead of a
        /// config id.
        /// </summary>
        public bool GetConnectionPointForFrame(string unitId, string connectionPointLabel, ref SizeF connectionPoint)
        {
            return GetDataPointFromMiscForKey(unitId, connectionPointLabel, "CONNECTION_POINT", ref connectionPoint);
        }

        public bool GetPullBackPointB18_B15(string unitId, int configId, ref SizeF pullbackPoint)
        {
            return GetDataPointFromMiscForKey(unitId, configId.ToString(), "PULLBACK_POINT", ref pullbackPoint);
        }
        public bool GetPullBackPointB35(string unitId, ref SizeF pullbackPoint)
        {
            //Note: there is only 1 config for V35F
            return GetDataPointFromMiscForKey(unitId, "1", "PULLBACK_POINT", ref pullbackPoint);
        }

        //Geometry - Polygon and CTL
        public bool GetTTpointFT(string unitId, int configId, ref PointF TTpointFT)
        {
            // Starting from an empty SizeF makes an absent point come back as (0, 0); the explicit
            // SizeF-to-PointF conversion maps Width to X and Height to Y. The three methods below
            // follow the same pattern for the other TT points.
            SizeF sizef = new SizeF();
            var present = GetDataPointFromMiscForKey(unitId, configId.ToString(), "TT_POINT_FT", ref sizef);
            TTpointFT = (PointF)sizef;
            return present;
        }
        public bool GetTTpointFB(string unitId, int configId, ref PointF TTpointFB)
        {
            SizeF sizef = new SizeF();
            var present = GetDataPointFromMiscForKey(unitId, configId.ToString(), "TT_POINT_FB", ref sizef);
            TTpointFB = (PointF)sizef;
            return present;
        }
        public bool GetTTpointRT(string unitId, int configId, ref PointF TTpointRT)
        {
            SizeF sizef = new SizeF();
            var present = GetDataPointFromMiscForKey(unitId, configId.ToString(), "TT_POINT_RT", ref sizef);
            TTpointRT = (PointF)sizef;
            return present;
        }
        public bool GetTTpointRB(string unitId, int configId, ref PointF TTpointRB)
        {
            SizeF sizef = new SizeF();
            var present = GetDataPointFromMiscForKey(unitId, configId.ToString(), "TT_POINT_RB", ref sizef);
            TTpointRB = (PointF)sizef;
            return present;
        }

        /// <summary>
        /// Unlike the Get...Point methods, this indexes directly and throws KeyNotFoundException
        /// when there is no OFFSET table or the accessory and unit pair is missing.
        /// </summary>
        public SizeF GetOffSet(string accessoryId, string unitId)
        {
            return miscDetails["OFFSET"][getKeyForOffsetDict(accessoryId, unitId)];

        }
        /// <summary>
        /// Both outputs read 0 when the product or its tag is absent, as GetValueFor returns.
        /// </summary>
        public void GetXoffset(string productId, out float X_offset, out float Y_offset)
        {
            X_offset = GetValueFor(productId, "GROND_X_OFFSET");
            Y_offset = GetValueFor(productId, "GROND_Y_OFFSET");
        }
        /// <summary>
        /// Indexes CENTER_SUSPENSION directly and throws KeyNotFoundException on a missing table or
        /// key; IsCenterSuspension can test first.
        /// </summary>
        public SizeF GetAccessoryDetail(string unitId, string accessoryDetail)
        {
            return miscDetails["CENTER_SUSPENSION"][getKeyForOffsetDict(accessoryDetail, unitId)];
        }

        /// <summary>
        /// Scans every key of the CENTER_SUSPENSION table and matches by substring, so the id may
        /// sit anywhere inside a 'label;unitId' key; false when the table is absent.
        /// </summary>
        public static bool IsCenterSuspension(string unitId)
        {
            bool found = false;
            if (miscDetails.TryGetValue("CENTER_SUSPENSION", out Dictionary<string, SizeF> suspensionforAllProduct))
            {
                foreach (string id in suspensionforAllProduct.Keys)
                {
                    if (id.Contains(unitId))
                    {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Spectrus products (misc flag SPECTRUS) carry no drawn labels.
        /// </summary>
        public static bool IsSpectrus(UnitModel unit)
        {
            return IsLabelTrue(unit, "SPECTRUS");
        }

        /// <summary>
        /// A product flagged SHADOW_HORZ in its misc data keeps its label shadow horizontal.
        /// </summary>
        public _ConfigProperties GetConfigProperty(string productId)
        {
            return new _ConfigProperties { shadowSpecial = IsLabelTrue(productId, "SHADOW_HORZ") ? "HORZ" : null };
        }

        public static bool IsBasePlate(UnitModel unit)
        {
            return GetUnitType(unit) == _UnitType.MECHANICAL_BASEPLATE;
        }
        public static bool IsMechanicalFrame(UnitModel unit)
        {
            return GetUnitType(unit) == _UnitType.MECHANICAL_FRAME;
        }
        public static bool IsMechanicalGround(UnitModel unit)
        {
            return GetUnitType(unit) == _UnitType.MECHANICAL_GROUND;
        }
        /// <summary>
        /// Any of the three acoustical types counts, subwoofers included.
        /// </summary>
        public static bool IsAcousticalUnit(UnitModel unit)
        {
            _UnitType found = GetUnitType(unit);
            switch (found)
            {
                case _UnitType.ACOUSTICAL_NON_SUB:
                case _UnitType.ACOUSTICAL_SUB:
                case _UnitType.ACOUSTICAL_POINT_SOURCE:
                    return true;
                default:
                    return false;
            }
        }
        public static bool IsSubwoofer(UnitModel unit)
        {
            return GetUnitType(unit)== _UnitType.ACOUSTICAL_SUB;
        }
        public static bool IsSuspensionBarUnit(UnitModel unit)
        {
            return GetUnitType(unit) == _UnitType.MECHANICAL_SUSPENSION_BAR;
        }
        public static bool IsMechanicalAdapterUnit(UnitModel unit)
        {
            return GetUnitType(unit) == _UnitType.MECHANICAL_ADAPTER;
        }
        public static bool IsNoFrameUnit(UnitModel unit)
        {
            return GetUnitType(unit) == _UnitType.NO_FRAME;
        }
        /// <summary>
        /// Builds the productConfigs key the same way Add does: a null config becomes '-1' and any
        /// other value its text, for example ProductId 'VTX_A8_AF' with config 4 gives
        /// 'VTX_A8_AF;4'.
        /// </summary>
        private static string GetKeyFromUnit(UnitModel unit)
        {
            var stringBuilder = unit.ProductId;

            if (unit.config != null)
            {

                stringBuilder = stringBuilder + KEY_DELIMITER + unit.config ;

            }
            else
            {
                stringBuilder += KEY_DELIMITER + NO_CONFIG_SCENARIO;
            }
            return stringBuilder;
        }

        /// <summary>
        /// Label first, unit id second, for example label 'TOP' and unit 'VTX_A5_AF' give
        /// 'TOP;VTX_A5_AF'.
        /// </summary>
        private string getKeyForOffsetDict(string accessoryId, string unitId)
        {
            return accessoryId + KEY_DELIMITER + unitId;
        }

        /// <summary>
        /// Records the 'T' array only for products whose misc data sets PMD_FOR_UI non-zero, so
        /// CaptureMiscInfo must have run for the id first. The cast to JObject happens only after
        /// that flag passes and throws if pmd is not an object; a 'T' that is missing or not an
        /// array is ignored.
        /// </summary>
        public void RegisterAnglesForUI(string id, in JToken pmd)
        {
            if (IsLabelTrue(id, "PMD_FOR_UI") && ((JObject)pmd).TryGetValue("T", out JToken angles) && angles.Type == JTokenType.Array)
            {
                if (dataForUI.ContainsKey(id))
                {
                    // A repeated call for the same id adds the array to the existing entry instead
                    // of creating a second one.
                    dataForUI[id].AddArrayProperty("T", (JArray)angles);
                }
                else
                {
                    PMDForCaller pmdCaller = new PMDForCaller(id);
                    pmdCaller.AddArrayProperty("T", (JArray)angles);
                    dataForUI.Add(id, pmdCaller);
                }
            }
        }

        /// <summary>
        /// For a product seen before, this only updates the existing mapper and refreshes the
        /// ground ranges. A first sight creates a mapper and then records the ground ranges too.
        /// </summary>
        public void CaptureMiscInfo(string thisUnitId, in JObject misc)
        {
            // Both branches register the misc values before the ground-range steps, which read
            // those values back through riggingConfigs.
            if (riggingConfigs.ContainsKey(thisUnitId))
            {
                riggingConfigs[thisUnitId].RegisterMiscInfo(misc);
                UpdateGroundRangeIfPresent(thisUnitId, "GROUND_MIN_ANGLE", "GROUND_MAX_ANGLE");
                UpdateGroundRangeIfPresent(thisUnitId, "GROUND_MIN_ANGLE_WITH_EB", "GROUND_MAX_ANGLE_WITH_EB");
            }
            else
            {
                // A product first seen here gets a mapper holding misc values only; a later
                // CaptureConfigInfo for the same id then throws on the duplicate key.
                ConfigMapper cfMapper = new ConfigMapper();
                cfMapper.RegisterMiscInfo(misc);
                riggingConfigs.Add(thisUnitId, cfMapper);
                UpdateGroundRangeIfPresent(thisUnitId, "GROUND_MIN_ANGLE", "GROUND_MAX_ANGLE");
                UpdateGroundRangeIfPresent(thisUnitId, "GROUND_MIN_ANGLE_WITH_EB", "GROUND_MAX_ANGLE_WITH_EB");
            }
        }

        /// <summary>
        /// A tag counts as present only when its value is non-zero, so a range whose min or max is
        /// 0 is not recorded. Each call appends, so capturing misc info twice for one product lists
        /// its range twice. Example: min -5 and max 10 add the tuple (-5, 10).
        /// </summary>
        private void UpdateGroundRangeIfPresent(string thisUnitId, string groundMinAngleTag, string groundMaxAngleTag)
        {
            if (IsLabelTrue(thisUnitId, groundMinAngleTag) &&
                    IsLabelTrue(thisUnitId, groundMaxAngleTag))
            {
                Tuple<float, float> rangeInGround = new Tuple<float, float>(GetValueFor(thisUnitId, groundMinAngleTag), GetValueFor(thisUnitId, groundMaxAngleTag));
                if (dataForUI.ContainsKey(thisUnitId))
                {
                    dataForUI[thisUnitId].range_in_ground.Add(rangeInGround);
                }
                else
                {
                    PMDForCaller pmdCaller = new PMDForCaller(thisUnitId);
                    pmdCaller.range_in_ground = new List<Tuple<float, float>>();
                    pmdCaller.range_in_ground.Add(rangeInGround);
                    dataForUI.Add(thisUnitId, pmdCaller);
                }
            }
        }

        /// <summary>
        /// Registers a mapper only when 'configs' is a non-empty array, and returns false with
        /// nothing stored otherwise. riggingConfigs.Add throws ArgumentException if the id already
        /// has a mapper, so a product's config info must be captured once and before its misc info.
        /// </summary>
        public bool CaptureConfigInfo(string thisUnitId, in JObject pmdt)
        {
            if (pmdt.TryGetValue("configs", out JToken configInfo) && configInfo.Type == JTokenType.Array && ((JArray)configInfo).Count() > 0)
            {
                ConfigMapper cfMapper = new ConfigMapper();
                cfMapper.InterpretConfig((JArray)configInfo);
                riggingConfigs.Add(thisUnitId, cfMapper);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the inner table for a new detail type on demand; adding the same label and unit
        /// under one detail type a second time throws ArgumentException.
        /// </summary>
        public void AddMiscDetails(string unitId   , string detailType , string accessoryDetail, SizeF valueOfDetail)
        {
            if (!(miscDetails.ContainsKey(detailType)))
            {
                miscDetails.Add(detailType , new Dictionary<string, SizeF>());
            }
            miscDetails[detailType].Add(getKeyForOffsetDict(accessoryDetail, unitId), valueOfDetail);
        }

        public string GetPMDForUI()
        {
            // Serializes only the dictionary values, so the output is a JSON array without the
            // product id keys.
            return Newtonsoft.Json.JsonConvert.SerializeObject(dataForUI.Values);
        }
        public void ClearPMDForUI()
        {
            dataForUI.Clear();
        }

        /// <summary>
        /// Returns -1 rather than null when the product has no mapper; otherwise the value the
        /// mapper derives from the given fields.
        /// </summary>
        public static int? GetRiggingConfigId(string unitId, JToken configFields)
        {
            int config = -1;

            if (riggingConfigs.TryGetValue(unitId, out ConfigMapper cfMapper))
            {
                config = cfMapper.GetRiggingConfigValue(configFields);
            }
            return config;
        }

        /// <summary>
        /// Builds a JSON object from the known keys and resolves it as GetRiggingConfigId does.
        /// ANGLE must be boxed as float and ORIENTATION, UNIT_POSITION, MODE_TYPE, USE_DF and
        /// USE_SIDES as int, because an unboxing cast needs the exact type; any other key is left
        /// out of the query.
        /// </summary>
        public static int? GetRiggingConfigIdForKnownKeys(string unitId, Dictionary<_ConfigKeys, object> configKeyValuePairs)
        {
            JObject knownKeysforProduc = new JObject();
            foreach (var key in configKeyValuePairs)
            {
                if(key.Key == _ConfigKeys.ANGLE) //Note: Why should angle be the left most switch instance, not being assigned as an Int. 
                {
                    knownKeysforProduc[ConfigMapper.getJsonTag(key.Key)] = new JValue((float)key.Value);
                }
                else if ( key.Key.Equals(_ConfigKeys.ORIENTATION) ||
                          key.Key.Equals(_ConfigKeys.UNIT_POSITION) ||
                          key.Key.Equals(_ConfigKeys.MODE_TYPE) ||
                          key.Key.Equals(_ConfigKeys.USE_DF) ||
                          key.Key.Equals(_ConfigKeys.USE_SIDES))
                {
                    knownKeysforProduc[ConfigMapper.getJsonTag(key.Key)] = new JValue((int)key.Value);
                }

            }
            return GetRiggingConfigId(unitId, knownKeysforProduc);
        }

        /// <summary>
        /// -1 when the product has no mapper or the unit has no config.
        /// </summary>
        public static int GetExtensionBarCount(UnitModel thisUnit)
        {
            int found = -1;
            if (riggingConfigs.TryGetValue(thisUnit.ProductId, out ConfigMapper cfMapper) && thisUnit.config != null)
            {
                found = cfMapper.GetExternalBarCount((int)thisUnit.config);
            }
            return found;
        }

        /// <summary>
        /// Falls back to REAR when the unit has no config or the product has no mapper; the
        /// mapper's value is cast to _Orientation as is.
        /// </summary>
        public static _Orientation GetExternalBarOrientation(UnitModel thisUnit)
        {
            if (thisUnit.config != null && riggingConfigs.TryGetValue(thisUnit.ProductId, out ConfigMapper cfMapper))
            {
                return (_Orientation)cfMapper.GetExternalBarOrientation((int)thisUnit.config);
            }
            else
            {
                return _Orientation.REAR;
            }
        }

        /// <summary>
        /// An extension bar orientation key takes precedence over a frame ORIENTATION key; with
        /// neither key, no config or no mapper the result is REAR.
        /// </summary>
        public static _Orientation GetConnectedFrameOrBarOrientation(UnitModel thisUnit)
        {
            if (thisUnit.config != null && riggingConfigs.TryGetValue(thisUnit.ProductId, out ConfigMapper cfMapper))
            {
                List<_ConfigKeys> keys = cfMapper.GetConfigKeys();
                if (keys.Contains(_ConfigKeys.EXT_BAR_ORIENTATION))
                {
                    return (_Orientation)cfMapper.GetExternalBarOrientation((int)thisUnit.config);
                }
                else if (keys.Contains(_ConfigKeys.ORIENTATION))
                {
                    return cfMapper.GetFrameOrientation((int)thisUnit.config);
                }
            }
            return _Orientation.REAR;
        }

        /// <summary>
        /// Empty string when the unit has no config or the product has no mapper.
        /// </summary>
        public static string GetExternalBarPosition(UnitModel thisUnit)
        {

            if (thisUnit.config != null && riggingConfigs.TryGetValue(thisUnit.ProductId, out ConfigMapper cfMapper))
            {
                return cfMapper.GetExternalBarPosition((int)thisUnit.config);
            }

            return string.Empty;
        }

        /// <summary>
        /// Frames and subwoofers take their orientation from the rigging config, falling back to
        /// REAR and FRONT respectively; every other type uses the unit's own orientation, or FRONT
        /// when that is null.
        /// </summary>
        public static _Orientation GetUnitOrientation(UnitModel thisUnit)
        {
            _Orientation orientation = _Orientation.REAR;

            switch (GetUnitType(thisUnit))
            {
                case _UnitType.MECHANICAL_FRAME:
                    orientation = GetFrameOrientation(thisUnit);
                    break;
                case _UnitType.ACOUSTICAL_SUB:
                    orientation = GetSubOrientation(thisUnit);
                    break;
                default:
                    orientation = thisUnit.orientation ?? _Orientation.FRONT;
                    break;
            }
            return orientation;
        }

        public static _Orientation GetFrameOrientation(UnitModel thisUnit)
        {

            _Orientation orientation = _Orientation.REAR;
            if (thisUnit.config != null && riggingConfigs.TryGetValue(thisUnit.ProductId, out ConfigMapper cfMapper))
            {
                orientation = cfMapper.GetFrameOrientation((int)thisUnit.config);
            }
            return orientation;
        }

        /// <summary>
        /// Reads the same mapper value as GetFrameOrientation but falls back to FRONT instead of
        /// REAR.
        /// </summary>
        public static _Orientation GetSubOrientation(UnitModel thisUnit)
        {
            _Orientation orientation = _Orientation.FRONT;
            if (thisUnit.config != null && riggingConfigs.TryGetValue(thisUnit.ProductId, out ConfigMapper cfMapper))
            {
                orientation = cfMapper.GetFrameOrientation((int)thisUnit.config);
            }
            return orientation;
        }

        /// <summary>
        /// A crossed extension bar position is reported as TOP; UNKNOWN when the product has no
        /// mapper.
        /// </summary>
        public static _Position GetFramePosition(string productId, int configId)
        {
            if (riggingConfigs.TryGetValue(productId, out ConfigMapper cfMapper))
            {
                _Position pos = (_Position)cfMapper.GetFramePosition(configId);
                return pos != _Position.EXTENSION_BARS_CROSSED ? pos : _Position.TOP;
            }
            return _Position.UNKNOWN;
        }
        /// <summary>
        /// Without a config, suspension bars are still placed at TOP and every other unit is
        /// UNKNOWN.
        /// </summary>
        public static _Position GetFramePosition(UnitModel thisUnit)
        {
            if (thisUnit.config != null)
            {
                return GetFramePosition(thisUnit.ProductId, (int)thisUnit.config);
            }
            else if (IsSuspensionBarUnit(thisUnit))
            {
                return _Position.TOP;
            }
            else
            {
                return _Position.UNKNOWN;
            }
        }

        public static bool IsLabelTrue(UnitModel thisUnit, string pointKey)
        {
            return IsLabelTrue(thisUnit.ProductId, pointKey) ;
        }

        /// <summary>
        /// Any non-zero value is true; a missing product or key reads 0 and so is false.
        /// </summary>
        private static bool IsLabelTrue(string productId, string pointKey)
        {
            return GetValueFor(productId, pointKey) != 0;
        }

        public static float GetValueFor(UnitModel thisUnit, string pointKey)
        {
            return GetValueFor(thisUnit.ProductId, pointKey);
        }

        /// <summary>
        /// Returns 0 when the product has no mapper or the mapper lacks the key, which callers
        /// cannot tell apart from a stored 0.
        /// </summary>
        public static float GetValueFor(string productId, string pointKey)
        {
            if (riggingConfigs.TryGetValue(productId, out ConfigMapper cfMapper))
            {
                if (cfMapper.TryGetValue(pointKey, out float points))
                {
                    return points;
                }
            }
            return 0;
        }
        public static float GetConnectingPointRadius(UnitModel thisUnit)
        {
            return GetValueFor(thisUnit, "HOLE_SIZE_FRAME");
        }

        /// <summary>
        /// isFlown picks the suspension angle label, otherwise the ground angle label; 0 when the
        /// label is absent.
        /// </summary>
        public static float GetAngleForFirstNonSubWoofer(string productId,bool isFlown)
        {
            string angleKey = isFlown 
                ? "FIRST_NON_SUB_SUSP_ANGLE_LABEL"
                :"FIRST_NON_SUB_GROUND_ANGLE_LABEL" ;
          return GetValueFor(productId, angleKey);
        }

        public static float GetAngleForFirstNonSub_UnderSub(string productId)
        {
            return GetValueFor(productId, "FIRST_NON_SUB_SUSP_ANGLE_LABEL_UNDER_SUB");
        }
        public static bool IsSinglePullBack(string productId)
        {
            return IsLabelTrue(productId, "SINGLE_PICK_POINT");
            //From Json -PMD-Misc :- Boolean var which tells if this unit has single/may have multiple PBs: 1 - True , 0 - False
        }
        public static float GetLimitPoinD(string productId) 
        {
            return GetValueFor(productId, "PULLBACK_POINT_LIMIT");
        }


        public static float GetWidth(string productId) 
        {
            return GetValueFor(productId, "WIDTH");
        }

        public static float GetDepth(string productId) 
        {
            return GetValueFor(productId, "DEPTH");

        }

        public static float GetSpeaderWeight(string productId)  
        {
            return GetValueFor(productId, "SPREADER_WEIGHT");

        }

        /// <summary>
        /// Products with an integrated extension bar use the bar hole size, all others the frame
        /// hole size; the spreader variant below always reads the bar hole size.
        /// </summary>
        public static float GetRiggingPointRadius(UnitModel thisUnit)
        {
            string key = "HOLE_SIZE_FRAME";
            if (ProductStore.IsAF_EB_Integrated(thisUnit.ProductId))
            {
                key = "HOLE_SIZE_EB";
            }
            return GetValueFor(thisUnit, key);
        }

        public static float GetRiggingPointRadiusSpreader(UnitModel thisUnit)
        {
            return GetValueFor(thisUnit, "HOLE_SIZE_EB");
        }

        public static float GetMaxLengthLH(string productId)
        {
            return GetValueFor(productId, "MAX_LENGTH");
        }

        public static float GetAngleOffsetV20(string productId)
        {
            return GetValueFor(productId, "ANGLE_OFFSET");
        }

        /// <summary>
        /// Uses the extension bar orientation when EB_INTEGRATED is set and the frame orientation
        /// otherwise. The indexer throws on an unregistered key, and the cast throws
        /// InvalidCastException when the stored unit is not a MechanicalFrameUnit.
        /// </summary>
        public PointF[] GetFrameSuspensionPoints(UnitModel unit, Tuple<int, int> frameSpan = null)
        {
            _Orientation frameDir = _Orientation.REAR;
            if (IsLabelTrue(unit, "EB_INTEGRATED"))
            {
                frameDir = GetExternalBarOrientation(unit);
            }
            else
            {
                frameDir = GetFrameOrientation(unit);
            }
            return ((MechanicalFrameUnit)this[unit]).GetSuspensionPoints(frameDir, frameSpan);
        }

        /// <summary>
        /// Same lookup and cast as GetFrameSuspensionPoints; nHole is passed through unchanged.
        /// </summary>
        public void GetAngleMinMaxForSingle(UnitModel unit, int nHole , out float Amin , out float Amax)
        {
                 ((MechanicalFrameUnit)this[unit]).GetAngleMinMaxForSingle(nHole, out Amin, out Amax);
        }

        /// <summary>
        /// Dispatches on the type recorded for the unit's id: frames read the limit of suspension
        /// point N, the three other mechanical types give their single limit, and any other type
        /// yields 0. N only matters for frames and must be a valid index into m_suspensionPoints.
        /// </summary>
        private static float GetSuspensionPointsLimit(BaseUnit unit, int N = 0)
        {
            float limit = 0;
            switch (GetUnitType(unit.m_Id))
            {
                case _UnitType.MECHANICAL_FRAME:
                    limit = ( (MechanicalFrameUnit)unit ).m_suspensionPoints[ N ].Limit;
                    break;
                case _UnitType.MECHANICAL_SUSPENSION_BAR:
                    limit = ( (MechanicalSuspensionBarUnit)unit ).GetSuspensionPointLimit();
                    break;
                case _UnitType.MECHANICAL_ADAPTER:
                    limit = ( (MechanicalAdapterUnit)unit ).GetSuspensionPointLimit();
                    break;
                case _UnitType.MECHANICAL_PULLBACK:
                    limit = ( (MechanicalPullBackUnit)unit ).GetSuspensionPointLimit();
                    break;
            }
            return limit;
        }

        /// <summary>
        /// Static variant that always reads point 0 and throws KeyNotFoundException when the unit's
        /// key was never added.
        /// </summary>
        public static float GetSuspensionPointsLimitForLimitGauge(UnitModel unit)
        {
            return GetSuspensionPointsLimit(productConfigs[GetKeyFromUnit(unit)]);
        }
        public float GetSuspensionPointsLimit(UnitModel unit, int N = 0)
        {
            // N selects which suspension point is read.
            return GetSuspensionPointsLimit(this[unit], N);
        }

        /// <summary>
        /// Picks the front point at the outer end: the lowest front index if the front span starts
        /// below the rear span, else the highest. Example: front {1,2,3} with rear {4,5} gives 1;
        /// front {4,5} with rear {1,2,3} gives 5. An empty span makes Min throw
        /// InvalidOperationException.
        /// </summary>
        public int GetDefaultFrontPoint(UnitModel unit)
        {
            int[] espFront = GetFrontPointSpan(unit);
            int[] espRear = GetRearPointSpan(unit);
            if (espFront.Min() < espRear.Min() )
            {
                return espFront.Min();
            }
            return espFront.Max();
        }

        /// <summary>
        /// Mirror of GetDefaultFrontPoint with the spans swapped, so espFront holds the rear span
        /// here. With front {1,2,3} and rear {4,5}, the rear min 4 is not below 1, so the result is
        /// the rear max 5.
        /// </summary>
        public int GetDefaultRearPoint(UnitModel unit)
        {
            int[] espFront = GetRearPointSpan(unit);
            int[] espRear = GetFrontPointSpan(unit);
            if (espFront.Min() < espRear.Min())
            {
                return espFront.Min();
            }
            return espFront.Max();
        }
        public int[] GetFrontPointSpan(UnitModel unit)
        {
            return ((MechanicalFrameUnit)this[unit]).GetFrontPointSpan();
        }
        public int[] GetRearPointSpan(UnitModel unit)
        {
            return ((MechanicalFrameUnit)this[unit]).GetRearPointSpan();
        }
        public int[] GetFrontPointSpanPB(UnitModel unit)
        {
            return ((MechanicalFrameUnit)this[unit]).GetFrontPointSpanPB();
        }
        /// <summary>
        /// Maps a BaseUnit subclass to its unit type through MEConstants.ClassTypeToEnumMap; Add
        /// uses it to fill productTypes.
        /// </summary>
        public static _UnitType GetEnumTypeFromClassType(Type type)
        {
            _UnitType mechanicalUnit = _UnitType.UNKNOWN;
            MEConstants.ClassTypeToEnumMap.TryGetValue(type, out mechanicalUnit);
            return mechanicalUnit;
        }

        public static bool IsProductType(UnitModel unit, _UnitType knownMechanicalUnitType)
        {
            return knownMechanicalUnitType == GetUnitType(unit);
        }

        public static _UnitType GetUnitType(UnitModel unit)
        {
            return GetUnitType(unit.ProductId);
        }

        /// <summary>
        /// Reads productTypes, which only holds units added since the most recent ProductStore was
        /// constructed.
        /// </summary>
        public static _UnitType GetUnitType(string productId)
        {
            _UnitType mechanicalUnit = _UnitType.UNKNOWN;
            productTypes.TryGetValue(productId, out mechanicalUnit);
            return mechanicalUnit;
        }
    }
}
