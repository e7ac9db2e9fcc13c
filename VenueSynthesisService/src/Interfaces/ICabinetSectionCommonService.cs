using PredictionDTO.AcousticsDTO;
using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// ICabinetSectionCommonService
    /// </summary>
    public interface ICabinetSectionCommonService
    {
        /// <summary>
        /// Updates the cg group in units relative.
        /// </summary>
        /// <param name="uniqueMechanicalId">The speaker information identifier.</param>
        void UpdateCGGroupInUnitsRelative(string uniqueMechanicalId);

        /// <summary>
        /// Removes the specified speaker information identifier.
        /// </summary>
        /// <param name="uniqueMechanicalId">The speaker information identifier.</param>
        /// <param name="cabinetIds">The cabinet ids.</param>
        void Remove(string uniqueMechanicalId, List<string> cabinetIds);

        /// <summary>
        /// Gets the clone of the circuit group info
        /// </summary>
        /// <param name="circuitGroupInfos"></param>
        /// <returns></returns>
        List<AcousticUnitCircuitGroupModel> GetCloneOfCircuitGroupInfos(List<AcousticUnitCircuitGroupModel> circuitGroupInfos);

        /// <summary>
        /// Gets the gain for all the units.
        /// </summary>
        /// <param name="uniqueMechanicalId">The unique mechanical id.</param>
        /// <returns></returns>
        IDictionary<int, UnitRelativeModel> GetGainForUnits(string uniqueMechanicalId);

        /// <summary>
        /// Updates the cabinet gain.
        /// </summary>
        /// <param name="uniqueMechanicalId">The speaker information identifier.</param>
        /// <param name="positionAndGain">The position and gain.</param>
        void UpdateCabinetGain(string uniqueMechanicalId, IDictionary<int, UnitRelativeModel> positionAndGain);

        /// <summary>
        /// Gets the name of the identical speaker product.
        /// </summary>
        /// <param name="systemGroupArrayId">The system group array identifier.</param>
        /// <param name="productId">The product identifier.</param>
        /// <returns></returns>
        string GetIdenticalSpakerProductId(string systemGroupArrayId, string productId);

        /// <summary>
        /// Handle tColor Bar on GroupingChange
        /// </summary>
        /// <param name="uniqueMechanicalId"></param>
        void HandleColorBarOnGroupingChange(string uniqueMechanicalId);
    }
}
