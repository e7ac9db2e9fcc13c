/*
 * Describes the files used for rendering: a top-level object path, material path and texture
 * names, plus a dictionary of per-key file sets that starts empty. Neither class has JsonProperty
 * attributes, so its JSON keys are the C# names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PredictionDTO;

namespace PredictionDTO.ArrayTemplate
{
    /// <summary>
    /// DTO class for visualization files
    /// </summary>
    public class VisualizationFilesDto
    {
        public string ObjectFilePath { get; set; }
        
        public string MaterialFilePath { get; set; }

        public string TextureFileNames { get; set; }

        /// <summary>
        /// Keys are strings chosen by callers; each value names an object file, a material file and
        /// a texture files path.
        /// </summary>
        public Dictionary<string, VisualizationFiles> VisualizationFiles { get; set; } = new Dictionary<string, VisualizationFiles>();

        public string ID { get; set; }
    }

    /// <summary>
    /// DTO class for separate visualization files
    /// </summary>
    public class VisualizationFiles
    {
        public string ObjectFileName { get; set; }
        
        public string MaterialFileName { get; set; }
        
        public string TextureFilesPath { get; set; }
    }
}
