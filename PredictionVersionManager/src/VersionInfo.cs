using Newtonsoft.Json;
using System;

namespace PredictionVersionManager
{
    /// <summary>
    /// Reads only the version field, so any project file parses into it.
    /// </summary>
    internal class VersionInfo
    {
        /// <summary>
        /// Gets or sets project version.
        /// </summary>
        [JsonProperty("version")]
        public Version Version { get; set; }
    }
}
