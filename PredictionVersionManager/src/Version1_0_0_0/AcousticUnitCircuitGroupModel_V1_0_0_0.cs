namespace PredictionVersionManager.Version1_0_0_0
{
    /// <summary>
    /// Model for acoustic unit and circuit group for autosplay.
    /// </summary>
    public class AcousticUnitCircuitGroupModel_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets acoustic unit id
        /// </summary>
        public string AcousticUnitId { get; set; }

        /// <summary>
        /// Gets or sets system group array id
        /// </summary>
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// Gets or sets circuit id
        /// </summary>
        public int CircuitId { get; set; }

        /// <summary>
        /// Gets or sets circuit name
        /// </summary>
        public string CircuitName { get; set; }

        /// <summary>
        /// Gets or sets circuit color
        /// </summary>
        public string Color { get; set; }
    }
}
