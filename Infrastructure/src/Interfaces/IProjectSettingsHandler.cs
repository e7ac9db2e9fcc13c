/*
 * Declares get, set and reset of audience heights and environment settings, plus setting project
 * details. The four set and reset methods return a bool and take a page type and a mode that
 * defaults to "3D".
 */
using PredictionDTO.Settings;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling project environment settings.
    /// </summary>
    public interface IProjectSettingsHandler
    {
        bool SetAudienceHeightsRequest(string content, string pageType, string mode = "3D");

        AudienceHeightsDTO GetAudienceHeightsRequest();

        bool ResetAudienceHeightsRequest(string pageType, string mode = "3D");

        EnvironmentSettingsDTO GetEnvironmentSettingsRequest();

        bool SetEnvironmentSettingsRequest(string content, string pageType, string mode = "3D");

        bool ResetEnvironmentSettingsRequest(string pageType, string mode = "3D");

        void SetProjectDetails(string body);
    }
}
