/*
 * Declares awaited sends of a caller-built reference-type payload to one user or one group, plus
 * awaited group joins and leaves.
 */
namespace Sellerix.SignalR.Interfaces;

/// <summary>
/// Sends a caller's own payload, awaited.
/// </summary>
public interface IGenericEventSenderAsync<T> where T : class
{
    /// <summary>
    /// Only the user send takes trackMissedEvents; group sends have no such choice.
    /// </summary>
    Task SendUserEventAsync(long userId, T eventData, bool trackMissedEvents, CancellationToken cancellationToken);

    Task SendGroupEventAsync(string groupId, T eventData, CancellationToken cancellationToken);

    Task JoinGroupAsync(long userId, string groupId, CancellationToken cancellationToken);

    Task LeaveGroupAsync(long userId, string groupId, CancellationToken cancellationToken);
}
