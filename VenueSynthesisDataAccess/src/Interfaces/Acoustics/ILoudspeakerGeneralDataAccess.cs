using System.Collections.Generic;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.AcousticsDTO;
using CommonSgfEnums;
using Utilities;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    /// <summary>
    /// This interface would have all the member used for Loudspeaker array
    /// </summary>
    public interface ILoudspeakerGeneralDataAccess
    {
        /// <summary>
        /// The axis alignment is returned through the ref parameter, and the bool result reports
        /// whether it was found.
        /// </summary>
        bool GetSystemGroupAxisAlignment(string systemGroupId, ref string axisAlignment);


        void UpdateSystemGroupName(string systemGroupId, string propertyValue);


        void UpdateArrayName(string systemGroupArrayId, string propertyValue);

        /// <summary>
        /// The position is passed as a string value.
        /// </summary>
        void UpdateBoundaryPlanePosition(string systemGroupArrayId, string propertyValue);

        void UpdateBoundaryPlaneOffset(string systemGroupArrayId, double boundaryPlaneOffset);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedAddedPresetsAndCircuitGroup"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddAmplificationSection(List<PresetsAndCircuitGroup> lastAddedAddedPresetsAndCircuitGroup, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedArrayStatistics"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddArrayStatistics(OtherDetails lastAddedArrayStatistics, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedUnitsRelative"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddUnitsRelative(List<UnitsRelativeAcoustics> lastAddedUnitsRelative, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedUnitsRelativeMechanical"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddUnitsRelativeMechanical(List<UnitsRelativeMechanical> lastAddedUnitsRelativeMechanical, string newArrayUniqueMechId);
        /// <summary>
        /// for undoredo
        /// </summary>
        /// <param name="frameUnits"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddFrameUnitsOutput(List<MechanicalUnitOutput> frameUnits, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedAcousticUnitsInputs"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddAcousticUnitsInputToME(List<AcousticUnitsInputToME> lastAddedAcousticUnitsInputs, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedMechanicalUnitsInputs"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddMechanicalUnitsInputToME(List<MechanicalUnitsInputToME> lastAddedMechanicalUnitsInputs, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedMechanicalUnitConfigs"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddMechanicalUnitConfig(List<MechanicalUnitConfig> lastAddedMechanicalUnitConfigs, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedFrameOptions"></param>
        /// <param name="newArrayUniqueMechId"></param>

        void AddArrayFrameOptions(ArrayFrameOptionsDTO lastAddedFrameOptions, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedArrayInputsMechanical"></param>
        /// <param name="newSystemGroupArrayId"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddArrayInputsMechanical(ArrayInputsMechanical lastAddedArrayInputsMechanical, string newSystemGroupArrayId, string newArrayUniqueMechId);

        /// <summary>
        /// For undoredo it adds the item which is passed as the argument.
        /// </summary>
        /// <param name="lastAddedAddedCGInfo"></param>
        /// <param name="newArrayUniqueMechId"></param>
        void AddCircuitGroupInfo(List<AcousticUnitCircuitGroupModel> lastAddedAddedCGInfo, string newArrayUniqueMechId);

        /// <summary>
        /// The Get methods below read the data for an array, given its unique mechanical id, so it
        /// can be attached again later.
        /// </summary>
        MeInputModel GetMeInputs(string lastAddedArrayUniqueMechId);

        MeOutputModel GetMeOputputs(string lastAddedArrayUniqueMechId);

        List<PresetsAndCircuitGroup> GetPresetAndCg(string lastAddedArrayUniqueMechId);


        List<AcousticUnitCircuitGroupModel> GetCircuitGroupInfo(string lastAddedArrayUniqueMechId);

        /// <summary>
        /// Keyed by unique mechanical id, like the Add methods above.
        /// </summary>
        List<UnitsRelativeMechanical> GetUnitsRelativeMechanical(string currentUniqueMechanicalId);

        /// <summary>
        /// Records whether a rear castor is fitted on the system group.
        /// </summary>
        void UpdateRearCastor(string systemGroupId, bool isRearCastorAdded);
    }
}
