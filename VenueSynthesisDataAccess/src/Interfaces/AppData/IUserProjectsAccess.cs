/*
 * Declares the stored list of user projects: lookup by file path, sort and order preferences,
 * deletion and adding.
 */
using PredictionDTO.Projects;
using System;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.AppData
{
    public interface IUserProjectsAccess
    {
        public List<Project> GetProjects();

        Project GetProject(string filePath);

        string GetProjectsSortBy();

        void SetProjectsSortBy(string sortBy);

        string GetProjectsOrderBy();

        void SetProjectsOrderBy(string orderBy);

        void DeleteProject(string filePath);

        /// <summary>
        /// isImageScaled defaults to true when omitted, and the access time is passed in UTC.
        /// </summary>
        void AddProject(string filePath, string venueName, string imageData, string description, DateTime accessedDateUTC, bool isExampleProject, bool isImageScaled = true);
    }
}
