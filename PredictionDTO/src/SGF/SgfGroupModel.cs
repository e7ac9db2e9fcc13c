/*
 * Holds one group's ids, name, color, container count, type, array id, gain and delay, with
 * symmetry, mix and product type kept as CommonSgfEnums values.
 */
using System;

namespace PredictionDTO.SGF
{
    public class SgfGroupModel
    {
        public string Guid { get; set; }
        
        public string Id { get; set; }
        
        public string Name { get; set; }
        
        public string Color { get; set; }
        
        /// <summary>
        /// Typed as an enum here, while SGFGroups keeps Symmetry and ProductType as plain strings.
        /// </summary>
        public CommonSgfEnums.Symmetry Symmetry { get; set; }
        
        public CommonSgfEnums.MixTypes MixTypes { get; set; }
        
        public int NoOfContainers { get; set; }
        
        public CommonSgfEnums.ProductType ProductType { get; set; }
        
        public string Type { get; set; }
        
        public string ArrayId { get; set; }
        
        public double Gain { get; set; }
        
        public double Delay { get; set; }
    }

}
