namespace Infrastructure
{
    /// <summary>
    /// Host-side link to the front end: ports, active project and tab state, and UI notifications.
    /// </summary>
    public interface ISolrozoManager
    {
        /// <summary>
        /// gets and sets tcpip port
        /// </summary>
        int TcpIpPort { get; set; }

        /// <summary>
        /// Gets and sets the ActiveTabInfo.
        /// </summary>
        string ActiveTabInfo { get; set; }


        /// <summary>
        /// gets and set the active projectname
        /// </summary>
        string ActiveProjectName { get; set; }

        /// <summary>
        /// get and sets the project description
        /// </summary>
        string ProjectDescription { get; set; }

        /// <summary>
        /// get and sets the previous active tab
        /// </summary>
        string PreviousActiveTab { get; set; }

        /// <summary>
        /// gets and sets openproject file path //Used in client side to open a project after performing save as operation.
        /// </summary>
        string OpenProjectFilePath { get; set; }

        /// <summary>
        /// Send the message asynchronously to the client.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        void SendMessageAsync(object message);

        /// <summary>
        /// Quit the application.
        /// </summary>
        void QuitApplication();

        /// <summary>
        /// Set the details of Project name and description
        /// </summary>
        /// <param name="projectName"></param>
        /// <param name="description"></param>
        void SetCurrentProjectDetails(string projectName, string description);

        /// <summary>
        ///  Send the save option state to FE.
        /// </summary>
        /// <param name="saveOptionState"></param>
        void SendSaveOptionStateToFE(bool saveOptionState);

        /// <summary>
        /// On host started event when signalr connection is running
        /// </summary>
        void OnHostStarted();

        /// <summary>
        /// Send ExportPdfButtonStateToFE.
        /// </summary>
        /// <param name="value"></param>
        void SendExportPdfButtonStateToFE (bool value);

        /// <summary>
        /// Reports whether the file path refers to a bundled example project.
        /// </summary>
        bool IsExampleProject(string filePath);

        void SendProgressToFE(int progress);

        /// <summary>
        /// Tells the host whether the front end's SignalR client has registered.
        /// </summary>
        void IsFESignalRRegistered(bool value);

        void DevModeToggle();

        /// <summary>
        /// Sends a theme that was held back until the front end could accept it.
        /// </summary>
        void SendPendingTheme();
    }
}
