/*
 * Turns a system group DTO into a SystemGroupPropertiesModel and forwards cabinet mute/solo calls
 * to ILoudspeakersDataAccess. GetSystemGroupDetails reads a cloned group and passes it down a
 * chain of private converters. The group model embeds a position model, which in turn embeds the
 * top and bottom array center coordinates. The mute/solo methods keep nothing locally and pass the
 * loudspeaker id and data on unchanged.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Acoustics;

namespace VenueSynthesisDataAccess.Acoustics.Loudspeakers
{
    public class LoudSpeakerGroupPropertyDataAccess : ILoudspeakerGroupPropertyDataAccess
    {
        private ILoudspeakersDataAccess _loudspeakersDataAccess;

        public LoudSpeakerGroupPropertyDataAccess(ILoudspeakersDataAccess acousticsDataAccess)
        {
            _loudspeakersDataAccess = acousticsDataAccess;
        }

        // Gets the system group details
        public SystemGroupPropertiesModel GetSystemGroupDetails(string systemGroupId)
        {
            // The model is built from the copy returned by GetSystemGroupClone; a null result from
            // the store becomes a null return.
            var systemGroup = _loudspeakersDataAccess.GetSystemGroupClone(systemGroupId);
            if (systemGroup != null)
            {
                return ConvertToSystemGroupModel(systemGroup);
            }
            return null;
        }

        #region Private Methods

        /// <summary>
        /// CenterPositions, MechanicalData and LoudSpeakerSystemId are dereferenced without checks.
        /// FrameUnitsCount comes from the first MechanicalData entry only, and First() throws
        /// InvalidOperationException when MechanicalData is empty.
        /// </summary>
        private SystemGroupPropertiesModel ConvertToSystemGroupModel(SystemGroupDTO systemGroup)
        {
            // NoOfArrays takes the group's loudspeaker count. ArrayId and SystemType both come
            // from LoudSpeakerSystemId; SystemType turns underscores to spaces, so "A_B" becomes
            // "A B".
            var systemGroupModel = new SystemGroupPropertiesModel
            {
                Configuration = systemGroup.Configuration,
                NoOfArrays = systemGroup.NoOfLoudSpeakers,
                Color = systemGroup.Color,
                SystemGroupPosition = ConvertSystemGroupPositionToModel(systemGroup),
                SystemGroupName = systemGroup.SystemGroupName,
                SystemType = systemGroup.LoudSpeakerSystemId.Replace('_', ' '),
                Method = systemGroup.Method,
                ArrayId = systemGroup.LoudSpeakerSystemId,
                AllowMixedProductTypes = systemGroup.AllowMixedProductTypes,
                VAngle = systemGroup.SystemGroupVAngle,
                SpacingMethod = systemGroup.SpacingMethod,
                OrientationAngle = systemGroup.OrientationAngle,
                IsPointSourceWithAF = systemGroup.IsPointSourceWithAF,
                FrameUnitsCount = systemGroup.MechanicalData.First().Value.LoudSpeakerFrames.FrameUnits.Count
            };
            return systemGroupModel;
        }

        private SystemGroupPosition ConvertSystemGroupPositionToModel(SystemGroupDTO systemGroup)
        {
            // SymmetryType is filled from AxisAlignment and ArraySpacing from LoudSpeakerSpacing;
            // the names differ between DTO and model.
            return new SystemGroupPosition
            {
                SystemGroupId = systemGroup.SystemGroupId,
                SymmetryState = systemGroup.SymmetryState,
                SymmetryType = systemGroup.AxisAlignment,
                ArraySpacing = systemGroup.LoudSpeakerSpacing,
                ArrayCenterPositions = GetArrayCenterPositions(systemGroup)
            };
        }

        private ArrayCenterPositions GetArrayCenterPositions(SystemGroupDTO systemGroupPosition)
        {
            // Copies the six coordinates one by one into a new ArrayCenterPositions instead of
            // reusing the DTO's CenterPositions object.
            return new ArrayCenterPositions
            {
                TopX = systemGroupPosition.CenterPositions.TopX,
                TopY = systemGroupPosition.CenterPositions.TopY,
                TopZ = systemGroupPosition.CenterPositions.TopZ,
                BottomX = systemGroupPosition.CenterPositions.BottomX,
                BottomY = systemGroupPosition.CenterPositions.BottomY,
                BottomZ = systemGroupPosition.CenterPositions.BottomZ
            };
        }

        #endregion Private Methods

        // Gets cabinet units mute solo state
        public List<AcousticUnitMuteSoloStateModel> GetCabinetsMuteSoloState(string loudSpeakerId)
        {
            // Returns the store's list for the loudspeaker as is.
            return _loudspeakersDataAccess.GetCabinetsMuteSoloState(loudSpeakerId);
        }

        // Sets cabinet units mute solo state
        public void AddCabinetsMuteSoloState(string loudSpeakerId, List<AcousticUnitMuteSoloStateModel> units)
        {
            // The units list goes to the store unchanged.
            _loudspeakersDataAccess.AddCabinetsMuteSoloState(loudSpeakerId, units);
        }

        // Gets array mute state from cabinet units
        public ButtonState GetArrayMuteStateFromCabinets(string loudSpeakerId)
        {
            // Returns the state the store gives for the loudspeaker; no combining of cabinet
            // states happens in this class.
            return _loudspeakersDataAccess.GetArrayMuteStateFromCabinets(loudSpeakerId);
        }
    }
}
