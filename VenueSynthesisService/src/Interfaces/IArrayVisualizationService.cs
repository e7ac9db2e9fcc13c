using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IArrayVisualizationService
    /// </summary>
    public interface IArrayVisualizationService
    {
        /// <summary>
        /// Return array visualization model
        /// </summary>
        /// <returns></returns>
        VisualizationFilesDto GetVisualizationFiles(string arrayId);

        /// <summary>
        /// Returns list of textures
        /// </summary>
        /// <returns></returns>
        TexturesPathResponseDTO GetTexturesPath();
    }
}
