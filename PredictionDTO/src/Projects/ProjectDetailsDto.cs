/*
 * Project metadata such as name, author, date, location and comments, with two option flags,
 * copied through a shallow clone.
 */
using System;
using Newtonsoft.Json;

namespace PredictionDTO.Projects
{
    public class ProjectDetailsDto : ICloneable
    {
        [JsonProperty("projectName")]
        public string ProjectName { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("location")]
        public string Location { get; set; }

        [JsonProperty("comments")]
        public string Comments { get; set; }

        [JsonProperty("useFileNameAsProjectName")]
        public bool UseFileNameAsProjectName { get; set; }

        [JsonProperty("setDateUsingSystemSettings")]
        public bool SetDateUsingSystemSettings { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field directly, and because all of them are strings, a
        /// DateTime or bools, edits to the copy cannot reach the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
