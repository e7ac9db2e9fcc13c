using System.Collections.Generic;

namespace Infrastructure
{
    /// <summary>
    /// What NotifyWhenReady waits on: the subscriber and the array ids that must all finish
    /// loading.
    /// </summary>
    public class LoadArrayWatcher
    {
        /// <summary>
        /// Gets or sets the sender class instance which subscribes notifier
        /// </summary>
        public object Sender { get; set; }

        /// <summary>
        /// Gets or sets the system group array ids.
        /// </summary>
        public List<string> SystemGroupArrayIds { get; set; }
    }
}
