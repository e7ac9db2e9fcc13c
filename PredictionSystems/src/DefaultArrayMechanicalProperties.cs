/*
 * Settable container for the default mechanical choices of an array: hardware id, array and mode
 * type, primary acoustic unit, preset, circuit group, extension bar and frame settings, suspension
 * type and a compatibility flag. It has no logic; callers fill it and read it back.
 */
using CommonSgfEnums;

namespace PredictionSystems
{
    public class DefaultArrayMechanicalProperties
    {
        public string DefaultHardwareID { get; set; }
        
        public ArrayType DefaultArrayType { get; set; }
        
        public ModeType DefaultModeType { get; set; }
        
        public bool HasPullBack { get; set; }

        public string DefaultPrimaryAcousticUnit { get; set; }

        public string DefaultPresetID { get; set; }

        public string DefaultCircuitGroup { get; set; }

        public bool HasExtensionBar { get; set; }

        public string DefaultExtensionBarPosition { get; set; }

        public string DefaultExtensionBarOrientation { get; set; }
        public string DefaultFrameOrientation { get; set; }

        public int DefaultExtBarCount { get; set; }

        /// <summary>
        /// Nullable, so a missing frame bar count stays distinct from a count of zero.
        /// </summary>
        public int? FrameBarCount { get; set; }

        public ArrayFrameSuspensionType ArrayFrameSuspensionType { get; set; }
        public bool IsRC500Compatible { get; set; }
    }
}
