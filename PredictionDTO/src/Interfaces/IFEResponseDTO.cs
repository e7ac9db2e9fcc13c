/*
 * Read-only contract for a response's event type name, status and status message.
 */
namespace PredictionDTO.Interfaces
{
    public interface IFEResponseDTO
    {
        string EventTypeName { get; }
        string Status { get; }
        string StatusMessage { get; }
    }
}
