using System.Collections.Generic;

namespace Infrastructure
{
    // Summary:
    //     Provides data for the DeleteSystemGroup event.
    public class DeleteSystemGroupEventArgs : System.EventArgs
    {
        // Summary:
        //     Gets or sets the relevant system group ids of system group arrays to be deleted.
        public IEnumerable<string> SystemGroupIds { get; set; }
    }
}
