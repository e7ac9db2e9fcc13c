/*
 * Maintains the user's saved-project list and the sort and order choices kept on a shared
 * prediction data object. AddProject and DeleteProject turn backslashes into forward slashes
 * before matching by exact string, so they agree on how a path is keyed. GetProject compares paths
 * after Path.GetFullPath instead.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using PredictionDTO.Projects;
using Infrastructure.Interfaces;
using VenueSynthesisDataAccess.Interfaces.AppData;

namespace VenueSynthesisDataAccess.AppData
{
    public class UserProjectsAccess : IUserProjectsAccess
    {
        private readonly IPredictionData _predictionData = null;

        public UserProjectsAccess(IPredictionData predictionData)
        {
            _predictionData = predictionData;
        }

        /// <summary>
        /// Get all the saved projects of the user
        /// </summary>
        public List<Project> GetProjects()
        {
            return _predictionData.Projects;
        }

        public Project GetProject(string filePath)
        {
            // Both sides pass through Path.GetFullPath, which resolves relative paths against the
            // current directory, before a case-sensitive comparison. A null or empty path on
            // either side makes GetFullPath throw.
            return _predictionData.Projects.FirstOrDefault(x => System.IO.Path.GetFullPath(x.FilePath) == System.IO.Path.GetFullPath(filePath));                                
        }

        public string GetProjectsSortBy()
        {
            return _predictionData.ProjectsSortBy;
        }
        public void SetProjectsSortBy(string sortBy)
        {
            _predictionData.ProjectsSortBy = sortBy;
        }

        public string GetProjectsOrderBy()
        {
            return _predictionData.ProjectsOrderBy;
        }

        public void SetProjectsOrderBy(string orderBy)
        {
            _predictionData.ProjectsOrderBy = orderBy;
        }

        /// <summary>
        /// Deletes the project matching the path from the user's saved projects
        /// </summary>
        /// <param name="filePath"></param>
        public void DeleteProject(string filePath)
        {            
            // Backslashes become forward slashes, so "C:\a\b.x" matches a stored "C:/a/b.x", while
            // null or empty input passes through unchanged. Only the first match is removed, and a
            // path with no match is ignored.
            string path = string.IsNullOrEmpty(filePath) ? filePath : filePath.Replace("\\", "/");
            Project projectToDelete = _predictionData.Projects.FirstOrDefault(x => x.FilePath == path);
            if (projectToDelete != null)
            {
                _predictionData.Projects.Remove(projectToDelete);
            }
        }

        /// <summary>
        /// Adds the project to the user's saved projects
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="venueName"></param>
        public void AddProject(string filePath, string venueName, string imageData, string description, DateTime accessedDateUTC, bool isExampleProject, bool isImageScaled = true)
        {
            // Uses the same normalization as DeleteProject. An existing entry is updated in place
            // and otherwise a new one is appended, so adding only through this method keeps each
            // path at most once.
            string path = string.IsNullOrEmpty(filePath) ? filePath : filePath.Replace("\\", "/");
            Project projectToLoad = _predictionData.Projects.FirstOrDefault(x => x.FilePath == path);
            if (projectToLoad != null)
            {
                projectToLoad.VenueName = venueName;
                projectToLoad.ImageData = imageData;
                projectToLoad.Description = description;
                projectToLoad.AccessedDate = accessedDateUTC;
                projectToLoad.IsExampleProject = isExampleProject;
                projectToLoad.IsImageScaled = isImageScaled;
            }
            else
            {
                _predictionData.Projects.Add(new Project { FilePath = path, VenueName = venueName, ImageData = imageData, Description = description, AccessedDate = accessedDateUTC, IsExampleProject = isExampleProject , IsImageScaled = isImageScaled});
            }
        }
    }
}
