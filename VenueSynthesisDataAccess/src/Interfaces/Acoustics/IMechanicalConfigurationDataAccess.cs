/*
 * Declares data access for the mechanical configuration of loudspeaker arrays. It covers saving
 * and reading ArrayInputs, reading mechanical and acoustic unit models, and adding, removing,
 * repositioning and re-angling units. Nearly every member is keyed by a uniqueMechanicalId string,
 * often together with a systemGroupArrayId and a configuration string, so callers need those ids
 * before calling. No lifecycle method is declared, so the contract itself imposes no call order.
 * It shares most signatures with IMechanics IMEInputs. IMEInputs lacks GetArrayInputsForEaseGll
 * and GetAcousticUnitsClone, and its GetArrayInputsForDxf takes no sgName.
 */
using PredictionDTO.ArrayTemplate;
using PredictionDTO.Mechanics;
using System.Collections.Generic;

namespace VenueSynthesisDataAccess.Interfaces.Acoustics
{
    public interface IMechanicalConfigurationDataAccess
    {
        void SaveArrayInputs(ArrayInputs arrayInputs, string uniqueMechanicalId);

        /// <summary>
        /// The lookup takes three keys: array id, mechanical id and configuration string. It
        /// returns one ArrayInputs rather than a list.
        /// </summary>
        ArrayInputs GetArrayInputs(string systemGroupArrayId, string uniqueMechanicalId, string configuration);

        /// <summary>
        /// Same keys as GetArrayInputs plus sgName, returning the ArrayInputsForDxf shape.
        /// </summary>
        ArrayInputsForDxf GetArrayInputsForDxf(string sgName, string systemGroupArrayId, string uniqueMechanicalId, string configuration);

        /// <summary>
        /// Same three keys as GetArrayInputs, returning the ArrayInputsForEaseGll shape.
        /// </summary>
        ArrayInputsForEaseGll GetArrayInputsForEaseGll(string systemGroupArrayId, string uniqueMechanicalId, string configuration);

        List<PresetsAndCircuitGroup> GetPresetAndCircuitGroup(string uniqueMechanicalId);

        List<ArrayInputs> GetAllSavedArrayInputs();

        /// <summary>
        /// Array inputs and system groups arrive as two separate lists plus the isOpenProject flag,
        /// so one call carries many arrays.
        /// </summary>
        void SaveAllArrayInputs(List<ArrayInputs> arrayInputs, List<SystemGroupDTO> systemGroups, bool isOpenProject);

        /// <summary>
        /// The new type arrives as a string together with a list of possible angles for the unit
        /// named by mechUnitId.
        /// </summary>
        void UpdateCabinetSpeakerType(string mechUnitId, string value, IList<double> possibleAngles,
            string uniqueMechanicalId);

        /// <summary>
        /// Cabinet angles are addressed by acoustic unit id, while UpdateMechanicalUnitAngles uses
        /// a mechanical unit id.
        /// </summary>
        void UpdateCabinetAngles(string acousticUnitId, double value, string uniqueMechanicalId);

        void UpdateMechanicalUnitAngles(string mechUnitId, double value, string uniqueMechanicalId);

        List<MechanicalUnitModel> GetMechanicalUnits(string uniqueMechanicalId);

        List<AcousticUnitModel> GetAcousticUnits(string uniqueMechanicalId);

        List<AcousticUnitModel> GetAcousticUnitsClone(string uniqueMechanicalId);

        /// <summary>
        /// Keyed by system group id instead of a mechanical id, so it spans a whole system group.
        /// </summary>
        List<AcousticUnitModel> GetAcousticUnitsUnderSystemGroup(string systemGroupId);

        List<AcousticUnitModel> GetAllUnits(string uniqueMechanicalId, string systemGroupArrayId);

        string UpdatePrimaryMechanicalUnitPosition(string hardwareId, string uniqueMechanicalId, int position);

        void UpdateOrientation(string acousticUnitId, string uniqueMechanicalId, int orientation);

        /// <summary>
        /// Suspended and GS arrays have separate add and remove pairs. Suspended removal takes only
        /// a count, while the GS variants also take ArrayInputs.
        /// </summary>
        void AddUnitsToSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs);

        void RemoveUnitsFromSuspendedArray(string uniqueMechanicalId, string systemGroupArrayId, int numberOfCabinetsRemoved);

        void AddUnitsToGSArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs, int newlyAddedCabinetCount);

        void RemoveUnitsFromGSArray(string uniqueMechanicalId, string systemGroupArrayId, ArrayInputs arrayInputs,
         int numberOfCabinetsRemoved);

        /// <summary>
        /// Besides the returned string, the isNewAddition out parameter reports whether an add
        /// happened rather than an update.
        /// </summary>
        string AddOrUpdateMechanicalUnit(string uniqueMechanicalId, string productId, string parentProductId, int position, out bool isNewAddition);

        /// <summary>
        /// Overloaded: this form takes a list of product ids, and a later form takes one parent
        /// product id.
        /// </summary>
        void RemoveMechanicalUnit(string uniqueMechanicalId, List<string> productIds);

        List<MechanicalUnitModel> GetUpdatableMechanicalUnits(string UniqueMechanicalId, string configuration);

        string GetParentProductId(string uniqueMechanicalId, string productId);

        string UpdateMechanicalUnitType(string uniqueMechanicalId, string parentProductId, string hardwareId);

        void RemoveMechanicalUnit(string uniqueMechanicalId, string parentProductId);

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
        /// Returns IEnumerable, so callers needing a count or indexing must materialize it.
        /// </summary>
        IEnumerable<string> GetExistingUniqueAcousticUnits(string uniqueMechanicalId);

        bool IsImperialUnitSelected();
    }
}
