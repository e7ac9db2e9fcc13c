/*
 * Supplies values for PDF output about one loudspeaker array and its system group, built on the
 * array-info base class whose Initialize, Execute and _data it reuses. Initialize must run first.
 * It clears earlier state and lets the base load the array. It then lists every array in the
 * system group and maps each array's generated id to a system type name taken from its first
 * relative-acoustics entry. The later getters read _data, either directly or through Execute, and
 * GetSystemTypeByArrayId looks up that map. Several message getters return empty values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Infrastructure.Interfaces;
using PredictionDTO.ArrayTemplate;
using PredictionSystems.Interfaces;
using VenueSynthesisDataAccess.Acoustics.Loudspeakers;
using VenueSynthesisDataAccess.Interfaces.Acoustics;
using VenueSynthesisDataAccess.Interfaces.AppData;

using Utilities;

namespace VenueSynthesisDataAccess.Acoustics
{
    public class PDFGeneratorDataAccess : ArraysInfoDataAccess, IPDFGeneratorDataAccess, IArraysInfoDataAccess
    {
        /// <summary>
        /// Keyed by GeneratedLoudSpeakerId, filled by Initialize and emptied by Uninitialize.
        /// Dictionary.Add throws on a key that is already present.
        /// </summary>
        private Dictionary<string, string> MELDAVELArrayIdSystemTypeMap { get; set; } = new Dictionary<string, string>();

        public PDFGeneratorDataAccess(IPredictionData predictionData,
                                        IPredictionAccousticsAPIs predictionAcousticsAPI,
                                        ILoudspeakersDataAccess loudspeakersDataAccess,
                                        IProjectSettingsDataAccess projectSettingsDataAccess) : base(predictionData, predictionAcousticsAPI, loudspeakersDataAccess, projectSettingsDataAccess)
        {
        }

        /// <summary>
        /// Declared with new, so it hides the base Initialize rather than overriding it. A call
        /// through a base-class reference runs only the base version and builds no map.
        /// </summary>
        public new bool Initialize(string uniqueMechanicalId, string systemGroupArrayId)
        {
            // Emptying the map first keeps a repeat call from meeting keys left by an earlier
            // array.
            Uninitialize();

            if (base.Initialize(uniqueMechanicalId, systemGroupArrayId))
            {
                // Materialized as a list so it can be walked with ForEach and handed out by
                // GetAllSystemGroupArrays.
                _data.AllArraysInSystemGroup = _loudspeakerDataAccess.GetArraysInGroup(_data.SystemGroup.SystemGroupId).ToList();

                _data.AllArraysInSystemGroup.ForEach(item =>
                {
                    // Uses the first relative-acoustics entry of each array; an array with none
                    // is left out of the map.
                    var firstRelativeAcoustics = _loudspeakerDataAccess.GetUnitsRelativeAcoustics(item.UniqueMechanicalId).FirstOrDefault();
                    if (firstRelativeAcoustics == null)
                    {
                        return;
                    }
                    string relativeAcousticsType = firstRelativeAcoustics.Type;
                    // The stored value is the name the acoustics API returns for the Type of that
                    // first entry.
                    MELDAVELArrayIdSystemTypeMap.Add(item.GeneratedLoudSpeakerId, _predictionAcousticsAPI.GetArrayNamebyId(relativeAcousticsType));
                });

                return true;
            }

            // When the base load fails, the map stays empty because of the Uninitialize call
            // above.
            return false;
        }

        /// <summary>
        /// Empties this class's map before the base state is released. It also hides the base
        /// method rather than overriding it.
        /// </summary>
        public new void Uninitialize()
        {
            MELDAVELArrayIdSystemTypeMap.Clear();
            base.Uninitialize();
        }

        public float GetArrayElevationToBottom()
            => Execute(data => Convert.ToSingle(data.SystemGroupArrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerBottomPosZ));

        public float GetArrayHighestPointElevation()
            => Execute(data => Convert.ToSingle(data.SystemGroupArrays.LoudSpeakerLayout.LoudSpeakerAbsolutePosition.LoudSpeakerTopPosZ));

        /// <summary>
        /// Takes the VAngle of the first speaker in the list and passes it through TruncateValue.
        /// Returns 0 when the list is null or empty.
        /// </summary>
        public double GetTopBoxSightAngle()
        {
            double sightAngle = 0;
            var speakers = GetSpeakers();
            if (speakers != null && speakers.Any())
            {
                sightAngle = speakers.First().VAngle.TruncateValue();
            }
            return sightAngle;
        }

        /// <summary>
        /// Works like GetTopBoxSightAngle but takes the last speaker in the list.
        /// </summary>
        public double GetBottomBoxSightAngle()
        {
            double sightAngle = 0;
            var speakers = GetSpeakers();
            if (speakers != null && speakers.Any())
            {
                sightAngle = speakers.Last().VAngle.TruncateValue();
            }
            return sightAngle;
        }

        public string GetArrayId()
            => _data.SystemGroupArrays.GeneratedLoudSpeakerId;

        public List<LoudSpeakerDTO> GetAllSystemGroupArrays()
        {
            return _data.AllArraysInSystemGroup;
        }

        #region Not implementerd
        
        public string GetErrorMessage() => string.Empty;

        public string GetInvalidCGMessage() => string.Empty;

        public string GetLoadError() => string.Empty;

        public string GetLoadMessage() => string.Empty;

        public string GetMessage() => string.Empty;

        public List<string> GetStabilityMessage() => new List<string>();
        #endregion

        /// <summary>
        /// This method is for getting Coverage Angle
        /// </summary>
        public string GetCoverageAngle()
        {
            return _data.SystemGroup.CoverageAngle.ToString();
        }

        public string GetNumContainers()
        {
            return _data.SystemGroup.NoOfLoudSpeakers.ToString();
        }

        public string GetNumSubsPerContainer()
        {
            return _data.SystemGroupArrays.NoOfCabinets.ToString();
        }

        public string GetSubwooferArrayLength()
        {
            return GetMeldavelArrayLength();
        }

        public bool IsHorizontalOrientation()
        {
            // Convert.ToBoolean gives true for any nonzero numeric Orientation and false for zero.
            return System.Convert.ToBoolean(_data.SystemGroupArrays.Orientation);
        }

        public bool IsSpacingCtoC()
        {
            // Always reports center-to-center spacing, whatever the array data holds.
            return true;
        }

        public string GetSystemTypeByArrayId(string generatedLoudSpeakerId)
        {
            string systemType = string.Empty;
            // TryGetValue sets systemType to null when the id is not in the map, so an unknown id
            // returns null rather than the empty string. A null id throws ArgumentNullException.
            MELDAVELArrayIdSystemTypeMap.TryGetValue(generatedLoudSpeakerId, out systemType);

            return systemType;
        }

        private List<PredictionDTO.AcousticsDTO.UnitsRelativeAcoustics> GetSpeakers()
            => Execute(data => data.Speakers);

        public string GetPickPoint()
            => Execute(data => data.ArrayStatistics.AngleLabelsForRiggingString);

        public string GetPullBack()
            => _data.ArrayFrameOptions.PullbackFrame;
    }
}
