namespace Sellerix.SignalR.BaseHub.Hubs.Interfaces;

/// <summary>
/// Sends events to the clients of one hub and keeps its group memberships.
/// </summary>
public interface IBaseHubManager<TUserId, TGroupId, TData>
{
    /// <summary>
    /// The hub's type name.
    /// </summary>
    string HubId { get; }

    /// <summary>
    /// With trackMissedEvents set, the data is stored for replay when the user has no connection.
    /// </summary>
    Task SendUserEventAsync(TUserId userId, TData data, bool trackMissedEvents, CancellationToken cancellationToken);

    Task SendGroupEventAsync(TGroupId groupId, TData data, CancellationToken cancellationToken);

    Task SendAllEventAsync(TData data, CancellationToken cancellationToken);

    Task JoinGroupAsync(TUserId userId, TGroupId groupId, CancellationToken cancellationToken);

    /// <summary>
    /// Leaves the group; a user who is not a member is no error.
    /// </summary>
    Task TryLeaveGroupAsync(TUserId userId, TGroupId groupId, CancellationToken cancellationToken);
}
