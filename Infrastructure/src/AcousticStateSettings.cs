using System;

namespace Infrastructure
{
    /// <summary>
    /// Process-wide acoustic UI state held in static properties. It is shared by every caller and
    /// has no synchronization.
    /// </summary>
    public static class AcousticStateSettings
    {
        /// <summary>
        /// Gets or sets value of is_3d_mapping_on boolean value.
        /// </summary>
        public static bool Is3dMappingOn { get; set; }

        /// <summary>
        /// Gets or sets value of 3d active tab.
        /// </summary>
        public static string ThreeDActiveTab { get; set; } = "coverage";

        /// <summary>
        /// Gets or sets value of 2d active tab.
        /// </summary>
        public static string TwoDActiveTab { get; set; } = "None".ToLower();

        /// <summary>
        /// Gets or sets value of activeMode.
        /// </summary>
        public static string ActiveMode { get; set; } = "3D";

        /// <summary>
        /// Gets or sets value of active SystemGroup ArrayId
        /// </summary>
        public static string ActiveSystemGroupArrayId { get; set; }

        /// <summary>
        /// Gets or sets value of active MeldavelSystemGroup Id
        /// </summary>
        public static string ActiveMeldavelSystemGroupId { get; set; }

        /// <summary>
        /// Gets or sets value of delay optimizer state
        /// </summary>
        public static bool IsDelayOptimizer { get; set; }
    }
}
