/*
 * Reads the array positions for a loudspeaker and the group positions for an asset, with a flag
 * choosing top positions. It also reads and writes a loudspeaker's VAngle.
 */
using System.Collections.Generic;
using CommonSgfEnums;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;

using Utilities;
using PredictionDTO.AcousticsDTO;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface ILoudspeakerOperationsDataAccess
    {
        List<double> GetArrayPositions(string loudspeakerID, bool useTopPositions);

        GroupPositionsModel GetGroupPositions(string assetId, bool useTopPositions);

        double GetVAngle(string loudspeakerId);

        void UpdateVAngle(string loudspeakerId, double vAngle);
    }
}
