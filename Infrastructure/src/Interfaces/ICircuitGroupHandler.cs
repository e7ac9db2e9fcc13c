namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for circuit grouping.
    /// </summary>
    public interface ICircuitGroupHandler
    {
        /// <summary>
        /// Adds circuit grouping
        /// </summary>
        /// <param name="body">Standard MessageBody as a string</param>
        void AddRequest(string body);
        /// <summary>
        /// Removed circuit grouping
        /// </summary>
        /// <param name="body">Standard MessageBody as a string</param>
        void RemoveRequest(string body);
    }
}
