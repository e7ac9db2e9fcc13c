using System.Threading;

namespace Infrastructure.Interfaces
{
    /// <summary>
    /// Contains all the manual reset event objects needed for proper signalling
    /// </summary>

    public interface ISignallingEvents
    {
        /// <summary>
        /// Manual reset events stay signalled until reset, so every waiter is released once Set is
        /// called.
        /// </summary>
        ManualResetEvent RemoveProbesSignal { get; set; }
        ManualResetEvent InitializeAcousticSignal { get; set; }
        ManualResetEvent GcfSnapshotSignal { get; set; }
        ManualResetEvent ActiveTabSignal { get; set; }
        ManualResetEvent FeSignalRRegistered { get; set; }
        ManualResetEvent IsFeReady { get; set; }
        ManualResetEvent FeSignalRConnected { get; set; }
        ManualResetEvent IsThemeInitialized { get; set; }
    }
}
