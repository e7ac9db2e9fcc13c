/*
 * Defines two shapes of the saved project document: SaveProjectModel, and
 * SaveProjectModelWithGroup, which uses the same JSON keys for most members so that one document
 * can be read into either. The current shape adds tag and system-group colour indexes, ACE array
 * data and a flag that lives only in memory, while the other adds a venue name and types its scene
 * as ThreeJsOld. Defaults set by initializers survive when a key is absent, so documents without
 * those keys load with Version1, empty system-group collections and ray shadowing on.
 */
using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Mechanics;
using PredictionDTO.Settings;
using PredictionDTO.Ucf;
using PredictionDTO.Venue;
using PredictionSystems.Models;
using System;
using System.Collections.Generic;

namespace PredictionDTO.Projects
{
    /// <summary>
    /// SaveProjectModel class used to save all the project data in .kara file
    /// </summary>
    public class SaveProjectModel
    {

        [JsonProperty("imageData")]
        public string ImageData { get; set; }

        [JsonProperty("projectDetails")]
        public ProjectDetailsDto ProjectDetails { get; set; }

        [JsonProperty("threeJs")]
        public ThreeJs ThreeJs { get; set; }

        [JsonProperty("venueTreeViewItemsRepository")]
        public Dictionary<string, LinkedList<TreeViewItem>> VenueTreeViewItemsRepository { get; set; }

        [JsonProperty("projectSettings")]
        public ProjectSettingsDTO ProjectSettings { get; set; }

        [JsonProperty("splSettings")]
        public SPLSettings SPLSettings { get; set; }
        /// <summary>
        /// Probe markers and auto splay points share the MarkersDTO type but are stored under
        /// separate keys.
        /// </summary>
        [JsonProperty("probesData")]
        public List<MarkersDTO> ProbesData { get; set; }
        [JsonProperty("autoSplayPoints")]
        public List<MarkersDTO> AutoSplayPoints { get; set; }
        [JsonProperty("splvsDistanceSettings")]
        public List<SPLvsDistanceSettingsDTO> SplvsDistanceSettings { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// The property name ends in UTC, but the JSON key is the plain "accessedDate", the same
        /// key that SaveProjectModelWithGroup maps to AccessedDate.
        /// </summary>
        [JsonProperty("accessedDate")]
        public DateTime AccessedDateUTC { get; set; }

        [JsonProperty("tagColorIndex")]
        public int TagColorIndex { get; set; }

        [JsonProperty("presetAndCircuitGroup")]
        public List<PresetAndCircuitGroupingModel> PresetAndCircuitGroup { get; set; }
        /// <summary>
        /// The JSON key is "circuitGroup", even though the property repeats its type name.
        /// </summary>
        [JsonProperty("circuitGroup")]
        public List<AcousticUnitCircuitGroupModel> AcousticUnitCircuitGroupModel { get; set; }
        [JsonProperty("arrayInputsToME")]
        public List<ArrayInputs> ArrayInputsToME { get; set; }
        [JsonProperty("arrayFrames")]
        public List<ArrayFrameOptionsDTO> ArrayFrames { get; set; }
        [JsonProperty("filtersData")]
        public List<FiltersArrayModel> FiltersData { get; set; }
        [JsonProperty("aceArraysDto")]
        public NewAceArraysDto AceArraysDto { get; set; }

        /// <summary>
        /// A document with no "version" key keeps this Version1 default, and one that has the key
        /// replaces it.
        /// </summary>
        [JsonProperty("version")]
        public Version Version { get; set; } = new Version(VersionInformation.Version1);

        /// <summary>
        /// The key is spelled "systrmGroupsIdLinkedList" as it stands; saved documents use this
        /// spelling, so changing it stops the list from loading.
        /// </summary>
        [JsonProperty("systrmGroupsIdLinkedList")]
        public LinkedList<string> SystemGroupsIdLinkedList { get; set; } = new LinkedList<string>();

        [JsonProperty("systemGroups")]
        public List<SystemGroupDTO> SystemGroups { get; set; } = new List<SystemGroupDTO>();

        [JsonProperty("systemGroupColorIndex")]
        public int SystemGroupColorIndex { get; set; }

        /// <summary>
        /// Defaults to true, so documents without "raysShadowing" load with shadowing enabled.
        /// </summary>
        [JsonProperty("raysShadowing")]
        public bool RayShadowing { get; set; } = true;

        /// <summary>
        /// JsonIgnore keeps this runtime flag out of saved files, so it is never read from a
        /// document and starts false on each new instance.
        /// </summary>
        [JsonIgnore]
        public bool WasModifiedByBackwardCompatibility { get; set; }
    }

    /// <summary>
    /// Uses the same keys as SaveProjectModel for the members they share, but adds VenueName and
    /// has no tag colour index, system-group colour index or ACE array data.
    /// </summary>
    public class SaveProjectModelWithGroup
    {

        [JsonProperty("venueName")]
        public string VenueName { get; set; }

        [JsonProperty("imageData")]
        public string ImageData { get; set; }

        [JsonProperty("projectDetails")]
        public ProjectDetailsDto ProjectDetails { get; set; }

        /// <summary>
        /// Shares the "threeJs" key with SaveProjectModel but reads it as ThreeJsOld, so the same
        /// JSON fills a different scene type.
        /// </summary>
        [JsonProperty("threeJs")]
        public ThreeJsOld ThreeJs { get; set; }

        [JsonProperty("venueTreeViewItemsRepository")]
        public Dictionary<string, LinkedList<TreeViewItem>> VenueTreeViewItemsRepository { get; set; }

        [JsonProperty("projectSettings")]
        public ProjectSettingsDTO ProjectSettings { get; set; }

        [JsonProperty("splSettings")]
        public SPLSettings SPLSettings { get; set; }

        [JsonProperty("probesData")]
        public List<MarkersDTO> ProbesData { get; set; }

        [JsonProperty("autoSplayPoints")]
        public List<MarkersDTO> AutoSplayPoints { get; set; }

        [JsonProperty("circuitGroup")]
        public List<AcousticUnitCircuitGroupModel> AcousticUnitCircuitGroupModel { get; set; }

        [JsonProperty("arrayInputsToME")]
        public List<ArrayInputs> ArrayInputsToME { get; set; }

        [JsonProperty("arrayFrames")]
        public List<ArrayFrameOptionsDTO> ArrayFrames { get; set; }

        [JsonProperty("presetAndCircuitGroup")]
        public List<PresetAndCircuitGroupingModel> PresetAndCircuitGroup { get; set; }

        [JsonProperty("splvsDistanceSettings")]
        public List<SPLvsDistanceSettingsDTO> SplvsDistanceSettings { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("filtersData")]
        public List<FiltersArrayModel> FiltersData { get; set; }

        [JsonProperty("accessedDate")]
        public DateTime AccessedDate { get; set; }

        [JsonProperty("version")]
        public Version Version { get; set; } = new Version(VersionInformation.Version1);

        [JsonProperty("systrmGroupsIdLinkedList")]
        public LinkedList<string> SystemGroupsIdLinkedList { get; set; } = new LinkedList<string>();

        [JsonProperty("systemGroups")]
        public List<SystemGroupDTO> SystemGroups { get; set; } = new List<SystemGroupDTO>();

        [JsonProperty("raysShadowing")]
        public bool RayShadowing { get; set; } = true;
    }
}
