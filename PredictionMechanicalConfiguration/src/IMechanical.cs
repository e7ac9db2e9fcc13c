using System;
using System.Collections.Generic;
using System.Linq;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using PredictionDTO.AcousticsDTO;
using PredictionDTO.RequestsDTO;
using PredictionSystems;
using Utilities;
using static Utilities.StatusCheck;

namespace PredictionMechanicalConfiguration
{
    /// <summary>
    /// Contract between the UI and the mechanical engine for default arrays, angle suggestions,
    /// frame details, auto-splay and exports.
    /// </summary>
    public interface IMechanical
    {
        /// <summary>
        /// PMD returned from ME and will be added to PredictionAcoustics project
        /// </summary>
        public List<PMDTData> pmdForUI { set; get; }
        
        /// <summary>
        /// Gets the range of angles found in the DORVOLIO for speakertype given inside a Tuple. 
        /// Item1 - Minimum Array Frame Angle.
        /// Item2 - Maximum Array Frame Angle.
        /// </summary>
        /// <param name="speakerType"></param>
        /// <param name="extbarCount">No. of extbar in stack</param>
        /// <returns>Tuple with minimum and maximum angle value.</returns>/// 
        Tuple<float, float> GetAnglesRangeForGroundStack(string speakerType, int extbarCount);
        /// <summary>
        /// Returns one default angle for a whole array, while GetAnglesForSpeakerType returns the
        /// list of angles allowed for a speaker type.
        /// </summary>
        double GetDefaultAngleForSystem(string arrayId);
        IList<double> GetAnglesForSpeakerType(string speakerType);
        /// <summary>
        /// Builds default 3D data for a given cabinet count and configuration; the MELDAVEL variant
        /// below also takes a position count.
        /// </summary>
        ArrayDataInfo GetDefault3DInfo(string arrayId, int noOfCabinets, string configuration);
       

        /// <summary>
        /// Fills default arrays into the given system group, so the group is changed in place and
        /// nothing is returned.
        /// </summary>
        public void GetDefaultArrays(SystemGroupDTO systemGrpDTO);

        /// <summary>
        /// Mechanical Api when get cabinet update from UI updates DORVOLIO Array class and returns the changes 
        /// </summary>
        /// <param name="arrayDataDtos"></param>
        /// <param name="newNoOfCabinets"></param>
        /// <param name="needAngleSuggestionFromME"></param>
        /// <returns>Mechanical Data</returns>
        /// <remarks> 
        /// If needAngleSuggestionFromME is false, UI should not update angles and do nothing. Just using existing values.
        /// If is true UI receives new angles and update to AddSystemGroup call so the angles does not wait for ME to return from CreateArray() call.
        ///      Second OptionsEntryPoint call will returns below data.
        /// </remarks>
        bool HandleCabinetsCountUpdate(List<LoudSpeakerDTO> arrayDataDtos, int newNoOfCabinets, bool needAngleSuggestionFromME, out Dictionary<string, MechanicalData> mechanicalData);

        /// <summary>
        /// Returns list of SuspensionPoints for a giver arrayFrame. We mainly need to know its type.
        /// 
        /// </summary>
        /// <param name="arrayFrameSuspensionType"></param>
        /// <returns> List of suspension point settings for SB</returns>
        List<SuspensionPoints> GetSuspensionPointsForArrayFrame(ArrayFrameSuspensionType arrayFrameSuspensionType);

        /// <summary>
        /// Mechanical Api when get cabinet update from UI updates DORVOLIO Array class and returns the changes
        /// Providing the MELDAVEL Specific setting with different number of cabinets and positions
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="noOfCabinets"></param>
        /// <param name="noOfPositions"></param>
        /// <returns>ArrayDataInfo</returns>
        ArrayDataInfo GetDefault3DInfoForMeldavel(string arrayId, int noOfPositions,int noOfCabinets);

        /// <summary>
        /// Mechanical Api when get cabinet update from UI updates DORVOLIO Array class with the loud speakers of the system group
        /// </summary>
        /// <param name="systemGrpDTO"></param>
        void GetDefaultArraysForMeldavel(SystemGroupDTO systemGrpDTO);

        /// <summary>
        /// Get the detailed data from the backend to be added into the stash dictionary using the given mechanicalUniqueId as the key
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="needsAngleSuggestionFromME"></param>
        /// <param name="configuration"></param>
        /// <param name="loudSpeakerSystemId"></param>
        /// <param name="uniqueMechanicalId"></param>
        /// <returns></returns>
        MechanicalData GetDataFromME(string systemGroupArrayId, bool needsAngleSuggestionFromME, string configuration, string loudSpeakerSystemId, string uniqueMechanicalId, bool switchedToSingle = false, bool anglesUpdated = false, bool isAddArray = false);

