/*
 * Answers questions about system groups and loudspeakers by looking them up through
 * ILoudspeakersDataAccess. Several methods accept either kind of id and choose the lookup from its
 * prefix: an "sg_" id is read as a system group id, and other ids go through
 * GetSystemGroupForLoudSpeaker to reach the owning group. The rest pass calls straight to the
 * store or pick fields off the returned DTOs.
 */
using System.Collections.Generic;
using System.Linq;
using PredictionDTO.ArrayTemplate;
using CommonSgfEnums;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Utilities;
using PredictionSystems;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public class LoudSpeakerGenericDataAccess : ILoudspeakerGenericDataAccess
    {
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;

        public LoudSpeakerGenericDataAccess(ILoudspeakersDataAccess acousticsDataAccess)
        {
            _loudspeakersDataAccess = acousticsDataAccess;
        }

        /// <summary>
        /// Returns the group's SymmetryState, or true when no group is found for the id.
        /// </summary>
        public bool IsInsideOut(string assetId)
        {
            bool isInsideOut = true;
            SystemGroupDTO systemGroupDTO = null;
            if (assetId.StartsWith("sg_"))
            {
                systemGroupDTO = this._loudspeakersDataAccess.GetSystemGroup(assetId);
            }
            else
            {
                systemGroupDTO = this._loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(assetId);
            }

            if (systemGroupDTO != null)
            {
                isInsideOut = systemGroupDTO.SymmetryState;
            }
            return isInsideOut;
        }

        /// <summary>
        /// Uses the same lookup as IsInsideOut; an id that resolves to no group yields an empty
        /// string.
        /// </summary>
        public string GetMethod(string assetId)
        {
            string methodToReturn = string.Empty;
            SystemGroupDTO systemGroupDTO = null;
            if (assetId.StartsWith("sg_"))
            {
                systemGroupDTO = this._loudspeakersDataAccess.GetSystemGroup(assetId);
            }
            else
            {
                systemGroupDTO = this._loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(assetId);
            }

            if (systemGroupDTO != null)
            {
                methodToReturn = systemGroupDTO.Method;
            }
            return methodToReturn;
        }

        public string GetAxisAlignment(string systemGroupId)
        {
            return this._loudspeakersDataAccess.GetSystemGroup(systemGroupId).AxisAlignment;
        }

        /// <summary>
        /// The prefix test is reversed here: only "a_" ids go through the loudspeaker lookup. Every
        /// other id, including "sg_" ones, is read as a group id.
        /// </summary>
        public string GetSystemGroupNameFromId(string assetId)
        {
            if (assetId.StartsWith("a_"))
            {
                return this._loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(assetId).SystemGroupName;

            }
            return this._loudspeakersDataAccess.GetSystemGroup(assetId).SystemGroupName;

        }

        public string GetNameFromId(string assetId)
        {
            if (assetId.StartsWith("sg_"))
            {
                return this._loudspeakersDataAccess.GetSystemGroup(assetId).SystemGroupName;
            }
            return this._loudspeakersDataAccess.GetLoudspeaker(assetId).SystemGroupLoudSpeakerName;
        }

        /// <summary>
        /// Tries the id as a system group first and falls back to treating it as a loudspeaker id,
        /// so no prefix is needed. The result is true only when the group's Configuration string
        /// exactly matches, case included, the text GetEnumDescription gives for
        /// Configuration.DistributedSubwooferArray.
        /// </summary>
        public bool IsMeldavel(string assetId)
        {
            var systemGroupDTO = this._loudspeakersDataAccess.GetSystemGroup(assetId);
            if (systemGroupDTO == null)
            {
                systemGroupDTO = this._loudspeakersDataAccess.GetSystemGroupForLoudSpeaker(assetId);
            }

            return  systemGroupDTO.Configuration.Equals(Configuration.DistributedSubwooferArray.GetEnumDescription());
        }

        /// <summary>
        /// The loudspeaker is found by its unique mechanical id, not by its loudspeaker id.
        /// </summary>
        public SubWooferOrientation GetMeldavelOrientation(string uniqueMechId)
        {
            var loudSpeakerDto = this._loudspeakersDataAccess.GetLoudspeakerUsingUniqueMechId(uniqueMechId);
            return loudSpeakerDto.Orientation;
        }

        /// <summary>
        /// Loudspeakers are sorted by Position before their ids are taken, so the first half
        /// follows position, not storage order. For an even count n the first n/2 ids are returned
        /// (4 gives 2); for an odd count the middle one is included, (n+1)/2 (5 gives 3).
        /// </summary>
        public List<string> GetFirstHalfOfLoudspeakerIds(string systemGroupId)
        {
            var loudspeakers = this._loudspeakersDataAccess.GetSystemGroup(systemGroupId).LoudSpeakerDTO;

            var loudspeakerIds = loudspeakers.OrderBy(x => x.Position).Select(X => X.GeneratedLoudSpeakerId).ToList();

            if(loudspeakerIds.Count == 1)//When there is only one loudspeaker, we need to give that id as it is
            {
                return loudspeakerIds;
            }
            else if (loudspeakerIds.Count % 2 == 0)
            {
                // IndexOf(loudspeakerIds[0]) finds index 0, so the range always starts at the
                // first sorted id.
                return loudspeakerIds.GetRange(loudspeakerIds.IndexOf(loudspeakerIds[0]), loudspeakerIds.Count / 2);
            }
            else
            {
                return loudspeakerIds.GetRange(loudspeakerIds.IndexOf(loudspeakerIds[0]), ((loudspeakerIds.Count + 1) / 2));
            }
        }

        public LoudSpeakerDTO GetLoudspeaker(string loudspeakerId)
        {
            return this._loudspeakersDataAccess.GetLoudspeaker(loudspeakerId);
        }

        public List<LoudSpeakerDTO> GetArraysInGroup(string systemGroupId)
        {
            return this._loudspeakersDataAccess.GetArraysInGroup(systemGroupId);
        }

        public List<string> GetLoudspeakerIdsInSystemGroup(string systemGroupId)
        {
            return this._loudspeakersDataAccess.GetLoudspeakerIdsInSystemGroup(systemGroupId);
        }
    }
}
