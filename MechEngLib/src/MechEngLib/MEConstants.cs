using System;
using System.Collections.Generic;

namespace MechEngLib
{
    /// <summary>
    /// Product ids, misc keys and unit-type groupings shared by the engine.
    /// </summary>
    public static class MEConstants
    {
        public const string HAS_ADDITIONAL_OBJ = "HAS_ADDITIONAL_OBJ";

        public const string VTX_A6 = "VTX_A6";
        public const string VTX_A8 = "VTX_A8";
        public const string VTX_A12 = "VTX_A12";
        public const string VTX_A12W = "VTX_A12W";
        public const string VTX_V20 = "VTX_V20";

        /// <summary>
        /// Frames that can be flown or ground stacked; their UNIT_POSITION config follows the array type.
        /// </summary>
        public static readonly HashSet<string> DUAL_MODE = new HashSet<string> { "VTX_V20_AF", "VTX_V25_AF", "VRX_AF", "VRX_AF_II", "VRX_SMAF", "VT_4889_AF" };

        private static readonly HashSet<string> MINI_FRAMES = new HashSet<string> { "VTX_A6_MF", "VTX_A8_MF" };

        public static readonly Dictionary<Type, _UnitType> ClassTypeToEnumMap = new Dictionary<Type, _UnitType>
        {
            { typeof(BaseUnit), _UnitType.BASE_UNIT_TYPE },
            { typeof(AcousticalUnit), _UnitType.ACOUSTICAL_NON_SUB },
            { typeof(AcousticalSubUnit), _UnitType.ACOUSTICAL_SUB },
            { typeof(AcousticalPointSourceUnit), _UnitType.ACOUSTICAL_POINT_SOURCE },
            { typeof(MechanicalFrameUnit), _UnitType.MECHANICAL_FRAME },
            { typeof(MechanicalFrameInGroundUnit), _UnitType.MECHANICAL_FRAME },
            { typeof(MechanicalAdapterUnit), _UnitType.MECHANICAL_ADAPTER },
            { typeof(MechanicalSuspensionBarUnit), _UnitType.MECHANICAL_SUSPENSION_BAR },
            { typeof(MechanicalBasePlateUnit), _UnitType.MECHANICAL_BASEPLATE },
            { typeof(MechanicalPullBackUnit), _UnitType.MECHANICAL_PULLBACK },
            { typeof(MechanicalGroundUnit), _UnitType.MECHANICAL_GROUND },
            { typeof(NoFrame), _UnitType.NO_FRAME },
        };

        public static bool IsMiniFrame(string productId) => MINI_FRAMES.Contains(productId);

        /// <summary>
        /// Mechanical hardware (frames, bars, adapters, plates, pull-backs, ground parts), drawn as frame units.
        /// </summary>
        public static bool IsAFrameUnit(_UnitType unitType) => unitType >= _UnitType.MECHANICAL_FRAME && unitType <= _UnitType.MECHANICAL_GROUND;

        /// <summary>
        /// The ground hardware a ground stack stands on is what its frame view shows.
        /// </summary>
        public static bool ShouldShowUpInGroundStackForFrameView(_UnitType unitType) =>
            unitType == _UnitType.MECHANICAL_FRAME || unitType == _UnitType.MECHANICAL_BASEPLATE || unitType == _UnitType.MECHANICAL_GROUND;
    }

    /// <summary>
    /// Config ids of frames that the engine looks up directly.
    /// </summary>
    public enum _Frame { DEFAULT = 1, SUB_DOLLY = 2 }

    /// <summary>
    /// Config ids of pull-backs that the engine looks up directly.
    /// </summary>
    public enum _Pullback { LHLINK = 3 }
}
