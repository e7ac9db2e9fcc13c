/*
 * Checks RequestQueue's ordering rules on its static state: one request runs at a time, a newer
 * request of the same category replaces the waiting one, a request dequeued while waiting is
 * skipped, and dropped ids are refused until the queue is cleared.
 */
using Utilities;
using Xunit;

namespace PredictionTests.AceProcessor;

/// <summary>
/// Same collection as AceCommunicatorTests, so xUnit runs them one after another on the shared
/// static queue.
/// </summary>
[Collection("RequestQueue")]
public class RequestQueueTests
{
    private readonly List<string> _ran = new();

    /// <summary>
    /// Runs like a request sent to the engine: it stays at the head until dequeued.
    /// </summary>
    private QueueData Request(string category, string id) =>
        new(category, id, id, item => { _ran.Add((string)item); RequestQueue.SetState((string)item, ProcessingState.SentToEngine); });

    [Fact]
    public void NextRequest_WaitsUntilTheOneInFlightIsDequeued()
    {
        RequestQueue.ClearRequestQueue();
        RequestQueue.EnQueueRequest(Request("a", "A"));
        RequestQueue.EnQueueRequest(Request("b", "B"));
        // B waits while A is in flight.
        Assert.Equal(new[] { "A" }, _ran);

        RequestQueue.DequeAndProcessNextQueue("A");

        Assert.Equal(new[] { "A", "B" }, _ran);
    }

    [Fact]
    public void NewerRequestOfTheSameCategory_DropsTheWaitingOne()
    {
        RequestQueue.ClearRequestQueue();
        RequestQueue.EnQueueRequest(Request("a", "A"));
        // B and C share category "x"; C replaces B, so B never runs.
        RequestQueue.EnQueueRequest(Request("x", "B"));
        RequestQueue.EnQueueRequest(Request("x", "C"));

        RequestQueue.DequeAndProcessNextQueue("A");

        Assert.Equal(new[] { "A", "C" }, _ran);
    }

    [Fact]
    public void RequestDequeuedWhileWaiting_IsSkippedAndTheNextOneRuns()
    {
        RequestQueue.ClearRequestQueue();
        RequestQueue.EnQueueRequest(Request("a", "A"));
        RequestQueue.EnQueueRequest(Request("b", "B"));
        RequestQueue.EnQueueRequest(Request("c", "C"));

        // B leaves the queue before it runs, so finishing A starts C.
        RequestQueue.DequeAndProcessNextQueue("B");
        RequestQueue.DequeAndProcessNextQueue("A");

        Assert.Equal(new[] { "A", "C" }, _ran);
    }

    [Fact]
    public void DroppedRequests_AreBlacklistedUntilTheQueueIsCleared()
    {
        RequestQueue.ClearRequestQueue();
        RequestQueue.EnQueueRequest(Request("a", "A"));
        RequestQueue.DropAllPreviousRequest();
        RequestQueue.DequeAndProcessNextQueue("A");

        // After DropAllPreviousRequest, A is refused and SignalR messages are to be dropped;
        // ClearRequestQueue lifts both, so A runs a second time.
        Assert.False(RequestQueue.EnQueueRequest(Request("a", "A")));
        Assert.True(RequestQueue.ShouldDropSignalR());
        RequestQueue.ClearRequestQueue();
        Assert.True(RequestQueue.EnQueueRequest(Request("a", "A")));
        Assert.Equal(new[] { "A", "A" }, _ran);
    }
}
