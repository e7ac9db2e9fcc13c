/*
 * Bundles a project name, a path and DXF export settings for one export.
 */
using PredictionDTO.AcousticsDTO;

namespace PredictionDTO.RequestsDTO {

  public class DxfExportRequestModel {
    public string ProjectName { get; set; }

    public string Path { get; set; }

    public DxfExportSettings Data { get; set; }
  }
}
