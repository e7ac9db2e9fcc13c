/*
 * Plain record of a project entry with its path, venue, image, description, last access date and
 * flags; it has no JsonProperty attributes, so it serializes under its own property names.
 */
using System;

namespace PredictionDTO.Projects
{
    public class Project
    {
        public string FilePath { get; set; }
        public string VenueName { get; set; }
        public string ImageData { get; set; }
        public string Description { get; set; }
        public DateTime AccessedDate { get; set; }
        public bool IsExampleProject { get; set; }
        public bool IsImageScaled { get; set; }
    }
}
