using PredictionDTO.GCFThreeJS;
using PlaneType = Utilities.PredictionConstants.PlaneType;

namespace PredictionAdapter
{
    /// <summary>
    /// The contract of GcfFormatter, through which handlers and snapshots reach it.
    /// </summary>
    public interface IGcfFormatter
    {
        string ConvertToGcfFormat(ThreeJs threeJs, bool isGroupInfoRequired = false, Dictionary<string, Block> blocks = null);

        Dictionary<PlaneType, IEnumerable<Plane>> GetGCFPlanes(ThreeJsForAcosuticGcfSnapshot threeJs);
    }
}
