using PredictionDTO.AcousticsDTO;
using System.Collections.Concurrent;

namespace VenueSynthesisData
{
    /// <summary>
    /// Store for 2D acoustic state: ray shadowing, markers, SPL-vs-distance and mapping settings.
    /// The setters allow a whole collection to be swapped, so a caller holding an old reference
    /// keeps stale data.
    /// </summary>
    public interface IAcoustic2dData
    {
        /// <summary>
        /// Ray Shadowing - True: Show, False: Hide
        /// </summary>
        public bool RaysShadowing { get; set; }

        /// <summary>
        /// Auto splay points
        /// </summary>
        public ConcurrentDictionary<string, MarkersDTO> AutoSplayPoints { get; set; } 


        /// <summary>
        /// Probes data 
        /// </summary>
        public ConcurrentDictionary<string, MarkersDTO> ProbesData { get; set; }

        /// <summary>
        /// Splod setting 2D/3D
        /// </summary>
        public ConcurrentDictionary<string, SPLvsDistanceSettingsDTO> SplodSettingsDto { get; set; }

        /// <summary>
        /// MELDAVEL Mapping data
        /// </summary>
        public SPLSettingsDTO MeldavelMappingData { get; set; }

        /// <summary>
        /// Planes SPL Options data 
        /// </summary>
        public PlanesSPLOptionsDTO PlanesSPLOptionsData { get; set; } 

    }
}
