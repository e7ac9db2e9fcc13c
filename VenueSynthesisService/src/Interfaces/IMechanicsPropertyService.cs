using PredictionDTO.Mechanics;
using PredictionDTO.ArrayTemplate;
using PredictionDTO.FEResponse;
using PredictionDTO.Property;
using static Utilities.StatusCheck;
using CommonSgfEnums;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Interface for updating mechanical properties.
/// </summary>
public interface IMechanicsPropertyService
{
    /// <summary>
    /// Transaction function for update system level to cabinet level property.
    /// </summary>
    /// <param name="assetId">Asset Id.</param>
    /// <param name="property">changed property.</param>
    /// <returns>success or failure.</returns>
    Status UpdatePropertyTransaction(string assetId, KeyValuePair<string, string> property);

    /// <summary>
    /// Checks the properties should enable to set angles in ME.
    /// </summary>
    /// <param name="property"> primaryJumper/V - Hang/V - Spacing property <see cref="AssetPropertyIds"/>. </param>
    /// <param name="assetId"> system group array id. </param>
    /// <returns> true or false. </returns>
    bool IsAngleSuggestionNeededFromME(KeyValuePair<string, string> property, string assetId);

    /// <summary>
    /// Get the front data for the given array ids.
    /// </summary>
    /// <param name="systemGroupArrayIds">system group array ids.</param>
    /// <returns>returns the array data.</returns>
    /// <exception cref="ArraySelectionException">Array selection exception.</exception>
    ArrayDataInfo GetArraysData(List<string> systemGroupArrayIds);

    /// <summary>
    /// The get undo redo action name for the assets.
    /// </summary>
    /// <param name="assetId">
    /// The asset id.
    /// </param>
    /// <param name="property">
    /// The property.
    /// </param>
    /// <param name="propertyTitle">
    /// The property title.
    /// </param>
    /// <returns>
    /// The action name.
    /// </returns>
    /// <exception cref="WrongArgumentsException"> thrown exception.</exception>
    string GetUndoRedoActionName(string assetId, KeyValuePair<string, string> property, string propertyTitle);

    /// <summary>
    /// Get the available frame options for a suspended array.
    /// </summary>
    /// <param name="arrayFrameOptionsDTO">The array mechanical properties.</param>
    /// <param name="mechanicalUnitConfig">mechanical unit configurations.</param>
    /// <param name="systemGroup">system group.</param>
    /// <param name="uniqueMechanicalId">unique mechanical id.</param>
    /// <returns>Available options.</returns>
    /// <exception cref="ArraySelectionException">thrown for suspension arrayM</exception>
    Dictionary<string, List<string>> GetFramePropertyOptionsForSuspendedArray(ArrayFrameOptionsDTO arrayFrameOptionsDTO, out MechanicalUnitConfig mechanicalUnitConfig, SystemGroupDTO systemGroup, string uniqueMechanicalId);

    /// <summary>
    /// Get the array frame property options for ground stack array.
    /// </summary>
    /// <param name="arrayFrameOptionsDTO">array frame options.</param>
    /// <param name="mechanicalUnitConfig">mechanical unit configuration.</param>
    /// <param name="systemGroup">system group.</param>
    /// <param name="uniqueMechanicalId">unique mechanical id.</param>
    /// <returns>Available options.</returns>
    Dictionary<string, List<string>> GetFramePropertyOptionsForGSArray(ArrayFrameOptionsDTO arrayFrameOptionsDTO, out MechanicalUnitConfig mechanicalUnitConfig, SystemGroupDTO systemGroup, string uniqueMechanicalId);

    /// <summary>
    /// Get frame property options for point source.
    /// </summary>
    /// <param name="frameOptionsDTO">frame options.</param>
    /// <param name="mechanicalUnitConfig">mechanical unit configuration.</param>
    /// <param name="systemGroup">system group.</param>
    /// <param name="uniqueMechanicalId">unique mechanical id.</param>
    /// <returns>options.</returns>
    Dictionary<string, List<string>> GetFramePropertyOptionsForPointSource(ArrayFrameOptionsDTO frameOptionsDTO, out MechanicalUnitConfig mechanicalUnitConfig, SystemGroupDTO systemGroup, string uniqueMechanicalId);

