/*
 * Holds copied loudspeaker data in three slots, each with a setter and a getter. The slots are
 * array positions as a list, group positions as a model, and cabinet angle lists keyed by string.
 * A single call clears the acoustic clipboard.
 */
using System.Collections.Generic;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.AcousticsDTO;
using CommonSgfEnums;
using Utilities;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface ILoudspeakerOperationsClipboard
    {
        void SetArrayPositionsToClipboard(List<double> positions);

        void SetGroupPositionsToClipboard(GroupPositionsModel groupPositions);

        void SetCabinetAnglesToClipboard(Dictionary<string, List<double>> configAndAngles);

        List<double> GetArrayPositionsFromClipboard();

        GroupPositionsModel GetGroupPositionsFromClipboard();

        Dictionary<string, List<double>> GetCabinetAnglesFromClipboard();

        void ClearAcousticClipboard();


    }
}
