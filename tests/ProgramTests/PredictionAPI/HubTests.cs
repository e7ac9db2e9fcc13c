/*
 * Integration tests of the front-end hubs. The main /signalr hub holds messages until the front
 * end calls FeReadyForMessages, and it sends them to the newest connected front end. The /cas hub
 * answers Connect and rejects a command that names another connection. Tests that stop the shared
 * hub connection start it again and mark it ready, so later tests in the collection still get
 * their messages.
 */
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;
using SOLROZOHub = PredictionAPI.Hubs.SOLROZOHub;

namespace PredictionTests.PredictionAPI;

[Collection("Program")]
public class HubTests(ProgramHost program)
{
    [Fact]
    public async Task MessagesWaitForTheFrontEndToCallFeReadyForMessagesOnSignalR()
    {
        await program.Hub.StopAsync();
        // StopAsync can return before the program has handled the disconnect; a late one would
        // leave the gate open for the new connection.
        for (var waited = 0; SOLROZOHub.CurrentConnectionId != null; waited += 50)
        {
            Assert.True(waited < 10000, "the program did not handle the disconnect");
            await Task.Delay(50);
        }
        await program.Hub.StartAsync();
        var from = program.Count;

        // For one second no message may arrive, because the new connection has not yet said it is
        // ready.
        Assert.Equal("Create New Project Request Received", await program.Post("api/Projects/CreateNewProject"));
        await Task.Delay(1000);
        Assert.Equal(from, program.Count);

        // Once FeReadyForMessages is called, the held projectdetails message is delivered.
        await program.Hub.InvokeAsync("FeReadyForMessages");
        var details = await program.Next("prediction.geometry.projectdetails", from);
        Assert.Equal("Untitled Project", details.GetProperty("data").GetProperty("projectName").GetString());
    }

    [Fact]
    public async Task MessagesReachTheNewestFrontEndWhenAnOlderOneDisconnectsAfterIt()
    {
        // A second front end connects and becomes ready before the shared one disconnects; the
        // project message must then reach it.
        await using var newest = new HubConnectionBuilder().WithUrl("http://localhost:11007/signalr").Build();
        var details = new TaskCompletionSource<JsonElement>();
        newest.On<string, JsonElement>("Notify", (_, message) =>
        {
            if (message.GetProperty("eventTypeName").GetString() == "prediction.geometry.projectdetails") details.TrySetResult(message);
        });
        await newest.StartAsync();
        await newest.InvokeAsync("FeReadyForMessages");
        await program.Hub.StopAsync();
        await Task.Delay(500);
        try
        {
            await program.Post("api/Projects/CreateNewProject");
            await details.Task.WaitAsync(TimeSpan.FromSeconds(15));
        }
        finally
        {
            // The newest connection is stopped first, then the shared one is restarted and marked
            // ready, so later tests receive messages again.
            await newest.StopAsync();
            await Task.Delay(500);
            await program.Hub.StartAsync();
            await program.Hub.InvokeAsync("FeReadyForMessages");
        }
    }

    [Fact]
    public async Task CasHubAnswersConnectAndRejectsACommandOfAnotherConnection()
    {
        await using var cas = new HubConnectionBuilder().WithUrl("http://localhost:11007/cas").Build();
        var notified = new TaskCompletionSource<JsonElement>();
        cas.On<JsonElement>("notify", message => notified.TrySetResult(message));
        await cas.StartAsync();

        var connected = await cas.InvokeAsync<JsonElement>("Connect", new { userName = "test" });
        Assert.Equal(cas.ConnectionId, connected.GetProperty("connectionId").GetString());
        // An empty errorType means Connect succeeded.
        Assert.Equal("", connected.GetProperty("errorType").GetString());

        // connectionId "other" is not this connection. The hub answers with the AT_ form of the
        // command and errorType "Invalid Connection Id".
        await cas.InvokeAsync("Execute", new { commandId = Guid.NewGuid(), connectionId = "other", topic = "get", data = new { command = "GET", idInfo = new { id = "gain", path = "/a/gain" } } });
        var error = await notified.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal("Invalid Connection Id", error.GetProperty("errorType").GetString());
        Assert.Equal("AT_GET", error.GetProperty("data").GetProperty("command").GetString());
    }
}
