/*
 * Plain holder for one rigging configuration's field values; the constructor sets only config,
 * leaving the other fields at zero, or null for extBarPosition.
 */
using Newtonsoft.Json.Linq;


namespace MechEngLib
{
    public class ConfigFields
    {
        public ConfigFields(int configId)
        {
            config = configId;
        }
        public int extBarCount;
        public int extBarOrientation;
        public int unitOrientation;
        public int unitPosition;
        public string extBarPosition;
        public float angle;
        public int modeType;
        public int useDF;
        public int config;
    }
}
