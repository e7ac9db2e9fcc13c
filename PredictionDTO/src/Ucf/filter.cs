/*
 * Two filter shapes over one base. Filter is the editable record: it exposes the protected type
 * code as a numeric "type", adds array, name and CG fields, and supports copying and value
 * comparison. FilterForExport copies any filter's base values and writes "type" as the enum member
 * name instead of the number.
 */
using System;
using Newtonsoft.Json;

namespace PredictionDTO.Ucf
{
    public class FilterForExport : AbstractFilter
    {
        /// <summary>
        /// Casts the stored code to CommonSgfEnums.EQFilterType and takes its name; a code with no
        /// defined member comes out as its digits, e.g. 99 gives "99".
        /// </summary>
        [JsonProperty("type")]
        public string Type => Convert.ToString((CommonSgfEnums.EQFilterType)FilterType);

        public FilterForExport(AbstractFilter filterBase):base(filterBase)
        {

        }

        public FilterForExport(){}
    }
    public class Filter : AbstractFilter, ICloneable
    {
        public string SystemGroupArrayId { get; set; }
        public string FilterName { get; set; }
        public int? CGId { get; set; }
        public string CGName { get; set; }
        /// <summary>
        /// A plain field set only by direct assignment: Init, the copy constructor and Equals leave
        /// it out, while Clone copies it.
        /// </summary>
        public double BandWidth;
        [JsonProperty("type")]
        public int Type
        {
            get
            {
                return FilterType;
            }
            set
            {
                FilterType = value;
            }
        }

        public Filter(string systemGroupArrayId, string filterName, bool isEnabled,  int type, int frequency, double gain,
            double qOrSlope, string cgName = null, int? cgId = null)
        {
            Init(systemGroupArrayId, filterName, isEnabled, type, frequency, gain,qOrSlope, cgName, cgId);
        }

        private void Init(string systemGroupArrayId, string filterName, bool isEnabled, int type, int frequency, double gain,
            double qOrSlope, string cgName = null, int? cgId = null)
        {
            SystemGroupArrayId = systemGroupArrayId;
            FilterName = filterName;
            CGId = cgId;
            IsEnabled = isEnabled;
            Type = type;
            Frequency = frequency;
            Gain = gain;
            QOrSlope = qOrSlope;
            CGName = cgName;
        }
        public Filter()
        {
        }

        public Filter(Filter copyFilter)
        {
            Init(copyFilter.SystemGroupArrayId, copyFilter.FilterName, copyFilter.IsEnabled, copyFilter.Type, copyFilter.Frequency, copyFilter.Gain, copyFilter.QOrSlope, copyFilter.CGName, copyFilter.CGId);
        }

        public bool Equals(Filter rhs)
        {
            return Equals(this, rhs);
        }
        /// <summary>
        /// Compares nine values; Gain and QOrSlope use double.Equals, so two NaN gains count as
        /// equal where == would not. A null argument throws on first member access. Neither
        /// overload overrides object.Equals, so == and collection lookups still compare references.
        /// </summary>
        public bool Equals(Filter lhs, Filter rhs)
        {
            if (lhs.SystemGroupArrayId == rhs.SystemGroupArrayId &&
                lhs.FilterName == rhs.FilterName &&
                lhs.IsEnabled == rhs.IsEnabled &&
                lhs.Type == rhs.Type &&
                lhs.Frequency == rhs.Frequency &&
                lhs.Gain.Equals(rhs.Gain) &&
                lhs.QOrSlope.Equals(rhs.QOrSlope) &&
                lhs.CGName == rhs.CGName &&
                lhs.CGId == rhs.CGId )
                return true;
            return false;
        }

        /// <summary>
        /// Every member is a value type or string, so the memberwise copy shares nothing mutable,
        /// BandWidth included.
        /// </summary>
        public object Clone()
        {
            var cloned = (Filter)MemberwiseClone();
            return cloned;
        }
    }
}
