using PredictionDTO.UndoRedoDTO;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IAcousticsService
    /// </summary>
    public interface IAcousticsService
    {
        /// <summary>
        /// Clears the acoustics
        /// </summary>
        void ClearAcoustics();

        /// <summary>
        /// GetAcousticsData
        /// </summary>
        AcousticsDTO GetAcousticsData();

        /// <summary>
        /// UpdateAcoustics
        /// </summary>
        /// <param name="acousticsDTO"></param>
        /// <returns></returns>
        void UpdateAcoustics(AcousticsDTO acousticsDTO);
    }
}
