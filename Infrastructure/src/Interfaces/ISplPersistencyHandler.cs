/*
 * Declares parallel 3D and 2D SPL persistence operations: set and reset flags, ask whether a
 * recalculation is needed, and send clear messages to the front end, plus one reset of all flags.
 */
namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Defines the contract for handling SPL persistence.
    /// </summary>
    public interface ISplPersistencyHandler
    {
        void Reset3dSplPersistentFlags();
        bool IsRecalculate3dSpl();
        void Set3dSplPersistenceFlagsAndSendClear3dSplToFE();
        void Set3dSplPersistentFlags();

        void Reset2dSplPersistentFlags();
        void SendClear2dSplToFEIfNeeded();
        void Clear2dSplCacheAndSendClear2dSplToFE();
        void SetAllSplPersistentFlagsToDefault();
        bool IsRecalculate2dSpl();
        void Set2dSplPersistentFlags();
    }
}
