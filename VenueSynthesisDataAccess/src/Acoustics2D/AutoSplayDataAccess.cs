using VenueSynthesisDataAccess.Interfaces.Acoustics2D;
using PredictionDTO.AcousticsDTO;
using System.Collections.Generic;
using VenueSynthesisData;
using System;
using Utilities;
using VenueSynthesisDataAccess.Interfaces.Venue;
using System.Linq;
using System.Reflection;

namespace VenueSynthesisDataAccess.Acoustics2D
{
    public class AutoSplayDataAccess : IAutoSplayDataAccess
    {
        #region private fields

        private readonly IAcoustic2dData _acoustic2DData;
        private readonly IVSVenueDataAccess _venueDataDataAccess;

        public AutoSplayDataAccess(IVSVenueDataAccess venueDataAccess, IAcoustic2dData acoustic2DData)
        {
            _venueDataDataAccess = venueDataAccess;
            _acoustic2DData = acoustic2DData;
        }

        private const string AutoSplayStartPoint = "auto_splay_sp";
        private const string AutoSplayEndPoint = "auto_splay_ep";

        #endregion

        #region Public Methods
        
        public void ClearAutoSplayData()
        {
            _acoustic2DData.AutoSplayPoints.Clear();
        }

        /// <summary>
        /// Merges markers per array: the first DTO for an array is stored as given (not copied), so
        /// later merges change the caller's object and its Receivers list.
        /// </summary>
        public void AddAutoSplayPoint(MarkersDTO autoSplayDTO)
        {
            var key = autoSplayDTO.SystemGroupArrayID;
            // Check if we already have record
            if (!_acoustic2DData.AutoSplayPoints.TryGetValue(key, out MarkersDTO data))
            {
                _acoustic2DData.AutoSplayPoints[autoSplayDTO.SystemGroupArrayID] = autoSplayDTO;
                return;
            }

            // Do not include markers that are already stored
            foreach (var receiver in autoSplayDTO.Receivers)
            {
                if (!data.Receivers.Contains(receiver))
                {
                    data.Receivers.Add(receiver);
                }
            }
        }

        /// <summary>
        /// A failure part way through is logged and swallowed; DTOs before the failing one stay
        /// added, the rest are dropped.
        /// </summary>
        public void AddAutoSplayPoints(List<MarkersDTO> autoSplayDTO)
        {
            try
            {
                foreach (var dto in autoSplayDTO)
                {
                    AddAutoSplayPoint(dto);
                }
            }
            catch (Exception exc)
            {
                PredictionLogger.Error(exc, "Exception in " + MethodBase.GetCurrentMethod()?.Name);
            }
        }

        /// <summary>
        /// Unknown arrays are ignored; receivers not present are also ignored.
        /// </summary>
        public void RemoveAutoSplayPoint(MarkersDTO autoSplayDTO)
        {
            if (!_acoustic2DData.AutoSplayPoints.TryGetValue(autoSplayDTO.SystemGroupArrayID, out MarkersDTO data)) 
                return;

            foreach (var receiver in autoSplayDTO.Receivers)
            {
                data.Receivers.Remove(receiver);
            }
        }

        /// <summary>
        /// Matches receivers by ID only and copies enable state, plane and impact coordinates;
        /// receivers with no stored match are skipped, never added. Every receiver must be a
        /// ReceiverACE or the cast throws.
        /// </summary>
        public void UpdateAutoSplayPoint(MarkersDTO autoSplayDTO)
        {
            if (!_acoustic2DData.AutoSplayPoints.TryGetValue(autoSplayDTO.SystemGroupArrayID, out MarkersDTO data)) return;

            foreach (var receiver in autoSplayDTO.Receivers)
            {
                var storedReceiver = data.Receivers.Find(x => x.ID.Equals(receiver.ID));

                if (storedReceiver == null) continue;

                storedReceiver.IsEnabled = receiver.IsEnabled;
                storedReceiver.PlaneId   = receiver.PlaneId;
                storedReceiver.ImpR      = receiver.ImpR;
                storedReceiver.ImpX = receiver.ImpX;
                storedReceiver.ImpY = receiver.ImpY;
                storedReceiver.ImpZ = receiver.ImpZ;
            }
        }

