using Infrastructure.Events;
using Xunit;

namespace PredictionTests.Infrastructure;

public class SignallingEventsTests
{
    [Fact]
    public void FrontEndGates_StartClosedAndTheOthersOpen()
    {
        using var events = new SignallingEvents();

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

        Assert.Throws<ObjectDisposedException>(() => events.IsFeReady.WaitOne(0));
    }
}
