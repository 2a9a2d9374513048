/*
 * Awaitable pass-through from IGenericEventSenderAsync to the hub manager for payload type T. Each
 * method awaits the matching hub manager call with the given token.
 */
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.Interfaces;

namespace Sellerix.SignalR.Integration.EventSenders;

/// <summary>
/// Fixes T to byte[], so it matches the byte[] hub manager that startup registers as scoped.
/// </summary>
public class EventSenderAsync : GenericEventSenderAsync<byte[]>
{
    public EventSenderAsync(IBaseHubManager<long, string, byte[]> userHubManager) : base(userHubManager)
    {
    }
}

public class GenericEventSenderAsync<T> : IGenericEventSenderAsync<T> where T : class
{
    private IBaseHubManager<long, string, T> _userHubManager;

    public GenericEventSenderAsync(IBaseHubManager<long, string, T> userHubManager)
    {
        _userHubManager = userHubManager;
    }
    
    /// <summary>
    /// Here the caller decides trackMissedEvents directly, unlike the typed sender, which derives
    /// it from the response.
    /// </summary>
    public async Task SendUserEventAsync(long userId, T eventData, bool trackMissedEvents, CancellationToken cancellationToken)
    {
        await _userHubManager.SendUserEventAsync(userId, eventData, trackMissedEvents, cancellationToken);
    }
    
    public async Task SendGroupEventAsync(string groupId, T eventData, CancellationToken cancellationToken)
    {
        await _userHubManager.SendGroupEventAsync(groupId, eventData, cancellationToken);
    }

    public async Task JoinGroupAsync(long userId, string groupId, CancellationToken cancellationToken)
    {
        await _userHubManager.JoinGroupAsync(userId, groupId, cancellationToken);
    }

    /// <summary>
    /// The public name is LeaveGroupAsync, but it calls TryLeaveGroupAsync on the hub manager.
    /// </summary>
    public async Task LeaveGroupAsync(long userId, string groupId, CancellationToken cancellationToken)
    {
        await _userHubManager.TryLeaveGroupAsync(userId, groupId, cancellationToken);
    }
}
