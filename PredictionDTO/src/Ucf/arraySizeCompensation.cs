/*
 * Pairs a system group array id with an enable flag and a dB value; the parameterless constructor
 * leaves all three at their defaults.
 */
using System;
using Newtonsoft.Json;

namespace PredictionDTO.Ucf
{
    public class ArraySizeCompensation: ICloneable
    {
        public string SystemGroupArrayId { get; set; }
        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; }
        [JsonProperty("dbValue")]
        public double DbValue { get; set; }

        public ArraySizeCompensation(string id, bool isEnabled = false, double dbValue = 0.0)
        {
            SystemGroupArrayId = id;
            IsEnabled = isEnabled;
            DbValue = dbValue;
        }

        public ArraySizeCompensation()
        {
            
        }

        /// <summary>
        /// MemberwiseClone gives a fully independent copy because every member is a string, bool or
        /// double.
        /// </summary>
        public object Clone()
        {
            var cloned = (ArraySizeCompensation)MemberwiseClone();
            return cloned;
        }
    }
}
