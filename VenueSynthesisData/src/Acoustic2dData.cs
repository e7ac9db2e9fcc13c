using PredictionDTO.AcousticsDTO;
using System.Collections.Concurrent;

namespace VenueSynthesisData
{
    /// <summary>
    /// Class for the Acoustic2D related data models
    /// </summary>
    public class Acoustic2dData : IAcoustic2dData
    {
        /// <summary>
        /// Ray Shadowing - True: Show, False: Hide
        /// </summary>
        public bool RaysShadowing { get; set; }

        /// <summary>
        /// Auto splay points
        /// </summary>

        public ConcurrentDictionary<string, MarkersDTO> AutoSplayPoints { get; set; } = new ConcurrentDictionary<string, MarkersDTO>();

        /// <summary>
        /// Probes data 
        /// </summary>

        public ConcurrentDictionary<string, MarkersDTO> ProbesData { get; set; } = new ConcurrentDictionary<string, MarkersDTO>();

        /// <summary>
        /// Splod setting 2D/3D
        /// </summary>
        public ConcurrentDictionary<string, SPLvsDistanceSettingsDTO> SplodSettingsDto { get; set; } = new ConcurrentDictionary<string, SPLvsDistanceSettingsDTO>();

        /// <summary>
        /// MELDAVEL Mapping data
        /// </summary>
        public SPLSettingsDTO MeldavelMappingData { get; set; } = new SPLSettingsDTO();

        /// <summary>
        /// Planes SPL Options data 
        /// </summary>
        public PlanesSPLOptionsDTO PlanesSPLOptionsData { get; set; } = new PlanesSPLOptionsDTO();

    }
}
