using PredictionDTO.Ucf;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents the interface for managing headroom data.
/// </summary>
public interface IHeadroomService
{
    /// <summary>
    /// Updates the headroom data for a specific active tab with the provided load arrays output.
    /// </summary>
    /// <param name="activeTab">The active tab name.</param>
    /// <param name="loadArraysOutput">The list of load arrays output.</param>
    void UpdateHeadroomData(string activeTab, List<NewLoadArraysAceOutput> loadArraysOutput);

    /// <summary>
    /// Retrieves the headroom data for the specified tab.
    /// If the system group array IDs are provided, it filters the headroom data by those IDs.
    /// </summary>
    /// <param name="activeTab">The name of the tab.</param>
    /// <param name="systemGroupArrayIds">The list of system group array IDs to filter by.</param>
    /// <returns>A list of NewLoadArraysAceOutput objects representing the headroom data based on the specified tab and system group array IDs.</returns>
    List<NewLoadArraysAceOutput> GetHeadroomData(string activeTab, IEnumerable<string> systemGroupArrayIds);

    /// <summary>
    /// Clears the headroom data.
    /// </summary>
    void ClearHeadroomData();

    /// <summary>
    /// Resets the headroom data for a specific active tab and system group array IDs.
    /// </summary>
    /// <param name="activeTab">The active tab name.</param>
    /// <param name="systemGroupArrayIds">The list of system group array IDs.</param>
    void ResetHeadroomData(string activeTab, IEnumerable<string> systemGroupArrayIds);

    /// <summary>
    /// Determines if a reset of headroom data is required for a specific tab and system group array ID.
    /// </summary>
    /// <param name="activeTab">The name of the active tab.</param>
    /// <param name="systemGroupArrayId">The ID of the system group array.</param>
    /// <returns>True if a reset of headroom data is required; otherwise, false.</returns>
    bool IsResetHeadroomRequired(string activeTab, string systemGroupArrayId);
}
