using PredictionDTO.ArrayTemplate;
using System.Collections.Generic;
namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling array system visualization mapping
    /// </summary>
    public interface IArrayVisualizationMapping
    {
        /// <summary>
        /// Retrieves the current array systems from the ArrayVisualizationMapping
        /// </summary>
        /// <returns>List of array systems used to fetch visualization files</returns>
        List<ArrayVisualizationSystem> GetArraySystems();
        /// <summary>
        /// Retrieves a specific array system from the ArrayVisualizationMapping
        /// </summary>
        /// <param name="arrayId">Array ID</param>
        /// <returns>Array system</returns>
        ArrayVisualizationSystem GetArraySystem(string arrayId);
        /// <summary>
        /// Retrieves the default array system from the ArrayVisualizationMapping
        /// </summary>
        /// <returns>Default array system</returns>
        ArrayVisualizationSystem GetDefaultArraySystem();
        /// <summary>
        /// Gets the default unit ID from the ArrayVisualizationMapping
        /// </summary>
        /// <param name="unitType">Type of the unit. Example: CA External</param>
        /// <returns>Default unit ID.</returns>
        string GetDefaultUnitID(string unitType);
    }
}
