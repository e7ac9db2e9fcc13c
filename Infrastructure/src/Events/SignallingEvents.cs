/*
 * Holds a set of ManualResetEvent gates that threads can wait on or open, and disposes them
 * together.
 */
using Infrastructure.Interfaces;
using System;
using System.Threading;

namespace Infrastructure.Events
{
    public class SignallingEvents : ISignallingEvents, IDisposable
    {
        /// <summary>
        /// Created signaled (true): WaitOne returns at once until some code calls Reset, and a Set
        /// reopens it for all waiters.
        /// </summary>
        public ManualResetEvent RemoveProbesSignal { get; set; } = new ManualResetEvent(true);
        public ManualResetEvent InitializeAcousticSignal { get; set; } = new ManualResetEvent(true);
        public ManualResetEvent GcfSnapshotSignal { get; set; } = new ManualResetEvent(true);
        public ManualResetEvent ActiveTabSignal { get; set; } = new ManualResetEvent(true);
        public ManualResetEvent FeSignalRRegistered { get; set; } = new ManualResetEvent(true);
        public ManualResetEvent IsFeReady { get; set; } = new ManualResetEvent(true);
        /// <summary>
        /// These two start unsignaled (false), so WaitOne blocks until Set is called.
        /// </summary>
        public ManualResetEvent FeSignalRConnected { get; set; } = new ManualResetEvent(false);
        public ManualResetEvent IsThemeInitialized { get; set; } = new ManualResetEvent(false);

        public void Dispose()
        {
            // Null checks guard each handle, since the public setters allow replacing one with
            // null.
            RemoveProbesSignal?.Dispose();
            InitializeAcousticSignal?.Dispose();
            GcfSnapshotSignal?.Dispose();
            ActiveTabSignal?.Dispose();
            FeSignalRRegistered?.Dispose();
            IsFeReady?.Dispose();
            FeSignalRConnected?.Dispose();
            IsThemeInitialized?.Dispose();
        }

        ~SignallingEvents() => Dispose();
    }
}
