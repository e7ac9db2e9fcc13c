using Newtonsoft.Json;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.Mechanics;
using PredictionDTO.Settings;
using PredictionDTO.Ucf;
using System;
using System.Collections.Generic;

namespace PredictionVersionManager.Version1_0_0_0
{
    internal class SaveProjectModel_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets project version.
        /// </summary>
        [JsonProperty("version")]
        public Version Version { get; set; }

        /// <summary>
        /// Gets or sets venue name.
        /// </summary>
        [JsonProperty("venueName")]
        public string VenueName { get; set; }

        /// <summary>
        /// Gets or sets image data
        /// </summary>
        [JsonProperty("imageData")]
        public string ImageData { get; set; }

        /// <summary>
        /// Gets or sets three js details.
        /// </summary>
        [JsonProperty("threeJs")]
        public PredictionDTO.GCFThreeJS.ThreeJs ThreeJs { get; set; }

        /// <summary>
        /// Gets or sets project settings.
        /// </summary>
        [JsonProperty("projectSettings")]
        public ProjectSettingsDTO ProjectSettings { get; set; }

        /// <summary>
        /// Gets or sets system acoustics
        /// </summary>
        [JsonProperty("systemGroups")]
        public List<SystemGroupDTO_V1_0_0_0> SystemGroups { get; set; } = new List<SystemGroupDTO_V1_0_0_0>();

        /// <summary>
        /// Gets or sets ace generated arrays.
        /// </summary>
        [JsonProperty("systemArrays")]
        public ACEArraysDTO_V1_0_0_0 Arrays { get; set; }

        /// <summary>
        /// Gets or sets SPL settings
        /// </summary>
        [JsonProperty("splSettings")]
        public SPLSettings SPLSettings { get; set; }

        /// <summary>
        /// Gets or sets probes data
        /// </summary>
        [JsonProperty("probesData")]
        public List<MarkersDTO> ProbesData { get; set; }

        /// <summary>
        /// Gets or sets acoustics unit circuit group model
        /// </summary>
        [JsonProperty("circuitGroup")]
        public List<AcousticUnitCircuitGroupModel_V1_0_0_0> AcousticUnitCircuitGroupModel { get; set; }

        /// <summary>
        /// Gets or sets array inputs to ME
        /// </summary>
        [JsonProperty("arrayInputsToME")]
        public List<ArrayInputs> ArrayInputsToME { get; set; }

        /// <summary>
        /// Gets or sets array frames
        /// </summary>
        [JsonProperty("arrayFrames")]
        public List<ArrayFrameOptionsDTO_V1_0_0_0> ArrayFrames { get; set; }

        /// <summary>
        /// Gets or sets preset and circuit group
        /// </summary>
        [JsonProperty("presetAndCircuitGroup")]
        public List<PresetAndCircuitGroupingModel_V1_0_0_0> PresetAndCircuitGroup { get; set; }

        /// <summary>
        /// Gets or sets splvs distance settings
        /// </summary>
        [JsonProperty("splvsDistanceSettings")]
        public List<SPLvsDistanceSettingsDTO> SplvsDistanceSettings { get; set; }

        /// <summary>
        /// Gets or sets description
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets FiltersData
        /// </summary>
        [JsonProperty("filtersData")]
        public List<FiltersArrayModel> FiltersData { get; set; }
    }
}
