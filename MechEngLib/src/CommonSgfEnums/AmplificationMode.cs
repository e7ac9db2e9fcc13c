/*
 * Amplifier channel configurations, each with a Description display label; NumOfEnums follows the
 * last real member.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public  enum AmplificationMode
    {
        Unknown = 0,
        [Description("Discrete")] Discrete = 1,
        [Description("Parallel")] Parallel = 2,
        [Description("4CH - Active")] Four_CH_Active = 3,
        [Description("2CH - BiAmp")] Two_CH_BiAmp = 4,
        /// <summary>
        /// Implicitly 5, one past Two_CH_BiAmp.
        /// </summary>
        NumOfEnums
    }
}
