/*
 * Fire-and-forget event sender. Each public method enqueues a background work item and returns
 * before anything is sent. Each work item is given an IBaseHubManager instance and the helper's
 * token. Inside it, the event is serialized through the HTTP event server and passed to the hub
 * manager for one user, a group or all clients, or a group membership change is made. Every item
 * gets a name built from the operation, a label naming its target, and the same value 3000 as its
 * last argument.
 */
using Sellerix.BackgroundService.Interfaces;
using Sellerix.Protocol.Http.Server;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.EventSenders;

/// <summary>
/// Registered as a singleton in startup. It holds no hub manager of its own, because the background
/// helper supplies one to each work item.
/// </summary>
public class EventSender<TChangedDTO> : IEventSender<TChangedDTO> where TChangedDTO : IBaseDTO
{
    private readonly IHttpEventServer<TChangedDTO> _apiEventServer;
    private readonly IBackgroundServiceHelper _backgroundTaskHelper;

    public EventSender(IHttpEventServer<TChangedDTO> apiEventServer, IBackgroundServiceHelper backgroundTaskHelper)
    {
        _apiEventServer = apiEventServer;
        _backgroundTaskHelper = backgroundTaskHelper;
    }
    
    /// <summary>
    /// The work item uses the token the helper passes in (cts), not the cancellationToken argument.
    /// </summary>
    public void SendUserEvent<TEventData>(long userId, TEventData eventData, CancellationToken cancellationToken, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse
    {
        _backgroundTaskHelper.Enqueue<IBaseHubManager<long, string, byte[]>>(
            async (userHubManager, cts) =>
            {
                // Serialization runs inside the work item, so it happens on the background path,
                // not in the caller. Unlike the group and broadcast paths, it also produces the
                // flag that decides whether the event is tracked as missed.
                var (data, trackMissedEvents) = _apiEventServer.ProcessResponseWithTrackMissingEvent(eventData, changePropertiesDto);
                await userHubManager.SendUserEventAsync(userId, data, trackMissedEvents, cts); 
            },
            "SendUserEvent_" + eventData.GetType().Name, $"UserId:{userId}", 3000);
    }

    public void SendGroupEvent<TEventData>(string groupId, TEventData eventData, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse
    {
        _backgroundTaskHelper.Enqueue<IBaseHubManager<long, string, byte[]>>(
            async (userHubManager, cts) =>
            {
                // Group events go through ProcessResponse, which gives no missed-event flag, so
                // nothing is tracked for offline group members.
                await userHubManager.SendGroupEventAsync(groupId,  _apiEventServer.ProcessResponse(eventData, changePropertiesDto), cts);
            },
            "SendGroupEvent_" + eventData.GetType().Name, $"GroupId:{groupId}", 3000);
    }

    public void SendAllEvent<TEventData>(TEventData eventData, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse
    {
        _backgroundTaskHelper.Enqueue<IBaseHubManager<long, string, byte[]>>(
            async (userHubManager, cts) =>
            {
                // A broadcast to all clients follows the same path without missed-event tracking;
                // its label is the fixed text "All".
                await userHubManager.SendAllEventAsync(_apiEventServer.ProcessResponse(eventData, changePropertiesDto), cts);
            },
            "SendAllEvent_" + eventData.GetType().Name, "All", 3000);
    }

    public void JoinGroup(long userId, string groupId)
    {
        _backgroundTaskHelper.Enqueue<IBaseHubManager<long, string, byte[]>>(
            async (userHubManager, cts) => { await userHubManager.JoinGroupAsync(userId, groupId, cts); }, 
            "JoinGroup", $"UserId:{userId} GroupId:{groupId}", 3000);
    }

    public void LeaveGroup(long userId, string groupId)
    {
        _backgroundTaskHelper.Enqueue<IBaseHubManager<long, string, byte[]>>(
            async (userHubManager, cts) => { await userHubManager.TryLeaveGroupAsync(userId, groupId, cts); }, 
            "LeaveGroup", $"UserId:{userId} GroupId:{groupId}", 3000);
    }
}
