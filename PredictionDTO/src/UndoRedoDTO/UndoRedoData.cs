/*
 * Snapshot types for undo and redo. UndoRedoData bundles a page type, a ThreeJs object, an
 * UndoRedoStateDTO and an AcousticsDTO. AcousticsDTO gathers the acoustics settings and can
 * deep-copy itself, so edits to the source after cloning do not reach the copy's cloned parts.
 * AcousticsData and MappingData are smaller groupings that reuse several of the same JSON keys but
 * hold single objects where AcousticsDTO holds lists, and neither has a Clone.
 */
using System.Collections.Generic;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Venue;
using PredictionSystems.Models;
using Newtonsoft.Json;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.Ucf;
using Utilities;
using System;
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.UndoRedoDTO
{
    public class UndoRedoData
    {
        public string PageType { get; set; }
        
        public ThreeJs ThreeJsData { get; set; }
        /// <summary>
        /// Maps a string key to an ordered linked list of tree items; the constructor does not set
        /// it, so it stays null until assigned directly.
        /// </summary>
        public Dictionary<string, LinkedList<TreeViewItem>> VenueTreeViewItemsRepository { get; set; }
        public PredictionDTO.FEResponse.UndoRedoStateDTO UndoRedoStateDTO { get; set; }

        public AcousticsDTO AcousticsData { get; set; }

        /// <summary>
        /// Stores the passed references as they are, so a later change to the caller's acoustics
        /// object shows in the snapshot unless a copy such as acousticsData.Clone() is passed in.
        /// </summary>
        public UndoRedoData(string pageType,
            ThreeJs threeJs,
            PredictionDTO.FEResponse.UndoRedoStateDTO undoRedoStateDTO,
            AcousticsDTO acousticsData)
        {
            PageType = pageType;
            ThreeJsData = threeJs;
            UndoRedoStateDTO = undoRedoStateDTO;
            AcousticsData = acousticsData;
        }
    }

    /// <summary>
    /// ArraysDTO, SystemGroupDTOs, ProbesData, AutoSplayPoints, both map plane objects and the
    /// three SPL settings start as new instances, while SystemGroupsIdLinkedList, ArrayInputsToME,
    /// ArrayFrames, PresetAndCircuitGroup, SPLvsDistanceSettings, AcousticUnitCircuitGroupModel and
    /// FiltersData start null, so readers of those must check for null.
    /// </summary>
    public class AcousticsDTO : ICloneable
    {
        [JsonProperty("arraysDTO")]
        public NewAceArraysDto ArraysDTO { get; set; } = new NewAceArraysDto();

        [JsonProperty("systemGroupsIdLinkedList")]
        public LinkedList<string> SystemGroupsIdLinkedList { get; set; }

        [JsonProperty("systemGroupDTO")]
        public List<SystemGroupDTO> SystemGroupDTOs { get; set; } = new List<SystemGroupDTO>();

        [JsonProperty("arrayInputsToME")]
        public List<ArrayInputs> ArrayInputsToME { get; set; }

        [JsonProperty("arrayFrames")]
        public List<ArrayFrameOptionsDTO> ArrayFrames { get; set; }

        [JsonProperty("presetAndCircuitGroup")]
        public List<PresetAndCircuitGroupingModel> PresetAndCircuitGroup { get; set; }

        [JsonProperty("splvsDistanceSettings")]
        public List<SPLvsDistanceSettingsDTO> SPLvsDistanceSettings { get; set; }

        [JsonProperty("probesData")]
        public List<MarkersDTO> ProbesData { get; set; } = new List<MarkersDTO>();
        
        [JsonProperty("autoSplayPoints")]
        public List<MarkersDTO> AutoSplayPoints { get; set; } = new List<MarkersDTO>();

        [JsonProperty("circuitGroup")]
        public List<AcousticUnitCircuitGroupModel> AcousticUnitCircuitGroupModel { get; set; }

        [JsonProperty("mapPlanes3d")]
        public PlanesSPLOptionsDTO MapPlanes3d { get; set; } = new PlanesSPLOptionsDTO();

        [JsonProperty("mapPlanes2d")]
        public PlanesSPLOptionsDTO MapPlanes2d { get; set; } = new PlanesSPLOptionsDTO();

        /// <summary>
        /// Clone copies this by plain assignment rather than through a Clone call, so if its type
        /// is a class the copy shares the instance.
        /// </summary>
        [JsonProperty("coverageOption")]
        public CoverageOption CoverageOption { get; set; }

        [JsonProperty("directSPLSettingsDTO")]
        public SPLSettingsDTO DirectSPLSettingsDTO { get; set; } = new SPLSettingsDTO();

        [JsonProperty("delaySpreadSPLSettingsDTO")]
        public SPLSettingsDTO DelaySpreadSplSettingsDto { get; set; } = new SPLSettingsDTO();

        [JsonProperty("meldavelMappingSettingsDto")]
        public SPLSettingsDTO MeldavelMappingSettingsDto { get; set; } = new SPLSettingsDTO();

        [JsonProperty("filtersData")]
        public List<FiltersArrayModel> FiltersData { get; set; }

        [JsonProperty("rayShadowing")]
        public bool RayShadowing { get; set; }

        public object Clone()
        {
            // Builds a new object and replaces each member: lists are rebuilt with ConvertAll
            // calling each item's Clone, the linked list is copied into a new one holding the same
            // strings, single objects are cloned through ?., and RayShadowing and CoverageOption
            // are assigned as is. The initializer overwrites the property defaults, so a null
            // source member yields null in the copy, e.g. a null ProbesData gives null, not an
            // empty list. A null list item throws inside its lambda, and each item's Clone must
            // return its own type or the cast throws.
            var acousticsDto = new AcousticsDTO()
            {
                ArraysDTO = (NewAceArraysDto)ArraysDTO?.Clone(),
                SystemGroupsIdLinkedList = SystemGroupsIdLinkedList is null
                                               ? null
                                               : new LinkedList<string>(SystemGroupsIdLinkedList),
                SystemGroupDTOs = SystemGroupDTOs is null
                                      ? null
                                      : SystemGroupDTOs.ConvertAll(item => (SystemGroupDTO)item.Clone()),
                ArrayInputsToME = ArrayInputsToME is null
                                      ? null
                                      : ArrayInputsToME.ConvertAll(item => (ArrayInputs)item.Clone()),
                ArrayFrames = ArrayFrames is null
                                  ? null
                                  : ArrayFrames.ConvertAll(item => (ArrayFrameOptionsDTO)item.Clone()),
                PresetAndCircuitGroup = PresetAndCircuitGroup is null
                                            ? null
                                            : PresetAndCircuitGroup
                                               .ConvertAll(item => (PresetAndCircuitGroupingModel)item.Clone()),
                SPLvsDistanceSettings = SPLvsDistanceSettings is null
                                            ? null
                                            : SPLvsDistanceSettings.ConvertAll(item => (SPLvsDistanceSettingsDTO)item.Clone()),
                ProbesData = ProbesData is null
                                ? null
                                : ProbesData.ConvertAll(item => (MarkersDTO)item.Clone()),
                AutoSplayPoints = AutoSplayPoints is null
                                ? null
                                : AutoSplayPoints.ConvertAll(item => (MarkersDTO)item.Clone()),
                AcousticUnitCircuitGroupModel = AcousticUnitCircuitGroupModel is null
                                                    ? null
                                                    : AcousticUnitCircuitGroupModel
                                                       .ConvertAll(item => (AcousticUnitCircuitGroupModel)item
                                                        .Clone()),
                MapPlanes3d = (PlanesSPLOptionsDTO)MapPlanes3d?.Clone(),
                MapPlanes2d = (PlanesSPLOptionsDTO)MapPlanes2d?.Clone(),
                DirectSPLSettingsDTO = (SPLSettingsDTO)DirectSPLSettingsDTO?.Clone(),
                DelaySpreadSplSettingsDto = (SPLSettingsDTO)DelaySpreadSplSettingsDto?.Clone(),
                MeldavelMappingSettingsDto = (SPLSettingsDTO)MeldavelMappingSettingsDto?.Clone(),
                FiltersData = FiltersData is null
                                ? null
                                : FiltersData.ConvertAll(item => (FiltersArrayModel)item.Clone()),
                RayShadowing = RayShadowing,
                CoverageOption = CoverageOption,
            };
            return acousticsDto;
        }
    }

    /// <summary>
    /// Groups the system group id list and DTOs with one MappingData under the same JSON keys
    /// AcousticsDTO uses for those two lists; the linked list starts null while the other two
    /// members start as new instances.
    /// </summary>
    public class AcousticsData
    {
        [JsonProperty("systemGroupsIdLinkedList")]
        public LinkedList<string> SystemGroupsIdLinkedList { get; set; }

        [JsonProperty("systemGroupDTO")]
        public List<SystemGroupDTO> SystemGroupDTOs { get; set; } = new List<SystemGroupDTO>();

        [JsonProperty("mappingData")]
        public MappingData MappingData { get; set; } = new MappingData();
    }

    /// <summary>
    /// Holds the mapping settings AcousticsDTO keeps at its top level, under the same JSON keys,
    /// but splvsDistanceSettings, probesData and autoSplayPoints carry one object here and an array
    /// there, so JSON for one class cannot be read as the other for those keys. All members but
    /// CoverageOption and RayShadowing start as new instances.
    /// </summary>
    public class MappingData
    {
        [JsonProperty("mapPlanes3d")]
        public PlanesSPLOptionsDTO MapPlanes3d { get; set; } = new PlanesSPLOptionsDTO();

        [JsonProperty("mapPlanes2d")]
        public PlanesSPLOptionsDTO MapPlanes2d { get; set; } = new PlanesSPLOptionsDTO();

        [JsonProperty("coverageOption")]
        public CoverageOption CoverageOption { get; set; }

        [JsonProperty("directSPLSettingsDTO")]
        public SPLSettingsDTO DirectSPLSettingsDTO { get; set; } = new SPLSettingsDTO();

        [JsonProperty("delaySpreadSPLSettingsDTO")]
        public SPLSettingsDTO DelaySpreadSplSettingsDto { get; set; } = new SPLSettingsDTO();

        [JsonProperty("meldavelMappingSettingsDto")]
        public SPLSettingsDTO MeldavelMappingSettingsDto { get; set; } = new SPLSettingsDTO();

        [JsonProperty("splvsDistanceSettings")]
        public SPLvsDistanceSettingsDTO SPLvsDistanceSettings { get; set; } = new SPLvsDistanceSettingsDTO();

        [JsonProperty("rayShadowing")]
        public bool RayShadowing { get; set; }

        [JsonProperty("probesData")]
        public MarkersDTO ProbesData { get; set; } = new MarkersDTO();

        [JsonProperty("autoSplayPoints")]
        public MarkersDTO AutoSplayPoints { get; set; } = new MarkersDTO();
    }
}
