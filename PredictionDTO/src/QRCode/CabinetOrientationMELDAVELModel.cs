/*
 * Pairs a cabinet number with a direction, both plain integers.
 */
namespace PredictionDTO.QRCode
{
    public class CabinetOrientationMELDAVELModel
    {
        public int Number { get; set; }
        public int Direction { get; set; }
    }
}
