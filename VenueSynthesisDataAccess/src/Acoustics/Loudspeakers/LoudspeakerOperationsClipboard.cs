/*
 * Holds copied loudspeaker data on the shared IAcousticsAndMechanicsData object: cabinet angles
 * keyed by string, an array position list and a group position model. Set methods assign the
 * caller's objects to those properties and Get methods return what the properties hold. Clipboard
 * content therefore lives in that shared object, not in this class.
 */
using System.Collections.Generic;
using PredictionDTO.AcousticsDTO;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public class LoudspeakerOperationsClipboard : ILoudspeakerOperationsClipboard
    {
        private readonly IAcousticsAndMechanicsData _acousticsAndMechanicsData;

        public LoudspeakerOperationsClipboard(IAcousticsAndMechanicsData acousticsAndMechanicsData)
        {
            this._acousticsAndMechanicsData = acousticsAndMechanicsData;
        }

        public void ClearAcousticClipboard()
        {
            // Clears the held collections in place and zeros spacing and rotation rather than
            // assigning new objects. GroupPositions and its GroupPositions list must be non-null
            // for this to run.
            this._acousticsAndMechanicsData.GroupPositions.GroupPositions.Clear();
            this._acousticsAndMechanicsData.GroupPositions.Spacing = 0;
            this._acousticsAndMechanicsData.GroupPositions.RotationAngle = 0;
            this._acousticsAndMechanicsData.ArrayPositions.Clear();
            this._acousticsAndMechanicsData.ConfigAndAngles.Clear();
        }       

        // To get loudspeakers angles from clipboard
        public Dictionary<string, List<double>> GetCabinetAnglesFromClipboard()
        {
            return this._acousticsAndMechanicsData.ConfigAndAngles;
        }

        // To get loudspeakers positions
        public List<double> GetArrayPositionsFromClipboard()
        {
            return this._acousticsAndMechanicsData.ArrayPositions;
        }

        // To get group positions
        public GroupPositionsModel GetGroupPositionsFromClipboard()
        {
            return this._acousticsAndMechanicsData.GroupPositions;
        }

        // To set individual loudspeaker angles to clipboard.
        public void SetCabinetAnglesToClipboard(Dictionary<string, List<double>> configAndAngles)
        {
            // Replaces the whole angle dictionary rather than merging it into what is already
            // held.
            this._acousticsAndMechanicsData.ConfigAndAngles = configAndAngles;
        }

        // To set array positions to clipboard.
        public void SetArrayPositionsToClipboard(List<double> positions)
        {
            this._acousticsAndMechanicsData.ArrayPositions = positions;
        }

        // To set group positions to clipboard.
        public void SetGroupPositionsToClipboard(GroupPositionsModel groupPositions)
        {
            this._acousticsAndMechanicsData.GroupPositions = groupPositions;
        }
    }
}
