/*
 * Plain container of default and maximum counts, for arrays and for the cabinets in them.
 */
namespace PredictionSystems.Models
{
    public class DefaultAndMaxArrayCabinetCount
    {
        public int DefaultArrayCount { get; set; }
        public int MaxArrayCount { get; set; }
        public int DefaultCabinetCount { get; set; }
        public int MaxCabinetCount { get; set; }
    }
}
