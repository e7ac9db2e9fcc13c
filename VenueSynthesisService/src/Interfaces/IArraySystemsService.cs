using Infrastructure;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Mechanics;
using PredictionDTO.Property;
using PredictionDTO.RequestsDTO;
using PredictionDTO.SGF;
using PredictionDTO.Ucf;
using PredictionSystems.Models;
using System;
using System.Collections.Generic;
using Utilities;
using static Utilities.StatusCheck;
using MPS = PredictionSystems.Models;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IArraySystemsService
    /// </summary>
    public interface IArraySystemsService
    {
        /// <summary>
        /// Notifies the load array complete.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        void NotifyLoadArrayComplete(List<string> systemGroupArrayIds);
        /// <summary>
        /// Adds the system group transaction.
        /// </summary>
        /// <param name="systemGroupDto">The system group dto.</param>
        void AddSystemGroupTransaction(SystemGroupDTO systemGroupDto);

        /// <summary>
        /// Duplicates the system group transaction.
        /// </summary>
        /// <param name="srcSystemGroupIds">The source system group ids.</param>
        /// <returns></returns>
        List<SystemGroupDTO> DuplicateSystemGroupTransaction(List<string> srcSystemGroupIds);

        /// <summary>
        /// Deletes the system group transaction.
        /// </summary>
        /// <param name="systemIds">The system ids.</param>
        void DeleteSystemGroupTransaction(List<string> systemIds);

        /// <summary>
        /// Moves the system group.
        /// </summary>
        /// <param name="systemGroupId">The system group id.</param>
        /// <param name="newPosition">The new position.</param>
        bool MoveSystemGroup(string systemGroupId, int newPosition);

        /// <summary>
        /// Renames the system group transaction.
        /// </summary>
        /// <param name="systemId">The system identifier.</param>
        /// <param name="name">The name.</param>
        void RenameSystemGroupTransaction(string systemId, string name);

        /// <summary>
        /// Renames the array group transaction.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <param name="name">The name.</param>
        void RenameSystemGroupArrayTransaction(string systemGroupArrayId, string name);

        /// <summary>
        /// Renames the system groups and arrays transaction.
        /// </summary>
        /// <param name="renameRequestModels">The rename request models.</param>
        bool RenameSystemGroupsAndArraysTransaction(IEnumerable<RenameRequestModel> renameRequestModels); 

        /// <summary>
        /// Returns the Array3D info transaction.
        /// </summary>
        /// <param name="arrayId">The array id.</param>
        ArrayDataInfo GetArray3DInfoTransaction(string arrayId, int noOfCabinets, string configuration);

        /// <summary>
        /// Gets the series.
        /// </summary>
        /// <returns></returns>
        ArraySeriesResponseDTO GetSeriesTransaction();

        /// <summary>
        /// Gets the system group.
        /// </summary>
        /// <param name="systemGroupIds">The system group ids.</param>
        /// <returns></returns>
        List<SystemGroupDTO> GetSystemGroupsClone(List<string> systemGroupIds);

        /// <summary>
        /// Gets the system group.
        /// </summary>
        /// <param name="systemGroupIds">The system group ids.</param>
        /// <returns></returns>
        List<SystemGroupDTO> GetSystemGroups(List<string> systemGroupIds);

        /// <summary>
        /// Returns the list of system groups
        /// </summary>
        /// <param name="body"></param>
        /// <returns></returns>
        List<SystemGroupDTO> GetSystemGroupsRequest(string body);

        /// <summary>
        /// System Group Operations Transaction
        /// </summary>
        /// <param name="systemGroupOperationsRequestDTO"></param>
        /// <param name="soloResponse"></param>
        /// <param name="cabinetOperationsResponses"></param>
        /// <returns></returns>
        SystemGroupOperationResponse SystemGroupOperationTransaction(SystemGroupOperationRequestDTO systemGroupOperationsRequestDTO,
            out SoloResponse soloResponse, out List<CabinetOperationsResponse> cabinetOperationsResponses);

        /// <summary>
        /// Cabinets Operation Transaction
        /// </summary>
        /// <param name="cabinetOperationsRequestDto"></param>
        /// <param name="soloResponse"></param>
        /// <returns></returns>
        List<CabinetOperationsResponse> CabinetsOperationTransaction(CabinetOperationsRequestDto cabinetOperationsRequestDto,
            out SoloResponse soloResponse);

        /// <summary>
        /// System Group Collapse Expand Transaction
        /// </summary>
        /// <param name="systemGroupCollapseExpandRequestDTO"></param>
        /// <returns></returns>
        bool SystemGroupCollapseExpandTransaction(SystemGroupCollapseExpandRequestDTO systemGroupCollapseExpandRequestDTO);

        /// <summary>
        /// Array Collapse Expand Transaction
        /// </summary>
        /// <param name="arrayCollapseExpandRequestDto"></param>
        /// <param name="arrayName"></param>
        /// <returns></returns>
        void ArrayCollapseExpandTransaction(ArrayCollapseExpandRequestDto arrayCollapseExpandRequestDto, out string arrayName);

        /// <summary>
        /// Get All SystemGroup Ids
        /// </summary>
        /// <returns></returns>
        List<string> GetAllSystemGroupIds();

        /// <summary>
        /// Solo Array Transaction
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="state"></param>
        /// <param name="cabinetOperationsResponses"></param>
        /// <returns></returns>
        SoloResponse SoloArrayTransaction(string systemGroupArrayId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses);

        /// <summary>
        /// Set Rays Transaction
        /// </summary>
        /// <param name="showRaysRequestDTO"></param>
        /// <returns></returns>
        AcousticHideShowResponse SetRaysTransaction(AcousticHideShowRequestDTO showRaysRequestDTO);

        /// <summary>
        /// Get System Group Properties
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="unitConversionRequired"></param>
        /// <returns></returns>
        SystemGroupArraysPropertyModel GetSystemGroupArrayProperties(string systemGroupArrayId, bool unitConversionRequired);

        /// <summary>
        /// Transform Arrays Transaction
        /// </summary>
        /// <param name="arrayDataDtos"></param>
        /// <param name="actionName"></param>
        /// <param name="isVAngle"></param>
        /// <param name="acoustic2DData"></param>
        List<SystemGroupDTO> TransformArraysTransaction(List<TransformArraysDto> arrayDataDtos, string actionName,
            bool isVAngle, out Acoustic2DData acoustic2DData);

        /// <summary>
        /// Get POssible angles for speaker
        /// </summary>
        /// <param name="speakerType">Get all possible angles for speaker type</param>
        /// <returns>all possible angles for speaker type</returns>
        IList<double> GetPossibleAnglesForSpeaker(string speakerType);

        /// <summary>
        /// Get all available cabinets data based on uniqueMechanicalId
        /// </summary>
        /// <param name="uniqueMechanicalId">Unique mechanical id</param>
        /// <returns>list of cabinet data</returns>
        List<UnitRelativeResponseDTO> GetAcousticCabinetsData(string uniqueMechanicalId);

        /// <summary>
        /// Get all available cabinets data based on uniqueMechanicalId
        /// </summary>
        /// <param name="uniqueMechanicalId">Unique mechanical id</param>
        /// <returns>list of cabinet data</returns>
        List<UnitRelativeResponseDTO> GetAllCabinetsData(string uniqueMechanicalId);

        /// <summary>
        /// Get the POssible angles for the speaker by configuration
        /// </summary>
        /// <param name="speakerType">Speaker type</param>
        /// <param name="configuration">the configuration</param>
        /// <returns> possible angles list</returns>
        IList<double> GetPossibleAnglesForSpeakerByconfiguration(string speakerType, string configuration);

        /// <summary>
        /// Get Array name from arrayId
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        string GetArrayNameFromId(string systemGroupArrayId = null);

        /// <summary>
        /// Get SystemGroup name from SystemGroupID
        /// </summary>
        /// <param name="assetId"></param>
        /// <returns></returns>
        string GetSystemGroupNameFromId(string assetId = null);

        /// <summary>
        /// Get the Array Data from the systemGroupArrayIds list
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds);

        /// <summary>
        /// Gets teh presets and circuit grouping for the speaker
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <returns></returns>
        List<PresetAndCircuitGroupingModel> GetPresetAndCircuitGroup(string uniqueMechanicalId);

        /// <summary>
        /// Gets the meldavelGroupId using positionId
        /// </summary>
        /// <param name="positionId"></param>
        /// <returns></returns>
        string GetMeldavelGroupIdUsingPositionId(string positionId);

        /// <summary>
        /// Deletes the array transaction.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        void DeleteSystemGroupArraysTransaction(List<string> systemGroupArrayIds);

        /// <summary>
        /// Gets the ArrayId using SystemGroupArrayId
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        string GetArrayIdUsingSystemGroupArrayId(string systemGroupArrayId);

        /// <summary>
        /// Check if arrays are of different groups
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        bool AreArraysOfDifferentGroup(List<string> args);

        /// <summary>
        /// checks whether the list of array ids belongs to same group
        /// </summary>
        /// <param name="args"> array ids </param>
        /// <returns> boolean result whether same group or not </returns>
        bool AreArraysOfSameGroup(List<string> args);
        /// <summary>
        /// Gets configuartion
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        string GetConfiguration(string systemGroupArrayId);

        /// <summary>
        /// Returns all the arrayIds of the same group if this is not a meldavel array until null is passed.
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        List<string> GetAllSameGroupArrayIds(string systemGroupArrayId);

        /// <summary>
        /// Determines whether [is any system group visible].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is any system group visible]; otherwise, <c>false</c>.
        /// </returns>
        bool IsAnySystemGroupVisible();

        /// <summary>
        /// Returns the MELDAVEL array 3D info transaction.
        /// </summary>
        /// <param name="arrayId">The array id.</param>
        ArrayDataInfo GetMeldavelArray3DInfoTransaction(string arrayId, int noOfPositions, int noOfCabinets);

        /// <summary>
        /// Updates the cabinet gain.
        /// </summary>
        /// <param name="uniqueMechanicalId">The speaker information id.</param>
        /// <param name="positionAndGain">The position and gain.</param>
        void UpdateCabinetGain(string uniqueMechanicalId, IDictionary<int, UnitRelativeModel> positionAndGain);

        /// <summary>
        /// update the cabinet Gain On each sulas edit
        /// </summary>
        /// <param name="systemGroupArrayIds"> array Ids </param>
        /// <param name="unitRelativeId"> uniqueMechId of each cabinet </param>
        /// <param name="value"> the gain value </param>
        void UpdateCabinetGain(List<string> systemGroupArrayIds, string unitRelativeId, double value);

        /// <summary>
        /// Update cabinet gain for Meldavel subwoofers.
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="unitRelativeId"></param>
        /// <param name="value"></param>
        void UpdateCabinetGainForMeldavel(string systemGroupArrayId, string unitRelativeId, double value);

        /// <summary>
        /// Update gain for all subwoofers.
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="value"></param>
        void UpdateCabinetGainForAllUnits(string systemGroupArrayId, double value);

        /// <summary>
        /// Update cabinet gain for all subwoofers
        /// </summary>
        /// <param name="systemGroupArrayIds"> The array Ids </param>
        /// <param name="value"> The gain value </param>
        void UpdateCabinetGainForAllUnitsTransaction(List<string> systemGroupArrayIds, double value);

        /// <summary>
        /// Gets the gain for all units
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <returns></returns>
        IDictionary<int, UnitRelativeModel> GetGainForUnits(string uniqueMechanicalId);

        /// <summary>
        /// Post processing for systems grp transaction
        /// </summary>
        /// <param name="systemGroupDto">Single system group dto with all the arrays</param>
        void PostProcessingAddSystemsGrpTransaction(SystemGroupDTO systemGroupDto);
        
        /// <summary>
        /// Post processing for systems grp transaction
        /// </summary>
        /// <param name="systemGroupDtos">Multiple system groups with all the arrays</param>
        void PostProcessingAddSystemsGrpTransaction(List<SystemGroupDTO> systemGroupDtos);

        /// <summary>
        /// Solo Group Transaction
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <param name="state"></param>
        /// <param name="cabinetOperationsResponses"></param>
        /// <returns></returns>
        SoloResponse SoloGroupTransaction(string systemGroupId, bool state, out List<CabinetOperationsResponse> cabinetOperationsResponses);

        /// <summary>
        /// Updates the circuit information.
        /// </summary>
        /// <param name="uniqueMechanicalId">The speaker information id.</param>
        /// <param name="systemGroupArrayId"></param>
        void UpdateCircuitInformation(string uniqueMechanicalId, string systemGroupArrayId);

        /// <summary>
        /// Check if array is muted or hidden
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        bool IsArrayMutedOrHidden(string systemGroupArrayId);
        
        /// <summary>
        /// Check if array is muted
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <returns></returns>
        bool IsArrayMuted(string systemGroupArrayId);

        /// <summary>
        /// Gets the Dto array for ace.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <param name="activePanel">The active panel.</param>
        /// <returns></returns>
        NewAceArraysDto Get3dSplArrays(List<string> systemGroupArrayIds, string activePanel);
        
        /// <summary>
        /// Determines whether [is spl plane exists].
        /// </summary>
        /// <param name="includeAudience">if set to <c>true</c> [include audience].</param>
        /// <param name="includeVirtual">if set to <c>true</c> [include virtual].</param>
        /// <param name="includeArchitectural">if set to <c>true</c> [include architectural].</param>
        /// <returns>
        ///   <c>true</c> if [is spl plane exists]; otherwise, <c>false</c>.
        /// </returns>
        bool IsSplPlanesExists(bool includeAudience, bool includeVirtual, bool includeArchitectural);

        /// <summary>
        /// Gets all Ids of Arrays (System Group Array Ids).
        /// </summary>
        /// <returns>Id of Arrays(system Group array Ids)</returns>
        List<string> GetAllSystemGroupArrayIds();

        /// <summary>
        /// Gets the spl planes.
        /// </summary>
        /// <param name="includeAudience">if set to <c>true</c> [include audience].</param>
        /// <param name="includeVirtual">if set to <c>true</c> [include virtual].</param>
        /// <param name="includeArchitectural">if set to <c>true</c> [include architectural].</param>
        /// <returns>list of required of SPL planes </returns>
        List<PredictionDTO.GCFThreeJS.Plane> GetSplPlanes(bool includeAudience, bool includeVirtual, bool includeArchitectural);

        /// <summary>
        /// Updates the cabinet delay.
        /// </summary>
        /// <param name="unitRelativeId">The unit relative identifier.</param>
        /// <param name="loudspeakerId">The loudspeaker identifier.</param>
        /// <param name="cabinetDelay">The cabinet delay.</param>
        void UpdateCabinetDelay(string unitRelativeId, string loudspeakerId, double cabinetDelay);

        /// <summary>
        /// Updates the cabinet delay for all cabinets.
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <param name="cabinetDelay"></param>
        void UpdateCabinetDelayforAllUnits(string loudspeakerId, double cabinetDelay);

        /// <summary>
        /// Updates the speaker type change.
        /// </summary>
        /// <param name="systemGroupArrayId">The systemGroup array identifier.</param>
        /// <param name="uniqueMechanicalId">The unique mechanical identifier.</param>
        /// <param name="isCardiodSelected">The is cardiod selected.</param>
        void UpdateCircuitInformationOnSpeakerTypeChange(string systemGroupArrayId, string uniqueMechanicalId, string unitId, bool isCardiodSelected);

        /// <summary>
        /// Updates the circuit information on grouping change.
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical identifier.</param>
        /// <param name="systemGroupArrayId">The systemGroup array identifier.</param>
        /// <param name="productIds">The product ids.</param>
        void UpdateCircuitInformationOnGroupingChange(string uniqueMechanicalId, string systemGroupArrayId, List<string> productIds);

        /// <summary>
        /// Determines whether [has custom circuit grouping] [the specified unique mechanical identifier].
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical identifier.</param>
        /// <returns>
        ///   <c>true</c> if [has custom circuit grouping] [the specified unique mechanical identifier]; otherwise, <c>false</c>.
        /// </returns>
        bool HasCustomCircuitGrouping(string uniqueMechanicalId);

        /// <summary>
        /// Gets the array's info needed to add it to the GALNELIX
        /// </summary>
        /// <param name="systemGroupArrayId">the system group array id of the loudspeaker</param>
        /// <param name="currentArrayInfo">the dto having all the details required for galnelix components</param>
        /// <returns>bool indicating the result of the fucntioncall</returns>
        bool GetCurrentArrayInfoForGalnelix(string systemGroupArrayId, out CurrentArrayInfoDTO currentArrayInfo);

        /// <summary>
        /// gets the aoa minimum and maximum angles boundaries based on the ground stack limitations
        /// </summary>
        /// <param name="productId"> the product id of the selected array </param>
        /// <param name="systemGroupArrayId"> system group array id of the selecte array </param>
        /// <param name="mechUnitId"> the mech unit id of the array </param>
        /// <returns> the minimum and maximum angles </returns>
        Tuple<float, float> GetAnglesRangeForGroundStack(string productId, string systemGroupArrayId, string mechUnitId);

        /// <summary>
        /// Gets All the required details of the sysGrp or meldavel sysgrp for sgf
        /// </summary>
        /// <param name="systemGroupId"> the system group for which the details should be obtained </param>
        /// <param name="isMeldavel"> outparameter indicating whether the sysgrp is meldavel or not </param>
        /// <returns> the entire Details required for sgf </returns>
        SgfGroupModel GetSystemGroupDetailsForSGF(string systemGroupId, out bool isMeldavel);

        /// <summary>
        /// Updates the center positions.
        /// </summary>
        /// <param name="systemGroupId">The system group identifier.</param>
        void UpdateCenterPositions(string systemGroupId);

        /// <summary>
        /// Gets the systemGroupId using SGA Id
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <returns></returns>
        string GetSGIdUsingSystemGroupArrayId(string systemGroupArrayId);

        /// <summary>
        /// Gets the boundary planes for the arrays.
        /// </summary>
        /// <param name="arraysDTO">The arrays dto.</param>
        /// <returns></returns>
        List<BoundaryPlaneDTO> GetBoundaryPlanes(NewAceArraysDto arraysDTO);

        /// <summary>
        /// Auto Splay
        /// </summary>
        /// <param name="planes2d">for acoustics 2d planes details</param>
        /// <param name="systemGroupArrayId">targeted array details</param>
        /// <param name="autoSplayMarkerModel">marker details</param>
        /// <param name="arrayInputs">array input details</param>
        /// <param name="arrayId">array id details</param>
        /// <param name="configuration">configuration of the array</param>
        /// <param name="uniqueMechanicalId">unique mech id of the array</param>
        /// <param name="sameGroupArrayIds">same group array ids</param>
        /// <param name="overshootAngle">total overshoot angle</param>
        /// <returns></returns>
        Status AutoSplay
            (IEnumerable<Acoustic2DPlaneFromAce> planes2d, string systemGroupArrayId, AutoSplayMarkerModel autoSplayMarkerModel,
            ArrayInputs arrayInputs, string arrayId, string configuration, string uniqueMechanicalId, List<string> sameGroupArrayIds, float overshootAngle);

        /// <summary>
        /// Update Presets Data
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="speakerPresetsAndCG"></param>
        void UpdatePresetsData(string uniqueMechanicalId, string arrayId, string configuration, string systemGroupArrayId, List<PresetAndCircuitGroupingModel> speakerPresetsAndCG);

        /// <summary>
        /// Removes the and add DefaultCG and Filter data OnCG and arrayCountChange.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        void RemoveAndAddDefaultCGFilterDataOnCGChange(List<string> systemGroupArrayIds);

        /// <summary>
        /// Updates the circuit information on cabinet count change.
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical identifier.</param>
        /// <param name="systemGroupArrayId">The systemGroup array identifier.</param>
        void UpdateCircuitInformationOnCabinetCountChange(string uniqueMechanicalId, string systemGroupArrayId);

        /// <summary>
        /// Deletes the array data.
        /// </summary>
        /// <param name="systemGroupArrayToDelete">The system group array to delete.</param>
        void DeleteArrayData(LoudSpeakerDTO systemGroupArrayToDelete);

        /// <summary>
        /// Get the Subwoofer Orientation
        /// </summary>
        /// <param name="linkedArrayId"></param>
        /// <returns></returns>
        CommonSgfEnums.SubWooferOrientation GetMeldavelOrientation(string linkedArrayId);

        /// <summary>
        /// Gets the meldavel orientation using group identifier.
        /// </summary>
        /// <param name="systemGroupId">The system group identifier.</param>
        /// <returns></returns>
        CommonSgfEnums.SubWooferOrientation GetMeldavelOrientationUsingGroupId(string systemGroupId);

        /// <summary>
        /// Deletes the given array ids from the local array collection.
        /// </summary>
        /// <param name="deletedArrayIds">The deleted array ids.</param>
        void DeleteArrayIdsInLocalArrayDTOCollection(List<string> deletedArrayIds);

        /// <summary>
        /// Checks if dsp is supported for the current selected array
        /// </summary>
        /// <param name="arrayId">The mechanical id of the loudspeaker selected.</param>
        /// <returns></returns>
        bool IsDspSupported(string arrayId);

        /// <summary>
        /// Gets the name for the given system group ids and array ids as dictionary
        /// </summary>
        /// <param name="ids">Ids of the system groups and arrays whose name to be obtained</param>
        /// <returns></returns>
        Dictionary<string, string> GetNameForSystemGroupsAndArrays(IEnumerable<string> ids);

        /// <summary>
        /// Gets a value indicating whether the given loudspeaker is meldavel or not.
        /// </summary>
        /// <param name="loudSpeakerId">The loud speaker identifier.</param>
        /// <returns></returns>
        bool IsMeldavel(string loudSpeakerId);

        /// <summary>
        /// Gets the given arrays grouped by their system groups.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <returns></returns>
        Dictionary<string, List<string>> GetArraysInGroups(List<string> systemGroupArrayIds);

        /// <summary>
        /// Gets a value indicating whether the given loudspeaker is point source or not.
        /// </summary>
        /// <param name="loudSpeakerId">The loud speaker identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified loud speaker identifier is point source; otherwise, <c>false</c>.
        /// </returns>
        bool IsPointSource(string loudSpeakerId);

        /// <summary>
        /// Clones the position of the first loudspeaker in the group to all the other loudspeakers in the system group.
        /// </summary>
        /// <param name="assetId">The system group identifier.</param>
        /// <param name="outParam">The out parameter describing all the other loudspeaker positions.</param>
        /// <returns></returns>
        Status CopyFirstPosition(string assetId, out LoudSpeakerPropertyUpdateOutParam outParam);

        /// <summary>
        /// Deletes the frame details.
        /// </summary>
        /// <param name="deletedUniqueMechIds">The deleted unique mech ids.</param>
        void ClearFrameDetailsME(List<string> deletedUniqueMechIds);

        /// <summary>
        /// Adds the view points for mech view.
        /// </summary>
        /// <param name="systemGroupDto">The system group dto.</param>
        /// <param name="isAddSystemGroup">if set to <c>true</c> [is add system group].</param>
        /// <returns></returns>
        PredictionDTO.Meldavel.ViewPointModel AddViewPointsForMechView(PredictionDTO.ArrayTemplate.SystemGroupDTO systemGroupDto, bool isAddSystemGroup = false);

        /// <summary>
        /// Gets the cloned copy of system group.
        /// </summary>
        /// <param name="loudspeakerGroupId">The system group id.</param>
        /// <returns></returns>
        SystemGroupDTO GetSystemGroupClone(string loudspeakerGroupId);

        /// <summary>
        /// Gets the system group.
        /// </summary>
        /// <param name="systemGroupId">The system group id.</param>
        /// <returns></returns>
        SystemGroupDTO GetSystemGroup(string systemGroupId);

        /// <summary>
        /// Determines whether the specified system group array identifier is ground stack array.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified system group array identifier is ground stack array; otherwise, <c>false</c>.
        /// </returns>
        bool IsGroundStackArray(string systemGroupArrayId);

        /// <summary>
        /// Gets the uniqueMechId s present  in a systemgroup.
        /// </summary>
        /// <param name="systemGroupId">The system group id.</param>
        /// <returns>The unique Mech Ids</returns>
        List<string> GetUniqueMechanicalIdsOfSystemGroup(string systemGroupId);

        /// <summary>
        /// This will return ExtBar Count if available or By default send 1.
        /// </summary>
        /// <param name="acousticUnitId">Acoustic Unit Id</param>
        /// <param name="systemGroupArrayId">SystemGroup ArrayId</param>
        /// <returns>ExtBar Count</returns>
        int GetExtBarCountIfAvailable(string acousticUnitId, string systemGroupArrayId);

        /// <summary>
        /// Adds the galnelix filters for loadspeakers.
        /// </summary>
        /// <param name="loudspeakerIds"> The loudSpeakerIds whose filters is to be added.</param>
        /// <param name="ampType">The ampType determines the type of amps.</param>
        void AddGALNELIXFiltersDataForNewArray(IEnumerable<string> loudspeakerIds, CommonSgfEnums.AmplificationType ampType);

        /// <summary>
        /// Clears the view points for meldavel.
        /// </summary>
        void ClearViewPointsForMeldavel();

        /// <summary>
        /// Gets all Ids of Arrays (3D Array Ids).
        /// </summary>
        /// <param name="systemGroupArrayIds">System Group Array Ids</param>
        /// <returns>Id of Arrays</returns>
        List<string> Get3dSplArrayIds(List<string> systemGroupArrayIds = null);

        /// <summary>
        /// Deletes the mechanical data.
        /// </summary>
        /// <param name="deletedUniqueMechId">The deleted unique mechanical ids.</param>
        void DeleteMechanicalData(List<string> deletedUniqueMechId);

        /// <summary>
        /// Deletes the view points.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        void DeleteViewPoints(List<string> systemGroupArrayIds);

        /// <summary>
        /// Gets the loud speaker dt os.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <returns></returns>
        List<LoudSpeakerDTO> GetLoudSpeakerDTOs(List<string> systemGroupArrayIds);

        /// <summary>
        /// Gets the system groups identifier linked list.
        /// </summary>
        /// <returns></returns>
        LinkedList<string> GetSystemGroupsIdLinkedList();

        /// <summary>
        /// Gets the system groups identifier linked list.
        /// </summary>
        /// <returns></returns>
        LinkedList<string> GetSystemGroupsIdLinkedListClone();

        /// <summary>
        /// Gets the ray ids for current circuit.
        /// </summary>
        /// <param name="arrayId">The array id.</param>
        /// <param name="circuitName">Name of the circuit.</param>
        /// <returns></returns>
        List<string> GetRayIdsForCurrentCircuit(string arrayId, string circuitName);

        /// <summary>
        /// Updates the position serve y axis transaction.
        /// </summary>
        /// <param name="arrayPositionsDto">The array positions dto.</param>
        /// <param name="spacing">The spacing.</param>
        /// <returns></returns>
        KeyValuePair<string, string> UpdateArrayPositionsTransaction(List<TransformArraysDto> arrayPositionsDto, double spacing);

        /// <summary>
        /// Gets the muted or hidden array ids.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <returns></returns>
        List<string> GetMutedOrHiddenArrayIds(IEnumerable<string> systemGroupArrayIds);

        /// <summary>
        /// Gets the hidden array ids.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <returns></returns>
        List<string> GetHiddenArrayIds(IEnumerable<string> systemGroupArrayIds);

        /// <summary>
        /// Gets the unmuted and unhidden array ids.
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <returns></returns>
        List<string> GetUnmutedAndUnhiddenArrayIds(IEnumerable<string> systemGroupArrayIds);

        /// <summary>
        /// Gets the first array id in system group.
        /// </summary>
        /// <param name="systemGroupId">The system group identifier.</param>
        /// <returns></returns>
        string GetFirstArrayIdInSystemGroup(string systemGroupId);

        /// <summary>
        /// Gets all array ids with same unique mech id.
        /// </summary>
        /// <param name="uniqueMechanicaId">The unique mechanica id.</param>
        /// <returns></returns>
        List<string> GetAllArrayIdsWithSameUniqueMechId(string uniqueMechanicaId);

        /// <summary>
        /// Get the master bypass  value to local
        /// </summary>
        bool GetMasterBypassValueFromLocal(string arrayId);

        /// <summary>
        /// Update the master bypass  value to local
        /// </summary>
        bool UpdateMasterBypassInLocal(string arrayId, bool value);

        /// <summary>
        /// Remove the master bypass  key-value pair from database
        /// </summary>
        bool RemoveMasterBypassValueFromLocal(string arrayId);

        /// <summary>
        /// Gets a value indicating whether the given loudspeaker is in method auto.
        /// </summary>
        /// <param name="loudSpeakerId">The loud speaker identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified loud speaker identifier is in method auto; otherwise, <c>false</c>.
        /// </returns>
        bool IsMethodAuto(string loudSpeakerId);

        /// <summary>
        /// Gets the horn orientation.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <returns>horn orientation of the Array</returns>
        CommonSgfEnums.HornOrientation GetHornOrientation(string systemGroupArrayId);

        /// <summary>
        /// Sets the is off axis enabled transaction.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <param name="isOffAxisEnabled">if set to <c>true</c> [is off axis enabled].</param>
        void SetIsOffAxisEnabledTransaction(string systemGroupArrayId, bool isOffAxisEnabled);

        /// <summary>
        /// Sets the is off axis positive transaction.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <param name="isOffAxisPositive">if set to <c>true</c> [is off axis positive].</param>
        void SetIsOffAxisPositiveTransaction(string systemGroupArrayId, bool isOffAxisPositive);

        /// <summary>
        /// Sets the off axis angle transaction.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <param name="offAxisAngle">The off axis angle.</param>
        void SetOffAxisAngleTransaction(string systemGroupArrayId, double offAxisAngle);

        /// <summary>
        /// Get all single arrays from all the visible system groups excluding the hidden arrays
        /// </summary>
        /// <returns></returns>
        List<string> GetSingleArrayIdsFromVisibleGroups();

        /// <summary>
        /// Get the loudspeaker information based on id
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        LoudSpeakerDTO GetLoudspeaker(string loudspeakerId);

        /// <summary>
        /// Get the array definition of the selected array
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        ArrayDefinition GetArrayDefinition(string loudspeakerId);

        /// <summary>
        /// Get the system group of the selected loudspeaker
        /// </summary>
        /// <param name="loudspeakerId"></param>
        /// <returns></returns>
        SystemGroupDTO GetSystemGroupForLoudSpeaker(string loudspeakerId);

        /// <summary>
        /// Get the preset and circuit group using the unique mechanical id
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        List<PresetsAndCircuitGroup> GetPresetAndCircuitGroupDTOUsingUniqueMechId(string uniqueMechId);

        /// <summary>
        /// Get all cloned loudspeakers in the group
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        List<LoudSpeakerDTO> GetClonedArraysInGroup(string groupId);

        /// <summary>
        /// Get the loudspeaker Ids in the system group
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        List<string> GetLoudspeakerIdsInSystemGroup(string systemGroupId);

        /// <summary>
        /// Gets the ArrayId using SystemGroupId
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        string GetArrayIdUsingSystemGroupId(string systemGroupId);

        /// <summary>
        /// Gets the Units Relative in Acoustics validation format
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        List<UnitsRelativeAcoustics> GetUnitsRelativeAcoustics(string systemGroupId);

        /// <summary>
        /// Gets the Units Relative in mechanics validation format
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        List<UnitsRelativeMechanical> GetUnitsRelativeMechanical(string systemGroupId);

        /// <summary>
        /// Gets the circuit grouping info.
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical id.</param>
        /// <returns></returns>
        List<AcousticUnitCircuitGroupModel> GetCircuitGroupInfo(string uniqueMechanicalId);

        /// <summary>
        /// Remove the preset and circuit grouping for the speaker from local db.
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        void RemovePresetAndCircuitGroup(string systemGroupId);

        /// <summary>
        /// Add the preset and circuit grouping for the speaker from local db.
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <param name="presetsAndCircuitGroup"></param>
        void AddPresetAndCircuitGroup(string uniqueMechId, PresetsAndCircuitGroup presetsAndCircuitGroup);

        /// <summary>
        /// Get the AcousticUnitInputToME
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        List<AcousticUnitsInputToME> GetAcousticsUnitInputToME(string uniqueMechId);

        /// <summary>
        /// Get the MechanicalUnitInputToME
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        List<MechanicalUnitsInputToME> GetMechanicalUnitInputToME(string uniqueMechId);

        /// <summary>
        /// Get the MechanicalUnitInputToME based on unique and unit id
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        MechanicalUnitsInputToME GetMechanicalUnitInputToME(string uniqueMechId, string unitId);

        /// <summary>
        /// Get the MechanicaUnitConfig
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        List<MechanicalUnitConfig> GetMechanicalUnitConfig(string uniqueMechId);

        /// <summary>
        /// Get the MechanicaUnitConfig based on unique and unit id
        /// </summary>
        /// <param name="uniqueMechId"></param>
        /// <returns></returns>
        MechanicalUnitConfig GetMechanicalUnitConfig(string uniqueMechId, string unitId);

        /// <summary>
        /// Mirror on a system group
        /// </summary>
        /// <param name="srcSystemGroupId">The source system group identifier.</param>
        /// <param name="axis">The axis.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <returns></returns>
        SystemGroupDTO MirrorSystemGroupTransaction(string srcSystemGroupId, string axis, out string groupName);

        /// <summary>
        /// Gets a value indicating whether this a caster system.
        /// </summary>
        /// <param name="systemGroupId">The system group id.</param>
        /// <returns></returns>
        bool IsCasterAdded(string systemGroupId);

        /// <summary>
        /// Clears the state of the pre solo mute state of arrays.
        /// </summary>
        void ClearPreSoloMuteStateOfArrays();

        /// <summary>
        /// Resets the mute hide and solo on group or asset.
        /// </summary>
        /// <param name="soloResponse">The solo response.</param>
        void ResetSoloOnSystemGroupOrArray(SoloResponse soloResponse);

        /// <summary>
        /// Determines whether [has other groups with unmuted arrays] [the specified exclude group identifier].
        /// </summary>
        /// <param name="excludeGroupId">The exclude group identifier.</param>
        /// <returns>
        ///   <c>true</c> if [has other groups with unmuted arrays] [the specified exclude group identifier]; otherwise, <c>false</c>.
        /// </returns>
        bool HasOtherGroupsWithUnmutedArrays(string excludeGroupId);

        /// <summary>
        /// Determines whether [has other arrays with unmuted cabinets] [the specified exclude array identifier].
        /// </summary>
        /// <param name="excludeArrayId">The exclude array identifier.</param>
        /// <returns>
        ///   <c>true</c> if [has other arrays with unmuted cabinets] [the specified exclude array identifier]; otherwise, <c>false</c>.
        /// </returns>
        bool HasOtherArraysWithUnmutedCabinets(string excludeArrayId);

        /// <summary>
        /// Updates the system group color.
        /// </summary>
        /// <param name="systemGroupId">The system group identifier.</param>
        /// <param name="color">The color.</param>
        string UpdateSystemGroupColor(string systemGroupId, string color);

        /// <summary>
        /// Shows the hide rays transaction.
        /// </summary>
        /// <param name="showRaysRequestDTO">The show rays request dto.</param>
        AcousticHideShowResponse HideShowImpactPointsTransaction(AcousticHideShowRequestDTO showRaysRequestDTO);

        /// <summary>
        /// Get the subwoofer ArrayIds
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        List<string> GetSubwooferArrayIds(IEnumerable<string> systemGroupArrayIds);

        /// <summary>
        /// Return the info of the cabinet that is currently soloed.
        /// </summary>
        /// <returns>ArrayInfo and Cabinet uniqueId tuple. If there is no cabinet soloed, returns null string tuple.</returns>
        (string arrayId, string cabinetId) GetSoloedCabinetInfo();

        /// <summary>
        /// Update the solo state of the cabinet
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <param name="acousticUnitId"></param>
        /// <param name="soloState"></param>
        void UpdateCabinetsSoloState(string loudSpeakerId, string acousticUnitId, bool soloState);

        /// <summary>
        /// Resets the solo state of all cabinets in the system
        /// </summary>
        CabinetOperationsResponse ResetCabinetSolo();

        /// <summary>
        /// Get the mute state of the array based on the cabinets
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <returns></returns>
        ButtonState GetArrayMuteStateFromCabinets(string loudSpeakerId);

        /// <summary>
        /// Get the mute state of the group based on the arrays
        /// </summary>
        /// <param name="systemGroupId"></param>
        /// <returns></returns>
        ButtonState GetGroupMuteStateFromArrays(string systemGroupId);

        /// <summary>
        /// Get the mute and solo state of the cabinets
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <returns></returns>
        List<AcousticUnitMuteSoloStateModel> GetCabinetsMuteSoloState(string loudSpeakerId);

        /// <summary>
        /// Add cabinet mute solo state
        /// </summary>
        /// <param name="loudSpeakerId"></param>
        /// <param name="cabinetStates"></param>
        void AddCabinetsMuteSoloState(string loudSpeakerId, List<AcousticUnitMuteSoloStateModel> cabinetStates);

        /// <summary>
        /// Update Cabinet Display Name based on speaker type change.
        /// </summary>
        /// <param name="systemGroupArrayIds"></param>
        void UpdateCabinetDisplayNamesOnSpeakerTypeChange(List<string> systemGroupArrayIds);
    }
}
