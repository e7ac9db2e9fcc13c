/*
 * Integration tests of the DSP parameter commands on the /cas SignalR hub. Each test opens its own
 * hub connection, adds every "notify" message to a locked list, and sends Execute commands. Send
 * returns the list's length before a command, and Next polls from that index for a matching
 * message, so answers to earlier commands are not taken as the current one. The first test adds an
 * array, checks through GetCurrentArrayInfo that it supports DSP, selects it on /cas, and then
 * reads, sets, publishes and unsubscribes its master bypass.
 */
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using Xunit;

namespace PredictionTests.PredictionAPI;

/// <summary>The DSP panel's parameter commands on /cas, for an array that GetCurrentArrayInfo hands to the service.</summary>
[Collection("Program")]
public class CasParameterTests(ProgramHost program)
{
    /// <summary>
    /// The SignalR callback fills this list on its own thread while the test reads it, so every
    /// access takes its lock.
    /// </summary>
    private readonly List<JsonElement> _notified = new();

    /// <summary>Sends a command on /cas; returns the number of notifications received before it.</summary>
    private async Task<int> Send(HubConnection cas, object data)
    {
        int from;
        // The count is taken before InvokeAsync, because the answer can arrive before the call
        // returns.
        lock (_notified) from = _notified.Count;
        // Every command carries a new commandId and this connection's own id.
        await cas.InvokeAsync("Execute", new { commandId = Guid.NewGuid(), connectionId = cas.ConnectionId, topic = "PARAMETER", data });
        return from;
    }

    /// <summary>The first notification that matches, from notification number 'from' on.</summary>
    private async Task<JsonElement> Next(int from, Func<JsonElement, bool> match)
    {
        // Polls every 50 ms for up to 10 seconds, then throws TimeoutException.
        for (var waited = 0; waited < 10000; waited += 50)
        {
            lock (_notified)
            {
                // The search runs under the lock because the callback may add to the list at the
                // same time.
                var found = _notified.Skip(from).Where(match);
                if (found.Any()) return found.First();
            }
            await Task.Delay(50);
        }
        throw new TimeoutException("no such notification on /cas");
    }

    private async Task<JsonElement> Execute(HubConnection cas, object data, Func<JsonElement, bool> match) => await Next(await Send(cas, data), match);

    /// <summary>
    /// Matches the hub's reply to a command by its command name, for example AT_SET_PARAMETER for
    /// SET_PARAMETER.
    /// </summary>
    private static Func<JsonElement, bool> Answer(string command) => m => m.GetProperty("data").GetProperty("command").GetString() == command;

    /// <summary>
    /// Matches a PARAM_PUBLISH for the given path whose value is that integer. A publish without a
    /// numeric value is passed over by the ValueKind check, so GetInt32 is never called on it.
    /// </summary>
    private static Func<JsonElement, bool> Published(string path, int value) => m => m.GetProperty("data").GetProperty("command").GetString() == "PARAM_PUBLISH"
        && m.GetProperty("data").TryGetProperty("value", out var v) && v.ValueKind == JsonValueKind.Number && v.GetInt32() == value
        && m.GetProperty("data").GetProperty("idInfo").GetProperty("path").GetString() == path;

