namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling mechanics related calculations
    /// </summary>
    public interface IMechanicsHandler
    {
        /// <summary>
        /// The user action string travels with the suspension points update.
        /// </summary>
        void UpdateSuspensionPointsRequest(string body, string userAction);
        void GetMechanicalErrorTrayRequest(string projectId);
        void GetMechanicsActiveArrayInfoRequest(string systemGroupArrayId);
    }
}
