using PredictionDTO.GCFThreeJS;
namespace PredictionMechanicalConfiguration
{
    /// <summary>
    /// Contract for turning a SketchUp file into shared Gcf geometry; callers should treat gcf as
    /// holding data only when the call returns true, and read error otherwise.
    /// </summary>
    public interface ISkpMechanical
    {
        /// <summary>
        /// Returns the GCF of a Sketchup file in prediction-dtos.
        /// </summary>
        /// <param name="filePath">The Sketchup file's path</param>
        /// <param name="gcf">Returns a valid object from prediction-dtos, if it succeds(returns true).</param>
        /// <param name="error">Returns a valid error string, if it fails(returns false).</param>
        bool GetGcfForSketchupFile(string filePath, out Gcf gcf, out string error);
    }
}
