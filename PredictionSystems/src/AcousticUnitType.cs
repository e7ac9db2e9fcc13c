/*
 * Lists the kinds of acoustic unit an array can contain. Values are numbered from 0 in declaration
 * order, so inserting or reordering members changes the numbers behind existing ones.
 */
using System.ComponentModel;

namespace PredictionSystems
{
    public enum AcousticUnitType
    {
        [Description("PrimarySpeaker")]
        PrimarySpeaker,
        [Description("SecondarySpeaker")]
        SecondarySpeaker,
        [Description("Subwoofer")]
        Subwoofer,
        [Description("IdenticalPrimarySpeaker")]
        IdenticalPrimarySpeaker,
        [Description("IdenticalSecondarySpeaker")]
        IdenticalSecondarySpeaker,
        [Description("IdenticalSubwoofer")]
        IdenticalSubwoofer,
        [Description("CasterSubwoofer")]
        CasterSubwoofer,
        /// <summary>
        /// These members carry no Description attribute.
        /// </summary>
        Speaker, CenterSpeaker, Mechanical, PassiveSpeaker, PoweredSpeakerPMAdjSub, RearIndividual, Control, IdenticalLoudspeaker, QSub
    }
}
