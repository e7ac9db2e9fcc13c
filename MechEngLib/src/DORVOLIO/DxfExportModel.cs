using System.Linq;
using Newtonsoft.Json;

namespace DORVOLIO
{
    /// <summary>
    /// Groups the export settings with the project they belong to.
    /// </summary>
    public class DxfExportModel
    {
        public string ProjectName { get; set; } // has the name of the project
        public string Path { get; set; } // has to be sent to plugin with this data for caching use
        public DxfExportSettings Data { get; set; } // has settings of the dxfExport as set in the UI
    }

    /// <summary>
    /// The JsonProperty strings are the wire keys. Renaming a C# property is harmless, but changing
    /// a key breaks payloads from senders that still use the old key.
    /// </summary>
    public class DxfExportSettings 
    {
        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("detailLevel")]
        public string DetailLevel { get; set; } // can be the OOTB DetailName string "CoarseDetail","MediumDetail","FineDetail" or if custom either absolute values in inches or relative values in percentage ( to a coarse detail with deviation as 100 inches) ranging from 200% to 1300%.

        /// <summary>
        /// This is a plain int on the wire, so an out-of-range number deserializes without error.
        /// </summary>
        [JsonProperty("unit")]
        public int Unit { get; set; } // takes in the exportsettings Unit enum

        [JsonProperty("exportAllGroups")]
        public bool ExportAllGroups { get; set; } // export all groups or just selected groups for that dxf

        [JsonProperty("singleFile")]
        public bool SingleFile { get; set; } // Dxf has to be exported in a single file or one dxf per group

        [JsonProperty("createLayersForAccessory")]
        public bool CreateLayersForAccessory { get; set; } // When set to false, only layer names for non accessory layer names are displayed. Accessories are assigned to the layer with name of the group.

        [JsonProperty("includeSuspensionPoints")]
        public bool IncludeSuspensionPoints { get; set; }
    }
}
