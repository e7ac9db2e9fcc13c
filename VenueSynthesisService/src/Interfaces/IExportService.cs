using PredictionDTO.AcousticsDTO;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SGF;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// This service is to perform EASE export.
/// </summary>
public interface IExportService
{
    /// <summary>
    /// To Get applicable export formats.
    /// </summary>
    /// <returns>List of supported formats.</returns>
    List<AcousticExportOptionsDTO> GetAcousticsSupportedExportFormats();

    /// <summary>
    /// To save file.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="gcf">The gcf.</param>
    /// <returns>file name.</returns>
    Task<string> SaveFile(string filePath, string gcf);

    /// <summary>
    /// Gets the SGF.
    /// </summary>
    /// <returns>SGF.</returns>
    SGF GetSgf();

    /// <summary>
    /// Handle Dxf export.
    /// </summary>
    /// <param name="dxfExportRequestModel">Dxf export request.</param>
    /// <param name="systemGroupArrayIds">SGA Ids to export.</param>
    /// <returns>returns status.</returns>
    bool DxfExport(DxfExportRequestModel dxfExportRequestModel, List<string> systemGroupArrayIds);

    /// <summary>
    /// Handle Ease Export.
    /// </summary>
    /// <param name="easeExportRequestModel">Gll export request.</param>
    /// <param name="projectName">Project name.</param>
    /// <param name="systemGroupArrayIds">SGA Ids to export.</param>
    /// <param name="failedSystemIdAndConfiguration">Failed system Ids and configurations.</param>
    /// <returns>return status.</returns>
    bool EaseExport(EaseExportRequestModel easeExportRequestModel, string projectName, List<string> systemGroupArrayIds, out Dictionary<string, List<string>> failedSystemIdAndConfiguration);

    /// <summary>
    /// Get SGA ids to export to Ease and Gll.
    /// </summary>
    /// <param name="exportAllGroups">if all groups need is exported.</param>
    /// <returns>list of SGA for gll export.</returns>
    List<string> GetSystemGroupArrayIdsToExportToEaseGLL(bool exportAllGroups);

    /// <summary>
    /// Get SGA ids to export to Dxf.
    /// </summary>
    /// <param name="exportAllGroups">if all groups need is exported.</param>
    /// <returns>list of SGA for gll export.</returns>
    List<string> GetSystemGroupArrayIdsToExportToDxf(bool exportAllGroups);
}
