using System.Collections.Generic;
using CommonSgfEnums;
using PredictionDTO.ArrayTemplate;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    /// <summary>
    /// Reads loudspeaker and system group details by asset, loudspeaker or system group id.
    /// </summary>
    public interface ILoudspeakerGenericDataAccess
    {
        /// <summary>
        /// This will get the InSideOut box for specified id
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        bool IsInsideOut(string assetId);

        /// <summary>
        /// This method will get the method for specified id
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        string GetMethod(string assetId);

        /// <summary>
        /// this will get AxisAlignment
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        string GetAxisAlignment(string systemGroupId);
        /// <summary>
        /// This method will get the SystemGroup name of the given assetId
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        string GetSystemGroupNameFromId(string assetId);
        /// <summary>
        /// This method will get the Name of the given assetId
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        string GetNameFromId(string assetId);

        /// <summary>
        /// IsMeldavel and GetMeldavelOrientation take different ids: an asset id and a unique mechanical id.
        /// </summary>
        bool IsMeldavel(string assetId);

        SubWooferOrientation GetMeldavelOrientation(string uniqueMechId);

        /// <summary>
        /// Returns only the first half of the loudspeaker ids in the group.
        /// </summary>
        List<string> GetFirstHalfOfLoudspeakerIds(string systemGroupId);
        LoudSpeakerDTO GetLoudspeaker(string loudspeakerId);

        List<LoudSpeakerDTO> GetArraysInGroup(string systemGroupId);

        /// <summary>
        /// Returns every loudspeaker id in the group, where GetFirstHalfOfLoudspeakerIds returns
        /// half.
        /// </summary>
        List<string> GetLoudspeakerIdsInSystemGroup(string systemGroupId);
    }
}
