/*
 * Shared base for filter records: four public values serialize to JSON, while the protected type
 * code stays out of JSON until a subclass exposes it under "type".
 */
using Newtonsoft.Json;

namespace PredictionDTO.Ucf
{
    public abstract class AbstractFilter
    {
        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("frequency")]
        public int Frequency { get; set; }

        [JsonProperty("gain")]
        public double Gain { get; set; }

        [JsonProperty("qOrSlope")]
        public double QOrSlope { get; set; }

        protected int FilterType { get; set; }

        public AbstractFilter()
        {
        }

        /// <summary>
        /// Copies all five values, the type code included; a null source throws.
        /// </summary>
        public AbstractFilter(AbstractFilter copyFilterBaseObj)
        {
            IsEnabled = copyFilterBaseObj.IsEnabled;
            Frequency = copyFilterBaseObj.Frequency;
            Gain = copyFilterBaseObj.Gain;
            QOrSlope = copyFilterBaseObj.QOrSlope;
            FilterType = copyFilterBaseObj.FilterType;
        }
    }
}
