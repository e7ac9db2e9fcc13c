/*
 * Names the parameter path segments, filter names and message kinds used to address DSP
 * parameters, along with enums for a parameter's level, sweep, reset mode, set result and value
 * format. Full paths join segments with DELIMITER, so PARAM_GROUP_ID is "system_group/array_id".
 */
using Newtonsoft.Json;
using System;

namespace Utilities
{
    public static class ParamConstants
    {
        public const string DELIMITER = "/";

        public const string SYSTEM_GROUP = "system_group";
        public const string ARRAY_ID = "array_id";
        public const string CIRCUIT_ID = "circuit_id";

        public const string MASTER_RESET = "master_reset";

        //Keystone Related Additions

        public const string PARAM_GROUP_ID = SYSTEM_GROUP + DELIMITER + ARRAY_ID;
        public const string PARAM_CIRCUIT_ID = SYSTEM_GROUP + DELIMITER + CIRCUIT_ID;

        public const string PARAM_MASTER_RESET = SYSTEM_GROUP + DELIMITER + MASTER_RESET;
        /// <summary>
        /// Built with a literal slash rather than DELIMITER, giving "system_group/master_bypass";
        /// it matches the other paths only while DELIMITER is "/".
        /// </summary>
        public const string PARAM_MASTER_BYPASS = SYSTEM_GROUP + "/" + "master_bypass";

        public const string P_SLOPE = "p_slope";
        public const string P_TYPE = "p_type";
        public const string P_BANDWIDTH = "p_bandwidth";
        public const string P_Q = "p_q";
        public const string P_ENABLE = "p_enable";
        public const string P_GAIN = "p_gain";
        public const string P_FREQUENCY = "p_frequency";

        /// <summary>
        /// Gain paths start with a slash and have a filter segment in the middle, giving
        /// "/asc/p_gain" and "/tdc/p_gain"; those middle segments are the same strings as
        /// ASC_FILTER and TDC_FILTER.
        /// </summary>
        public const string ASC_GAIN = "/asc/" + P_GAIN;
        public const string TDC_GAIN = "/tdc/" + P_GAIN;

        public const string ITECH_HD = "ITechHD";
        public const string SRX = "SRX";    

        public const string ASC_FILTER = "asc";
        public const string AAC_FILTER = "aac";
        public const string TDC_FILTER = "tdc";
        public const string UF1_FILTER = "uf1";
        public const string UF2_FILTER = "uf2";

        public const string PARAM_PUBLISH = "PARAM_PUBLISH";
        public const string VALUE_CHANGE = "VALUE_CHANGE";
        public const string ATTRIBUTE_CHANGE = "ATTRIBUTE_CHANGE";

        public const string DISABLED = "dis";
        public const string PARAMETER = "PARAMETER";
    }
    
    public enum _SweepType
    {
        TIME_KEEPER_SWEEP = 0,
        APP_SWEEP = 1,
        APP_SWEEP_ON_CLOSE = 2
    }

    /// <summary>
    /// UNKNOWN is -1, so a zero or default value of this enum is ARRAY, not UNKNOWN.
    /// </summary>
    public enum _ParamLevel
    {
        UNKNOWN = -1,
        ARRAY = 0,
        CIRCUIT = 1,
        ABOVE_ALL = 2
    }

    /// <summary>
    /// As with _ParamLevel, zero is DISABLED and UNKNOWN sits at -1.
    /// </summary>
    public enum _MasterReset
    {
        UNKNOWN = -1,
        DISABLED = 0,
        RESET_FROM_FE = 1,
        INTERNAL_ENABLE = 2
    }


    /// <summary>
    /// FAILED is 0, so an unset _SetStatus reads as a failure.
    /// </summary>
    public enum _SetStatus
    {
        FAILED = 0,
        UPDATED = 1,
        NO_CHANGE = 2
    }

    /// <summary>
    /// Each Description holds a short text name for the format, such as "norm" for NORMALIZED and
    /// "restricted" for RESTRICTED.
    /// </summary>
    public enum _FormatControl
    {
        [System.ComponentModel.Description("Unknown")]
        UNKNOWN = -1,

        [System.ComponentModel.Description("norm")]
        NORMALIZED = 0,     // 0.0 - 1.0
        [System.ComponentModel.Description("number")]
        NUMBER = 1,       // Free running number
        [System.ComponentModel.Description("string")]
        STRING = 2,       // String
        [System.ComponentModel.Description("var")]
        VARIANT = 3,      // Variant type - see string stored in variantType
        [System.ComponentModel.Description("int")]
        INTEGER = 4,      // Free running integer
        [System.ComponentModel.Description("restricted")]
        RESTRICTED = 5,   // Limited set of values

        /// <summary>
        /// Counts the six formats NORMALIZED through RESTRICTED (0 to 5), leaving out UNKNOWN at
        /// -1. A loop from 0 up to below NumOfEnums therefore visits each real format once.
        /// </summary>
        [System.ComponentModel.Description("NumOfEnums")]
        NumOfEnums = 6
    };
}