    [Fact]
    public async Task CasSetsTheMasterBypassOfTheSelectedArray()
    {
        var body = """
            {"loudSpeakerSystemId":"VTX_A8","configuration":"Suspended Array","noOfLoudSpeakers":1,"noOfCabinets":6,"mechanicalData":{},
             "loudSpeakerDTO":[{"noOfCabinets":6,"loudSpeakerLayout":{"loudSpeakerAbsolutePosition":{"loudSpeakerTopPosX":0,"loudSpeakerTopPosY":5,"loudSpeakerTopPosZ":8}}}]}
            """;
        var added = (await program.Send("api/ArraySystems/AddSystemGroup?action=Add", body, "prediction.geometry.addsystemgroup")).GetProperty("systemGroup")[0];
        var array = added.GetProperty("loudSpeakerDTO")[0].GetProperty("generatedLoudSpeakerId").GetString();

        // The body holds the array id; the data in the reply names the amplifier type, DSP support
        // and circuits.
        var info = JsonDocument.Parse(await program.Post("api/ArraySystems/GetCurrentArrayInfo", $$"""{"arrayId":"{{array}}"}""")).RootElement.GetProperty("data");
        Assert.Equal("ITechHD", info.GetProperty("ampType").GetString());
        Assert.True(info.GetProperty("isDspSupported").GetBoolean());
        Assert.Equal("Circuit 1", info.GetProperty("circuitInfo").GetProperty("circuitGroups")[0].GetProperty("circuitName").GetString());

        await using var cas = new HubConnectionBuilder().WithUrl("http://localhost:11007/cas").Build();
        cas.On<JsonElement>("notify", m => { lock (_notified) _notified.Add(m); });
        await cas.StartAsync();
        // The session is opened with Connect before any command is sent.
        await cas.InvokeAsync<JsonElement>("Connect", new { userName = "test" });
        var bypass = new { Id = "system_group", Path = "/master_bypass" };

        var bypassInfo = await Execute(cas, new { command = "GET_PARAMETER_INFO", idInfo = bypass }, Answer("AT_GET_PARAMETER_INFO"));
        Assert.Equal(200, bypassInfo.GetProperty("status").GetInt32());
        Assert.Equal("system_group", bypassInfo.GetProperty("data").GetProperty("parentClassName").GetString());
        // Gain is asked for under the ITechHD amplifier id, and its parent class is asc, not
        // system_group.
        var gainInfo = await Execute(cas, new { command = "GET_PARAMETER_INFO", idInfo = new { Id = "ITechHD", Path = "/asc/p_gain" } }, Answer("AT_GET_PARAMETER_INFO"));
        Assert.Equal("asc", gainInfo.GetProperty("data").GetProperty("parentClassName").GetString());

        // Setting /array_id to the new array's id selects the array that the later bypass commands
        // act on.
        await Execute(cas, new { command = "SET_PARAMETER", format = "string", value = array, idInfo = new { Id = "system_group", Path = "/array_id" } }, Answer("AT_SET_PARAMETER"));
        // Subscribing is confirmed by a publish of the current bypass value, 0.
        await Execute(cas, new { command = "SUBSCRIBE_PARAMETER", format = "number", idInfo = bypass }, Published("/master_bypass", 0));
        // Send and Next are split here so that the SET reply and the publish of 1 are both
        // searched from the same start.
        var from = await Send(cas, new { command = "SET_PARAMETER", format = "int", value = 1, idInfo = bypass });
        Assert.Equal(200, (await Next(from, Answer("AT_SET_PARAMETER"))).GetProperty("status").GetInt32());
        await Next(from, Published("/master_bypass", 1));

        // Setting back to 0 is confirmed by a publish of 0 found after this command, not by the
        // earlier one from the subscribe.
        await Execute(cas, new { command = "SET_PARAMETER", format = "int", value = 0, idInfo = bypass }, Published("/master_bypass", 0));
        var unsubscribed = await Execute(cas, new { command = "UNSUBSCRIBE_PARAMETER", format = "number", idInfo = bypass }, Answer("AT_UNSUBSCRIBE_PARAMETER"));
        Assert.Equal(200, unsubscribed.GetProperty("status").GetInt32());
    }

    [Fact]
    public async Task CasKeepsTheSessionWhenAnotherConnectionCloses()
    {
        await using var cas = new HubConnectionBuilder().WithUrl("http://localhost:11007/cas").Build();
        cas.On<JsonElement>("notify", m => { lock (_notified) _notified.Add(m); });
        await cas.StartAsync();
        await cas.InvokeAsync<JsonElement>("Connect", new { userName = "test" });
        // A second connection opens and closes without Connect. The first connection's session
        // must still answer afterwards.
        var other = new HubConnectionBuilder().WithUrl("http://localhost:11007/cas").Build();
        await other.StartAsync();
        await other.DisposeAsync();

        var info = await Execute(cas, new { command = "GET_PARAMETER_INFO", idInfo = new { Id = "system_group", Path = "/master_bypass" } }, Answer("AT_GET_PARAMETER_INFO"));

        Assert.Equal(200, info.GetProperty("status").GetInt32());
    }
}
