using System.Collections.Generic;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Ucf;

namespace Infrastructure
{
    /// <summary>
    /// Out parameters that report which follow-up work an array property change needs: loading
    /// arrays, refreshing linked arrays, or recomputing SPL.
    /// </summary>
    public class ArrayPropertyOutParams
    {
        /// <summary>
        /// gets or sets to load gain or delay array is required or not
        /// </summary>
        public bool IsLoadArrayRequired { get; set; }

        /// <summary>
        /// gets or sets to out args of linked gain or delay array ids, which are also affected
        /// when user changes, for given gain or delay array
        /// </summary>
        public List<string> LinkedGainDelayArrayIds { get; set; }

        /// <summary>
        /// gets or sets to differentiate whether single acoustic data array can loaded or multiple acoustic
        /// data arrays can loaded
        /// </summary>
        public bool IsMultipleArrayLoad { get; set; }

        /// <summary>
        /// gets or sets the linked gain or delay array dtos
        /// </summary>
        public Acoustic2DData Acoustic2DData { get; set; }

        /// <summary>
        /// gets or sets to differentiate whether to refresh the spl again or not
        /// occurs when individual frequencies are changed in multiple arrays like max lemgth , max error phase and other properties.
        /// </summary>
        public bool IsSplRequired { get; set; }
    }
}
