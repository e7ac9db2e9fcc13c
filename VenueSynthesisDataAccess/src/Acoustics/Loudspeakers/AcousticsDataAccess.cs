/*
 * Collects acoustics state from twelve injected data-access stores into one AcousticsDTO and
 * writes such a snapshot back through the same stores. GetAcousticsData reads each store in turn.
 * UpdateAcoustics replays a snapshot in order: system groups and their ordering, then mechanics,
 * presets, probes, auto-splay points and circuit groups, then coverage, map-plane and calculation
 * settings, and finally array data, filters and ray shadowing. The class keeps no state beyond the
 * injected stores, so both methods act directly on them.
 */
using System;
using System.Linq;
using PredictionDTO;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.UndoRedoDTO;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    /// <inheritdoc />
    public class AcousticsDataAccess : IAcousticsDataAccess
    {
        /// <summary>
        /// Each dependency is stored as passed in, with no null check, so a null store only fails
        /// when a method first calls it.
        /// </summary>
        private readonly IArrayLoaderDataAccess _arrayLoaderDataAccess;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;
        private readonly IMechanicalConfigurationDataAccess _mechanicalConfigurationDataAccess;
        private readonly IMechanicsDataAccess _mechanicsDataAccess;
        private readonly IDirectSPLDataAccess _directSPLDataAccess;
        private readonly IMeldavelMappingDataAccess _meldavelMappingDataAcceess;
        private readonly IProbesDataAccess _probesDataAccess;
        private readonly IAutoSplayDataAccess _autoSplayDataAccess;
        private readonly ISplodDataAccess _splodDataAccess;
        private readonly IDelaySpreadDataAccess _delaySpreadDataAccess;
        private readonly IAcoustics2DCommonSettingsDataAccess _acoustic2dCommonSettingsDataAccess;
        private readonly ICoverageDataAccess _coverageDataAccess;

        /// <summary>
        /// Takes one store per kind of acoustics data; GetAcousticsData and UpdateAcoustics both
        /// use all of them.
        /// </summary>
        public AcousticsDataAccess(IArrayLoaderDataAccess arrayLoaderDataAccess, ILoudspeakersDataAccess loudspeakersDataAccess, IMechanicalConfigurationDataAccess mechanicalConfigurationDataAccess, IMechanicsDataAccess mechanicsDataAccess, IDirectSPLDataAccess directSPLDataAccess, IMeldavelMappingDataAccess meldavelMappingDataAccess, IProbesDataAccess probesDataAccess, IAutoSplayDataAccess autoSplayDataAccess, ISplodDataAccess splodDataAccess, IDelaySpreadDataAccess delaySpreadDataAccess, IAcoustics2DCommonSettingsDataAccess acoustic2dCommonSettingsDataAccess, ICoverageDataAccess coverageDataAccess)
        {
            _arrayLoaderDataAccess = arrayLoaderDataAccess;
            _loudspeakersDataAccess = loudspeakersDataAccess;
            _mechanicalConfigurationDataAccess = mechanicalConfigurationDataAccess;
            _mechanicsDataAccess = mechanicsDataAccess;
            _directSPLDataAccess = directSPLDataAccess;
            _meldavelMappingDataAcceess = meldavelMappingDataAccess;
            _probesDataAccess = probesDataAccess;
            _autoSplayDataAccess = autoSplayDataAccess;
            _splodDataAccess = splodDataAccess;
            _delaySpreadDataAccess = delaySpreadDataAccess;
            _acoustic2dCommonSettingsDataAccess = acoustic2dCommonSettingsDataAccess;
            _coverageDataAccess = coverageDataAccess;
        }
        /// <summary>
        /// Call to Get All Acoustics Data
        /// </summary>
        /// <returns>AcousticsDTO</returns>
        public AcousticsDTO GetAcousticsData()
        {
            // The inner braces below only open a block scope and do not change behaviour.
            var acousticsDto = new AcousticsDTO();
            {
                // The arrays come from the local collection; UpdateAcoustics writes them back both
                // to that collection and through UpdateArraysData.
                acousticsDto.ArraysDTO = _arrayLoaderDataAccess.GetArraysDataFromLocal();
                acousticsDto.ArrayInputsToME = _mechanicalConfigurationDataAccess.GetAllSavedArrayInputs();
                acousticsDto.ArrayFrames = _mechanicsDataAccess.GetArrayFrames();
                acousticsDto.PresetAndCircuitGroup = _loudspeakersDataAccess.GetAllPresetsAndCircuitGroup();
                acousticsDto.MapPlanes3d = _directSPLDataAccess.GetMapPlanes();
                // The 2D map planes come from the MELDAVEL mapping store, kept apart from the 3D planes
                // of the direct SPL store.
                acousticsDto.MapPlanes2d = _meldavelMappingDataAcceess.GetMapPlanes();
                // Coverage keeps only the impact-points option; it is the one coverage value read
                // here and restored later.
                acousticsDto.CoverageOption = _coverageDataAccess.GetImpactPointsOption();
                acousticsDto.DirectSPLSettingsDTO = _directSPLDataAccess.GetDirectSPLSettings();
                acousticsDto.DelaySpreadSplSettingsDto = _delaySpreadDataAccess.GetDelaySpreadSettings();
                acousticsDto.SPLvsDistanceSettings = _splodDataAccess.GetSplvsDistanceSettings();
                acousticsDto.ProbesData = _probesDataAccess.GetProbes();
                acousticsDto.AutoSplayPoints = _autoSplayDataAccess.GetAutoSplayPoints();
                acousticsDto.MeldavelMappingSettingsDto = _meldavelMappingDataAcceess.GetMeldavelMappingSettings();
                acousticsDto.AcousticUnitCircuitGroupModel = _loudspeakersDataAccess.GetAllAcousticUnitsCircuitGroups();
                acousticsDto.FiltersData = _arrayLoaderDataAccess.GetFiltersDataForAllArrays();
                acousticsDto.RayShadowing = _acoustic2dCommonSettingsDataAccess.GetRaysShadowing();
            }
            return acousticsDto;
        }

        /// <summary>
        /// Restores all acoustics data from the given snapshot
        /// </summary>
        public void UpdateAcoustics(AcousticsDTO acousticsDTO)
        {
            // Any exception is logged and rethrown, so a failure partway leaves the steps before
            // it applied and the later ones skipped; callers receive the exception.
            try
            {
                // SystemGroupDTOs is read with no null check, so it must be non-null; an empty
                // list adds no systems.
                foreach (var systemGroupDto in acousticsDTO.SystemGroupDTOs)
                {
                    // Each group is passed along with its own Configuration and the flag true.
                    // Systems are added before anything else, and SaveAllArrayInputs later
                    // receives the same SystemGroupDTOs.
                    _loudspeakersDataAccess.AddSystem(systemGroupDto, systemGroupDto.Configuration, true);
                }
                // SystemGroupsIdLinkedList must be non-null. An empty list leaves the existing
                // group order untouched instead of clearing it.
                if (acousticsDTO.SystemGroupsIdLinkedList.Count > 0)
                    _loudspeakersDataAccess.SetSystemGroupsIdLinkedList(acousticsDTO.SystemGroupsIdLinkedList);
                // In each of these null-checked steps, a null part of the snapshot is skipped and
                // that store keeps its current data.
                if (acousticsDTO.ArrayFrames != null)
                    _mechanicsDataAccess.AddArrayFrameOptionsToDB(acousticsDTO.ArrayFrames);
                if (acousticsDTO.ArrayInputsToME != null)
                    _mechanicalConfigurationDataAccess.SaveAllArrayInputs(acousticsDTO.ArrayInputsToME, acousticsDTO.SystemGroupDTOs, true);
                if (acousticsDTO.PresetAndCircuitGroup != null)
                    _loudspeakersDataAccess.AddPresetAndCircuitGroups(acousticsDTO.PresetAndCircuitGroup);
                if (acousticsDTO.ProbesData != null)
                    _probesDataAccess.AddProbes(acousticsDTO.ProbesData);
                if (acousticsDTO.AutoSplayPoints != null)
                    _autoSplayDataAccess.AddAutoSplayPoints(acousticsDTO.AutoSplayPoints);
                if (acousticsDTO.AcousticUnitCircuitGroupModel != null)
                    _loudspeakersDataAccess.UpdateAcousticUnitCircuitGroup(acousticsDTO.AcousticUnitCircuitGroupModel);
                if (acousticsDTO.SPLvsDistanceSettings != null)
                    acousticsDTO.SPLvsDistanceSettings.ForEach(x => { _splodDataAccess.SetSplvsDistanceSettings(x); });
                // From here on nothing is null-checked. CoverageOption and the settings DTOs are
                // passed on as they are, and MapPlanes3d and MapPlanes2d are dereferenced, so both
                // must be non-null.
                _coverageDataAccess.SetImpactPointsOption(acousticsDTO.CoverageOption);
                var include3DPlanes = acousticsDTO.MapPlanes3d;
                // The 3D planes are restored as three separate include flags: audience, virtual
                // and architecture.
                _directSPLDataAccess.SetMapPlanes(include3DPlanes.IncludeAudiance, include3DPlanes.IncludeVirtual,include3DPlanes.IncludeArchitecture);
                _directSPLDataAccess.SetDirectSPLSettings(acousticsDTO.DirectSPLSettingsDTO);
                var include2DPlanes = acousticsDTO.MapPlanes2d;
                // The 2D planes go back to the MELDAVEL mapping store, which GetAcousticsData read
                // them from.
                _meldavelMappingDataAcceess.SetMapPlanes(include2DPlanes.IncludeAudiance, include2DPlanes.IncludeVirtual, include2DPlanes.IncludeArchitecture);
                _meldavelMappingDataAcceess.SetMeldavelMappingSettings(acousticsDTO.MeldavelMappingSettingsDto);
                _delaySpreadDataAccess.SetDelaySpreadSettings(acousticsDTO.DelaySpreadSplSettingsDto);
                // ArraysDTO is applied twice: first to the local collection that GetAcousticsData
                // reads, then through UpdateArraysData with the flag true.
                _arrayLoaderDataAccess.UpdateLocalArrayDTOCollection(acousticsDTO.ArraysDTO);
                _arrayLoaderDataAccess.UpdateArraysData(acousticsDTO.ArraysDTO, true);
                // Filters are saved after the arrays they belong to have been updated.
                _arrayLoaderDataAccess.SaveFiltersData(acousticsDTO.FiltersData);
                _acoustic2dCommonSettingsDataAccess.SetRaysShadowing(acousticsDTO.RayShadowing);
            }
            catch (Exception ex)
            {
                // The message holds the name of the current method, found by reflection. If
                // GetCurrentMethod returns null, the ?. operator leaves only "Exception in ".
                PredictionLogger.Error(ex, "Exception in " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
    }
}
