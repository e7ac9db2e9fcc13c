using System.Collections.Generic;


namespace PredictionDTO.RequestsDTO
{
    /// <summary>
    /// ExportRequestModel.
    /// </summary>
    public class ExportRequestModel
    {
        /// <summary>
        /// Gets or sets the exported file path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the planes to export.
        /// </summary>
        public List<string> Planes { get; set; }
    }
}
