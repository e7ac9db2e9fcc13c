/*
 * Tests SignallingEvents' initial gate states and disposal, and that LoadArraysNotifier notifies a
 * watcher only once all its arrays are removed.
 */
using Infrastructure;
using Infrastructure.Events;
using Infrastructure.Interfaces;
using Xunit;

namespace PredictionTests.Infrastructure;

public class SignallingEventsTests
{
    [Fact]
    public void FrontEndGates_StartClosedAndTheOthersOpen()
    {
        using var events = new SignallingEvents();

        // WaitOne(0) returns at once; true means the gate is already set.
        Assert.All(new[] { events.RemoveProbesSignal, events.InitializeAcousticSignal, events.GcfSnapshotSignal, events.ActiveTabSignal, events.FeSignalRRegistered, events.IsFeReady },
            gate => Assert.True(gate.WaitOne(0)));
        Assert.False(events.FeSignalRConnected.WaitOne(0));
        Assert.False(events.IsThemeInitialized.WaitOne(0));
    }

    [Fact]
    public void Dispose_ClosesEveryGateForGood()
    {
        var events = new SignallingEvents();
        events.Dispose();

        // After Dispose any wait throws instead of blocking.
        Assert.Throws<ObjectDisposedException>(() => events.IsFeReady.WaitOne(0));
    }
}

public class LoadArraysNotifierTests : IArrayLoaderWatcher
{
    private readonly List<string> _notified = new();

    /// <summary>
    /// The test class is its own watcher and records each request id it is told.
    /// </summary>
    public void Notify(string requestId) => _notified.Add(requestId);

    [Fact]
    public void WatcherOfTwoArrays_IsNotifiedWhenTheLastOneLoads()
    {
        var notifier = new LoadArraysNotifier();
        notifier.Add(new List<string> { "a", "b" });
        notifier.NotifyWhenReady("spl", new LoadArrayWatcher { Sender = this, SystemGroupArrayIds = new List<string> { "a", "b" } });

        // Removing only "a" leaves "b" pending, so no notice yet.
        notifier.Remove(new List<string> { "a" });
        Assert.Empty(_notified);
        notifier.Remove(new List<string> { "b" });

        Assert.Equal(new[] { "spl" }, _notified);
    }
}
