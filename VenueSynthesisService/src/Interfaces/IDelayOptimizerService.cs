using PredictionDTO.AcousticsDTO;
using PredictionDTO.RequestsDTO;
using System.Collections.Generic;

namespace VenueSynthesisService.Interfaces
{
    /// <summary>
    /// IDelayOptimizerService
    /// </summary>
    public interface IDelayOptimizerService
    {
        /// <summary>
        /// Sets the delay optimizer.
        /// </summary>
        /// <param name="isDelayOptimizer">The is delay optimizer.</param>
        void SetDelayOptimizer(bool isDelayOptimizer);

        /// <summary>
        /// Updates the delay.
        /// </summary>
        /// <param name="delayRequest">The delay request.</param>
        void UpdateDelay(DelayOptimizerDelayModel delayRequest);

        /// <summary>
        /// Updates the lock delay.
        /// </summary>
        /// <param name="lockDelayRequest">The lock delay request.</param>
        /// <returns></returns>
        List<DelayOptimizerLockDelayModel> UpdateLockDelay(DelayOptimizerLockDelayModel lockDelayRequest);

        /// <summary>
        /// Determines whether [is delay optimizer planes exists].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is delay optimizer planes exists]; otherwise, <c>false</c>.
        /// </returns>
        bool IsDelayOptimizerPlanesExists();

        /// <summary>
        /// Applies the specified delays from ace.
        /// </summary>
        /// <param name="delaysFromAce">The delays from ace.</param>
        void Apply(List<DelayOptimizerDelay> delaysFromAce);

        /// <summary>
        /// Determines whether [is all arrays locked] [the specified systemGroupArrayIds].
        /// </summary>
        /// <param name="systemGroupArrayIds">The system group array ids.</param>
        /// <returns>
        ///   <c>true</c> if [is all arrays locked] [the specified systemGroupArrayIds]; otherwise, <c>false</c>.
        /// </returns>
        bool IsAllArraysLocked(List<string> systemGroupArrayIds);

        /// <summary>
        /// Gets the system group array ids to optimize.
        /// </summary>
        /// <returns></returns>
        DelayOptimizerInput GetSystemGroupArrayIdsToOptimize(Dictionary<string, List<string>> systemGroupsAndArrayIds);
    }
}
