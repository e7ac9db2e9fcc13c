using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// gets the out args of SPLOD SYmmetry over individual frequencies
    /// </summary>
    public class SplodIndividualFrequnciesOutParams
    {
        /// <summary>
        /// the id is array id or axis id whichever the generate is triggered for
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// the frequency which need to be enabled for symmetry
        /// </summary>
        public double? EnabledFrequency { get; set; }

        /// <summary>
        /// the changed frequency/updated frequency base on frequency chanages
        /// </summary>
        public double? ChangedFrequency { get; set; }

        /// <summary>
        /// the old frequency before changing to updated frequency
        /// </summary>
        public bool IsFrequencyDisabled { get; set; }
    }

    /// <summary>
    /// Used in Generating Dictionary of Id and Frequency 
    /// </summary>
    public class SplodFrequency
    {
        /// <summary>
        /// Id and frequency pair used as a dictionary entry.
        /// </summary>
        public string Id { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// gets or sets the acoustic2D Request object
    /// </summary>
    public class Acoustic2DRequest
    {
        /// <summary>
        /// Bundles one array's 2D acoustic request with the loaded array data and tab state.
        /// </summary>
        public string SystemGroupArrayId { get; set; }

        public Acoustic2DData Acoustic2DData { get; set; }

        public string PropertyRequestId { get; set; }

        public PredictionDTO.Ucf.NewAceArraysDto NewAceArraysDto { get; set; }

        public string UndoRedoActionName { get; set; }

        public string ActiveTab { get; set; }

        public bool IsSplActiveTabChanged { get; set; }

        public Spl2dPostprocessing Spl2DPostprocessing { get; set; }

        public bool IsOffAxis { get; set; } = false;
    }
}
