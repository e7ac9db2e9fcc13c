/*
 * Three states, Unknown, Allowed and Not Allowed, each with a Description display label.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum MixTypes
    {
        [Description("")]
        Unknown = 0,
        [Description("Allowed")]
        Allowed = 1,
        [Description("Not Allowed")]
        NotAllowed = 2
    }
}
