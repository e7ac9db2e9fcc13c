using PredictionDTO.RequestsDTO;
using PredictionDTO.Tags;
using System;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Carries one of three kinds of hide change: tag or geometry hide, object hide/lock, or solo.
    /// Any of these fields may be null.
    /// </summary>
    public class TagsObjectsHideStateEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the list of geometry ids.
        /// </summary>
        public IEnumerable<string> GeometryIds { get; set; }

        /// <summary>
        /// Gets or sets the list of tag ids.
        /// </summary>
        public IEnumerable<string> TagIds { get; set; }

        /// <summary>
        /// Gets or sets if tag or geometry hide state is changed .
        /// </summary>
        public HideTagRequest HideTagRequest { get; set; }

        /// <summary>
        /// Gets or sets if object is changed .
        /// </summary>
        public LockHidePlaneRequestModel HideObjectsRequest { get; set; }

        /// <summary>
        /// Gets or sets the object which contains solo tag parameters like flag to indicate whether solo or unsolo state change and list of tagid to be hide or show.
        /// </summary>
        public SoloTagParameters SoloTagParameters { get; set; }

    }

    /// <summary>
    /// Solo parameters. TagIdsToHide maps each tag id to whether it should be hidden.
    /// </summary>
    public class SoloTagParameters
    {
        /// <summary>
        /// Gets or sets Tag id which has to be solo and its child ids
        /// </summary>
        public KeyValuePair<string, List<string>> SoloTagIdAndItsChildrenIds { get; set; }

        /// <summary>
        /// Gets or sets list of tagids with IsHide flag 
        /// based on these IsHide flag  respective tags has to be hide and solo others.
        /// </summary>
        public Dictionary<string, bool> TagIdsToHide { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Gets or sets flag to indicate whether solo or unsolo state changes.
        /// </summary>
        public bool IsSolo { get; set; }
    }
}
