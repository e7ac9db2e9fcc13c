using System.Threading.Tasks;

namespace Infrastructure
{
    /// <summary>
    /// Sends messages to the SignalR client. The returned Task completes when the send finishes.
    /// </summary>
    public interface ISignalRService
    {
        /// <summary>
        /// Send the messages to the client asynchronously.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        Task SendMessageAsync(object message);
    }
}
