/*
 * Reads absolute loudspeaker positions and system group centers as three-value X, Y, Z lists. It
 * packs a group's center, spacing and rotation into a GroupPositionsModel and reads or writes a
 * group's SystemGroupVAngle. In both position methods, useTopPositions picks the top point when
 * true and the bottom point when false. The list and model shapes match what
 * LoudspeakerOperationsClipboard holds.
 */
using System.Collections.Generic;
using PredictionDTO.AcousticsDTO;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public class LoudspeakerOperationsDataAccess: ILoudspeakerOperationsDataAccess
    {
        private ILoudspeakersDataAccess _loudspeakersDataAccess;

        public LoudspeakerOperationsDataAccess(ILoudspeakersDataAccess acousticsDataAccess)
        {
            this._loudspeakersDataAccess = acousticsDataAccess;
        }      

        /// <summary>
        /// Returns exactly three values in X, Y, Z order; the loudspeaker and its layout must
        /// exist, since they are dereferenced without a check.
        /// </summary>
        public List<double> GetArrayPositions(string loudspeakerID, bool useTopPositions)
        {
            List<double> arrayPositions = new List<double>();
            var loudspeakerDTO = this._loudspeakersDataAccess.GetLoudspeaker(loudspeakerID);
            if (useTopPositions)
            {
                arrayPositions.Add(loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosX);
                arrayPositions.Add(loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosY);
                arrayPositions.Add(loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ);
            }
            else
            {
                arrayPositions.Add(loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosX);
                arrayPositions.Add(loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosY);
                arrayPositions.Add(loudspeakerDTO.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ);
            }
            return arrayPositions;
        }

        /// <summary>
        /// assetId must be a system group id, because it goes straight to GetSystemGroup and the
        /// result is used without a null check.
        /// </summary>
        public GroupPositionsModel GetGroupPositions(string assetId, bool useTopPositions)
        {
            GroupPositionsModel groupPositions = new GroupPositionsModel();
            List<double> center = new List<double>();

            var systemGroup = this._loudspeakersDataAccess.GetSystemGroup(assetId);
            if (useTopPositions)
            {
                center.Add(systemGroup.CenterPositions.TopX);
                center.Add(systemGroup.CenterPositions.TopY);
                center.Add(systemGroup.CenterPositions.TopZ);
            }
            else
            {
                center.Add(systemGroup.CenterPositions.BottomX);
                center.Add(systemGroup.CenterPositions.BottomY);
                center.Add(systemGroup.CenterPositions.BottomZ);
            }
           
            groupPositions.GroupPositions = center;
            groupPositions.Spacing = systemGroup.LoudSpeakerSpacing;
            groupPositions.RotationAngle = systemGroup.OrientationAngle;

            return groupPositions;
        }

        // Get VAngle of the system group
        public double GetVAngle(string loudspeakerId)
        {
            // The loudspeaker id is resolved to its owning system group, so the angle read belongs
            // to the group, not to the loudspeaker.
            var systemGroup = this._loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(loudspeakerId);
            return systemGroup.SystemGroupVAngle;
        }

        // Update the VAngle value in system group
        public void UpdateVAngle(string loudspeakerId, double vAngle)
        {
            // The angle is assigned on the group object returned for the loudspeaker; no save call
            // follows.
            var systemGroup = this._loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(loudspeakerId);
            systemGroup.SystemGroupVAngle = vAngle;
        }
    }
}
