/*
 * Properties of one subwoofer position: its id, orientation and cabinet count. Per-cabinet data is
 * keyed by string, and each key maps to a list of sections holding a unit id, type, delay, gain
 * and a rear flag.
 */
using CommonSgfEnums;
using System.Collections.Generic;

namespace PredictionDTO.ArrayTemplate
{
    public class MeldavelPropertiesModel
    {
        public string PositionId { get; set; }
        public SubWooferOrientation PositionOrientation { get; set; }
        public int NoOfCabinets { get; set; }
        /// <summary>
        /// Starts null, and nothing here ties its number of keys to NoOfCabinets.
        /// </summary>
        public Dictionary<string, List<MeldavelSubwooferPropertiesSectionModel>> CabinetsData { get; set; }
    }

    public class MeldavelSubwooferPropertiesSectionModel
    {
        public string SubwooferUnitId { get; set; }
        public string SubwooferType { get; set; }
        public double Delay { get; set; }
        public double Gain { get; set; }
        public bool IsRear { get; set; }
    }
}
