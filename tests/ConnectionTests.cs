/*
 * Integration tests of connection tracking. Live clients must appear in the listed user ids, one
 * entry per connection, and drop out after they stop. A client without a user must be refused
 * before any record is made.
 */
using System.Net;
using Sellerix.SignalR.Integration.Interfaces;

namespace Sellerix.SignalR.Integration.Tests;

public class ConnectionTests
{
    [Fact]
    public async Task ConnectionsAreListedUntilTheyStop()
    {
        await using var host = await TestHost.StartAsync();
        var connections = host.Get<IConnectionServices>();
        var first = await host.ConnectAsync(1);
        await host.ConnectAsync(1);
        var other = await host.ConnectAsync(2);
        // ConnectAsync only waits for any connection of the user. The second connection of user 1
        // may not be recorded yet when it returns, so this polls for three entries.
        await TestHost.WaitUntil(async () => (await connections.GetConnectedUserIdsAsync(default)).Count == 3);
        // The ids are sorted first, so the check doesn't depend on listing order.
        Assert.Equal([1, 1, 2], (await connections.GetConnectedUserIdsAsync(default)).Order());

        await first.Connection.StopAsync();
        await other.Connection.StopAsync();
        await TestHost.WaitUntil(async () => (await connections.GetConnectedUserIdsAsync(default)).Count == 1);
        Assert.Equal([1], await connections.GetConnectedUserIdsAsync(default));
        Assert.True(await connections.AnyConnections("1", default));
        Assert.False(await connections.AnyConnections("2", default));
    }

    [Fact]
    public async Task AnonymousClientIsRefused()
    {
        await using var host = await TestHost.StartAsync();
        using var http = new HttpClient();
        var response = await http.PostAsync($"{host.Url}/signalr/negotiate?negotiateVersion=1", null);
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        Assert.Empty(await host.Get<IConnectionServices>().GetConnectedUserIdsAsync(default));
    }
}
