using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Central list of migration rules that translate control-grouping legacy settings into circuit grouping.
    /// </summary>
    public static class CircuitGroupingMigrations
    {
        /// <summary>
        /// Gets the supported migration rules.
        /// </summary>
        public static readonly IReadOnlyList<CircuitGroupingMigrationRule> Rules = new[]
        {
            new CircuitGroupingMigrationRule("VTX_B28", "1 x Box", "6.1.0.0"),
            new CircuitGroupingMigrationRule("VTX_B35", "1 x Box", "6.1.0.0"),
            new CircuitGroupingMigrationRule("VTX_B35G", "1 x Box", "6.1.0.0")
        };
    }
}
