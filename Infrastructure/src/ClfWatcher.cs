namespace Infrastructure
{
    /// <summary>
    /// Pairs a subscriber with the request it is waiting on.
    /// </summary>
    public class ClfWatcher
    {
        /// <summary>
        /// Gets or sets the sender class instance which subscribes notifier
        /// </summary>
        public object Sender { get; set; }

        /// <summary>
        /// Gets or sets the request id
        /// </summary>
        public string RequestId { get; set; }
    }
}
