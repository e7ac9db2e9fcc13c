using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Out parameters from a system group change. IsSymmetryStateChanged is null when symmetry was
    /// not affected.
    /// </summary>
    public class SystemGroupOutParams
    {
        /// <summary>
        /// Not referenced anywhere in the code shown.
        /// </summary>
        public int MyProperty { get; set; }
        /// <summary>
        /// gets or sets to differentiate whether system group is changed or not
        /// </summary>
        public bool IsSystemGroupChanged { get; set; } = false;

        /// <summary>
        /// gets or sets to load gain or delay array is required or not
        /// </summary>
        public bool IsLoadArraysRequired { get; set; }

        /// <summary>
        /// gets or sets to differentiate whether is it first system group added or existing system group added
        /// </summary>
        public bool IsArrayAdded { get; set; }

        /// <summary>
        /// gets or sets to differentiate whether to call spl again or not
        /// </summary>
        public bool IsSplRequired { get; set; }

        /// <summary>
        /// gets or sets the linked gain or delay array dtos
        /// </summary>
        public Acoustic2DData Acoustic2DData { get; set; }

        /// <summary>
        /// gets or sets to differentiate whether symmetry state changed 
        /// from true to false
        /// or false to true.
        /// occurs when an array is deleted
        /// or an array is added and its not a first array
        /// </summary>
        public bool? IsSymmetryStateChanged { get; set; }

        /// <summary>
        /// Gets or sets the list of latest added or deleted systemgrouparrayids.
        /// </summary>
        public List<string> SystemGroupArrayIdsAddedOrDeleted { get; set; } = new List<string>();
        /// <summary>
        /// gets or sets the system group array id after add
        /// </summary>
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// The lowercase name is kept because it may be serialized under this exact name.
        /// </summary>
        public string lastAddedSystemGroupArrayId { get; set; }
    }

}
