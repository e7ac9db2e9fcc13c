using CommonSgfEnums;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using System.Collections.Generic;

namespace PredictionVersionManager.Version1_0_0_0
{
    /// <summary>
    /// Represents a loudspeaker of a system group.
    /// </summary>
    public class LoudSpeakerDTO_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets request id.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Gets or sets generated loudspeaker id.
        /// </summary>
        public string GeneratedLoudSpeakerId { get; set; }

        /// <summary>
        /// Gets or sets system group loudspeaker name.
        /// </summary>
        public string SystemGroupLoudSpeakerName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether rays are shown.
        /// </summary>
        public bool ShowRays { get; set; }

        /// <summary>
        /// Gets or sets number of cabinets.
        /// </summary>
        public int NoOfCabinets { get; set; }

        /// <summary>
        /// Gets or sets other details.
        /// </summary>
        public OtherDetails OtherDetails { get; set; }

        /// <summary>
        /// Gets or sets delay.
        /// </summary>
        public double Delay { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether delay is locked.
        /// </summary>
        public bool LockDelay { get; set; }

        /// <summary>
        /// Gets or sets amplifier.
        /// </summary>
        public string Amplifier { get; set; }

        /// <summary>
        /// Gets or sets input gain.
        /// </summary>
        public double InputGain { get; set; }

        /// <summary>
        /// Gets or sets boundary.
        /// </summary>
        public string Boundary { get; set; }

        /// <summary>
        /// Gets or sets offset.
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// Gets or sets position.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets or sets orientation.
        /// </summary>
        public SubWooferOrientation Orientation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether mixed products are allowed.
        /// </summary>
        public bool IsMixProductsAllowed { get; set; }

        /// <summary>
        /// Gets or sets loudspeaker layout.
        /// </summary>
        public LoudSpeakerLayout_V1_0_0_0 LoudSpeakerLayout { get; set; } = new LoudSpeakerLayout_V1_0_0_0();

        /// <summary>
        /// Gets or sets loudspeaker aiming.
        /// </summary>
        public LoudSpeakerAiming_V1_0_0_0 LoudSpeakerAiming { get; set; } = new LoudSpeakerAiming_V1_0_0_0();

        /// <summary>
        /// Gets or sets loudspeaker properties.
        /// </summary>
        public LoudSpeakerProperties LoudSpeakerProperties { get; set; } = new LoudSpeakerProperties();

        /// <summary>
        /// Gets or sets relative units.
        /// </summary>
        public List<UnitRelativeResponseDTO_V1_0_0_0> UnitsRelative { get; set; } = new List<UnitRelativeResponseDTO_V1_0_0_0>();

        /// <summary>
        /// Gets or sets loudspeaker frames.
        /// </summary>
        public LoudSpeakerFrames LoudSpeakerFrames { get; set; } = new LoudSpeakerFrames();
    }

    /// <summary>
    /// Represents the layout of a loudspeaker.
    /// </summary>
    public class LoudSpeakerLayout_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets absolute position.
        /// </summary>
        public LoudSpeakerAbsolutePosition LoudSpeakerAbsolutePosition { get; set; } = new LoudSpeakerAbsolutePosition();

        /// <summary>
        /// Gets or sets relative position.
        /// </summary>
        public LoudSpeakerRelativePosition LoudSpeakerRelativePosition { get; set; } = new LoudSpeakerRelativePosition();
    }

    /// <summary>
    /// Represents the aiming of a loudspeaker.
    /// </summary>
    public class LoudSpeakerAiming_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets horizontal angle.
        /// </summary>
        public double LoudSpeakerHAngle { get; set; }

        /// <summary>
        /// Gets or sets vertical angle.
        /// </summary>
        public double LoudSpeakerVAngle { get; set; }

        /// <summary>
        /// Gets or sets roll angle.
        /// </summary>
        public double LoudSpeakerRollAngle { get; set; }
    }
}
