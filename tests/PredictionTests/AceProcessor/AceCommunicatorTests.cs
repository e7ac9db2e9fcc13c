/*
 * Tests AceCommunicator end to end: a loaded array comes back through its request's callback, a
 * cancelled waiting request is answered with CANCEL, and a request dropped from the queue gets no
 * answer. Each test clears the static RequestQueue first and, where order matters, holds the queue
 * with a blocking "busy" request.
 */
using AceProcessor;
using Infrastructure;
using Newtonsoft.Json;
using PredictionDTO.Ucf;
using Utilities;
using Xunit;

namespace PredictionTests.AceProcessor;

/// <summary>
/// Runs through the ACE stand-in (stubs/ace), which keeps one set of callbacks per process, so all
/// tests share one communicator.
/// </summary>
[Collection("RequestQueue")]
public class AceCommunicatorTests
{
    private static readonly AceCommunicator Ace = Register();

    private static AceCommunicator Register()
    {
        var ace = new AceCommunicator();
        // Registered once in the static field, with handlers that ignore their input.
        ace.RegisterCallback(_ => { }, () => { });
        return ace;
    }

    private static ACEDataStructure Wait(TaskCompletionSource<ACEDataStructure> reply)
    {
        // Fails after five seconds instead of hanging when no answer arrives.
        Assert.True(reply.Task.Wait(5000));
        return reply.Task.Result;
    }

    [Fact]
    public void LoadArray_AnswersItsCallbackWithTheParsedArrays()
    {
        RequestQueue.ClearRequestQueue();
        var reply = new TaskCompletionSource<ACEDataStructure>();
        Ace.LoadArray("{\"Arrays\":[{\"id\":\"a_1\",\"AceInput\":{\"PosX\":2.5}}]}", "req-1", r => reply.TrySetResult(r));

        var answer = Wait(reply);
        Assert.Equal(("req-1", "LoadNewArrays", AceStatus.SUCCESS), (answer.RequestID, answer.OperationType, answer.Status));
        var output = Assert.Single(JsonConvert.DeserializeObject<NewLoadArraysResponse>(answer.Data).NewLoadArraysAceOutput);
        // PosX 2.5 of the input array comes back as MeanPosX of the output with the same id.
        Assert.Equal(("a_1", 2.5), (output.Id, output.MeanPosX));
    }

    [Fact]
    public void CancelledRequest_IsAnsweredWithCancel()
    {
        RequestQueue.ClearRequestQueue();
        var release = new ManualResetEventSlim();
        var cancelled = new TaskCompletionSource<ACEDataStructure>();
        // This callback blocks until release is set, keeping the next request waiting in the
        // queue.
        Ace.LoadArray("{\"Arrays\":[]}", "busy", _ => release.Wait(5000));
        Ace.LoadArray("{\"Arrays\":[]}", "cancelled", r => cancelled.TrySetResult(r));

        // Cancelled while still waiting, before the busy request finishes.
        Ace.SendCancelOperation("cancelled");
        release.Set();

        Assert.Equal(AceStatus.CANCEL, Wait(cancelled).Status);
    }

    [Fact]
    public void QueuedResponse_OfADroppedRequestIsWithheldAndTheQueueMovesOn()
    {
        RequestQueue.ClearRequestQueue();
        var release = new ManualResetEventSlim();
        var delivered = new List<string>();
        var last = new TaskCompletionSource<ACEDataStructure>();
        void Send(object id) => Ace.LoadArray("{\"Arrays\":[]}", (string)id, r => { delivered.Add(r.RequestID); if (r.RequestID == "q2") last.TrySetResult(r); });
        Ace.LoadArray("{\"Arrays\":[]}", "busy", _ => release.Wait(5000));

        // q1 and q2 share category "x", so q2 replaces q1 while "busy" holds the head; only q2's
        // callback runs.
        RequestQueue.EnQueueRequest(new QueueData("x", "q1", "q1", Send));
        RequestQueue.EnQueueRequest(new QueueData("x", "q2", "q2", Send));
        release.Set();

        Wait(last);
        Assert.Equal(new[] { "q2" }, delivered);
    }
}
