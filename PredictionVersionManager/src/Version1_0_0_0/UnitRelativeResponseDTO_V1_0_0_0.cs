using CommonSgfEnums;

namespace PredictionVersionManager.Version1_0_0_0
{
    /// <summary>
    /// Represents a unit relative to its loudspeaker.
    /// </summary>
    public class UnitRelativeResponseDTO_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets request id.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Gets or sets loudspeaker system id.
        /// </summary>
        public string LoudSpeakerSystemId { get; set; }

        /// <summary>
        /// Gets or sets unit relative id.
        /// </summary>
        public string UnitRelativeId { get; set; }

        /// <summary>
        /// Gets or sets generated loudspeaker id.
        /// </summary>
        public string GeneratedLoudSpeakerId { get; set; }

        /// <summary>
        /// Gets or sets product id.
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// Gets or sets unit type.
        /// </summary>
        public int UnitType { get; set; }

        /// <summary>
        /// Gets or sets relative X position.
        /// </summary>
        public double UnitRelativePosX { get; set; }

        /// <summary>
        /// Gets or sets relative Y position.
        /// </summary>
        public double UnitRelativePosY { get; set; }

        /// <summary>
        /// Gets or sets relative Z position.
        /// </summary>
        public double UnitRelativePosZ { get; set; }

        /// <summary>
        /// Gets or sets acoustical center X.
        /// </summary>
        public float? AcousticalCenterX { get; set; }

        /// <summary>
        /// Gets or sets acoustical center Y.
        /// </summary>
        public float? AcousticalCenterY { get; set; }

        /// <summary>
        /// Gets or sets acoustical center Z.
        /// </summary>
        public float? AcousticalCenterZ { get; set; }

        /// <summary>
        /// Gets or sets relative horizontal angle.
        /// </summary>
        public double UnitRelativeHAngle { get; set; }

        /// <summary>
        /// Gets or sets relative vertical angle.
        /// </summary>
        public double UnitRelativeVAngle { get; set; }

        /// <summary>
        /// Gets or sets relative roll angle.
        /// </summary>
        public double UnitRelativeRollAngle { get; set; }

        /// <summary>
        /// Gets or sets preset.
        /// </summary>
        public string Preset { get; set; }

        /// <summary>
        /// Gets or sets circuit grouping.
        /// </summary>
        public int CircuitGrouping { get; set; }

        /// <summary>
        /// Gets or sets mechanical unit id.
        /// </summary>
        public string MechanicalUnitId { get; set; }

        /// <summary>
        /// Gets or sets gain.
        /// </summary>
        public double Gain { get; set; }

        /// <summary>
        /// Gets or sets position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets pin position.
        /// </summary>
        public string PinPosition { get; set; }

        /// <summary>
        /// Gets or sets orientation.
        /// </summary>
        public int Orientation { get; set; }

        /// <summary>
        /// Gets or sets amplification mode.
        /// </summary>
        public AmplificationMode AmplificationMode { get; set; }
    }
}
