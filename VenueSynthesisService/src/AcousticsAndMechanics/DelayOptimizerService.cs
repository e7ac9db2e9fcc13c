/*
 * Connects delay-optimizer requests to loudspeaker properties. Delays from the optimizer engine
 * become per-array update requests, which are handed as strings to the loudspeaker position
 * property service; that service also handles lock-delay changes and reports the arrays it
 * affected. Other members read lock state through the array systems service, check the venue data
 * for visible audience planes, and flip a process-wide optimizer flag. The optimizer input is
 * built by listing every array and pairing linked arrays in inside-out system groups.
 */
using PredictionDTO.AcousticsDTO;
using PredictionDTO.RequestsDTO;
using VenueSynthesisDataAccess.Interfaces.Venue;
using VenueSynthesisService.Interfaces;

namespace VenueSynthesisService.AcousticsAndMechanics
{
    /// <summary>
    ///  This class implements the IDelayOptimizerService interface to provide several methods for managing delay and lock delay changes.
    /// </summary>
    public class DelayOptimizerService : IDelayOptimizerService
    {
        private readonly ILoudSpeakerPositionPropertyService _loudSpeakerPositionPropertyService;
        private readonly ILoudSpeakerRule _loudSpeakerRule;
        private readonly IArraySystemsService _arraySystemsService;
        private readonly IVSVenueDataAccess _venueDataAccess;

        public DelayOptimizerService(
            ILoudSpeakerPositionPropertyService loudSpeakerPositionPropertyService,
            ILoudSpeakerRule loudSpeakerRule,
            IArraySystemsService arraySystemsService,
            IVSVenueDataAccess venueData)
        {
            _loudSpeakerPositionPropertyService = loudSpeakerPositionPropertyService;
            _loudSpeakerRule = loudSpeakerRule;
            _arraySystemsService = arraySystemsService;
            _venueDataAccess = venueData;
        }

        /// <summary>
        /// Each incoming PreDelay goes through UpdateDelay one array at a time, in list order; an
        /// empty list changes nothing.
        /// </summary>
        public void Apply(List<DelayOptimizerDelay> delaysFromAce)
        {
            foreach (var delay in delaysFromAce)
            {
                UpdateDelay(new DelayOptimizerDelayModel()
                {
                    SystemGroupArrayId = delay.SystemGroupArrayId,
                    Delay = delay.PreDelay
                });
            }
        }

        /// <summary>
        /// Returns true for an empty list; otherwise it stops at the first array whose LockDelay is
        /// false, so later ids are never looked up.
        /// </summary>
        public bool IsAllArraysLocked(List<string> systemGroupArrayIds)
        {
            bool isAllArraysLocked = true;
            foreach (string systemGroupArrayId in systemGroupArrayIds)
            {
                if (!_arraySystemsService.GetLoudspeaker(systemGroupArrayId).LockDelay)
                {
                    isAllArraysLocked = false;
                    break;
                }
            }
            return isAllArraysLocked;
        }

        public bool IsDelayOptimizerPlanesExists()
        {
            return _venueDataAccess.IsVisibleAudiencePlaneExists();
        }

        public void SetDelayOptimizer(bool isDelayOptimizer)
        {
            // The flag lives on a static settings object, so the value is shared by every caller
            // rather than kept by this service instance.
            Infrastructure.AcousticStateSettings.IsDelayOptimizer = isDelayOptimizer;
        }

        public void UpdateDelay(DelayOptimizerDelayModel delayRequest)
        {
            var preDelayAsDecimal = delayRequest.Delay;
            // This method updates the pre-delay value of a specific system group array.
            _loudSpeakerPositionPropertyService
                .HandleDelayChange(delayRequest.SystemGroupArrayId, Convert.ToString(preDelayAsDecimal));
        }

        /// <summary>
        /// The response holds one entry for each id that HandleLockDelayChange returns, each with
        /// the requested lock state; the request's own id appears only if it is among them, and an
        /// empty result gives an empty list.
        /// </summary>
        public List<DelayOptimizerLockDelayModel> UpdateLockDelay(DelayOptimizerLockDelayModel lockDelayRequest)
        {
            List<DelayOptimizerLockDelayModel> lockDelayResponse = new List<DelayOptimizerLockDelayModel>();
            var isDelayLocked = lockDelayRequest.IsDelayLocked;

            var inverseArrayIds = _loudSpeakerPositionPropertyService
                 .HandleLockDelayChange(lockDelayRequest.SystemGroupArrayId, Convert.ToString(isDelayLocked));
            inverseArrayIds.ForEach(x =>
            {
                lockDelayResponse.Add(new DelayOptimizerLockDelayModel()
                {
                    SystemGroupArrayId = x,
                    IsDelayLocked = isDelayLocked
                });
            });
            return lockDelayResponse;
        }

        public DelayOptimizerInput GetSystemGroupArrayIdsToOptimize(Dictionary<string, List<string>> systemGroupsAndArrayIds)
        {
            var delayOptimizerInput = new DelayOptimizerInput();
            foreach (var item in systemGroupsAndArrayIds)
            {
                var systemGroupId = item.Key;
                // Every array of every group is listed for optimization, whether or not the group
                // is inside-out.
                delayOptimizerInput.SystemGroupArrayIds.AddRange(item.Value);
                if (_loudSpeakerRule.IsInsideOut(systemGroupId))
                {
                    foreach (var arrayId in item.Value)
                    {
                        // Skipping arrays already stored as a value records each linked pair once:
                        // for arrays A and B linked to each other, A adds A to B, and B is then
                        // skipped because it is already a value. Arrays with no linked id stay out
                        // of the map.
                        if (!delayOptimizerInput.InsideOutSystemGroupArrayIds.ContainsValue(arrayId))
                        {
                            var linkedArrayId = _loudSpeakerRule.GetLinkedArrayId(arrayId);
                            if (!string.IsNullOrEmpty(linkedArrayId))
                            {
                                delayOptimizerInput.InsideOutSystemGroupArrayIds.Add(arrayId, linkedArrayId);
                            }
                        }
                    }
                }
            }
            return delayOptimizerInput;
        }
    }
}