    /// <summary>
    /// To determine if the frame supports cable weight.
    /// </summary>
    /// <param name="arrayFrame">Frame type.</param>
    /// <returns>yes - if it supports else no.</returns>
    bool IsCableWeightSupported(string arrayFrame);

    /// <summary>
    /// Check if unit conversion is required based on FE's unit load settings.
    /// </summary>
    /// <returns>required or not.</returns>
    bool IsUnitConversionRequired();

    /// <summary>
    /// Gets the basePlate angle of an array.
    /// </summary>
    /// <param name="uniqueMechanicalId">unique mechanical id.</param>
    /// <param name="mechanicalUnitConfig">mechanical unit configurations.</param>
    /// <returns>angle.</returns>
    float GetBasePlateAngle(string uniqueMechanicalId, MechanicalUnitConfig mechanicalUnitConfig);

    /// <summary>
    /// Gets the allowed angle range for ground stack.
    /// </summary>
    /// <param name="mechanicalUnitConfig">MechanicalUnitConfig.</param>
    /// <returns>tuple containing min max angles allowed.</returns>
    Tuple<float, float> GetAnglesRangeForGroundStack(MechanicalUnitConfig mechanicalUnitConfig);

    /// <summary>
    /// Handles the mechanical Stats.
    /// </summary>
    /// <param name="uniqueMechanicalId">The unique mechanical id.</param>
    /// <returns>The array statstics and frame property options.</returns>
    ArrayFrameOptionsDTO GetArrayFrameOptions(string uniqueMechanicalId);

    /// <summary>
    /// GetArrayMechanicalStats.
    /// </summary>
    /// <param name="assetId">The system group id.</param>
    /// <returns>The stats.</returns>
    ArrayPanelInfo GetArrayPanelInfo(string assetId);

    /// <summary>
    /// To get system group from asset id.
    /// </summary>
    /// <param name="assetId">assetId.</param>
    /// <returns>SystemGroup.</returns>
    SystemGroupDTO GetSystemGroup(string assetId);

    /// <summary>
    /// Gets the arrays Suspension Mode.
    /// </summary>
    /// <param name="assetId">The system group id.</param>
    /// <returns>The suspension mode.</returns>
    ModeType GetSuspensionMode(string assetId);

    /// <summary>
    /// Get unique system group Id for generated loudspeaker Id or the system group array Id.
    /// </summary>
    /// <param name="generatedLoudSpeakerId">The generated loudspeaker id.</param>
    /// <returns>The system group id.</returns>
    string GetUniqueMechanicalId(string generatedLoudSpeakerId);

    /// <summary>
    /// Gets the system group array ids.
    /// </summary>
    /// <param name="assetId">The system group id.</param>
    /// <returns>The array ids.</returns>
    List<string> GetSystemGroupArrayIds(string assetId);

    /// <summary>
    /// Checks if the system is GSArray.
    /// </summary>
    /// <param name="assetId">The system group id.</param>
    /// <returns>Is gs or not.</returns>
    bool IsGsArray(string assetId);

    /// <summary>
    /// To get the pull back property whether true or false.
    /// </summary>
    /// <param name="uniqueMechanicalId">unique mechanical id.</param>
    /// <returns>value.</returns>
    bool GetPullBack(string uniqueMechanicalId);

    /// <summary>
    /// To get array statistics.
    /// </summary>
    /// <param name="uniqueMechanicalId">unique mechanical Id.</param>
    /// <returns>other details.</returns>
    OtherDetails GetArrayStatistics(string uniqueMechanicalId);

    /// <summary>
    /// To get mechanical unit config.
    /// </summary>
    /// <param name="loudspeakerId">rigging Id.</param>
    /// <returns>MechanicalUnitConfig.</returns>
    MechanicalUnitConfig GetMechanicalUnitConfig(string loudspeakerId);
}
