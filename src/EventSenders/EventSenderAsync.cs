/*
 * Awaitable counterpart of EventSender. It serializes a typed response through the HTTP event
 * server and sends it at once through the hub manager, within the caller's await and with the
 * caller's token. It extends the byte[] sender, so the raw-payload send and group methods are
 * available next to these typed ones.
 */
using Sellerix.Protocol.Http.Server;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.SignalR.BaseHub.Hubs.Interfaces;
using Sellerix.SignalR.Interfaces;
using Sellerix.Types.Interfaces;

namespace Sellerix.SignalR.Integration.EventSenders;

public partial class EventSenderAsync<TChangedDTO> : EventSenderAsync, IEventSenderAsync<TChangedDTO> where TChangedDTO : IBaseDTO
{
    /// <summary>
    /// This is a separate field from the private one of the same name in GenericEventSenderAsync;
    /// the base class's field is not visible here.
    /// </summary>
    private IBaseHubManager<long, string, byte[]> _userHubManager;
    private IHttpEventServer<TChangedDTO> _apiEventServer;
    
    public async Task SendUserEventAsync<TEventData>(long userId, TEventData eventData, CancellationToken cancellationToken, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse
    {
        // Only user events carry the trackMissedEvents flag computed by the event server.
        var (data, trackMissedEvents) = _apiEventServer.ProcessResponseWithTrackMissingEvent(eventData, changePropertiesDto);
        await _userHubManager.SendUserEventAsync(userId, data, trackMissedEvents, cancellationToken);
    }
    
    public async Task SendGroupEventAsync<TEventData>(string groupId, TEventData eventData, CancellationToken cancellationToken, TChangedDTO? changePropertiesDto = default) where TEventData : IBaseResponse
    {
        // The group variant sends the serialized bytes without any missed-event flag.
        await _userHubManager.SendGroupEventAsync(groupId, _apiEventServer.ProcessResponse(eventData, changePropertiesDto), cancellationToken);
    }
}
