using System.Collections.Generic;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.AcousticsDTO;
using CommonSgfEnums;
using Utilities;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    /// <summary>
    /// Reads the group properties and the mute and solo state of each cabinet.
    /// </summary>
    public interface ILoudspeakerGroupPropertyDataAccess
    {
        /// <summary>
        /// This method would GroupDetails such as Name, GroupID, ArrayOrientation, Castor,BoundaryPlanePosition,BoundaryPlaneOffset
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        SystemGroupPropertiesModel GetSystemGroupDetails(string systemGroupId);

        /// <summary>
        /// This method will get mute selo state of specified id
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <returns></returns>
        List<AcousticUnitMuteSoloStateModel> GetCabinetsMuteSoloState(string loudSpeakerId);

        /// <summary>
        /// for undoredo, it will add units to speicificed id
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <param name="units"></param>
        void AddCabinetsMuteSoloState(string loudSpeakerId, List<AcousticUnitMuteSoloStateModel> units);

        /// <summary>
        /// This method will get state of array from cabinet
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <returns></returns>
        ButtonState GetArrayMuteStateFromCabinets(string loudSpeakerId);
    }
}
