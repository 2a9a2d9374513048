/*
 * Keeps a hub's connection records in step with SignalR. On connect it records the connection
 * under the hub's type name and user identifier, puts it back into each group the user has a
 * membership row for, and saves everything in one call. On disconnect it removes the connection's
 * group-connection rows, then its connection row.
 */
using Microsoft.AspNetCore.SignalR;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.DAL.Repository;

namespace Sellerix.SignalR.BaseHub.Hubs;

/// <summary>
/// Keeps the connection records of a hub, whose id is its type name.
/// </summary>
public class HubConnectionService : IHubConnectionService
{
    private readonly IConnectionRepository _connectionRepository;
    private readonly IGroupUserRepository _groupUserRepository;
    private readonly IGroupConnectionRepository _groupConnectionRepository;
    private readonly ISignalRUnitOfWork _unitOfWork;

    public HubConnectionService(IConnectionRepository connectionRepository, IGroupUserRepository groupUserRepository,
        IGroupConnectionRepository groupConnectionRepository, ISignalRUnitOfWork unitOfWork)
    {
        _connectionRepository = connectionRepository;
        _groupUserRepository = groupUserRepository;
        _groupConnectionRepository = groupConnectionRepository;
        _unitOfWork = unitOfWork;
    }

    public async Task OnConnectedAsync(Hub hub, CancellationToken cancellationToken)
    {
        var hubId = hub.GetType().Name;
        var connectionId = hub.Context.ConnectionId;
        // Assumes a signed-in user; the default SignalR user id comes from the NameIdentifier
        // claim, which the example host's sign-in sets.
        var userId = hub.Context.UserIdentifier!;
        _connectionRepository.Add(new Connection { ConnectionId = connectionId, HubId = hubId, UserId = userId });
        // SignalR group membership belongs to connections, not users, so each new connection must
        // be re-added to the user's groups.
        foreach (var groupId in await _groupUserRepository.ByUserGetGroupIdsAsync(hubId, userId, cancellationToken))
        {
            await hub.Groups.AddToGroupAsync(connectionId, groupId, cancellationToken);
            _groupConnectionRepository.Add(new GroupConnection { HubId = hubId, GroupId = groupId, ConnectionId = connectionId });
        }
        await _unitOfWork.SaveChangesAsync(cancellationToken);
    }

    public async Task OnDisconnectedAsync(Hub hub, CancellationToken cancellationToken)
    {
        await _groupConnectionRepository.RemoveAsync(hub.Context.ConnectionId, null, cancellationToken);
        await _connectionRepository.RemoveAsync(hub.Context.ConnectionId, cancellationToken);
    }
}
