/*
 * Declares data access for array mechanics. It covers frame options, unit-relative positions,
 * array statistics, suspension points, pull-back and vertical angles. It also provides lookups
 * that translate between loudspeaker, array, system group and unique mechanical ids. Most members
 * take a uniqueMechanicalId. The id lookups let a caller start from whichever id it holds and
 * reach the others. Property-style updates, such as UpdateArrayFrameOptionsTable and
 * BulkUpdateMechanicalUnitConfigs, pass keys and values as strings, so typed values must be turned
 * into text by the caller.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IMechanicsDataAccess
    {
        /// <summary>
        /// Returns the unit-relative records as an IList. GetUnitRelativesAcoustics returns the
        /// same element type as a List.
        /// </summary>
        IList<UnitsRelativeAcoustics> GetSystemGroupArraysUnitRelative(string uniqueMechanicalId);

        /// <summary>
        /// Overloaded with a later form that takes a single ArrayFrameOptionsDTO.
        /// </summary>
        void AddArrayFrameOptionsToDB(List<ArrayFrameOptionsDTO> arrayFrameOptionsDTOs);

        ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechanicalId);

        OtherDetails GetArrayStatistics(string uniqueMechanicalId);

        /// <summary>
        /// Changes one entry named by propertyKey, with its value passed as a string.
        /// </summary>
        void UpdateArrayFrameOptionsTable(string uniqueMechanicalId, string propertyKey, string propertyValue);

        string GetArrayId(string uniqueMechanicalId);

        void AddOrUpdateArrayStatistics(string uniqueMechanicalId, OtherDetails otherDetails);

        /// <summary>
        /// A configuration string accompanies the list of unit-relative responses for the
        /// mechanical id.
        /// </summary>
        void UpdateSystemGroupArraysUnitRelative(string uniqueMechanicalId, List<UnitRelativeResponseDTO> unitRelatives, string configuration);

        ArrayFrameSuspensionType GetCurrentSuspensionPoint(string uniqueMechanicalId);

        List<ArrayFrameOptionsDTO> GetArrayFrames();

        /// <summary>
        /// frameBarCount is nullable, so null is an accepted argument.
        /// </summary>
        void UpdateArrayFrameIdInMechanicalUnitTable(string uniqueMechanicalId, string mechanicalUnitId, string arrayFrameID, int? frameBarCount);

        string GetSystemGroupId(string assetId);

        /// <summary>
        /// Here the vertical angle is a string, whereas UpdateSpeakerVAngle takes a double.
        /// </summary>
        void UpdateVAngleInSystemGroup(string systemGroupId, string vAngle);

        void UpdateVAngleInArrayDefinition(List<string> systemGroupArrayIds, string value);

        List<AcousticUnitModel> GetAcousticUnits(string uniqueMechanicalId);

        void UpdateFrameUnits(string uniqueMechanicalId, List<MechanicalUnitOutput> frameUnits);

        void UpdateHasPullBackInArrayInputsMechanical(string uniqueMechanicalId, bool hasPullBack);

        /// <summary>
        /// Both suspension points are nullable ints, so either may be passed as null.
        /// </summary>
        void UpdateSuspensionPointsInMechanicalUnit(string uniqueMechanicalId, string mechanicalUnitId,
         int? frontPoint, int? rearPoint);

        IList<UnitsRelativeAcoustics> GetUnitsRelativeMechanical(string uniqueMechanicalId);

        /// <summary>
        /// Applies several settings to one mechanical unit in a single call, as key-to-value string
        /// pairs.
        /// </summary>
        void BulkUpdateMechanicalUnitConfigs(string uniqueMechanicalId, string mechanicalUnitId, Dictionary<string, string> propertyUpdate);

        void UpdateArrayBottomPositions(string loudSpeakerId, UnitRelativeResponseDTO unitRelativeResponseDTO);

        void UpdateArrayTopPositions(string loudSpeakerId, LoudSpeakerRelativePosition speakerRelativePosition);

        /// <summary>
        /// Takes a config object and an array angle as a double, not ids.
        /// </summary>
        void UpdateVAngleInMechanicalUnitsInputToME(MechanicalUnitConfig mechanicalUnitConfig, double arrayVAngle);

        /// <summary>
        /// GetPullBackFrame returns a string, GetPullBack a bool, and
        /// UpdatePullBackInArrayFrameOptions writes a string value.
        /// </summary>
        string GetPullBackFrame(string uniqueMechanicalId);

        void UpdateInputDataForAutoSplay(string uniqueMechanicalId, bool isSuspended, string systemGroupArrayId, List<UnitInArray> unitsInArray);

        List<MechanicalUnitOutput> GetFrameUnitsMEOutput(string uniqueMechanicalId);

        void AddArrayFrameOptionsToDB(ArrayFrameOptionsDTO arrayFrameOption);

        /// <summary>
        /// The return type is qualified as PredictionSystems.Configuration, looked up by array id.
        /// </summary>
        PredictionSystems.Configuration GetConfigurationEnum(string arrayId);

        void UpdateSpeakerVAngle(string systemGroupId, List<string> systemGroupArrayIds, double vAngle);

        List<UnitsRelativeAcoustics> GetUnitRelativesAcoustics(string uniqueMechanicalId);

        bool GetPullBack(string uniqueMechanicalId);

        void UpdatePullBackInArrayFrameOptions(string uniqueMechanicalId, string value);

        /// <summary>
        /// Maps a loudspeaker id to its mechanical id. GetFirstLoudspeakerIdFromUniqueMechId and
        /// GetLoudspeakerIdsWithSameUniqueMechId go the other way.
        /// </summary>
        string GetUniqueMechIdUsingLoudspeakerId(string generatedLoudSpeakerId);

        SystemGroupDTO GetSystemGroupForLoudSpeaker(string systemGroupArrayId);

        LoudSpeakerDTO GetLoudspeaker(string loudspeakerId);

        SystemGroupDTO GetSystemGroup(string systemGroupId);

        string GetFirstLoudspeakerIdFromUniqueMechId(string currentUniqueMechanicalId);

        List<string> GetUniqueMechanicalIdsOfSystemGroup(string systemGroupId);

        IEnumerable<string> GetLoudspeakerIdsWithSameUniqueMechId(string uniqueMechanicalId);

        List<AcousticUnitsInputToME> GetAcousticsUnitInputToME(string uniqueMechanicalId);
    }
}
