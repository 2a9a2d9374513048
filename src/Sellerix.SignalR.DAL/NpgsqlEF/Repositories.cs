/*
 * Data access for SignalR connection bookkeeping on EF Core: each repository wraps one injected
 * NpgsqlEFContext and works on one table, covering open connections per hub and user, group
 * membership per user, group links per connection, and events kept for a user. Reads build a Where
 * filter and run it with ToListAsync or AnyAsync. Add and Remove only stage entities in the
 * context's change tracker, so their rows change only when the context saves. Every RemoveAsync
 * instead runs ExecuteDeleteAsync, which deletes in the database at once and needs no save.
 */
using Microsoft.EntityFrameworkCore;
using Sellerix.SignalR.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.SignalR.DAL.Repository.NpgsqlEF;

public class ConnectionRepository : IConnectionRepository
{
    private readonly NpgsqlEFContext _context;

    public ConnectionRepository(NpgsqlEFContext context)
    {
        _context = context;
    }

    public Task<List<Connection>> ByHubGetAllConnectionAsync(string hubId, CancellationToken cancellationToken)
    {
        return _context.Connections.Where(x => x.HubId == hubId).ToListAsync(cancellationToken);
    }

    public Task<List<Connection>> ByUserGetConnectionsAsync(string hubId, string userId, CancellationToken cancellationToken)
    {
        return _context.Connections.Where(x => x.HubId == hubId && x.UserId == userId).ToListAsync(cancellationToken);
    }

    public Task<bool> AnyAsync(string hubId, string userId, CancellationToken cancellationToken = default)
    {
        // Runs as an existence check, so no rows are loaded. A connection staged by Add but not
        // yet saved is not seen, since the query runs against the database.
        return _context.Connections.AnyAsync(x => x.HubId == hubId && x.UserId == userId, cancellationToken);
    }

    public void Add(Connection connection)
    {
        _context.Connections.Add(connection);
    }

    public Task RemoveAsync(string connectionId, CancellationToken cancellationToken)
    {
        // Deletes by ConnectionId alone, whatever the hub. An unknown id deletes zero rows and
        // does not throw.
        return _context.Connections.Where(x => x.ConnectionId == connectionId).ExecuteDeleteAsync(cancellationToken);
    }
}

public class GroupUserRepository : IGroupUserRepository
{
    private readonly NpgsqlEFContext _context;

    public GroupUserRepository(NpgsqlEFContext context)
    {
        _context = context;
    }

    public Task<List<string>> ByUserGetGroupIdsAsync(string hubId, string userId, CancellationToken cancellationToken)
    {
        // Projects to GroupId inside the query, so only that column is read. A user in no group
        // gets an empty list, not null.
        return _context.GroupUsers.Where(x => x.HubId == hubId && x.UserId == userId).Select(x => x.GroupId).ToListAsync(cancellationToken);
    }

    public Task<bool> AnyAsync(string hubId, string userId, string groupId, CancellationToken cancellationToken)
    {
        return _context.GroupUsers.AnyAsync(x => x.HubId == hubId && x.UserId == userId && x.GroupId == groupId, cancellationToken);
    }

    public void Add(GroupUser groupUser)
    {
        _context.GroupUsers.Add(groupUser);
    }

    public Task RemoveAsync(string hubId, string userId, string groupId, CancellationToken cancellationToken)
    {
        return _context.GroupUsers.Where(x => x.HubId == hubId && x.UserId == userId && x.GroupId == groupId).ExecuteDeleteAsync(cancellationToken);
    }
}

public class GroupConnectionRepository : IGroupConnectionRepository
{
    private readonly NpgsqlEFContext _context;

    public GroupConnectionRepository(NpgsqlEFContext context)
    {
        _context = context;
    }

    public void Add(GroupConnection groupConnection)
    {
        _context.GroupConnections.Add(groupConnection);
    }

    public Task RemoveAsync(string connectionId, string? groupId, CancellationToken cancellationToken)
    {
        // The null test is on the captured argument, not a column. With groupId null the filter
        // reduces to ConnectionId, so all of that connection's group links go; with "red", only
        // its red link goes.
        return _context.GroupConnections.Where(x => x.ConnectionId == connectionId && (groupId == null || x.GroupId == groupId))
            .ExecuteDeleteAsync(cancellationToken);
    }
}

public class MissedEventRepository : IMissedEventRepository
{
    private readonly NpgsqlEFContext _context;

    public MissedEventRepository(NpgsqlEFContext context)
    {
        _context = context;
    }

    public Task<List<MissedEvent>> GetMissedEventsByUserId(string userId, CancellationToken cancellationToken)
    {
        return _context.MissedEvents.Where(x => x.UserId == userId).ToListAsync(cancellationToken);
    }

    public void Add(MissedEvent missedEvent)
    {
        _context.MissedEvents.Add(missedEvent);
    }

    public void Remove(List<MissedEvent> missedEvents)
    {
        // RemoveRange marks the entities Deleted and attaches any untracked ones first. The rows
        // are deleted only when the context saves.
        _context.MissedEvents.RemoveRange(missedEvents);
    }
}
