/*
 * Event data carrying a page type and mode, both free strings.
 */
using System;

namespace Infrastructure
{
    public class ProjectSettingsEventArgs : EventArgs
    {
        public string PageType { get; set; }

        public string Mode { get; set; }
    }
}
