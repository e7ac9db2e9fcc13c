using System.Collections.Generic;
using PredictionSystems.Models;
using CommonSgfEnums;

namespace PredictionSystems.Interfaces
{
    /// <summary>
    /// Read-only queries that the system design screens use to fill their choices for series,
    /// presets, hardware, rigging and off-axis data.
    /// </summary>
    public interface IPredictionAccousticsAPIs
    {
        /// <summary>
        /// Keyed by series name; the keys are the valid seriesName arguments for the by-series
        /// queries.
        /// </summary>
        Dictionary<string, ArraySeries> GetArraySeries();
        List<string> GetArraySystemIdsBySeries(string seriesName);
        string GetArrayNamebyId(string arrayId);
        /// <summary>
        /// Both name lookups take an array ID and may give different text, so the lookup used
        /// decides which label is shown.
        /// </summary>
        string GetDisplayNameBySystemId(string arrayId);

        /// <summary>
        /// Gets the list of Array Systems for the given seriesName
        /// </summary>
        /// <param name="seriesName">Name of the series</param>
        /// <returns>List of Array Systems for the given series name</returns>
        Dictionary<string, List<ArraySystemBase>> GetArraySystemsBySeries(string seriesName);
        /// <summary>
        /// Most calls here take the pair arrayId and configuration, because one array can have
        /// different defaults in each configuration.
        /// </summary>
        DefaultArrayMechanicalProperties GetDefaultArrayMechanicalProperties(string arrayId,string configuration);
        
        /// <summary>
        /// The strings returned here are preset values, which GetSpeakerPresetID turns into IDs.
        /// </summary>
        IList<string> GetSpeakerPresets(string arrayId,string configuration);

        /// <summary>
        /// Turns a preset value shown in the list into the ID that stored data uses.
        /// </summary>
        string GetSpeakerPresetID(string arrayId,string configuration, string presetValue);

        /// <summary>
        /// Gets long name of DSP preset. For example 'NEAR2FP (Default)' for SB28 480V.
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="presetId"></param>
        /// <returns></returns>
        string GetSpeakerPresetDisplayName(string arrayId, string configuration, string presetId, bool isMixedWithIdenticalSpeaker = false);

        /// <summary>
        /// Gives the default primary unit of the array, for use when the user has not picked one.
        /// </summary>
        string GetDefaultPrimaryAcousticUnitName(string arrayId);
       
        /// <summary>
        /// Returns one hardware name, where GetDefaultHardwareNames returns all of them for the
        /// same pair.
        /// </summary>
        string GetDefaultHardwareName(string arrayId,string configuration);

        /// <summary>
        /// Works in the opposite direction to GetPrimarySpeakerNameByArrayID.
        /// </summary>
        string GetArrayIDByPrimarySpeakerName(string primarySpeakerName);

        string GetPrimarySpeakerNameByArrayID(string arrayId);

        /// <summary>
        /// Gives the unit capacity of the system for this configuration as a plain count.
        /// </summary>
        int GetSystemCapacity(string arrayId,string configuration);

        List<string> GetDefaultHardwareNames(string arrayId,string configuration);

        /// <summary>
        /// Retrieves default configuration for the array - 
        /// for example, GetDefaultSuspendedArray("SB28480V","SuspendedArray")
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        SuspendedArray GetDefaultSuspendedArray(string arrayId,string configuration);

        /// <summary>
        /// Retrieves default configuration for the array - 
        /// for example, GetDefaultGroundStackArray("SB28480V","GroundStackArray")
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        GroundStackArray GetDefaultGroundStackArray(string arrayId,string configuration);


        /// <summary>
        /// Covers every unit of the array, while GetPresetsForCurrentArray limits the list to the
        /// current selection.
        /// </summary>
        List<PresetAndCircuitGroupingModel> GetPresetsAndCircuitGroupForAllUnits(string arrayId, string configuration, bool isMixedWithIdenticalSpeaker = false);


        /// <summary>
        /// Gets all the acoustic units of the array including primary, identical and secondary
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        List<ArrayAcousticUnit> GetAllAcousticUnitsOfArray(string arrayId, string configuration);

        /// <summary>
        /// Gets all the acoustic units of the array including primary, identical and secondary and Subwoofer -- > _Cardioid
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        List<ArrayAcousticUnit> GetAllAcousticUnitsOfArray(string arrayId, string configuration,bool isCasterAdded);

