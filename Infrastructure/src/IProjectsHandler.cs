namespace Infrastructure
{
    /// <summary>
    /// Project lifecycle requests: save, open, recent projects, and startup.
    /// </summary>
    public interface IProjectsHandler
    {
        /// <summary>
        /// Raise saveprojectrequest.
        /// </summary>
        /// <param name="content"></param>
        void SaveProjectRequest(string content, bool isQuit);

        /// <summary>
        /// Raise openprojectrequest.
        /// </summary>
        /// <param name="content"></param>
        void OpenProjectRequest(string content);

        /// <summary>
        /// Raise getrecentprojectsrequest.
        /// </summary>
        string GetRecentProjectsRequest(int? count = 0, bool isDashBoard = true);

        /// <summary>
        /// Raise createnewprojectrequest.
        /// </summary>
        void CreateNewProjectRequest();

        /// <summary>
        /// Raise editprojectrequest.
        /// </summary>
        /// <param name="content"></param>
        void EditProjectRequest(string content);

        /// <summary>
        /// Raise quitrequest. 
        /// </summary>
        void QuitApplicationRequest();

        /// <summary>
        /// Gets the active tab details, For simulate file storing.
        /// </summary>
        /// <param name="content"></param>
        void SendActiveTabDetailsRequest(string content);

        /// <summary>
        /// Set hte open file mode and open project file path.
        /// </summary>
        /// <param name="content"></param>
        void SetOpenFileModeAndFilePath(string content);

        /// <summary>
        /// Send the project images to Fe.
        /// </summary>
        void SendProjectsImageData(int screenWidth = 0, int screenHeight = 0);

        /// <summary>
        /// Remove the recent project from project history.
        /// </summary>
        /// <param name="content"></param>
        void RemoveRecentProjectRequest(string content);

        /// <summary>
        /// Set the sorting and ordering of the recent projects list.
        /// </summary>
        /// <param name="orderBy"></param>
        /// <param name="sortBy"></param>
        void SetRecentProjectsSortByAndOrderBy(string orderBy, string sortBy);

        /// <summary>
        /// Notify to Fe for reload the application.
        /// </summary>
        /// <param name="body"></param>
        void ReloadApplicationRequest(string body);

        /// <summary>
        /// Raise readyrequest when Fe is ready
        /// </summary>
        void FEReadyRequest();

        /// <summary>
        /// Raise if bypass dashdboard to venue.
        /// </summary>
        void BypassDashboardToVenueRequest();
    }
}
