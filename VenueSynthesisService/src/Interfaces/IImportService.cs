using Infrastructure;
using PredictionDTO.GCFThreeJS;

namespace VenueSynthesisService.Interfaces;

/// <summary>
/// Represents a service for importing venue data from a GCF venue file.
/// </summary>
public interface IImportService
{
    /// <summary>
    /// Imports the venue data from a GCF venue file.
    /// </summary>
    /// <param name="gcfEventArgs">The GCF event arguments containing the venue data.</param>
    /// <param name="importRequestData">The import request data.</param>
    /// <param name="threeJsWithDuplicateVertices">Duplicated planes.</param>
    /// <param name="gcfThreeJsPlaneIds">Threejs with gcf id and plane id mapping.</param>
    /// <returns>The imported ThreeJs object containing the venue data.</returns>
    ThreeJs ImportVenueTransaction(ACEDataStructure gcfEventArgs, ImportRequestData importRequestData, out ThreeJs threeJsWithDuplicateVertices, out Dictionary<string, string> gcfThreeJsPlaneIds);
}
