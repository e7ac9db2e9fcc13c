/*
 * Manages the direct SPL settings and the map-plane inclusion flags on the shared
 * acoustics-and-mechanics data object, along with a cleared flag held only by this instance. The
 * getters for settings and planes return the result of Clone. The setters and the reset write to
 * the stored objects. ResetDirectSPLSettings also resets the map planes, so a settings reset
 * always leaves only audience planes included.
 */
using PredictionDTO.AcousticsDTO;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisData;
using PredictionSystems;

namespace VenueSynthesisDataAccess.Acoustics
{
    public class DirectSPLDataAccess : IDirectSPLDataAccess
    {
        private readonly IAcousticsAndMechanicsData _acousticsAndMechanicsData = null;
        /// <summary>
        /// Starts true and changes only through SetIsDirectSplCleared. It is kept on this object
        /// rather than on the shared data, so another instance keeps its own value.
        /// </summary>
        private bool _isDirectSplCleared = true;

        public DirectSPLDataAccess(IAcousticsAndMechanicsData acousticsAndMechanicsData)
        {
            _acousticsAndMechanicsData = acousticsAndMechanicsData;
        }


        public SPLSettingsDTO GetDirectSPLSettings() => (SPLSettingsDTO)_acousticsAndMechanicsData.DirectSPLSettingsData.Clone();

        public void SetDirectSPLSettings(SPLSettingsDTO directSPLSettingsDTO) => _acousticsAndMechanicsData.DirectSPLSettingsData = directSPLSettingsDTO;

        /// <summary>
        /// Reads the stored instance directly instead of cloning it.
        /// </summary>
        public bool GetAutoCalculate() => _acousticsAndMechanicsData.DirectSPLSettingsData.AutoCalculate;
        
        public void ResetDirectSPLSettings() 
        {
            // Resetting also limits mapping to audience planes and turns off the virtual and
            // architecture planes.
            SetMapPlanes(true, false, false);
            _acousticsAndMechanicsData.DirectSPLSettingsData.SignalType = (int)Infrastructure.DirectSplSignalType.WhiteNoise;
            _acousticsAndMechanicsData.DirectSPLSettingsData.CenterFrequency = 800;
            // Gain is reset here, but the delay-spread reset leaves its gain unchanged.
            _acousticsAndMechanicsData.DirectSPLSettingsData.Gain = 0;
            _acousticsAndMechanicsData.DirectSPLSettingsData.AutoCalculate = false;
            _acousticsAndMechanicsData.DirectSPLSettingsData.WeightedType = (int)Weighted.AWeighted;
        }

        /// <summary>
        /// Gets the data for direct spl and reverberation settings.
        /// </summary>
        public PlanesSPLOptionsDTO GetMapPlanes() => (PlanesSPLOptionsDTO)_acousticsAndMechanicsData.PlanesSPLOptionsData.Clone();

        /// <summary>
        /// Sets the reverberation and direct spl include options:
        /// -Audience,
        /// -Virtual,
        /// -Architecture.
        /// </summary>
        /// <param name="includeAudiance"></param>
        /// <param name="includeVirtual"></param>
        /// <param name="includeArchitecture"></param>
        public void SetMapPlanes(bool includeAudiance, bool includeVirtual, bool includeArchitecture)
        {
            // Each flag is written on the stored options object. The object is not replaced, so
            // anything holding it sees the new flags.
            _acousticsAndMechanicsData.PlanesSPLOptionsData.IncludeVirtual = includeVirtual;
            _acousticsAndMechanicsData.PlanesSPLOptionsData.IncludeAudiance = includeAudiance;
            _acousticsAndMechanicsData.PlanesSPLOptionsData.IncludeArchitecture = includeArchitecture;
        }

        public void SetIsDirectSplCleared(bool value) => _isDirectSplCleared = value;

        public bool GetIsDirectSplCleared() => _isDirectSplCleared;
    }
}
