using PredictionDTO.Mechanics;
using PredictionDTO.ArrayTemplate;
using PredictionSystems;
using CommonSgfEnums;

namespace VenueSynthesisService.Interfaces;
/// <summary>
/// Maintains the mechanical configuration of the venue.
/// </summary>
public interface IMechanicalConfigurationService
{
    /// <summary>
    /// Get Acoustic units models for the given unique mechanical id.
    /// </summary>
    /// <param name="uniqueMechanicalId">Array Id.</param>
    /// <returns>List of AcousticUnitModels.</returns>
    List<AcousticUnitModel> GetAcousticUnits(string uniqueMechanicalId);

    /// <summary>
    /// Get Cloned Acoustic unit Models from SGF which is lost during the SGF importing.
    /// </summary>
    /// <param name="uniqueMechanicalId">Array Id.</param>
    /// <returns>List of AcousticUnitMode.</returns>
    List<AcousticUnitModel> GetAcousticUnitsClone(string uniqueMechanicalId);

    /// <summary>
    /// Get AcousticUnits under the given system group.
    /// </summary>
    /// <param name="systemGroupId">system group id.</param>
    /// <returns>acoustic units.</returns>
    /// <exception cref="NullReferenceException">throws null exception when the data is missing.</exception>
    List<AcousticUnitModel> GetAcousticUnitsUnderSystemGroup(string systemGroupId);

    /// <summary>
    /// Get MechanicalUnitModel for the given unique mechanical id.
    /// </summary>
    /// <param name="uniqueMechanicalId">Array Id.</param>
    /// <returns>List of MechanicalUnitModels.</returns>
    List<MechanicalUnitModel> GetMechanicalUnits(string uniqueMechanicalId);

    /// <summary>
    /// Get all the Acoustic Units for the given array.
    /// </summary>
    /// <param name="uniqueMechanicalId">The unique mechanical id.</param>
    /// <param name="systemGroupArrayId">The array id.</param>
    /// <returns>The Acoustic Units.</returns>
    List<AcousticUnitModel> GetAllUnits(string uniqueMechanicalId, string systemGroupArrayId);

    /// <summary>
    /// To get updatable mechanical Units based on configuration.
    /// </summary>
    /// <param name="uniqueMechanicalId">SGA Id.</param>
    /// <param name="configuration">arraygonfiguration.</param>
    /// <returns>mechanical units.</returns>
    List<MechanicalUnitModel> GetUpdatableMechanicalUnits(string uniqueMechanicalId, string configuration);

    /// <summary>
    /// To get all arrayInputs.
    /// </summary>
    /// <returns>array inputs.</returns>
    List<ArrayInputs> GetAllSavedArrayInputs();

    /// <summary>
    /// To save all array inputs to SGF.
    /// </summary>
    /// <param name="arrayInputs">all array inputs.</param>
    /// <param name="systemGroups">all system groups.</param>
    /// <param name="isOpenProject">flag to check load/open.</param>
    void SaveAllArrayInputs(List<ArrayInputs> arrayInputs, List<SystemGroupDTO> systemGroups, bool isOpenProject = false);

    /// <summary>
    /// To update unit's primary jumper position.
    /// </summary>
    /// <param name="mechUnitId">mech unit Id.</param>
    /// <param name="value">new value.</param>
    /// <param name="possibleAngles">possibleAngles.</param>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    void UpdateCabinetSpeakerType(string mechUnitId, string value, IList<double> possibleAngles, string uniqueMechanicalId);

    /// <summary>
    /// To update unit's primary jumper angle.
    /// </summary>
    /// <param name="acousticUnitId">mech unit Id.</param>
    /// <param name="value">new value.</param>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    void UpdateCabinetAngles(string acousticUnitId, double value, string uniqueMechanicalId);

    /// <summary>
    /// To update mechnical unit's primary jumper angle.
    /// </summary>
    /// <param name="mechUnitId">mech unit Id.</param>
    /// <param name="value">new value.</param>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    void UpdateMechanicalUnitAngles(string mechUnitId, double value, string uniqueMechanicalId);

    /// <summary>
    /// To update unit's primary jumper position.
    /// </summary>
    /// <param name="hardwareId">productId.</param>
    /// <param name="uniqueMechanicalId">unqiueMechanicalId.</param>
    /// <param name="position">position.</param>
    void UpdatePrimaryMechanicalUnitPosition(string hardwareId, string uniqueMechanicalId, int position);

    /// <summary>
    /// To update orientation of a gs or suspended array.
    /// </summary>
    /// <param name="acousticUnitId">acousticUnitId.</param>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    /// <param name="orientation">orientation.</param>
    void UpdateOrientation(string acousticUnitId, string uniqueMechanicalId, int orientation);

