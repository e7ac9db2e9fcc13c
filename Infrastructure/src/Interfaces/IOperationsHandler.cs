namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for clipboard operation
    /// </summary>
    public interface IOperationsHandler
    {
        /// <summary>
        /// Copy takes only a body and paste only an action name, so paste works from what an
        /// earlier copy or cut stored.
        /// </summary>
        void CutRequest(string body, string actionName);
        void CopyRequest(string body);
        void PasteRequest(string actionName);
        void DuplicateRequest(string body, string actionName);
        void PasteHereRequest(string body);
    }
}
