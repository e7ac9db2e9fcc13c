/*
 * Describes a panel parameter: name, class, step, min/max range, access string, default, and enum,
 * flag and scale lists. Both constructors call init first, so access starts as "rw" and the three
 * lists start empty. The full constructor then overwrites access and enums only when the values
 * given are non-null.
 */
using Utilities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PredictionDTO.CAS
{
    public class LACPanelParameterInfo
    {
        public LACPanelParameterInfo(string name, string className, double stepSize, double min, double max, string access, List<string> enums)
        {
            // Must run before the assignments below, or a null access or enums argument would
            // leave those properties null instead of at their defaults.
            init();

            _name = name;
            _class = className;
            _step = stepSize;
            _min = min;
            _max = max;

            if (access != null) _access = access;
            if (enums != null) _enums = enums;
        }

        public LACPanelParameterInfo() : base()
        {
            init();
        }
        private void init()
        {
            _access = "rw";
            _enums = new List<string>();
            _scale = new List<string>();
            _flags = new List<string>();
        }

        [Required] public string _access { get; set; }
        [Required] public string _class { get; set; }
        /// <summary>
        /// Neither constructor sets _default, so it starts null.
        /// </summary>
        [Required] public string _default { get; set; }
        [Required] public List<string> _enums { get; set; }
        [Required] public List<string> _flags { get; set; }
        [Required] public double _max { get; set; }
        [Required] public double _min { get; set; }
        [Required] public string _name { get; set; }
        [Required] public List<string> _scale { get; set; }
        [Required] public double _step { get; set; }

        /// <summary>
        /// Checks whether the access string contains "w" anywhere: "rw" and "w" pass, "r" fails.
        /// </summary>
        public bool IsWritable()
        {
            return _access.Contains("w");
        }
    }
}
