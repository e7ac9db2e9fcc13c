/*
 * Contract exposing the latest project settings as a ProjectSettingsACE snapshot.
 */
using PredictionDTO.Settings;

namespace PredictionSnapshots.Interfaces;

public interface IProjectSettingsSnapshot
{
    /// <summary>
    /// Project Settings
    /// </summary>
    ProjectSettingsACE ProjectData { get; set; }
}
