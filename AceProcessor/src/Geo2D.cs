/*
 * Holds a geometry file's name and content with fixed grid and map settings; LoadVenue serializes
 * it to JSON as the payload of an import request.
 */
using System;

namespace AceProcessor
{
    public class Geo2D
    {
        public float Width { get; set; }
        public bool GridEnable { get; set; } // Default value false
        public float GridStep { get; set; } // Default value 1
        public int MapHeight { get; set; } // Default value 1
        public bool VirtualPlane { get; set; } // Default value false
        public string fileName { get; set; }
        public string fileContent { get; set; }

        /// <summary>
        /// Width is never set here, so it serializes as 0.
        /// </summary>
        public Geo2D(string fileName, string fileContent)
        {
            GridEnable = false;
            GridStep = 1f;
            MapHeight = 1;
            VirtualPlane = false;
            try
            {
                this.fileName = fileName;
                this.fileContent = fileContent;
            }
            catch (Exception)
            {
            }

        }
    }
}
