/*
 * SignalR hub that clients connect to. [Authorize] rejects unauthenticated connections, and all
 * hub behaviour comes from BaseHub.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Sellerix.SignalR.BaseHub.Hubs;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;

namespace Sellerix.SignalR.Integration.Hubs;

[Authorize]
public class UserHub : BaseHub.Hubs.BaseHub
{
    public UserHub(IHubConnectionService hubConnectionService, ILogger<UserHub> logger) : base(hubConnectionService, logger)
    {
    }
}