        /// <summary>
        /// Retrieves suspended array with secondary units with and without _Cardioid as needed
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="suspensionMode"></param>
        /// <param name="selectedAcousticUnitTypes"></param>
        /// <returns></returns>
        SuspendedArray GetSuspendedArray(string arrayId, string configuration, int? suspensionMode, Dictionary<string,string> selectedAcousticUnitTypes);

        /// <summary>
        /// Gets suspension mode types of the arrays to populate UI
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        List<string> GetSuspensionModeType(string arrayId, string configuration);

        /// <summary>
        /// Checks if the array supports suspension mode
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsShowSuspensionMode(string arrayId, string configuration);

        /// <summary>
        /// Gets data to populate Ground Stack Array UI
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="selectedAcousticUnitTypesAndName"></param>
        /// <returns></returns>
        GroundStackArray GetGroundStackArray(string arrayId, string configuration,Dictionary<string,string> selectedAcousticUnitTypesAndName);


        /// <summary>
        /// Gets Point Source System model
        /// </summary>
        /// <param name="arrayId">Id of the Sym Array</param>
        /// <returns>PointSource</returns>
        PointSource GetPointSourceSystem(string arrayId);

        /// <summary>
        /// productId is matched within the given array and configuration.
        /// </summary>
        string GetAcousticUnitName(string arrayId, string configuration, string productId);

        /// <summary>
        /// speakerName narrows the hardware choices together with the selected unit types and
        /// names.
        /// </summary>
        HardwareNames GetHardwares(string arrayId, string configuration, Dictionary<string, string> selectedAcousticUnitTypesAndName,string speakerName);

        /// <summary>
        /// Checks if the given configuration is Suspended Array system
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsSuspendedSystem(string configuration);

        /// <summary>
        /// Checks if the given configuration is Ground Stack System
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsGroundStackArray(string configuration);

        /// <summary>
        /// Checks if the given configuration is Point Source
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsPointSourceSystem(string configuration);

        /// <summary>
        /// Checks if the given configuration is Distributed Subwoofer System
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsDistributedSubwooferSystem(string configuration);


        /// <summary>
        /// pullbackName is a display name, and the returned frame ID is what stored data uses.
        /// </summary>
        string GetPullbackFrameId(string arrayId,string pullbackName,string configuration);

        /// <summary>
        /// Turns a baseplate ID into its display name for this array.
        /// </summary>
        string GetBasePlateName(string arrayId, string baseplateId);
     
        /// <summary>
        /// Gets list of Downfills to populate Ground Stack Structure UI. 
        /// If only primary or identical is used then downfill corresponds to that unit only
        /// If both primary and identical are same product ids, downfill corresponds to primary
        /// If both primary and identical arrays are of different arrays then downfill corresponds to secondary
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="selectedAcousticUnitTypes"></param>
        /// <param name="secondaryUnitId"></param>
        /// <returns></returns>
        Dictionary<string, string> GetDownfill(string arrayId, string configuration, Dictionary<string, string> selectedAcousticUnitTypes,string secondaryUnitId);

        /// <summary>
        /// downfillId is matched against the values GetDownfill returns for the same selection.
        /// </summary>
        string GetDownfillName(string arrayId, string configuration, Dictionary<string, string> selectedAcousticUnitTypes, string downfillId);

        /// <summary>
        /// Takes the distinct unit types in use and tells a standalone array from a mixed one.
        /// </summary>
        ArrayMakeType GetArrayMakeType(List<string> uniqueAcousticUnitType);


        /// <summary>
        /// Builds the suspension point labels from the frames keyed by suspension type.
        /// </summary>
        List<string> GetSuspensionPoints(Dictionary<ArrayFrameSuspensionType,ArrayFrames> arraySuspensions);

        /// <summary>
        /// Checks if the array supports use of identical, primary or both. Mainly used for Dual sub fill system
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsPrimaryAndIdenticalAvailable(string arrayId, string configuration);

        /// <summary>
        /// Checks if the array supports optimized vertical predictions
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsConfigurablePinPosition(string arrayId, string configuration);

        /// <summary>
        /// Checks if baseplates are shared or not
        /// Used to disable/enable Rear Baseplate on different arrays
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool AreBaseplatesShared(string arrayId, string configuration);

