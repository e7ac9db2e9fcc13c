/*
 * Plain data holder for a product id with its horizontal and vertical off-axis angles, plus a
 * second pair.
 */
namespace PredictionSystems
{
    public class ArrayOffAxisAngles
    {
        public string ProductId { get; set; }
        public double OffAxisAngle { get; set; }
        public double OffAxisVAngle { get; set; }
        public double OffAxisAngleWhenRolledObs90Deg { get; set; }
        public double OffAxisVAngleWhenRolledObs90Deg { get; set; }
    }
}
