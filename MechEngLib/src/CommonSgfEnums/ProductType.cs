/*
 * Product lines numbered from 0, so VTX is the default; each is labelled through Description.
 */
using System.ComponentModel;

namespace CommonSgfEnums
{
    public enum ProductType
    {
        [Description("VTX")]
        VTX = 0,
        [Description("SRX")]
        SRX = 1,
        [Description("VRX")]
        VRX = 2,
        [Description("AE")]
        AE = 3,
    }

}
