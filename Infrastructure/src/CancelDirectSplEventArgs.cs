using System.Collections.Generic;

namespace Infrastructure
{
    // Summary:
    //     Provides data for the CancelDirectSPL event.
    public class CancelDirectSplEventArgs : System.EventArgs
    {
        /// <summary>
        /// Property setters are public and nothing here checks them, so SystemGroupArrayIds can be
        /// null or empty when handlers read it.
        /// </summary>
        public string UndoRedoActionName { get; set; }
        public bool IsPanelSetting { get; set; }
        public IEnumerable<string> SystemGroupArrayIds { get; set; }
    }
}