        /// <summary>
        /// Checks if rear is allowed for the given system
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        bool IsRearAllowed(string arrayId, string configuration, string productId);


        /// <summary>
        /// Gets Presets for 1x5 Array Structure UI
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <param name="suspensionMode"></param>
        /// <param name="selectedAcousticUnitTypes"></param>
        /// <returns></returns>
        List<PresetAndCircuitGroupingModel> GetPresetsForCurrentArray(string arrayId, string configuration,int? suspensionMode,Dictionary<string, string> selectedAcousticUnitTypes, bool isMixedWithIdenticalSpeaker = false);

        /// <summary>
        /// Checks if the configuration is subwoofer
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsSubwooferSystem(string configuration);


        /// <summary>
        /// Gets all the available product ids from "DistributedSubwooferSystemModels"
        /// </summary>
        /// <returns></returns>
        List<string> GetMeldavelPrimaryAcousticUnitNames(string arrayId);


        /// <summary>
        /// Gets available ProductIds from DistributedSubwooferModels for the provided series
        /// </summary>
        /// <param name="seriesName"></param>
        /// <returns></returns>
        List<string> GetMeldavelProductIds(string seriesName);


        /// <summary>
        /// Gets amplifier type of an array for a given configuration
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        string GetAmplifierType(string arrayId, string configuration);

        /// <summary>
        /// Gets the series that the given array system is part of
        /// </summary>
        /// <param name="arrayId"></param>
        /// <returns></returns>
        string GetSeriesNameByArrayId(string arrayId);


        /// <summary>
        /// Checks if mix is allowed for a array in a series like (V (303, 307, 313))
        /// </summary>
        /// <param name="arrayId"></param>
        /// <returns></returns>
        bool IsMixAllowedForMeldavel(string arrayId);

        /// <summary>
        /// Gets the array name by the primary speaker name given
        /// </summary>
        /// <param name="primarySpeakerName"></param>
        /// <returns></returns>
        string GetArrayNameByPrimarySpeakerName(string primarySpeakerName);


        /// <summary>
        /// Checks if the array supports auto splay or not
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsAutoSplayDisabled(string arrayId, string configuration);


        /// <summary>
        /// Gets the default acoustic unit count and maximum acoustic unit count for a given array
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        DefaultAndMaxArrayCabinetCount GetDefaultAndMaxArrayCabinetCount(string arrayId, string configuration);


        /// <summary>
        /// Checks if the array has Bi-amp
        /// </summary>
        /// <param name="arrayId"></param>
        /// <returns></returns>
        bool HasBiAmp(string arrayId);


        /// <summary>
        /// Gets the identical speaker available for a given system. \The list is populated in the explicit order and is picked from AmpDACables Model
        /// 1.Series (for example, V)
        /// 2.Configuration(for example, Point source system)
        /// 3.Amplifier (for X6DSP, amplifier will be XVx)(for example: X12DSP, amplifier will be XVx; here x is no of channels, for example: XV 12)
        /// </summary>
        /// <param name="arrayId"></param>
        /// <returns></returns>
        List<string> HasIdenticalSpeaker(string arrayId);


        /// <summary>
        /// Checks if multiple suspensions are supported and if angle compensation is required
        /// </summary>
        /// <param name="arrayId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        bool IsAngleCompensationRequired(string arrayId, string configuration);

        /// <summary>
        /// Gives the models supported for this array and configuration, keyed by string.
        /// </summary>
        Dictionary<string, string> GetSupportedModels(string arrayId, string configuration);

        /// <summary>
        /// loudSpeakerSystemId has the same role as arrayId in the other queries.
        /// </summary>
        HornOrientation GetHornOrientation(string loudSpeakerSystemId, string configuration);

        /// <summary>
        /// Gets GLL model name for the given array
        /// </summary>
        /// <param name="arrayId"></param>
        /// <returns></returns>
        string GetGllModelName(string arrayId);
        /// <summary>
        /// Tells the pick point logic whether the EB values come in reverse order for this array.
        /// </summary>
        bool IsEBValuesReversedInPickPoint(string arrayId);

        /// <summary>
        /// Gets OffAxis Values for different products
        /// </summary>
        /// <param name="arrayId"></param>
        /// <returns></returns>
        ArrayOffAxisAngles GetArrayOffAxisAngles(string arrayId);
}
}
