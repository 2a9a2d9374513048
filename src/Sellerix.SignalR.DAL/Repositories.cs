/*
 * Storage contracts for the SignalR connection, group and missed-event records, keyed by hub and
 * user ids held as strings. In the EF Core implementations alongside, Add and Remove stage changes
 * for a later save, while the Task-returning RemoveAsync members delete at once.
 */
namespace Sellerix.SignalR.DAL.Repository;

public interface IConnectionRepository
{
    Task<List<Connection>> ByHubGetAllConnectionAsync(string hubId, CancellationToken cancellationToken);

    Task<List<Connection>> ByUserGetConnectionsAsync(string hubId, string userId, CancellationToken cancellationToken);

    /// <summary>
    /// Only this query has a default token, so callers may omit it.
    /// </summary>
    Task<bool> AnyAsync(string hubId, string userId, CancellationToken cancellationToken = default);

    void Add(Connection connection);

    Task RemoveAsync(string connectionId, CancellationToken cancellationToken);
}

public interface IGroupUserRepository
{
    Task<List<string>> ByUserGetGroupIdsAsync(string hubId, string userId, CancellationToken cancellationToken);

    Task<bool> AnyAsync(string hubId, string userId, string groupId, CancellationToken cancellationToken);

    void Add(GroupUser groupUser);

    Task RemoveAsync(string hubId, string userId, string groupId, CancellationToken cancellationToken);
}

public interface IGroupConnectionRepository
{
    void Add(GroupConnection groupConnection);

    /// <summary>
    /// Removes the connection's records of groupId, or of every group when groupId is null.
    /// </summary>
    Task RemoveAsync(string connectionId, string? groupId, CancellationToken cancellationToken);
}

public interface IMissedEventRepository
{
    Task<List<MissedEvent>> GetMissedEventsByUserId(string userId, CancellationToken cancellationToken);

    void Add(MissedEvent missedEvent);

    /// <summary>
    /// Takes the entities themselves, not ids, so callers pass what they read.
    /// </summary>
    void Remove(List<MissedEvent> missedEvents);
}

public interface ISignalRUnitOfWork
{
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
