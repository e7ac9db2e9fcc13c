using Newtonsoft.Json;
using PredictionDTO.Ucf;
using System.Collections.Generic;
using System.Globalization;

namespace PredictionDTO.SGF
{
    /// <summary>
    /// The sgf file .
    /// </summary>
    public class SGF
    {

        /// <summary>
        /// File format version written into every new SGF instance by the constructor.
        /// </summary>
        private const string fileversion = "2.1";
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SGF"/> class.
        /// </summary>
        public SGF()
        {
            // The constructor stamps the version. Deserialization can overwrite it with the value
            // read from a file, because Json.NET sets properties after construction.
            this.SgfFileInfo.Version = fileversion;
            // Records the creating thread's culture name, such as "de-DE", presumably so that
            // culture-dependent values can be read back under the same culture. An invariant
            // culture gives an empty string.
            this.SgfFileInfo.CultureInfo = CultureInfo.CurrentCulture.Name;
        }

        /// <summary>
        /// Gets or sets the value of SgfFileInfo.
        /// </summary>
        [JsonProperty("fileinfo")]
        public SGFFileInfo SgfFileInfo { get; set; } = new SGFFileInfo();

        /// <summary>
        /// Gets or sets the value of SgfGroup.
        /// </summary>
        [JsonProperty("groups")]
        public IList<SGFGroups> SgfGroups { get; set; } = new List<SGFGroups>();

        /// <summary>
        /// Gets or sets spat axis.
        /// </summary>
        [JsonProperty("spatAxis")]
        public SpatAxis SpatAxis { get; set; } = new SpatAxis();
    }

    /// <summary>
    /// SGFFileInfo.
    /// </summary>
    public class SGFFileInfo
    {
        /// <summary>
        /// Gets or sets the value of Version.
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the value of CultureInfo.
        /// </summary>
        [JsonProperty("cultureinfo")]
        public string CultureInfo { get; set; }
    }

    /// <summary>
    /// SGFGroups.
    /// </summary>
    public class SGFGroups
    {
        /// <summary>
        /// Gets or sets the value of Id.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the color of the group.
        /// </summary>
        [JsonProperty("color")]
        public string Color { get; set; }

        /// <summary>
        /// Gets or sets the value of the Name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of Symmetry.
        /// </summary>
        [JsonProperty("symmetry")]
        public string Symmetry { get; set; }

        /// <summary>
        /// Gets or sets the value of LinkHardwareConfiguration.
        /// </summary>
        [JsonProperty("linkHardwareConfiguration")]
        public bool LinkHardwareConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the value of ProductType.
        /// </summary>
        [JsonProperty("productType")]
        public string ProductType { get; set; }

        /// <summary>
        /// Gets or sets the value of NoOfArrays.
        /// </summary>
        [JsonProperty("noOfArrays")]
        public int NoOfArrays { get; set; }

        /// <summary>
        /// Gets or sets the value of Type.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the value of gain.
        /// </summary>
        [JsonProperty("gain")]
        public double Gain { get; set; }

        /// <summary>
        /// Gets or sets the value of delay.
        /// </summary>
        [JsonProperty("delay")]
        public double Delay { get; set; }

        /// <summary>
        /// Gets or sets container specs and gains dataset.
        /// </summary>
        [JsonProperty("arrays")]
        public IList<SGFData> SgfDataList { get; set; } = new List<SGFData>();
    }

    /// <summary>
    /// Origin coordinates and angle theta for the system group file. All four values default to 0.
    /// </summary>
    public class SpatAxis
    {
        /// <summary>
        /// Gets or sets the value of X.
        /// </summary>
        [JsonProperty("x")]
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the value of Y.
        /// </summary>
        [JsonProperty("y")]
        public double Y { get; set; }

        /// <summary>
        /// Gets or sets the value of Z.
        /// </summary>
        [JsonProperty("z")]
        public double Z { get; set; }

        /// <summary>
        /// Gets or sets theta.
        /// </summary>
        [JsonProperty("theta")]
        public double Theta { get; set; }
    }
}
