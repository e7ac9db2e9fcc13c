using PredictionDTO.AcousticsDTO;
using System;

namespace Infrastructure
{
    /// <summary>
    /// 2D post-processing data, together with the user action that triggered it.
    /// </summary>
    public class Spl2dPostprocessingEventArgs:EventArgs
    {
        /// <summary>
        /// Gets or sets the SPL2D post processing dto
        /// </summary>
        public Spl2dPostprocessing Spl2DPostprocessing { get; set; }

        /// <summary>
        /// Gets or sets the user action
        /// </summary>
        public string UserAction { get; set; }
    }
}
