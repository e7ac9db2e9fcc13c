namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling AppInformation operations
    /// </summary>
    public interface IAppInformationHandler
    {
        /// <summary>
        /// Retrieves the current version from the Abstraction layer.
        /// </summary>
        /// <returns>The version as a string.</returns>
        string GetVersion();

        /// <summary>
        /// Retrieves the credits from the Abstraction layer
        /// </summary>
        void CreditsRequest();

        /// <summary>
        /// Retreives the release notes
        /// </summary>
        void ReleaseNotesRequest();

        /// <summary>
        /// Retrieves the contact DRADETIA information
        /// </summary>
        void ContactDRADETIARequest();
    }
}
