/*
 * Extends parameter info with an id, format control, parameter level, default value, parent class
 * name, dependencies, decimal precision and a restricted flag. The full constructor forwards the
 * name, class, step, range, access and enums to the base. The base then keeps its "rw" access and
 * empty enum list when those arguments are null.
 */
using Utilities;
using System.Collections.Generic;

namespace PredictionDTO.CAS
{
    public class LACPanelParameterEnhancedInfo : LACPanelParameterInfo
    {
        public LACPanelParameterEnhancedInfo(string id, string name, string className, double stepSize,
            double min, double max, int? decimalPrecision, object defaultParamValue, _FormatControl formatControl, _ParamLevel paramLevel, 
            string parentClassName, string access, List<string> enums, List<string> dependsOn, bool isRestricted) : base(name, className, stepSize, min, max, access, enums)
        {
            _id = id;
            _formatControl = formatControl;
            _paramLevel = paramLevel;
            _defaultParamValue = defaultParamValue;
            _parentClassName = parentClassName;
            _dependsOn = dependsOn;
            _decimalPrecision = decimalPrecision;
            _isRestricted = isRestricted;
        }

        /// <summary>
        /// Leaves the get-only extras at their defaults; with no setters, only the full constructor
        /// can set them in code.
        /// </summary>
        public LACPanelParameterEnhancedInfo() : base()
        {
        }

        public _FormatControl _formatControl { get; }
        public _ParamLevel _paramLevel { get; }

        public string _parentClassName { get; set; }
        /// <summary>
        /// Unlike its neighbours, this is a public field rather than a property, and it stays
        /// writable after construction.
        /// </summary>
        public object _defaultParamValue;
        public List<string> _dependsOn { get; }
        public string _id { get; }

        public int? _decimalPrecision { get; }

        public bool _isRestricted { get; } 
    }
}
