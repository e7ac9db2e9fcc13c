/*
 * Bundles an Acoustic2DRequest with a list of SplodFrequency items and a panel-setting flag.
 */
using Infrastructure;

namespace PredictionAPIHandler.Handlers
{
    public class SplodRequest
    {
        public Acoustic2DRequest Acoustic2DRequest { get; set; }
        public List<SplodFrequency> SplodFrequencies { get; set; }
        public bool IsPanelSetting { get; set; }
    }
}
