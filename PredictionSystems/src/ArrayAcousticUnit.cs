/*
 * Plain data holder for one acoustic unit of an array: its name, type, product id and two
 * capability flags.
 */
namespace PredictionSystems
{
    public class ArrayAcousticUnit
    {
        public string AcousticUnitName { get; set; }
        public AcousticUnitType AcousticUnitType { get; set; }
        public string ProductId { get; set; }
        public bool HasAmplicationMode { get; set; }
        public bool IsCasterSupported { get; set; }
    }
}
