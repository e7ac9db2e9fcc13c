/*
 * Holds rigging data for a PDF: the first id in the list given to Initialize is the current group,
 * whose arrays are loaded, and every listed group that exists and is not hidden is collected. The
 * getters read the stored data, so they need a successful Initialize and fail after Uninitialize.
 */
using PredictionDTO.ArrayTemplate;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using Utilities;

namespace VenueSynthesisDataAccess.Acoustics
{
    public class RiggingPDFData : IRiggingPDFData
    {
        RiggingInfo _data;
        private readonly ILoudspeakersDataAccess _loudspeakersDataAccess;

        public RiggingPDFData(ILoudspeakersDataAccess loudspeakersDataAccess)
        {
            _loudspeakersDataAccess = loudspeakersDataAccess;
        }

        /// <summary>
        /// An empty id list throws at index 0. When the first id has no system group, _data stays
        /// null and false is returned, even if later ids exist.
        /// </summary>
        public bool Initialize(List<string> systemGroupIds)
        {
            Uninitialize();
            var currentSystemGroupId = systemGroupIds[0];

            var systemGroup = _loudspeakersDataAccess.GetSystemGroup(currentSystemGroupId);

            if (systemGroup != null)
            {
                _data = new RiggingInfo
                {
                    SystemGroupArrays = _loudspeakersDataAccess.GetArraysInGroup(currentSystemGroupId),
                    CurrentSystemGroup = systemGroup,
                };

                // The list includes the current group. Ids with no system group are skipped.
                foreach (var id in systemGroupIds)
                {
                    var systemGroupModel = _loudspeakersDataAccess.GetSystemGroup(id);
                    // Only groups that are not fully hidden are added.
                    if (systemGroupModel != null && systemGroupModel.IsHidden != ButtonState.On)
                    {
                        // Groups keep the order of systemGroupIds.
                        _data.AllSystemGroups.Add(systemGroupModel);
                    }
                }
            }

            return _data != null;
        }

        public void Uninitialize()
        {
            _data = null;
        }

        public List<SystemGroupDTO> GetAllSystemGroups()
        {
            return _data.AllSystemGroups;
        }

        public List<LoudSpeakerDTO> GetSystemGroupArrays()
        {
            return _data.SystemGroupArrays;
        }

        public SystemGroupDTO GetSystemGroup()
        {
            return _data.CurrentSystemGroup;
        }

        public LoudSpeakerDTO GetFirstSystemGroupArray()
        {
            // Returns the array with the lowest Position, or null when the group has no arrays.
            return _data.SystemGroupArrays.OrderBy(t => t.Position).FirstOrDefault();
        }

        /// <summary>
        /// Built only by Initialize; AllSystemGroups starts empty so groups can be added directly.
        /// </summary>
        private class RiggingInfo
        {
            public List<LoudSpeakerDTO> SystemGroupArrays { get; set; }
            public SystemGroupDTO CurrentSystemGroup { get; set; }
            public List<SystemGroupDTO> AllSystemGroups { get; set; } = new List<SystemGroupDTO>();
        }


    }
}
