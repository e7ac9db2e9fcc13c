/*
 * Lists array configurations with display names in Description attributes; unlike the enums beside
 * it, it carries no JSON converter attribute.
 */
using System.ComponentModel;

namespace PredictionSystems
{
    public enum Configuration
    {
        /// <summary>
        /// Unknown is 0, the value of an unset Configuration field.
        /// </summary>
        [Description("")]
        Unknown,
        [Description("Suspended Array")]
        SuspendedArray,
        [Description("Ground-stacked Array")]
        GroundStackArray,
        [Description("Suspended Subwoofer Array")]
        SuspendedSubwooferArray,
        [Description("Distributed Subwoofer Array")]
        DistributedSubwooferArray,
        [Description("Point-Source Array")]
        PointSource,
        /// <summary>
        /// Members from here on have no Description and mix naming styles, such as SINGLE and S60C.
        /// </summary>
        ArcDelay, ArcInterferenceBreaker, Array, DistributedPointLoudSpeakers, Double, Dual_Front_Back, F15WithSubs, Full, HorizontalY, Normal, S60, S60C, S60L, S70, SINGLE, SpatialDemux, SpeakerFW, VenueSynthesisDsp, VerticalX
    }
}
