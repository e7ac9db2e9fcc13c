/*
 * One recent-project entry implementing IProjects, with file name, path, venue, access date, size,
 * image, description and an example flag.
 */
using System;
using Newtonsoft.Json;
using PredictionDTO.Interfaces;

namespace PredictionDTO.Projects
{
    public class ProjectsDTO : IProjects
    {
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        [JsonProperty("venueName")]
        public string VenueName { get; set; }

        [JsonProperty("accessedDate")]
        public DateTime AccessedDate { get; set; }

        /// <summary>
        /// Size is text while SizeInBytes holds a number, and nothing here keeps the two in step.
        /// </summary>
        [JsonProperty("size")]
        public string Size { get; set; }

        [JsonProperty("imageData")]
        public string ImageData { get; set; }

        /// <summary>
        /// It has no JsonProperty attribute, so it is written under the key "SizeInBytes" rather
        /// than a camelCase name.
        /// </summary>
        public long SizeInBytes { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("isExampleProject")]
        public bool IsExampleProject { get; set; }
    }
}
