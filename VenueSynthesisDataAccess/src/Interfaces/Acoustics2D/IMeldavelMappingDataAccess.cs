/*
 * Declares Meldavel mapping state: plane selection, SPL settings, delays, positions, coverage
 * angle and array order. It also holds two boolean flags with paired getters and setters.
 * SetMapPlanes takes three booleans that GetMapPlanes returns as PlanesSPLOptionsDTO.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics2D
{
    public interface IMeldavelMappingDataAccess
    {
        void SetMapPlanes(bool includeAudiance, bool includeVirtual, bool includeArchitecture);

        void SetMeldavelMappingSettings(SPLSettingsDTO directSPLSettingsDTO);

        SPLSettingsDTO GetMeldavelMappingSettings();

        bool GetAutoCalculate();

        PlanesSPLOptionsDTO GetMapPlanes();

        void ResetMeldavelMappingSettings();

        /// <summary>
        /// Overloaded for a list of mechanical ids or a single one, each with a list of delays.
        /// </summary>
        void ApplyDelayToCabinets(List<string> uniqueMechIds, List<double> delays);
        void ApplyDelayToCabinets(string uniqueMechId, List<double> delays);

        string GetAxisAlignment(string systemGroupId);

        /// <summary>
        /// Takes array ids together with loudspeaker DTOs and returns positions keyed by string.
        /// </summary>
        Dictionary<string, double> GetMeldavelPositions(List<string> systemGroupArrayIds, List<LoudSpeakerDTO> loudspeakers);

        /// <summary>
        /// The units are also passed back through the out parameter.
        /// </summary>
        Dictionary<string, double> GetMeldavelCabinetsPositions(string systemGroupArrayId, out List<UnitsRelativeAcoustics> units);

        int GetCoverageAngle(string meldavelSystemGroupId);

        /// <summary>
        /// The coverage angle is an int, matching GetCoverageAngle.
        /// </summary>
        void ApplyCoverageAngleToMeldavel(string meldavelSystemGroupId, int coverageAngle);

        List<string> GetArrayIdsInOrder(string meldavelSystemGroupId);

        bool GetIsMeldavel2dMappingCleared();

        void SetIsMeldavel2dMappingCleared(bool value);

        bool GetIsMeldavelSelected();

        void SetIsMeldavelSelected(bool value);
    }
}
