/*
 * Keeps probe receivers per system group array ID in the shared ProbesData dictionary, and lets
 * callers add, enable, update, remove and read them. AddProbe stores a new entry for an unknown
 * array and otherwise merges in missing receivers. EnableProbe, UpdateProbe and RemoveProbe touch
 * only arrays and receivers already stored, and skip unknown ones. Clearing an array leaves one
 * disabled "rec_avg" receiver, which GetAverageProbe later looks up. Audience height changes shift
 * receiver ImpZ according to the venue's listening height type for each receiver's plane.
 */
using PredictionDTO.AcousticsDTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Utilities;
using VenueSynthesisData;
using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using VenueSynthesisDataAccess.Interfaces.Venue;

namespace VenueSynthesisDataAccess.Acoustics2D
{
    public class ProbesDataAccess : IProbesDataAccess
    {
        #region Private Member
        /// <summary>
        /// Shared store whose ProbesData dictionary every method reads or changes.
        /// </summary>
        private readonly IAcoustic2dData _acoustic2DData;
        /// <summary>
        /// Used only to learn whether a receiver's plane is seated or standing.
        /// </summary>
        private readonly IVSVenueDataAccess _venueDataAccess;
        #endregion

        #region Constructor
        public ProbesDataAccess(IVSVenueDataAccess venueDataAccess, IAcoustic2dData acoustic2DData)
        {
            _venueDataAccess = venueDataAccess;
            _acoustic2DData = acoustic2DData;
        }
        #endregion

        #region Public methods

        public void ClearProbesData()
        {
            // Drops every array's entry, average receivers included, unlike
            // RemoveAllProbesOnArray.
            _acoustic2DData.ProbesData.Clear();
        }
        public void AddProbe(MarkersDTO probesDTO)
        {
            if (!_acoustic2DData.ProbesData.TryGetValue(probesDTO.SystemGroupArrayID, out var linkedProbes))
            {
                //probe added in new array.  add new probes 
                _acoustic2DData.ProbesData[probesDTO.SystemGroupArrayID] = probesDTO;
            }
            else
            {
                //Probe added in speaker already added in another array, add receivers only(if does not exist)
                foreach (var markersDTO in probesDTO.Receivers)
                {
                    // Duplicates are judged by Receiver's own equality, not by ID as EnableProbe
                    // and UpdateProbe match.
                    if (!linkedProbes.Receivers.Contains(markersDTO))
                    {
                        linkedProbes.Receivers.Add(markersDTO);
                    }
                }
            }
        }

        public void EnableProbe(MarkersDTO probesDTO)
        {
            if (!_acoustic2DData.ProbesData.TryGetValue(probesDTO.SystemGroupArrayID, out var linkedProbes))
                return;
            foreach (var markersDTO in probesDTO.Receivers)
            {
                // Matches by ID and copies only IsEnabled; incoming receivers not already stored
                // are ignored, never added.
                var receivers = linkedProbes.Receivers.Find(x => x.ID.Equals(markersDTO.ID));
                if (receivers != null)
                    receivers.IsEnabled = markersDTO.IsEnabled;
            }
        }

        public void RemoveAllProbesOnArray(List<string> systemGroupArrayIds)
        {
            foreach (var systemGroupArrayId in systemGroupArrayIds)
            {
                if (!_acoustic2DData.ProbesData.TryGetValue(systemGroupArrayId, out var linkedProbes))
                    continue;
                // Each listed array ends with exactly one receiver, e.g. five receivers become a
                // count of 1; IDs without an entry are skipped.
                linkedProbes.Receivers.Clear();
                //Add average probe
                linkedProbes.Receivers.Add(new Receiver { ID = "rec_avg", IsEnabled = false });
            }
        }

        public HashSet<string> RemoveAllProbesOnPlane(IEnumerable<string> planeIds)
        {
            HashSet<string> listeningHeightIdRefs = new HashSet<string>();
            foreach (MarkersDTO probe in _acoustic2DData.ProbesData.Values)
            {
                // The result holds array IDs, not plane IDs: with planes {P1}, array A holding
                // receivers on P1 and P2 and array B only on P2, A loses one and the set is {A}.
                var removedCount = probe.Receivers.RemoveAll(x => planeIds.Contains(x.PlaneId));
                if (removedCount > 0)
                    listeningHeightIdRefs.Add(probe.SystemGroupArrayID);
            }
            return listeningHeightIdRefs;
        }

