/*
 * Carries the inputs for placing one loudspeaker array in 3D: system id, configuration, cabinet
 * and position counts, and the array's origin coordinates.
 */
namespace PredictionDTO.ArrayTemplate
{
    public class Array3DInfoRequestModel
    {
        public string LoudSpeakerSystemId { get; set; }
        public string Configuration { get; set; }
        public int NoOfCabinets { get; set; }
        public int NoOfPositions { get; set; }
        public double ArrayPosX { get; set; }
        public double ArrayPosY { get; set; }
        public double ArrayPosZ { get; set; }
    }
}
