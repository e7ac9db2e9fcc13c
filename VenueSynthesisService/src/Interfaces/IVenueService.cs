/*
 * Declares the venue contract: build it from ThreeJs data and a tree-view repository, read it
 * back, test or clear it, and issue block indices.
 */
using PredictionDTO;
using PredictionDTO.GCFThreeJS;
using PredictionDTO.Venue;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    public interface IVenueService
    {
        ThreeJs GetThreeJsDataFromVenue();

        bool IsEmptyVenue();

        void CreateVenueTransaction(ThreeJs threeJs, Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItemsRepository);

        void CreateVenue(ThreeJs threeJs, Dictionary<string, LinkedList<TreeViewItem>> venueTreeViewItemsRepository);

        void ClearVenue();

        /// <summary>
        /// Returns the same dictionary type that both create methods accept.
        /// </summary>
        Dictionary<string, LinkedList<TreeViewItem>> GetTreeViewItemsRepository();

        int GetNextBlockIndex();
    }
}