        public void RemoveProbe(MarkersDTO probesDTO)
        {
            if (!_acoustic2DData.ProbesData.TryGetValue(probesDTO.SystemGroupArrayID, out var linkedProbes))
                return;
            foreach (var markersDTO in probesDTO.Receivers)
            {
                // Removes the first stored receiver equal to each incoming one; absent ones are
                // ignored.
                linkedProbes.Receivers.Remove(markersDTO);
            }
        }
        public void UpdateProbe(MarkersDTO probesDTO)
        {
            if (!_acoustic2DData.ProbesData.TryGetValue(probesDTO.SystemGroupArrayID, out var linkedProbes))
                return;
            foreach (var receiver in probesDTO.Receivers)
            {
                // Matched by ID; copies plane, enabled flag and the four Imp values, leaving other
                // fields as they were.
                var linkedReceiver = linkedProbes.Receivers.Find(x => x.ID.Equals(receiver.ID));
                if (linkedReceiver != null)
                {
                    linkedReceiver.PlaneId = receiver.PlaneId;
                    linkedReceiver.IsEnabled = receiver.IsEnabled;

                    linkedReceiver.ImpR = receiver.ImpR;
                    linkedReceiver.ImpX = receiver.ImpX;
                    linkedReceiver.ImpY = receiver.ImpY;
                    linkedReceiver.ImpZ = receiver.ImpZ;
                }
            }
        }

        public MarkersDTO GetProbes(string systemGroupArrayId)
        {
            // An unknown ID still yields an empty DTO, never null, stamped with the requested ID.
            var returnvalue = new MarkersDTO();
            if (_acoustic2DData.ProbesData.TryGetValue(systemGroupArrayId, out var markersDTO))
            {
                returnvalue = (MarkersDTO)markersDTO.Clone();
            }
            returnvalue.SystemGroupArrayID = systemGroupArrayId;
            return returnvalue;
        }

        public List<MarkersDTO> GetProbes()
        {
            List<MarkersDTO> markersDtoList= new List<MarkersDTO>();
            foreach (var kvp in _acoustic2DData.ProbesData)
            {
                // One clone per stored entry.
                markersDtoList.Add((MarkersDTO)kvp.Value.Clone());
            }
            return markersDtoList;
        }

        public int GetProbesCount(string systemGroupArrayId)
        {
            var count = 0;
            if (_acoustic2DData.ProbesData.ContainsKey(systemGroupArrayId))
            {
                // The count includes the "rec_avg" receiver where one exists.
                count = _acoustic2DData.ProbesData[systemGroupArrayId].Receivers.Count;

            }
            return count;
        }

        public void AddProbes(List<MarkersDTO> probesData)
        {
            // An exception is logged and ends the loop: DTOs before the failing one stay added,
            // later ones are not processed.
            try
            {
                foreach (var markersDTO in probesData)
                {
                    AddProbe(markersDTO);
                }
            }
            catch (Exception ex)
            {
                PredictionLogger.Error(ex, $"Exception in {MethodBase.GetCurrentMethod()?.Name}");
            }
        }

        public MarkersDTO GetAverageProbe(string systemGroupArrayId)
        {
            var markersDto = new MarkersDTO();
            if (_acoustic2DData.ProbesData.TryGetValue(systemGroupArrayId, out var probe))
            {
                markersDto.SystemGroupArrayID = systemGroupArrayId;
                // Puts the stored receiver object itself in the result; if no "rec_avg" exists,
                // Find adds a null element. An unknown array gets no ID and no receivers.
                markersDto.Receivers.Add(probe.Receivers.Find(x => x.ID == "rec_avg"));
            }
            return markersDto;
        }


        public void UpdateProbesOnAudiencePlanes(double sittingHeightDelta, double standingHeightDelta)
        {
            foreach (var probe in _acoustic2DData.ProbesData.Values)
            {
                // Receivers without a plane are left alone.
                var linkedReceivers = probe.Receivers.Where(x => !string.IsNullOrEmpty(x.PlaneId));
                foreach (var receiver in linkedReceivers)
                {
                    // Deltas are added, not assigned: a seated receiver at ImpZ 1.2 with delta 0.1
                    // becomes 1.3, and a second call adds again. Any other height type is
                    // unchanged.
                    switch (_venueDataAccess.GetListeningHeightType(receiver.PlaneId))
                    {
                        case "Seated":
                            receiver.ImpZ += sittingHeightDelta;
                            break;
                        case "Standing":
                            receiver.ImpZ += standingHeightDelta;
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
