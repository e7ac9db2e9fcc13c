using Newtonsoft.Json;
using PredictionDTO.Ucf;
using System.Collections.Generic;

namespace PredictionVersionManager.Version1_0_0_0
{
    /// <summary>
    /// Represents a generated array by ACE.
    /// </summary>
    public class ACEArrayDTO_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets unique id of the generated array.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets ACE input.
        /// </summary>
        public LoadArraysAceInput AceInput { get; set; } = new LoadArraysAceInput();

        /// <summary>
        /// Gets or sets ACE output.
        /// </summary>
        public LoadArraysAceOutput AceOutput { get; set; } = new LoadArraysAceOutput();
    }

    /// <summary>
    /// Represents a generated arrays by ACE.
    /// </summary>
    public class ACEArraysDTO_V1_0_0_0
    {
        /// <summary>
        /// Gets or sets the generated arrays.
        /// </summary>
        [JsonProperty("Arrays")]
        public List<ACEArrayDTO_V1_0_0_0> Arrays { get; set; } = new List<ACEArrayDTO_V1_0_0_0>();
    }
}
