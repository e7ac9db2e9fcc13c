/*
 * Gets, sets and resets direct SPL settings and reports an auto-calculate flag. It also stores
 * which plane kinds the map includes (audience, virtual, architecture) and whether the direct SPL
 * result was cleared.
 */
using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IDirectSPLDataAccess
    {
        SPLSettingsDTO GetDirectSPLSettings();

        void SetDirectSPLSettings(SPLSettingsDTO directSPLSettingsDTO);

        bool GetAutoCalculate();

        void ResetDirectSPLSettings();
        void SetMapPlanes(bool includeAudiance, bool includeVirtual, bool includeArchitecture);
        PlanesSPLOptionsDTO GetMapPlanes();
        void SetIsDirectSplCleared(bool value);
        bool GetIsDirectSplCleared();
    }
}
