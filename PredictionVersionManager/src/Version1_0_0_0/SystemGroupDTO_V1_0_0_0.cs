using CommonSgfEnums;
using PredictionDTO.Meldavel;
using System.Collections.Generic;

namespace PredictionVersionManager.Version1_0_0_0
{
    /// <summary>
    /// Represents a system group.
    /// </summary>
    public class SystemGroupDTO_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets request id.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Gets or sets system group id.
        /// </summary>
        public string SystemGroupId { get; set; }

        /// <summary>
        /// Gets or sets loudspeaker system id.
        /// </summary>
        public string LoudSpeakerSystemId { get; set; }

        /// <summary>
        /// Gets or sets system group name.
        /// </summary>
        public string SystemGroupName { get; set; }

        /// <summary>
        /// Gets or sets color.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// Gets or sets configuration.
        /// </summary>
        public string Configuration { get; set; }

        /// <summary>
        /// Gets or sets number of loudspeakers.
        /// </summary>
        public int NoOfLoudSpeakers { get; set; }

        /// <summary>
        /// Gets or sets number of cabinets.
        /// </summary>
        public int NoOfCabinets { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the group is muted.
        /// </summary>
        public bool IsMute { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the group is solo.
        /// </summary>
        public bool IsSolo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the group is hidden.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets or sets limit indication.
        /// </summary>
        public bool LimitIndication { get; set; }

        /// <summary>
        /// Gets or sets facing direction.
        /// </summary>
        public string FacingDirection { get; set; }

        /// <summary>
        /// Gets or sets axis alignment.
        /// </summary>
        public string AxisAlignment { get; set; }

        /// <summary>
        /// Gets or sets symmetry state.
        /// </summary>
        public bool SymmetryState { get; set; }

        /// <summary>
        /// Gets or sets loudspeaker spacing.
        /// </summary>
        public double LoudSpeakerSpacing { get; set; }

        /// <summary>
        /// Gets or sets method.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether mixed product types are allowed.
        /// </summary>
        public bool AllowMixedProductTypes { get; set; }

        /// <summary>
        /// Gets or sets opening angle.
        /// </summary>
        public int OpeningAngle { get; set; }

        /// <summary>
        /// Gets or sets view points.
        /// </summary>
        public ViewPointModel ViewPoints { get; set; }

        /// <summary>
        /// Gets or sets loudspeakers.
        /// </summary>
        public List<LoudSpeakerDTO_V1_0_0_0> LoudSpeakerDTO { get; set; } = new List<LoudSpeakerDTO_V1_0_0_0>();

        /// <summary>
        /// Gets or sets orientation.
        /// </summary>
        public SubWooferOrientation Orientation { get; set; } = SubWooferOrientation.Column;
    }
}