        /// <summary>
        /// Returns a clone, or an empty DTO when the array has no markers, so callers never get
        /// null and cannot change the stored data through the result.
        /// </summary>
        public MarkersDTO GetAutoSplayPoints(string systemGroupArrayId)
        {
            var autoSplayDto = new MarkersDTO();

            if (_acoustic2DData.AutoSplayPoints.TryGetValue(systemGroupArrayId, out MarkersDTO data))
            {
                autoSplayDto = (MarkersDTO)data.Clone();
            }

            return autoSplayDto;
        }

        public List<MarkersDTO> GetAutoSplayPoints()
        {
            var autoSplayDTO = new List<MarkersDTO>();

            foreach (var autoSplayData in _acoustic2DData.AutoSplayPoints)
            {
                autoSplayDTO.Add((MarkersDTO)autoSplayData.Value.Clone());
            }

            return autoSplayDTO;
        }

        /// <summary>
        /// Flags an executable marker only when both the start and the end point exist; a missing
        /// point reads as 0 for R and Z.
        /// </summary>
        public AutoSplayMarkerModel GetAutoSplayMarker(string systemGroupArrayId)
        {
            var sp = GetAutoSplayStartPoint(systemGroupArrayId);
            var ep = GetAutoSplayEndPoint(systemGroupArrayId);

            return sp != null || ep != null
                ? new AutoSplayMarkerModel
                {
                    StartPointR = sp != null ? (float)sp.ImpR : 0,
                    EndPointR = ep != null ? (float)ep.ImpR : 0,
                    StartPointZ = sp != null ? (float)sp.ImpZ : 0,
                    EndPointZ = ep != null ? (float)ep.ImpZ : 0,
                    CanExecute = sp != null && ep != null
                }
                : new AutoSplayMarkerModel();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The start and end points are receivers with the fixed IDs above; the first match wins if
        /// several share an ID.
        /// </summary>
        private Receiver GetAutoSplayStartPoint(string systemGroupArrayId)
        {
            Receiver receivers = null;
            if (_acoustic2DData.AutoSplayPoints.TryGetValue(systemGroupArrayId, out MarkersDTO data))
            {
                receivers = data.Receivers.FirstOrDefault(x => x.ID == AutoSplayStartPoint);
            }
            return receivers;
        }

        private Receiver GetAutoSplayEndPoint(string systemGroupArrayId)
        {
            Receiver receivers = null;
            if (_acoustic2DData.AutoSplayPoints.TryGetValue(systemGroupArrayId, out MarkersDTO data))
            {
                receivers = data.Receivers.FirstOrDefault(x => x.ID == AutoSplayEndPoint);
            }
            return receivers;
        }

        public void RemoveAutoSplayPointsOnArray(List<string> systemGroupArrayIds)
        {
            foreach (var id in systemGroupArrayIds)
            {
                _acoustic2DData.AutoSplayPoints.Remove(id, out _);
            }
        }

        /// <summary>
        /// Drops receivers on the given planes but keeps each array entry, even if its list becomes
        /// empty.
        /// </summary>
        public void RemoveAutoSplayPointsOnPlane(IEnumerable<string> planeIds)
        {
            foreach (var point in _acoustic2DData.AutoSplayPoints.Values)
            {
                point.Receivers.RemoveAll(x => planeIds.Contains(x.PlaneId));
            }
        }

        /// <summary>
        /// Shifts stored heights by the deltas, e.g. ImpZ 1.2 with a seated delta of -0.1 becomes
        /// 1.1. Receivers without a plane, or on planes of any other height type, are left alone.
        /// Calling twice applies the delta twice.
        /// </summary>
        public void UpdateAutoSplayPointsOnAudiencePlanes(double sittingHeightDelta, double standingHeightDelta)
        {
            foreach (var autoSplay in _acoustic2DData.AutoSplayPoints.Values)
            {
                var receivers = autoSplay.Receivers.Where(x => !string.IsNullOrEmpty(x.PlaneId));
                foreach (var receiver in receivers)
                {
                    switch (_venueDataDataAccess.GetListeningHeightType(receiver.PlaneId))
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
