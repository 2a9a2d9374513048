/*
 * Base for hubs whose connections are recorded: on connect and disconnect it passes itself to the
 * connection service, which records or removes the connection, and then logs the user and
 * connection ids.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;

namespace Sellerix.SignalR.BaseHub.Hubs;

/// <summary>
/// Records connections through the connection service.
/// </summary>
public abstract class BaseHub : Hub<IBaseHub>
{
    private readonly IHubConnectionService _hubConnectionService;
    private readonly ILogger _logger;

    protected BaseHub(IHubConnectionService hubConnectionService, ILogger logger)
    {
        _hubConnectionService = hubConnectionService;
        _logger = logger;
    }

    public override async Task OnConnectedAsync()
    {
        // ConnectionAborted stops the recording if the client drops while it runs; if the service
        // throws, the log below is skipped.
        await _hubConnectionService.OnConnectedAsync(this, Context.ConnectionAborted);
        _logger.LogInformation("Connected: user {UserId}, connection {ConnectionId}", Context.UserIdentifier, Context.ConnectionId);
    }

    public override async Task OnDisconnectedAsync(Exception? exception)
    {
        // Context.ConnectionAborted is already cancelled here.
        await _hubConnectionService.OnDisconnectedAsync(this, CancellationToken.None);
        _logger.LogInformation("Disconnected: user {UserId}, connection {ConnectionId}", Context.UserIdentifier, Context.ConnectionId);
    }
}
