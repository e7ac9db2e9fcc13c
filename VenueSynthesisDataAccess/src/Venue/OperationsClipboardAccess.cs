/*
 * Holds a clipboard of plane ids, block ids and a ThreeJs scene in shared venue data, with a cut
 * flag and separate copy counters for planes and groups. SetClipboard stores a new selection and
 * zeroes both counters. Paste code then asks for a name suffix and advances a counter. Each suffix
 * and counter method clears the cut flag when it finds it set, so whichever runs first after a cut
 * consumes it.
 */
using System.Collections.Generic;
using PredictionDTO.GCFThreeJS;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace VenueSynthesisDataAccess.Venue
{
    public class OperationsClipboardAccess : IOperationsClipboardAccess
    {
        private readonly IVenueData _venueData;

        public OperationsClipboardAccess(IVenueData venueData)
        {
            _venueData = venueData;
        }

        public List<string> GetPlaneIds() => _venueData.PlaneIds;

        public List<string> GetBlockIds() => _venueData.BlockIds;

        public ThreeJs GetThreeJs() => _venueData.ThreeJsClipboard;

        public bool GetCutState() => _venueData.IsCut;

        public void Clear()
        {
            // Clear empties the stored list objects in place, so any caller still holding them
            // sees them emptied; IsCut is left untouched.
            _venueData.PlaneIds.Clear();
            _venueData.ThreeJsClipboard = new ThreeJs();
            _venueData.BlockIds.Clear();
            _venueData.PlaneCopyCount = 0;
            _venueData.GroupCopyCount = 0;
        }

        public string GetPastedPlaneNameSuffix()
        {
            string suffix = "";
            if (_venueData.IsCut)
                _venueData.IsCut = false;
            else
            {
                suffix = " Copy";
                // With a counter of 0 the suffix is " Copy"; with 2 it is " Copy 2".
                if(_venueData.PlaneCopyCount > 0)
                {
                    suffix += " ";
                    suffix += _venueData.PlaneCopyCount.ToString();
                }
            }
            return suffix;
        }

        public string GetPastedGroupNameSuffix()
        {
            string suffix = string.Empty;
            if (_venueData.IsCut)
                _venueData.IsCut = false;
            else
            {
                suffix = " Copy";
                if(_venueData.GroupCopyCount > 0)
                {
                    suffix += " ";
                    suffix += _venueData.GroupCopyCount.ToString();
                }
            }
            return suffix;
        }

        public void SetClipboard(List<string> planeIds, List<string> blockIds, ThreeJs threeJs, bool isCut)
        {
            // IsCut survives the Clear call below, so setting it first is safe; the new lists are
            // then stored by reference.
            _venueData.IsCut = isCut;
            Clear();
            _venueData.PlaneIds = planeIds;
            _venueData.ThreeJsClipboard = threeJs;
            _venueData.BlockIds = blockIds;
        }

        public void UpdatePlaneNameCounter()
        {
            // After a cut this only clears the flag, so the first paste of a cut leaves the
            // counter at 0.
            if (_venueData.IsCut)
                _venueData.IsCut = false;
            else
                ++_venueData.PlaneCopyCount;
        }

        public void UpdateGroupNameCounter()
        {
            if (_venueData.IsCut)
                _venueData.IsCut = false;
            else
                ++_venueData.GroupCopyCount;
        }
    }
}
