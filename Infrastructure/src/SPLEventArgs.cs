using PredictionDTO.AcousticsDTO;
using System;
using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// Parameters for an SPL refresh. The id lists start empty rather than null, and IsClearSpl
    /// defaults to true.
    /// </summary>
    public class SPLEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the array ids list
        /// </summary>
        public List<string> SystemGroupArrayIds { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the system group ids
        /// </summary>
        public List<string> SystemGroupIds { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets whehter is it a property request or not
        /// </summary>
        public string PropertyRequestId { get; set; }

        /// <summary>
        /// Gets or sets the acoustics2D dto
        /// </summary>
        public Acoustic2DData Acoustic2DData { get; set; }

        /// <summary>
        /// Gets or sets the undo redo action name
        /// </summary>
        public string UndoRedoActionName { get; set; }

        /// <summary>
        /// Gets or sets to indicate whether to clear spl or not. By default it will be true
        /// </summary>
        public bool IsClearSpl { get; set; } = true;

        /// <summary>
        /// Gets or sets to indicate whether to reload properties or not. The default value is false
        /// </summary>
        public bool ReloadProperties { get; set; } = false;

        /// <summary>
        /// Gets or sets to indicate whether to update local acoustic data dto or not. The default value is false
        /// </summary>
        public bool UpdateLocalDto { get; set; } = false;

        /// <summary>
        /// Gets or sets to indicate whehter active tab is changed or not in 2d spl window. The default value is false
        /// </summary>
        public bool IsSplActiveTabChanged { get; set; }

        /// <summary>
        /// Gets or sets whether array is deleted or copied and pasted. The default value is false
        /// Hack I have made for lidar plugin related fix.
        /// </summary>
        public bool IsActiveTabChanged { get; set; } = false;

        /// <summary>
        /// Selects off-axis SPL output.
        /// </summary>
        public bool IsOffAxis { get; set; } = false;

        /// <summary>
        /// gets or sets whether spl is triggered for add or dupliacte event in a group mode
        /// </summary>
        public bool IsArrayAddOrDuplicate { get; set; }
    }

    /// <summary>
    /// Arrays whose SPL needs to be initiated again. The list defaults to empty.
    /// </summary>
    public class InitiateSPLEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the array id's list which are deleted.
        /// </summary>
        public IEnumerable<string> SystemGroupArrayIds { get; set; } = new List<string>();
    }

    /// <summary>
    /// Request to load the listed arrays. It carries the undo/redo name so it can flow through to
    /// the response.
    /// </summary>
    public class LoadArraysRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the system group array ids to call load arrays for.
        /// </summary>
        public List<string> SystemGroupArrayIds { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the undo redo action name
        /// </summary>
        public string UndoRedoActionName { get; set; }

        /// <summary>
        /// Gets or sets to reload properties or not
        /// </summary>
        public bool ReloadProperties { get; set; }
    }

    /// <summary>
    /// Loaded array data with the engine status. Status is a string here rather than AceStatus.
    /// </summary>
    public class LoadArraysResponseEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the new ace arrays dto
        /// </summary>
        public PredictionDTO.Ucf.NewAceArraysDto NewAceArraysDto { get; set; }

        /// <summary>
        /// Gets or sets the status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the status message
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// Gets or sets the undo redo action name
        /// </summary>
        public string UndoRedoActionName { get; set; }
    }

    /// <summary>
    /// Parameters for updating the 2D SPL planes of one array.
    /// </summary>
    public class TwoDPlanesEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the system group array id
        /// </summary>
        public string SystemGroupArrayId { get; set; }

        /// <summary>
        /// Gets or sets the active tab
        /// </summary>
        public string ActiveTab { get; set; }

        /// <summary>
        /// Gets or sets the Acoustic2D dto
        /// </summary>
        public Acoustic2DData Acoustic2DData { get; set; }

        /// <summary>
        /// Gets or sets the action name
        /// </summary>
        public string ActionName { get; set; }

        /// <summary>
        /// Gets or sets to differentiate whether is it active tab changed or for properties change
        /// </summary>
        public bool IsSplActiveTabChanged { get; set; }

        /// <summary>
        /// Gets or sets the spl 2d post processing dto
        /// </summary>
        public Spl2dPostprocessing Spl2DPostprocessing { get; set; }

        /// <summary>
        /// Off-axis flag, mirrored from SPLEventArgs.
        /// </summary>
        public bool IsOffAxis { get; set; } = false;
    }
}
