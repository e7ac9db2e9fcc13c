/*
 * Loudspeaker array layouts, each with a display label in its Description attribute.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum ArrayType
    {
        /// <summary>
        /// Unknown is 0, the default value of any uninitialized ArrayType field.
        /// </summary>
        [Description("")] Unknown = 0,
        [Description("Suspended Array")] SuspendedArray = 1,
        [Description("Ground-stacked Array")] GroundStackArray = 2,
        [Description("Suspended Subwoofer Array")] SuspendedSubwooferArray = 3,
        [Description("Distributed Subwoofer Array")] DistributedSubwooferArray = 4,
        [Description("Point-Source Array")] PointSource = 5,
        /// <summary>
        /// Implicitly 6, one past PointSource.
        /// </summary>
        NumOfEnums
    }

}
