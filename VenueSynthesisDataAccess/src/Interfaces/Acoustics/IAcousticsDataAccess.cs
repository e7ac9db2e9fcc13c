/*
 * Reads and writes the acoustics state as a single undo/redo AcousticsDTO.
 */
using PredictionDTO.UndoRedoDTO;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IAcousticsDataAccess
    {
        AcousticsDTO GetAcousticsData();

        void UpdateAcoustics(AcousticsDTO acousticsDTO);
    }
}
