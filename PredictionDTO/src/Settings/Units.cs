namespace PredictionDTO.Settings
{
	/// <summary>
	/// One selectable unit entry. IsDefault and IsSelected are independent flags, and nothing here
	/// keeps only one entry selected.
	/// </summary>
	public class Units
    {
        /// <summary>
        /// Gets value id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets value value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets a value indicating whether IsDefault.
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsSelected.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
