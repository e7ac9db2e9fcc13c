/*
 * Declares mechanical input data access keyed mostly by uniqueMechanicalId, with nearly the same
 * members as IMechanicalConfigurationDataAccess. It has no GetArrayInputsForEaseGll or
 * GetAcousticUnitsClone, and its GetArrayInputsForDxf takes no sgName. Several members take a
 * parameter named systemGroupArrayId where the other interface names that position
 * uniqueMechanicalId.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Mechanics
{
    public interface IMEInputs
    {
        void SaveArrayInputs(ArrayInputs arrayInputs, string uniqueMechanicalId);

        /// <summary>
        /// Three keys: array id, mechanical id and configuration string.
        /// </summary>
        ArrayInputs GetArrayInputs(string systemGroupArrayId, string uniqueMechanicalId, string configuration);

        /// <summary>
        /// Takes no sgName, unlike the same method in IMechanicalConfigurationDataAccess.
        /// </summary>
        ArrayInputsForDxf GetArrayInputsForDxf(string systemGroupArrayId, string uniqueMechanicalId, string configuration);

        List<PresetsAndCircuitGroup> GetPresetAndCircuitGroup(string uniqueMechanicalId);

        List<ArrayInputs> GetAllSavedArrayInputs();

        /// <summary>
        /// Array inputs and system groups come as separate lists, plus the isOpenProject flag.
        /// </summary>
        void SaveAllArrayInputs(List<ArrayInputs> arrayInputs, List<SystemGroupDTO> systemGroups, bool isOpenProject);

        void UpdateCabinetSpeakerType(string mechUnitId, string value, IList<double> possibleAngles, string uniqueMechanicalId);

        void UpdateCabinetAngles(string acousticUnitId, double value, string uniqueMechanicalId);

        void UpdateMechanicalUnitAngles(string mechUnitId, double value, string uniqueMechanicalId);

        List<MechanicalUnitModel> GetMechanicalUnits(string uniqueMechanicalId);

        List<AcousticUnitModel> GetAcousticUnits(string uniqueMechanicalId);

        List<AcousticUnitModel> GetAcousticUnitsUnderSystemGroup(string systemGroupId);

        List<AcousticUnitModel> GetAllUnits(string uniqueMechanicalId, string systemGroupArrayId);

        /// <summary>
        /// The second parameter here is named systemGroupArrayId, and the position is an int.
        /// </summary>
        string UpdatePrimaryMechanicalUnitPosition(string hardwareId, string systemGroupArrayId, int position);

        void UpdateOrientation(string acousticUnitId, string uniqueMechanicalId, int orientation);

        /// <summary>
        /// Suspended removal takes only a count, while the GS pair also takes ArrayInputs.
        /// </summary>
        void AddUnitsToSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs);

        void RemoveUnitsFromSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, int numberOfCabinetsRemoved);

        void AddUnitsToGSArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs, int newlyAddedCabinetCount);

        void RemoveUnitsFromGSArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs,
         int numberOfCabinetsRemoved);

        /// <summary>
        /// isNewAddition reports whether an add happened, alongside the returned string.
        /// </summary>
        string AddOrUpdateMechanicalUnit(string uniqueMechanicalId, string productId, string parentProductId, int position, out bool isNewAddition);

        /// <summary>
        /// Overloaded with a later form that takes one parent product id.
        /// </summary>
        void RemoveMechanicalUnit(string systemGroupArrayId, List<string> productIds);

        List<MechanicalUnitModel> GetUpdatableMechanicalUnits(string UniqueMechanicalId, string configuration);

        string GetParentProductId(string systemGroupArrayId, string productId);

        string UpdateMechanicalUnitType(string systemGroupArrayId, string parentProductId, string hardwareId);

        void RemoveMechanicalUnit(string systemGroupArrayId, string parentProductId);

        /// <summary>
        /// Extension bar location, position, count and frame orientation attach to one
        /// mechanicalUnitId.
        /// </summary>
        void AddMechanicalUnitConfig(string uniqueMechanicalId, string mechanicalUnitId, string extensionBarLocation, string extensionBarPosition, int extBarCount, string frameOrientation);

        void UpdateMechanicalUnitParent(string uniqueMechanicalId, string productId);

        int GetMechanicalUnitPosition(string hardwareId, string uniqueMechanicalId);

        void RemoveMechanicalUnitConfig(string uniqueMechanicalId, string mechUnitId);

        string GetSupportedMechanicalUnitId(string systemGroupArrayId, string uniqueMechanicalId, string productId);

        /// <summary>
        /// Gets a value indicating whether symmetry is on and row orientation are parent and child.
        /// </summary>
        bool IsSymmetryOnAndRowOrientation(string loudspeakerId);

        /// <summary>
        /// Returns IEnumerable, so materialize it before counting or indexing.
        /// </summary>
        IEnumerable<string> GetExistingUniqueAcousticUnits(string uniqueMechanicalId);

        bool IsImperialUnitSelected();
    }
}
