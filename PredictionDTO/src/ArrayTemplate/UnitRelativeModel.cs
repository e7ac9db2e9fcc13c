/*
 * A gain and delay pair for a unit, both doubles.
 */
namespace PredictionDTO.ArrayTemplate
{
    public class UnitRelativeModel
    {
        public double Gain { get; set; }
        public double Delay { get; set; }
    }
}
