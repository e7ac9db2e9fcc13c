namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines methods for handling special geometry models
    /// </summary>
    public interface ISpecialGeometryHandler
    {
        /// <summary>
        /// Prepares and sends CreateSpecialGeometryDto to the PM via Azure Service Bus from MESpecialGeometryHandler.cs
        /// </summary>
        /// <param name="modelName">The filename of the special geometry model to import.</param>
        void CreateSpecialGeometry(string modelName);
        /// <summary>
        /// Prepares and sends updated array positions data from MESpecialGeometryHandler.cs to the PM via Azure Service Bus.
        /// This method PUTs updated array positions and orientation data for one or more imported special geometry models in the project.
        /// It's typically called after modifying positions/angles to synchronize changes with the Abstraction Layer (AL) before saving to .abs file.
        /// </summary>
        /// <param name="body">The serialized JSON string of ArraysPutDto containing updated positions data.</param>
        void UpdateSpecialGeometry(string body);
        /// <summary>
        /// Prepares and sends DeleteSpecialGeometryDto from MESpecialGeometryHandler.cs to the PM via Azure Service Bus.
        /// This method DELETEs an imported special geometry model (e.g., 3D venue like a stage from file) from the project based on its AssetID.
        /// It's typically called when the user removes the model from the scene to synchronize removal with the Abstraction Layer (AL) before saving to .abs file.
        /// No response is returned to FE; completion is confirmed asynchronously via success/error logs.
        /// </summary>
        /// <param name="specialGeometryId">The unique AssetID of the special geometry model to delete.</param>
        void DeleteSpecialGeometry(string specialGeometryId);
        /// <summary>
        /// Prepares and sends files from MESpecialGeometryHandler.cs
        /// </summary>
        void SendSpecialGeometryVisualizationFiles();
    }
}
