using System;

namespace Utilities
{
    /// <summary>
    /// Defines how legacy circuit grouping should be migrated for a specific product family.
    /// </summary>
    public sealed class CircuitGroupingMigrationRule
    {
        public CircuitGroupingMigrationRule(string productId, string targetCircuitGroup, string maxVersionExclusive)
        {
            ProductId = productId;
            TargetCircuitGroup = targetCircuitGroup;
            // Parses the version text; an invalid string throws when the rule is built.
            MaxVersionExclusive = new Version(maxVersionExclusive);
        }

        /// <summary>
        /// Gets the product identifier this rule applies to.
        /// </summary>
        public string ProductId { get; }

        /// <summary>
        /// Gets the circuit grouping value that should be used after migration.
        /// </summary>
        public string TargetCircuitGroup { get; }

        /// <summary>
        /// Gets the exclusive maximum firmware version this migration supports.
        /// </summary>
        public Version MaxVersionExclusive { get; }
    }
}
