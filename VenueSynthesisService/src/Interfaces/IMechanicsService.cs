/*
 * Declares the mechanics operations used by the venue synthesis service. They read and write array
 * frame options, suspension points, base plates, ground-stack and suspended array data, vertical
 * angles and rigging data. Most members are keyed by a unique mechanical id or a system group
 * array id, and several come as a Get and Update pair over the same id. Some lookups also have a
 * local variant, as GetMechanicalUnitWithArrayFrame does.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionSystems;
using Utilities;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for mechanics service
    /// </summary>
    public interface IMechanicsService
    {
        /// <summary>
        /// Returns the options for one unique mechanical id, while GetArrayFrames and
        /// SetArrayFrames work on the whole list at once.
        /// </summary>
        ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechanicalId);
        List<ArrayFrameOptionsDTO> GetArrayFrames();
        void SetArrayFrames(List<ArrayFrameOptionsDTO> arrayFrames);
        string GetSystemGroupId(string systemGroupArrayId);
        PredictionDTO.FEResponse.ArrayPanelInfo GetArrayPanelInformation(string systemGroupArrayId);
        List<GlobalErrorsDTO> GetGlobalErrorTray(string projectId);
        /// <summary>
        /// Entries in the suspension point list are nullable ints, so any entry may be null, and
        /// the outcome is reported as a StatusCheck.Status.
        /// </summary>
        StatusCheck.Status UpdateSuspensionPointsTransaction(string systemGroupArrayId, List<int?> suspensionPoints);
        void UpdateFrameUnits(string assetId, List<MechanicalUnitOutput> frameUnits);
        /// <summary>
        /// Both points are nullable, so either the front or the rear point may be passed as null.
        /// </summary>
        void UpdateFrontRearSuspensionPointInMechanicalUnit(string uniqueMechanicalId, int? frontPoint, int? rearPoint);
        Dictionary<string, string> GetUniqueAcousticUnitType(string uniqueMechanicalId, List<ArrayAcousticUnit> arrayAcousticUnits);
        void HandleBasePlateOptionChange(string uniqueMechanicalId, string systemGroupArrayId, string mechanicalUnitId, string value);
        /// <summary>
        /// Needs an already built GroundStackArray and MechanicalUnitConfig, which match the return
        /// types of GetGroundStackArray and GetMechanicalUnitWithArrayFrame.
        /// </summary>
        BasePlate GetBasePlate(string uniqueMechanicalId, string configuration, string loudSpeakerSystemId,
            GroundStackArray groundStackArray, MechanicalUnitConfig mechanicalUnitConfig);
        Configuration GetConfigurationEnum(string arrayId);
        GroundStackArray GetGroundStackArray(string uniqueMechanicalId, string arrayId, string configuration);
        /// <summary>
        /// Unlike the configuration, which is a string, suspensionMode is passed as a plain int.
        /// </summary>
        SuspendedArray GetSuspendedArray(string uniqueMechanicalId, string arrayId, string configuration, int suspensionMode);
        MechanicalUnitConfig GetMechanicalUnitWithArrayFrame(string uniqueMechanicalId);
        /// <summary>
        /// Has the same signature and return type as GetMechanicalUnitWithArrayFrame, but is named
        /// as a read from local data.
        /// </summary>
        MechanicalUnitConfig GetMechanicalUnitWithArrayFrameFromLocal(string uniqueMechanicalId);
        /// <summary>
        /// Returns the ground-stack angle range as a pair of floats, worked out from the given unit
        /// config.
        /// </summary>
        Tuple<float, float> GetAnglesRangeForGroundStack(MechanicalUnitConfig mechanicalUnitConfig);
        /// <summary>
        /// This method takes the list of array ids to change, while UpdateArrayVAngle below takes
        /// only the group id.
        /// </summary>
        void UpdateSpeakerVAngle(string systemGroupId, double vAngle, List<string> systemGroupArrayIds);
        void UpdateArrayVAngle(string systemGroupId, double vAngle);
        void UpdateVAngleInMechanicalUnit(string uniqueMechanicalId, double arrayVAngle);
        string GetUniqueMechanicalId(string generatedLoudSpeakerId);
        /// <summary>
        /// Besides returning the name, it reports through the out flag whether the base plate pin
        /// position is not available.
        /// </summary>
        string GetBasePlateName(string configuration, string arrayId, string uniqueMechanicalId, string acousticUnitId, out bool isBPPinPositionNotAvailable);
        /// <summary>
        /// Returns the suspension points response and also hands back a partial view update through
        /// the out parameter.
        /// </summary>
        PredictionDTO.FEResponse.SuspensionPointsResponseDTO GetSuspensionPointsResponseDTO(string systemGroupArrayId, out PartialViewUpdateDTO partialView);
        /// <summary>
        /// This overload is keyed by asset id and has anglesUpdated and isAddArray, both false by
        /// default. The next overload instead takes the loudspeaker id, array id, configuration and
        /// acoustic units explicitly.
        /// </summary>
        StatusCheck.Status FetchAndUpdateMEData(IEnumerable<string> linkedSystemGroupArrayIds, string assetId, string uniqueMechanicalId, KeyValuePair<string, string> property, bool anglesUpdated = false, bool isAddArray = false);
        StatusCheck.Status FetchAndUpdateMEData(IEnumerable<string> linkedSystemGroupArrayIds, string loudSpeakerId, string uniqueMechanicalId, 
            KeyValuePair<string, string> property, string arrayId, string configuration, List<ArrayAcousticUnit> arrayAcousticUnits);
        bool IsAngleSuggestionNeededFromME(KeyValuePair<string, string> property, string uniqueMechanicalId);
        void BulkUpdateArrayFrameOptions(string uniqueMechanicalId, Dictionary<string, string> propertyUpdate);
        void BulkUpdateMechanicalUnitConfigs(string uniqueMechanicalId, Dictionary<string, string> propertyUpdateFrameOption);
        void UpdateHasPullBackInArrayInputsMechanical(string uniqueMechanicalId, bool hasPullBack);
        void UpdateMechanicalInputToMe(string uniqueMechanicalId, ArrayFrameSuspensionType arrayFrameSuspensionType,
            string arrayFrameId, int? frameBarCount);
        void UpdateDefaultSuspensionPoints(string uniqueMechanicalId);
        void HandleMakeTypeChange(string uniqueMechanicalId, string systemGroupArrayId, Dictionary<string, string> uniqueAcousticUnitType, IEnumerable<string> existingUniqueAcousticUnits);
        bool HandleCabinetCountUpdate(string systemGroupArrayId, List<string> linkedArrayIds, string newCabinetCount);
        void CopyAndUpdateRiggingData(string uniqueMechIdToCopy, string uniqueMechIdToPaste);

         /// <summary>
         /// The id list defaults to null, so the method can be called with no argument.
         /// </summary>
         void ClearFrameDetailsME(List<string> uniqueMechanicalId = null);

        FrameDetailsME GetFrameDetailsME(string uniqueMechanicalId);
        /// <summary>
        /// Returns one float width for the whole set of arrays, not one per array.
        /// </summary>
        float GetWidthForLengthProperty(IEnumerable<LoudSpeakerDTOBase> systemGroupArrays);
        void CopyViewPointsForNewArray(string generatedLoudSpeakerId, string linkedSystemGroupArrayId, int configuration);
        void UpdatePullBackInArrayFrameOptions(string uniqueMechanicalId, string value);

        PredictionDTO.FEResponse.OtherDetailsResponseDTO GetOtherDetails(string systemGroupArrayId);
        void AddArrayFrameOptions(SystemGroupDTO systemGroup);
        List<string> GetUniqueMechanicalIdsOfSystemGroup(string systemGroupId);
        /// <summary>
        /// Returns a bool for one array, and the headroom members of IPartialPropertyService take
        /// an isMeldavel flag of the same name.
        /// </summary>
        bool IsMeldavel(string systemGroupArrayId);
        void DeleteMechanicalData(string currentUniqueMechanicalId);
        string GetFirstArrayIdFromUniqueMechId(string currentUniqueMechanicalId);
        ArrayDataInfo GetArrayDataForIdenticalArrays(string systemGroupArrayId);
        FrontViewCGDTO GetRiggingManualDataFromME(string systemGroupArrayId);
        /// <summary>
        /// Batch form of GetRiggingManualDataFromME that returns front view data in a string-keyed
        /// dictionary. IPdfService declares the same pair of signatures.
        /// </summary>
        Dictionary<string, FrontViewCGDTO> GetMultipleFrontViewData(List<string> systemGroupArrayIds);
        Dictionary<string, IEnumerable<string>> GetUniqueMechIdArrayIdsPairs(List<string> impactedSystemGroupArrayIds);
        /// <summary>
        /// Returns void, so the passed acousticUnits list is the only argument a result could be
        /// written into.
        /// </summary>
        void GetAllUnitsOfArray(List<AcousticUnitModel> acousticUnits, string arrayId, bool isSuspendedArray, string uniqueMechanicalId, string configuration);
        List<PredictionDTO.AcousticsDTO.UnitsRelativeAcoustics> GetUnitRelativesAcoustics(string uniqueMechanicalId);
    }
}
