/*
 * Makes SignalR's user identifier the caller's NameIdentifier claim, which MissedEventsHubFilter
 * later parses as a long.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.SignalR;

namespace Sellerix.SignalR.Integration;

public class UserIdProvider : IUserIdProvider
{
    public string GetUserId(HubConnectionContext connection)
    {
        return connection.User.FindFirstValue(ClaimTypes.NameIdentifier);
    }
}
