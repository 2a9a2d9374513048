using Microsoft.AspNetCore.SignalR;

namespace Sellerix.SignalR.BaseHub.Hubs.Interfaces;

public interface IHubConnectionService
{
    /// <summary>
    /// Records the hub's current connection and adds it to every group its user has joined.
    /// </summary>
    Task OnConnectedAsync(Hub hub, CancellationToken cancellationToken);

    /// <summary>
    /// Removes the records of the hub's current connection.
    /// </summary>
    Task OnDisconnectedAsync(Hub hub, CancellationToken cancellationToken);
}
