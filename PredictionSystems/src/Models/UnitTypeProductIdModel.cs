/*
 * Pairs an acoustic unit type with a product id, an amplification flag and horizontal and vertical
 * off-axis values.
 */
namespace PredictionSystems.Models
{
    public class UnitTypeProductIdModel
    {
        public AcousticUnitType UnitType { get; set; }
        public string ProductId { get; set; }
        public bool HasAmplicationMode { get; set; }
        /// <summary>
        /// Only code in this assembly can set this.
        /// </summary>
        public bool IsCasterSupported { get; internal set; }
        public double OffAxis { get; set; }
        public double OffAxisV { get; set; }
        public double OffAxisWhenRolledObs90Deg { get; set; }
        public double OffAxisVWhenRolledObs90Deg { get; set; }
    }
}