    /// <summary>
    /// To add a mechanical Unit if not present.
    /// </summary>
    /// <param name="uniqueMechanicalId">arrayID.</param>
    /// <param name="productId">productId.</param>
    /// <param name="parentProductId">parentProductId.</param>
    /// <param name="position">position.</param>
    /// <param name="isNewAddition">whether a new unit has been added or not.</param>
    /// <returns>mechanical Unit Id.</returns>
    string AddOrUpdateMechanicalUnit(string uniqueMechanicalId, string productId, string parentProductId, int position, out bool isNewAddition);

    /// <summary>
    /// To get all the existing unique acoustic units.
    /// </summary>
    /// <param name="uniqueMechanicalId">arrayID.</param>
    /// <returns>acoustic unit ids.</returns>
    IEnumerable<string> GetExistingUniqueAcousticUnits(string uniqueMechanicalId);

    /// <summary>
    /// To remove base plate using primary jumper.
    /// </summary>
    /// <param name="uniqueMechanicalId">arrayID.</param>
    /// <param name="productIds">productIds.</param>
    void RemoveMechanicalUnit(string uniqueMechanicalId, List<string> productIds);

    /// <summary>
    /// To remove base plate using primary jumper.
    /// </summary>
    /// <param name="uniqueMechanicalId">arrayID.</param>
    /// <param name="parentProductId">parentProductId.</param>
    void RemoveMechanicalUnit(string uniqueMechanicalId, string parentProductId);

    /// <summary>
    /// To Get Parent ProductId.
    /// </summary>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    /// <param name="productId">productId.</param>
    /// <returns>Parent ProductId.</returns>
    string GetParentProductId(string uniqueMechanicalId, string productId);

    /// <summary>
    /// To update moechanical unit type.
    /// </summary>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    /// <param name="parentProductId">parentProductId.</param>
    /// <param name="hardwareId">hardwareId.</param>
    /// <returns>parsed productId.</returns>
    string UpdateMechanicalUnitType(string uniqueMechanicalId, string parentProductId, string hardwareId);

    /// <summary>
    /// To add a new mechanical configuration.
    /// </summary>
    /// <param name="groundStackArray">ground stack array.</param>
    /// <param name="uniqueMechanicalId">uniquemechId.</param>
    /// <param name="basePlateName">base plate.</param>
    /// <param name="productId">productId.</param>
    /// <param name="arrayId">array Id.</param>
    /// <param name="configuration">configuration.</param>
    /// <param name="mechanicalUnitId">mechanical unit Id.</param>
    void AddMechanicalUnitConfig(GroundStackArray groundStackArray, string uniqueMechanicalId, string basePlateName, string productId, string arrayId, string configuration, string mechanicalUnitId);

    /// <summary>
    /// To update mechanical unit's parent.
    /// </summary>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    /// <param name="productId">productId.</param>
    void UpdateMechanicalUnitParent(string uniqueMechanicalId, string productId);

    /// <summary>
    /// To remove a particular mechanical unit.
    /// </summary>
    /// <param name="uniqueMechanicalId">uniqueMechanicalId.</param>
    /// <param name="mechUnitId">unique mecahnical id.</param>
    void RemoveMechanicalUnitConfig(string uniqueMechanicalId, string mechUnitId);

    /// <summary>
    /// To get validmechanical unit Id.
    /// </summary>
    /// <param name="systemGroupArrayId">arrayId.</param>
    /// <param name="uniqueMechanicalId">mechanical Id.</param>
    /// <param name="productId">product Id.</param>
    /// <returns>valid mechUnit Id.</returns>
    string GetSupportedMechanicalUnitId(string systemGroupArrayId, string uniqueMechanicalId, string productId);

    /// <summary>
    /// To save Array Input to SGF.
    /// </summary>
    /// <param name="arrayInputs">array input.</param>
    /// <param name="uniqueMechanicalId">array Id.</param>
    void SaveArrayInputs(ArrayInputs arrayInputs, string uniqueMechanicalId);

    /// <summary>
    /// Gets whether symmetry is on and orientation is horizontal row.
    /// </summary>
    /// <param name="loudspeakerId">system group id.</param>
    /// <returns> true or false. </returns>
    bool IsSymmetryOnAndRowOrientation(string loudspeakerId);

    /// <summary>
    /// Gets the default angle of the given product.
    /// </summary>
    /// <param name="productId">product id.</param>
    /// <returns>default angle.</returns>
    double GetDefaultAngleForProduct(string productId);
}
