using System.Text;
using System.Text.Json;
using Infrastructure;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using PredictionDTO.FEResponse;
using Xunit;
using Program = PredictionAPI.Program;
using SignalRService = PredictionAPI.Services.SignalRService;

namespace PredictionTests.PredictionAPI;

/// <summary>
/// The program as its users start it: Program.CreateHostBuilder and Startup on Kestrel at
/// localhost:11007, with a SignalR client on /signalr in the front end's place.
/// </summary>
public sealed class ProgramHost : IAsyncLifetime
{
    private readonly List<JsonElement> _messages = new();
    public IHost Host { get; private set; }
    public HubConnection Hub { get; private set; }
    public HttpClient Http { get; } = new() { BaseAddress = new Uri("http://localhost:11007/") };
    /// <summary>What the program sent to the front end, recorded on the way to the SignalR client.</summary>
    public RecordingSignalR Sent { get; } = new();

    public async Task InitializeAsync()
    {
        Host = Program.CreateHostBuilder([])
            .ConfigureServices(s => s.AddSingleton<ISignalRService>(p => Sent.Wrap(ActivatorUtilities.CreateInstance<SignalRService>(p))))
            .Build();
        await Host.StartAsync();
        Hub = new HubConnectionBuilder().WithUrl("http://localhost:11007/signalr").Build();
        Hub.On<string, JsonElement>("Notify", (_, message) => { lock (_messages) _messages.Add(message); });
        await Hub.StartAsync();
        await Hub.InvokeAsync("FeReadyForMessages");
        await Send("api/Projects/CreateNewProject", "", "prediction.geometry.projectdetails");
    }

    public async Task DisposeAsync()
    {
        await Hub.DisposeAsync();
        await Host.StopAsync();
        Host.Dispose();
    }

    public int Count { get { lock (_messages) return _messages.Count; } }

    public async Task<string> Post(string path, string body = "")
    {
        var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
        var response = await Http.SendAsync(request);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>The first message of the event type received from message number 'from' on.</summary>
    public Task<JsonElement> Next(string eventType, int from, int timeoutMs = 15000) => Next(eventType, from, _ => true, timeoutMs);

    /// <summary>The first message of the event type that matches, from message number 'from' on.</summary>
    public async Task<JsonElement> Next(string eventType, int from, Func<JsonElement, bool> match, int timeoutMs = 15000)
    {
        for (var waited = 0; waited < timeoutMs; waited += 50)
        {
            lock (_messages)
            {
                var found = _messages.Skip(from).Where(m => m.GetProperty("eventTypeName").GetString() == eventType && match(m));
                if (found.Any()) return found.First();
            }
            await Task.Delay(50);
        }
        throw new TimeoutException("no " + eventType);
    }

    /// <summary>Posts and waits for the message of the event type that the job sends.</summary>
    public async Task<JsonElement> Send(string path, string body, string eventType, Func<JsonElement, bool> match = null)
    {
        var from = Count;
        await Post(path, body);
        return await Next(eventType, from, match ?? (_ => true));
    }
}

/// <summary>The test's own ISignalRService: records each message, then hands it to the program's.</summary>
public sealed class RecordingSignalR : ISignalRService
{
    private readonly List<FEResponseDTO> _sent = new();
    private ISignalRService _inner;

    public ISignalRService Wrap(ISignalRService inner)
    {
        _inner = inner;
        return this;
    }

    public Task SendMessageAsync(object message)
    {
        lock (_sent) _sent.Add((FEResponseDTO)message);
        return _inner.SendMessageAsync(message);
    }

    public int Count { get { lock (_sent) return _sent.Count; } }

    public bool Any<T>(int from, Func<T, bool> match) where T : FEResponseDTO
    {
        lock (_sent) return _sent.Skip(from).OfType<T>().Any(match);
    }

    /// <summary>The first message of type T and the event type sent from message number 'from' on.</summary>
    public async Task<T> Next<T>(string eventType, int from, Func<T, bool> match = null) where T : FEResponseDTO
    {
        for (var waited = 0; waited < 15000; waited += 50)
        {
            lock (_sent)
            {
                var found = _sent.Skip(from).OfType<T>().FirstOrDefault(m => m.EventTypeName == eventType && (match == null || match(m)));
                if (found != null) return found;
            }
            await Task.Delay(50);
        }
        throw new TimeoutException("no " + eventType);
    }
}

[CollectionDefinition("Program")]
public class ProgramCollection : ICollectionFixture<ProgramHost>
{
}
