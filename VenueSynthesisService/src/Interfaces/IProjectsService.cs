using PredictionDTO.AcousticsDTO;
using PredictionDTO.FEResponse;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Projects;
using System.Collections.Generic;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for projects related operations
    /// </summary>
    public interface IProjectsService
    {
        /// <summary>
        /// Creates new project
        /// </summary>
        void CreateNewProjectTransaction();
        /// <summary>
        /// Get projects
        /// </summary>
        /// <param name="count"></param>
        /// <param name="isDashBoard"></param>
        /// <returns></returns>
        ProjectsCollectionDTO GetProjects(int? count = 0, bool isDashBoard = true);

        /// <summary>
        /// Four out values report the loaded project, the data to save, whether the array order was
        /// wrong and whether the file comes from a newer version.
        /// </summary>
        ThreeJs OpenProjectTransaction(string filePath, out ProjectsDTO projectsDTO, out SaveProjectModel saveProjectModel,
            out bool isArrayOrderWrong, out bool isVersionForward, bool isExampleProject);

        /// <summary>
        /// Saves venue
        /// </summary>
        /// <param name="saveProjectDTO"></param>
        /// <param name="isExampleProject"></param>
        /// <returns></returns>
        string SaveProject(SaveProjectDTO saveProjectDTO, bool isExampleProject);
        /// <summary>
        /// Initiates acoustics
        /// </summary>
        /// <param name="saveProjectModel"></param>
        void InitiateAcoustics(SaveProjectModel saveProjectModel);
        /// <summary>
        /// Quit application
        /// </summary>
        void QuitApplication();

        /// <summary>
        /// Takes the snapshot that later undo and redo steps start from; call it after a project
        /// has been loaded or created.
        /// </summary>
        void CreateUndoRedoBaseSnapshot();
        /// <summary>
        /// Operations to update groups in ThreeJs
        /// </summary>
        /// <param name="threeJSData"></param>
        /// <param name="eventName"></param>
        /// <param name="status"></param>
        /// <param name="statusMessage"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        ThreeJsDataResponseDTO UpdateGroupsInThreeJs(ThreeJs threeJSData, string eventName, string status, string statusMessage, string requestId);

        /// <summary>
        /// Clears any transaction state that is still open.
        /// </summary>
        void ClearTransaction();

        void DeleteProject(string filePath);

        PasteStateDTO GetPasteStateDisabled();

        SPLSettings GetSplSettings();

        List<ProjectImageData> GetSortedProjectsImageData();

        /// <summary>
        /// Scales the project images to size and then stores them.
        /// </summary>
        void ScaleAndUpdateProjectImage(List<ProjectImageData> projectsImageData);

        ProjectDetailsDto GetProjectDetailsOnNewProject(string projectName, string comments);

        ProjectsDTO GetProject(string filePath);

        string GetProjectsSortBy();

        string GetProjectsOrderBy();

        /// <summary>
        /// Order is passed first and sort second, the reverse of the getters above.
        /// </summary>
        void SetRecentProjectsSortByAndOrderBy(string orderBy, string sortBy);
    }
}
