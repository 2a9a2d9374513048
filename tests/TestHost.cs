/*
 * Test fixtures: event payload types, a host wrapper and a SignalR client. StartAsync builds the
 * example application from command-line style settings, starts it and keeps one service scope
 * open. Get resolves services from that scope until DisposeAsync releases the scope and then the
 * app. ConnectAsync starts a Client and waits for the server to record it, and Client buffers each
 * ReceiveEvent payload so tests read them in arrival order.
 */
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.SignalR.Integration.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.Tests;

public class NoteResponse : IBaseResponse
{
    public NoteResponse(string text)
    {
        Text = text;
    }

    public string Text { get; }
}

public class AlertResponse : IBaseResponse
{
    public AlertResponse(string text)
    {
        Text = text;
    }

    public string Text { get; }
}

public class ChangedDto : IBaseDTO
{
    public ChangedDto(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

/// <summary>
/// The example host on a free port of 127.0.0.1, on a new database, without Redis unless the
/// settings name a server.
/// </summary>
public sealed class TestHost : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly AsyncServiceScope _scope;

    private TestHost(WebApplication app)
    {
        _app = app;
        // One scope for the host's life lets Get return scoped services, and repeated Get calls
        // for one scoped type give the same instance.
        _scope = app.Services.CreateAsyncScope();
    }

    /// <summary>
    /// Port 0 lets the OS pick a free port. This is read only after StartAsync, once the bound
    /// address is known.
    /// </summary>
    public string Url => _app.Urls.First();

    public static string NewDatabase() =>
        $"--ConnectionStrings:SignalR=Host=127.0.0.1;Database=signalr_test_{Guid.NewGuid():N};Username=postgres;Password=postgres";

    public static async Task<TestHost> StartAsync(Action<IServiceCollection>? configureServices = null, params string[] settings)
    {
        // Caller settings come last, so a value passed in replaces the default for the same key.
        var app = ExampleHost.Build(["--urls=http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning", NewDatabase(),
            "--SignalR.StackExchangeRedis:Server=", .. settings], configureServices);
        await app.StartAsync();
        return new TestHost(app);
    }

    public T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    /// <summary>
    /// Waits until the server has recorded a connection of the user.
    /// </summary>
    public async Task<Client> ConnectAsync(long userId)
    {
        var client = new Client(new HubConnectionBuilder().WithUrl($"{Url}/signalr?user={userId}").Build());
        await client.Connection.StartAsync();
        await WaitUntil(() => Get<IConnectionServices>().AnyConnections(userId.ToString(), default));
        return client;
    }

    public static async Task WaitUntil(Func<Task<bool>> condition)
    {
        // Checks first, then waits 100 ms after each failed check. The assertion fails when the
        // check fails at attempt 100, that is after 101 checks and about ten seconds.
        for (var attempt = 0; !await condition(); attempt++)
        {
            Assert.True(attempt < 100, "timed out waiting");
            await Task.Delay(100);
        }
    }

    public async ValueTask DisposeAsync()
    {
        await _scope.DisposeAsync();
        await _app.DisposeAsync();
    }
}

/// <summary>
/// A SignalR client that queues what arrives on ReceiveEvent.
/// </summary>
public sealed class Client
{
    private readonly Channel<byte[]> _events = Channel.CreateUnbounded<byte[]>();

    public Client(HubConnection connection)
    {
        Connection = connection;
        // The channel is unbounded, so TryWrite keeps every event even while no test is reading.
        connection.On<byte[]>("ReceiveEvent", data => _events.Writer.TryWrite(data));
    }

    public HubConnection Connection { get; }

    /// <summary>
    /// Throws OperationCanceledException if nothing arrives within 10 seconds, instead of hanging
    /// the test.
    /// </summary>
    public async Task<byte[]> NextAsync() => await _events.Reader.ReadAsync(new CancellationTokenSource(10_000).Token);

    public async Task<string?> NextTextAsync() =>
        JsonDocument.Parse(await NextAsync()).RootElement.GetProperty("Data").GetProperty("Text").GetString();
}