        /// <summary>
        /// Get the detailed data from the backend using arrayInputs to be added into the stash dictionary using the given mechanicalUniqueId as the key
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="needsAngleSuggestionFromME"></param>
        /// <param name="configuration"></param>
        /// <param name="loudSpeakerSystemId"></param>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="arrayInputs"></param>
        /// <param name="arrayAcousticUnits"></param>
        /// <returns></returns>
        MechanicalData GetDataFromME(string systemGroupArrayId, bool needsAngleSuggestionFromME, string configuration
                                      , string loudSpeakerSystemId, string uniqueMechanicalId, ArrayInputs arrayInputs
                                      , List<ArrayAcousticUnit> arrayAcousticUnits);

        /// <summary>
        /// This is to check if we have a special case like A6-8 with Mf frame and to auto switch to Legacy Frame
        /// </summary>
        /// <param name="arrayFrameType"></param>
        /// <param name="suspensionPoints"></param>
        /// <param name="isSuspendedSystem"></param>
        /// <returns></returns>
        public bool HasA6A8MfFrameSpecialCase(string arrayFrameType, ArrayFrameSuspensionType suspensionPoints, bool isSuspendedSystem);

        /// <summary>
        /// Get the detailed data from the backend for rigging manual to be added into the stash dictionary using the given mechanicalUniqueId as the key
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="needsAngleSuggestionFromME"></param>
        /// <param name="configuration"></param>
        /// <param name="loudSpeakerSystemId"></param>
        /// <param name="uniqueMechanicalId"></param>
        /// <returns></returns>
        MechanicalData GetRiggingManualDataFromME(string systemGroupArrayId, bool needsAngleSuggestionFromME, string configuration, string loudSpeakerSystemId, string uniqueMechanicalId);

        /// <summary>
        /// Gets the array inputs to ME for calculations
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="loudSpeakerSystemId"></param>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="needsAngleSuggestionFromME"></param>
        /// <param name="switchedToSingle"></param>
        /// <param name="anglesUpdated"></param>
        /// <returns></returns>
        ArrayInputs GetArrayInputs(string systemGroupArrayId, string configuration, string loudSpeakerSystemId
        , string uniqueMechanicalId, bool needsAngleSuggestionFromME
        , bool isCabineCountUpdateWorkflow,
        ArrayFrameOptionsDTO arrayFrameOptionsDTO, bool switchedToSingle = false, bool anglesUpdated = false);

        /// <summary>
        /// Returns the frameDetails that are set in ME when the component is added.
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <returns></returns>
        FrameDetailsME GetFrameDetailsME(string uniqueMechanicalId);

        /// <summary>
        /// Sets the frameDetails in this mechanical's dictionary when the component is added.
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="frameDetailsME"></param>
        void SetFrameDetailsME(string uniqueMechanicalId, FrameDetailsME frameDetailsME);

        /// <summary>
        /// Returns datas for AutoSplay and also updates the FrameDetails in ME so it will return correct mechanical data by GetModel2DData event.
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="autoSplayMarker"></param>
        /// <param name="configuration"></param>
        /// <param name="arrayId"></param>
        /// <param name="planes2d"></param>
        /// <param name="arrayInputs"></param>
        /// <param name="arrayAcousticUnits"></param>
        /// <param name="overshootAngle"></param>
        /// <returns></returns>
        Status AutoSplay(string uniqueMechanicalId, string systemGroupArrayId, AutoSplayMarkerModel autoSplayMarker,
            string configuration, string arrayId, IEnumerable<Acoustic2DPlaneFromAce> planes2d, ArrayInputs arrayInputs,
            List<ArrayAcousticUnit> arrayAcousticUnits, float overshootAngle);

        /// <summary>
        /// When copy paste or duplicate, need to copy and update FrameDetailsME from one system to another
        /// </summary>
        /// <param name="uniqueMechIdToCopy"></param>
        /// <param name="uniqueMechIdToPaste"></param>
        void CopyAndUpdateFrameDetailsME(string uniqueMechIdToCopy, string uniqueMechIdToPaste);

        /// <summary>
        /// Previously this was the only method used to clear frame details inside the mechanical. This now redirects to the new ClearFrameDetailsME method of GlobalMechanicalSideViewService.
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        void ClearFrameDetailsME(List<string> uniqueMechanicalId = null);

        /// <summary>
        /// Checks ME dictionary for new rigging(v2) data export
        /// Gets the DXF data from ME to create DXF file
        /// </summary>
        /// <param name="dxfExportRequestModel"></param>
        /// <param name="systemGroupArrayIds"></param>
        bool GetDXFDataFromME(DxfExportRequestModel dxfExportRequestModel, List<string> uniqueMechanicalIds, List<string> systemGroupArrayIds);

        /// <summary>
        /// Exporting GLL data from ME
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="projectName"></param>
        /// <param name="uniqueMechanicalIds"></param>
        /// <param name="systemGroupArrayIds"></param>
        /// <param name="failedSystemIdAndConfiguration"></param>
        /// <returns></returns>
        bool ExportEaseGllDataFromME(string folderPath, string projectName, List<string> uniqueMechanicalIds, List<string> systemGroupArrayIds, out Dictionary<string, List<string>> failedSystemIdAndConfiguration);
    }
}
