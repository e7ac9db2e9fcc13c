using PredictionDTO.GCFThreeJS;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// Interface for Special Geometry service class
    /// </summary>
    public interface ISpecialGeometryService
    {
        /// <summary>
        /// Create spl obj
        /// </summary>
        /// <param name="modelName"></param>
        /// <returns></returns>
        SpecialGeometryResponse CreateSpecialGeometryTrasaction(string modelName);

        /// <summary>
        /// Update spl obj
        /// </summary>
        /// <param name="specialGeometry"></param>
        void UpdateSpecialGeometryTrasaction(SpecialGeometry specialGeometry);

        /// <summary>
        /// Delete spl obj
        /// </summary>
        /// <param name="specialGeometryId"></param>
        void DeleteSpecialGeometryTrasaction(string specialGeometryId);

        /// <summary>
        /// Get spl obj
        /// </summary>
        /// <param name="specialGeometryId"></param>
        /// <returns></returns>
        SpecialGeometry GetSpecialGeometry(string specialGeometryId);

        /// <summary>
        /// Cycle reflective property for spat data
        /// </summary>
        /// <param name="assetIds"></param>
        /// <param name="propertyKey"></param>
        /// <param name="propertyValue"></param>
        void UpdateSpatPropertyTransaction(List<string> assetIds, string propertyKey, string propertyValue);

        /// <summary>
        /// Sets the hidden state from the flag without going through a transaction.
        /// </summary>
        void HideSpecialGeometry(string specialGeometryId, bool value);
    }
}
