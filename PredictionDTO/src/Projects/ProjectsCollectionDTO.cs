/*
 * List of recent projects, with the sort field and the order given as free strings.
 */
using Newtonsoft.Json;
using PredictionDTO.Interfaces;
using System.Collections.Generic;

namespace PredictionDTO.Projects
{
    public class ProjectsCollectionDTO
    {
        [JsonProperty("sortBy")]
        public string SortBy { get; set; }

        [JsonProperty("orderBy")]
        public string OrderBy { get; set; }

        /// <summary>
        /// The list is typed as the IProjects interface and starts empty; reading it back with
        /// Newtonsoft needs type information or a converter to choose a concrete class.
        /// </summary>
        [JsonProperty("recentProjects")]
        public List<IProjects> RecentProjects { get; set; } = new List<IProjects>();


    }
}
