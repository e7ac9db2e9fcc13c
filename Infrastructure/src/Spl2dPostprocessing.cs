using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Arrays to post-process, and whether the local acoustic data should be updated.
    /// </summary>
    public class Spl2dPostprocessing
    {
        /// <summary>
        /// Gets or sets the system group array ids
        /// </summary>
        public IEnumerable<string> SystemGroupArrayIds { get; set; }

        /// <summary>
        /// Gets or sets to differntiate whether to update the local acoustic data dto or not
        /// </summary>
        public bool UpdateLocalDto { get; set; }
    }
}
