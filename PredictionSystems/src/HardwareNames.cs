/*
 * Pairs one default hardware entry with the full collection of hardware key/value strings.
 */
using System.Collections.Generic;

namespace PredictionSystems
{
    public class HardwareNames
    {
        public KeyValuePair<string, string> DefaultHardware { get; set; }
        public Dictionary<string, string>  HardwareCollection { get; set; }
    }
}
