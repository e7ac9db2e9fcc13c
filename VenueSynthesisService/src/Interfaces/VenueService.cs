/*
 * Passes venue lifecycle calls through to the venue data access: building a venue from ThreeJs
 * data and tree-view items, clearing it, checking whether it is empty, reading its tree and the
 * next block index. Building is the only step that adds logic here.
 */
using PredictionDTO.GCFThreeJS;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace VenueSynthesisService.Interfaces;

public class VenueService : IVenueService
{
    private readonly IVSVenueDataAccess _venueData;

    public VenueService(IVSVenueDataAccess venueData)
    {
        _venueData = venueData;
    }

    public ThreeJs GetThreeJsDataFromVenue()
    {
        return _venueData.GetThreeJsDataFromVenue();
    }

    public bool IsEmptyVenue()
    {
        return _venueData.IsEmptyVenue();
    }

    /// <summary>
    /// After storing the venue, registers the ids of planes whose IsDegenarate equals 1. Planes
    /// with any other value are not registered.
    /// </summary>
    public void CreateVenue(ThreeJs threeJs,
        Dictionary<string, LinkedList<PredictionDTO.Venue.TreeViewItem>> venueTreeViewItemsRepository)
    {
        _venueData.CreateVenue(threeJs,
            venueTreeViewItemsRepository);

        _venueData.AddDegeneratedPlaneIds(
            threeJs.PlaneDataCollection.Values.Where(x => x.IsDegenarate == 1).Select(y => y.Id));
    }

    /// <summary>
    /// Performs exactly the same work as CreateVenue, including registering degenerate planes.
    /// </summary>
    public void CreateVenueTransaction(ThreeJs threeJs,
        Dictionary<string, LinkedList<PredictionDTO.Venue.TreeViewItem>> venueTreeViewItemsRepository)
    {
        CreateVenue(threeJs, venueTreeViewItemsRepository);
    }

    public void ClearVenue()
    {
        _venueData.ClearVenue();
    }

    public Dictionary<string, LinkedList<PredictionDTO.Venue.TreeViewItem>> GetTreeViewItemsRepository()
    {
        return _venueData.GetTreeViewItemsRepository();
    }

    public int GetNextBlockIndex()
    {
        return _venueData.GetNextBlockIndex();
    }
}
