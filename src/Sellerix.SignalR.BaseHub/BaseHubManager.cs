/*
 * Carries out sends and group changes for one hub type, whose records are keyed by the hub's type
 * name. User and group ids become strings through ToString, for SignalR and for the records alike.
 * A user send either goes to the user's connections or, when tracking is asked and the user has no
 * recorded connection, is stored as a missed event. Joins and leaves change the SignalR groups of
 * each recorded connection of the user, together with the membership and group-connection rows.
 * Subclasses react through the abstract On* hooks, which are awaited after each action.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using Sellerix.ByteParser.DataTypes;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.DAL.Repository;

namespace Sellerix.SignalR.BaseHub.Hubs;

/// <summary>
/// Sends to the clients of THub through its hub context and keeps the group and missed event
/// records. Each action awaits its On* hook after it is done.
/// </summary>
public abstract class BaseHubManager<TUserId, TGroupId, THub, TData> : IBaseHubManager<TUserId, TGroupId, TData>
    where TUserId : notnull where TGroupId : notnull where THub : Hub<IBaseHub> where TData : notnull
{
    /// <summary>
    /// Set only by the constructor that takes a hub context; the other constructor leaves it null.
    /// </summary>
    private readonly IHubContext<THub, IBaseHub>? _hub;
    private readonly IGroupUserRepository _groupUserRepository;
    private readonly IGroupConnectionRepository _groupConnectionRepository;
    private readonly IConnectionRepository _connectionRepository;
    private readonly ISignalRUnitOfWork _unitOfWork;
    private readonly IMissedEventRepository _missedEventRepository;
    private readonly ILogger _logger;

    /// <summary>
    /// Without a hub context the manager can keep records but not send.
    /// </summary>
    protected BaseHubManager(IGroupUserRepository groupUserRepository, IGroupConnectionRepository groupConnectionRepository,
        IConnectionRepository connectionRepository, ISignalRUnitOfWork unitOfWork, IMissedEventRepository missedEventRepository, ILogger logger)
    {
        _groupUserRepository = groupUserRepository;
        _groupConnectionRepository = groupConnectionRepository;
        _connectionRepository = connectionRepository;
        _unitOfWork = unitOfWork;
        _missedEventRepository = missedEventRepository;
        _logger = logger;
    }

    protected BaseHubManager(IHubContext<THub, IBaseHub> hub, IGroupUserRepository groupUserRepository, IGroupConnectionRepository groupConnectionRepository,
        IConnectionRepository connectionRepository, ISignalRUnitOfWork unitOfWork, IMissedEventRepository missedEventRepository, ILogger logger) :
        this(groupUserRepository, groupConnectionRepository, connectionRepository, unitOfWork, missedEventRepository, logger)
    {
        _hub = hub;
    }

    /// <summary>
    /// HubConnectionService uses hub.GetType().Name, so the records written by both match only when
    /// THub is the hub's concrete class, not a base of it.
    /// </summary>
    public string HubId => typeof(THub).Name;

    public async Task SendUserEventAsync(TUserId userId, TData data, bool trackMissedEvents, CancellationToken cancellationToken)
    {
        // The string must equal Context.UserIdentifier, on which the connection records and
        // Clients.User are keyed; a long 42 gives "42".
        var user = userId.ToString()!;
        // The database is read only when tracking is asked; without tracking the send goes out
        // even if no connection exists, and then reaches no one.
        if (trackMissedEvents && !await _connectionRepository.AnyAsync(HubId, user, cancellationToken))
        {
            // Npgsql takes only UTC for a timestamp with time zone.
            _missedEventRepository.Add(new MissedEvent { UserId = user, Data = data.ToBytes(), CreatedAt = DateTime.UtcNow });
            // The missed event is committed before the hook runs; the hook runs on both paths.
            await _unitOfWork.SaveChangesAsync(cancellationToken);
            _logger.LogInformation("Kept a missed event for user {UserId}", user);
        }
        else
        {
            await _hub!.Clients.User(user).ReceiveEvent(data);
        }
        await OnSentUserEventAsync(userId, cancellationToken);
    }

    public async Task SendGroupEventAsync(TGroupId groupId, TData data, CancellationToken cancellationToken)
    {
        await _hub!.Clients.Group(groupId.ToString()!).ReceiveEvent(data);
        await OnSentGroupEventAsync(groupId, cancellationToken);
    }

    public async Task SendAllEventAsync(TData data, CancellationToken cancellationToken)
    {
        await _hub!.Clients.All.ReceiveEvent(data);
        await OnSentAllEventAsync(cancellationToken);
    }

    public async Task JoinGroupAsync(TUserId userId, TGroupId groupId, CancellationToken cancellationToken)
    {
        var user = userId.ToString()!;
        var group = groupId.ToString()!;
        // A user already recorded in the group is left as is, so a second join adds no rows and
        // makes no group calls; the hook still runs.
        if (!await _groupUserRepository.AnyAsync(HubId, user, group, cancellationToken))
        {
            _groupUserRepository.Add(new GroupUser { HubId = HubId, UserId = user, GroupId = group });
            // Connections opened later join their groups in HubConnectionService when they
            // connect.
            foreach (var connection in await _connectionRepository.ByUserGetConnectionsAsync(HubId, user, cancellationToken))
            {
                await _hub!.Groups.AddToGroupAsync(connection.ConnectionId, group, cancellationToken);
                _groupConnectionRepository.Add(new GroupConnection { HubId = HubId, GroupId = group, ConnectionId = connection.ConnectionId });
            }
            // One save commits the membership and every group-connection row after all the SignalR
            // adds; if an add throws, none of this join is saved, though the earlier adds stay in
            // SignalR.
            await _unitOfWork.SaveChangesAsync(cancellationToken);
        }
        await OnJoinedGroupAsync(userId, groupId, cancellationToken);
    }

    public async Task TryLeaveGroupAsync(TUserId userId, TGroupId groupId, CancellationToken cancellationToken)
    {
        var user = userId.ToString()!;
        var group = groupId.ToString()!;
        await _groupUserRepository.RemoveAsync(HubId, user, group, cancellationToken);
        foreach (var connection in await _connectionRepository.ByUserGetConnectionsAsync(HubId, user, cancellationToken))
        {
            await _hub!.Groups.RemoveFromGroupAsync(connection.ConnectionId, group, cancellationToken);
            await _groupConnectionRepository.RemoveAsync(connection.ConnectionId, group, cancellationToken);
        }
        await OnLeavedGroupAsync(userId, groupId, cancellationToken);
    }

    protected abstract Task OnJoinedGroupAsync(TUserId userId, TGroupId groupId, CancellationToken cancellationToken);

    protected abstract Task OnLeavedGroupAsync(TUserId userId, TGroupId groupId, CancellationToken cancellationToken);

    protected abstract Task OnSentUserEventAsync(TUserId userId, CancellationToken cancellationToken);

    protected abstract Task OnSentGroupEventAsync(TGroupId groupId, CancellationToken cancellationToken);

    protected abstract Task OnSentAllEventAsync(CancellationToken cancellationToken);
}
