/*
 * Builds a lookup from rigging configuration entries in JSON to integer config ids and per-config
 * field values, and also keeps a table of scalar miscellaneous values. InterpretConfig must run
 * first. It takes the field names from the first entry's "fields" object, turns them into
 * _ConfigKeys in that order, and stores each entry under a key made by joining its field values
 * with a delimiter. GetRiggingConfigValue rebuilds the same key from an input token to find the
 * config id, while the Get accessors scan stored entries by config id and return -1 or an empty
 * string when none matches. A static enum-to-tag table, filled by the first constructor, supplies
 * the JSON property names.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace MechEngLib
{
    /// <summary>
    /// class to contain the mapping of the configurations based on the provided rigging input data
    /// </summary>
    public class ConfigMapper
    {
        /// <summary>
        /// Shared by all instances; maps each of the first nine _ConfigKeys values to its lowercase
        /// name, and is used both to recognise field names and to read JSON properties.
        /// </summary>
        private static Dictionary<_ConfigKeys, string> m_configKeyEnumToStringMap;

        //miscellaneous info pertaining to the overall distribution. will still use the same key-value mapping
        Dictionary<string, float> m_miscInfo = new Dictionary<string, float>();

        //list of config interpretation fields
        List<_ConfigKeys> m_configFields = new List<_ConfigKeys>();

        //dict mapper to read and interpret field values based on a key formed by config fields
        Dictionary<string, ConfigFields> m_mapper = new Dictionary<string, ConfigFields>();
        
        /// <summary>
        /// Prefixed to every value, so a key always starts with it; for fields read as "1" and "2"
        /// the key is ";1;2".
        /// </summary>
        private readonly string KEY_DELIMITER = ";";

        public ConfigMapper()
        {
            // Fills the static tag table only on first construction, so getJsonTag and
            // GetConfigKeyForJsonTag depend on a ConfigMapper having been created.
            staticDataInits();
        }

        private static void staticDataInits()
        {
            if (m_configKeyEnumToStringMap == null)
            {
                prepareConfigKeyStringToEnumMap();
            }
        }

        /// <summary>
        /// method to read and record the miscellaneous information contained with the rigging input file
        /// </summary>
        public void RegisterMiscInfo(in JObject misc)
        {
            // iterate through the available elements - can be more dynamic if required

            foreach (var token in misc.Children<JProperty>())
            {
                var prop = token;
                JToken value = prop.Value;

                // Only scalar properties are kept; nested arrays and objects are skipped.
                if (value.Type != JTokenType.Array && value.Type != JTokenType.Object)
                {
                    // Dictionary.Add throws if a name is already recorded, so registering the same
                    // misc object twice on one instance fails.
                    m_miscInfo.Add(prop.Name, value.Value<float>());
                }
            }
        }

        public bool TryGetValue(string pointKey, out int value)
        {
            float valueFloat;
            if (m_miscInfo.TryGetValue(pointKey, out valueFloat))
            {
                // The cast truncates toward zero, so a stored 2.7 yields 2.
                value = (int)valueFloat;
                return true;
            }
            else
            {
                // -1 goes with the false result when the key is absent.
                value = -1;
                return false;
            }
        }

        public bool TryGetValue(string pointKey, out float value)
        {
            return m_miscInfo.TryGetValue(pointKey, out value);
        }


        /// <summary>
        /// method to interpret the config field data, compose a dict of all the input cases available as defined by "fields"
        /// </summary>
        public void InterpretConfig(in JArray jsonValue)
        {
            if (jsonValue.Count() > 0) // any elements available for config data
            {
                // first prepare the config keys list to use for the reading and interpretation
                var validFields = ((JObject)jsonValue[0].Value<JToken>("fields")).Properties().ToList();

                foreach (var fieldKeyElem in validFields)
                {
                    var configKeyEnum = GetConfigKeyForJsonTag(fieldKeyElem.Name);
                    if (configKeyEnum != _ConfigKeys.INVALID)
                    {
                        m_configFields.Add(configKeyEnum);
                    }
                    else
                    {
                        // A field name that matches no known tag, even ignoring case, aborts
                        // interpretation; fields added before it stay in m_configFields.
                        throw new Exception(MethodInfo.GetCurrentMethod().ToString() + " : Unknown configfield");
                    }
                }

                // iterate the element list, tabulate the config fields
                foreach (var child in jsonValue.Children())
                {
                    // Uses the same field order as GetRiggingConfigValue, so lookups rebuild
                    // identical keys.
                    var key = GetUniqueKeyForConfig(child.Value<JToken>("fields"));
                    ConfigFields configObj;
                    PrepConfigFieldObjectFromJson(child.Value<int>("id"), child.Value<JToken>("fields"), out configObj);

                    // Indexer assignment means that of two elements with identical field values,
                    // only the later one is kept.
                    m_mapper[key] = configObj;
                }
            }
        }

        public int GetRiggingConfigValue(JToken inputFieldsFromSOLROZO)
        {
            ConfigFields foundConfigInfo;
            // Combinations that match no stored entry, including any lookup before InterpretConfig
            // has filled the map, give -1.
            string key = GetUniqueKeyForConfig(inputFieldsFromSOLROZO);
            if (m_mapper.TryGetValue(key, out foundConfigInfo))
            {
                return foundConfigInfo.config;
            }
            else
            {
                return -1;
            }
        }

        public List<_ConfigKeys> GetConfigKeys()
        {
            // Returns the live list rather than a copy, so changes by a caller affect later key
            // building and field reads.
            return m_configFields;
        }
        
        public int GetExternalBarCount(int configId)
        {
            return GetFieldValue(configId, _ConfigKeys.NUM_EXT_BAR);
        }

        public int GetExternalBarOrientation(int configId)
        {
            return GetFieldValue(configId, _ConfigKeys.EXT_BAR_ORIENTATION);
        }

        public _Orientation GetFrameOrientation(int configId)
        {
            // The stored int is cast straight to _Orientation, so -1 for a missing config passes
            // through as (_Orientation)(-1).
            return (_Orientation) GetFieldValue(configId, _ConfigKeys.ORIENTATION);
        }

        public int GetFramePosition(int configId)
        {
            return GetFieldValue(configId, _ConfigKeys.UNIT_POSITION);
        }

        public string GetExternalBarPosition(int configId)
        {
            string position = string.Empty;
            ConfigFields configFields;
            if (TryGetConfigDataForConfigId(configId, out configFields))
            {
                // Returns whatever string was read for the entry; the empty string comes back only
                // when no entry has this id.
                return configFields.extBarPosition;
            }

            return position;
        }

        /// <summary>
        /// Returns -1 when no entry has this id, or when configKey is not one of the four integer
        /// fields handled below, such as EXT_BAR_POSITION.
        /// </summary>
        private int GetFieldValue(int configId, _ConfigKeys configKey)
        {
            int orientation = -1;
            ConfigFields configFields;
            if (TryGetConfigDataForConfigId(configId, out configFields))
            {
                switch (configKey)
                {
                    case _ConfigKeys.EXT_BAR_ORIENTATION:// external bar orientation fetch
                        orientation = configFields.extBarOrientation;
                        break;
                    case _ConfigKeys.ORIENTATION: // frame unit orientation fetch
                        orientation = configFields.unitOrientation;
                        break;
                    case _ConfigKeys.NUM_EXT_BAR:
                        orientation = configFields.extBarCount;
                        break;
                    case _ConfigKeys.UNIT_POSITION:
                        orientation = configFields.unitPosition;
                        break;
                    default:
                        break;
                }
            }

            return orientation;
        }

        /// <summary>
        /// Linear scan over all stored entries; if ids repeat, the first one met in enumeration
        /// wins. On a miss it hands back a ConfigFields built with id -1 and returns false.
        /// </summary>
        private bool TryGetConfigDataForConfigId(int configId, out ConfigFields configFields)
        {
            bool found = false;
            foreach (var kvp in m_mapper)
            {
                var configFieldInfo = kvp.Value;

                if (configFieldInfo.config == configId)
                {
                    configFields = configFieldInfo;

                    return true;
                }
            }

            configFields = new ConfigFields(-1);
            return found;
        }

        private void PrepConfigFieldObjectFromJson(int configId, JToken availableConfigFields, out ConfigFields configFieldValueObject)
        {
            // Fields whose keys are not in m_configFields keep whatever the ConfigFields
            // constructor sets.
            configFieldValueObject = new ConfigFields(configId);

            // read in the data and store per key token
            foreach (var field in m_configFields)
            {
                ReadKeyDataToConfigFieldObject(field, availableConfigFields, ref configFieldValueObject);
            }
        }

        /// <summary>
        /// The declared type of each target field picks the GetFieldItemValue overload, so the
        /// field is parsed as float, int or string to match; keys not listed here leave the object
        /// untouched.
        /// </summary>
        private void ReadKeyDataToConfigFieldObject(_ConfigKeys fieldItemKey, JToken fieldsToken, ref ConfigFields configFieldKeyObject)
        {
            switch (fieldItemKey)
            {
                case _ConfigKeys.EXT_BAR_ORIENTATION:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.extBarOrientation);
                    break;
                case _ConfigKeys.EXT_BAR_POSITION:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.extBarPosition);
                    break;
                case _ConfigKeys.ORIENTATION:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.unitOrientation);
                    break;
                case _ConfigKeys.NUM_EXT_BAR:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.extBarCount);
                    break;
                case _ConfigKeys.UNIT_POSITION:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.unitPosition);
                    break;
                case _ConfigKeys.ANGLE:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.angle);
                    break;
                case _ConfigKeys.MODE_TYPE:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.modeType);
                    break;
                case _ConfigKeys.USE_DF:
                    GetFieldItemValue(fieldItemKey, fieldsToken, out configFieldKeyObject.useDF);
                    break;
            }
        }

        private string GetUniqueKeyForConfig(JToken availableConfigFields)
        {
            string key = string.Empty;
            foreach (var configKey in m_configFields)
            {
                // Each value is read as a string, so a null read adds only the delimiter, e.g.
                // ";;2".
                key += KEY_DELIMITER + GetFieldItemValue(configKey, availableConfigFields);
            }

            return key;
        }

        private void GetFieldItemValue(_ConfigKeys fieldItemKey, JToken fieldsToken, out float value)
        {
            // Unlike the int overload, this one has no -1 fallback.
            value = fieldsToken.Value<float>(getJsonTag(fieldItemKey));
        }
        private void GetFieldItemValue(_ConfigKeys fieldItemKey, JToken fieldsToken, out int value)
        {
            // The string probe detects a null read before the int conversion; such fields are
            // stored as -1, the same sentinel the getters return for a missing config.
            if (fieldsToken.Value<string>(getJsonTag(fieldItemKey)) != null)
            {
                value = fieldsToken.Value<int>(getJsonTag(fieldItemKey));
            }
            else
            {
                value = -1;
            }
        }
        private void GetFieldItemValue(_ConfigKeys fieldItemKey, JToken fieldsToken, out string value)
        {
            value = fieldsToken.Value<string>(getJsonTag(fieldItemKey));
        }

        private string GetFieldItemValue(_ConfigKeys fieldItemKey, JToken fieldsToken)
        {
            string value;
            GetFieldItemValue(fieldItemKey, fieldsToken, out value);

            return value;
        }

        private _ConfigKeys GetConfigKeyForJsonTag(string fieldName)
        {
            var configKey = _ConfigKeys.INVALID;
            foreach (var kvp in m_configKeyEnumToStringMap)
            {
                // Matching ignores case, so "Angle", "ANGLE" and "angle" all map to the same key;
                // INVALID is returned when nothing matches.
                if (fieldName.Equals(kvp.Value, StringComparison.OrdinalIgnoreCase))
                {
                    configKey = kvp.Key;
                    break;
                }
            }

            return configKey;
        }

        private static void prepareConfigKeyStringToEnumMap()
        {
            m_configKeyEnumToStringMap = new Dictionary<_ConfigKeys, string>();
            // Only enum values 0 through 8 are mapped, so getJsonTag throws KeyNotFoundException
            // for any other value.
            int length = 9;

            for (int i = 0; i < length; ++i)
            {
                // The tag text is the enum member's name in lowercase.
                m_configKeyEnumToStringMap.Add ((_ConfigKeys) i, ((_ConfigKeys)i).ToString().ToLower());
            }
        }

        public static string getJsonTag(_ConfigKeys enumKey)
        {
            // ANGLE is read from an uppercase property while all other tags are lowercase; JObject
            // property lookup is case-sensitive, so the input must spell them that way.
            if (enumKey == _ConfigKeys.ANGLE)
            {
                return m_configKeyEnumToStringMap[enumKey].ToUpper();
            }
            return m_configKeyEnumToStringMap[enumKey];
        }
    }
}
