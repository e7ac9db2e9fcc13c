/*
 * Describes one array's placement and set-up: position, horizontal, vertical and roll angles,
 * boundary and offset, gain, predelay, directivity method, off-axis angles and horn orientation.
 * No property has a JsonProperty attribute, so Newtonsoft would use the names as written.
 */
using Newtonsoft.Json;
using CommonSgfEnums;

namespace PredictionDTO.AcousticsDTO
{
    public class ArrayDefinition
    {
        public string Id { get; set; }
        public double PosX { get; set; }
        public double PosY { get; set; }
        public double PosZ { get; set; }
        public double HAngle { get; set; }
        public double VAngle { get; set; }
        public double RollAngle { get; set; }
        public string Boundary { get; set; }
        public double BoundaryOffset { get; set; }
        public double InputGain { get; set; }
        public double Predelay { get; set; }
        public bool LockPredelay { get; set; }
        public string DirectivityMethod { get; set; }
        public string Boundary3Dxx { get; set; }
        public string Boundary3Dyy { get; set; }
        public string Boundary3Dzz { get; set; }
        /// <summary>
        /// The aim, top, left and mean position coordinates are nullable. Each can be left unset
        /// (null) on its own, unlike the plain double fields, which default to zero.
        /// </summary>
        public double? AimX { get; set; }
        public double? AimY { get; set; }
        public double? AimZ { get; set; }
        public double? TopX { get; set; }
        public double? TopY { get; set; }
        public double? TopZ { get; set; }
        public double? LeftX { get; set; }
        public double? LeftY { get; set; }
        public double? LeftZ { get; set; }
        public double? MeanRelPosX { get; set; }
        public double? MeanRelPosY { get; set; }
        public double? MeanRelPosZ { get; set; }
        public double? MeanPosX { get; set; }
        public double? MeanPosY { get; set; }
        public double? MeanPosZ { get; set; }
        public bool IsPatchesNeeded { get; set; }
        public HornOrientation HornOrientation { get; set; }
        public double OffAxisAngle { get; set; }
        public double OffAxisVAngle { get; set; }
    }
}
