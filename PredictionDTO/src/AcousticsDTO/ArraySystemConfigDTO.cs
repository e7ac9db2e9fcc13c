using PredictionSystems.Models;
using System.Collections.Generic;

namespace PredictionDTO.AcousticsDTO
{
    /// <summary>
    /// Lists one array's configurations by string key, each with a display name and a cabinet-count
    /// object.
    /// </summary>
    public class ArraySystemConfigDTO
    {
        /// <summary>
        /// Every property starts as null explicitly, so callers must check before use. The
        /// Configuations dictionary is not created by default.
        /// </summary>
        public string ArrayID { get; set; } = null;
        public string ArrayName { get; set; } = null;
        public Dictionary<string,ConfigsWithDefaultAndMaxArrayCabinetCount> Configuations{ get; set; } = null;
        public string DisplayName { get; set; } = null;
    }
    public class ConfigsWithDefaultAndMaxArrayCabinetCount
    {
        public string ConfigDisplayName { get; set; } = null;
        public DefaultAndMaxArrayCabinetCount DefaultAndMaxArrayCabinetCount { get; set; } = null;
    }
}
