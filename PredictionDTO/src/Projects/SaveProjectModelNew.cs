using System.Collections.Generic;
using PredictionDTO.SGF;

namespace PredictionDTO.Projects
{
    /// <summary>
    /// SaveProjectModelNew class used to save all the project data in .kara file.
    /// </summary>
    public class SaveProjectModelNew
    {
        public string FileType { get; set; }
        /// <summary>
        /// Version of the container layout, separate from the project data version.
        /// </summary>
        public int ContainerVersion { get; set; }
        public FilePickerData FilePickerData { get; set; }
        public ProjectData ProjectData { get; set; }
        public SgfData SgfData { get; set; }
        public List<string> QRData { get; set; }
    }

    /// <summary>
    /// The file picker data.
    /// </summary>
    public class FilePickerData
    {
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Dates are held as strings, so parsing and format are left to the reader.
        /// </summary>
        public string UTCDateCreated { get; set; }
        public string UTCDateModified { get; set; }
    }
    /// <summary>
    /// ProjectData class contain all the project Data.
    /// </summary>
    public class ProjectData
    {
        /// <summary>
        /// When set, Data holds encrypted content and EncryptVersion tells which scheme to use.
        /// </summary>
        public bool Encrypted { get; set; }
        public int EncryptVersion { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// The sgf data.
    /// </summary>
    public class SgfData
    {
        /// <summary>
        /// Fully qualified because the class SgfData and namespace PredictionDTO.SGF share names
        /// with the type.
        /// </summary>
        public global::PredictionDTO.SGF.SGF Data { get; set; }
    }

}
