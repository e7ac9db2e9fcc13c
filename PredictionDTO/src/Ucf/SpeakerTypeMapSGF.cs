/*
 * Fixed lookup table from speaker type names to alternative names, exposed through a static
 * accessor.
 */
using System.Collections.Generic;

namespace PredictionDTO.Ucf
{
    public static class SpeakerTypeMapSGF
    {
        /// <summary>
        /// Keys compare case-sensitively with the default comparer. For example, "SRX_918S" yields
        /// "SRX918S", and indexing with a name not in the table throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, string> _speakerTypes = new Dictionary<string, string>
        {
            { "VTX_V25", "VTX_V25_II" },
            { "VTX_V25_CS", "VTX_V25_II_CS" },
            { "SRX_906LA", "SRX906LA" },
            { "SRX_910LA", "SRX910LA" },
            { "SRX_918S", "SRX918S" },
            { "SRX_928S", "SRX928S" },
            { "SRX_915SF", "SRX915SF" },
            { "SRX_918SF", "SRX918SF" },
            { "SRX_915SF_RC", "SRX915SFRC" },
            { "SRX_918SF_RC", "SRX918SFRC" },
            { "SRX_912M", "SRX912M" },
            { "SRX_915M", "SRX915M" },
            { "SRX_922", "SRX922" },
        };

        /// <summary>
        /// Returns the same dictionary instance on every call, not a copy, so a change made through
        /// it is seen by every later caller.
        /// </summary>
        public static Dictionary<string, string> GetSpeakerTypeMap() { return _speakerTypes; }
    }
}
