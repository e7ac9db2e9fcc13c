using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// ICircuitGroupService
    /// </summary>
    public interface ICircuitGroupService
    {
        /// <summary>
        /// Adds the transaction.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array id.</param>
        /// <param name="cabinetIds">The cabinet ids.</param>
        List<string> AddTransaction(string systemGroupArrayId, List<string> cabinetIds);

        /// <summary>
        /// Removes the transaction.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array id.</param>
        /// <param name="cabinetIds">The cabinet ids.</param>
        /// <returns></returns>
        List<string> RemoveTransaction(string systemGroupArrayId, List<string> cabinetIds);

        /// <summary>
        /// Updates the cg group in units relative.
        /// </summary>
        /// <param name="uniqueMechanicalId">The speaker information identifier.</param>
        void UpdateCGGroupInUnitsRelative(string uniqueMechanicalId);

        /// <summary>
        /// Gets the circuit information for galnelix component
        /// </summary>
        /// <param name="systemGroupArrayId"></param>
        /// <param name="uniqueMechanicalId"></param>
        /// <param name="isGroundStack"></param>
        /// <param name="circuits"></param>
        bool GetCircuitInfoForGalnelix(string systemGroupArrayId, string uniqueMechanicalId, bool isGroundStack, out List<CircuitInfo> circuits);
    }
}
